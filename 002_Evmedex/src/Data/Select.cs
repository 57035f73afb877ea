/*
 * Builds one SELECT statement in memory and renders it either as SQL or as an indented text dump.
 * A Select gathers sources keyed by case-insensitive name, result expressions, join crosses,
 * filters, sorts and an optional window. The shared SelectQueryBuilder hands out source ids and
 * aliases and keeps the CTE registry for every Select of the query. Rendering starts at the public
 * Build, which writes a WITH clause for all registered CTEs in dependency order and then the outer
 * query; CTE bodies are other Select instances rendered by the same private Build.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Evmedex.Collections;

namespace Evmedex.Data;

public sealed class Select: IDisplayable
{
    /// <summary>
    /// Shared with every Select and source made through it; the public Build emits all CTEs
    /// registered here, whichever of these Selects it is called on.
    /// </summary>
    private readonly SelectQueryBuilder _Builder;
    /// <summary>
    /// Keyed by source key ignoring case; each entry's Index is the count at the time it was added,
    /// and the entry with Index 0 is written as the FROM source.
    /// </summary>
    private readonly IMappedCollection<SelectSourceResult, string> _Sources;
    private readonly List<SelectResult> _Results;
    private readonly List<SelectCross> _Crosses;
    private readonly List<SelectExpression> _Filters;
    private readonly List<SelectSort> _Sorts;
    /// <summary>
    /// Both null by default; a null value leaves its clause out.
    /// </summary>
    private int? _Offset;
    private int? _Limit;

    internal Select(SelectQueryBuilder builder)
    {
        this._Builder = builder;
        this._Sources = MappedCollection.Empty<SelectSourceResult, string>(a => a.Source.Key, StringComparer.OrdinalIgnoreCase);
        this._Results = new();
        this._Crosses = new();
        this._Filters = new();
        this._Sorts = new();
    }

    /// <summary>
    /// False when any source is a CTE or any join point's master or slave expression is not itself
    /// independent; a non-recursive CTE whose body is independent is written before the
    /// dependency-ordered CTEs.
    /// </summary>
    public bool IsIndepend
    {
        get
        {
            if (_Sources.Any(a => a.Source is SelectCTE))
                return false;
            foreach (var c in _Crosses)
            {
                foreach (var p in c.Points)
                {
                    if(!p.Master.IsIndepend)
                        return false;
                    if (!p.Slave.IsIndepend)
                        return false;
                }   
            }
            return true;
        }
    }
    /// <summary>
    /// The source with Index 0, i.e. the first one added; throws when no source exists.
    /// </summary>
    public SelectSourceResult FirstSource => _Sources.FirstOrDefault(a => a.Index == 0) ?? throw new Exception("未发现任何联接表或表变量定义");
    /// <summary>
    /// The source with the highest Index, i.e. the one added last; throws the same way when empty.
    /// </summary>
    public SelectSourceResult LastSource => _Sources.OrderByDescending(a => a.Index).FirstOrDefault() ?? throw new Exception("未发现任何联接表或表变量定义");

    public SelectSourceResult GetOrAddTable(string tableName, SelectSourceKind? kind, Alias? alias)
    {
        // The index handed to the factory is the count before adding, so the first source added
        // becomes Index 0, the FROM source.
        _Sources.TryAdd(tableName, k => _Builder.TableSource(_Sources.Count, k, kind, alias), out var result);
        return result;
    }

    public SelectSourceResult GetOrAddCTE(string name, Select body, SelectSourceKind? kind, Alias? alias, bool isRecuisive = false)
    {
        // The CTE itself is registered by name in the shared builder's case-insensitive CTE
        // collection, not only in this Select.
        _Sources.TryAdd(name, k => _Builder.CTESource(_Sources.Count, name, body, kind, alias, isRecuisive), out var result);
        return result;
    }

    public SelectResult AddColumn(SelectSourceResult source, string name, string cast, Alias? alias)
        => AddColumn(new(source, name), cast, alias);

    public SelectResult AddColumn(SelectSourceResult source, string name, Alias? alias)
        => AddColumn(new(source, name), null, alias);

    public SelectResult AddColumn(SelectColumn column, Alias? alias)
        => AddColumn(column, null, alias);

    /// <summary>
    /// Wraps the column in SelectCast only for a non-empty cast; the result's index is its position
    /// in the SELECT list, e.g. the third column added gets 2.
    /// </summary>
    public SelectResult AddColumn(SelectColumn column, string? cast, Alias? alias)
    {
        SelectExpression exp = column;
        if(!string.IsNullOrEmpty(cast))
            exp = new SelectCast(exp, cast);
        var result = exp.ToResult(_Results.Count, alias, _Builder);
        _Results.Add(result);
        return result;
    }

    public SelectResult AddColumn(SelectSourceResult cteResult, SelectResult column, Alias? alias)
        => AddColumn(cteResult, column, null, alias);

    /// <summary>
    /// Builds the column reference from the CTE's source entry with ToToken, then casts and appends
    /// it like the overloads above.
    /// </summary>
    public SelectResult AddColumn(SelectSourceResult cteResult, SelectResult column, string? cast, Alias? alias)
    {
        var exp = cteResult.ToToken(column);
        if (!string.IsNullOrEmpty(cast))
            exp = new SelectCast(exp, cast);
        var result = exp.ToResult(_Results.Count, alias, _Builder);
        _Results.Add(result);
        return result;
    }

    public SelectResult AddCoalesce(Alias? alias, params SelectExpression[] expressions)
    {
        SelectExpression exp = SelectExpression.Function("COALESCE", expressions);
        var result = exp.ToResult(_Results.Count, alias, _Builder);
        _Results.Add(result);
        return result;
    }

    public SelectResult AddContains(SelectExpression value, Alias? alias, params SelectExpression[] expressions)
    {
        // The right operand is a function node with an empty name holding the candidate
        // expressions; AddNotContains differs only in the operator text.
        var exp = SelectExpression.Operation("IN", value, SelectExpression.Function(string.Empty, expressions));
        var result = exp.ToResult(_Results.Count, alias, _Builder);
        _Results.Add(result);
        return result;
    }

    public SelectResult AddNotContains(SelectExpression value, Alias? alias, params SelectExpression[] expressions)
    {
        var exp = SelectExpression.Operation("NOT IN", value, SelectExpression.Function(string.Empty, expressions));
        var result = exp.ToResult(_Results.Count, alias, _Builder);
        _Results.Add(result);
        return result;
    }

    public SelectResult AddAggregation(string function, SelectColumn column, Alias? alias)
    {
        // A null column yields no arguments, which takes the multi-argument branch below with an
        // empty array.
        IEnumerable<SelectColumn> columns = column != null ? [column] : Enumerable.Empty<SelectColumn>();
        return AddAggregation(function, columns, alias);
    }

    public SelectResult AddAggregation(string function, IEnumerable<SelectColumn> columns, Alias? alias)
    {
        // Each column gets its own aggregation node; exactly one node is used as is, while zero or
        // several become the arguments of an outer aggregation with the same function name.
        var arguments = columns.Select(c => SelectExpression.Aggregation(function, c)).ToArray();
        var exp = arguments.Length == 1 ? arguments[0] : SelectExpression.Aggregation(function, arguments);
        var result = exp.ToResult(_Results.Count, alias, _Builder);
        _Results.Add(result);
        return result;
    }

    public SelectResult AddExpression(SelectExpression expression, Alias alias)
    {
        var result = expression.ToResult(_Results.Count, alias, _Builder);
        _Results.Add(result);
        return result;
    }

    /// <summary>
    /// The mode is written before JOIN and the points form the ON condition; crosses are rendered
    /// in the order they were added.
    /// </summary>
    public SelectCross AddCross(string mode, params SelectCrossPoint[] points)
    {
        var cross = new SelectCross(mode, points);
        _Crosses.Add(cross);
        return cross;
    }

    public SelectExpression AddFilter(SelectExpression filter)
    {
        // Each filter is wrapped in parentheses and all are combined with AND in the WHERE clause.
        _Filters.Add(filter);
        return filter;
    }

    public SelectSort AddSort(SelectExpression expression, string? mode = null)
    {
        var sort = new SelectSort(expression, mode);
        _Sorts.Add(sort);
        return sort;
    }

    public SelectSort AddSort(SelectSourceResult cteResult, SelectResult column, string? cast = null, string? mode = null)
    {
        var exp = cteResult.ToToken(column);
        if (!string.IsNullOrEmpty(cast))
            exp = new SelectCast(exp, cast);
        return AddSort(exp, mode);
    }

    /// <summary>
    /// An offset of 0 is left out of the SQL but still shown by Display.
    /// </summary>
    public void SetWindow(int? offset, int? limit)
    {
        _Offset = offset;
        _Limit = limit;
    }

    /// <summary>
    /// SOURCES is always written with its count, the other sections only when non-empty; children
    /// are indented one tab deeper, and filters get a null alias name.
    /// </summary>
    public void Display(StringBuilder builder, int tabs, IntegerSet sources)
    {
        builder.NewLine(tabs).Append("SOURCES(").Append(_Sources.Count).Append("):");
        foreach (var s in _Sources)
            s.Display(builder, tabs + 1, sources);
        if (_Crosses.Any())
        {
            builder.NewLine(tabs).Append("CROSSES(").Append(_Crosses.Count).Append("):");
            foreach (var c in _Crosses)
                c.Display(builder, tabs + 1, sources);
        }
        if (_Results.Any())
        {
            builder.NewLine(tabs).Append("RESULTS(").Append(_Results.Count).Append("):");
            foreach (var r in _Results)
                r.Display(builder, tabs + 1, sources);
        }
        if (_Filters.Any())
        {
            builder.NewLine(tabs).Append("FILTERS(").Append(_Filters.Count).Append("):");
            foreach (var f in _Filters)
                f.Display(builder, tabs + 1, sources, null);
        }
        if (_Sorts.Any())
        {
            builder.NewLine(tabs).Append("SORTS(").Append(_Sorts.Count).Append("):");
            foreach (var s in _Sorts)
                s.Display(builder, tabs + 1, sources);
        }

        if (_Limit != null)
            builder.NewLine(tabs).Append("LIMIT:").Append(_Limit.Value);
        if (_Offset != null)
            builder.NewLine(tabs).Append("OFFSET:").Append(_Offset.Value);
    }
    public string Display()
    {
        var builder = new StringBuilder();
        // Starts at level zero with an empty source set.
        Display(builder, 0, new());
        return builder.ToString();
    }

    /// <summary>
    /// Adds the source ids used by every join point; in rendering these are the sources taking part
    /// in joins, and in CTE ordering they show which CTEs a body reads, since a CTE source's id is
    /// the CTE's Id.
    /// </summary>
    private void CollectSources(IntegerSet sources)
    {
        foreach (var c in _Crosses)
        {
            foreach (var p in c.Points)
            {
                sources.Add(p.Master.SourceResults.Select(s => s.Source.Id));
                sources.Add(p.Slave.SourceResults.Select(s => s.Source.Id));
            }
        }
    }

    /// <summary>
    /// Skips the line break on an empty builder so the statement doesn't start with a blank line;
    /// tabs indent CTE bodies.
    /// </summary>
    private static void AppendTabs(SQLStatementBuilder builder, int tabs)
    {
        if (!builder.IsEmpty)
        {
            builder.AppendLine();
            if (tabs > 0)
                builder.Append(new string('\t', tabs));
        }
    }

    private void Build(SQLStatementBuilder builder, int tabs)
    {
        if (_Sources.Count == 0)
            throw new Exception("未发现任何联接表或表变量定义");

        // Ids of sources used in joins; the FROM source's alias is written only if its id is here,
        // and the set is passed to every expression build.
        var s_with_source = new IntegerSet();
        CollectSources(s_with_source);
        // SELECT
        AppendTabs(builder, tabs);
        builder.Append("SELECT ");
        for (int i = 0; i < _Results.Count; i++)
        {
            var result = _Results[i];
            if (i > 0)
                builder.Append(", ");
            result.Body.Build(builder, s_with_source);
            if (result.Alias != null)
                builder.Append(" AS ").Append(result.Alias.Name);
        }

        // Keys of sources already written, used to find the single new source each join brings in.
        var s_rendered_sources = new StringSet(true);

        // FROM 
        AppendTabs(builder, tabs);
        builder.Append("FROM ");
        // The check above ensures at least one source, and the source added first has Index 0.
        var fromSource = _Sources.FirstOrDefault(sv => sv.Index == 0)!;
        fromSource.Source.BuildBody(builder);
        s_rendered_sources.Add(fromSource.Source.Key);
        // The FROM source is aliased only when it takes part in a join, and then its alias is
        // expected to be non-null.
        if (s_with_source.Contains(fromSource.Source.Id))
            builder.Append(" AS ").Append(fromSource.Alias!.Name);
        char SEP = ',';

        // JOIN 
        foreach (var c in _Crosses)
        {
            // Distinct sources across all points of this cross, keyed the same way as _Sources.
            var sources = MappedCollection.Empty<SelectSourceResult, string>(a => a.Source.Key, StringComparer.OrdinalIgnoreCase);
            foreach (var p in c.Points)
            {
                foreach (var m in p.Master.SourceResults)
                    sources.GetOrAdd(m, s => s.Source.Key, (s, k) => s);
                foreach (var s in p.Slave.SourceResults)
                    sources.GetOrAdd(s, s => s.Source.Key, (s, k) => s);
            }
            SelectSourceResult? joinSource = null;
            // Exactly one of them must be new, and that one is joined. Example: after FROM a, a
            // cross a.x = b.y joins b and a later cross b.z = c.w joins c; a cross naming both new
            // c and d throws NotSupportedException, while one naming only a and b throws the
            // missing-source exception.
            foreach (var s in sources)
            {
                if (s_rendered_sources.Contains(s.Source.Key))
                    continue;
                if (joinSource == null)
                    joinSource = s;
                else
                    throw new NotSupportedException($"不支持多表联接：{joinSource.Source.Key} of {string.Join(SEP, sources.Select(x => x.Source.Key))} vs {s.Source.Key} of {string.Join(SEP, s_rendered_sources)}");
            }
            if (joinSource == null)
                throw new Exception("未发现联接表或表变量定义：Bodies: " + string.Join(SEP, sources.Select(x => x.Source.Key)) + ", Rendered: " + string.Join(SEP, s_rendered_sources));
            // Marks the joined source as rendered, so later joins may link to it.
            s_rendered_sources.Add(joinSource.Source.Key);
            // Unlike FROM, the joined source's alias is written whenever it has one.
            AppendTabs(builder, tabs);
            builder.Append(c.Mode).Append(" JOIN ");
            joinSource.Source.BuildBody(builder);
            if (joinSource.Alias != null)
                builder.Append(" AS ").Append(joinSource.Alias.Name);
            // The first point opens ON and later ones are added with AND; each point is written
            // master = slave.
            for (int i = 0; i < c.Points.Count; i++)
            {
                var point = c.Points[i];
                builder.Append(i == 0 ? " ON " : " AND ").Append(point.Master, s_with_source).Append(" = ").Append(point.Slave, s_with_source);
            }
        }

        // WHERE 
        if (_Filters.Any())
        {
            AppendTabs(builder, tabs);
            builder.Append("WHERE ");
            for (int i = 0; i < _Filters.Count; i++)
            {
                if (i > 0)
                    builder.Append(" AND ");
                builder.Append('(');
                _Filters[i].Build(builder, s_with_source);
                builder.Append(")");
            }
        }

        // GROUP BY 
        if (_Results.Any(r => r.Body.IsAggregation))
        {
            // Grouping applies only when some result is aggregated; then every non-aggregated
            // result becomes a group key in SELECT order. Example: results a, b, COUNT(x) group by
            // a, b, while a list of only aggregates gets no GROUP BY.
            var non_aggregations = _Results.Where(r => !r.Body.IsAggregation);
            if (non_aggregations.Any())
            {
                AppendTabs(builder, tabs);
                builder.Append("GROUP BY ");
                bool f = true;
                foreach (var column in non_aggregations)
                {
                    if (f)
                        f = false;
                    else
                        builder.Append(", ");
                    column.Body.Build(builder, s_with_source);
                }
            }
        }

        // ORDER BY
        if (_Sorts.Any())
        {
            AppendTabs(builder, tabs);
            builder.Append("ORDER BY ");
            for (int i = 0; i < _Sorts.Count; i++)
            {
                if (i > 0)
                    builder.Append(", ");
                _Sorts[i].BuildBody(builder, s_with_source);
            }
        }

        // LIMIT and OFFSET values go through AddParameter instead of being written as literals;
        // OFFSET is also left out when it is 0.
        if (_Limit != null)
        {
            AppendTabs(builder, tabs);
            builder.Append("LIMIT {{{0}}}", e => e.AddParameter(_Limit.Value));
        }
        if (_Offset != null && _Offset > 0)
        {
            AppendTabs(builder, tabs);
            builder.Append("OFFSET {{{0}}}", e => e.AddParameter(_Offset.Value));
        }
    }

    public void Build(SQLStatementBuilder builder)
    {
        if (_Builder.CTEs.Any())
        {
            builder.Append("WITH ");
            var independs = new List<SelectCTE>();
            var dependables = new List<SelectCTE>();
            // Recursive CTEs go to the front, each one before those found earlier; non-recursive
            // CTEs with independent bodies follow in registration order; the rest are ordered by
            // weight below.
            foreach (var cte in _Builder.CTEs)
            {
                if (cte.IsRecursive)
                    independs.Insert(0, cte);
                else if (cte.Body.IsIndepend)
                    independs.Add(cte);
                else
                    dependables.Add(cte);
            }
            if (dependables.Count > 1)
            {
                // Each dependent CTE starts with weight 1, held in a one-element array because
                // anonymous-type properties are read-only. Only dependent CTEs are in the map, so
                // table ids and ids of other CTEs are skipped during the walk.
                var weights = dependables.Select(c => new { c.Id, Body = c, Weight = new int[] { 1 } }).MapBy(c => c.Id);
                foreach (var cte in weights)
                {
                    // Walks everything reachable from this CTE through its join sources; visited
                    // starts with the CTE itself so it never counts itself, and each reachable CTE
                    // gains at most one per starting CTE.
                    var visited = new IntegerSet();
                    visited.Add(cte.Id);
                    var pending = new Stack<int>();
                    pending.Push(cte.Id);
                    while (pending.Count > 0)
                    {
                        var srcs = new IntegerSet();
                        weights[pending.Pop()]!.Body.Body.CollectSources(srcs);
                        foreach (var s in srcs)
                        {
                            if (visited.Contains(s))
                                continue;
                            visited.Add(s);
                            // A CTE gains one for every CTE referencing it directly or indirectly,
                            // and sorts earlier.
                            // Example: if c depends on b and b on a, visiting b then c gives b 2, a 3,
                            // c 1.
                            if (weights[s] is { } c) //可能出现表名或变量名重复的情况
                            {
                                c.Weight[0] += 1;
                                pending.Push(s);
                            }
                        }
                    }
                }
                // Higher weight comes first; OrderByDescending is stable, so ties keep their
                // registration order.
                independs.AddRange(weights.OrderByDescending(x => x.Weight[0]).Select(x => x.Body));
            }
            else if (dependables.Count == 1)
                independs.Add(dependables[0]);
            // Only the first CTE can carry the RECURSIVE keyword, which is why recursive CTEs were
            // moved to the front.
            for (int i = 0; i < independs.Count; i++)
            {
                var cte = independs[i];
                if (i == 0)
                {
                    if (cte.IsRecursive)
                        builder.Append("RECURSIVE ");
                }
                else
                    builder.Append(", ");

                cte.BuildBody(builder);

                builder.Append(" AS (").AppendLine();
                // Each body is rendered by the private Build with one tab of indent inside the
                // parentheses.
                cte.Body.Build(builder, 1);
                builder.AppendLine().Append(')');
            }
        }
        // The outer query follows the WITH clause at level zero.
        Build(builder, 0);
    }

    /// <summary>
    /// Forwards to the shared builder; the caller's index is used as is, and the source is not
    /// added to this Select.
    /// </summary>
    public SelectSourceResult TableSource(int index, string tableName, SelectSourceKind? kind, Alias? alias)
        => _Builder.TableSource(index, tableName, kind, alias);

    public SelectSourceResult CTESource(int index, string name, Select body, SelectSourceKind? kind, Alias? alias, bool isRecuisive = false)
       => _Builder.CTESource(index, name, body, kind, alias, isRecuisive);

    public Select SelectFromTable(string tableName, SelectSourceKind? kind, Alias? alias, Action<Select, SelectSourceResult> action)
        => _Builder.SelectFromTable(tableName, kind, alias, action);

    public T SelectFromTable<T>(string tableName, SelectSourceKind? kind, Alias? alias, Func<Select, SelectSourceResult, T> action)
        => _Builder.SelectFromTable(tableName, kind, alias, action);

    /// <summary>
    /// Makes a new outer Select on the same shared builder whose first source is a CTE with this
    /// Select as its body; the action may be null.
    /// </summary>
    public Select FromCTE(string name, SelectSourceKind? kind, Alias? alias, Action<Select, SelectSourceResult> action, bool isRecuisive = false)
    {
        var select = new Select(this._Builder);
        var result = select.GetOrAddCTE(name, this, kind, alias, isRecuisive);
        action?.Invoke(select, result);
        return select;
    }

    public T FromCTE<T>(string name, SelectSourceKind? kind, Alias? alias, Func<Select, SelectSourceResult, T> action, bool isRecuisive = false)
    {
        var select = new Select(this._Builder);
        var result = select.GetOrAddCTE(name, this, kind, alias, isRecuisive);
        // Unlike the Action overload, this one calls the function without a null check, so the
        // function must not be null.
        return action(select, result);
    }

    /// <summary>
    /// The shared builder renders this Select and appends a closing semicolon.
    /// </summary>
    public SQLStatementBuilder Build()
        => _Builder.Build(this);

    /// <summary>
    /// Starts a fresh SelectQueryBuilder, so source ids, alias counters and the CTE registry begin
    /// anew for this query.
    /// </summary>
    public static Select CreateFromTable(string tableName, SelectSourceKind? kind, Alias? alias, Action<Select, SelectSourceResult> action)
    {
        var builder = new SelectQueryBuilder();
        return builder.SelectFromTable(tableName, kind, alias, action);
    }

    public static T CreateFromTable<T>(string tableName, SelectSourceKind? kind, Alias? alias, Func<Select, SelectSourceResult, T> action)
    {
        var builder = new SelectQueryBuilder();
        return builder.SelectFromTable(tableName, kind, alias, action);
    }
}

public static class SelectExtensions
{
    /// <summary>
    /// The selector runs and columns are added only while the returned sequence is enumerated, and
    /// again on each new enumeration.
    /// </summary>
    public static IEnumerable<SelectResult> AddColumns<TS>(this Select select, IEnumerable<TS> sources, Func<Select, TS, SelectResult> selector)
    {
        foreach (var src in sources)
        {
            yield return selector(select, src);
        }
    }
}
