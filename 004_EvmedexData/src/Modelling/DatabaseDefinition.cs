using System.Collections.Specialized;

namespace Evmedex.Data.Modelling;

/// <summary>
/// 数据库定义。
/// </summary>
public sealed class DatabaseDefinition
{
	/// <summary>
	/// 创建新的数据库定义。
	/// </summary>
	/// <param name="scheme">所属的数据库规划。</param>
	/// <param name="id">数据库标识。</param>
	/// <param name="name">数据库名称，是物理数据库的实际名称。</param>
	/// <param name="properties">属性集合。</param>
	/// <param name="comment">数据库注释。</param>
	public DatabaseDefinition(DataScheme scheme, string id, string name, NameValueCollection? properties = null, string? comment = null)
	{
		Scheme = scheme;
		Id = id;
		Name = name;
		Comment = comment;
		// A null properties argument becomes an empty collection, so Properties is never null.
		Properties = properties ?? [];
		// The schema collection is created last and receives this instance as its owner, so every
		// schema added through it points back to this database.
		Schemas = new(this);
	}

	/// <summary>
	/// 获取所属的数据库规划。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.DatabaseDefinition"/> 中的实例 <see cref="DataScheme"/>，标识所属的数据库规划。</value>
	public DataScheme Scheme { get; }

	/// <summary>
	/// 获取标识。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.DatabaseDefinition"/> 中的实例 <see cref="string"/>，标识当前数据库的标识。</value>
	public string Id { get; }

	/// <summary>
	/// 获取名称。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.DatabaseDefinition"/> 中的实例 <see cref="string"/>，是物理数据库的实际名称。</value>
	public string Name { get; }

	/// <summary>
	/// 获取或设置注释。
	/// </summary>
	/// <value>
	/// <para>位于架构 <see cref="Evmedex.Data.Modelling.DatabaseDefinition"/> 中的实例 <see cref="string"/>。</para>
	/// <para>标识当前数据库的注释。</para>
	/// </value>
	public string? Comment { get; internal set; }

	/// <summary>
	/// 获取属性。
	/// </summary>
	/// <value>
	/// <para>位于架构 <see cref="Evmedex.Data.Modelling.DatabaseDefinition"/> 中的实例 <see cref="NameValueCollection"/>。</para>
	/// <para>数据库的属性集合。</para>
	/// </value>
	public NameValueCollection Properties { get; }

	/// <summary>
	/// 获取架构集合。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.DatabaseDefinition"/> 中的实例 <see cref="SchemaDefinitionCollection"/>，标识架构集合。</value>
	public SchemaDefinitionCollection Schemas { get; }

	/// <summary>
	/// 尝试在当前数据库定义的架构集合中查找与指定名称相同的表或视图。
	/// </summary>
	/// <param name="schemaName">架构名称，由 <see cref="string"/> 标识。</param>
	/// <param name="name">要查找的表或视图的名称，由 <see cref="string"/> 标识，忽略大小写。</param>
	/// <param name="virtualTable">在获取成功时用于存放得到的表或视图，由 <see cref="VirtualTableDefinition"/> 标识。</param>
	/// <returns>成功获取，则为 <see cref="bool"/>.<see cref="bool.True"/>，否则为 <see cref="bool"/>.<see cref="bool.False"/>。</returns>
	public bool TryFind(string schemaName, string name, out VirtualTableDefinition? virtualTable)
	{
		// A missing schema yields false with a null result rather than creating the schema, unlike
		// the schema indexer, which inserts one on a miss.
		if (Schemas.TryGet(schemaName, out SchemaDefinition? schema)) return schema.TryFind(name, out virtualTable);
		else
		{
			virtualTable = null;
			return false;
		}
	}
}
