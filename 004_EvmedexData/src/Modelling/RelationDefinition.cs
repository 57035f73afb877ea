namespace Evmedex.Data.Modelling;

/// <summary>
/// 关联关系定义。
/// </summary>
public sealed class RelationDefinition
{
	/// <summary>
	/// 创建新的关联关系定义。
	/// </summary>
	/// <param name="table">所属的数据表。</param>
	/// <param name="name">名称。</param>
	/// <param name="symbol">符号。</param>
	/// <param name="refsFrom">当前表自身的列集合。</param>
	/// <param name="refsTo">被关联表的列集合。</param>
	/// <param name="comment">注释。</param>
	public RelationDefinition(VirtualTableDefinition table, string name, string symbol, ColumnDefinition[] refsFrom, ColumnDefinition[] refsTo, string? comment = null)
	{
		Table = table;
		Name = name;
		Symbol = symbol;
		// The arrays are stored as given. Their lengths are not compared and the order of columns
		// pairs from with to.
		ReferenceFrom= refsFrom;
		ReferenceTo= refsTo;
		Comment = comment;
	}

	/// <summary>
	/// 获取所属的数据表。
	/// </summary>
	public VirtualTableDefinition Table { get; }

	/// <summary>
	/// 获取名称。
	/// </summary>
	public string Name { get; }

	/// <summary>
	/// 获取符号。
	/// </summary>
	public string Symbol { get; }

	/// <summary>
	/// 获取当前表自身的列集合。
	/// </summary>
	public ColumnDefinition[] ReferenceFrom { get; }

	/// <summary>
	/// 获取被关联表的列集合。
	/// </summary>
	public ColumnDefinition[] ReferenceTo { get; }

	/// <summary>
	/// 获取注释。
	/// </summary>
	public string? Comment { get; internal set; }
}
