namespace Evmedex.Data.Modelling;

/// <summary>
/// 数据库中架构集合。
/// </summary>
public sealed class SchemaDefinitionCollection : IReadOnlyCollection<SchemaDefinition>
{
	/// <summary>
	/// 创建新的数据架构集合。
	/// </summary>
	/// <param name="database">所属的数据库。</param>
	public SchemaDefinitionCollection(DatabaseDefinition database)
	{
		Database = database;
		_List = [];
	}

	readonly List<SchemaDefinition> _List;

	bool Find(string name, out int index)
	{
		// The list is kept sorted by Name with ordinal case-insensitive comparison, and this
		// binary search depends on that order.
		int a = 0, b = _List.Count - 1;
		while (a <= b)
		{
			// The search midpoint is (a + b) >> 1. For a = 2 and b = 5 it is 3.
			int i = (a + b) >> 1;
			int cmpb = string.Compare(_List[i].Name , name, StringComparison.OrdinalIgnoreCase);
			if(cmpb == 0)
			{
				index = i;
				return true;
			}
			else if(cmpb < 0)
			{
				a = i+1;
			}
			else
			{
				b = i-1;
			}
		}
		// On a miss, a is the position where the name would be inserted to keep the list sorted.
		index = a;
		return false;
	}

	/// <summary>
	/// 直接将架构添加到架构集合中。
	/// </summary>
	/// <param name="schema">要添加的架构。</param>
	public void Add(SchemaDefinition schema)
	{
		// The first schema goes in directly, because a search over an empty list has nothing to
		// compare.
		if (_List.Count == 0)
		{
			_List.Add(schema);
			return;
		}

		// A schema whose name matches an existing one ignoring case replaces that entry in place.
		// The old instance is dropped along with its tables.
		if(Find(schema.Name, out int index))
		{
			_List[index] = schema;
			return;
		}

		// Inserting at the position the search returned keeps the list sorted by name.
		_List.Insert(index, schema);
	}

	/// <summary>
	/// 在架构集合中添加表示新架构的实例，并返回已添加的实例。
	/// </summary>
	/// <param name="id">架构定义实例的标识，由<see cref="string"/>表示。</param>
	/// <param name="name">架构定义实例的名称，由<see cref="string"/>表示。</param>
	/// <param name="comment">架构定义实例的注释，由<see cref="string"/>表示。</param>
	/// <returns>已添加到集合中的架构，类型为<see cref="SchemaDefinition"/>。</returns>
	public SchemaDefinition Add(string id, string name, string? comment = null)
	{
		SchemaDefinition s = new(Database, id, name, comment);
		Add(s);
		return s;
	}

	/// <summary>
	/// 获取所属的数据库。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.SchemaDefinitionCollection"/> 中的实例 <see cref="DatabaseDefinition"/>，标识所属的数据库。</value>
	public DatabaseDefinition Database { get; }

	/// <summary>
	/// 获取或创建由指定名称标识的架构定义实例。
	/// </summary>
	/// <param name="name">架构定义实例的名称，也是架构定义实例的标识。</param>
	/// <value>
	/// <para>位于架构 <see cref="Evmedex.Data.Modelling.SchemaDefinitionCollection"/> 中的实例 <see cref="SchemaDefinition"/>，标识找到的架构或新创建的架构。</para>
	/// <para>如果集合中已包含了有名称为 <paramref name="name"/> 的数据架构，则返回该架构，否则创建一个新的名称为 <paramref name="name"/> 的架构并返回。</para>
	/// </value>
	public SchemaDefinition this[string name]
	{ get
		{
			// Reading with an unknown name creates and stores a new schema whose id and name both
			// equal the given name. A lookup can therefore change Count.
			if(Find(name, out int index)) return _List[index];
			SchemaDefinition t = new(Database, name, name, null);
			_List.Insert(index, t);
			return t;
		}
	}

	/// <summary>
	/// 尝试获取由指定名称标识的架构定义实例。
	/// </summary>
	/// <param name="name">要获取的架构定义的名称</param>
	/// <param name="schema">在成功获取时用于存放获取结果的实例。</param>
	/// <returns>如果获取成功，则为 <see cref="bool"/>.<see cref="bool.True"/>，否则为 <see cref="bool"/>.<see cref="bool.False"/>。</returns>
	public bool TryGet(string name, out SchemaDefinition? schema)
	{
		if(Find(name, out int index))
		{
			schema = _List[index];
			return true;
		}
		schema = null;
		return false;
	}

	/// <inheritdoc/>
	public int Count => _List.Count;

	/// <inheritdoc/>
	public IEnumerator<SchemaDefinition> GetEnumerator() => _List.GetEnumerator();

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => ((System.Collections.IEnumerable)_List).GetEnumerator();
}
