/*
 * Reads DuckDB catalog metadata from information_schema, turns it into schema, table, view, column
 * and key info objects, and writes a CREATE script from a built DatabaseDefinition. Each Load
 * method runs one of the SQL constants through the session and maps every row with a private Read
 * helper; the schema name is added as a parameter before the table or view name, matching {0} and
 * {1}. The key loaders run two queries in a fixed order. First the key-column rows are grouped
 * under a "catalog.schema.constraint" key into a case-insensitive map of column ordinals. Then the
 * constraint rows are read and looked up in that map. Loaders that take no names stay inside the
 * session's current catalog and current schema.
 */
namespace Evmedex.Data.DuckDB;

using System.Linq;
using Evmedex;
using Evmedex.Collections;
using Evmedex.Data.Modelling;

/// <summary>
/// Serves three roles from one stateless object: it models types and scripts, it builds and splits
/// dotted SQL symbols, and it loads schemas. The only instance data is the provider given to the
/// constructor, and every query text is a static constant.
/// </summary>
internal sealed class DuckDBModeler : IModeler, ISQLSymbolBuilder, ISchemasLoader
{

	public DuckDBModeler(INamed provider) => this.Provider = provider;
	public INamed Provider { get; }

	/// <summary>
	/// Filters on both the current catalog and the current schema, so it yields at most the
	/// session's current schema, as one row. LoadSchemaInfos runs it.
	/// </summary>
	private static readonly System.String LoadSchemas = """
-- 架构
SELECT catalog_name, schema_name, schema_owner, default_character_set_catalog
	, default_character_set_schema, default_character_set_name, sql_path
FROM information_schema.schemata
WHERE catalog_name = current_catalog() AND schema_name = current_schema()
ORDER BY catalog_name, schema_name;
""";

	/// <summary>
	/// The catalog stays fixed to the current one, and {0} takes the single schema name that
	/// LoadSchemaInfo adds.
	/// </summary>
	private static readonly System.String LoadSchemasByName = """
-- 架构
SELECT catalog_name, schema_name, schema_owner, default_character_set_catalog
	, default_character_set_schema, default_character_set_name, sql_path
FROM information_schema.schemata
WHERE catalog_name = current_catalog() AND schema_name = {0}
ORDER BY catalog_name, schema_name;
""";

	/// <summary>
	/// Keeps only rows whose table_type is 'BASE TABLE' in the current catalog and schema, which
	/// leaves out views and local temporary tables. The view queries below differ only in filtering
	/// on 'VIEW'.
	/// </summary>
	private static readonly System.String LoadTables = """
-- 表/视图 table_type: BASE TABLE, LOCAL TEMPORARY, VIEW
SELECT table_catalog, table_schema, table_name, table_type, self_referencing_column_name
	, reference_generation, user_defined_type_catalog, user_defined_type_schema
	, user_defined_type_name, is_insertable_into, is_typed, commit_action
FROM information_schema.tables
WHERE table_catalog = current_catalog() AND table_schema = current_schema() AND table_type = 'BASE TABLE'
ORDER BY table_catalog, table_schema, table_name;
""";

	/// <summary>
	/// {0} is the schema name, which lets callers list base tables outside the current schema while
	/// staying in the current catalog.
	/// </summary>
	private static readonly System.String LoadTablesBySchema = """
-- 表/视图 table_type: BASE TABLE, LOCAL TEMPORARY, VIEW
SELECT table_catalog, table_schema, table_name, table_type, self_referencing_column_name
	, reference_generation, user_defined_type_catalog, user_defined_type_schema
	, user_defined_type_name, is_insertable_into, is_typed, commit_action
FROM information_schema.tables
WHERE table_catalog = current_catalog() AND table_schema = {0} AND table_type = 'BASE TABLE'
ORDER BY table_catalog, table_schema, table_name;
""";

	/// <summary>
	/// {0} is the schema and {1} the table name, in the order LoadTableInfo adds them; the catalog,
	/// schema and name filter picks at most one table.
	/// </summary>
	private static readonly System.String LoadTablesByName = """
-- 表/视图 table_type: BASE TABLE, LOCAL TEMPORARY, VIEW
SELECT table_catalog, table_schema, table_name, table_type, self_referencing_column_name
	, reference_generation, user_defined_type_catalog, user_defined_type_schema
	, user_defined_type_name, is_insertable_into, is_typed, commit_action
FROM information_schema.tables
WHERE table_catalog = current_catalog() AND table_schema = {0} AND table_type = 'BASE TABLE' AND table_name = {1}
ORDER BY table_catalog, table_schema, table_name;
""";

