using Evmedex.Data.Modelling;

namespace Evmedex.Data.SQLite;

/// <summary>
/// 表示 <c>SQLite</c> 数据库列的数据类型的实现。
/// </summary>
/// <param name="template">数据类型的模板。</param>
/// <param name="size">数据类型的长度。</param>
/// <param name="scale">数据类型的精度。</param>
/// <param name="isAutoInc">列值是否自动增量。</param>
/// <param name="isNullable">数据类型是否可为空。</param>
/// <param name="alias">数据类型的别名数组；若为 <c>null</c>，表示没有别名。</param>
internal sealed class SQLiteColumnDataType(SQLiteColumnDataTypeTemplate template, int? size, int? scale, bool isAutoInc, bool isNullable, string[]? alias = null) : ColumnDataType {
	/// <summary>
	/// 获取数据类型的模板。
	/// </summary>
	public SQLiteColumnDataTypeTemplate Template { get; } = template;

	/// <summary>
	/// 获取数据类型的名称。
	/// </summary>
	public override string Name => Template.Name;

	/// <summary>
	/// 获取数据类型的数据访问器。
	/// </summary>
	public override DataAccessor Accessor => Template.Accessor;

	/// <summary>
	/// 获取数据类型的长度。
	/// </summary>
	public override int? Size { get; } = template.HasSize ? size : null;

	/// <summary>
	/// 获取数据类型的精度。
	/// </summary>
	public override int? Scale { get; } = template.HasSize && template.HasScale ? scale : null;

	/// <summary>
	/// 获取一个值，表示数据库列是否是自动增量的。
	/// </summary>
	public override bool IsAutoInc { get; } = template.HasAutoInc ? isAutoInc : false;

	/// <summary>
	/// 获取一个值，用于指示数据类型是否可为空引用。
	/// </summary>
	public override bool IsNullable { get; } = isNullable;

	/// <summary>
	/// 获取数据类型的别名数组。
	/// </summary>
	public string[] Alias => alias ?? [];
}
