/*
 * Marker attributes map a class to a named table and a property to a column, carrying an optional
 * column name, SQL type, and nullable, primary-key and timestamp flags.
 */
using System;

namespace Evmedex.Data;
[AttributeUsage(AttributeTargets.Class)]
public sealed class TableDefinitionAttribute : Attribute {
	public TableDefinitionAttribute(string tableName) {
		TableName = tableName;
	}

	public string TableName { get; }
}
[AttributeUsage(AttributeTargets.Property)]
public sealed class ColumnDefinitionAttribute : Attribute {
	public string? Name { get; set; }
	public string? SqlDataType { get; set; }
	public bool Nullable { get; set; }
	public bool PrimaryKey { get; set; }
	public bool TimeStamp { get; set; }
}
