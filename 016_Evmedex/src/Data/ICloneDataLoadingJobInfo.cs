/*
 * Describes a clone job as a pair of source and destination connection settings.
 */
namespace Evmedex.Data
{
    public interface ICloneDataLoadingJobInfo : IDataLoadingJobInfo
    {
        ICloneDataLoadingSource Source { get; }

        ICloneDataLoadingDestination Destination { get; }
    }
}
