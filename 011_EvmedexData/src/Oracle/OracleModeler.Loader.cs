namespace Evmedex.Data.Oracle;

using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using Evmedex.Data.Modelling;

/// <summary>
/// The other part of the Oracle modeler: the DDL script for a model, and the reading of a live
/// schema from Oracle's catalog views. A schema is an Oracle user; every user that Oracle does not
/// maintain itself is read.
/// </summary>
internal sealed partial class OracleModeler : ISchemasLoader
{
	/// <summary>
	/// Marks where the loaders that narrow to one schema or object put their conditions.
	/// </summary>
	private const string Narrowing = "/*narrowing*/";

	/// <summary>
	/// Writes every CREATE TABLE with its comments first and every foreign key afterwards as ALTER
	/// TABLE, so a constraint never names a table that has not been created yet. Each column is
	/// written as its type's own text, which ends in NULL or NOT NULL; a default follows as ALTER
	/// TABLE ... MODIFY, since Oracle wants DEFAULT before the NOT NULL constraint.
	/// </summary>
	public void BuildScript(DatabaseDefinition database, StringBuilder scriptBuilder)
	{
		foreach (var schema in database.Schemas)
		{
			foreach (var table in schema.Tables)
			{
				var tableSymbol = QuoteTable(schema.Name, table.Name);
				var columns = table.Columns.OrderBy(c => c.Index).ToArray();
				var hasPK = table.PrimaryKey is not null && table.PrimaryKey.Members.Length > 0;

				scriptBuilder.Append("CREATE TABLE ").Append(tableSymbol).Append(" (").AppendLine();
				for (int i = 0; i < columns.Length; ++i)
				{
					scriptBuilder.Append("\t\"").Append(columns[i].Name).Append("\" ").Append(columns[i].DataType.ToString());
					if (i < columns.Length - 1 || hasPK)
						scriptBuilder.Append(',');
					scriptBuilder.AppendLine();
				}

				if (hasPK)
				{
					var key = table.PrimaryKey!;
					scriptBuilder.Append("\tCONSTRAINT \"").Append(key.Name).Append("\" PRIMARY KEY (")
						.Append(string.Join(",", key.Members.Select(m => $"\"{m.Column.Name}\""))).Append(')').AppendLine();
				}
				scriptBuilder.AppendLine(");");

				foreach (var column in columns)
				{
					if (!string.IsNullOrEmpty(column.Default))
						scriptBuilder.AppendFormat("ALTER TABLE {0} MODIFY (\"{1}\" DEFAULT {2});", tableSymbol, column.Name, column.Default).AppendLine();
				}
				if (!string.IsNullOrEmpty(table.Comment))
					scriptBuilder.AppendFormat("COMMENT ON TABLE {0} IS '{1}';", tableSymbol, table.Comment.Replace("'", "''")).AppendLine();
				foreach (var column in columns)
				{
					if (!string.IsNullOrEmpty(column.Comment))
						scriptBuilder.AppendFormat("COMMENT ON COLUMN {0}.\"{1}\" IS '{2}';", tableSymbol, column.Name, column.Comment.Replace("'", "''")).AppendLine();
				}
			}
		}

		foreach (var schema in database.Schemas)
		{
			foreach (var table in schema.Tables)
			{
				foreach (var relation in table.Relations)
				{
					// Oracle keeps no comment on a constraint, so the relation's comment goes into
					// the script as a line comment. The referenced table is that of the first
					// referenced column.
					if (!string.IsNullOrEmpty(relation.Comment))
						scriptBuilder.Append("-- ").AppendLine(relation.Comment);
					var refTable = relation.ReferenceTo[0].Table;
					scriptBuilder.AppendFormat("ALTER TABLE {0} ADD CONSTRAINT \"{1}\" FOREIGN KEY ({2}) REFERENCES {3} ({4});"
						, QuoteTable(schema.Name, table.Name), relation.Name
						, string.Join(",", relation.ReferenceFrom.Select(c => $"\"{c.Name}\""))
						, QuoteTable(refTable.Schema.Name, refTable.Name)
						, string.Join(",", relation.ReferenceTo.Select(c => $"\"{c.Name}\""))).AppendLine();
				}
			}
		}
	}

