namespace Evmedex.Data.Modelling;

/// <summary>
/// 标签定义集合。
/// </summary>
public sealed class TagDefinitionCollection:IReadOnlyCollection<TagDefinition>
{
	/// <summary>
	/// 创建新的标签定义集合。
	/// </summary>
	/// <param name="tableSet">所属的表集。</param>
	public TagDefinitionCollection(TableSetDefinition tableSet)
	{
		TableSet = tableSet;
		_List = [];
	}

	readonly List<TagDefinition> _List;

	/// <summary>
	/// Tags are kept sorted by Name ignoring case, so the integer indexer reflects that sorted
	/// order, not the order in which tags were added.
	/// </summary>
	bool Find(string name, out int index)
	{
		int a = 0, b = _List.Count - 1;
		while (a <= b)
		{
			int i = (a + b) >> 1;
			int cmpb = string.Compare(_List[i].Name, name, StringComparison.OrdinalIgnoreCase);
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
	/// <param name="tag">要添加的实例。</param>
	public void Add(TagDefinition tag)
	{
		if (_List.Count == 0)
		{
			_List.Add(tag);
			return;
		}

		if(Find(tag.Name, out int index))
		{
			// A tag with the same name ignoring case replaces the old one. Tag values built on the
			// old tag keep referring to it.
			_List[index] = tag;
			return;
		}

		_List.Insert(index, tag);
	}

	/// <summary>
	/// 新建一个实例并添加到集合中。
	/// </summary>
	/// <param name="name">名称。</param>
	/// <param name="symbol">符号。</param>
	/// <param name="dataType">数据类型。</param>
	/// <param name="comment">注释。</param>
	/// <returns>已添加到集合的实例。</returns>
	public TagDefinition Add(string name, string symbol, DataType dataType, string? comment = null)
	{
		TagDefinition c = new(TableSet, name, symbol, dataType, comment);
		Add(c);
		return c;
	}

	/// <summary>
	/// 获取所属的表集。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.TagDefinitionCollection"/> 中的实例 <see cref="TableSetDefinition"/>，标识所属的表集。</value>
	public TableSetDefinition TableSet { get; }

	/// <summary>
	/// 获取指定标识的条目。
	/// </summary>
	/// <param name="name">条目的标识。</param>
	/// <value>如果指定标识的条目存在，则为集合中具有指定标识的条目，否则为 <see langword="null"/>。</value>
	public TagDefinition? this[string name]
	{ get
		{
			// An unknown name yields null.
			if(Find(name, out int index)) return _List[index];
			return null;
		}
	}

	/// <summary>
	/// 获取指定索引处的条目。
	/// </summary>
	/// <param name="index">索引。</param>
	/// <value>集合中，指定索引处的条目。</value>
	public TagDefinition this[int index] => _List[index];

	/// <inheritdoc/>
	public int Count => ((IReadOnlyCollection<TagDefinition>)_List).Count;

	/// <inheritdoc/>
	public IEnumerator<TagDefinition> GetEnumerator() => _List.GetEnumerator();

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => ((System.Collections.IEnumerable)_List).GetEnumerator();
}
