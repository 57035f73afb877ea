/*
 * Describes a bulk-copy job: an SQL source paired with a bulk-copy destination.
 */
namespace Evmedex.Data
{
    public interface IBulkCopyDataLoadingJobInfo : IDataLoadingJobInfo
    {
        ISQLDataLoadingSource Source { get; }

        IBulkCopyDataLoadingDestination Destination { get; }
    }
}
