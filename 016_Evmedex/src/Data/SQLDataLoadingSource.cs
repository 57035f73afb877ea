/*
 * Reads a src element: the connection-string, literal parameters from an optional params child,
 * and one SQLReader per reader child in document order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Evmedex.Utils;

namespace Evmedex.Data;

sealed class SQLDataLoadingSource : ISQLDataLoadingSource
{
    public SQLDataLoadingSource(XElement e)
    {
        Connection = e.ReadAttribute("connection-string");
        Comment = e.ReadAttribute("comment");
        var eParams = e.Element("params");
        // A missing params child gives an empty array, not null, so callers can iterate without
        // checking.
        Params =
            eParams != null ?
            eParams.Elements("param").Select(e1 => new ReadingParam(e1)).ToArray()
            :
            Array.Empty<ReadingParam>();
        Readers = e.Elements("reader").Select(e1 => new SQLReader(e1)).ToList();
    }

    /// <inheritdoc />
    public string? Comment { get; }

    /// <inheritdoc />
    public string Connection { get; }

    /// <inheritdoc />
    public IReadingParam[] Params { get; }

    /// <inheritdoc />
    public IEnumerable<ISQLReader> Readers { get; }
}
