/*
 * Keeps a table set's subtables in a list sorted by Id, compared ordinally ignoring case, so one
 * binary search serves both lookup and insertion. Each newly placed subtable's Name is also
 * entered in the schema's table-name index, but it points to the owning table set, not to the
 * subtable.
 */
namespace Evmedex.Data.Modelling;

/// <summary>
/// 子表定义集合。
/// </summary>
public sealed class SubtableDefinitionCollection:IReadOnlyCollection<SubtableDefinition>
{
	/// <summary>
	/// 创建新的子表定义集合。
	/// </summary>
	/// <param name="tableSet">所属的表集。</param>
	public SubtableDefinitionCollection(TableSetDefinition tableSet)
	{
		TableSet = tableSet;
		_List = [];
	}

	readonly List<SubtableDefinition> _List;

	/// <summary>
	/// Binary search that returns true with the match's position, or false with the slot that keeps
	/// the order. For example, with Ids "a", "c", "e" and id "d", the check at i=1 finds "c" below
	/// "d", so a=2; at i=2 "e" is above it, so b=1; the result is index 2.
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
	/// <param name="subtable">要添加的实例。</param>
	public void Add(SubtableDefinition subtable)
	{
		if (_List.Count == 0)
		{
			_List.Add(subtable);
			// The schema's name index is case-insensitive and throws InvalidOperationException
			// when the name is already taken.
			TableSet.Schema.AddTable(subtable.Name, TableSet);
			return;
		}

		// A subtable with an existing Id replaces the entry in place, and the schema's name index
		// is not touched.
		if(Find(subtable.Id, out int index))
		{
			_List[index] = subtable;
			return;
		}

		_List.Insert(index, subtable);
		TableSet.Schema.AddTable(subtable.Name, TableSet);
	}

	/// <summary>
	/// 新建一个实例并添加到集合中。
	/// </summary>
	/// <param name="id">标识。</param>
	/// <param name="name">数据库中的物理名称。</param>
	/// <param name="comment">注释。</param>
	/// <returns>已添加到集合的实例。</returns>
	public SubtableDefinition Add(string id, string name, string? comment = null)
	{
		SubtableDefinition t = new(TableSet, id, name, comment);
		Add(t);
		return t;
	}

	/// <summary>
	/// 获取所属的表集。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.SubtableDefinitionCollection"/> 中的实例 <see cref="TableSetDefinition"/>，标识所属的表集。</value>
	public TableSetDefinition TableSet { get; }

	/// <inheritdoc/>
	public int Count => ((IReadOnlyCollection<SubtableDefinition>)_List).Count;

	/// <inheritdoc/>
	public IEnumerator<SubtableDefinition> GetEnumerator() => _List.GetEnumerator();

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => ((System.Collections.IEnumerable)_List).GetEnumerator();
}
