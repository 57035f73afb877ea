/*
 * Reads a simple job's dest element: the connection-string, literal ReadingParam values from an
 * optional params child, and the writer statements. Simple jobs have no source, so parameters here
 * are fixed text rather than reader columns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Evmedex.Utils;

namespace Evmedex.Data;

sealed class SimpleDataLoadingDestination : ISimpleDataLoadingDestination
{
    public SimpleDataLoadingDestination(XElement e)
    {
        Comment = e.ReadAttribute("comment");
        Connection = e.ReadAttribute("connection-string");
        var eParams = e.Element("params");
        // Without a params child the array is empty, not null.
        Params =
            eParams != null ?
            eParams.Elements("param").Select(e1 => new ReadingParam(e1)).ToArray()
            :
            Array.Empty<ReadingParam>();
        Writers = e.Elements("writer").Select(e1 => new SQLWriter(e1)).ToList();
    }

    /// <inheritdoc />
    public string? Comment { get; }

    /// <inheritdoc />
    public string Connection { get; }

    /// <inheritdoc />
    public IReadingParam[] Params { get; }

    /// <inheritdoc />
    public IEnumerable<ISQLWriter> Writers { get; }
}
