namespace Evmedex.Data.Modelling;

/// <summary>
/// 主键成员项。
/// </summary>
public sealed class PrimaryKeyMember
{
	/// <summary>
	/// 创建新的主键成员项。
	/// </summary>
	/// <param name="column">列定义。</param>
	/// <param name="ordering">排序方式。</param>
	public PrimaryKeyMember(ColumnDefinition column, Ordering ordering = Ordering.Ascent)
	{
		Column = column;
		Ordering = ordering;
	}

	/// <summary>
	/// 获取列定义。
	/// </summary>
	public ColumnDefinition Column { get; }

	/// <summary>
	/// 获取排序方式。
	/// </summary>
	public Ordering Ordering { get; }
}

/// <summary>
/// 主键定义。
/// </summary>
public sealed class PrimaryKeyDefinition
{
	/// <summary>
	/// 创建新的主键定义。
	/// </summary>
	/// <param name="name">约束名称。</param>
	/// <param name="member">包含的列。</param>
	/// <param name="comment">注释。</param>
	public PrimaryKeyDefinition(string name, PrimaryKeyMember member, string comment)
		: this(name, [member], comment)
	{
	}

	/// <summary>
	/// 创建新的主键定义。
	/// </summary>
	/// <param name="name">约束名称。</param>
	/// <param name="members">包含的列。</param>
	/// <param name="comment">注释。</param>
	public PrimaryKeyDefinition(string name, PrimaryKeyMember[] members, string? comment)
	{
		// The owning table is taken from the first member, so an empty array throws here before
		// the null and length check below is reached.
		Table = members[0].Column.Table;
		Name = name;
		_Members = [];
		if (members != null && members.Length > 0)
		{
			_Members.AddRange(members);
		}
		Comment = comment;
	}

	readonly List<PrimaryKeyMember> _Members;

	/// <summary>
	/// Members appended here follow the constructor's members in key order.
	/// </summary>
	internal void AddColumn(ColumnDefinition column, Ordering ordering = Ordering.Ascent) => _Members.Add(new(column, ordering));

	/// <summary>
	/// 获取所属的表或视图定义。
	/// </summary>
	public TableOrViewDefinition Table { get; }

	/// <summary>
	/// 获取名称。
	/// </summary>
	public string Name { get; }

	/// <summary>
	/// 获取成员集合。
	/// </summary>
	public PrimaryKeyMember[] Members => [.. _Members];

	/// <summary>
	/// 获取注释。
	/// </summary>
	public string? Comment { get; }
}
