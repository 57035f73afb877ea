/*
 * Models the parts of a SQL SELECT as objects: aliases, row sources (tables and CTEs), columns,
 * join cross points, sort keys and an expression tree whose operator overloads build comparisons.
 * Sources, columns and expressions implement IAliasBuilder, so wrapping them in SelectSourceResult
 * or SelectResult picks a named or lazily generated alias and binds it to an IAliasProvider. Each
 * node writes itself two ways: Build emits SQL into a SQLStatementBuilder, and Display writes a
 * readable description, using an IntegerSet of visited source Ids to stop repeated descent.
 * Expression equality is structural, through DoEquals and DoGetHashCode in each subclass.
 */
using System.Collections.Concurrent;
using System.Globalization;
using System.Text;
using Evmedex.Collections;

namespace Evmedex.Data;

#region 通用成员

/// <summary>
/// 具名别名
/// </summary>
public abstract class Alias : IComparable<Alias>
{
    /// <summary>
    /// Process-wide counter shared by every Alias subclass; Interlocked.Increment in the
    /// constructor gives each new alias a unique Id that rises in creation order, even when aliases
    /// are made on several threads.
    /// </summary>
    private static int _Id;

    internal Alias(AliasKind kind = AliasKind.None)
    {
        Kind = kind;
        Id = Interlocked.Increment(ref _Id);
    }

    public abstract string Name { get; }

    internal AliasKind Kind { get; private set; }

    internal int Id { get; }

    /// <summary>
    /// Base aliases ignore providers and report false; in this code only LazyAlias overrides this
    /// to keep a provider.
    /// </summary>
    internal virtual bool Bind(IAliasProvider provider) { return false; }

    /// <summary>
    /// Changes Kind on this same instance and returns it for chaining, so every holder of the alias
    /// sees the new kind; for a LazyAlias it must run before Name is first read, since Kind is
    /// handed to the provider only then.
    /// </summary>
    internal Alias Restrict(AliasKind kind)
    {
        Kind = kind;
        return this;
    }

    /// <summary>
    /// Orders aliases by creation Id; a null other sorts before this alias, because 1 is returned.
    /// </summary>
    public int CompareTo(Alias other)
    {
        if (other == null) return 1;
        else return Id.CompareTo(other.Id);
    }

    /// <summary>
    /// 默认别名
    /// </summary>
    public static Alias Auto => new LazyAlias(AliasKind.None);

    /// <summary>
    /// 命名别名
    /// </summary>
    /// <param name="alias"></param>
    public static implicit operator Alias(string alias) => new NamedAlias(AliasKind.None, alias);
}

/// <summary>
/// Alias whose name is fixed at construction; it inherits the base Bind, so binding a provider has
/// no effect on it.
/// </summary>
internal sealed class NamedAlias : Alias
{
    public NamedAlias(AliasKind kind, string alias) : base(kind)
    {
        Name = alias;
    }

    public override string Name { get; }
}

internal sealed class LazyAlias : Alias
{
    /// <summary>
    /// Provider stored by Bind and consulted once, on the first read of Name.
    /// </summary>
    private IAliasProvider _Provider;
    /// <summary>
    /// Cached generated name; once set, later Bind calls change _Provider but not this value.
    /// </summary>
    private string _Name;

    public LazyAlias(AliasKind kind) : base(kind) { }

    /// <summary>
    /// Returns true only when the provider is a different instance from the one held, compared by
    /// reference, so rebinding the same provider reports no change.
    /// </summary>
    internal override bool Bind(IAliasProvider provider)
    {
        if (!ReferenceEquals(provider, _Provider)) {
            _Provider = provider;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Generates the name on first access from the bound provider using the current Kind and caches
    /// it; reading Name before any Bind throws InvalidOperationException.
    /// </summary>
    public override string Name
        => _Name ??= _Provider?.MakeAlias(Kind) ?? throw new InvalidOperationException("未绑定别名提供器");
}

/// <summary>
/// 可以被select引用的数据源
/// </summary>
public abstract class SelectSource : IAliasBuilder
{
    /// <summary>
    /// Id identifies the source in alias-required sets passed to Build and in the visited set
    /// passed to Display.
    /// </summary>
    protected SelectSource(int id)
    {
        Id = id;
    }

    public int Id { get; }

    /// <summary>
    /// 表达式Key，这个Key不绑定别名，当多次出现在Hierarchization中，会作为同一个对象处理；
    /// <para>为null时则不会被放入索引表中，总是作为一个临时表处理</para>
    /// </summary>
    public abstract string Key { get; }

    /// <summary>
    /// 自动别名类型
    /// </summary>
    public abstract AliasKind AliasKind { get; }

    /// <summary>
    /// 是否需要生成别名
    /// </summary>
    protected virtual bool AliasRequired => false;

    /// <summary>
    /// 指示数据源是否独立，当构建引用项时，不独立的项目需要被预先构建
    /// </summary>
    public abstract bool IsIndepend { get; }

    /// <summary>
    /// With no alias given, a source gets a generated one only when AliasRequired is true;
    /// otherwise the result has no alias. Any given or generated alias is then bound to the
    /// provider, which names a lazy alias later.
    /// </summary>
    Alias IAliasBuilder.Build(Alias alias, IAliasProvider aliasProvider)
    {
        if (alias == null) {
            if (AliasRequired) alias = MakeAlias();
            else return null;
        }
        alias?.Bind(aliasProvider);
        return alias;
    }

    public abstract void BuildBody(SQLStatementBuilder builder);

    protected abstract Alias MakeAlias();

    public abstract void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName);

    /// <summary>
    /// Turns one result column of this source into an expression an outer query can use; tables
    /// return the expression itself, CTEs a name reference.
    /// </summary>
    protected internal abstract SelectExpression ToToken(SelectSourceResult sourceResult, SelectResult columnResult);
}

/// <summary>
/// 数据源构建结果
/// </summary>
public sealed class SelectSourceResult : IDisplayable
{
    /// <summary>
    /// Kind falls back to the enum's default value when null is passed; the alias comes from the
    /// source's own IAliasBuilder.Build, so it can end up null.
    /// </summary>
    public SelectSourceResult(int index, SelectSource source, SelectSourceKind? kind, Alias alias, IAliasProvider provider)
    {
        Index = index;
        Source = source;
        Kind = kind ?? default;
        Alias = ((IAliasBuilder)source).Build(alias, provider);
    }