	/// <summary>
	/// Same shape as LoadTables but keeps only 'VIEW' rows, so ReadViewInfo sees the schema and
	/// view name at positions 1 and 2.
	/// </summary>
	private static readonly System.String LoadViews = """
-- 表/视图 table_type: BASE TABLE, LOCAL TEMPORARY, VIEW
SELECT table_catalog, table_schema, table_name, table_type, self_referencing_column_name
	, reference_generation, user_defined_type_catalog, user_defined_type_schema
	, user_defined_type_name, is_insertable_into, is_typed, commit_action
FROM information_schema.tables
WHERE table_catalog = current_catalog() AND table_schema = current_schema() AND table_type = 'VIEW'
ORDER BY table_catalog, table_schema, table_name;
""";

	/// <summary>
	/// {0} is the schema name; only views in the current catalog are returned.
	/// </summary>
	private static readonly System.String LoadViewsBySchema = """
-- 表/视图 table_type: BASE TABLE, LOCAL TEMPORARY, VIEW
SELECT table_catalog, table_schema, table_name, table_type, self_referencing_column_name
	, reference_generation, user_defined_type_catalog, user_defined_type_schema
	, user_defined_type_name, is_insertable_into, is_typed, commit_action
FROM information_schema.tables
WHERE table_catalog = current_catalog() AND table_schema = {0} AND table_type = 'VIEW'
ORDER BY table_catalog, table_schema, table_name;
""";

	/// <summary>
	/// {0} is the schema and {1} the view name, added in that order by LoadViewInfo.
	/// </summary>
	private static readonly System.String LoadViewsByName = """
-- 表/视图 table_type: BASE TABLE, LOCAL TEMPORARY, VIEW
SELECT table_catalog, table_schema, table_name, table_type, self_referencing_column_name
	, reference_generation, user_defined_type_catalog, user_defined_type_schema
	, user_defined_type_name, is_insertable_into, is_typed, commit_action
FROM information_schema.tables
WHERE table_catalog = current_catalog() AND table_schema = {0} AND table_type = 'VIEW' AND table_name = {1}
ORDER BY table_catalog, table_schema, table_name;
""";

	private static readonly System.String LoadConstraints = """
-- 约束 constraint_type: CHECK, FOREIGN KEY, PRIMARY KEY, or UNIQUE
SELECT constraint_catalog, constraint_schema, constraint_name, table_catalog
	, table_schema, table_name, constraint_type, is_deferrable, initially_deferred
	, enforced, nulls_distinct
FROM information_schema.table_constraints
WHERE constraint_catalog = current_catalog() AND constraint_schema = current_schema()
ORDER BY constraint_catalog, constraint_schema, constraint_name;
""";

	/// <summary>
	/// The join to information_schema.tables carries the catalog and schema filter. It has no
	/// table_type condition, so columns of both tables and views come back. Rows are ordered so
	/// each table's columns arrive by ordinal position.
	/// </summary>
	private static readonly System.String LoadColumns = """
-- 列
SELECT c.table_catalog, c.table_schema, c.table_name, column_name, ordinal_position
	, column_default, is_nullable, data_type, character_maximum_length, character_octet_length
	, numeric_precision, numeric_scale, datetime_precision
FROM information_schema.columns c
INNER JOIN information_schema.tables t ON t.table_catalog = c.table_catalog
	AND t.table_schema = c.table_schema AND t.table_name = c.table_name
WHERE t.table_catalog = current_catalog() AND t.table_schema = current_schema()
ORDER BY c.table_catalog, c.table_schema, c.table_name, c.ordinal_position;
""";

	private static readonly System.String LoadTableColumns = """
-- 列
SELECT c.table_catalog, c.table_schema, c.table_name, column_name, ordinal_position
	, column_default, is_nullable, data_type, character_maximum_length, character_octet_length
	, numeric_precision, numeric_scale, datetime_precision
FROM information_schema.columns c
INNER JOIN information_schema.tables t ON t.table_catalog = c.table_catalog
	AND t.table_schema = c.table_schema AND t.table_name = c.table_name AND t.table_type = 'BASE TABLE'
WHERE t.table_catalog = current_catalog() AND t.table_schema = current_schema()
ORDER BY c.table_catalog, c.table_schema, c.table_name, c.ordinal_position;
""";

	private static readonly System.String LoadViewColumns = """
-- 列
SELECT c.table_catalog, c.table_schema, c.table_name, column_name, ordinal_position
	, column_default, is_nullable, data_type, character_maximum_length, character_octet_length
	, numeric_precision, numeric_scale, datetime_precision
FROM information_schema.columns c
INNER JOIN information_schema.tables t ON t.table_catalog = c.table_catalog
	AND t.table_schema = c.table_schema AND t.table_name = c.table_name AND t.table_type = 'VIEW'
WHERE t.table_catalog = current_catalog() AND t.table_schema = current_schema()
ORDER BY c.table_catalog, c.table_schema, c.table_name, c.ordinal_position;
""";

