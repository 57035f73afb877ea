/*
 * Owns one query scope: the counters that hand out source IDs and aliases, and the
 * case-insensitive registry of CTEs that every Select created from it shares. Selects get their
 * table and CTE sources through it, and Build wraps a Select's SQL in a new SQLStatementBuilder
 * that ends with a semicolon. Because the counters only grow, IDs and aliases are unique within
 * one builder but repeat across builders.
 */
using Evmedex.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Evmedex.Data;

// 这是树结构生成的上下文，它拥有整个树形结构的所有权
internal class SelectQueryBuilder : IAliasProvider
{
    // 源标识，用于唯一对象
	private int _SourceId = 0;
	// 表累加器，用于在序列化时产生唯一的别名
	private int _TableIndex;
	// 列累加器，用于在序列化时产生唯一的别名
	private int _ColumnIndex;
	// 公共表达式累加器，用于在序列化时产生唯一的别名
	private int _CTEIndex;
	// 预留累加器，用于在序列化时产生唯一的别名
	private int _OtherIndex;
    /// <summary>
    /// 收集 CTE 在查询循环中的首次声明，确保重复引用复用同一定义
    /// </summary>
    private readonly IMappedCollection<SelectCTE, string> _CTEs;
    public SelectQueryBuilder()
    {
        // CTE names are matched ignoring case, so two spellings differing only in case refer to
        // one CTE.
        _CTEs = MappedCollection.Empty<SelectCTE, string>(c => c.Key, StringComparer.OrdinalIgnoreCase);
    }
    public IEnumerable<SelectCTE> CTEs => _CTEs;
    /// <summary>
    /// 获取或添加指定名称的 CTE 定义：CTE 名称在同一查询中唯一，重复引用时必须复用同一 <see cref="SelectCTE"/>
    /// </summary>
    public SelectCTE GetOrAddCTE(string name, Select body, bool isRecursive = false)
    {
        // The factory creates a SelectCTE with the next source ID; when the name is already
        // registered, the stored CTE is returned.
        return _CTEs.GetOrAdd(name, k=>k, (k, s)=> new SelectCTE(Interlocked.Increment(ref _SourceId), name, body, isRecursive));
    }
    string IAliasProvider.MakeAlias(AliasKind kind)
    {
	    // Each kind has its own counter and prefix, and Interlocked.Increment returns the new
	    // value, so the first table alias is t1, the first column c1, the first CTE x1 and any
	    // other kind o1.
	    return kind switch
	    {
		    AliasKind.Table => $"t{Interlocked.Increment(ref _TableIndex)}",
		    AliasKind.Column => $"c{Interlocked.Increment(ref _ColumnIndex)}",
		    AliasKind.CTE => $"x{Interlocked.Increment(ref _CTEIndex)}",
		    _ => $"o{Interlocked.Increment(ref _OtherIndex)}"
	    };
    }
    // 创建一个表数据源
    internal SelectSourceResult TableSource(int index, string tableName, SelectSourceKind? kind, Alias alias)
        => new(index, new SelectTable(Interlocked.Increment(ref _SourceId), tableName), kind, alias?.Restrict(AliasKind.Table), this);
    // 创建一个公共表达式数据源
    internal SelectSourceResult CTESource(int index, string name, Select body, SelectSourceKind? kind, Alias alias, bool isRecursive = false)
        => new(index, GetOrAddCTE(name, body, isRecursive), kind, alias?.Restrict(AliasKind.CTE), this);
    /// <summary>
    /// 使用同一个构建作用域创建一个从普通表读取的子查询构件
    /// </summary>
    /// <param name="tableName">它是通过系统语法上下文进行的提交，并不一定必须作为表名称出现，可以是表变量或其它数据源</param>
    /// <param name="kind">该数据源在父查询上下文中的角色定位</param>
    /// <param name="alias">该数据源在父查询上下文中的别名</param>
    /// <param name="action">阐述子查询各级构件的构建规则</param>
    internal Select SelectFromTable(string tableName, SelectSourceKind? kind, Alias alias, Action<Select, SelectSourceResult> action)
    {
        // The table source is added before the action runs, so it gets index 0 and is the FROM
        // table of the new query; the action may be null in this overload.
        var cte = new Select(this);
        // 此处无需分配源对象，立即调用构建块
        var src = cte.GetOrAddTable(tableName, kind, alias);
        action?.Invoke(cte, src);
        return cte;
    }
    /// <summary>
    /// 使用同一个构建作用域创建一个从普通表读取的子查询构件
    /// </summary>
    /// <param name="tableName">它是通过系统语法上下文进行的提交，并不一定必须作为表名称出现，可以是表变量或其它数据源</param>
    /// <param name="kind">该数据源在父查询上下文中的角色定位</param>
    /// <param name="alias">该数据源在父查询上下文中的别名</param>
    /// <param name="action">阐述子查询各级构件的构建规则</param>
    internal T SelectFromTable<T>(string tableName, SelectSourceKind? kind, Alias alias, Func<Select, SelectSourceResult, T> action)
    {
        Select cte = new Select(this);
        // 此处无需分配源对象，立即调用构建块
        var src = cte.GetOrAddTable(tableName, kind, alias);
        // The action is required here, and its result is returned instead of the new query.
        return action.Invoke(cte, src);
    }
    /// <summary>
    /// 将当前树序列化为 ANSI SQL 语句
    /// </summary>
    internal SQLStatementBuilder Build(Select select)
    {
		var sqlBuilder = new SQLStatementBuilder();
		select.Build(sqlBuilder);
		// The semicolon is added once at the end, so nested CTE bodies, which are written through
		// the private Select.Build, carry none.
		sqlBuilder.Append(';');
		return sqlBuilder;
	}
}
