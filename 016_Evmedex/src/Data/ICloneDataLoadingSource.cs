/*
 * Names the connection a clone job reads from, with an optional comment.
 */
namespace Evmedex.Data
{
    public interface ICloneDataLoadingSource
    {
        string? Comment { get; }

        string Connection { get; }
    }
}