    /// <summary>
    /// 引用源构建顺序
    /// </summary>
    public int Index { get; }
    /// <summary>
    /// 引用源
    /// </summary>
    public SelectSource Source { get; }
    /// <summary>
    /// 构建的别名
    /// </summary>
    public Alias Alias { get; }
    /// <summary>
    /// 构建的连接类型
    /// </summary>
    public SelectSourceKind Kind { get; }

    /// <summary>
    /// Alias.Name is read only when an alias exists; for a lazy alias that read makes the provider
    /// generate the name.
    /// </summary>
    public void Display(StringBuilder builder, int tabs, IntegerSet sources)
    {
        builder.NewLine(tabs).Append("SOURCE ").Append(Index).Append(':');
        string alias = null;
        if (Alias != null) alias = Alias.Name;
        Source.Display(builder, tabs + 1, sources, alias);
    }

    /// <summary>
    /// Delegates to the source, passing this result so a CTE token can carry this result's alias.
    /// </summary>
    public SelectExpression ToToken(SelectResult column)
        => Source.ToToken(this, column);
}

/// <summary>
/// 数据库表作为来源
/// </summary>
internal sealed class SelectTable : SelectSource
{
    public SelectTable(int id, string tableName) : base(id)
    {
        TableName = tableName;
    }

    public string TableName { get; }

    /// <summary>
    /// The table name doubles as the Key, so references to the same table name share one key.
    /// </summary>
    public override string Key => TableName;

    public override AliasKind AliasKind => AliasKind.Table;

    public override bool IsIndepend => true;

    /// <summary>
    /// A table column is used as is: the result's own expression is returned, with no name-based
    /// indirection.
    /// </summary>
    protected internal override SelectExpression ToToken(SelectSourceResult sourceResult, SelectResult columnResult)
        => columnResult.Body;
    
    /// <summary>
    /// Generated table aliases are lazy and resolved with Table kind when first named.
    /// </summary>
    protected override Alias MakeAlias() => Alias.Auto.Restrict(AliasKind.Table);

    public override void BuildBody(SQLStatementBuilder builder)
    {
        builder.Append(TableName);
    }

    /// <summary>
    /// sources records Ids already displayed; a repeated Id prints a marker and returns instead of
    /// describing the table again.
    /// </summary>
    public override void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName)
    {
        if (sources.Contains(Id)) {
            builder.Append("! TABLE RECURSIVED ")
                .Append(Id);
            return;
        }
        sources.Add(Id);
        builder.Append("TABLE: ").Append(Key)
            .Append("- Name:").Append(TableName)
            .Append(", Id:").Append(Id);
        if (!string.IsNullOrEmpty(aliasName)) {
            builder.Append(", Alias:").Append(aliasName);
        }
    }
}

/// <summary>
/// CTE
/// </summary>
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
    /// Marked not independent, which by the base class's documentation means it must be built
    /// before the items that reference it.
    /// </summary>
    public override bool IsIndepend => false;

    /// <summary>
    /// CTE columns are referenced by name through a SelectCTEToken rather than by repeating the
    /// inner expression.
    /// </summary>
    protected internal override SelectExpression ToToken(SelectSourceResult sourceResult, SelectResult columnResult)
        => new SelectCTEToken(sourceResult, columnResult);

    protected override Alias MakeAlias() => Alias.Auto.Restrict(AliasKind.CTE);

    /// <summary>
    /// Only the CTE name is written here; its Body is not emitted by this method.
    /// </summary>
    public override void BuildBody(SQLStatementBuilder builder)
    {
        builder.Append(Name);
    }

    /// <summary>
    /// The Id is added before Body is displayed, so if the body reaches this CTE again it prints
    /// the RECURSIVED marker instead of descending without end; RECURSIVE is printed only when
    /// IsRecursive is set.
    /// </summary>
    public override void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName)
    {
        if (sources.Contains(Id)) {
            builder.Append("! CTE RECURSIVED ")
                .Append(Id);
            return;
        }
        sources.Add(Id);
        if (IsRecursive)
            builder.Append("RECURSIVE ");

        builder.Append("CTE: ").Append(Key)
            .Append("- Name: ").Append(Name)
            .Append(", Id: ").Append(Id);
        if (!string.IsNullOrEmpty(aliasName)) {
            builder.Append(", Alias: ").Append(aliasName);
        }

        Body.Display(builder, tabs + 1, sources);
    }
}

