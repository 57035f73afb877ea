/*
 * Common part of every job description: id, optional comment and an Enabled flag.
 */
namespace Evmedex.Data
{
    public interface IDataLoadingJobInfo
    {
        string Id { get; }

        string? Comment { get; }

        bool Enabled { get; }
    }
}
