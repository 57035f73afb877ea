/*
 * Models one SELECT query as lists of sources, output columns, join crosses, filters and sorts
 * plus an optional LIMIT/OFFSET window, and renders them either as SQL text or as an indented
 * tree. Every Select made from the same SelectQueryBuilder shares it, so source IDs and generated
 * aliases stay unique and every CTE registered anywhere in that scope is written once, in the WITH
 * clause of the query being built. The public Build() goes through the builder, which calls
 * Build(SQLStatementBuilder): that orders and writes the CTEs, then the private Build writes
 * SELECT, FROM, the JOINs, WHERE, GROUP BY, ORDER BY, LIMIT and OFFSET in that order. Sources must
 * be added before the columns that refer to them, and the source with index 0 becomes the FROM
 * table.
 */
using Evmedex.Collections;
using Evmedex.Hierarchizations;
using System.Text;

namespace Evmedex.Data;

/// <summary>
/// 表达一个 SELECT 语句及其所有组成元素的实体。
/// </summary>
/// <remarks>
/// 构件语法树中的中间角色：组合多个 <see cref="SelectSourceResult"/>、
/// <see cref="SelectResult"/>、<see cref="SelectCross"/> 和 <see cref="SelectExpression"/>，
/// 再通过 <see cref="Build()"/> 转换为 <see cref="SQLStatementBuilder"/>。
/// </remarks>
public sealed class Select : IDisplayable
{
    // 该查询内，所有子语句都共用同一个 Builder
    // 以保证别名唯一，并收集公共表表达式
    private readonly SelectQueryBuilder _Builder;
    /// <summary>
    /// 查询的数据源：表源与 CTE 源，按名称去重
    /// </summary>
    private readonly IMappedCollection<SelectSourceResult, string> _Sources;
    /// <summary>
    /// Output columns in SELECT order; each result's index is the list count at the moment it is
    /// added.
    /// </summary>
    private readonly List<SelectResult> _Results;
    private readonly List<SelectCross> _Crosses;
    /// <summary>
    /// WHERE conditions, each wrapped in parentheses and joined with AND when built.
    /// </summary>
    private readonly List<SelectExpression> _Filters;
    /// <summary>
    /// ORDER BY entries, written in the order they were added.
    /// </summary>
    private readonly List<SelectSort> _Sorts;
    // OFFSET
    private SelectExpression _Offset;
    // LIMIT
    private SelectExpression _Limit;
    internal Select(SelectQueryBuilder builder)
    {
        _Builder = builder;
        // Sources are keyed by their source key ignoring case, so "Orders" and "orders" map to one
        // entry.
        _Sources = MappedCollection.Empty<SelectSourceResult, string>(it => it.Source.Key, StringComparer.OrdinalIgnoreCase);
        _Results = [];
        _Crosses = [];
        _Filters = [];
        _Sorts = [];
    }
    /// <summary>
    /// 是否为独立查询：不引用任何 CTE 源，且所有 Cross 双端均为独立作用域
    /// </summary>
    public bool IsIndepend
    {
        get
        {
            // Any CTE source makes the query dependent at once; otherwise both endpoints of every
            // cross point must be independent. A query with only table sources and no crosses is
            // independent.
            if (_Sources.Any(a => a.Source is SelectCTE))
            {
                return false;
            }
            foreach (var cross in _Crosses)
            {
                foreach (var point in cross.Points)
                {
                    if (!point.Master.IsIndepend)
                    {
                        return false;
                    }
                    if (!point.Slave.IsIndepend)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
    /// <summary>
    /// 获取首个源结果（<see cref="SelectSourceResult.Index"/> 为 0）
    /// </summary>
    public SelectSourceResult FirstSource
	=> _Sources.FirstOrDefault(a => a.Index == 0)
	?? throw new Exception("未发现任何联接表或表变量定义");
	/// <summary>
	/// 获取末个源结果（<see cref="SelectSourceResult.Index"/> 值最大）
	/// </summary>
	public SelectSourceResult LastSource
=> _Sources.OrderByDescending(a => a.Index).FirstOrDefault()
    ?? throw new Exception("未发现任何联接表或表变量定义");
    /// <summary>
    /// 获取或添加指定名称的表定义：按名称去重，避免同一查询中多次出现同名 <see cref="SelectTable"/> 导致重复扫描
    /// </summary>
    public SelectSourceResult GetOrAddTable(string tableName, SelectSourceKind? kind, Alias alias)
    {
        // The index is read from the source count when the factory runs, so the first table or CTE
        // added gets index 0 and is the one written after FROM.
        _Sources.TryAdd(tableName, it => _Builder.TableSource(_Sources.Count, it, kind, alias), out var t);
        return t;
    }
    /// <summary>
    /// 获取或添加指定名称的 CTE 定义：CTE 名称在同一查询中唯一，重复引用时必须复用同一 <see cref="SelectCTE"/>
    /// </summary>
    public SelectSourceResult GetOrAddCTE(string name, Select body, SelectSourceKind? kind, Alias alias, bool isRecuisive = false)
    {
        // The SelectCTE itself comes from the shared builder, so the same name used in another
        // Select of this scope reuses one definition, while this Select still gets its own source
        // entry with its own index and alias.
        _Sources.TryAdd(name, it => _Builder.CTESource(_Sources.Count, name, body, kind, alias, isRecuisive), out var t);
        return t;
    }
    /// <summary>
    /// 向查询中添加一个来自某个表或 CTE 的单列选择结果项，该项将作为 SELECT 子句中的输出列
    /// </summary>
    /// <remarks>
    /// 在添加结果前，必须先通过 <see cref="GetOrAddTable"/> 或 <see cref="GetOrAddCTE"/> 获取对应的 SelectSourceResult。
    /// </remarks>
    public SelectResult AddColumn(SelectSourceResult source, string name, string cast, Alias alias)
    {
        // The column is bound to the given source, so its qualifier follows that source's alias
        // when Build decides one is needed.
        return AddColumn(new SelectColumn(source, name), cast, alias);
    }
	/// <summary>
	/// 向查询中添加一个列表达式作为选择结果项，该项将作为 SELECT 子句中的输出列
	/// </summary>
	/// <remarks>
	/// 在添加结果前，必须先通过 <see cref="GetOrAddTable"/> 或 <see cref="GetOrAddCTE"/> 获取对应的 SelectSourceResult。
	/// </remarks>
	public SelectResult AddColumn(SelectSourceResult source, string name, Alias alias)
    {
        return AddColumn(new SelectColumn(source, name), alias);
    }
    /// <summary>
    /// 向查询中添加一个已有的列表达式（如 SelectColumn）作为选择结果项，该项将作为 SELECT 子句中的输出列
    /// </summary>
    public SelectResult AddColumn(SelectColumn column, Alias alias)
    {
        return AddColumn(column, cast: null, alias);
    }
    /// <summary>
    /// 向查询中添加一个列表达式作为选择结果项，该项将作为 SELECT 子句中的输出列
    /// </summary>
    public SelectResult AddColumn(SelectColumn column, string cast, Alias alias)
    {
        // A non-empty cast wraps the column in a SelectCast; a null or empty cast leaves it bare.
        SelectExpression body = column;
	    if (!string.IsNullOrEmpty(cast))
	    {
		    body = new SelectCast(body, cast);
	    }
	    // The result's index equals its position in _Results, so the third column added gets index
	    // 2.
	    var result = body.ToResult(_Results.Count, alias, _Builder);
        _Results.Add(result);
        return result;
    }
    /// <summary>
    /// 向查询中添加一个已有的列表达式（如 SelectColumn）作为选择结果项，该项将作为 SELECT 子句中的输出列
    /// </summary>
    public SelectResult AddColumn(SelectSourceResult cteResult, SelectResult column, Alias alias)
    {
        return AddColumn(cteResult, column, cast: null, alias);
    }
    /// <summary>
    /// 向查询中添加一个列表达式作为选择结果项，该项将作为 SELECT 子句中的输出列
    /// </summary>
    public SelectResult AddColumn(SelectSourceResult cteResult, SelectResult column, string cast, Alias alias)
    {
        // The column is reached through the CTE source's token for that result, not read as a raw
        // table column.
        SelectExpression body = cteResult.ToToken(column);
		if (!string.IsNullOrEmpty(cast))
		{
			body = new SelectCast(body, cast);
		}
		var result = body.ToResult(_Results.Count, alias, _Builder);
        _Results.Add(result);
        return result;
    }
    /// <summary>
    /// 向查询中添加一个 COALESCE 结果项
    /// </summary>
    public SelectResult AddCoalesce(Alias alias, params SelectExpression[] expressions)
    {
        // The expressions become the arguments of a COALESCE function in the given order.
        var result = SelectExpression.Function("COALESCE", expressions).ToResult(_Results.Count, alias, _Builder);
        _Results.Add(result);
        return result;
    }
    /// <summary>
    /// 添加一个判断指定值是否包含于某个集合内的结果项
    /// </summary>
    public SelectResult AddContains(SelectExpression value, Alias alias, params SelectExpression[] expressions)
    {
        // The candidate values are wrapped as a function expression with an empty name and used as
        // the right operand of IN.
        var result = SelectExpression.Operation("IN", value, SelectExpression.Function(string.Empty, expressions)).ToResult(_Results.Count, alias, _Builder);
        _Results.Add(result);
        return result;
    }
    /// <summary>
    /// 添加一个判断指定值是否不包含于某个集合内的结果项
    /// </summary>
    public SelectResult AddNotContains(SelectExpression value, Alias alias, params SelectExpression[] expressions)
    {
        // Same shape as AddContains, with NOT IN as the operator.
        var result = SelectExpression.Operation("NOT IN", value, SelectExpression.Function(string.Empty, expressions)).ToResult(_Results.Count, alias, _Builder);
        _Results.Add(result);
        return result;
    }
    /// <summary>
    /// 向查询中添加一个聚合函数结果项
    /// </summary>
    /// <param name="function">聚合函数名：如 <c>COUNT</c>、<c>SUM</c></param>
    /// <param name="column">要进行聚合运算的列，如果为 null 则不添加参数（例如 COUNT(*)）</param>
    /// <param name="alias">结果项的别名，可选</param>
    /// <returns>已添加的结果项</returns>
    public SelectResult AddAggregation(string function, SelectColumn? column, Alias alias)
    {
        // A null column gives an empty list, which reaches the overload below with no arguments,
        // as for COUNT(*).
        IEnumerable<SelectColumn> columns = column is null ? [] : [column];
        return AddAggregation(function, columns, alias);
    }
	/// <summary>
	/// 向查询中添加一个多个列的组合聚合函数结果项
	/// </summary>
	/// <param name="function">聚合函数名：如 <c>COUNT</c>、<c>SUM</c></param>
	/// <param name="columns">要进行聚合运算的列，如果为空则不添加参数（例如 COUNT(*)）</param>
	/// <param name="alias">结果项的别名，可选</param>
	/// <returns>已添加的结果项</returns>
	public SelectResult AddAggregation(string function, IEnumerable<SelectColumn> columns, Alias alias)
    {
        // Each column is first wrapped in its own aggregation. With exactly one column that
        // wrapper is the result; with zero or several, the wrappers are nested inside an outer
        // aggregation of the same function, so SUM over a and b becomes SUM over the bodies SUM(a)
        // and SUM(b).
        var bodies = columns.Select(c => SelectExpression.Aggregation(function, c)).ToArray();
        var body = bodies.Length == 1 ? bodies[0] : SelectExpression.Aggregation(function, bodies);
        var result = body.ToResult(_Results.Count, alias, _Builder);
        _Results.Add(result);
        return result;
    }
    /// <summary>
    /// 向查询中添加一个函数或其它表达式作为选择结果项，该项将作为 SELECT 子句中的输出列
    /// </summary>
    public SelectResult AddExpression(SelectExpression expression, Alias alias)
    {
        // The expression is added as is; whether it counts as an aggregation for GROUP BY is
        // decided by its IsAggregation flag.
        var result = expression.ToResult(_Results.Count, alias, _Builder);
        _Results.Add(result);
        return result;
    }
    /// <summary>
    /// 向查询中添加一个 JOIN 结构：用于从当前查询连接另一个查询或表
    /// </summary>
    public SelectCross AddCross(string mode, params SelectCrossPoint[] points)
    {
        // Crosses are written as JOINs in the order added, so each cross must link to a source
        // already written by FROM or by an earlier cross.
        var cross = new SelectCross(mode, points);
        _Crosses.Add(cross);
        return cross;
    }
    /// <summary>
    /// 向查询中添加一个 WHERE 过滤条件：该条件将作为 FROM 子句之后输出的过滤逻辑
    /// </summary>
    public SelectExpression AddFilter(SelectExpression filter)
    {
        _Filters.Add(filter);
        return filter;
    }
    /// <summary>
    /// 向查询中添加一个 ORDER BY 排序条件：该条件将作为 FROM 子句之后输出的排序逻辑
    /// </summary>
    public SelectSort AddSort(SelectExpression expression, string? mode = null)
    {
        var order = new SelectSort(expression, mode);
        _Sorts.Add(order);
        return order;
    }
    /// <summary>
    /// 向查询中添加一个 ORDER BY 排序条件：该条件将作为 FROM 子句之后输出的排序逻辑
    /// </summary>
    public SelectSort AddSort(SelectSourceResult cteResult, SelectResult column, string? cast = null, string? mode = null)
    {
        SelectExpression orderColumnExpression = cteResult.ToToken(column);
        if (!string.IsNullOrEmpty(cast))
        {
            orderColumnExpression = new SelectCast(orderColumnExpression, cast);
        }
        return AddSort(orderColumnExpression, mode);
    }
    /// <summary>
    /// 设置分页窗口的起点和容量
    /// </summary>
    public void SetWindow(SelectExpression offset, SelectExpression limit)
    {
        // Either value may be null to leave that clause out; Build writes LIMIT before OFFSET
        // whatever order they are given here.
        _Offset = offset;
        _Limit = limit;
    }
	/// <summary>
	/// 打印描述 SELECT 语句的树
	/// </summary>
	/// <param name="builder">打印的文本构造器</param>
	/// <param name="tabs">文本缩进层级</param>
	/// <param name="sources">数据源集</param>
	public void Display(StringBuilder builder, int tabs, IntegerSet sources)
	{
		// 打印表头
		builder.NewLine(tabs).Append("SOURCES(").Append(_Sources.Count).Append("):");
		// 打印源
		foreach (var source in _Sources)
		{
			// The SOURCES header is always printed, even with no sources, while the other sections
			// below appear only when they have entries.
			source.Display(builder, tabs + 1, sources);
		}
		// 打印交叉连接
		if (_Crosses.Any())
		{
			builder.NewLine(tabs).Append("CROSSES(").Append(_Crosses.Count).Append("):");
			foreach (var cross in _Crosses)
			{
				cross.Display(builder, tabs + 1, sources);
			}
		}
		// 打印结果项
		if (_Results.Any())
		{
			builder.NewLine(tabs).Append("RESULTS(").Append(_Results.Count).Append("):");
			foreach (var result in _Results)
			{
				result.Display(builder, tabs + 1, sources);
			}
		}
		// 打印过滤条件
		if (_Filters.Any())
		{
			builder.NewLine(tabs).Append("FILTERS(").Append(_Filters.Count).Append("):");
			foreach (var filter in _Filters)
			{
				// Filters and window expressions take an extra null argument in their Display
				// call, unlike sources, crosses, results and sorts.
				filter.Display(builder, tabs + 1, sources, null);
			}
		}
		// 打印排序条件
		if (_Sorts.Any())
		{
			builder.NewLine(tabs).Append("SORTS(").Append(_Sorts.Count).Append("):");
			foreach (var sort in _Sorts)
			{
				sort.Display(builder, tabs + 1, sources);
			}
		}
		// 打印窗口
		if (_Limit is not null)
		{
			// LIMIT is printed before OFFSET, matching the order Build writes them.
			builder.NewLine(tabs).Append("LIMIT:");
			_Limit.Display(builder, tabs + 1, sources, null);
		}
		if (_Offset is not null)
		{
			builder.NewLine(tabs).Append("OFFSET:");
			_Offset.Display(builder, tabs + 1, sources, null);
		}
	}
	/// <summary>
	/// 打印描述 SELECT 语句的树
	/// </summary>
	/// <returns>树的打印文本</returns>
	public string Display()
    {
        var builder = new StringBuilder();
        // Prints from indent level 0 with an empty source set.
        Display(builder, 0, new IntegerSet());
        return builder.ToString();
    }
    // 沿 Cross 边将每个端点展开的 SelectSource 实体 ID 收集入集合
    private void CollectSources(IntegerSet sources)
    {
        // Gathers the source IDs at both endpoints of every join condition. The private Build uses
        // this set to decide which sources need an AS alias, and the CTE ordering in the public
        // Build uses it to find the sources a CTE body joins to.
        foreach (var cross in _Crosses)
        {
            foreach (var point in cross.Points)
            {
                sources.Add(point.Master.SourceResults.Select(static s => s.Source.Id));
                sources.Add(point.Slave.SourceResults.Select(static s => s.Source.Id));
            }
        }
    }
    // 组装 SELECT 主逻辑
    private void Build(SQLStatementBuilder builder, int tabs)
    {
        // 主表引用不能为空
        if (_Sources.Count == 0)
        {
            // Without any source there is no FROM table, so building stops before any SQL is
            // written.
            throw new Exception("未发现任何联接表或表变量定义");
        }

        // 收集所有已经出现在交叉连接中的表源，这些表源在输出时需要带别名
        var aliaseSources = new IntegerSet();
        CollectSources(aliaseSources);

        // 输出列表
        AppendTabs(builder, tabs).Append("SELECT ");
        // Results are written in insertion order separated by commas, and " AS alias" is added
        // only when the result has an alias.
        for (int i = 0; i < _Results.Count; i++)
        {
            var col = _Results[i];
            if (i > 0)
            {
                builder.Append(", ");
            }
            col.Body.Build(builder, aliaseSources);
            if (col.Alias != null)
            {
                builder.Append(" AS ").Append(col.Alias.Name);
            }
        }

        // 输出起点表
        var rendered = new StringSet(true);
        // rendered tracks the keys of sources already written, starting with the FROM source; each
        // cross below must add exactly one new key.
        AppendTabs(builder, tabs).Append("FROM ");
        // Picks the source with index 0, the first one added, as the FROM table.
        var main = _Sources.FirstOrDefault(sv => sv.Index == 0)!;
        main.Source.BuildBody(builder);
        rendered.Add(main.Source.Key);
        // 如果主表被引用那么必须输出别名
        if (aliaseSources.Contains(main.Source.Id))
        {
            builder.Append(" AS ").Append(main.Alias.Name);
        }

        const char del = ',';
        // 输出连接表
        foreach (var cross in _Crosses)
        {
            // 从每个端点的展开结果中找出所有的未渲染的源，按顺序组成输出项
            var bodies = MappedCollection.Empty<SelectSourceResult, string>(a => a.Source.Key, StringComparer.OrdinalIgnoreCase);
            // Collects the distinct sources of every endpoint of this cross, matched by key
            // ignoring case, so a source named on several points appears once.
            foreach (var point in cross.Points)
            {
                foreach (var master in point.Master.SourceResults)
                {
                    bodies.GetOrAdd(master, s => s.Source.Key, (s, k) => s);
                }
                foreach (var slave in point.Slave.SourceResults)
                {
                    bodies.GetOrAdd(slave, s => s.Source.Key, (s, k) => s);
                }
            }
            // 下一个输出项
            SelectSourceResult? next = null;
            // Exactly one of these sources may be unwritten. For example, after FROM orders, a
            // cross on orders.id = items.order_id yields orders and items; orders is already
            // written, so items is joined. Two unwritten sources raise NotSupportedException, and
            // none raises the exception below.
            foreach (var body in bodies)
            {
                if (!rendered.Contains(body.Source.Key))
                {
                    if (next is null)
                    {
                        next = body;
                    }
                    else
                    {
                        throw new NotSupportedException($"不支持多表联接：{next.Source.Key} of {string.Join(del, bodies.Select(x => x.Source.Key))} vs {body.Source.Key} of {string.Join(del, rendered)}");
                    }
                }
            }
            if (next is null)
            {
                throw new Exception($"未发现联接表或表变量定义：Bodies: {string.Join(del, bodies.Select(x => x.Source.Key))}, Rendered: {string.Join(del, rendered)}");
            }
            // The joined source counts as rendered, so later crosses may link to it.
            rendered.Add(next.Source.Key);
            // cross.Mode is written verbatim in front of JOIN, so a mode of LEFT gives LEFT JOIN.
            AppendTabs(builder, tabs).Append(cross.Mode).Append(" JOIN ");
            next.Source.BuildBody(builder);
            // Unlike the FROM table, a joined source gets its alias whenever it has one, whether
            // or not a condition refers to it.
            if (next.Alias is not null)
            {
                builder.Append(" AS ").Append(next.Alias.Name);
            }
            // The first point opens with ON and later points add AND, so two points give ON a = b
            // AND c = d, with the master always on the left.
            for (int i = 0; i < cross.Points.Count; i++)
            {
                var on = cross.Points[i];
                builder.Append(i == 0 ? " ON " : " AND ").Append(on.Master, aliaseSources).Append(" = ").Append(on.Slave, aliaseSources);
            }
        }

        // 输出过滤条件
        if (_Filters.Any())
        {
            // Each filter is put in parentheses before joining with AND, so an OR inside one
            // filter can't bind to its neighbours: filters x = 1 and y = 2 OR z = 3 give WHERE (x
            // = 1) AND (y = 2 OR z = 3).
            AppendTabs(builder, tabs).Append("WHERE ");
            for (int i = 0; i < _Filters.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(" AND ");
                }
                builder.Append('(');
                _Filters[i].Build(builder, aliaseSources);
                builder.Append(')');
            }
        }

        // 仅聚合值是不需要 group by
        if (_Results.Any(r => r.Body.IsAggregation))
        {
            // When at least one result aggregates, every non-aggregate result is grouped on, so
            // SELECT a, COUNT(b) groups by a; when all results aggregate, no GROUP BY is written.
            // Grouping uses each result's body, not its alias.
            var groups = _Results.Where(r => !r.Body.IsAggregation);
            if (groups.Any())
            {
                AppendTabs(builder, tabs).Append("GROUP BY ");
                bool isFirst = true;
                foreach (var group in groups)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                    }
                    else
                    {
                        builder.Append(", ");
                    }
                    group.Body.Build(builder, aliaseSources);
                }
            }
        }

        // 输出排序
        if (_Sorts.Any())
        {
            // Sort entries are comma-separated in the order added, each writing its own expression
            // and mode.
            AppendTabs(builder, tabs).Append("ORDER BY ");
            for (int i = 0; i < _Sorts.Count; i++)
            {
                if (i > 0)
                {
                    builder.Append(", ");
                }
                _Sorts[i].BuildBody(builder, aliaseSources);
            }
        }

        // 输出窗口
        if (_Limit is not null)
        {
            // LIMIT comes before OFFSET, each on its own line at the query's indent.
            AppendTabs(builder, tabs).Append("LIMIT ");
            _Limit.Build(builder, aliaseSources);
        }
        if (_Offset is not null)
        {
            AppendTabs(builder, tabs).Append("OFFSET ");
            _Offset.Build(builder, aliaseSources);
        }
    }
    /// <summary>
    /// 将当前树序列化为 ANSI SQL 语句
    /// </summary>
    public void Build(SQLStatementBuilder builder)
    {
        // CTEs come from the shared builder, so those registered by any Select in this scope
        // appear here. They are ordered as recursive ones first, then independent ones in
        // registration order, then dependent ones sorted by weight.
        if (_Builder.CTEs.Any())
        {
            builder.Append("WITH ");
            var ctes = new List<SelectCTE>();
            var dependCTEs = new List<SelectCTE>();
            foreach (var c in _Builder.CTEs)
            {
                if (c.IsRecursive)
                {
                    // 递归 CTE 置于最前，以便输出 RECURSIVE 关键字
                    ctes.Insert(0, c);
                    // Each recursive CTE is inserted at the front, so when there are several, the
                    // last one seen ends up first.
                    continue;
                }
                else if (c.Body.IsIndepend)
                {
                    ctes.Add(c);
                }
                else
                {
                    dependCTEs.Add(c);
                }
            }
            if (dependCTEs.Count > 1)
            {
                // Each weight sits in a one-element array so it can be raised through the
                // anonymous object, whose properties are read-only.
                var counter = dependCTEs.Select(c => new { Id = c.Id, Body = c, Weight = new[] { 1 } }).MapBy(c => c.Id);
                // 统计相互依赖的 CTE 的引用权重：被引用的 CTE 累加引用者的权重
                // 按权重从大到小排序，使被依赖的 CTE 先于引用它的 CTE 输出
                foreach (var counters in counter)
                {
                    // 自己不能被自己提升引用状态
                    var visited = new IntegerSet { counters.Id };
                    // Depth-first walk from each CTE over the sources its body joins to; the
                    // visited set stops cycles and stops a CTE reached along two paths from being
                    // counted twice in one walk.
                    var pending = new Stack<int>();
                    pending.Push(counters.Id);
                    while (pending.Count > 0)
                    {
                        var dependencyId = new IntegerSet();
                        // Dependencies are read only from the join endpoints of the CTE body
                        // through CollectSources.
                        counter[pending.Pop()]!.Body.Body.CollectSources(dependencyId);
                        foreach (var dependency in dependencyId)
                        {
                            // The visited set starts with the CTE's own ID, so a self-reference
                            // adds nothing to its weight.
                            if (!visited.TryAdd(dependency))
                            {
                                continue;
                            }
                            var denpendCounters = counter[dependency];
                            // IDs of tables, and of CTEs that are not among the dependent ones,
                            // have no entry in counter and are skipped.
                            if (denpendCounters != null)
                            {
                                // Each CTE gains one for every CTE referring to it directly or
                                // through others. For example, if A refers to B and B to C, C
                                // becomes 3, B 2 and A stays 1, so C is written first.
                                denpendCounters.Weight[0] += 1;
                                pending.Push(dependency);
                            }
                        }
                    }
                }
                // Heaviest CTEs are written first; ties keep the counter's enumeration order
                // because the LINQ sort is stable.
                ctes.AddRange(counter.OrderByDescending(x => x.Weight[0]).Select(x => x.Body));
            }
            else if (dependCTEs.Count == 1)
            {
                // A single dependent CTE needs no ordering and simply follows the others.
                ctes.Add(dependCTEs[0]);
            }
            // 构建公共表达式语法树
            for (int i = 0; i < ctes.Count; i++)
            {
                var cte = ctes[i];
                // RECURSIVE is written once, right after WITH, and only when the first CTE is
                // recursive; every later CTE is preceded by a comma.
                if (i == 0)
                {
                    if (cte.IsRecursive)
                    {
                        builder.Append("RECURSIVE ");
                    }
                }
                else
                {
                    builder.Append(", ");
                }
                // Each CTE is written as its name, then " AS (", its body on new lines indented by
                // one tab through the private Build, then a closing parenthesis; the private Build
                // writes no WITH of its own.
                cte.BuildBody(builder);
                builder.Append(" AS (").AppendLine();
                cte.Body.Build(builder, 1);
                builder.AppendLine().Append(')');
            }
        }
        // 构建查询语法树
        Build(builder, 0);
    }
    /// <summary>
    /// 创建一个指定名称的表数据源
    /// </summary>
    public SelectSourceResult TableSource(int index, string tableName, SelectSourceKind? kind, Alias alias)
        => _Builder.TableSource(index, tableName, kind, alias);
    /// <summary>
    /// 获取或添加指定名称的 CTE 定义：CTE 名称在同一查询中唯一，重复引用时必须复用同一 <see cref="SelectCTE"/>
    /// </summary>
    public SelectSourceResult CTESource(int index, string name, Select body, SelectSourceKind? kind, Alias alias, bool isRecuisive = false)
        => _Builder.CTESource(index, name, body, kind, alias, isRecuisive);
    /// <summary>
    /// 使用同一个构建作用域创建一个从普通表读取的子查询构件
    /// </summary>
    /// <param name="tableName">它是通过系统语法上下文进行的提交，并不一定必须作为表名称出现，可以是表变量或其它数据源</param>
    /// <param name="kind">该数据源在父查询上下文中的角色定位</param>
    /// <param name="alias">该数据源在父查询上下文中的别名</param>
    /// <param name="action">阐述子查询各级构件的构建规则</param>
    public Select SelectFromTable(string tableName, SelectSourceKind? kind, Alias alias, Action<Select, SelectSourceResult> action)
        => _Builder.SelectFromTable(tableName, kind, alias, action);
    /// <summary>
    /// 使用同一个构建作用域创建一个从普通表读取的子查询构件
    /// </summary>
    /// <param name="tableName">它是通过系统语法上下文进行的提交，并不一定必须作为表名称出现，可以是表变量或其它数据源</param>
    /// <param name="kind">该数据源在父查询上下文中的角色定位</param>
    /// <param name="alias">该数据源在父查询上下文中的别名</param>
    /// <param name="action">阐述子查询各级构件的构建规则</param>
    public T SelectFromTable<T>(string tableName, SelectSourceKind? kind, Alias alias, Func<Select, SelectSourceResult, T> action)
        => _Builder.SelectFromTable(tableName, kind, alias, action);
    /// <summary>
    /// 使用同一个构建作用域创建一个从公共表读取的子查询构件
    /// </summary>
    /// <param name="name">CTE 名称：引用时使用的名称</param>
    /// <param name="kind">该数据源在父查询上下文中的角色定位</param>
    /// <param name="alias">该数据源在父查询上下文中的别名</param>
    /// <param name="action">阐述子查询各级构件的构建规则</param>
    /// <param name="isRecuisive">是否递归的树</param>
    public Select FromCTE(string name, SelectSourceKind? kind, Alias alias, Action<Select, SelectSourceResult>? action, bool isRecuisive = false)
    {
        // Makes a new Select in the same scope whose first source is this query registered as a
        // CTE under the given name; the optional action then fills it, and the new query, not this
        // one, is returned.
        var cte = new Select(_Builder);
        var main = cte.GetOrAddCTE(name, this, kind, alias, isRecuisive);
        action?.Invoke(cte, main);
        return cte;
    }
    /// <summary>
    /// 使用同一个构建作用域创建一个从公共表读取的子查询构件
    /// </summary>
    /// <param name="name">CTE 名称：引用时使用的名称</param>
    /// <param name="kind">该数据源在父查询上下文中的角色定位</param>
    /// <param name="alias">该数据源在父查询上下文中的别名</param>
    /// <param name="action">阐述子查询各级构件的构建规则</param>
    /// <param name="isRecuisive">是否递归的树</param>
    public T FromCTE<T>(string name, SelectSourceKind? kind, Alias alias, Func<Select, SelectSourceResult, T> action, bool isRecuisive = false)
    {
        var cte = new Select(_Builder);
        // Same as the overload above, but the action is required and its result is returned
        // instead of the new query.
        var main = cte.GetOrAddCTE(name, this, kind, alias, isRecuisive);
        return action.Invoke(cte, main);
    }
    /// <summary>
    /// 将当前树序列化为 ANSI SQL 语句
    /// </summary>
    public SQLStatementBuilder Build()
        => _Builder.Build(this);
    // 辅助方法
    private static SQLStatementBuilder AppendTabs(SQLStatementBuilder builder, int tabs)
    {
        // A line break is added only when text already exists, so the first clause starts at the
        // very beginning; each later clause starts on a new line with one tab per level, as for
        // CTE bodies at level 1.
        if (!builder.IsEmpty)
        {
            builder.AppendLine();
            if (tabs > 0)
            {
                builder.Append(new string('\t', tabs));
            }
        }
        return builder;
    }
    /// <summary>
    /// 使用独立的构建作用域创建一个从普通表读取的子查询构件
    /// </summary>
    /// <param name="tableName">它是通过系统语法上下文进行的提交，并不一定必须作为表名称出现，可以是表变量或其它数据源</param>
    /// <param name="kind">该数据源在父查询上下文中的角色定位</param>
    /// <param name="alias">该数据源在父查询上下文中的别名</param>
    /// <param name="action">阐述子查询各级构件的构建规则</param>
    public static Select CreateFromTable(string tableName, SelectSourceKind? kind, Alias alias, Action<Select, SelectSourceResult> action)
    {
        // A fresh SelectQueryBuilder gives the new query its own counters and CTE list, unlike
        // SelectFromTable on an instance, which shares the current scope.
        var builder = new SelectQueryBuilder();
        return builder.SelectFromTable(tableName, kind, alias, action);
    }
    /// <summary>
    /// 使用独立的构建作用域创建一个从普通表读取的子查询构件
    /// </summary>
    /// <param name="tableName">它是通过系统语法上下文进行的提交，并不一定必须作为表名称出现，可以是表变量或其它数据源</param>
    /// <param name="kind">该数据源在父查询上下文中的角色定位</param>
    /// <param name="alias">该数据源在父查询上下文中的别名</param>
    /// <param name="action">阐述子查询各级构件的构建规则</param>
    public static T CreateFromTable<T>(string tableName, SelectSourceKind? kind, Alias alias, Func<Select, SelectSourceResult, T> action)
    {
        // Generic form of the method above: also a fresh scope, but it returns whatever the action
        // returns.
        var builder = new SelectQueryBuilder();
        return builder.SelectFromTable(tableName, kind, alias, action);
    }
}
