namespace Evmedex.Data.Modelling;

/// <summary>
/// 数据架构定义。
/// </summary>
public sealed class SchemaDefinition
{
	/// <summary>
	/// 创建新的数据架构定义。
	/// </summary>
	/// <param name="database">所属数据库。</param>
	/// <param name="id">标识。</param>
	/// <param name="name">名称。</param>
	/// <param name="comment">注释。</param>
	public SchemaDefinition(DatabaseDefinition database, string id, string name, string? comment = null)
	{
		Database = database;
		Id = id;
		Name = name;
		Comment = comment;
		// The table, view and table set collections all report into the single name index below,
		// so one name cannot be shared by a table, a view, a table set or a subtable in the same
		// schema.
		Tables = new(this);
		Views = new(this);
		TableSets = new(this);
		// Table and view names are compared ignoring case, so two names that differ only in case
		// collide in this index.
		_Tables = new Dictionary<string, VirtualTableDefinition>(StringComparer.OrdinalIgnoreCase);
	}

	readonly IDictionary<string, VirtualTableDefinition> _Tables;

	internal void AddTable(string name, VirtualTableDefinition table)
	{
		// This throws on a duplicate name, and the calling collection has already inserted the
		// item by then, so the collection and this index can disagree after the exception.
		if (_Tables.ContainsKey(name)) throw new InvalidOperationException($"表名{name}在架构{Name}中已存在。");
		_Tables.Add(name, table);
	}

	internal void RemoveTable(string name) => _Tables.Remove(name);

	internal bool TryFind(string name, out VirtualTableDefinition? virtualTable)
	{
		// The lookup ignores case, like the index itself.
		if (_Tables.ContainsKey(name))
		{
			virtualTable = _Tables[name];
			return true;
		}
		else
		{
			virtualTable = null;
			return false;
		}
	}

	/// <summary>
	/// 获取所属的数据库定义。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.SchemaDefinition"/> 中的实例 <see cref="DatabaseDefinition"/>，标识所属数据库。</value>
	public DatabaseDefinition Database { get; }

	/// <summary>
	/// 获取标识。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.SchemaDefinition"/> 中的实例 <see cref="string"/>，标识当前架构的标识。</value>
	public string Id { get; }

	/// <summary>
	/// 获取名称。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.SchemaDefinition"/> 中的实例 <see cref="string"/>，标识当前架构的名称，是物理架构的实际名称。</value>
	public string Name { get; }

	/// <summary>
	/// 获取或设置注释。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.SchemaDefinition"/> 中的实例 <see cref="string"/>，标识当前架构的注释。</value>
	public string? Comment { get; internal set; }

	/// <summary>
	/// 获取表集合。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.SchemaDefinition"/> 中的实例 <see cref="TableDefinitionCollection"/>，标识架构中包含的表的集合。</value>
	public TableDefinitionCollection Tables { get; }

	/// <summary>
	/// 获取视图集合。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.SchemaDefinition"/> 中的实例 <see cref="ViewDefinitionCollection"/>，标识架构中包含的视图的集合。</value>
	public ViewDefinitionCollection Views { get; }

	/// <summary>
	/// 获取表集合集合。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.SchemaDefinition"/> 中的实例 <see cref="TableSetDefinitionCollection"/>，标识架构中包含的表集的集合。</value>
	public TableSetDefinitionCollection TableSets { get; }
}