#endregion

#region Select语句部件

// SQL列
public sealed class SelectColumn : IAliasBuilder
{
    /// <summary>
    /// A column is a name tied to one built source result, whose alias may later prefix it.
    /// </summary>
    public SelectColumn(SelectSourceResult source, string name)
    {
        SourceResult = source;
        ColumnName = name;
    }

    /// <summary>
    /// 构建列名
    /// </summary>
    /// <param name="builder">构造器</param>
    /// <param name="aliasReqSources">必要引用源表，引用源保存时也使用引用耗，从而间接获取别名标记</param>
    public void Build(SQLStatementBuilder builder, IntegerSet aliasReqSources)
    {
        // The alias prefix is written only when the source has an alias and its source Id is in
        // aliasReqSources; e.g. alias t1 on source Id 5 writes t1.code when 5 is in the set, else
        // just code.
        if (SourceResult.Alias != null && aliasReqSources.Contains(SourceResult.Source.Id)) {
            builder.Append(SourceResult.Alias.Name).Append('.');
        }
        builder.Append(ColumnName);
    }

    public SelectSourceResult SourceResult { get; }

    public string ColumnName { get; }

    /// <summary>
    /// Shows source key, alias in brackets when present, then the column name.
    /// </summary>
    public void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName)
    {
        builder.Append("COLUMN: ")
            .Append(SourceResult.Source.Key);
        if (SourceResult.Alias != null) {
            builder.Append('[')
                .Append(SourceResult.Alias.Name)
                .Append(']');
        }
        builder.Append('.')
            .Append(ColumnName);
        if (!string.IsNullOrEmpty(aliasName)) {
            builder.Append(", Alias: ")
                .Append(aliasName);
        }
    }

    /// <summary>
    /// Unlike expressions, a column never gets a generated alias: null stays null, and a given
    /// alias is forced to Column kind and bound.
    /// </summary>
    Alias IAliasBuilder.Build(Alias alias, IAliasProvider aliasProvider)
    {
        alias = alias?.Restrict(AliasKind.Column);
        alias?.Bind(aliasProvider);
        return alias;
    }

    /// <summary>
    /// Lets a column stand wherever an expression is expected by wrapping it in a SelectToken.
    /// </summary>
    public static implicit operator SelectExpression(SelectColumn column) => new SelectToken(column);
}

/// <summary>
/// 列序列
/// </summary>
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
    /// Equals and GetHashCode keep default reference semantics; they are overridden because == and
    /// != are redefined below to build join pairs rather than compare.
    /// </summary>
    public override bool Equals(object obj) => base.Equals(obj);

    public override int GetHashCode() => base.GetHashCode();

    /// <summary>
    /// Pairs the two column lists by position into cross points, each column converted to a
    /// SelectToken; e.g. (a, b) == (x, y) gives [a→x, b→y]. Lists of different lengths throw.
    /// </summary>
    public static SelectCrossPoint[] operator ==(SelectColumnArray masterColumns, SelectColumnArray slaveColumns)
    {
        if (masterColumns.Columns.Length == slaveColumns.Columns.Length) {
            SelectCrossPoint[] points = new SelectCrossPoint[masterColumns.Columns.Length];
            for (int i = 0; i < masterColumns.Columns.Length; i++) {
                points[i] = new SelectCrossPoint(masterColumns.Columns[i], slaveColumns.Columns[i]);
            }
            return points;
        }
        else {
            throw new Exception("两端列数必须一致");
        }
    }

    /// <summary>
    /// Pairing by inequality is rejected with NotSupportedException.
    /// </summary>
    public static SelectCrossPoint[] operator !=(SelectColumnArray masterColumns, SelectColumnArray slaveColumns)
        => throw new NotSupportedException("暂不支持不等计算");
}

/// <summary>
/// 交叉点
/// </summary>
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

/// <summary>
/// 位置表
/// </summary>
public sealed class SelectCross : IDisplayable
{
    /// <summary>
    /// Points are copied into a new list, so later additions to Points leave the caller's array
    /// untouched.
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
        // Each point prints on its own line one tab deeper, master first, then slave.
        builder.NewLine(tabs).Append(Mode).Append(" MODE CROSS");
        foreach (var point in Points) {
            builder.NewLine(tabs + 1);
            point.Master.Display(builder, tabs + 1, sources, null);
            builder.Append(" ➠ ");
            point.Slave.Display(builder, tabs + 1, sources, null);
        }
    }
}

