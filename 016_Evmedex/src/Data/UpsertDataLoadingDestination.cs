/*
 * Reads an upsert dest element: the connection-string, the target table, the temp-table name, a
 * batch size, and one UpsertWritingParam per param child, each adding a key flag to the column
 * mapping.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using Evmedex.Utils;

namespace Evmedex.Data;

sealed class UpsertDataLoadingDestination : IUpsertDataLoadingDestination
{
    public UpsertDataLoadingDestination(XElement e)
    {
        Connection = e.ReadAttribute("connection-string");
        Comment = e.ReadAttribute("comment");
        Table = e.ReadAttribute("table");
        ProvisionalTable = e.ReadAttribute("temp-table");
        // pace-size is parsed with int.Parse, so non-integer text throws FormatException; 10000 is
        // the default passed in.
        PaceSize = e.Attribute("pace-size", s => int.Parse(s), 10000);
        var ep = e.Element("params");

        // The params child is required here.
        Params = ep.Elements("param").Select(e1 => new UpsertWritingParam(e1)).ToArray();
    }

    /// <inheritdoc />
    public string? Comment { get; }

    /// <inheritdoc />
    public string Connection { get; }

    /// <inheritdoc />
    public string Table { get; }

    /// <inheritdoc />
    public string? ProvisionalTable { get; }

    /// <inheritdoc />
    public int PaceSize { get; }

    /// <inheritdoc />
    public IUpsertWritingParam[]? Params { get; }
}
