namespace Evmedex.Data.Modelling;

/// <summary>
/// 表集定义。
/// </summary>
public sealed class TableSetDefinition : TableDefinition
{
	/// <summary>
	/// 初始化 <see cref="Evmedex.Data.Modelling.TableSetDefinition"/> 类的一个新实例。
	/// </summary>
	/// <inheritdoc/>
	public TableSetDefinition(SchemaDefinition schema, string id, string name, string symbol, string comment)
		: base(schema, id, name, symbol, comment)
	{
		// Tags are created before subtables, because each subtable's tag values refer to tags of
		// this set.
		Tags = new(this);
		Subtables = new(this);
	}

	/// <summary>
	/// 获取当前表集的标签集合。
	/// </summary>
	/// <value>
	/// <para>位于架构 <see cref="Evmedex.Data.Modelling.TableSetDefinition"/> 中的实例 <see cref="TagDefinitionCollection"/>。</para>
	/// <para>标识当前表集中包含的标签集合。</para>
	/// </value>
	public TagDefinitionCollection Tags { get; }

	/// <summary>
	/// 获取子表的集合。
	/// </summary>
	/// <value>
	/// <para>位于架构 <see cref="Evmedex.Data.Modelling.TableSetDefinition"/> 中的实例 <see cref="SubtableDefinitionCollection"/>。</para>
	/// <para>当前表集中包含的子表集合。</para>
	/// </value>
	public SubtableDefinitionCollection Subtables { get; }
}
