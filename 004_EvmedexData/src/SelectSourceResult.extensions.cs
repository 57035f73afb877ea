/*
 * Shortcuts that turn column names into SelectColumn expressions bound to a given source, one at a
 * time or as a SelectColumnArray in the given order.
 */
namespace Evmedex.Data;

public static class SelectSourceResultExtensions
{
    /// <summary>
    /// 将来源于数据源投影的所有字段组成一个列数组表达式
    /// </summary>
    public static SelectColumnArray Columns(this SelectSourceResult source, params string[] names)
        => new(source, [.. names.Select(n=>new SelectColumn(source, n))]);
    /// <summary>
    /// 将来自于某个数据源表的列映射为表达式
    /// </summary>
    public static SelectColumn Column(this SelectSourceResult source, string name)
        => new(source, name);
}
