namespace Evmedex.Data.Modelling;

/// <summary>
/// 列定义集合。
/// </summary>
public sealed class ColumnDefinitionCollection : IReadOnlyCollection<ColumnDefinition>
{
	/// <summary>
	/// 初始化 <see cref="ColumnDefinitionCollection"/> 类的一个新实例。
	/// </summary>
	/// <param name="table">所属的行集。</param>
	public ColumnDefinitionCollection(TableOrViewDefinition table)
	{
		Table = table;
		_List = [];
	}

	readonly List<ColumnDefinition> _List;

	/// <summary>
	/// Columns are kept sorted by Index, the ordinal position, not by id or name.
	/// </summary>
	bool Find(int cindex, out int index)
	{
		int a = 0, b = _List.Count - 1;
		while (a <= b)
		{
			int i = (a + b) >> 1;
			int cmpb = _List[i].Index.CompareTo(cindex);
			if (cmpb == 0)
			{
				index = i;
				return true;
			}
			else if (cmpb < 0)
			{
				a = i + 1;
			}
			else
			{
				b = i - 1;
			}
		}
		index = a;
		return false;
	}

	/// <summary>
	/// 将指定的实例添加到集合中。
	/// </summary>
	/// <param name="column">要添加的实例。</param>
	public void Add(ColumnDefinition column)
	{
		// The first column goes in directly, because there is nothing to compare yet.
		if (_List.Count == 0)
		{
			_List.Add(column);
			return;
		}

		// A column with an existing Index replaces the earlier one, so two columns at the same
		// position cannot coexist. The replaced column may still be referenced by a primary key or
		// relation.
		if (Find(column.Index, out int index))
		{
			_List[index] = column;
			return;
		}

		// Inserting at the search position keeps the columns in ascending Index order regardless
		// of the order they are added.
		_List.Insert(index, column);
	}

	/// <summary>
	/// 新建一个实例并添加到集合中。
	/// </summary>
	/// <param name="index">在表中的顺序。</param>
	/// <param name="id">标识。</param>
	/// <param name="name">数据库中的物理名称。</param>
	/// <param name="symbol">逻辑名称。</param>
	/// <param name="dataType">数据类型。</param>
	/// <param name="default">默认值。</param>
	/// <param name="comment">注释。</param>
	/// <returns>已添加到集合的实例。</returns>
	public ColumnDefinition Add(int index, string id, string name, string symbol, ColumnDataType dataType, string @default, string? comment = null)
	{
		ColumnDefinition column = new(Table, index, id, name, symbol, dataType, @default, comment);
		Add(column);
		return column;
	}

	/// <summary>
	/// 获取所属的行集。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.ColumnDefinitionCollection"/> 中的实例 <see cref="TableOrViewDefinition"/>，标识所属的行集。</value>
	public TableOrViewDefinition Table { get; }

	/// <summary>
	/// 获取由指定标识标识的列定义。
	/// </summary>
	/// <param name="id">列定义的标识。</param>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.ColumnDefinitionCollection"/> 中的实例 <see cref="ColumnDefinition"/>，标识指定的列定义，如果指定的列定义不存在，则为 <see langword="null"/>。</value>
	public ColumnDefinition? this[int id]
	{ get
		{
			// The argument is the column's Index, not its Id. An unknown Index yields null.
			if(Find(id, out int index)) return _List[index];
			return null;
		}
	}

	/// <inheritdoc/>
	public int Count => _List.Count;

	/// <inheritdoc/>
	public IEnumerator<ColumnDefinition> GetEnumerator() => _List.GetEnumerator();

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => ((System.Collections.IEnumerable)_List).GetEnumerator();
}
