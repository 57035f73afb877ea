/*
 * One SQL text on the writing side, with an optional comment.
 */
namespace Evmedex.Data
{
    public interface ISQLWriter
    {
        string SQL { get; }

        string? Comment { get; }
    }
}
