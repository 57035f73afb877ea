/*
 * Holds one writer statement, taking SQL from the element's full text content.
 */
using System.Xml.Linq;
using Evmedex.Utils;

namespace Evmedex.Data;

sealed class SQLWriter : ISQLWriter
{
    public SQLWriter(XElement e)
    {
        Comment = e.ReadAttribute("comment");
        SQL = e.Value;
    }

    /// <inheritdoc />
    public string SQL { get; }

    /// <inheritdoc />
    public string? Comment { get; }
}
