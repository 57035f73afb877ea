/*
 * Holds a schema's table sets in a list kept sorted by Id, compared ordinally ignoring case, so a
 * single binary search finds either an entry or the slot to insert it. A new table set is also
 * entered in the schema's case-insensitive name index, which throws when the name is already used.
 * The indexer returns null for an unknown Id.
 */
namespace Evmedex.Data.Modelling;

/// <summary>
/// 表集定义集合。
/// </summary>
public sealed class TableSetDefinitionCollection : IReadOnlyCollection<TableSetDefinition>
{
	/// <summary>
	/// 创建新的表集定义集合。
	/// </summary>
	/// <param name="schema">所属的架构。</param>
	public TableSetDefinitionCollection(SchemaDefinition schema)
	{
		Schema = schema;
		_List = [];
	}

	readonly List<TableSetDefinition> _List;

	/// <summary>
	/// Returns true with the match's position, or false with the first position whose Id sorts
	/// after id. For example, with Ids "A", "C" and id "b", the check at i=0 finds "A" below "b",
	/// so a=1; at i=1 "C" is above it, so b=0; the result is index 1, between the two.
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
	/// <param name="tableSet">要添加的实例。</param>
	public void Add(TableSetDefinition tableSet)
	{
		if (_List.Count == 0)
		{
			_List.Add(tableSet);
			// The first table set also needs its name registered, so table lookups through the
			// schema can reach it.
			Schema.AddTable(tableSet.Name, tableSet);
			return;
		}

		// When the Id matches, the entry is swapped in place and the schema's name index is left
		// as it was, so it still maps the old entry's Name.
		if(Find(tableSet.Id, out int index))
		{
			_List[index] = tableSet;
			return;
		}

		_List.Insert(index, tableSet);
		Schema.AddTable(tableSet.Name, tableSet);
	}

	/// <summary>
	/// 新建一个实例并添加到集合中。
	/// </summary>
	/// <param name="id">标识。</param>
	/// <param name="name">数据库中的物理名称。</param>
	/// <param name="symbol">逻辑名称。</param>
	/// <param name="comment">注释。</param>
	/// <returns>已添加到集合的实例。</returns>
	public TableSetDefinition Add(string id, string name, string symbol, string comment)
	{
		TableSetDefinition tableSet = new(Schema, id, name, symbol, comment);
		Add(tableSet);
		return tableSet;
	}

	/// <summary>
	/// 获取所属的架构。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.TableSetDefinitionCollection"/> 中的实例 <see cref="SchemaDefinition"/>，标识所属的架构。</value>
	public SchemaDefinition Schema { get; }

	/// <summary>
	/// 获取指定标识的条目。
	/// </summary>
	/// <param name="id">标识。</param>
	/// <value>如果指定标识的条目存在，则为集合中具有指定标识的条目，否则为 <see langword="null"/>。</value>
	public TableSetDefinition? this[string id]
	{ get
		{
			if(Find(id, out int index)) return _List[index];
			return null;
		}
	}

	/// <inheritdoc/>
	public int Count => ((IReadOnlyCollection<TableSetDefinition>)_List).Count;

	/// <inheritdoc/>
	public IEnumerator<TableSetDefinition> GetEnumerator() => _List.GetEnumerator();

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => ((System.Collections.IEnumerable)_List).GetEnumerator();
}
