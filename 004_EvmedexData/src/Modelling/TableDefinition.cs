namespace Evmedex.Data.Modelling;

/// <summary>
/// 表定义。
/// </summary>
public class TableDefinition : VirtualTableDefinition
{
	/// <summary>
	/// 初始化 <see cref="TableDefinition"/> 类的一个新实例。
	/// </summary>
	/// <inheritdoc/>
	public TableDefinition(SchemaDefinition schema, string id, string name, string symbol, string comment)
		: base(schema, id, name, symbol, comment)
	{
	}
}