/// <summary>
/// 排序
/// </summary>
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
        if(Mode != null) builder.Append(' ').Append(Mode);
    }

    /// <summary>
    /// Only a Mode equal to DESC, ignoring case, writes DESC; null, ASC or any other text writes
    /// nothing, leaving the database's default ascending order.
    /// </summary>
    public void BuildBody(SQLStatementBuilder builder, IntegerSet aliasReqSources)
    {
        Expression.Build(builder, aliasReqSources);
        if (string.Equals(Mode, "DESC", StringComparison.OrdinalIgnoreCase)) {
            builder.Append(" DESC");
        }
    }
}

/// <summary>
/// SELECT结果集的表达式部件
/// </summary>
public abstract class SelectExpression : IAliasBuilder
{
    /// <summary>
    /// 是否是聚合函数
    /// </summary>
    public virtual bool IsAggregation => false;

    /// <summary>
    /// 指示表达式是否独立，当构建引用项时，不独立的项目需要被预先构建
    /// </summary>
    public virtual bool IsIndepend => true;

    /// <summary>
    /// 指示表达式是否嵌入结果进行
    /// </summary>
    public virtual bool Inline => true;

    /// <summary>
    /// 指示是否总是需要生成唯一名称的列
    /// </summary>
    public virtual bool AliasRequired => true;
    
    /// <summary>
    /// Sources the expression reads from; the base has none, SelectToken and SelectCTEToken yield
    /// one, and SelectCast forwards its body's.
    /// </summary>
    protected internal virtual IEnumerable<SelectSourceResult> SourceResults => [];

    /// <summary>
    /// The generated alias is lazy, named by the provider when first read.
    /// </summary>
    public virtual Alias MakeAlias() => Alias.Auto;

    /// <summary>
    /// 构造一个可以用于select结果引用的名称，当AliasRequired有设置且无法引用时构造统一名称，可以使用expression as name；若为null，则强制使用唯一名称的引用
    /// </summary>
    /// <returns></returns>
    protected internal virtual string MakeName() => null;

    /// <summary>
    /// An alias is generated only when none is given and AliasRequired is true. Any alias,
    /// including one converted from a string, is then switched to Column kind in place and bound to
    /// the provider.
    /// </summary>
    Alias IAliasBuilder.Build(Alias alias, IAliasProvider aliasProvider)
    {
        if (alias == null) {
            if (AliasRequired) alias = MakeAlias();
            else return null;
        }

        alias = alias?.Restrict(AliasKind.Column);
        alias?.Bind(aliasProvider);
        return alias;
    }

    #region 公共静态方法

    /// <summary>
    /// 空值表达式
    /// </summary>
    /// <param name="cast">空值的类型</param>
    /// <returns></returns>
    public static SelectExpression Null(string cast) => new SelectNull(cast);

    /// <summary>
    /// 构建字面量表达式
    /// </summary>
    /// <typeparam name="T">值类型</typeparam>
    /// <param name="content">值</param>
    public static SelectExpression Literal<T>(T content) where T : unmanaged => new SelectLiteral<T>(content);

    /// <summary>
    /// 参数化的数值
    /// </summary>
    /// <param name="name">参数名，不含$</param>
    public static SelectExpression ParameterRef(string name, Action<IExecutor> onExecute) => new SelectParameter(name, onExecute);

    /// <summary>
    /// 构建用于连接的表达式
    /// </summary>
    /// <param name="operator">操作符</param>
    /// <param name="operands">参与运算的操作数</param>
    public static SelectExpression Join(string @operator, params SelectExpression[] operands)
        => new SelectOperator(@operator, operands);

    /// <summary>
    /// 构建函数表达式
    /// </summary>
    /// <param name="functionName">函数名</param>
    /// <param name="args">函数参数</param>
    public static SelectExpression Function(string functionName, params SelectExpression[] args)
        => new SelectDecoration(functionName + '(', Join(", ", args), ")");

    /// <summary>
    /// 构建运算表达式
    /// </summary>
    /// <param name="operator"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    public static SelectExpression Operation(string @operator, params SelectExpression[] args)
        => new SelectOperator(@operator, args);

    /// <summary>
    /// 构建聚合表达式
    /// </summary>
    /// <param name="aggregation"></param>
    /// <param name="args"></param>
    /// <returns></returns>
    public static SelectExpression Aggregation(string aggregation, params SelectExpression[] args)
        => new SelectDecoration(aggregation + '(', Join(", ", args), ")", true);

    /// <summary>
    /// 构建分支表达式
    /// </summary>
    /// <remarks>
    /// 这个方法是等效于CASE...WHEN...的表达式，当条件不满足时使用默认值
    /// </remarks>
    /// <param name="condition">条件</param>
    /// <param name="resultOnTrue">满足时的结果</param>
    /// <param name="resultOnFalse">不满足时的结果</param>
    public static SelectExpression If(SelectExpression condition, SelectExpression resultOnTrue, SelectExpression resultOnFalse)
        => new SelectCase(null, [new(condition, resultOnTrue)], resultOnFalse);

    /// <summary>
    /// 构建通用表达式
    /// </summary>
    /// <param name="body">主体</param>
    /// <param name="matches">匹配数组</param>
    /// <param name="default">不匹配时的默认值</param>
    public static SelectExpression Case(SelectExpression body, SelectCaseMatch[] matches, SelectExpression @default)
        => new SelectCase(body, matches, @default);