	/// <summary>
	/// An empty schema name leaves the table unqualified, as BuildTableSymbol does.
	/// </summary>
	private static string QuoteTable(string? schema, string table)
		=> string.IsNullOrEmpty(schema) ? $"\"{table}\"" : $"\"{schema}\".\"{table}\"";

	public DatabaseDefinition GetDatabaseInfo(ISQLSession session, IModellingHandler handler)
		=> this.CreateDatabaseInfo(this, session, handler);

	/// <summary>
	/// Names the database as the server does and adds its version and character set.
	/// </summary>
	public DatabaseInfo LoadDatabaseInfo(ISQLSession session)
	{
		var info = session.NewExecutor("SELECT SYS_CONTEXT('USERENV', 'DB_NAME'), P.VALUE FROM NLS_DATABASE_PARAMETERS P WHERE P.PARAMETER = 'NLS_CHARACTERSET'")
			.ReadFirst(r => new { Name = r.GetString(0), CharSet = r.GetString(1) })!;
		var result = new DatabaseInfo(info.Name, null);
		result.Properties.Add("version", ((OracleSession)session).Connection!.ServerVersion);
		result.Properties.Add("charSet", info.CharSet);
		return result;
	}

	private const string SchemaSql = """
		SELECT U.USER_ID, U.USERNAME FROM ALL_USERS U WHERE U.ORACLE_MAINTAINED = 'N'
		AND EXISTS (SELECT 1 FROM ALL_OBJECTS O WHERE O.OWNER = U.USERNAME AND O.OBJECT_TYPE IN ('TABLE', 'VIEW', 'MATERIALIZED VIEW')) /*narrowing*/
		ORDER BY U.USERNAME
		""";

	public IEnumerable<SchemaInfo> LoadSchemaInfos(ISQLSession session)
		=> session.NewExecutor(SchemaSql.Replace(Narrowing, string.Empty)).Read(ReadSchemaInfo);

	public SchemaInfo LoadSchemaInfo(ISQLSession session, string schemaName)
		=> NewExecutor(session, SchemaSql, "U.USERNAME", schemaName).ReadFirst(ReadSchemaInfo)!;

	private static SchemaInfo ReadSchemaInfo(DbDataReader r) => new(r.GetInt32(0).ToString(), r.GetString(1), null);

	/// <summary>
	/// Tables only: nested tables, overflow segments, dropped tables still in the recycle bin and
	/// the tables that hold materialized views are left out.
	/// </summary>
	private const string TableSql = """
		SELECT T.OWNER, T.TABLE_NAME, C.COMMENTS FROM ALL_TABLES T
		INNER JOIN ALL_USERS U ON U.USERNAME = T.OWNER AND U.ORACLE_MAINTAINED = 'N'
		LEFT JOIN ALL_TAB_COMMENTS C ON C.OWNER = T.OWNER AND C.TABLE_NAME = T.TABLE_NAME
		WHERE T.NESTED = 'NO' AND T.SECONDARY = 'N' AND T.DROPPED = 'NO' AND (T.IOT_TYPE IS NULL OR T.IOT_TYPE = 'IOT')
		AND NOT EXISTS (SELECT 1 FROM ALL_MVIEWS M WHERE M.OWNER = T.OWNER AND M.MVIEW_NAME = T.TABLE_NAME) /*narrowing*/
		ORDER BY T.OWNER, T.TABLE_NAME
		""";

	public IEnumerable<TableInfo> LoadTableInfos(ISQLSession session)
		=> session.NewExecutor(TableSql.Replace(Narrowing, string.Empty)).Read(ReadTableInfo);

	public IEnumerable<TableInfo> LoadTableInfos(ISQLSession session, string schemaName)
		=> NewExecutor(session, TableSql, "T.OWNER", schemaName).Read(ReadTableInfo);

	public TableInfo LoadTableInfo(ISQLSession session, string schemaName, string tableName)
		=> NewExecutor(session, TableSql, "T.OWNER", schemaName, "T.TABLE_NAME", tableName).ReadFirst(ReadTableInfo)!;