	/// <summary>
	/// The table_type condition inside the join drops view columns. {0} and {1} are the schema and
	/// table name, so a view name yields no rows.
	/// </summary>
	private static readonly System.String LoadTableColumnsByTable = """
-- 列
SELECT c.table_catalog, c.table_schema, c.table_name, column_name, ordinal_position
	, column_default, is_nullable, data_type, character_maximum_length, character_octet_length
	, numeric_precision, numeric_scale, datetime_precision
FROM information_schema.columns c
INNER JOIN information_schema.tables t ON t.table_catalog = c.table_catalog
	AND t.table_schema = c.table_schema AND t.table_name = c.table_name AND t.table_type = 'BASE TABLE' 
WHERE t.table_catalog = current_catalog() AND t.table_schema = {0} AND t.table_name = {1}
ORDER BY c.table_catalog, c.table_schema, c.table_name, c.ordinal_position;
""";

	/// <summary>
	/// Mirror of LoadTableColumnsByTable with 'VIEW' in the join, so a base table name yields no
	/// rows.
	/// </summary>
	private static readonly System.String LoadViewColumnsByView = """
-- 列
SELECT c.table_catalog, c.table_schema, c.table_name, column_name, ordinal_position
	, column_default, is_nullable, data_type, character_maximum_length, character_octet_length
	, numeric_precision, numeric_scale, datetime_precision
FROM information_schema.columns c
INNER JOIN information_schema.tables t ON t.table_catalog = c.table_catalog
	AND t.table_schema = c.table_schema AND t.table_name = c.table_name AND t.table_type = 'VIEW'
WHERE t.table_catalog = current_catalog() AND t.table_schema = {0} AND t.table_name = {1}
ORDER BY c.table_catalog, c.table_schema, c.table_name, c.ordinal_position;
""";

	/// <summary>
	/// Columns 0 to 2 give the constraint catalog, schema and name, which ReadTablePKeyInfo joins
	/// into its map key. Columns 4 and 5 hold the owning table's schema and name.
	/// </summary>
	private static readonly System.String LoadPrimaeyKeys = """
-- 主键
SELECT constraint_catalog, constraint_schema, constraint_name, table_catalog
	, table_schema, table_name, constraint_type, is_deferrable, initially_deferred
	, enforced, nulls_distinct
FROM information_schema.table_constraints
WHERE constraint_catalog = current_catalog() AND constraint_schema = current_schema()
	AND constraint_type = 'PRIMARY KEY'
ORDER BY constraint_catalog, constraint_schema, constraint_name;
""";

	/// <summary>
	/// {0} filters the constraint schema and {1} the owning table's name, so this yields that
	/// table's primary key, if any.
	/// </summary>
	private static readonly System.String LoadPrimaeyKeysByTable = """
-- 主键
SELECT constraint_catalog, constraint_schema, constraint_name, table_catalog
	, table_schema, table_name, constraint_type, is_deferrable, initially_deferred
	, enforced, nulls_distinct
FROM information_schema.table_constraints
WHERE constraint_catalog = current_catalog() AND constraint_schema = {0} AND table_name = {1}
	AND constraint_type = 'PRIMARY KEY'
ORDER BY constraint_catalog, constraint_schema, constraint_name;
""";

	/// <summary>
	/// Each row is one column of a primary key. Column 3 is the column's position in its table, and
	/// column 4 is its position inside the key; the loaders read them as Column and Ordinal. The
	/// join to table_constraints keeps only primary-key usage, so columns of unique constraints do
	/// not appear.
	/// </summary>
	private static readonly System.String LoadPrimaryKeyColumns = """
-- 主键列用法
SELECT u.constraint_catalog, u.constraint_schema, u.constraint_name
	, c.ordinal_position, u.ordinal_position, position_in_unique_constraint
FROM information_schema.key_column_usage u
INNER JOIN information_schema.columns c ON c.table_catalog = u.table_catalog
	AND c.table_schema = u.table_schema AND c.table_name = u.table_name AND c.column_name = u.column_name
INNER JOIN information_schema.table_constraints x ON x.constraint_catalog = u.constraint_catalog
	AND x.constraint_name = u.constraint_name AND x.constraint_type = 'PRIMARY KEY'
WHERE u.constraint_catalog = current_catalog() AND u.constraint_schema = current_schema()
ORDER BY u.table_catalog, u.table_schema, u.table_name, u.ordinal_position;
""";

	/// <summary>
	/// Same as LoadPrimaryKeyColumns, but {0} and {1} restrict the usage rows to one schema and
	/// table.
	/// </summary>
	private static readonly System.String LoadPrimaryKeyColumnsByTable = """
-- 主键列用法
SELECT u.constraint_catalog, u.constraint_schema, u.constraint_name
	, c.ordinal_position, u.ordinal_position, position_in_unique_constraint
FROM information_schema.key_column_usage u
INNER JOIN information_schema.columns c ON c.table_catalog = u.table_catalog
	AND c.table_schema = u.table_schema AND c.table_name = u.table_name AND c.column_name = u.column_name
INNER JOIN information_schema.table_constraints x ON x.constraint_catalog = u.constraint_catalog
	AND x.constraint_name = u.constraint_name AND x.constraint_type = 'PRIMARY KEY'
WHERE u.constraint_catalog = current_catalog() AND u.constraint_schema = {0} AND u.table_name = {1}
ORDER BY u.table_catalog, u.table_schema, u.table_name, u.ordinal_position;
""";