    /// <summary>
    /// 构建动态片段
    /// </summary>
    /// <param name="action">动态语句构建委托</param>
    public static SelectExpression Dynamic(Action<SQLStatementBuilder, IntegerSet> action)
        => new SelectDynamic(action);

    /// <summary>
    /// 构建动态片段
    /// </summary>
    /// <param name="state">用于参数化构建动态语句的共享对象</param>
    /// <param name="action">动态语句构建委托，应当是静态方法或者静态Lambda可以防止额外的对象构造</param>
    /// <typeparam name="T">状态类型</typeparam>
    public static SelectExpression Dynamic<T>(T state, Action<T, SQLStatementBuilder, IntegerSet> action)
        => new SelectDynamic<T>(state, action);

    /// <summary>
    /// 构建动态片段
    /// </summary>
    /// <param name="parts">分片集合</param>
    public static SelectExpression Dynamic(IEnumerable<SelectDynamicPart> parts)
        => new SelectDynamic<SelectDynamicParts>(new InternalSelectDynamicParts(parts), (ps, sb, ts) => ps.OnBuild(sb));

    /// <summary>
    /// 构建动态片段
    /// </summary>
    /// <param name="onBuild">根据传入的参数进行分片的构建</param>
    /// <returns></returns>
    public static SelectExpression Dynamic(Action<SelectDynamicParts> onBuild)
    {
        // The container exists before onBuild runs, so the callback fills it at once; each later
        // build replays those parts in order.
        var parts = new InternalSelectDynamicParts(null);
        onBuild((SelectDynamicParts)parts);
        // The IntegerSet argument is ignored, so parts write their text without alias prefixes.
        return new SelectDynamic<SelectDynamicParts>(parts, (ps, sb, ts) => ps.OnBuild(sb));
    }

    /// <summary>
    /// 指示选择表达式的比较
    /// </summary>
    /// <param name="exp1">左侧表达式</param>
    /// <param name="exp2">右侧表达式</param>
    /// <returns></returns>
    public static bool Equals(SelectExpression exp1, SelectExpression exp2)
    {
        // Null-safe equality: two nulls are equal, one null is not, otherwise the instance Equals
        // decides.
        return exp1 is null ? exp2 is null : exp1.Equals(exp2);
    }

    #endregion

    #region 运算符重载

    /// <summary>
    /// Joins the two operands with " + " in an operator node.
    /// </summary>
    public static SelectExpression operator +(SelectExpression left, SelectExpression right)
        => new SelectOperator(" + ", [left, right]);

    /// <summary>
    /// Null operands become IS NULL tests instead of "= NULL": x == null gives x IS NULL, null ==
    /// null gives a true literal cast to BOOL, and two expressions give x = y. Because this
    /// operator returns an expression, null checks in this code use "is null" instead of ==.
    /// </summary>
    public static SelectExpression operator ==(SelectExpression left, SelectExpression right)
        => left is null
            ? right is null ? new SelectCast(new SelectLiteral<bool>(true), "BOOL") : (new SelectDecoration(null, right, " IS NULL", false))
            : right is null ? (new SelectDecoration(null, left, " IS NULL", false)) : new SelectOperator(" = ", [left, right]);

    /// <summary>
    /// Mirror of ==: one null operand gives IS NOT NULL, two nulls give a false literal cast to
    /// BOOL, otherwise " &lt;&gt; ".
    /// </summary>
    public static SelectExpression operator !=(SelectExpression left, SelectExpression right)
        => left is null
            ? right is null ? new SelectCast(new SelectLiteral<bool>(false), "BOOL") : (new SelectDecoration(null, right, " IS NOT NULL", false))
            : right is null ? (new SelectDecoration(null, left, " IS NOT NULL", false)) : new SelectOperator(" <> ", [left, right]);

    /// <summary>
    /// The ordering operators build plain binary operator nodes, with no special handling of null
    /// operands.
    /// </summary>
    public static SelectExpression operator >(SelectExpression left, SelectExpression right)
        => new SelectOperator(" > ", [left, right]);

    public static SelectExpression operator <(SelectExpression left, SelectExpression right)
        => new SelectOperator(" < ", [left, right]);

    public static SelectExpression operator >=(SelectExpression left, SelectExpression right)
        => new SelectOperator(" >= ", [left, right]);

    public static SelectExpression operator <=(SelectExpression left, SelectExpression right)
        => new SelectOperator(" <= ", [left, right]);

    #endregion

    #region 相等比较

    /// <summary>
    /// Subclasses compare their own fields; Equals has already turned away null and non-expression
    /// objects.
    /// </summary>
    protected abstract bool DoEquals(SelectExpression other);

    protected abstract int DoGetHashCode(int @base);

    public override bool Equals(object obj)
    {
        if (obj == null) return false;
        return obj is SelectExpression other && DoEquals(other);
    }

    /// <summary>
    /// Seeds the hash with the runtime type's hash, and each subclass XORs its fields onto that
    /// per-type value.
    /// </summary>
    public override int GetHashCode() => DoGetHashCode(GetType().GetHashCode());

