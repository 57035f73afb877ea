namespace Evmedex.Data.Modelling;

/// <summary>
/// 子表定义。
/// </summary>
public sealed class SubtableDefinition
{
	/// <summary>
	/// 创建新的子表定义。
	/// </summary>
	/// <param name="tableSet">所属的表集定义。</param>
	/// <param name="id">标识。</param>
	/// <param name="name">名称。</param>
	/// <param name="comment">注释。</param>
	public SubtableDefinition(TableSetDefinition tableSet, string id, string name, string? comment)
	{
		TableSet = tableSet;
		Id = id;
		Name = name;
		Comment = comment;
		TagValues = new(this);
		// Property names are compared ignoring case.
		Properties = new(StringComparer.OrdinalIgnoreCase);
	}

	/// <summary>
	/// 获取所属的表集。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.SubtableDefinition"/> 中的实例 <see cref="TableSetDefinition"/>，标识当前表所属的表集。</value>
	public TableSetDefinition TableSet { get; }

	/// <summary>
	/// 获取标识。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.SubtableDefinition"/> 中的实例 <see cref="string"/>，标识当前表的标识。</value>
	public string Id { get; }

	/// <summary>
	/// 获取名称。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.SubtableDefinition"/> 中的实例 <see cref="string"/>，标识当前表的名称，是物理表或视图的实际名称。</value>
	public string Name { get; }

	/// <summary>
	/// 获取注释。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.SubtableDefinition"/> 中的实例 <see cref="string"/>，标识当前表的注释。</value>
	public string? Comment { get; }

	/// <summary>
	/// 获取标签值集合。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.SubtableDefinition"/> 中的实例 <see cref="TagValueCollection"/>，表示当前表的标签值集合。</value>
	public TagValueCollection TagValues { get; }

	/// <summary>
	/// 获取属性列表。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.SubtableDefinition"/> 中的实例 <see cref="System.Collections.Specialized.NameValueCollection"/>，当前子表的属性集合。该集合不区分名称的大小写。</value>
	public System.Collections.Specialized.NameValueCollection Properties { get; }
}
