namespace Evmedex.Data.Modelling;

/// <summary>
/// 表定义集合。
/// </summary>
public sealed class TableDefinitionCollection : IReadOnlyCollection<TableDefinition>
{
	/// <summary>
	/// 创建新的表定义集合。
	/// </summary>
	/// <param name="schema">所属的架构。</param>
	public TableDefinitionCollection(SchemaDefinition schema)
	{
		Schema = schema;
		_List = [];
	}

	readonly List<TableDefinition> _List;

	/// <summary>
	/// The list is kept sorted by Id ignoring case. Lookups and the indexer go by Id, while the
	/// schema-wide index goes by Name.
	/// </summary>
	bool Find(string id, out int index)
	{
		int a = 0, b = _List.Count - 1;
		while (a <= b)
		{
			int i = (a + b) >> 1;
			int cmpb = string.Compare(_List[i].Id, id, StringComparison.OrdinalIgnoreCase);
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
		index = a;
		return false;
	}

	/// <summary>
	/// 将指定的实例添加到集合中。
	/// </summary>
	/// <param name="table">要添加的实例。</param>
	public void Add(TableDefinition table)
	{
		if (_List.Count == 0)
		{
			_List.Add(table);
			// Only new entries are registered in the schema's name index. A duplicate name there
			// throws after the table is already in the list.
			Schema.AddTable(table.Name, table);
			return;
		}

		// A table with an existing Id replaces the old entry, and its name in the schema's index.
		if(Find(table.Id, out int index))
		{
			Schema.RemoveTable(_List[index].Name);
			Schema.AddTable(table.Name, table);
			_List[index] = table;
			return;
		}

		_List.Insert(index, table);
		Schema.AddTable(table.Name, table);
	}

	/// <summary>
	/// 新建一个实例并添加到集合中。
	/// </summary>
	/// <param name="id">标识。</param>
	/// <param name="name">数据库中的物理名称。</param>
	/// <param name="symbol">逻辑名称。</param>
	/// <param name="comment">注释。</param>
	/// <returns>已添加到集合的实例。</returns>
	public TableDefinition Add(string id, string name, string symbol, string comment)
	{
		TableDefinition t = new(Schema, id, name, symbol, comment);
		Add(t);
		return t;
	}

	/// <summary>
	/// 获取所属的架构。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.TableDefinitionCollection"/> 中的实例 <see cref="SchemaDefinition"/>，标识所属的架构。</value>
	public SchemaDefinition Schema { get; }

	/// <summary>
	/// 获取指定标识的条目。
	/// </summary>
	/// <param name="id">标识。</param>
	/// <value>如果指定标识的条目存在，则为集合中具有指定标识的条目，否则为 <see langword="null"/>。</value>
	public TableDefinition? this[string id]
	{ get
		{
			// An unknown id yields null. This indexer does not insert.
			if(Find(id, out int index)) return _List[index];
			return null;
		}
	}

	/// <inheritdoc/>
	public int Count => ((IReadOnlyCollection<TableDefinition>)_List).Count;

	/// <inheritdoc/>
	public IEnumerator<TableDefinition> GetEnumerator() => _List.GetEnumerator();

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => ((System.Collections.IEnumerable)_List).GetEnumerator();
}
