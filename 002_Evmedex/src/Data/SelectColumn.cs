/*
 * Defines the parts of a SELECT statement model: column references, paired join columns, join and
 * sort clauses, result entries, and the abstract expression type with its factory methods and
 * operators. Most nodes offer Build, which writes SQL text into an SQLStatementBuilder, and
 * Display, which writes an indented debug dump into a StringBuilder. Aliases are settled when a
 * result is created: the expression's IAliasBuilder.Build keeps the given alias, makes a lazy one,
 * or returns none, then restricts it to the column kind and binds it to the provider. Dynamic
 * expressions collect text parts and replay them in order at build time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Evmedex.Collections;

namespace Evmedex.Data;

public sealed class SelectColumn : IAliasBuilder
{
    public SelectColumn(SelectSourceResult source, string name)
    {
        SourceResult = source;
        ColumnName = name;
    }

    /// <summary>
    /// A null alias stays null here; unlike SelectExpression, no automatic alias is made for a bare
    /// column.
    /// </summary>
    Alias IAliasBuilder.Build(Alias alias, IAliasProvider aliasProvider)
    {
        alias = alias?.Restrict(AliasKind.Column);
        alias?.Bind(aliasProvider);
        return alias;
    }

    /// <summary>
    /// The column is prefixed with its source's alias only when the source has an alias and its Id
    /// is in aliasReqSources. For example, source alias t1 and column name give "t1.name";
    /// otherwise just "name".
    /// </summary>
    public void Build(SQLStatementBuilder builder, IntegerSet aliasReqSources)
    {
        if (SourceResult.Alias != null)
        {
            if (aliasReqSources.Contains(SourceResult.Source.Id))
            {
                builder.Append(SourceResult.Alias.Name).Append('.');
            }
        }
        builder.Append(ColumnName);
    }

    public SelectSourceResult SourceResult { get; }

    public string ColumnName { get; }

    /// <summary>
    /// Dump format is "COLUMN: key[alias].column", with ", Alias: x" appended when a result alias
    /// is given.
    /// </summary>
    public void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName)
    {
        builder.Append("COLUMN: ")
            .Append(SourceResult.Source.Key);
        if (SourceResult.Alias != null)
        {
            builder.Append('[')
                .Append(SourceResult.Alias.Name)
                .Append(']');
        }
        builder.Append('.')
            .Append(ColumnName);
        if (!string.IsNullOrEmpty(aliasName))
        {
            builder.Append(", Alias: ").Append(aliasName);
        }
    }
    /// <summary>
    /// Lets a column be used directly in expression operators and factories by wrapping it in a
    /// SelectToken.
    /// </summary>
    public static implicit operator SelectExpression(SelectColumn column) => new SelectToken(column);
}

public sealed class SelectColumnArray
{
    public SelectColumnArray(SelectSourceResult owner, params SelectColumn[] columns)
    {
        Owner = owner;
        Columns = columns;
    }

    public SelectSourceResult Owner { get; }

    public SelectColumn[] Columns { get; }

    /// <summary>
    /// Equals and GetHashCode stay reference-based, because == is overloaded below to build join
    /// points instead of testing equality.
    /// </summary>
    public override bool Equals(object obj)
    {
        return base.Equals(obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    /// <summary>
    /// Pairs the columns by position into join points, master to slave. For example, arrays (a1,
    /// a2) and (b1, b2) give two points, a1➠b1 and a2➠b2. Arrays of different lengths throw.
    /// </summary>
    public static SelectCrossPoint[] operator ==(SelectColumnArray masterColumns, SelectColumnArray slaveColumns)
    {
        if (masterColumns.Columns.Length == slaveColumns.Columns.Length)
        {
            var array = new SelectCrossPoint[masterColumns.Columns.Length];
            for (int itor = 0; itor < masterColumns.Columns.Length; ++itor)
            {
                array[itor] = new SelectCrossPoint(masterColumns.Columns[itor], slaveColumns.Columns[itor]);
            }
            return array;
        }
        else
        {
            throw new System.Exception("两端列数必须一致");
        }
    }

    /// <summary>
    /// Always throws NotSupportedException; it exists only because C# requires != to be declared
    /// alongside ==.
    /// </summary>
    public static SelectCrossPoint[] operator !=(SelectColumnArray masterColumns, SelectColumnArray slaveColumns)
    {
        throw new System.NotSupportedException("暂不支持不等计算");
    }
}

public sealed class SelectCrossPoint
{
    public SelectCrossPoint(SelectExpression master, SelectExpression slave)
    {
        Master = master;
        Slave = slave;
    }

    public SelectExpression Master { get; }

    public SelectExpression Slave { get; }
}

public sealed class SelectCross : IDisplayable
{
    /// <summary>
    /// The points are copied into a new list, so later changes to the passed array do not reach
    /// Points.
    /// </summary>
    public SelectCross(string mode, params SelectCrossPoint[] points)
    {
        Mode = mode;
        Points = new List<SelectCrossPoint>(points);
    }

    public string Mode { get; }

    public IList<SelectCrossPoint> Points { get; }

    public bool Inline => false;

    public void Display(StringBuilder builder, int tabs, IntegerSet sources)
    {
        // Prints the mode header, then each point on its own line one level deeper, as master ➠
        // slave.
        builder.NewLine(tabs).Append(Mode).Append(" MODE CROSS");
        foreach (var point in Points)
        {
            builder.NewLine(tabs + 1);
            point.Master.Display(builder, tabs + 1, sources, null);
            builder.Append(" ➠ ");
            point.Slave.Display(builder, tabs + 1, sources, null);
        }
    }
}

public sealed class SelectSort : IDisplayable
{
    public SelectSort(SelectExpression expression, string mode)
    {
        Expression = expression;
        Mode = mode;
    }

    public SelectExpression Expression { get; }

    public string Mode { get; }

    public void Display(StringBuilder builder, int tabs, IntegerSet sources)
    {
        builder.Append("SORT BY ");
        Expression.Display(builder, tabs, sources, null);
        if (Mode != null)
        {
            builder.Append(' ').Append(Mode);
        }
    }

    /// <summary>
    /// Only a mode equal to DESC, ignoring case, writes " DESC"; any other mode, including null or
    /// ASC, writes nothing and leaves the default ascending order.
    /// </summary>
    public void BuildBody(SQLStatementBuilder builder, IntegerSet aliasReqSources)
    {
        Expression.Build(builder, aliasReqSources);
        if (string.Equals(Mode, "DESC", System.StringComparison.OrdinalIgnoreCase))
        {
            builder.Append(" DESC");
        }
    }
}

public abstract class SelectExpression : IAliasBuilder
{
    protected SelectExpression()
    {
    }

    /// <summary>
    /// Defaults to false because there is no setter; aggregate decorations and casts of aggregates
    /// override it.
    /// </summary>
    public virtual bool IsAggregation { get; }

    public virtual bool IsIndepend => true;

    public virtual bool Inline => true;

    /// <summary>
    /// When true, IAliasBuilder.Build makes an automatic lazy alias if none is given; SelectToken
    /// returns false so a plain column reference gets no alias.
    /// </summary>
    public virtual bool AliasRequired => true;

    protected internal virtual IEnumerable<SelectSourceResult> SourceResults
        => Enumerable.Empty<SelectSourceResult>();

    protected internal virtual string MakeName() => null;

    /// <summary>
    /// Returns a new lazy alias each call, so no two results share one alias instance.
    /// </summary>
    public virtual Alias MakeAlias() => Alias.Auto;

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
        // The alias is moved to the column kind before binding, so a lazy name is made by the
        // provider for a column.
        alias = alias?.Restrict(AliasKind.Column);
        alias?.Bind(aliasProvider);
        return alias;
    }

    protected abstract bool DoEquals(SelectExpression other);

    public override bool Equals(object obj)
    {
        if (obj == null)
        {
            return false;
        }

        if (obj is SelectExpression other)
        {
            return DoEquals(other);
        }
        return false;
    }

    protected abstract int DoGetHashCode(int @base);

    /// <summary>
    /// The runtime type's hash seeds the value, so two different expression kinds with equal
    /// content still hash differently.
    /// </summary>
    public override int GetHashCode()
    {
        return DoGetHashCode(GetType().GetHashCode());
    }

    /// <summary>
    /// The alias is resolved and bound inside the SelectResult constructor, at creation time.
    /// </summary>
    public SelectResult ToResult(int index, Alias alias, IAliasProvider provider) => new(index, this, alias, provider);
    public abstract void Build(SQLStatementBuilder builder, IntegerSet aliasReqSources);

    public abstract void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName);

    public static SelectExpression Null(string cast) => new SelectNull(cast);

    public static SelectExpression Literal<T>(T content) where T : unmanaged => new SelectLiteral<T>(content);

    public static SelectExpression ParameterRef(string name, Action<IExecutor> onExecute) => new SelectParameter(name, onExecute);

    public static SelectExpression Join(string @operator, params SelectExpression[] operands) => new SelectOperator(@operator, operands);

    /// <summary>
    /// Arguments are joined with ", " between the opening "name(" and the closing ")"; for example,
    /// Function("lower", x) builds lower(x).
    /// </summary>
    public static SelectExpression Function(string functionName, params SelectExpression[] args) => new SelectDecoration($"{functionName}(", Join(", ", args), ")", false);

    public static SelectExpression Operation(string @operator, params SelectExpression[] args) => new SelectOperator(@operator, args);

    /// <summary>
    /// Same shape as Function, but the decoration is flagged as an aggregation.
    /// </summary>
    public static SelectExpression Aggregation(string aggregation, params SelectExpression[] args) => new SelectDecoration($"{aggregation}(", Join(", ", args), ")", true);

    /// <summary>
    /// Builds a CASE with no body and a single WHEN condition THEN result branch, with
    /// resultOnFalse as the default.
    /// </summary>
    public static SelectExpression If(SelectExpression condition, SelectExpression resultOnTrue, SelectExpression resultOnFalse) => new SelectCase(null, new[] { new SelectCaseMatch(condition, resultOnTrue) }, resultOnFalse);

    public static SelectExpression Case(SelectExpression body, SelectCaseMatch[] matches, SelectExpression @default) => new SelectCase(body, matches, @default);

    public static SelectExpression Dynamic(Action<SQLStatementBuilder, IntegerSet> action) => new SelectDynamic(action);

    public static SelectExpression Dynamic<T>(T state, Action<T, SQLStatementBuilder, IntegerSet> action) => new SelectDynamic<T>(state, action);

    public static SelectExpression Dynamic(IEnumerable<SelectDynamicPart> parts) => new SelectDynamic<SelectDynamicParts>(new InternalSelectDynamicParts(parts), (ps, sb, ts) => ps.OnBuild(sb));

    /// <summary>
    /// onBuild runs at once, against a fresh part list; the collected parts are replayed into the
    /// SQL builder each time the expression is built.
    /// </summary>
    public static SelectExpression Dynamic(Action<SelectDynamicParts> onBuild)
    {
        var parts = new InternalSelectDynamicParts(null);
        onBuild(parts);
        return new SelectDynamic<SelectDynamicParts>(parts, (ps, sb, ts) => ps.OnBuild(sb));
    }

    /// <summary>
    /// Uses is null, because the overloaded == returns an SQL expression, not a bool.
    /// </summary>
    public static bool Equals(SelectExpression exp1, SelectExpression exp2)
    {
        if (exp1 is null)
        {
            return exp2 is null;
        }
        return exp1.Equals(exp2);
    }

    public static SelectExpression operator +(SelectExpression left, SelectExpression right) => new SelectOperator( " + ", left, right );

    /// <summary>
    /// Builds SQL rather than comparing. A null side turns into IS NULL on the other side, e.g. col
    /// == null gives "col IS NULL". When both sides are null, the result is TRUE cast to BOOL.
    /// </summary>
    public static SelectExpression operator ==(SelectExpression left, SelectExpression right)
    {
        if (left is not null)
        {
            if (right is not null)
            {
                return new SelectOperator(" = ", left, right);
            }
            else
            {
                return new SelectDecoration(null, left, " IS NULL", false);
            }
        }
        else if (right is not null)
        {
            return new SelectDecoration(null, right, " IS NULL", false);
        }
        else
        {
            return new SelectCast(new SelectLiteral<bool>(true), "BOOL");
        }
    }

    /// <summary>
    /// Mirrors ==: a null side turns into IS NOT NULL, and two nulls give FALSE cast to BOOL.
    /// </summary>
    public static SelectExpression operator !=(SelectExpression left, SelectExpression right)
    {
        if (left is not null)
        {
            if (right is not null)
            {
                return new SelectOperator(" <> ", left, right);
            }
            else
            {
                return new SelectDecoration(null, left, " IS NOT NULL", false);
            }
        }
        else if (right is not null)
        {
            return new SelectDecoration(null, right, " IS NOT NULL", false);
        }
        else
        {
            return new SelectCast(new SelectLiteral<bool>(false), "BOOL");
        }
    }

    public static SelectExpression operator >(SelectExpression left, SelectExpression right) => new SelectOperator(" > ", left, right);

    public static SelectExpression operator <(SelectExpression left, SelectExpression right) => new SelectOperator(" < ", left, right);

    public static SelectExpression operator >=(SelectExpression left, SelectExpression right) => new SelectOperator(" >= ", left, right);

    public static SelectExpression operator <=(SelectExpression left, SelectExpression right) => new SelectOperator(" <= ", left, right);
}

public sealed class SelectResult : IDisplayable
{
    internal SelectResult(int index, SelectExpression body, Alias alias, IAliasProvider provider)
    {
        Index = index;
        Body = body;
        // The body decides whether the given alias is kept, replaced by an automatic one, or
        // dropped to null.
        Alias = ((IAliasBuilder)body).Build(alias, provider);
    }

    public int Index { get; }

    public SelectExpression Body { get; }

    public Alias Alias { get; }

    /// <summary>
    /// A lazy alias name is first made here if it was not read before, so a provider must already
    /// be bound.
    /// </summary>
    public void Display(StringBuilder builder, int tabs, IntegerSet sources)
    {
        builder.NewLine(tabs)
            .Append("RESULT ")
            .Append(Index)
            .Append(':');
        string aliasName = null;
        if (Alias != null)
        {
            aliasName = Alias.Name;
        }
        Body.Display(builder, tabs + 1, sources, aliasName);
    }
}

public abstract class SelectDynamicParts
{
    protected SelectDynamicParts()
    {
    }

    public abstract void Add(string content);

    public abstract void Add(string content, params Action<IExecutor>[] actions);

    public abstract void OnBuild(SQLStatementBuilder builder);
}

public abstract class SelectDynamicPart
{
    protected SelectDynamicPart()
    {
    }

    public static SelectDynamicPart From(string content)
        => new SimpleSelectDynamicPart(content);

    public static SelectDynamicPart From(string content, params Action<IExecutor>[] actions)
        => new ParameterizedSelectDynamicPart(content, actions);

    public abstract void OnBuild(SQLStatementBuilder builder);
}

internal sealed class SimpleSelectDynamicPart : SelectDynamicPart
{
    private readonly string _Content;
    public SimpleSelectDynamicPart(string content)
    {
        _Content = content;
    }
    public override void OnBuild(SQLStatementBuilder builder)
    {
        builder.Append(_Content);
    }
}

internal sealed class ParameterizedSelectDynamicPart : SelectDynamicPart
{
    private readonly string _Content;
    private readonly Action<IExecutor>[] _Actions;

    public ParameterizedSelectDynamicPart(string content, Action<IExecutor>[] actions)
    {
        _Content += content;
        _Actions = actions;
    }
    /// <summary>
    /// With content, the content and its executor callbacks go to the builder together; otherwise
    /// only the callbacks are passed.
    /// </summary>
    public override void OnBuild(SQLStatementBuilder builder)
    {
        if(_Content == null)
        {
            builder.Append(_Actions);
        }
        else
        {
            builder.Append(_Content, _Actions);
        }
    }
}

internal sealed class InternalSelectDynamicParts : SelectDynamicParts
{
    public readonly List<SelectDynamicPart> _Parts;
    public InternalSelectDynamicParts(IEnumerable<SelectDynamicPart> parts)
    {
        _Parts = new List<SelectDynamicPart>();
        if (parts != null)
        {
            _Parts.AddRange(parts);
        }
    }
    public override void Add(string content)
    {
        _Parts.Add(new SimpleSelectDynamicPart(content));
    }
    public override void Add(string content, params Action<IExecutor>[] actions)
    {
        _Parts.Add(new ParameterizedSelectDynamicPart(content, actions));
    }
    /// <summary>
    /// Parts are written in the order they were added, with nothing placed between them.
    /// </summary>
    public override void OnBuild(SQLStatementBuilder builder)
    {
        foreach(var part in _Parts)
        {
            part.OnBuild(builder);
        }
    }
}
