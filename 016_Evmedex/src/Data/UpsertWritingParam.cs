/*
 * Column mapping for upsert targets: adds an is-key flag, false by default, to the inherited
 * column name and reading settings.
 */
using System;
using System.Xml.Linq;
using Evmedex.Utils;

namespace Evmedex.Data;

sealed class UpsertWritingParam : TableWritingParam, IUpsertWritingParam
{
    public UpsertWritingParam(XElement e)
        : base(e)
    {
        IsKey = e.Attribute("is-key", s => bool.Parse(s), false);
    }

    /// <summary>
    /// 是主键。
    /// </summary>
    public bool IsKey { get; }
}
