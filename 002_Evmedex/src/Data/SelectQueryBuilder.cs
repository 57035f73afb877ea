/*
 * Holds the state shared by all Select objects of one query: a source-id counter, per-kind alias
 * counters and a case-insensitive registry of CTEs by name. Selects call back into it to create
 * table and CTE sources and to start a query from a table, and it renders the final statement
 * followed by a semicolon.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Evmedex.Collections;

namespace Evmedex.Data;

internal class SelectQueryBuilder : IAliasProvider
{
    /// <summary>
    /// One counter numbers tables and CTEs alike, so source ids within one builder don't repeat.
    /// </summary>
    private int _SourceId;
    private int _TableIndex;
    private int _ColumnIndex;
    private int _CTEIndex;
    private int _OtherIndex;

    private readonly IMappedCollection<SelectCTE, string> _CTEs;

    public SelectQueryBuilder()
    {
        this._CTEs = MappedCollection.Empty<SelectCTE, string>(c => c.Key, StringComparer.OrdinalIgnoreCase);
    }

    public IEnumerable<SelectCTE> CTEs => _CTEs;

    public SelectCTE GetOrAddCTE(string name, Select body, bool isRecursive = false)
    {
        // An existing CTE of that name is returned as is; a new one takes the next source id.
        return _CTEs.GetOrAdd(name, k => k, (k, s) => new(Interlocked.Increment(ref _SourceId), name, body, isRecursive));
    }

    /// <summary>
    /// Each kind has its own counter starting at 1: the first table alias is t1, the next t2, while
    /// the first column alias is c1; kinds other than Table, Column and CTE use o.
    /// </summary>
    string IAliasProvider.MakeAlias(AliasKind kind)
    {
        return kind switch
        {
            AliasKind.Table => 't' + Interlocked.Increment(ref _TableIndex).ToString(),
            AliasKind.Column => 'c' + Interlocked.Increment(ref _ColumnIndex).ToString(),
            AliasKind.CTE => 'x' + Interlocked.Increment(ref _CTEIndex).ToString(),
            _ => 'o' + Interlocked.Increment(ref _OtherIndex).ToString(),
        };
    }

    /// <summary>
    /// Each call creates a new table with a fresh id, even for a name used before; the alias is
    /// restricted to the table kind.
    /// </summary>
    internal SelectSourceResult TableSource(int index, string tableName, SelectSourceKind? kind, Alias? alias)
        => new(index, new SelectTable(Interlocked.Increment(ref _SourceId), tableName), kind, alias?.Restrict(AliasKind.Table), this);

    internal SelectSourceResult CTESource(int index, string name, Select body, SelectSourceKind? kind, Alias? alias, bool isRecursive = false)
        => new(index, GetOrAddCTE(name, body, isRecursive), kind, alias?.Restrict(AliasKind.CTE), this);

    internal Select SelectFromTable(string tableName, SelectSourceKind? kind, Alias? alias, Action<Select, SelectSourceResult> action)
    {
        var select = new Select(this);
        var result = select.GetOrAddTable(tableName, kind, alias);
        action?.Invoke(select, result);
        return select;
    }

    internal T SelectFromTable<T>(string tableName, SelectSourceKind? kind, Alias? alias, Func<Select, SelectSourceResult, T> action)
    {
        var select = new Select(this);
        var result = select.GetOrAddTable(tableName, kind, alias);
        return action(select, result);
    }

    internal SQLStatementBuilder Build(Select select)
    {
        var builder = new SQLStatementBuilder();
        select.Build(builder);
        builder.Append(';');
        return builder;
    }
}
