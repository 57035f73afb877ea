namespace Evmedex.Data.Modelling;

/// <summary>
/// 标签定义。
/// </summary>
public sealed class TagDefinition
{
	/// <summary>
	/// 用于初始化 <see cref="Evmedex.Data.Modelling.TagDefinition"/> 类的实例。
	/// </summary>
	/// <param name="tableSet">所属的表集。</param>
	/// <param name="name">名称。</param>
	/// <param name="symbol">符号。</param>
	/// <param name="dataType">数据类型。</param>
	/// <param name="comment">注释。</param>
	public TagDefinition( TableSetDefinition tableSet, string name, string symbol, DataType dataType, string? comment = null)
	{
		TableSet = tableSet;
		Name = name;
		// Unlike tables and columns, no symbol is derived from the name here, so the given symbol
		// is used as is.
		Symbol = symbol;
		DataType = dataType;
		Comment = comment;
	}

	/// <summary>
	/// 获取所属的表集。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.TagDefinition"/> 中的实例 <see cref="TableSetDefinition"/>，标识当前标签所属的表集。</value>
	public TableSetDefinition TableSet { get; }

	/// <summary>
	/// 获取名称。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.TagDefinition"/> 中的实例 <see cref="string"/>，标识当前标签的名称。</value>
	public string Name { get; }

	/// <summary>
	/// 获取符号。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.TagDefinition"/> 中的实例 <see cref="string"/>，标识当前标签的逻辑名称，适用于生成代码。</value>
	public string Symbol { get; }

	/// <summary>
	/// 获取数据类型。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.TagDefinition"/> 中的实例 <see cref="DataType"/>，指定当前标签所使用的数据类型。</value>
	public DataType DataType { get; }

	/// <summary>
	/// 获取或设置注释。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.TagDefinition"/> 中的实例 <see cref="string"/>，标识当前标签的注释。</value>
	public string? Comment { get; internal set; }
}
