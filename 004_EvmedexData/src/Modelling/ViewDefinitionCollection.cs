namespace Evmedex.Data.Modelling;

/// <summary>
/// 视图定义集合。
/// </summary>
public sealed class ViewDefinitionCollection : IReadOnlyCollection<ViewDefinition>
{
	/// <summary>
	/// 创建新的视图定义集合。
	/// </summary>
	/// <param name="schema">所属的架构。</param>
	public ViewDefinitionCollection(SchemaDefinition schema)
	{
		Schema = schema;
		_List = [];
	}

	readonly List<ViewDefinition> _List;


	/// <summary>
	/// Views are kept sorted by Id ignoring case, while uniqueness across the schema is checked by
	/// Name.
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
	/// <param name="view">要添加的实例。</param>
	public void Add(ViewDefinition view)
	{
		if (_List.Count == 0)
		{
			_List.Add(view);
			// A view registered here takes up its name in the schema's shared index, so a table
			// with the same name later throws.
			Schema.AddTable(view.Name, view);
			return;
		}

		// A matching Id replaces the view, and its name in the schema's index.
		if(Find(view.Id, out int index))
		{
			Schema.RemoveTable(_List[index].Name);
			Schema.AddTable(view.Name, view);
			_List[index] = view;
			return;
		}

		_List.Insert(index, view);
		Schema.AddTable(view.Name, view);
	}

	/// <summary>
	/// 新建一个实例并添加到集合中。
	/// </summary>
	/// <param name="id">标识。</param>
	/// <param name="name">数据库中的物理名称。</param>
	/// <param name="symbol">逻辑名称。</param>
	/// <param name="script">视图的源脚本。</param>
	/// <param name="isMaterialized">是否是具象化视图。</param>
	/// <param name="comment">注释。</param>
	/// <returns>已添加到集合的实例。</returns>
	public ViewDefinition Add(string id, string name, string symbol, string script, bool isMaterialized, string comment)
	{
		ViewDefinition v = new(Schema, id, name, symbol, script, isMaterialized, comment);
		Add(v);
		return v;
	}

	/// <summary>
	/// 获取所属的架构。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.ViewDefinitionCollection"/> 中的实例 <see cref="SchemaDefinition"/>，标识所属的架构。</value>
	public SchemaDefinition Schema { get; }

	/// <summary>
	/// 获取指定标识的条目。
	/// </summary>
	/// <param name="id">标识。</param>
	/// <value>如果指定标识的条目存在，则为集合中具有指定标识的条目，否则为 <see langword="null"/>。</value>
	public ViewDefinition? this[string id]
	{ get
		{
			// An unknown id yields null.
			if(Find(id, out int index)) return _List[index];
			return null;
		}
	}

	/// <inheritdoc/>
	public int Count => ((IReadOnlyCollection<ViewDefinition>)_List).Count;

	/// <inheritdoc/>
	public IEnumerator<ViewDefinition> GetEnumerator() => _List.GetEnumerator();

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => ((System.Collections.IEnumerable)_List).GetEnumerator();
}
