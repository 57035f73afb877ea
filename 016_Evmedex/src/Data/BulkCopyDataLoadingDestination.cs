/*
 * Turns a bulk-copy dest element into its target settings: the connection-string, the table, a
 * batch size and one TableWritingParam per param child, kept in document order.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Evmedex.Utils;

namespace Evmedex.Data;

sealed class BulkCopyDataLoadingDestination : IBulkCopyDataLoadingDestination
{
    public BulkCopyDataLoadingDestination(XElement e)
    {
        Connection = e.ReadAttribute("connection-string");
        Comment = e.ReadAttribute("comment");
        Table = e.ReadAttribute("table");
        // A pace-size that is not an integer makes int.Parse throw FormatException; 10000 is the
        // default passed in.
        PaceSize = e.Attribute("pace-size", s => int.Parse(s), 10000);
        var ep = e.Element("params");

        Params = ep.Elements("param").Select(e1 => new TableWritingParam(e1)).ToArray();
    }

    /// <inheritdoc />
    public string? Comment { get; }

    /// <inheritdoc />
    public string Connection { get; }

    /// <inheritdoc />
    public string Table { get; }

    /// <inheritdoc />
    public int PaceSize { get; }

    /// <inheritdoc />
    public ITableWritingParam[]? Params { get; }
}
