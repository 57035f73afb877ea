/*
 * Holds one reader query; SQL is the element's full text content, including the text of nested
 * elements.
 */
using System.Xml.Linq;
using Evmedex.Utils;

namespace Evmedex.Data;

sealed class SQLReader : ISQLReader
{
    public SQLReader(XElement e)
    {
        Comment = e.ReadAttribute("comment");
        SQL = e.Value;
    }

    /// <inheritdoc />
    public string SQL { get; }

    /// <inheritdoc />
    public string? Comment { get; }
}
