namespace Evmedex.Data.Modelling;

/// <summary>
/// 虚拟表定义。
/// </summary>
public abstract class VirtualTableDefinition : TableOrViewDefinition
{
	/// <summary>
	/// 初始化 <see cref="VirtualTableDefinition"/> 类的新实例。
	/// </summary>
	/// <inheritdoc/>
	protected VirtualTableDefinition(SchemaDefinition schema, string id, string name, string symbol, string? comment)
		: base(schema, id, name, symbol, comment)
	{
		// Relations are only available on tables and views, not on the shared base, because the
		// relation collection takes a VirtualTableDefinition as its owner.
		Relations= new(this);
	}

	/// <summary>
	/// 获取或设置主键。
	/// </summary>
	/// <value>
	/// <para>位于类 <see cref="VirtualTableDefinition"/> 中的实例 <see cref="PrimaryKeyDefinition"/>，标识当前表中的主键。</para>
	/// <para>主键的信息是只读的，用于生成代码。</para>
	/// </value>
	public PrimaryKeyDefinition? PrimaryKey { get; internal set; }

	/// <summary>
	/// 获取当前虚拟表的关系集合。
	/// </summary>
	/// <value>
	/// <para>位于类 <see cref="VirtualTableDefinition"/> 中的实例 <see cref="RelationDefinitionCollection"/>。</para>
	/// <para>当前虚拟表的关系集合。</para>
	/// </value>
	public RelationDefinitionCollection Relations { get; }
}