	/// <summary>
	/// table_constraints is joined twice. As pk it is reached through the unique_constraint_*
	/// columns to find the referenced table, and as fk through constraint_* to find the owning
	/// table. The filter applies to the owning table only, so keys that point into another schema
	/// are still returned.
	/// </summary>
	private static readonly System.String LoadForeignKeys = """
-- 外键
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
ORDER BY rk.constraint_catalog, rk.constraint_schema, rk.constraint_name;
""";

	/// <summary>
	/// {0} and {1} select the owning table's schema and name; the referenced table may lie
	/// anywhere.
	/// </summary>
	private static readonly System.String LoadForeignKeysByTable = """
-- 外键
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
ORDER BY rk.constraint_catalog, rk.constraint_schema, rk.constraint_name;
""";

	/// <summary>
	/// In this query, pku joins on the referenced constraint and on the position each foreign-key
	/// column refers to, so the pko and co values come from the matching referenced key column.
	/// </summary>
	private static readonly System.String LoadForeignKeyColumns = """
-- 外键列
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
	AND pku.column_name = pkc.column_name
	AND pku.constraint_catalog = pk.constraint_catalog AND pku.constraint_schema = pk.constraint_schema
	AND pku.constraint_name = pk.constraint_name AND pku.ordinal_position = rku.position_in_unique_constraint
INNER JOIN information_schema.table_constraints fk ON fk.constraint_catalog = rk.constraint_catalog
	AND fk.constraint_schema = rk.constraint_schema AND fk.constraint_name = rk.constraint_name
INNER JOIN information_schema.columns fkc ON fkc.table_catalog = fk.table_catalog
	AND fkc.table_schema = fk.table_schema AND fkc.table_name = fk.table_name
	AND fkc.column_name = rku.column_name
WHERE fk.table_catalog = current_catalog() AND fk.table_schema = current_schema()
ORDER BY rk.constraint_catalog, rk.constraint_schema, rk.constraint_name;
""";

	/// <summary>
	/// Same join as LoadForeignKeyColumns, restricted to keys owned by one table. Output column 6
	/// is the foreign-key column's ordinal in its own table, 7 is its position in the referenced
	/// key, and 8 is the referenced column's ordinal in that table.
	/// </summary>
	private static readonly System.String LoadForeignKeyColumnsByTable = """
-- 外键列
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
	AND pku.column_name = pkc.column_name
	AND pku.constraint_catalog = pk.constraint_catalog AND pku.constraint_schema = pk.constraint_schema
	AND pku.constraint_name = pk.constraint_name AND pku.ordinal_position = rku.position_in_unique_constraint
INNER JOIN information_schema.table_constraints fk ON fk.constraint_catalog = rk.constraint_catalog
	AND fk.constraint_schema = rk.constraint_schema AND fk.constraint_name = rk.constraint_name
INNER JOIN information_schema.columns fkc ON fkc.table_catalog = fk.table_catalog
	AND fkc.table_schema = fk.table_schema AND fkc.table_name = fk.table_name
	AND fkc.column_name = rku.column_name
WHERE fk.table_catalog = current_catalog() AND fk.table_schema = {0} AND fk.table_name = {1}
ORDER BY rk.constraint_catalog, rk.constraint_schema, rk.constraint_name;
""";

	/// <summary>
	/// Joins the alias and column with a dot, for example "t" and "id" give "t.id".
	/// TryResolveColumnSymbol splits such a result back apart.
	/// </summary>
	public System.String BuildColumnSymbol(System.String alias, System.String column) => alias + '.' + column;

