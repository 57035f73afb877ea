/*
 * Describes an upsert job: an SQL source paired with an upsert destination.
 */
namespace Evmedex.Data
{
    public interface IUpsertDataLoadingJobInfo : IDataLoadingJobInfo
    {
        ISQLDataLoadingSource Source { get; }

        IUpsertDataLoadingDestination Destination { get; }
    }
}