    #endregion

    /// <summary>
    /// The alias is settled while SelectResult is constructed, by this expression's IAliasBuilder
    /// rules.
    /// </summary>
    public SelectResult ToResult(int index, Alias alias, IAliasProvider provider)
        => new SelectResult(index, this, alias, provider);

    /// <summary>
    /// aliasReqSources holds the Ids of sources whose columns must carry their alias prefix.
    /// </summary>
    public abstract void Build(SQLStatementBuilder builder, IntegerSet aliasReqSources);

    public abstract void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName);
}

/// <summary>
/// A built select result: its position, its expression and the alias chosen for it.
/// </summary>
public sealed class SelectResult : IDisplayable
{
    internal SelectResult(int index, SelectExpression body, Alias alias, IAliasProvider provider)
    {
        Index = index;
        Body = body;
        // Null when no alias was given and the body does not require one, as for a plain column.
        Alias = ((IAliasBuilder)body).Build(alias, provider);
    }

    /// <summary>
    /// 结果顺序
    /// </summary>
    public int Index { get; }
    /// <summary>
    /// 主体
    /// </summary>
    public SelectExpression Body { get; }
    /// <summary>
    /// 构建的别名
    /// </summary>
    public Alias Alias { get; }

    public void Display(StringBuilder builder, int tabs, IntegerSet sources)
    {
        // As with sources, reading Name here can make a lazy alias generate its name.
        builder.NewLine(tabs).Append("RESULT ").Append(Index).Append(':');
        string alias = null;
        if(Alias != null) alias = Alias.Name;
        Body.Display(builder, tabs + 1, sources, alias);
    }
}

/// <summary>
/// 分片表达式
/// </summary>
public abstract class SelectDynamicParts
{
    public abstract void Add(string content);

    public abstract void Add(string content, params Action<IExecutor>[] actions);

    /// <summary>
    /// Writes every collected part in the order it was added.
    /// </summary>
    public abstract void OnBuild(SQLStatementBuilder builder);
}

/// <summary>
/// 分片表达式
/// </summary>
public abstract class SelectDynamicPart
{
    /// <summary>
    /// Part made of fixed text only.
    /// </summary>
    public static SelectDynamicPart From(string content)
        => new SimpleSelectDynamicPart(content);

    /// <summary>
    /// Part whose text goes to the builder together with executor actions.
    /// </summary>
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
    /// <summary>
    /// Actions handed to the builder with the content, each taking an IExecutor.
    /// </summary>
    private readonly Action<IExecutor>[] _Actions;

    public ParameterizedSelectDynamicPart(string content, Action<IExecutor>[] actions)
    {
        _Content += content;
        _Actions = actions;
    }

    public override void OnBuild(SQLStatementBuilder builder)
    {
        if (_Content == null) {
            // content为null时则把actions作为对象传入
            builder.Append((object)_Actions);
        }
        else {
            // Content and actions go to the builder together through its Append(string, actions)
            // overload.
            builder.Append(_Content, _Actions);
        }
    }
}

internal sealed class InternalSelectDynamicParts : SelectDynamicParts
{
    /// <summary>
    /// Parts kept in insertion order, which OnBuild follows.
    /// </summary>
    public readonly List<SelectDynamicPart> _Parts;

    public InternalSelectDynamicParts(IEnumerable<SelectDynamicPart> parts)
    {
        _Parts = [];
        // A null sequence yields an empty container, which Dynamic(Action) relies on before
        // filling it.
        if (parts != null) _Parts.AddRange(parts);
    }

    public override void Add(string content)
        => _Parts.Add(new SimpleSelectDynamicPart(content));

    public override void Add(string content, params Action<IExecutor>[] actions)
        => _Parts.Add(new ParameterizedSelectDynamicPart(content, actions));

    public override void OnBuild(SQLStatementBuilder builder)
    {
        foreach (var item in _Parts) {
            item.OnBuild(builder);
        }
    }
}

/// <summary>
/// 空值
/// </summary>
internal sealed class SelectNull : SelectExpression
{
    public SelectNull(string cast)
    {
        Cast = cast;
    }

    public string Cast { get; }

    /// <summary>
    /// Cast names compare ignoring case.
    /// </summary>
    protected override bool DoEquals(SelectExpression other)
    {
        return other is SelectNull operand && string.Equals(Cast, operand.Cast, StringComparison.OrdinalIgnoreCase);
    }

    protected override int DoGetHashCode(int @base)
    {
        return @base ^ Cast.GetHashCode();   
    }

    public override void Build(SQLStatementBuilder builder, IntegerSet aliasReqSources)
    {
        // Writes a typed null in the "::" cast syntax, e.g. cast int4 writes NULL::int4.
        builder.Append("NULL::").Append(Cast);
    }

    public override void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName)
    {
        // The description uses "as" where the SQL uses "::".
        builder.Append("NULL as ").Append(Cast);
        if (!string.IsNullOrEmpty(aliasName)) {
            builder.Append(", Alias: ").Append(aliasName);
        }
    }
}