	/// <summary>
	/// Emits DDL for every table of every schema. For each table it writes the sequences named by
	/// column defaults, then the CREATE TABLE with columns, an optional primary key and any foreign
	/// keys. Schemas and tables are written in the order the definition lists them, so a referenced
	/// table is not moved ahead of the tables that point at it.
	/// </summary>
	public void BuildScript(DatabaseDefinition database, System.Text.StringBuilder scriptBuilder)
	{
		foreach (var schema in database.Schemas) {
			foreach (var table in schema.Tables) {
				// Columns are sorted by Index so the generated column order follows the modelled
				// positions, not the collection's storage order.
				var columns = table.Columns.OrderBy(c => c.Index).ToArray();
				// create sequence
				foreach (var column in columns) {
					System.String? sequence;
					// A sequence found in a default is created before the CREATE TABLE, so the
					// table's DEFAULT can refer to a sequence that already exists. A table with
					// two such columns produces two CREATE SEQUENCE lines, each starting at 1.
					if (DuckDBColumnDataType.TryTakeSequence(column.Default, out sequence)) {
						scriptBuilder.AppendFormat("CREATE SEQUENCE {0} START 1;", sequence).AppendLine();
					}
				}
				// create table
				scriptBuilder.AppendFormat("CREATE TABLE IF NOT EXISTS {0}.{1} (", schema.Name, table.Name).AppendLine();
				// A comma goes before every column except the first, and each column starts on its
				// own line as a tab, the quoted name and the type name.
				for (var i = 0; i < columns.Length; i++) {
					var column = columns[i];
					if (i > 0) scriptBuilder.Append(',');
					scriptBuilder.AppendLine().Append("\t\"").Append(column.Name).Append("\" ");
					scriptBuilder.Append(column.DataType.Name);
					// Nullability comes from the data type, not from the column. A non-nullable
					// INTEGER column gives "INTEGER NOT NULL", and a nullable one gives "INTEGER
					// NULL".
					if (!column.DataType.IsNullable) scriptBuilder.Append(" NOT");
					scriptBuilder.Append(" NULL");
					// The default text is copied into the script verbatim after DEFAULT, so it
					// must already be valid DuckDB SQL.
					if (!System.String.IsNullOrEmpty(column.Default))
						scriptBuilder.AppendFormat(" DEFAULT {0}", column.Default);
				}
				// A key object with no members is skipped, the same as a missing key. Members id
				// and code give CONSTRAINT name PRIMARY KEY ("id","code").
				if (null != table.PrimaryKey && table.PrimaryKey.Members.Length > 0) {
					var primaryKey = table.PrimaryKey;
					scriptBuilder.Append(',').AppendLine()
						.AppendFormat("\tCONSTRAINT {0} PRIMARY KEY (", primaryKey.Name);
					for (var i = 0; i < primaryKey.Members.Length; i++) {
						scriptBuilder.Append('"').Append(primaryKey.Members[i].Column.Name).Append('"');
						if (i < primaryKey.Members.Length - 1) scriptBuilder.Append(',');
					}
					scriptBuilder.Append(')').AppendLine();
				}
				// ReferenceFrom and ReferenceTo are paired by index: the i-th local column refers
				// to the i-th referenced column.
				foreach(var foreignKey in table.Relations)
				{ 
					scriptBuilder.Append(',').AppendLine()
						.AppendFormat("CONSTRAINT {0} FOREIGN KEY (", foreignKey.Name);
					for (var i = 0; i < foreignKey.ReferenceFrom.Length; i++) {
						scriptBuilder.Append('"').Append(foreignKey.ReferenceFrom[i].Name).Append('"');
						if (i < foreignKey.ReferenceFrom.Length - 1) scriptBuilder.Append(',');
					}
					// ReferenceTo must hold at least one column. The referenced table is read from
					// the first one, so all referenced columns are treated as belonging to that
					// table.
					var pkTable = foreignKey.ReferenceTo[0].Table;
					scriptBuilder.AppendFormat(") REFERENCES {0}.{1} (", pkTable.Schema.Name, pkTable.Name);
					for (var i = 0; i < foreignKey.ReferenceTo.Length; i++) {
						scriptBuilder.Append('"').Append(foreignKey.ReferenceTo[i].Name).Append('"');
						if (i < foreignKey.ReferenceTo.Length - 1) scriptBuilder.Append(',');
					}
					scriptBuilder.AppendLine(")");
				}
				scriptBuilder.Append(',').AppendLine().Append(')').AppendLine(";");
			}
		}
	}

	/// <summary>
	/// A null or empty schema yields the bare table name, for example "" and "users" give "users",
	/// while "main" and "users" give "main.users".
	/// </summary>
	public System.String BuildTableSymbol(System.String schema, System.String table)
		=> System.String.IsNullOrEmpty(schema) ? table : schema + '.' + table;

	/// <summary>
	/// Passes this instance twice, so the same object fills both of the first two arguments of the
	/// shared database-building routine.
	/// </summary>
	public DatabaseDefinition GetDatabaseInfo(ISQLSession session, IModellingHandler handler)
		=> ModellerExtension.CreateDatabaseInfo(this, this, session, handler);

	/// <summary>
	/// Runs two separate single-value queries: the current catalog becomes the database name, and
	/// the engine's version() text is stored under "version".
	/// </summary>
	public DatabaseInfo LoadDatabaseInfo(ISQLSession session)
	{
		var name = session.NewExecutor("SELECT current_catalog();")
			.ReadFirst(r => r.GetString(0));
		var info = new DatabaseInfo(name);
		info.Properties.Add("version", session.NewExecutor("SELECT version();").ReadFirst(r => r.GetString(0)));
		return info;
	}