	private static TableInfo ReadTableInfo(DbDataReader r)
	{
		var name = r.GetString(1);
		return new TableInfo(r.GetString(0), name, name, r.GetNullableString(2));
	}

	/// <summary>
	/// Views and materialized views. Their texts are LONG columns, which Oracle lets no UNION
	/// carry, so each kind has its own query.
	/// </summary>
	private const string ViewSql = """
		SELECT V.OWNER, V.VIEW_NAME, V.TEXT, C.COMMENTS FROM ALL_VIEWS V
		INNER JOIN ALL_USERS U ON U.USERNAME = V.OWNER AND U.ORACLE_MAINTAINED = 'N'
		LEFT JOIN ALL_TAB_COMMENTS C ON C.OWNER = V.OWNER AND C.TABLE_NAME = V.VIEW_NAME
		WHERE 1 = 1 /*narrowing*/
		ORDER BY V.OWNER, V.VIEW_NAME
		""";

	private const string MaterializedViewSql = """
		SELECT V.OWNER, V.MVIEW_NAME, V.QUERY, C.COMMENTS FROM ALL_MVIEWS V
		INNER JOIN ALL_USERS U ON U.USERNAME = V.OWNER AND U.ORACLE_MAINTAINED = 'N'
		LEFT JOIN ALL_MVIEW_COMMENTS C ON C.OWNER = V.OWNER AND C.MVIEW_NAME = V.MVIEW_NAME
		WHERE 1 = 1 /*narrowing*/
		ORDER BY V.OWNER, V.MVIEW_NAME
		""";

