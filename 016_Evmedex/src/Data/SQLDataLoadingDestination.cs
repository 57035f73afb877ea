/*
 * Reads a SQL job's dest element: the connection-string, one SQLWritingParam per param child, and
 * the SQL text of each writer child, all kept in document order.
 */
using Evmedex;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Evmedex.Utils;

namespace Evmedex.Data;

sealed class SQLDataLoadingDestination : ISQLDataLoadingDestination
{
    public SQLDataLoadingDestination(XElement e)
    {
        Connection = e.ReadAttribute("connection-string");
        Comment = e.ReadAttribute("comment");
        var ep = e.Element("params");

        // The params child is required here, since it is used without a null check.
        Params = ep.Elements("param").Select(e1 => new SQLWritingParam(e1)).ToArray();

        Writers = e.Elements("writer").Select(e2 => new SQLWriter(e2)).ToArray();
    }

    /// <inheritdoc />
    public string? Comment { get; }

    /// <inheritdoc />
    public string Connection { get; }

    /// <inheritdoc />
    public ISQLWritingParam[] Params { get; }

    /// <inheritdoc />
    public IEnumerable<ISQLWriter> Writers { get; }
}