	/// <summary>
	/// Only the first row is read. With the current catalog fixed, a schema name matches at most
	/// one row anyway.
	/// </summary>
	public SchemaInfo LoadSchemaInfo(ISQLSession session, System.String schemaName)
		=> session.NewExecutor(LoadSchemasByName)
			.AddParameter(schemaName)
			.ReadFirst(r => ReadSchemaInfo(r));

	public System.Collections.Generic.IEnumerable<SchemaInfo> LoadSchemaInfos(ISQLSession session)
		=> session.NewExecutor(LoadSchemas).Read(r => ReadSchemaInfo(r));

	/// <summary>
	/// Returns the columns of both tables and views in the current schema, because LoadColumns
	/// places no table_type condition.
	/// </summary>
	public System.Collections.Generic.IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session)
		=> session.NewExecutor(LoadColumns)
			.Read(r => ReadColumnInfo(r));

	/// <summary>
	/// Adds the schema first and the table second to match {0} and {1}. A view name returns nothing
	/// because the query keeps base-table columns only.
	/// </summary>
	public System.Collections.Generic.IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session, System.String schemaName, System.String tableName)
		=> session.NewExecutor(LoadTableColumnsByTable)
			.AddParameter(schemaName).AddParameter(tableName)
			.Read(r => ReadColumnInfo(r));

	/// <summary>
	/// The column map must be built before the key rows are read, since ReadTableFKeyInfo looks
	/// each key up in it. Rows are grouped by "catalog.schema.name" and sorted by position in the
	/// referenced key. For example, rows (Ordinal 2, Col 5, KeyCol 1) and (Ordinal 1, Col 3, KeyCol
	/// 2) give Columns [3,5] and KeyColumns [2,1]. That keeps each local column aligned with the
	/// key column it refers to.
	/// </summary>
	public System.Collections.Generic.IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session)
	{
		var mCols = session.NewExecutor(LoadForeignKeyColumns)
			.Read(r => new { Key = r.GetString(0) + '.' + r.GetString(1) + '.' + r.GetString(2), Ordinal = r.GetInt32(7), Col = r.GetInt32(6), KeyCol = r.GetInt32(8) })
			.GroupBy(x => x.Key).Select(g => new FKeyColumns(
				g.Key,
				g.OrderBy(x => x.Ordinal).Select(x => x.Col).ToArray(),
				g.OrderBy(x => x.Ordinal).Select(x => x.KeyCol).ToArray()
			)).MapBy(x => x.Key, false, System.StringComparer.OrdinalIgnoreCase);
		return session.NewExecutor(LoadForeignKeys)
			.Read(r => ReadTableFKeyInfo(r, mCols));
	}

	/// <summary>
	/// Same two-step build as the unscoped overload. Both queries take the schema and table as {0}
	/// and {1}, so the map holds only that table's foreign keys.
	/// </summary>
	public System.Collections.Generic.IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session, System.String schemaName, System.String tableName)
	{
		var mCols = session.NewExecutor(LoadForeignKeyColumnsByTable).AddParameter(schemaName).AddParameter(tableName)
			.Read(r => new { Key = r.GetString(0) + '.' + r.GetString(1) + '.' + r.GetString(2), Ordinal = r.GetInt32(7), Col = r.GetInt32(6), KeyCol = r.GetInt32(8) })
			.GroupBy(x => x.Key).Select(g => new FKeyColumns(
				g.Key,
				g.OrderBy(x => x.Ordinal).Select(x => x.Col).ToArray(),
				g.OrderBy(x => x.Ordinal).Select(x => x.KeyCol).ToArray()
			)).MapBy(x => x.Key, false, System.StringComparer.OrdinalIgnoreCase);
		return session.NewExecutor(LoadForeignKeysByTable)
			.AddParameter(schemaName).AddParameter(tableName)
			.Read(r => ReadTableFKeyInfo(r, mCols));
	}

	/// <summary>
	/// Reads only the first matching row. The query filters by current catalog, schema and name, so
	/// at most one base table qualifies.
	/// </summary>
	public TableInfo LoadTableInfo(ISQLSession session, System.String schemaName, System.String tableName)
		=> session.NewExecutor(LoadTablesByName)
			.AddParameter(schemaName).AddParameter(tableName)
			.ReadFirst(r => ReadTableInfo(r));

	public System.Collections.Generic.IEnumerable<TableInfo> LoadTableInfos(ISQLSession session)
		=> session.NewExecutor(LoadTables)
			.Read(r => ReadTableInfo(r));

	public System.Collections.Generic.IEnumerable<TableInfo> LoadTableInfos(ISQLSession session, System.String schemaName)
		=> session.NewExecutor(LoadTablesBySchema)
			.AddParameter(schemaName)
			.Read(r => ReadTableInfo(r));

	/// <summary>
	/// The column map for one table is built first, and then the first primary-key row for that
	/// schema and table is read and paired with its ordinals. Grouping sorts by position in the
	/// key, so a key declared as (b, a) on columns a=1 and b=2 yields [2,1].
	/// </summary>
	public TablePKeyInfo LoadTablePKeyInfo(ISQLSession session, System.String schemaName, System.String tableName)
	{
		var mCols = session.NewExecutor(LoadPrimaryKeyColumnsByTable)
			.AddParameter(schemaName).AddParameter(tableName)
			.Read(r => new { Id = r.GetString(0) + '.' + r.GetString(1) + '.' + r.GetString(2), Ordinal = r.GetInt32(4), Column = r.GetInt32(3) })
			.GroupBy(x => x.Id).Select(g => new PKeyColumns(
				g.Key, g.OrderBy(x => x.Ordinal).Select(x => x.Column).ToArray()
			)).MapBy(x => x.Key, false, System.StringComparer.OrdinalIgnoreCase);
		return session.NewExecutor(LoadPrimaeyKeysByTable)
			.AddParameter(schemaName)
			.AddParameter(tableName)
			.ReadFirst(r => ReadTablePKeyInfo(r, mCols));
	}

	/// <summary>
	/// Collects key-column ordinals for every primary key in the current schema, then maps each
	/// primary-key row to its sorted ordinal array.
	/// </summary>
	public System.Collections.Generic.IEnumerable<TablePKeyInfo> LoadTablePKeyInfos(ISQLSession session)
	{
		var mCols = session.NewExecutor(LoadPrimaryKeyColumns)
			.Read(r => new { Id = r.GetString(0) + '.' + r.GetString(1) + '.' + r.GetString(2), Ordinal = r.GetInt32(4), Column = r.GetInt32(3) })
			.GroupBy(x => x.Id).Select(g => new PKeyColumns(
				g.Key, g.OrderBy(x => x.Ordinal).Select(x => x.Column).ToArray()
			)).MapBy(x => x.Key, false, System.StringComparer.OrdinalIgnoreCase);
		return session.NewExecutor(LoadPrimaeyKeys)
			.Read(r => ReadTablePKeyInfo(r, mCols));
	}

	/// <summary>
	/// Adds the schema and view name in {0} and {1} order. A base table name returns nothing
	/// because the join keeps 'VIEW' rows only.
	/// </summary>
	public System.Collections.Generic.IEnumerable<TableColumnInfo> LoadViewColumnInfos(ISQLSession session, System.String schemaName, System.String viewName)
		=> session.NewExecutor(LoadViewColumnsByView)
			.AddParameter(schemaName).AddParameter(viewName)
			.Read(r => ReadColumnInfo(r));

	/// <summary>
	/// Reads only the first matching row, which is at most one view for a given schema and name.
	/// </summary>
	public ViewInfo LoadViewInfo(ISQLSession session, System.String schemaName, System.String viewName)
		=> session.NewExecutor(LoadViewsByName)
			.AddParameter(schemaName).AddParameter(viewName)
			.ReadFirst(r => ReadViewInfo(r));

	public System.Collections.Generic.IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session)
		=> session.NewExecutor(LoadViews)
			.Read(r => ReadViewInfo(r));

	public System.Collections.Generic.IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session, System.String schemaName)
		=> session.NewExecutor(LoadViewsBySchema)
			.AddParameter(schemaName)
			.Read(r => ReadViewInfo(r));

	/// <summary>
	/// The info name includes the catalog, for example catalog "db" and schema "main" give
	/// "db.main", while the second argument keeps the bare schema. A null schema_owner leaves the
	/// "owner" property out.
	/// </summary>
	private static SchemaInfo ReadSchemaInfo(System.Data.Common.DbDataReader reader)
	{
		var schemaName = reader.GetString(1);
		var name = reader.GetString(0) + '.' + schemaName;
		var info = new SchemaInfo(name, schemaName);
		if (!reader.IsDBNull(2))
			info.Properties.Add("owner", reader.GetString(2));
		return info;
	}

	/// <summary>
	/// The schema-qualified name is passed in two argument positions. Schema "main" and table
	/// "users" give "main.users", and the catalog is not part of it.
	/// </summary>
	private static TableInfo ReadTableInfo(System.Data.Common.DbDataReader reader)
	{
		var schemaName = reader.GetString(1);
		var tableName = reader.GetString(2);
		var name = schemaName + '.' + tableName;
		return new TableInfo(schemaName, name, tableName, name);
	}

	/// <summary>
	/// Builds the same schema-qualified name as ReadTableInfo. The fifth argument is always the
	/// empty string here, since the query selects no further text for it.
	/// </summary>
	private static ViewInfo ReadViewInfo(System.Data.Common.DbDataReader reader)
	{
		var schemaName = reader.GetString(1);
		var viewName = reader.GetString(2);
		var name = schemaName + '.' + viewName;
		return new ViewInfo(schemaName, name, viewName, name, System.String.Empty);
	}

	/// <summary>
	/// Reads the data_type text, the column default and the is_nullable flag, where only "YES" in
	/// any letter case counts as nullable, and hands them to the DuckDB type parser. A type the
	/// parser rejects throws NotSupportedException carrying the raw type text, which stops the
	/// enumeration at that row.
	/// </summary>
	private static TableColumnInfo ReadColumnInfo(System.Data.Common.DbDataReader reader)
	{
		var typeDesc = reader.GetString(7);
		var parse = DuckDBColumnDataType.Parse(
			typeDesc, reader.GetNullableString(5),
			System.String.Equals(reader.GetString(6), "YES", System.StringComparison.OrdinalIgnoreCase)
		);
		if (parse.IsSuccess) {
			var dataType = parse.Result;
			return new TableColumnInfo(
				reader.GetString(1), reader.GetString(2), reader.GetString(3),
				reader.GetInt32(4), dataType, reader.GetNullableString(5)
			);
		}
		throw new System.NotSupportedException("不支持的类型：" + typeDesc);
	}
	/// <summary>
	/// Rebuilds the "catalog.schema.name" key the same way the column map was grouped, so each key
	/// finds its ordinals. If the map yields null for the key, the key is reported with an empty
	/// column array.
	/// </summary>
	private static TablePKeyInfo ReadTablePKeyInfo(System.Data.Common.DbDataReader reader, IMappedCollection<PKeyColumns,System.String> columnsMaps)
	{
		var pkName = reader.GetString(2);
		var key = reader.GetString(0) + '.' + reader.GetString(1) + '.' + pkName;
		var columns = columnsMaps[key]?.Columns ?? System.Array.Empty<System.Int32>();
		return new TablePKeyInfo(reader.GetString(4), reader.GetString(5), pkName, columns);
	}
	/// <summary>
	/// Looks up column and key-column ordinals under the same three-part key used when grouping.
	/// When nothing is found, both arrays are empty, so their lengths still match. The owning table
	/// comes from reader columns 7 and 8, and the referenced table from 10 and 11.
	/// </summary>
	private static TableFKeyInfo ReadTableFKeyInfo(System.Data.Common.DbDataReader reader, IMappedCollection<FKeyColumns,System.String> columnsMaps)
	{
		var fkName = reader.GetString(2);
		var key = reader.GetString(0) + '.' + reader.GetString(1) + '.' + fkName;
		var pkKey = reader.GetString(3) + '.' + reader.GetString(4) + '.' + reader.GetString(5);
		System.Int32[] fks, fkps;
		var fkInfos = columnsMaps[key];
		if (null != fkInfos) {
			fks = fkInfos.Columns;
			fkps = fkInfos.KeyColumns;
		} else {
			fks = System.Array.Empty<System.Int32>();
			fkps = System.Array.Empty<System.Int32>();
		}
		return new TableFKeyInfo(
			reader.GetString(7), reader.GetString(8), fkName, fks,
			reader.GetString(10), reader.GetString(11), fkps
		);
	}

	/// <summary>
	/// Delegates to the parser overload that takes an explicit auto-increment flag, unlike
	/// ReadColumnInfo, which passes the column default.
	/// </summary>
	public AmicableResult<ColumnDataType> ResolveDataType(System.String description, System.Boolean isAutoInc, System.Boolean isNullable)
		=> DuckDBColumnDataType.Parse(description, isAutoInc, isNullable);

	/// <summary>
	/// Splits at the first dot only, so "t.a.b" gives alias "t" and column "a.b", while "id" gives
	/// no alias and column "id". It always reports success.
	/// </summary>
	public System.Boolean TryResolveColumnSymbol(System.String symbol, out System.String? alias, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out System.String? column)
	{
		var items = symbol.Split('.', 2);
		if (items.Length == 1) {
			alias = null;
			column = symbol;
		} else {
			alias = items[0];
			column = items[1];
		}
		return true;
	}

	/// <summary>
	/// Splits at the first dot only and reverses BuildTableSymbol: "main.users" gives schema "main"
	/// and table "users", and "users" gives a null schema. It always returns true.
	/// </summary>
	public System.Boolean TryResolveTableSymbol(System.String symbol, out System.String? schema, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out System.String? table)
	{
		var items = symbol.Split('.', 2);
		if (items.Length == 1) {
			schema = null;
			table = symbol;
		} else {
			schema = items[0];
			table = items[1];
		}
		return true;
	}

	/// <summary>
	/// Groups one primary key's column ordinals, sorted by position in the key, under its
	/// "catalog.schema.name" key for lookup while reading key rows.
	/// </summary>
	private record PKeyColumns(System.String Key, System.Int32[] Columns);
	/// <summary>
	/// Keeps two parallel arrays of equal length. Columns holds the foreign-key columns' ordinals
	/// in the owning table, and KeyColumns the matching ordinals in the referenced table, both
	/// sorted by position in the referenced key.
	/// </summary>
	private record FKeyColumns(System.String Key, System.Int32[] Columns, System.Int32[] KeyColumns);
}