	public IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session)
		=> session.NewExecutor(ViewSql.Replace(Narrowing, string.Empty)).Read(r => ReadViewInfo(r, false))
			.Concat(session.NewExecutor(MaterializedViewSql.Replace(Narrowing, string.Empty)).Read(r => ReadViewInfo(r, true)));

	public IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session, string schemaName)
		=> NewExecutor(session, ViewSql, "V.OWNER", schemaName).Read(r => ReadViewInfo(r, false))
			.Concat(NewExecutor(session, MaterializedViewSql, "V.OWNER", schemaName).Read(r => ReadViewInfo(r, true)));

	public ViewInfo LoadViewInfo(ISQLSession session, string schemaName, string viewName)
		=> NewExecutor(session, ViewSql, "V.OWNER", schemaName, "V.VIEW_NAME", viewName).ReadFirst(r => ReadViewInfo(r, false))
			?? NewExecutor(session, MaterializedViewSql, "V.OWNER", schemaName, "V.MVIEW_NAME", viewName).ReadFirst(r => ReadViewInfo(r, true))!;

	private static ViewInfo ReadViewInfo(DbDataReader r, bool isMaterialized)
	{
		var name = r.GetString(1);
		return new ViewInfo(r.GetString(0), name, name, r.GetNullableString(2), isMaterialized, r.GetNullableString(3));
	}

	/// <summary>
	/// Columns of tables and views alike. COLUMN_ID is the index that key columns point at.
	/// </summary>
	private const string ColumnSql = """
		SELECT C.OWNER, C.TABLE_NAME, C.COLUMN_NAME, C.COLUMN_ID, C.DATA_TYPE, C.DATA_LENGTH, C.DATA_PRECISION, C.DATA_SCALE
		, C.CHAR_LENGTH, C.CHAR_USED, C.NULLABLE, C.DATA_DEFAULT, CC.COMMENTS FROM ALL_TAB_COLUMNS C
		INNER JOIN ALL_USERS U ON U.USERNAME = C.OWNER AND U.ORACLE_MAINTAINED = 'N'
		LEFT JOIN ALL_COL_COMMENTS CC ON CC.OWNER = C.OWNER AND CC.TABLE_NAME = C.TABLE_NAME AND CC.COLUMN_NAME = C.COLUMN_NAME
		WHERE 1 = 1 /*narrowing*/
		ORDER BY C.OWNER, C.TABLE_NAME, C.COLUMN_ID
		""";

	public IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session)
		=> session.NewExecutor(ColumnSql.Replace(Narrowing, string.Empty)).Read(ReadColumnInfo);

	public IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session, string schemaName, string tableName)
		=> NewExecutor(session, ColumnSql, "C.OWNER", schemaName, "C.TABLE_NAME", tableName).Read(ReadColumnInfo);

	public IEnumerable<TableColumnInfo> LoadViewColumnInfos(ISQLSession session, string schemaName, string viewName)
		=> NewExecutor(session, ColumnSql, "C.OWNER", schemaName, "C.TABLE_NAME", viewName).Read(ReadColumnInfo);

	/// <summary>
	/// Rebuilds the declaration the catalog splits into parts, e.g. VARCHAR2 with CHAR_LENGTH 20
	/// and CHAR_USED 'C' gives "VARCHAR2(20 CHAR)", and hands it to ResolveDataType. A type that
	/// this provider does not model fails the read with the parser's exception.
	/// </summary>
	private TableColumnInfo ReadColumnInfo(DbDataReader r)
	{
		var dataType = r.GetString(4);
		var precision = r.GetNullableInt32(6);
		var scale = r.GetNullableInt32(7);
		var description = dataType switch
		{
			"NUMBER" when precision is not null || scale is not null => $"NUMBER({precision ?? 38},{scale ?? 0})",
			"FLOAT" when precision is not null => $"FLOAT({precision})",
			"VARCHAR2" or "CHAR" => $"{dataType}({r.GetInt32(8)} {(r.GetNullableString(9) == "C" ? "CHAR" : "BYTE")})",
			"NVARCHAR2" or "NCHAR" => $"{dataType}({r.GetInt32(8)})",
			"RAW" or "UROWID" => $"{dataType}({r.GetInt32(5)})",
			_ => dataType,
		};
		var columnDataType = ResolveDataType(description, false, r.GetString(10) == "Y");
		if (!columnDataType.IsSuccess)
		{
			throw columnDataType.Exception!;
		}
		return new TableColumnInfo(r.GetString(0), r.GetString(1), r.GetString(2), r.GetInt32(3), columnDataType.Result, r.GetNullableString(11)?.Trim(), r.GetNullableString(12));
	}

	/// <summary>
	/// Key columns come in key order (POSITION) as the COLUMN_ID of each column.
	/// </summary>
	private const string PKeySql = """
		SELECT K.OWNER, K.TABLE_NAME, K.CONSTRAINT_NAME, C.COLUMN_ID FROM ALL_CONSTRAINTS K
		INNER JOIN ALL_USERS U ON U.USERNAME = K.OWNER AND U.ORACLE_MAINTAINED = 'N'
		INNER JOIN ALL_CONS_COLUMNS KC ON KC.OWNER = K.OWNER AND KC.CONSTRAINT_NAME = K.CONSTRAINT_NAME AND KC.TABLE_NAME = K.TABLE_NAME
		INNER JOIN ALL_TAB_COLUMNS C ON C.OWNER = KC.OWNER AND C.TABLE_NAME = KC.TABLE_NAME AND C.COLUMN_NAME = KC.COLUMN_NAME
		WHERE K.CONSTRAINT_TYPE = 'P' /*narrowing*/
		ORDER BY K.OWNER, K.TABLE_NAME, KC.POSITION
		""";

	public IEnumerable<TablePKeyInfo> LoadTablePKeyInfos(ISQLSession session)
		=> ToPKeyInfos(session.NewExecutor(PKeySql.Replace(Narrowing, string.Empty)));

	public TablePKeyInfo LoadTablePKeyInfo(ISQLSession session, string schemaName, string tableName)
		=> ToPKeyInfos(NewExecutor(session, PKeySql, "K.OWNER", schemaName, "K.TABLE_NAME", tableName)).FirstOrDefault()!;

	private static IEnumerable<TablePKeyInfo> ToPKeyInfos(IExecutor executor)
		=> executor.Read(r => new { Schema = r.GetString(0), Table = r.GetString(1), Name = r.GetString(2), Column = r.GetInt32(3) })
			.GroupBy(k => (k.Schema, k.Table, k.Name))
			.Select(g => new TablePKeyInfo(g.Key.Schema, g.Key.Table, g.Key.Name, [.. g.Select(k => k.Column)], null));

	/// <summary>
	/// Pairs each referencing column with the referenced one at the same POSITION of the unique
	/// or primary key that the foreign key points at.
	/// </summary>
	private const string FKeySql = """
		SELECT K.OWNER, K.TABLE_NAME, K.CONSTRAINT_NAME, C.COLUMN_ID, R.OWNER, R.TABLE_NAME, RC.COLUMN_ID FROM ALL_CONSTRAINTS K
		INNER JOIN ALL_USERS U ON U.USERNAME = K.OWNER AND U.ORACLE_MAINTAINED = 'N'
		INNER JOIN ALL_CONSTRAINTS R ON R.OWNER = K.R_OWNER AND R.CONSTRAINT_NAME = K.R_CONSTRAINT_NAME
		INNER JOIN ALL_CONS_COLUMNS KC ON KC.OWNER = K.OWNER AND KC.CONSTRAINT_NAME = K.CONSTRAINT_NAME AND KC.TABLE_NAME = K.TABLE_NAME
		INNER JOIN ALL_CONS_COLUMNS RKC ON RKC.OWNER = R.OWNER AND RKC.CONSTRAINT_NAME = R.CONSTRAINT_NAME AND RKC.TABLE_NAME = R.TABLE_NAME AND RKC.POSITION = KC.POSITION
		INNER JOIN ALL_TAB_COLUMNS C ON C.OWNER = KC.OWNER AND C.TABLE_NAME = KC.TABLE_NAME AND C.COLUMN_NAME = KC.COLUMN_NAME
		INNER JOIN ALL_TAB_COLUMNS RC ON RC.OWNER = RKC.OWNER AND RC.TABLE_NAME = RKC.TABLE_NAME AND RC.COLUMN_NAME = RKC.COLUMN_NAME
		WHERE K.CONSTRAINT_TYPE = 'R' /*narrowing*/
		ORDER BY K.OWNER, K.TABLE_NAME, K.CONSTRAINT_NAME, KC.POSITION
		""";

	public IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session)
		=> ToFKeyInfos(session.NewExecutor(FKeySql.Replace(Narrowing, string.Empty)));

	public IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session, string schemaName, string tableName)
		=> ToFKeyInfos(NewExecutor(session, FKeySql, "K.OWNER", schemaName, "K.TABLE_NAME", tableName));

	private static IEnumerable<TableFKeyInfo> ToFKeyInfos(IExecutor executor)
		=> executor.Read(r => new { Schema = r.GetString(0), Table = r.GetString(1), Name = r.GetString(2), Column = r.GetInt32(3), RSchema = r.GetString(4), RTable = r.GetString(5), RColumn = r.GetInt32(6) })
			.GroupBy(k => (k.Schema, k.Table, k.Name))
			.Select(g =>
			{
				var first = g.First();
				return new TableFKeyInfo(first.Schema, first.Table, first.Name, [.. g.Select(k => k.Column)], first.RSchema, first.RTable, [.. g.Select(k => k.RColumn)], null);
			});

	/// <summary>
	/// Narrows a catalog query to one schema, and to one object when a name column is given. A
	/// null schema means the session's current schema. The values go in as parameters {0} and {1};
	/// a null one fills its slot with no parameter bound.
	/// </summary>
	private static IExecutor NewExecutor(ISQLSession session, string sql, string schemaColumn, string? schemaName, string? nameColumn = null, string? name = null)
	{
		var narrowing = schemaName is null ? $" AND {schemaColumn} = SYS_CONTEXT('USERENV', 'CURRENT_SCHEMA')" : $" AND {schemaColumn} = {{0}}";
		if (nameColumn is not null)
			narrowing += $" AND {nameColumn} = {{1}}";
		return session.NewExecutor(sql.Replace(Narrowing, narrowing)).AddParameter(schemaName).AddParameter(name);
	}
}