/// <summary>
/// 类型转换
/// </summary>
internal sealed class SelectCast : SelectExpression
{
    public SelectCast(SelectExpression body, string cast)
    {
        Body = body;
        Cast = cast;
    }

    public SelectExpression Body { get; }

    public string Cast { get; }

    /// <summary>
    /// Always asks for an alias, so a cast result gets a generated name when none is given.
    /// </summary>
    public override bool AliasRequired => true;

    /// <summary>
    /// Aggregation and source results come from the body, so a cast hides neither.
    /// </summary>
    public override bool IsAggregation => Body.IsAggregation;

    protected internal override IEnumerable<SelectSourceResult> SourceResults => Body.SourceResults;

    public override void Build(SQLStatementBuilder builder, IntegerSet aliasReqSources)
    {
        // The body is wrapped in parentheses so the cast applies to the whole expression rather
        // than its last operand, giving the form (body)::type.
        builder.Append('(').Append(Body, aliasReqSources).Append(")::").Append(Cast);
    }

    public override void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName)
    {
        Body.Display(builder, tabs, sources, null);
        if (Cast != null) builder.Append(" as ").Append(Cast);
        if (!string.IsNullOrEmpty(aliasName)) {
            builder.Append(", Alias: ").Append(aliasName);
        }
    }

    protected override bool DoEquals(SelectExpression other)
    {
        // Body equality is structural, and the cast name is compared ignoring case.
        return other is SelectCast operand && Body.Equals(operand.Body) && string.Equals(Cast, operand.Cast, StringComparison.OrdinalIgnoreCase);
    }

    protected override int DoGetHashCode(int @base)
    {
        @base = @base ^ Body.GetHashCode();
        // A null Cast leaves the body's hash as it is.
        if (Cast != null) @base = @base ^ Cast.GetHashCode();
        return @base;
    }
}

/// <summary>
/// 字符串字面量
/// </summary>
internal sealed class SelectLiteral : SelectExpression
{
    public SelectLiteral(string content)
    {
        Content = content;
    }

    public string Content { get; }

    /// <summary>
    /// Wraps the text in single quotes and doubles each embedded quote, so it's becomes 'it''s'.
    /// </summary>
    private string ContentToString() => '\'' + Content.ToString().Replace("'", "''") + '\'';

    protected override bool DoEquals(SelectExpression other)
    {
        // Ordinal, case-sensitive comparison of the text.
        return other is SelectLiteral operand && Content.Equals(operand.Content);
    }

    protected override int DoGetHashCode(int @base)
    {
        @base = @base ^ Content.GetHashCode();
        return @base;
    }

    /// <summary>
    /// Build and Display write the same quoted text.
    /// </summary>
    public override void Build(SQLStatementBuilder builder, IntegerSet aliasReqSources)
    {
        builder.Append(ContentToString());
    }

    public override void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName)
    {
        builder.Append(ContentToString());
        if (!string.IsNullOrEmpty(aliasName)) {
            builder.Append(", Alias: ").Append(aliasName);
        }
    }
}

/// <summary>
/// 字面量
/// </summary>
internal sealed class SelectLiteral<T> : SelectExpression where T : unmanaged 
{
    public SelectLiteral(T content)
    {
        Content = content;
    }

    public T Content { get; }

    /// <summary>
    /// Only DateTime can match here, because of the unmanaged constraint; it is quoted without
    /// escaping. Values are formatted with the invariant culture.
    /// </summary>
    private string ContentToString()
        => typeof(T) is Type t && (t == typeof(string) || t == typeof(DateTime)) ? '\'' + FormatContent() + '\'' : FormatContent();

    /// <summary>
    /// DateTime uses a fixed invariant pattern whose F specifiers leave out trailing zero fraction
    /// digits; other values go through Convert.ToString with the invariant culture, so 1.5 stays
    /// 1.5 whatever the thread culture.
    /// </summary>
    private string FormatContent()
        => Content is DateTime d ? d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture) : Convert.ToString(Content, CultureInfo.InvariantCulture);

    protected override bool DoEquals(SelectExpression other)
    {
        // Only literals of the same T can be equal; an int 1 and a long 1 differ.
        return other is SelectLiteral<T> operand ? Content.Equals(operand.Content) : false;
    }

    protected override int DoGetHashCode(int @base)
    {
        @base = @base ^ Content.GetHashCode();
        return @base;
    }

    public override void Build(SQLStatementBuilder builder, IntegerSet aliasReqSources)
    {
        builder.Append(ContentToString());
    }

    public override void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName)
    {
        builder.Append(ContentToString());
        if (!string.IsNullOrEmpty(aliasName)) {
            builder.Append(", Alias: ").Append(aliasName);
        }
    }
}

/// <summary>
/// 列引用
/// </summary>
internal sealed class SelectToken : SelectExpression
{
    public SelectToken(SelectColumn column)
    {
        Column = column;
    }

    public SelectColumn Column { get; }

    /// <summary>
    /// 指定是否需要生成唯一名称的列
    /// </summary>
    public override bool AliasRequired => false;

