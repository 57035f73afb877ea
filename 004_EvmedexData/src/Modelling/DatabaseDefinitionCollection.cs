namespace Evmedex.Data.Modelling;

/// <summary>
/// 数据库定义集合。
/// </summary>
public sealed class DatabaseDefinitionCollection : IReadOnlyCollection<DatabaseDefinition>
{
	/// <summary>
	/// 创建新的数据库定义集合。
	/// </summary>
	/// <param name="scheme">所属的数据库规划。</param>
	public DatabaseDefinitionCollection(DataScheme scheme)
	{
		Scheme = scheme;
		// Databases are kept in insertion order. Duplicate ids or names are not detected, so
		// adding the same database twice lists it twice.
		_List = [];
	}

	readonly List<DatabaseDefinition> _List;

	/// <summary>
	/// 将指定的数据库定义添加到集合中。
	/// </summary>
	/// <param name="database">要添加的数据库实例。</param>
	public void Add(DatabaseDefinition database) => _List.Add(database);

	/// <summary>
	/// 将新建的数据库定义添加到集合中。
	/// </summary>
	/// <param name="id">标识。</param>
	/// <param name="name">名称。</param>
	/// <param name="properties">属性集合。</param>
	/// <param name="comment">数据库注释。</param>
	/// <returns>已添加到集合中的数据库实例。</returns>
	public DatabaseDefinition Add(string id, string name, System.Collections.Specialized.NameValueCollection? properties = null, string? comment = null)
	{
		// The new database takes this collection's scheme as its owner.
		DatabaseDefinition database = new(Scheme, id, name, properties, comment);
		Add(database);
		return database;
	}

	/// <summary>
	/// 获取所属的数据库规划。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.DatabaseDefinitionCollection"/> 中的实例 <see cref="DataScheme"/>，标识所属的数据库规划。</value>
	public DataScheme Scheme { get; }

	/// <inheritdoc/>
	public int Count => _List.Count;

	/// <inheritdoc/>
	public IEnumerator<DatabaseDefinition> GetEnumerator() => _List.GetEnumerator();

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => ((System.Collections.IEnumerable)_List).GetEnumerator();
}
