/*
 * Keeps a case-insensitive registry of the twelve SQLite column type templates, each stored under
 * its name and under every alias, and turns a type name into a concrete column data type. Each
 * template records the data accessor and whether the type takes a size, a scale or auto-increment.
 * The static constructor fills the registry from the public fields. ResolveDataType then looks a
 * name up there and wraps a new SQLiteColumnDataType in an AmicableResult, or returns a failure
 * for an unknown name.
 */
using Evmedex.Data.Modelling;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using static System.StringComparer;

namespace Evmedex.Data.SQLite;

/// <summary>
/// 表示数据库列的数据类型的实现。
/// </summary>
/// <param name="name">数据类型的名称。</param>
/// <param name="accessor">数据类型的数据访问器。</param>
/// <param name="hasSize">数据类型的定义是否包含长度。</param>
/// <param name="hasScale">数据类型的定义是否包含精度。</param>
/// <param name="hasAutoInc">数据类型的定义是否包含自动增量的描述。</param>
/// <param name="alias">数据类型的别名数组；若为 <c>null</c>，表示没有别名。</param>
internal sealed class SQLiteColumnDataTypeTemplate(string name, DataAccessor accessor, bool hasSize, bool hasScale, bool hasAutoInc, params string[] alias) {
	/// <summary>
	/// Keyed by type name and alias with OrdinalIgnoreCase, so "varchar" and "VARCHAR" find the
	/// same template. It is declared before the template fields, so it already exists when the
	/// static constructor registers them.
	/// </summary>
	private static readonly IDictionary<string, SQLiteColumnDataTypeTemplate> _SQLiteColumnDataTypeTemplates = new Dictionary<string, SQLiteColumnDataTypeTemplate>(OrdinalIgnoreCase);

	/// <summary>
	/// Dictionary.Add throws on a duplicate key. Any name or alias repeated across templates would
	/// therefore fail inside the static constructor and make the whole type unusable.
	/// </summary>
	private static void AddSQLiteColumnDataType(SQLiteColumnDataTypeTemplate template) {
		_SQLiteColumnDataTypeTemplates.Add(template.Name, template);
		foreach (var item in template.Alias) {
			_SQLiteColumnDataTypeTemplates.Add(item, template);
		}
	}

	/// <summary>
	/// 32 位整数。
	/// </summary>
	public static readonly SQLiteColumnDataTypeTemplate INT = new("INT", DataAccessor.Integer, false, false, true, ["INTEGER"]);

	/// <summary>
	/// 8 位字节。
	/// </summary>
	public static readonly SQLiteColumnDataTypeTemplate TINYINT = new("TINYINT", DataAccessor.Byte, false, false, false);

	/// <summary>
	/// 16 位整数。
	/// </summary>
	public static readonly SQLiteColumnDataTypeTemplate SMALLINT = new("SMALLINT", DataAccessor.Short, false, false, true, "INT2");

	/// <summary>
	/// 64 位整数。
	/// </summary>
	public static readonly SQLiteColumnDataTypeTemplate BIGINT = new("BIGINT", DataAccessor.Long, false, false, true, "MEDIUMINT", "UNSIGNED BIG INT", "INT8");

	/// <summary>
	/// 字符数组。
	/// </summary>
	public static readonly SQLiteColumnDataTypeTemplate CHARACTER = new("CHARACTER", DataAccessor.String, true, false, false, "VARCHAR", "VARYING CHARACTER");

	/// <summary>
	/// 字符数组。
	/// </summary>
	public static readonly SQLiteColumnDataTypeTemplate NCHAR = new("NCHAR", DataAccessor.String, true, false, false, "NVARCHAR", "NATIVE CHARACTER");

	/// <summary>
	/// 字符数组。
	/// </summary>
	public static readonly SQLiteColumnDataTypeTemplate TEXT = new("TEXT", DataAccessor.String, false, false, false, "CLOB");

	/// <summary>
	/// 字节数组。
	/// </summary>
	public static readonly SQLiteColumnDataTypeTemplate BLOB = new("BLOB", DataAccessor.ByteArray, false, false, false);

	/// <summary>
	/// 双精度浮点数。
	/// </summary>
	public static readonly SQLiteColumnDataTypeTemplate REAL = new("REAL", DataAccessor.Double, false, false, false, "DOUBLE", "DOUBLE PRECISION", "FLOAT");

