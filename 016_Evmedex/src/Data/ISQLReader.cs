/*
 * One SQL text on the reading side, with an optional comment.
 */
namespace Evmedex.Data
{
    public interface ISQLReader
    {
        string SQL { get; }

        string? Comment { get; }
    }
}
