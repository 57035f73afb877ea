/*
 * Names the connection a clone job writes to, with an optional comment.
 */
namespace Evmedex.Data
{
    public interface ICloneDataLoadingDestination
    {
        string? Comment { get; }

        string Connection { get; }
    }
}
