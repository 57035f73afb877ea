/*
 * Models the row sources of a SELECT: plain tables and named common table expressions. Each source
 * has an Id, which Display records in a shared set, so a source met a second time prints a
 * recursion marker instead of being expanded again. SelectSourceResult binds a source to its
 * position, join kind and resolved alias, and asks the source to turn a column result into an
 * expression that refers to it.
 */
using Evmedex.Collections;
using System.Text;

namespace Evmedex.Data;

public abstract class SelectSource : IAliasBuilder
{
    protected SelectSource(int id)
    {
        Id = id;
    }

    public int Id { get; }

    public abstract string Key { get; }

    public abstract AliasKind AliasKind { get; }

    public abstract bool IsIndepend { get; }

    /// <summary>
    /// By default a source given no alias keeps none.
    /// </summary>
    protected virtual bool AliasRequired => false;

    public abstract void BuildBody(SQLStatementBuilder builder);

    protected abstract Alias MakeAlias();

    /// <summary>
    /// Unlike expressions, no kind restriction is applied here; each MakeAlias override sets the
    /// table or CTE kind itself.
    /// </summary>
    Alias IAliasBuilder.Build(Alias alias, IAliasProvider aliasProvider)
    {
        if (alias == null)
        {
            if (AliasRequired)
            {
                alias = MakeAlias();
            }
            else
            {
                return null;
            }
        }
        alias?.Bind(aliasProvider);
        return alias;
    }

    public abstract void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName);

    protected internal abstract SelectExpression ToToken(SelectSourceResult sourceResult, SelectResult columnResult);
}

public sealed class SelectSourceResult : IDisplayable
{
    public SelectSourceResult(int index, SelectSource source, SelectSourceKind? kind, Alias alias, IAliasProvider provider)
    {
        Index = index;
        Source = source;
        // A null kind falls back to the enum's default value.
        Kind = kind ?? default;
        Alias = ((IAliasBuilder)source).Build(alias, provider);
    }

    public int Index { get; }

    public SelectSource Source { get; }

    public Alias Alias { get; }

    public SelectSourceKind Kind { get; }

    public void Display(StringBuilder builder, int tabs, IntegerSet sources)
    {
        builder.NewLine(tabs)
            .Append("SOURCE ")
            .Append(Index)
            .Append(':');
        string aliasName = null;
        if (Alias != null)
        {
            aliasName = Alias.Name;
        }
        Source.Display(builder, tabs + 1, sources, aliasName);
    }

    public SelectExpression ToToken(SelectResult column)
    {
        return Source.ToToken(this, column);
    }
}

internal sealed class SelectTable : SelectSource
{
    public SelectTable(int id, string tableName) : base(id)
    {
        TableName = tableName;
    }

    public string TableName { get; }

    public override string Key => TableName;

    public override AliasKind AliasKind => AliasKind.Table;

    public override bool IsIndepend => true;

    public override void BuildBody(SQLStatementBuilder builder)
        => builder.Append(TableName);

    protected override Alias MakeAlias() => Alias.Auto.Restrict(AliasKind.Table);

    /// <summary>
    /// A table column needs no wrapping, so the result's own body expression is used as it is.
    /// </summary>
    protected internal override SelectExpression ToToken(SelectSourceResult sourceResult, SelectResult columnResult)
        => columnResult.Body;

    public override void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName)
    {
        // A source whose Id is already in the set is reported as recursive and not dumped again;
        // otherwise its Id is recorded before it is printed.
        if (sources.Contains(Id))
        {
            builder.Append("! TABLE RECURSIVED ").Append(Id);
        }
        else
        {
            sources.Add(Id);
            builder.Append("TABLE: ")
                .Append(Key)
                .Append("- Name:")
                .Append(TableName)
                .Append(", Id:")
                .Append(Id);
            if (!string.IsNullOrEmpty(aliasName))
            {
                builder.Append(", Alias:").Append(aliasName);
            }
        }
    }
}

internal sealed class SelectCTE : SelectSource
{
    public SelectCTE(int id, string name, Select body, bool isRecursive = false) : base(id)
    {
        Name = name;
        Body = body;
        IsRecursive = isRecursive;
    }

    public string Name { get; }

    public Select Body { get; }

    public bool IsRecursive { get; }


    public override string Key => Name;

    public override AliasKind AliasKind => AliasKind.CTE;

    /// <summary>
    /// Unlike a table, a CTE reports that it is not independent.
    /// </summary>
    public override bool IsIndepend => false;

    public override void BuildBody(SQLStatementBuilder builder)
    {
        builder.Append(Name);
    }

    protected override Alias MakeAlias() => Alias.Auto.Restrict(AliasKind.CTE);

    /// <summary>
    /// CTE columns are wrapped in a token that keeps the source result together with the column
    /// result.
    /// </summary>
    protected internal override SelectExpression ToToken(SelectSourceResult sourceResult, SelectResult columnResult)
        => new SelectCTEToken(sourceResult, columnResult);

    public override void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName)
    {
        if (sources.Contains(Id))
        {
            builder.Append("! CTE RECURSIVED ").Append(Id);
        }
        else
        {
            sources.Add(Id);
            if (IsRecursive)
            {
                builder.Append("RECURSIVE ");
            }
            builder.Append("CTE: ")
                .Append(Key)
                .Append("- Name: ")
                .Append(Name)
                .Append(", Id: ")
                .Append(Id);
            if (!string.IsNullOrEmpty(aliasName))
            {
                builder.Append(", Alias: ")
                    .Append(aliasName);
            }
            // The same source set is passed down, so a CTE body that refers back to this CTE stops
            // at the recursion marker.
            Body.Display(builder, tabs + 1, sources);
        }
    }
}