    /// <summary>
    /// Yields the single source result the column belongs to.
    /// </summary>
    protected internal override IEnumerable<SelectSourceResult> SourceResults
    {
        get { yield return Column.SourceResult; }
    }

    protected override bool DoEquals(SelectExpression other)
    {
        // Columns compare by reference, since SelectColumn does not override Equals.
        return other is SelectToken operand && Column.Equals(operand.Column);
    }

    protected override int DoGetHashCode(int @base)
    {
        @base = @base ^ Column.GetHashCode();
        return @base;
    }

    /// <summary>
    /// The column name serves as the result name when a CTE column must be referenced and its
    /// result has no alias.
    /// </summary>
    protected internal override string MakeName() => Column.ColumnName;

    public override void Build(SQLStatementBuilder builder, IntegerSet aliasReqSources)
    {
        Column.Build(builder, aliasReqSources);
    }

    public override void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName)
    {
        // aliasName is written here rather than passed on to the column.
        Column.Display(builder, tabs, sources, null);
        if (!string.IsNullOrEmpty(aliasName)) {
            builder.Append(", Alias: ").Append(aliasName);
        }
    }
}

/// <summary>
/// Expression for a CTE column used from outside the CTE, referenced by the name the CTE's result
/// exposes.
/// </summary>
internal sealed class SelectCTEToken : SelectExpression
{
    /// <summary>
    /// Resolved once in the constructor and used by both Build and MakeName.
    /// </summary>
    private readonly string _Name;

    public SelectCTEToken(SelectSourceResult cteResult, SelectResult result)
    {
        if (cteResult.Source is not SelectCTE) throw new ArgumentException("仅支持表变量作为引用列", nameof(cteResult));
        if (result.Alias != null) {
            _Name = result.Alias.Name;
        }
        else {
            // Without an alias the body must supply a name, as a plain column does with its column
            // name; otherwise construction fails.
            _Name = result.Body.MakeName() ?? throw new Exception($"不能构建名称：{result.Body}");
        }

        CTEResult = cteResult;
        Result = result;
    }

    public SelectSourceResult CTEResult { get; } 

    public SelectResult Result { get; }

    /// <summary>
    /// 指定是否需要生成唯一名称的列
    /// </summary>
    public override bool AliasRequired => false;

    /// <summary>
    /// Not independent, matching the CTE it reads from.
    /// </summary>
    public override bool IsIndepend => false;

    protected internal override string MakeName() => _Name;

    protected internal override IEnumerable<SelectSourceResult> SourceResults
    {
        get { yield return CTEResult; }
    }

    public override void Build(SQLStatementBuilder builder, IntegerSet aliasReqSources)
    {
        // The CTE alias prefix is written whenever one exists, without consulting aliasReqSources
        // the way SelectColumn does.
        if (CTEResult.Alias != null) {
            builder.Append(CTEResult.Alias.Name).Append('.');
        }
        builder.Append(_Name);
    }

    public override void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName)
    {
        builder.Append("CTE ").Append(CTEResult.Source.Key);
        if (CTEResult.Alias != null) builder.Append(" AS ").Append(CTEResult.Alias.Name);
        builder.Append(" => ").Append(_Name);
    }

    protected override bool DoEquals(SelectExpression other)
    {
        // Equal only when both the CTE result and the inner result compare equal, and those
        // classes use reference equality.
        return other is SelectCTEToken operand && CTEResult.Equals(operand.CTEResult) && Result.Equals(operand.Result);
    }

    protected override int DoGetHashCode(int @base)
    {
        @base = @base ^ CTEResult.GetHashCode();
        return @base ^ Result.GetHashCode();
    }
}

internal sealed class SelectParameter : SelectExpression
{
    public SelectParameter(string name, Action<IExecutor> onExecute)
    {
        Name = name;
        OnExecute = onExecute;
    }

    /// <summary>
    /// 参数名（不包含“$”）
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// Action the builder receives along with the placeholder, taking an IExecutor.
    /// </summary>
    public Action<IExecutor> OnExecute { get; }

    protected override bool DoEquals(SelectExpression other)
    {
        // Names compare ignoring case and actions by delegate equality, so Id and ID with the same
        // delegate are equal.
        return other is SelectParameter operand && 
            string.Equals(Name, operand.Name, StringComparison.OrdinalIgnoreCase) && 
            OnExecute.Equals(operand.OnExecute);
    }

    protected override int DoGetHashCode(int @base)
    {
        // Hashing the name with the case-insensitive comparer keeps the hash consistent with that
        // equality.
        @base = @base ^ StringComparer.OrdinalIgnoreCase.GetHashCode(Name);
        return @base ^ OnExecute.GetHashCode();
    }

    public override void Build(SQLStatementBuilder builder, IntegerSet aliasReqSourcess)
    {
        // Writes the placeholder as $ plus the name, e.g. Name userId writes $userId, and hands
        // OnExecute to the builder with it.
        builder.Append('$' + Name, OnExecute);
    }

    public override void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName)
    {
        builder.Append("PARAMETER Named ").Append(Name);
        if (!string.IsNullOrEmpty(aliasName)) {
            builder.Append(", Alias: ").Append(aliasName);
        }
    }
}

#endregion
