/*
 * Reads DuckDB schema metadata from information_schema through an ISQLSession executor and maps
 * each row into schema, table, view, column and key records. It also writes CREATE scripts from a
 * DatabaseDefinition and splits or joins dotted symbols. The queries without a name filter use
 * current_catalog() and current_schema(), while the "By" variants take schema and object names
 * through the {0} and {1} placeholders, supplied by AddParameter calls in that order. Key loaders
 * run two queries. The first fetches key columns and groups them into a case-insensitive map keyed
 * "catalog.schema.constraint". The row reader of the second query looks each constraint up in that
 * map.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Evmedex.Collections;
using Evmedex.Data.Modelling;

namespace Evmedex.Data.DuckDBImpl;

internal sealed partial class DuckDBModeler : IModeler, ISQLSymbolBuilder, ISchemasLoader
{
    public DuckDBModeler(INamed provider) => Provider = provider;
    public INamed Provider { get; }

    #region queries

    /// <summary>
    /// Returns at most the single row for the current catalog and current schema, not every schema
    /// in the database. ReadSchemaInfo relies on catalog_name at index 0, schema_name at 1 and
    /// schema_owner at 2.
    /// </summary>
    private static readonly string LoadSchemas = @"-- 架构
SELECT catalog_name, schema_name, schema_owner, default_character_set_catalog
	, default_character_set_schema, default_character_set_name, sql_path
FROM information_schema.schemata
WHERE catalog_name = current_catalog() AND schema_name = current_schema()
ORDER BY catalog_name, schema_name;";

    /// <summary>
    /// Same columns as LoadSchemas, but the schema is chosen by the {0} parameter, still only
    /// inside the current catalog.
    /// </summary>
    private static readonly string LoadSchemasByName = @"-- 架构
SELECT catalog_name, schema_name, schema_owner, default_character_set_catalog
	, default_character_set_schema, default_character_set_name, sql_path
FROM information_schema.schemata
WHERE catalog_name = current_catalog() AND schema_name = {0}
ORDER BY catalog_name, schema_name;";


    /// <summary>
    /// Only 'BASE TABLE' rows are kept, so views and local temporary tables are excluded.
    /// ReadTableInfo reads table_schema at index 1 and table_name at 2.
    /// </summary>
    private static readonly string LoadTables = @"-- 表/视图 table_type: BASE TABLE, LOCAL TEMPORARY, VIEW
SELECT table_catalog, table_schema, table_name, table_type, self_referencing_column_name
	, reference_generation, user_defined_type_catalog, user_defined_type_schema
	, user_defined_type_name, is_insertable_into, is_typed, commit_action
FROM information_schema.tables
WHERE table_catalog = current_catalog() AND table_schema = current_schema() AND table_type = 'BASE TABLE'
ORDER BY table_catalog, table_schema, table_name;";

    /// <summary>
    /// Same as LoadTables with the schema taken from {0} instead of current_schema().
    /// </summary>
    private static readonly string LoadTablesBySchema = @"-- 表/视图 table_type: BASE TABLE, LOCAL TEMPORARY, VIEW
SELECT table_catalog, table_schema, table_name, table_type, self_referencing_column_name
	, reference_generation, user_defined_type_catalog, user_defined_type_schema
	, user_defined_type_name, is_insertable_into, is_typed, commit_action
FROM information_schema.tables
WHERE table_catalog = current_catalog() AND table_schema = {0} AND table_type = 'BASE TABLE'
ORDER BY table_catalog, table_schema, table_name;";

    /// <summary>
    /// Narrows LoadTablesBySchema to one table, with {0} as the schema and {1} as the table name.
    /// </summary>
    private static readonly string LoadTablesByName = @"-- 表/视图 table_type: BASE TABLE, LOCAL TEMPORARY, VIEW
SELECT table_catalog, table_schema, table_name, table_type, self_referencing_column_name
	, reference_generation, user_defined_type_catalog, user_defined_type_schema
	, user_defined_type_name, is_insertable_into, is_typed, commit_action
FROM information_schema.tables
WHERE table_catalog = current_catalog() AND table_schema = {0} AND table_type = 'BASE TABLE' AND table_name = {1}
ORDER BY table_catalog, table_schema, table_name;";

    /// <summary>
    /// Mirror of LoadTables that keeps only 'VIEW' rows. It keeps the same column layout so
    /// ReadViewInfo can use the same indexes.
    /// </summary>
    private static readonly string LoadViews = @"-- 表/视图 table_type: BASE TABLE, LOCAL TEMPORARY, VIEW
SELECT table_catalog, table_schema, table_name, table_type, self_referencing_column_name
	, reference_generation, user_defined_type_catalog, user_defined_type_schema
	, user_defined_type_name, is_insertable_into, is_typed, commit_action
FROM information_schema.tables
WHERE table_catalog = current_catalog() AND table_schema = current_schema() AND table_type = 'VIEW'
ORDER BY table_catalog, table_schema, table_name;";

    /// <summary>
    /// Views of the schema given in {0}, within the current catalog.
    /// </summary>
    private static readonly string LoadViewsBySchema = @"-- 表/视图 table_type: BASE TABLE, LOCAL TEMPORARY, VIEW
SELECT table_catalog, table_schema, table_name, table_type, self_referencing_column_name
	, reference_generation, user_defined_type_catalog, user_defined_type_schema
	, user_defined_type_name, is_insertable_into, is_typed, commit_action
FROM information_schema.tables
WHERE table_catalog = current_catalog() AND table_schema = {0} AND table_type = 'VIEW'
ORDER BY table_catalog, table_schema, table_name;";

    /// <summary>
    /// A single view, with {0} as the schema and {1} as the view name.
    /// </summary>
    private static readonly string LoadViewsByName = @"-- 表/视图 table_type: BASE TABLE, LOCAL TEMPORARY, VIEW
SELECT table_catalog, table_schema, table_name, table_type, self_referencing_column_name
	, reference_generation, user_defined_type_catalog, user_defined_type_schema
	, user_defined_type_name, is_insertable_into, is_typed, commit_action
FROM information_schema.tables
WHERE table_catalog = current_catalog() AND table_schema = {0} AND table_type = 'VIEW' AND table_name = {1}
ORDER BY table_catalog, table_schema, table_name;";

    /// <summary>
    /// Returns every constraint type of the current schema. The column layout matches
    /// LoadPrimaeyKeys.
    /// </summary>
    private static readonly string LoadConstraints = @"-- 约束 constraint_type: CHECK, FOREIGN KEY, PRIMARY KEY, or UNIQUE
SELECT constraint_catalog, constraint_schema, constraint_name, table_catalog
	, table_schema, table_name, constraint_type, is_deferrable, initially_deferred
	, enforced, nulls_distinct
FROM information_schema.table_constraints
WHERE constraint_catalog = current_catalog() AND constraint_schema = current_schema()
ORDER BY constraint_catalog, constraint_schema, constraint_name;";

    /// <summary>
    /// Columns are limited to the current catalog and schema by joining information_schema.tables.
    /// No table_type filter is applied, so both base tables and views are included. Rows come
    /// ordered by table and then ordinal_position, so each table's columns arrive in position
    /// order.
    /// </summary>
    private static readonly string LoadColumns = @"-- 列
SELECT c.table_catalog, c.table_schema, c.table_name, column_name, ordinal_position
	, column_default, is_nullable, data_type, character_maximum_length, character_octet_length
	, numeric_precision, numeric_scale, datetime_precision
FROM information_schema.columns c
INNER JOIN information_schema.tables t ON t.table_catalog = c.table_catalog
	AND t.table_schema = c.table_schema AND t.table_name = c.table_name
WHERE t.table_catalog = current_catalog() AND t.table_schema = current_schema()
ORDER BY c.table_catalog, c.table_schema, c.table_name, c.ordinal_position;";

    /// <summary>
    /// Like LoadColumns, but the join keeps only columns of base tables.
    /// </summary>
    private static readonly string LoadTableColumns = @"-- 列
SELECT c.table_catalog, c.table_schema, c.table_name, column_name, ordinal_position
	, column_default, is_nullable, data_type, character_maximum_length, character_octet_length
	, numeric_precision, numeric_scale, datetime_precision
FROM information_schema.columns c
INNER JOIN information_schema.tables t ON t.table_catalog = c.table_catalog
	AND t.table_schema = c.table_schema AND t.table_name = c.table_name AND t.table_type = 'BASE TABLE'
WHERE t.table_catalog = current_catalog() AND t.table_schema = current_schema()
ORDER BY c.table_catalog, c.table_schema, c.table_name, c.ordinal_position;";

    /// <summary>
    /// Like LoadColumns, but the join keeps only columns of views.
    /// </summary>
    private static readonly string LoadViewColumns = @"-- 列
SELECT c.table_catalog, c.table_schema, c.table_name, column_name, ordinal_position
	, column_default, is_nullable, data_type, character_maximum_length, character_octet_length
	, numeric_precision, numeric_scale, datetime_precision
FROM information_schema.columns c
INNER JOIN information_schema.tables t ON t.table_catalog = c.table_catalog
	AND t.table_schema = c.table_schema AND t.table_name = c.table_name AND t.table_type = 'VIEW'
WHERE t.table_catalog = current_catalog() AND t.table_schema = current_schema()
ORDER BY c.table_catalog, c.table_schema, c.table_name, c.ordinal_position;";

    /// <summary>
    /// Columns of one base table, with {0} as the schema and {1} as the table name. The SELECT list
    /// is the one ReadColumnInfo indexes into.
    /// </summary>
    private static readonly string LoadTableColumnsByTable = @"-- 列
SELECT c.table_catalog, c.table_schema, c.table_name, column_name, ordinal_position
	, column_default, is_nullable, data_type, character_maximum_length, character_octet_length
	, numeric_precision, numeric_scale, datetime_precision
FROM information_schema.columns c
INNER JOIN information_schema.tables t ON t.table_catalog = c.table_catalog
	AND t.table_schema = c.table_schema AND t.table_name = c.table_name AND t.table_type = 'BASE TABLE' 
WHERE t.table_catalog = current_catalog() AND t.table_schema = {0} AND t.table_name = {1}
ORDER BY c.table_catalog, c.table_schema, c.table_name, c.ordinal_position;";

    /// <summary>
    /// Columns of one view, with {0} as the schema and {1} as the view name.
    /// </summary>
    private static readonly string LoadViewColumnsByView = @"-- 列
SELECT c.table_catalog, c.table_schema, c.table_name, column_name, ordinal_position
	, column_default, is_nullable, data_type, character_maximum_length, character_octet_length
	, numeric_precision, numeric_scale, datetime_precision
FROM information_schema.columns c
INNER JOIN information_schema.tables t ON t.table_catalog = c.table_catalog
	AND t.table_schema = c.table_schema AND t.table_name = c.table_name AND t.table_type = 'VIEW'
WHERE t.table_catalog = current_catalog() AND t.table_schema = {0} AND t.table_name = {1}
ORDER BY c.table_catalog, c.table_schema, c.table_name, c.ordinal_position;";

    /// <summary>
    /// Primary key constraints of the current schema. ReadTablePKeyInfo builds its lookup key from
    /// indexes 0 to 2 and takes the owning table from indexes 4 and 5.
    /// </summary>
    private static readonly string LoadPrimaeyKeys = @"-- 主键
SELECT constraint_catalog, constraint_schema, constraint_name, table_catalog
	, table_schema, table_name, constraint_type, is_deferrable, initially_deferred
	, enforced, nulls_distinct
FROM information_schema.table_constraints
WHERE constraint_catalog = current_catalog() AND constraint_schema = current_schema()
	AND constraint_type = 'PRIMARY KEY'
ORDER BY constraint_catalog, constraint_schema, constraint_name;";

    /// <summary>
    /// Primary key of one table. It filters on constraint_schema {0} and table_name {1}.
    /// </summary>
    private static readonly string LoadPrimaeyKeysByTable = @"-- 主键
SELECT constraint_catalog, constraint_schema, constraint_name, table_catalog
	, table_schema, table_name, constraint_type, is_deferrable, initially_deferred
	, enforced, nulls_distinct
FROM information_schema.table_constraints
WHERE constraint_catalog = current_catalog() AND constraint_schema = {0} AND table_name = {1}
	AND constraint_type = 'PRIMARY KEY'
ORDER BY constraint_catalog, constraint_schema, constraint_name;";

    /// <summary>
    /// One row per key column. Index 3 is the column's position in its table and index 4 is its
    /// position inside the key. The join with table_constraints x keeps only primary key usages.
    /// </summary>
    private static readonly string LoadPrimaryKeyColumns = @"-- 主键列用法
SELECT u.constraint_catalog, u.constraint_schema, u.constraint_name
	, c.ordinal_position, u.ordinal_position, position_in_unique_constraint
FROM information_schema.key_column_usage u
INNER JOIN information_schema.columns c ON c.table_catalog = u.table_catalog
	AND c.table_schema = u.table_schema AND c.table_name = u.table_name AND c.column_name = u.column_name
INNER JOIN information_schema.table_constraints x ON x.constraint_catalog = u.constraint_catalog
	AND x.constraint_name = u.constraint_name AND x.constraint_type = 'PRIMARY KEY'
WHERE u.constraint_catalog = current_catalog() AND u.constraint_schema = current_schema()
ORDER BY u.table_catalog, u.table_schema, u.table_name, u.ordinal_position;";

    /// <summary>
    /// Same as LoadPrimaryKeyColumns, filtered by constraint schema {0} and table name {1}.
    /// </summary>
    private static readonly string LoadPrimaryKeyColumnsByTable = @"-- 主键列用法
SELECT u.constraint_catalog, u.constraint_schema, u.constraint_name
	, c.ordinal_position, u.ordinal_position, position_in_unique_constraint
FROM information_schema.key_column_usage u
INNER JOIN information_schema.columns c ON c.table_catalog = u.table_catalog
	AND c.table_schema = u.table_schema AND c.table_name = u.table_name AND c.column_name = u.column_name
INNER JOIN information_schema.table_constraints x ON x.constraint_catalog = u.constraint_catalog
	AND x.constraint_name = u.constraint_name AND x.constraint_type = 'PRIMARY KEY'
WHERE u.constraint_catalog = current_catalog() AND u.constraint_schema = {0} AND u.table_name = {1}
ORDER BY u.table_catalog, u.table_schema, u.table_name, u.ordinal_position;";

    /// <summary>
    /// table_constraints is joined twice. Alias pk resolves the referenced unique constraint and
    /// alias fk resolves the referencing constraint. The fkt_ and pkt_ aliases give their tables.
    /// ReadTableFKeyInfo reads fkt_schema and fkt_name at indexes 7 and 8, and pkt_schema and
    /// pkt_name at 10 and 11.
    /// </summary>
    private static readonly string LoadForeignKeys = @"-- 外键
SELECT rk.constraint_catalog, rk.constraint_schema, rk.constraint_name
	, rk.unique_constraint_catalog, rk.unique_constraint_schema
	, rk.unique_constraint_name, fk.table_catalog fkt_catalog, fk.table_schema fkt_schema
	, fk.table_name fkt_name, pk.table_catalog pkt_catalog, pk.table_schema pkt_schema
	, pk.table_name pkt_name, match_option, update_rule, delete_rule
FROM information_schema.referential_constraints rk
INNER JOIN information_schema.table_constraints pk ON pk.constraint_catalog = rk.unique_constraint_catalog
	AND pk.constraint_schema = rk.unique_constraint_schema AND pk.constraint_name = rk.unique_constraint_name
INNER JOIN information_schema.table_constraints fk ON fk.constraint_catalog = rk.constraint_catalog
	AND fk.constraint_schema = rk.constraint_schema AND fk.constraint_name = rk.constraint_name
WHERE fk.table_catalog = current_catalog() AND fk.table_schema = current_schema()
ORDER BY rk.constraint_catalog, rk.constraint_schema, rk.constraint_name;";

    /// <summary>
    /// Same as LoadForeignKeys, but only for the referencing table given by {0} (schema) and {1}
    /// (name).
    /// </summary>
    private static readonly string LoadForeignKeysByTable = @"-- 外键
SELECT rk.constraint_catalog, rk.constraint_schema, rk.constraint_name
	, rk.unique_constraint_catalog, rk.unique_constraint_schema
	, rk.unique_constraint_name, fk.table_catalog fkt_catalog, fk.table_schema fkt_schema
	, fk.table_name fkt_name, pk.table_catalog pkt_catalog, pk.table_schema pkt_schema
	, pk.table_name pkt_name, match_option, update_rule, delete_rule
FROM information_schema.referential_constraints rk
INNER JOIN information_schema.table_constraints pk ON pk.constraint_catalog = rk.unique_constraint_catalog
	AND pk.constraint_schema = rk.unique_constraint_schema AND pk.constraint_name = rk.unique_constraint_name
INNER JOIN information_schema.table_constraints fk ON fk.constraint_catalog = rk.constraint_catalog
	AND fk.constraint_schema = rk.constraint_schema AND fk.constraint_name = rk.constraint_name
WHERE fk.table_catalog = current_catalog() AND fk.table_schema = {0} AND fk.table_name = {1}
ORDER BY rk.constraint_catalog, rk.constraint_schema, rk.constraint_name;";

    /// <summary>
    /// pku is limited to the referenced key and matched by position_in_unique_constraint, so each
    /// row pairs one referencing column with the referenced column it points to.
    /// </summary>
    private static readonly string LoadForeignKeyColumns = @"-- 外键列
SELECT rk.constraint_catalog, rk.constraint_schema, rk.constraint_name
	, rk.unique_constraint_catalog, rk.unique_constraint_schema
	, rk.unique_constraint_name, fkc.ordinal_position
	, pku.ordinal_position pko, pkc.ordinal_position co
FROM information_schema.referential_constraints rk
INNER JOIN information_schema.key_column_usage rku ON rku.constraint_catalog = rk.constraint_catalog
	AND rku.constraint_schema = rk.constraint_schema AND rku.constraint_name = rk.constraint_name
INNER JOIN information_schema.table_constraints pk ON pk.constraint_catalog = rk.unique_constraint_catalog
	AND pk.constraint_schema = rk.unique_constraint_schema AND pk.constraint_name = rk.unique_constraint_name
INNER JOIN information_schema.columns pkc ON pkc.table_catalog = pk.table_catalog
	AND pkc.table_schema = pk.table_schema AND pkc.table_name = pk.table_name
INNER JOIN information_schema.key_column_usage pku ON pku.table_catalog = pk.table_catalog
	AND pku.table_schema = pk.table_schema AND pku.table_name = pk.table_name
	AND pku.column_name = pkc.column_name AND pku.constraint_catalog = pk.constraint_catalog
	AND pku.constraint_schema = pk.constraint_schema AND pku.constraint_name = pk.constraint_name
	AND pku.ordinal_position = rku.position_in_unique_constraint
INNER JOIN information_schema.table_constraints fk ON fk.constraint_catalog = rk.constraint_catalog
	AND fk.constraint_schema = rk.constraint_schema AND fk.constraint_name = rk.constraint_name
INNER JOIN information_schema.columns fkc ON fkc.table_catalog = fk.table_catalog
	AND fkc.table_schema = fk.table_schema AND fkc.table_name = fk.table_name
	AND fkc.column_name = rku.column_name
WHERE fk.table_catalog = current_catalog() AND fk.table_schema = current_schema()
ORDER BY rk.constraint_catalog, rk.constraint_schema, rk.constraint_name;";

    /// <summary>
    /// Index 6 is the referencing column's position in its table, 7 (pko) its position within the
    /// referenced key, and 8 (co) the referenced column's position in its table. Rows are ordered
    /// only by constraint, so ordering inside a key happens afterwards by pko.
    /// </summary>
    private static readonly string LoadForeignKeyColumnsByTable = @"-- 外键列
SELECT rk.constraint_catalog, rk.constraint_schema, rk.constraint_name
	, rk.unique_constraint_catalog, rk.unique_constraint_schema
	, rk.unique_constraint_name, fkc.ordinal_position
	, pku.ordinal_position pko, pkc.ordinal_position co
FROM information_schema.referential_constraints rk
INNER JOIN information_schema.key_column_usage rku ON rku.constraint_catalog = rk.constraint_catalog
	AND rku.constraint_schema = rk.constraint_schema AND rku.constraint_name = rk.constraint_name
INNER JOIN information_schema.table_constraints pk ON pk.constraint_catalog = rk.unique_constraint_catalog
	AND pk.constraint_schema = rk.unique_constraint_schema AND pk.constraint_name = rk.unique_constraint_name
INNER JOIN information_schema.columns pkc ON pkc.table_catalog = pk.table_catalog
	AND pkc.table_schema = pk.table_schema AND pkc.table_name = pk.table_name
INNER JOIN information_schema.key_column_usage pku ON pku.table_catalog = pk.table_catalog
	AND pku.table_schema = pk.table_schema AND pku.table_name = pk.table_name
	AND pku.column_name = pkc.column_name AND pku.constraint_catalog = pk.constraint_catalog
	AND pku.constraint_schema = pk.constraint_schema AND pku.constraint_name = pk.constraint_name
	AND pku.ordinal_position = rku.position_in_unique_constraint
INNER JOIN information_schema.table_constraints fk ON fk.constraint_catalog = rk.constraint_catalog
	AND fk.constraint_schema = rk.constraint_schema AND fk.constraint_name = rk.constraint_name
INNER JOIN information_schema.columns fkc ON fkc.table_catalog = fk.table_catalog
	AND fkc.table_schema = fk.table_schema AND fkc.table_name = fk.table_name
	AND fkc.column_name = rku.column_name
WHERE fk.table_catalog = current_catalog() AND fk.table_schema = {0} AND fk.table_name = {1}
ORDER BY rk.constraint_catalog, rk.constraint_schema, rk.constraint_name;";
    #endregion

    #region loading function

    /// <summary>
    /// The schema id joins catalog and schema, for example catalog "db" and schema "app" give
    /// "db.app". The third constructor argument is always null here.
    /// </summary>
    private static SchemaInfo ReadSchemaInfo(DbDataReader reader)
    {
        string name = reader.GetString(1); //schema_name
        SchemaInfo result = new(string.Concat(reader.GetString(0), '.', name), name, null);
        // The "owner" property is added only when schema_owner is not NULL, so consumers must
        // handle it being absent.
        if (!reader.IsDBNull(2)) //schema_owner
            result.Properties.Add("owner", reader.GetString(2));
        return result;
    }

    /// <summary>
    /// Unlike the schema id, the full name here leaves out the catalog. For example, schema "app"
    /// and table "orders" give "app.orders".
    /// </summary>
    private static TableInfo ReadTableInfo(DbDataReader reader)
    {
        string schema = reader.GetString(1); //table_schema,
        string name = reader.GetString(2); //table_name
        string fullName = schema + '.' + name;
        return new(schema, fullName, name, null);
    }

    /// <summary>
    /// Builds the same schema-qualified full name as ReadTableInfo. The two remaining constructor
    /// arguments are fixed as an empty string and false, since the view query returns nothing to
    /// fill them.
    /// </summary>
    private static ViewInfo ReadViewInfo(DbDataReader reader)
    {
        string schema = reader.GetString(1); //table_schema
        string name = reader.GetString(2); //table_name
        string fullName = schema + '.' + name;
        return new(schema, fullName, name, string.Empty, false, null);
    }

    /// <summary>
    /// Rows come from the primary key constraint queries. The lookup key joins constraint_catalog,
    /// constraint_schema and constraint_name in the same way the column query grouping builds it.
    /// For example, "db.app.pk_orders" must appear identically, ignoring case, in both.
    /// </summary>
    private static TablePKeyInfo ReadTablePKeyInfo(DbDataReader reader, IMappedCollection<PKeyColumns, string> columnsMaps)
    {
        string name = reader.GetString(2);
        string currentLoading = reader.GetString(0) + '.' + reader.GetString(1) + '.' + name;
        // When the map yields null for this key, the key is returned with an empty column array
        // instead of failing.
        var columns = columnsMaps[currentLoading]?.Columns ?? [];
        return new(reader.GetString(4) /*table_schema*/, reader.GetString(5) /*table_name*/, name, columns, null);
    }

    /// <summary>
    /// The key is built from indexes 0 to 2, exactly as the key in LoadTableFKeyInfos's grouping is
    /// built. Referencing and referenced column arrays come from the same map entry, so they stay
    /// index-aligned.
    /// </summary>
    private static TableFKeyInfo ReadTableFKeyInfo(DbDataReader reader, IMappedCollection<FKeyColumns, string> columnsMaps)
    {
        string name = reader.GetString(2);
        string currentLoading = reader.GetString(0) + '.' + reader.GetString(1) + '.' + name;
        int[] columns, refs;
        if (columnsMaps[currentLoading] is { } columnsMap)
            (columns, refs) = (columnsMap.Columns, columnsMap.KeyColumns);
        // 找不到表示完整性约束数量有误
        else
            (columns, refs) = ([], []);
        // Indexes 7 and 8 give the referencing table and 10 and 11 the referenced table. These
        // follow the fkt_ and pkt_ aliases of the foreign key queries.
        return new(reader.GetString(7) /*fkt_schema*/, reader.GetString(8) /*fkt_name*/, name, columns
            , reader.GetString(10) /*pkt_schema*/, reader.GetString(11) /*pkt_name*/, refs, null);
    }

    /// <summary>
    /// Column indexes follow the SELECT list of the column queries: 5 is column_default, 6
    /// is_nullable ("YES" or "NO") and 7 data_type. A type that cannot be parsed stops the whole
    /// read instead of being skipped.
    /// </summary>
    private static TableColumnInfo ReadColumnInfo(DbDataReader reader)
    {
        // data_type at index 7 is passed to the type parser as text, together with the column
        // default and nullability.
        string typeDesc = reader.GetString(7); //data_type
        string? @default = reader.GetNullableString(5); //column_default
        // Nullability is true only when is_nullable equals "YES" ignoring case. Any other value,
        // such as "NO", is treated as not nullable.
        var parse = DuckDBColumnDataType.Parse(typeDesc, @default, string.Equals(reader.GetString(6), "YES", StringComparison.OrdinalIgnoreCase));
        if (!parse.IsSuccess)
            throw new NotSupportedException("不支持的类型：" + typeDesc);
        // Arguments are table_schema (1), table_name (2), column_name (3) and ordinal_position
        // (4), followed by the parsed type and the raw default text.
        return new(reader.GetString(1), reader.GetString(2), reader.GetString(3), reader.GetInt32(4), parse.Result, @default, null);
    }

    /// <summary>
    /// Key is "catalog.schema.constraint". Columns holds the table positions of the key columns, in
    /// key order.
    /// </summary>
    private record PKeyColumns(string Key, int[] Columns);
    /// <summary>
    /// Columns holds the referencing column positions and KeyColumns the referenced column
    /// positions. Both arrays are in the same key order, so element i of one pairs with element i
    /// of the other.
    /// </summary>
    private record FKeyColumns(string Key, int[] Columns, int[] KeyColumns);

    #endregion

    #region interface IModeler

    /// <summary>
    /// Uses the Parse overload that takes an auto-increment flag, whereas ReadColumnInfo passes the
    /// column default text.
    /// </summary>
    public AmicableResult<ColumnDataType> ResolveDataType(string description, bool isAutoInc, bool isNullable)
        => DuckDBColumnDataType.Parse(description, isAutoInc, isNullable);
    #endregion

    #region Interface ISQLModeler

    /// <summary>
    /// Returns columns of one view in ordinal order, parsing each type through ReadColumnInfo.
    /// </summary>
    public IEnumerable<TableColumnInfo> LoadViewColumnInfos(ISQLSession session, string schemaName, string viewName)
        => session.NewExecutor(LoadViewColumnsByView).AddParameter(schemaName).AddParameter(viewName).Read(ReadColumnInfo);

    /// <summary>
    /// Reads only the first row of the name-filtered view query.
    /// </summary>
    public ViewInfo LoadViewInfo(ISQLSession session, string schemaName, string viewName)
        => session.NewExecutor(LoadViewsByName).AddParameter(schemaName).AddParameter(viewName).ReadFirst(ReadViewInfo);

    /// <summary>
    /// Lists every view of the current schema.
    /// </summary>
    public IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session)
        => session.NewExecutor(LoadViews).Read(ReadViewInfo);

    /// <summary>
    /// Lists the views of the named schema.
    /// </summary>
    public IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session, string schemaName)
        => session.NewExecutor(LoadViewsBySchema).AddParameter(schemaName).Read(ReadViewInfo);

    /// <summary>
    /// Runs two queries. The first groups key column rows by constraint id into PKeyColumns and
    /// maps them case-insensitively. The second reads the constraint row and attaches the matching
    /// column list.
    /// </summary>
    public TablePKeyInfo LoadTablePKeyInfo(ISQLSession session, string schemaName, string tableName)
    {
        var pkCols = session.NewExecutor(LoadPrimaryKeyColumnsByTable).AddParameter(schemaName).AddParameter(tableName)
            .Read(r => {
                var Id = string.Concat(r.GetString(0), '.', r.GetString(1), '.', r.GetString(2));
                // Ordinal is the position inside the key (index 4) and Column the position in the
                // table (index 3). For example, a key declared on (tenant, id), where id is column
                // 1 and tenant column 3, sorts by Ordinal into [3, 1].
                return new { Id, Ordinal = r.GetInt32(4), Column = r.GetInt32(3) };
            })
            .GroupBy(x => x.Id)
            .Select(g => new PKeyColumns(g.Key, [.. g.OrderBy(x => x.Ordinal).Select(x => x.Column)]))
            .MapBy(x => x.Key, comparer: StringComparer.OrdinalIgnoreCase);
        return session.NewExecutor(LoadPrimaeyKeysByTable).AddParameter(schemaName).AddParameter(tableName).ReadFirst(r => ReadTablePKeyInfo(r
            , pkCols));
    }

    /// <summary>
    /// Same two-step scheme as the single-table overload, applied to every primary key of the
    /// current schema.
    /// </summary>
    public IEnumerable<TablePKeyInfo> LoadTablePKeyInfos(ISQLSession session)
    {
        var pkCols = session.NewExecutor(LoadPrimaryKeyColumns).Read(r => {
                var Id = string.Concat(r.GetString(0), '.', r.GetString(1), '.', r.GetString(2));
                return new { Id, Ordinal = r.GetInt32(4), Column = r.GetInt32(3) };
            })
            .GroupBy(x => x.Id)
            .Select(g => new PKeyColumns(g.Key, [.. g.OrderBy(x => x.Ordinal).Select(x => x.Column)]))
            .MapBy(x => x.Key, comparer: StringComparer.OrdinalIgnoreCase);
        // Each constraint row looks up its columns in pkCols. Constraints without grouped column
        // rows get an empty column array.
        return session.NewExecutor(LoadPrimaeyKeys).Read(r => ReadTablePKeyInfo(r, pkCols));
    }

    /// <summary>
    /// Builds a case-insensitive map from constraint id to paired column arrays. Each foreign key
    /// row of the table then picks up its entry in ReadTableFKeyInfo.
    /// </summary>
    public IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session, string schemaName, string tableName)
    {
        var mCols = session.NewExecutor(LoadForeignKeyColumnsByTable).AddParameter(schemaName).AddParameter(tableName).Read(r => {
                var Key = string.Concat(r.GetString(0), '.', r.GetString(1), '.', r.GetString(2));
                // Ordinal is pko (index 7), Column the referencing column position (index 6) and
                // KeyColumn the referenced column position (index 8).
                return new { Key, Ordinal = r.GetInt32(7), Column = r.GetInt32(6), KeyColumn = r.GetInt32(8) };
            })
            .GroupBy(x => x.Key)
            .Select(g => new FKeyColumns(g.Key, [.. g.OrderBy(x => x.Ordinal).Select(x => x.Column)], [.. g.OrderBy(x => x.Ordinal).Select(x => x.KeyColumn)]))
            .MapBy(x => x.Key, comparer: StringComparer.OrdinalIgnoreCase);
        return session.NewExecutor(LoadForeignKeysByTable).AddParameter(schemaName).AddParameter(tableName).Read(r => ReadTableFKeyInfo(r, mCols));
    }

    /// <summary>
    /// Same grouping and lookup as the table overload, but over every foreign key whose referencing
    /// table is in the current schema.
    /// </summary>
    public IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session)
    {
        var mCols = session.NewExecutor(LoadForeignKeyColumns).Read(r => {
                var Key = string.Concat(r.GetString(0), '.', r.GetString(1), '.', r.GetString(2));
                return new { Key, Ordinal = r.GetInt32(7), Column = r.GetInt32(6), KeyColumn = r.GetInt32(8) };
            })
            .GroupBy(x => x.Key)
            .Select(g => new FKeyColumns(g.Key, [.. g.OrderBy(x => x.Ordinal).Select(x => x.Column)], [.. g.OrderBy(x => x.Ordinal).Select(x => x.KeyColumn)]))
            .MapBy(x => x.Key, comparer: StringComparer.OrdinalIgnoreCase);
        return session.NewExecutor(LoadForeignKeys).Read(r => ReadTableFKeyInfo(r, mCols));
    }

    /// <summary>
    /// Uses LoadColumns, which has no table_type filter, so view columns are returned along with
    /// base table columns.
    /// </summary>
    public IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session)
        => session.NewExecutor(LoadColumns).Read(ReadColumnInfo);

    /// <summary>
    /// Only columns of the named base table are returned. For views, use LoadViewColumnInfos.
    /// </summary>
    public IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session, string schemaName, string tableName)
        => session.NewExecutor(LoadTableColumnsByTable).AddParameter(schemaName).AddParameter(tableName)
            .Read(ReadColumnInfo);

    /// <summary>
    /// Reads only the first row of the name-filtered table query.
    /// </summary>
    public TableInfo LoadTableInfo(ISQLSession session, string schemaName, string tableName)
        => session.NewExecutor(LoadTablesByName).AddParameter(schemaName).AddParameter(tableName).ReadFirst(ReadTableInfo);

    /// <summary>
    /// Lists base tables of the current schema only.
    /// </summary>
    public IEnumerable<TableInfo> LoadTableInfos(ISQLSession session)
        => session.NewExecutor(LoadTables).Read(ReadTableInfo);

    /// <summary>
    /// Lists base tables of the named schema.
    /// </summary>
    public IEnumerable<TableInfo> LoadTableInfos(ISQLSession session, string schemaName)
        => session.NewExecutor(LoadTablesBySchema).AddParameter(schemaName).Read(ReadTableInfo);
    /// <summary>
    /// Issues two separate queries: one for the current catalog name, which becomes the database
    /// name, and one for version(), which is stored under the "version" property.
    /// </summary>
    public DatabaseInfo LoadDatabaseInfo(ISQLSession session) => new DatabaseInfo(session.NewExecutor("SELECT current_catalog();").ReadFirst(r => r.GetString(0)))
    { Properties = { { "version", session.NewExecutor("SELECT version();").ReadFirst(r => r.GetString(0)) } } };

    /// <summary>
    /// Reads the first row for the named schema within the current catalog.
    /// </summary>
    public SchemaInfo LoadSchemaInfo(ISQLSession session, string schemaName)
        => session.NewExecutor(LoadSchemasByName).AddParameter(schemaName).ReadFirst(ReadSchemaInfo);

    /// <summary>
    /// Despite returning a sequence, LoadSchemas yields at most the current schema.
    /// </summary>
    public IEnumerable<SchemaInfo> LoadSchemaInfos(ISQLSession session)
        => session.NewExecutor(LoadSchemas).Read(ReadSchemaInfo);

    /// <summary>
    /// Passes this instance both as the receiver and as the first argument of CreateDatabaseInfo,
    /// together with the session and handler.
    /// </summary>
    public DatabaseDefinition GetDatabaseInfo(ISQLSession session, IModellingHandler handler)
        => this.CreateDatabaseInfo(this, session, handler);
    #endregion

    #region ISQLSymbolBuilder
    /// <summary>
    /// Plain concatenation with no quoting. A null or empty alias still leaves a leading dot, so
    /// alias null with "name" gives ".name".
    /// </summary>
    public string BuildColumnSymbol(string? alias, string column)
        => alias + '.' + column;

    /// <summary>
    /// The schema prefix is added only when schema is non-empty. For example, ("app", "orders")
    /// gives "app.orders" and (null, "orders") gives "orders". Names are not quoted.
    /// </summary>
    public string BuildTableSymbol(string? schema, string table)
        => !string.IsNullOrEmpty(schema) ? schema + '.' + table : table;

    #endregion

    #region IScriptBuilder

    /// <summary>
    /// For each table, the script first creates any sequences its column defaults use, then writes
    /// CREATE TABLE IF NOT EXISTS with the column definitions, the primary key and the foreign
    /// keys. Columns and key member names are double-quoted, while schema, table and constraint
    /// names are written as given.
    /// </summary>
    public void BuildScript(DatabaseDefinition database, StringBuilder scriptBuilder)
    {
        foreach (var schema in database.Schemas) {
            foreach (var table in schema.Tables) {
                // Columns are sorted by Index so the script's column order follows Index rather
                // than collection order. The same array drives both the sequence loop and the
                // definition loop.
                var columns = table.Columns.OrderBy(c => c.Index).ToArray();

                foreach (var column in columns) {
                    // The sequence is emitted before CREATE TABLE so a default that refers to it
                    // can be resolved. The sequence comes from DataType.Default, while the DEFAULT
                    // clause uses column.Default.
                    if (column.DataType.Default is SequenceDefaultValue seqDefault) {
                        scriptBuilder.AppendFormat("CREATE SEQUENCE {0} START 1;", seqDefault.SequenceName).AppendLine();
                    }
                }

                scriptBuilder.AppendFormat("CREATE TABLE IF NOT EXISTS {0}.{1} (", schema.Name, table.Name).AppendLine();
                for (var n = 0; n < columns.Length; n++) {
                    var column = columns[n];
                    // A comma is written before every column except the first, so no comma follows
                    // the last column definition.
                    if (n > 0)
                        scriptBuilder.Append(',');
                    scriptBuilder.AppendLine().Append("\t\"").Append(column.Name).Append("\" ");
                    scriptBuilder.Append(column.DataType.Name);
                    // A non-nullable column gets " NOT NULL" and a nullable one gets " NULL".
                    if (!column.DataType.IsNullable) scriptBuilder.Append(" NOT");
                    scriptBuilder.Append(" NULL");
                    // The default text is appended verbatim, without quoting. It is skipped when
                    // null or empty.
                    if (!string.IsNullOrEmpty(column.Default))
                        scriptBuilder.AppendFormat(" DEFAULT {0}", column.Default);
                }
                // The constraint is written only when a primary key exists and has at least one
                // member.
                if (table.PrimaryKey is { Members.Length: > 0 } primaryKey) {
                    scriptBuilder.Append(',').AppendLine().AppendFormat("\tCONSTRAINT {0} PRIMARY KEY (", primaryKey.Name);
                    for (var n = 0; n < primaryKey.Members.Length; n++) {
                        scriptBuilder.Append('"').Append(primaryKey.Members[n].Column.Name).Append('"');
                        if (n < primaryKey.Members.Length - 1) scriptBuilder.Append(',');
                    }
                    scriptBuilder.Append(')').AppendLine();
                }
                foreach (var rela in table.Relations) {
                    // Each relation adds one FOREIGN KEY constraint listing ReferenceFrom column
                    // names in array order.
                    scriptBuilder.Append(',').AppendLine().AppendFormat("CONSTRAINT {0} FOREIGN KEY (", rela.Name);
                    for (var n = 0; n < rela.ReferenceFrom.Length; n++) {
                        scriptBuilder.Append('"').Append(rela.ReferenceFrom[n].Name).Append('"');
                        if (n < rela.ReferenceFrom.Length - 1) scriptBuilder.Append(',');
                    }
                    // The referenced table comes from the first ReferenceTo column, so ReferenceTo
                    // must have at least one element. All of its columns are expected to belong to
                    // that table.
                    var referName = rela.ReferenceTo[0].Table;
                    scriptBuilder.AppendFormat(") REFERENCES {0}.{1} (", referName.Schema.Name, referName.Name);
                    // Referenced columns are written in array order, so they pair by position with
                    // the ReferenceFrom list above.
                    for (var n = 0; n < rela.ReferenceTo.Length; n++) {
                        scriptBuilder.Append('"').Append(rela.ReferenceTo[n].Name).Append('"');
                        if (n < rela.ReferenceTo.Length - 1) scriptBuilder.Append(',');
                    }
                    scriptBuilder.AppendLine(")");
                }

                scriptBuilder.Append(',').AppendLine().Append(')').AppendLine(";");
            }
        }
    }
    #endregion

    #region ISQLModeler.BatchNameSelector
    /// <summary>
    /// Splits at the first dot only and always returns true. For example, "t.name" gives alias "t"
    /// and column "name", "a.b.c" gives alias "a" and column "b.c", and "name" gives alias null.
    /// ".name" gives an empty alias, not null.
    /// </summary>
    public bool TryResolveColumnSymbol(string symbol, out string? alias, [NotNullWhen(true)] out string? column)
    {
        var info = symbol.Split('.', 2);
        if (info.Length == 1) (alias, column) = (null, symbol);
        else (alias, column) = (info[0], info[1]);
        return true;
    }
    /// <summary>
    /// Splits at the first dot only and always returns true. For example, "app.orders" gives schema
    /// "app" and table "orders", and "orders" gives schema null. This is the inverse of
    /// BuildTableSymbol for names without dots.
    /// </summary>
    public bool TryResolveTableSymbol(string symbol, out string? schema, [NotNullWhen(true)] out string? table)
    {
        var info = symbol.Split('.', 2);
        if (info.Length == 1) (schema, table) = (null, symbol);
        else (schema, table) = (info[0], info[1]);
        return true;
    }
    #endregion
}
