/*
 * Describes a job that has only a destination and no source object.
 */
namespace Evmedex.Data
{
    public interface ISimpleDataLoadingJobInfo : IDataLoadingJobInfo
    {
        ISimpleDataLoadingDestination Destination { get; }
    }
}
