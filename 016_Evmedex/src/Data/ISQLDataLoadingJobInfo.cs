/*
 * Describes an SQL job as an SQL source paired with an SQL destination.
 */
namespace Evmedex.Data
{
    public interface ISQLDataLoadingJobInfo : IDataLoadingJobInfo
    {
        ISQLDataLoadingSource Source { get; }

        ISQLDataLoadingDestination Destination { get; }
    }
}
