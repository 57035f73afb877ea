namespace Evmedex.Data.Modelling;

/// <summary>
/// 列定义。
/// </summary>
public sealed class ColumnDefinition
{
	/// <summary>
	/// 用于初始化 <see cref="Evmedex.Data.Modelling.ColumnDefinition"/> 类的实例。
	/// </summary>
	/// <param name="table">所属的表或视图。</param>
	/// <param name="index">在表中的顺序。</param>
	/// <param name="id">标识。</param>
	/// <param name="name">名称。</param>
	/// <param name="symbol">符号。</param>
	/// <param name="dataType">数据类型。</param>
	/// <param name="default">默认值。</param>
	/// <param name="comment">注释。</param>
	public ColumnDefinition(TableOrViewDefinition table, int index, string id, string name, string? symbol, ColumnDataType dataType, string @default, string? comment = null)
	{
		Table = table;
		Index = index;
		Id = id;
		Name = name;
		// When no symbol is given, it is derived from Name by PascalCase.
		Symbol = symbol ?? NamingPolicy.PascalCase.Rename(name);
		DataType = dataType;
		// The default is kept as raw text, separate from any DefaultValue on the data type.
		Default= @default;
		Comment = comment;
	}

	/// <summary>
	/// 获取所属的表或视图。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.ColumnDefinition"/> 中的实例 <see cref="TableOrViewDefinition"/>，标识当前列所属的表或视图。</value>
	public TableOrViewDefinition Table { get; }

	/// <summary>
	/// 获取当前列在表中的顺序。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.ColumnDefinition"/> 中的实例 <see cref="Int32"/>，标识当前列在表或视图中的顺序。</value>
	public int Index { get; }

	/// <summary>
	/// 获取标识。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.ColumnDefinition"/> 中的实例 <see cref="string"/>，标识当前列在表或视图中的标识。</value>
	public string Id { get; }

	/// <summary>
	/// 获取名称。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.ColumnDefinition"/> 中的实例 <see cref="string"/>，标识当前列在表或视图中的名称，该名称是物理数据库的实际名称。</value>
	public string Name { get; }

	/// <summary>
	/// 获取符号。
	/// </summary>
	/// <value>
	/// <para>位于架构 <see cref="Evmedex.Data.Modelling.ColumnDefinition"/> 中的实例 <see cref="string"/>。</para>
	/// <para>标识当前列在表或视图中的逻辑名称，适用于生成代码。该成员的值如果不是 <see langword="null"/>，则使用该值。如果等于 <see langword="null"/>，则生成当前列的帕斯卡格式。</para>
	/// </value>
	public string Symbol { get; }

	/// <summary>
	/// 获取数据类型。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.ColumnDefinition"/> 中的实例 <see cref="ColumnDataType"/>，指定当前列所使用的数据类型。</value>
	public ColumnDataType DataType { get; }

	/// <summary>
	/// 获取默认值。
	/// </summary>
	public string Default { get; }

	/// <summary>
	/// 获取或设置注释。
	/// </summary>
	/// <value>
	/// <para>位于架构 <see cref="Evmedex.Data.Modelling.ColumnDefinition"/> 中的实例 <see cref="string"/>。</para>
	/// <para>标识当前列在表或视图中的注释。</para>
	/// </value>
	public string? Comment { get; internal set; }
}
