using System.Collections;

namespace Evmedex.Data.Modelling;

/// <summary>
/// 关联关系定义集合。
/// </summary>
public sealed class RelationDefinitionCollection : IReadOnlyCollection<RelationDefinition>
{
	/// <summary>
	/// 创建新的关联关系定义集合。
	/// </summary>
	/// <param name="table">所属关联关系定义的表定义。</param>
	public RelationDefinitionCollection(VirtualTableDefinition table)
	{
		Table = table;
		_List = [];
	}

	/// <summary>
	/// Relations are kept in insertion order without a duplicate check, so a repeated name is
	/// stored twice.
	/// </summary>
	readonly List<RelationDefinition> _List;

	/// <summary>
	/// 将指定的实例添加到集合中。
	/// </summary>
	/// <param name="relation">要添加的实例。</param>
	public void Add(RelationDefinition relation) => _List.Add(relation);

	/// <summary>
	/// 新建一个实例并添加到集合中。
	/// </summary>
	/// <param name="name">名称。</param>
	/// <param name="symbol">符号。</param>
	/// <param name="refsFrom">当前表自身的列集合。</param>
	/// <param name="refsTo">被关联表的列集合。</param>
	/// <param name="comment">注释。</param>
	/// <returns>已添加到集合的实例。</returns>
	public RelationDefinition Add(string name, string symbol, ColumnDefinition[] refsFrom, ColumnDefinition[] refsTo, string? comment = null)
	{
		// A null or empty symbol is rejected here, but adding a RelationDefinition instance
		// directly skips these checks.
		if (string.IsNullOrEmpty(symbol)) throw new ArgumentException("符号不能为空", nameof(symbol));
		if (refsFrom == null) throw new ArgumentNullException(nameof(refsFrom));
		if (refsTo == null) throw new ArgumentNullException(nameof(refsTo));

		RelationDefinition r = new(Table, name, symbol, refsFrom, refsTo, comment);
		Add(r);
		return r;
	}

	/// <summary>
	/// 获取所属关联关系定义的表定义。
	/// </summary>
	public VirtualTableDefinition Table { get; }

	/// <inheritdoc/>
	public int Count => ((IReadOnlyCollection<RelationDefinition>)_List).Count;

	/// <inheritdoc/>
	public IEnumerator<RelationDefinition> GetEnumerator()=>_List.GetEnumerator();

	IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable)_List).GetEnumerator();
}
