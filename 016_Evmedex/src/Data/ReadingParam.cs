/*
 * Holds a literal parameter read from a param element: a type name, the value as text and a
 * comment, with no parsing done here.
 */
using System;
using System.Xml.Linq;
using Evmedex.Utils;

namespace Evmedex.Data;

sealed class ReadingParam : IReadingParam
{
    public ReadingParam(XElement e)
    {
        Type = e.ReadAttribute("type");
        Value = e.ReadAttribute("value");
        Comment = e.ReadAttribute("comment");
    }

    /// <summary>
    /// 源类型名称。
    /// </summary>
    public string? Type { get; }

    /// <summary>
    /// 参数值。
    /// </summary>
    public string Value { get; }

    /// <summary>
    /// 说明。
    /// </summary>
    public string? Comment { get; }
}