	/// <summary>
	/// 十进制浮点数。
	/// </summary>
	public static readonly SQLiteColumnDataTypeTemplate DECIMAL = new("DECIMAL", DataAccessor.Decimal, false, false, false, "NUMERIC");

	/// <summary>
	/// 布尔值。
	/// </summary>
	public static readonly SQLiteColumnDataTypeTemplate BOOLEAN = new("BOOLEAN", DataAccessor.Boolean, false, false, false);

	/// <summary>
	/// 日期时间。
	/// </summary>
	public static readonly SQLiteColumnDataTypeTemplate DATE = new("DATE", DataAccessor.DateTime, false, false, false, "DATETIME");

	/// <summary>
	/// Static field initializers run in textual order before this body, so every template field is
	/// set when it is registered here.
	/// </summary>
	static SQLiteColumnDataTypeTemplate() {
		AddSQLiteColumnDataType(INT);
		AddSQLiteColumnDataType(TINYINT);
		AddSQLiteColumnDataType(SMALLINT);
		AddSQLiteColumnDataType(BIGINT);
		AddSQLiteColumnDataType(CHARACTER);
		AddSQLiteColumnDataType(NCHAR);
		AddSQLiteColumnDataType(TEXT);
		AddSQLiteColumnDataType(BLOB);
		AddSQLiteColumnDataType(REAL);
		AddSQLiteColumnDataType(DECIMAL);
		AddSQLiteColumnDataType(BOOLEAN);
		AddSQLiteColumnDataType(DATE);
	}

	/// <summary>
	/// 获取数据类型的名称。
	/// </summary>
	public string Name { get; } = name;

	/// <summary>
	/// 获取数据类型的数据访问器。
	/// </summary>
	public DataAccessor Accessor { get; } = accessor;

	/// <summary>
	/// 获取数据类型的定义是否包含长度。
	/// </summary>
	public bool HasSize { get; } = hasSize;

	/// <summary>
	/// 获取数据类型的定义是否包含精度。
	/// </summary>
	public bool HasScale { get; } = hasScale;

	/// <summary>
	/// 获取数据类型的定义是否包含自动增量的描述。
	/// </summary>
	public bool HasAutoInc { get; } = hasAutoInc;

	/// <summary>
	/// 获取数据类型的别名数组。
	/// </summary>
	public string[] Alias => alias ?? [];

	/// <summary>
	/// 获取指定名称的 <c>SQLite</c> 数据类型。
	/// </summary>
	/// <param name="dataTypeName">数据类型的名称。</param>
	/// <param name="size">若数据类型带有长度，指定的长度值。</param>
	/// <param name="scale">若数据类型带有精度，指定的精度值。</param>
	/// <param name="isAutoInc">列值是否自动增量。</param>
	/// <param name="isNullable">数据类型是否可为空。</param>
	/// <returns>名称为 <paramref name="dataTypeName"/> 的列数据类型。</returns>
	public static AmicableResult<ColumnDataType> ResolveDataType(string dataTypeName, int? size, int? scale, bool isAutoInc, bool isNullable) {
		// The lookup ignores case and takes aliases. For example "integer" resolves to the INT
		// template, and "NUMERIC" resolves to DECIMAL.
		if (_SQLiteColumnDataTypeTemplates.ContainsKey(dataTypeName)) {
			var template = _SQLiteColumnDataTypeTemplates[dataTypeName];
			// A missing size or scale becomes 0 here. SQLiteColumnDataType keeps Size only when
			// the template HasSize. So "CHARACTER" with no size gets Size 0, while "TEXT" gets
			// null. No template here sets hasScale, so Scale always ends up null. IsAutoInc
			// survives only for INT, SMALLINT and BIGINT.
			return AmicableResult<ColumnDataType>.From(new SQLiteColumnDataType(template, size ?? 0, scale ?? 0, isAutoInc, isNullable));
		}
		// The error is returned inside the result, not thrown. The caller decides whether to throw
		// it.
		return AmicableResult<ColumnDataType>.Failure(new ArgumentException("指定的数据类型无效：" + dataTypeName, nameof(dataTypeName)));
	}
}
