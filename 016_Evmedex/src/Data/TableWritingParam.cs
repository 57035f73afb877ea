/*
 * Adds the target column name to the reading settings inherited from SQLWritingParam.
 */
using System.Xml.Linq;
using Evmedex.Utils;

namespace Evmedex.Data;

class TableWritingParam : SQLWritingParam, ITableWritingParam
{
    public TableWritingParam(XElement e)
        : base(e)
    {
        Name = e.ReadAttribute("name");
    }

    /// <summary>
    /// 列名。
    /// </summary>
    public string Name { get; }
}
