/*
 * Plain carriers for database metadata read by a schema loader: the database itself, its schemas,
 * tables, views, table columns, primary keys, foreign keys and tags. Every value is fixed at
 * construction, and the only mutable part is the Properties collection that most of these types
 * carry for extra name/value pairs. Tables, columns and keys name their schema and table by
 * string, and keys point at columns by column index. CreateDatabaseInfo uses these names and
 * indexes to join the kinds after loading each one as a separate list.
 */
using System.Collections.Specialized;

namespace Evmedex.Data.Modelling;

public sealed class DatabaseInfo(string name, string? comment = null)
{
    public string Name { get; } = name;

    public string? Comment { get; } = comment;

    /// <summary>
    /// CreateDatabaseInfo hands this collection to the new database definition, together with the
    /// name.
    /// </summary>
    public NameValueCollection Properties { get; } = new NameValueCollection();
}

public sealed class SchemaInfo(string id, string name, string? comment)
{
    public string Id { get; } = id;

    public string Name { get; } = name;

    public string? Comment { get; } = comment;

    public NameValueCollection Properties { get; } = new NameValueCollection();
}

public sealed class TableInfo(string? schemaName, string id, string name, string? comment)
{
    /// <summary>
    /// May be null; CreateDatabaseInfo groups tables by this value and looks each group up in the
    /// database's schemas by it.
    /// </summary>
    public string? SchemaName { get; } = schemaName;

    public string Id { get; } = id;

    public string Name { get; } = name;

    public string? Comment { get; } = comment;

    public NameValueCollection Properties { get; } = new NameValueCollection();
}

public sealed class ViewInfo(string? schemaName, string id, string name, string? script, bool isMaterialized, string? comment)
{
    public string? SchemaName { get; } = schemaName;

    public string Id { get; } = id;

    public string Name { get; } = name;

    public string? Script { get; } = script;

    public bool IsMaterialized { get; } = isMaterialized;

    public string? Comment { get; } = comment;

    public NameValueCollection Properties { get; } = new NameValueCollection();
}

public sealed class TableColumnInfo(string? schemaName, string tableName, string name, int index, ColumnDataType columnDataType, string? @default, string? comment)
{
    public string? SchemaName { get; } = schemaName;

    public string TableName { get; } = tableName;

    public string Name { get; } = name;

    /// <summary>
    /// Primary and foreign keys refer to columns by this value rather than by their position in a
    /// list.
    /// </summary>
    public int Index { get; } = index;

    public ColumnDataType ColumnDataType { get; } = columnDataType;

    public string? Default { get; } = @default;

    public string? Comment { get; } = comment;

    public NameValueCollection Properties { get; } = new NameValueCollection();
}

public sealed class TablePKeyInfo(string? schemaName, string tableName, string keyName, int[] keyColumns, string? comment)
{
    public string? SchemaName { get; } = schemaName;

    public string TableName { get; } = tableName;

    public string Name { get; } = keyName;

    /// <summary>
    /// Each entry is a TableColumnInfo.Index of this table; CreateDatabaseInfo resolves it through
    /// a dictionary keyed by Index, so an index with no loaded column throws KeyNotFoundException.
    /// </summary>
    public int[] KeyColumns { get; } = keyColumns;

    public string? Comment { get; } = comment;
}

public sealed class TableFKeyInfo(string? schemaName, string tableName, string keyName, int[] keyColumns, string? refSchemaName, string refTableName, int[] refKeyColumns, string? comment)
{
    public string? SchemaName { get; } = schemaName;

    public string TableName { get; } = tableName;

    public string Name { get; } = keyName;

    public int[] KeyColumns { get; } = keyColumns;

    public string? RefSchemaName { get; } = refSchemaName;

    public string RefTableName { get; } = refTableName;

    /// <summary>
    /// Column indexes in the table named by RefSchemaName and RefTableName, resolved the same way
    /// as KeyColumns but against that table.
    /// </summary>
    public int[] RefKeyColumns { get; } = refKeyColumns;

    public string? Comment { get; } = comment;
}

public sealed class TableTagInfo(string? schemaName, string tableName, string name, DataType tagDataType, string? comment)
{
    public string? SchemaName { get; } = schemaName;

    public string TableName { get; } = tableName;

    public string Name { get; } = name;

    public DataType TagDataType { get; } = tagDataType;

    public string? Comment { get; } = comment;

    public NameValueCollection Properties { get; } = new NameValueCollection();
}
