/*
 * Describes one destination parameter: its type name, whether the source column may hold NULL, and
 * which reader column feeds it.
 */
using System;
using System.Xml.Linq;
using Evmedex.Utils;

namespace Evmedex.Data;

class SQLWritingParam : ISQLWritingParam
{
    public SQLWritingParam(XElement e)
    {
        Type = e.ReadAttribute("type");
        NotNull = e.Attribute("notnull", s => bool.Parse(s), false);
        // -1 is the default given for reader-index, and false is the default for notnull.
        ReaderIndex = e.Attribute("reader-index", s => int.Parse(s), -1);
        Comment = e.ReadAttribute("comment");
    }

    /// <summary>
    /// 源类型名称。
    /// </summary>
    public string? Type { get; }

    /// <summary>
    /// 非空的。
    /// </summary>
    public bool NotNull { get; }

    /// <summary>
    /// 来自SqlReader的索引。
    /// </summary>
    public int ReaderIndex { get; }

    /// <inheritdoc />
    public string? Comment { get; }
}
