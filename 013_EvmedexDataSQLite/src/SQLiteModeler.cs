using Evmedex.Collections;
using Evmedex.Data.Modelling;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using static System.StringComparer;

namespace Evmedex.Data.SQLite;

/// <summary>
/// SQLite 数据模型的生成器。
/// </summary>
/// <param name="provider">数据提供器。</param>
internal sealed class SQLiteModeler(INamed provider) : IModeler, ISQLSymbolBuilder {
	/// <summary>
	/// Group 1 is the whole type name. It takes INT, INT2 or INT8 through the first alternative, or
	/// letter-only words through the second. Group 2 is the first word, and group 3 captures each
	/// following word. Groups 4 and 5 hold the optional size and scale in parentheses. "INTEGER"
	/// fails the first alternative at "EGER" and backtracks to the second.
	/// </summary>
	private static readonly Regex _DataTypePattern = new(@"^\s*((?:INT[28]?)|(?:([A-Z]+)(?:\s+([A-Z]+))*))\s*(?:\(\s*(\d+)(?:\s*\,\s*(\d+))?\s*\))?\s*$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

	/// <summary>
	/// One row of the table query: AutoIndex is the name of the index whose origin is 'pk', and
	/// Sequence is the table's sqlite_sequence value, if any.
	/// </summary>
	private sealed class SQLiteTableInfo(string name, string? sql, string? autoIndex, long? sequence, SQLiteColumnInfo[] columns) {
		public string Name => name;
		public string? SQL => sql;
		public string? AutoIndex => autoIndex;
		public long? Sequence => sequence;
		public SQLiteColumnInfo[] Columns => columns;
	}

	private sealed class SQLiteColumnInfo(int index, string name, string type, int notNull, long? @default, int pKeyIndex) {
		public int Index => index;
		public string Name => name;
		public string Type => type;
		public int NotNull => notNull;
		public long? Default => @default;
		public int PKeyIndex => pKeyIndex;
	}

	/// <summary>
	/// 获取创建脚本的数据提供器。
	/// </summary>
	public INamed Provider { get; } = provider;

	/// <summary>
	/// Only the first schema's tables are written, one CREATE TABLE per table, separated by a blank
	/// line. Columns are emitted in Index order.
	/// </summary>
	public void BuildScript(DatabaseDefinition database, StringBuilder scriptBuilder) {
		TableDefinitionCollection? tables = database.Schemas.FirstOrDefault()?.Tables;
		bool isFirst = true;
		foreach (TableDefinition table in tables) {
			if (isFirst) {
				isFirst = false;
			} else {
				scriptBuilder.AppendLine();
			}
			scriptBuilder.Append("-- 创建数据库表 ").AppendLine(table.Name);
			scriptBuilder.Append("CREATE TABLE ").Append(table.Name).AppendLine(" (");
			bool isFirstCol = true;
			// This is cleared by an auto-increment column, which suppresses the table-level key
			// clause.
			bool withPKey = true;
			foreach (ColumnDefinition column in table.Columns.OrderBy(c => c.Index)) {
				if (isFirstCol) {
					isFirstCol = false;
				} else {
					scriptBuilder.Append(',').AppendLine();
				}
				scriptBuilder.Append('\t').Append(column.Name).Append(' ');
				// An auto-increment column gets its key inline, and SQLite allows that only on a
				// column declared exactly INTEGER PRIMARY KEY. The table-level PRIMARY KEY clause is
				// then left out, and so are the size and NOT NULL.
				if (column.DataType.IsAutoInc) {
					scriptBuilder.Append("INTEGER PRIMARY KEY AUTOINCREMENT");
					withPKey = false;
				} else {
					scriptBuilder.Append(column.DataType.Name);
					// A null Size compares false, and so does 0. For example, VARCHAR with Size 20
					// writes "VARCHAR (20)", while TEXT writes no parentheses.
					if (column.DataType.Size > 0) {
						scriptBuilder.Append(" (").Append(column.DataType.Size);
						if (column.DataType.Scale > 0) {
							scriptBuilder.Append(", ").Append(column.DataType.Scale);
						}
						scriptBuilder.Append(')');
					}
					if (!column.DataType.IsNullable) {
						scriptBuilder.Append(" NOT NULL");
					}
				}
			}
			// Key members are written in PrimaryKey.Members order, after a comma that follows the
			// last column.
			if (withPKey && table.PrimaryKey is not null) {
				scriptBuilder.Append(',').AppendLine().Append("\tPRIMARY KEY (");
				bool isFirstPk = true;
				foreach (PrimaryKeyMember member in table.PrimaryKey.Members) {
					if (isFirstPk) {
						isFirstPk = false;
					} else {
						scriptBuilder.Append(", ");
					}
					scriptBuilder.Append(member.Column.Name);
				}
				scriptBuilder.Append(')');
			}
			scriptBuilder.AppendLine().AppendLine(");");
		}
	}

	/// <summary>
	/// The first query collects every column of every user table and groups them into arrays keyed
	/// case-insensitively by table name. The second query then attaches each table's array by name.
	/// </summary>
	public DatabaseDefinition GetDatabaseInfo(ISQLSession session, IModellingHandler handler) {
		Dictionary<string, SQLiteColumnInfo[]> columns = session.NewExecutor("""

SELECT DISTINCT m.tbl_name, c.cid, c.name, c.[type], c.[notnull], c.pk, c.dflt_value
  FROM sqlite_schema AS m,
	   pragma_table_info(m.tbl_name) AS c
 WHERE m.type = 'table' AND tbl_name <> 'sqlite_sequence'
 ORDER BY m.tbl_name, c.cid;
""").Read(r => new {
	Table = r.GetFieldValue<string>(0),
	Column = new SQLiteColumnInfo(r.GetFieldValue<int>(1), r.GetFieldValue<string>(2), r.GetFieldValue<string>(3), (int)((r[4] as long?) ?? 0), r.GetNullableInt64(6), (int)((r[5] as long?) ?? 0))
}).GroupBy(x => x.Table)
		  .ToDictionary(g => g.Key, g => g.Select(x => x.Column).OrderBy(c => c.Index).ToArray(), OrdinalIgnoreCase);
		IReadOnlyCollection<SQLiteTableInfo> tables = session.NewExecutor("""

         SELECT x.name,x.sql,s.seq,m.name
           FROM sqlite_schema x
LEFT OUTER JOIN sqlite_sequence s ON s.name = x.tbl_name
LEFT OUTER JOIN pragma_index_list(x.name) m ON m.origin = 'pk'
          WHERE x.type = 'table' AND x.tbl_name <> 'sqlite_sequence'
       ORDER BY x.name;
""").Read(r => new SQLiteTableInfo(r.GetFieldValue<string>(0), r.GetNullableString(1), r.GetNullableString(3), r.GetNullableInt64(2), columns[r.GetFieldValue<string>(0)]));

		DataScheme dataScheme = new(this);
		// This cast requires the session to be an SQLiteSession. Every table goes into a single
		// schema named "main".
		var sqliteSession = (SQLiteSession)session;
		var dbDef = dataScheme.Databases.Add(sqliteSession.DatabaseName, sqliteSession.DatabaseName);
		var schemaDef = dbDef.Schemas.Add("main", "main");

		Dictionary<int, PrimaryKeyMember> pkeys = [];
		foreach (var table in tables) {
			string tableName = table.Name;
			var tableDef = schemaDef.Tables.Add(tableName, tableName, tableName, null!);
			int primaryKeyCount = table.Columns.Count(c => c.PKeyIndex > 0);
			string? pkName = null;
			// The key gets a name only in two cases: the catalog has a pk-origin index, whose name
			// is used, or the table has a sequence row and a single-column key, in which case the
			// table name is used. Otherwise pkName stays null, and no primary key is set.
			if (primaryKeyCount > 0) {
				if (string.IsNullOrEmpty(table.AutoIndex)) {
					if (table.Sequence.HasValue && primaryKeyCount == 1) {
						pkName = table.Name;
					}
				} else {
					pkName = table.AutoIndex;
				}
			}

			// The map is reused across tables, so it is emptied before each table's columns.
			pkeys.Clear();
			foreach (var column in table.Columns) {
				bool isAutoInc = column.PKeyIndex > 0 && primaryKeyCount == 1 && table.Sequence.HasValue; // 不能在代码中推理，这是约定所致。
				// NotNull 0 means the column is nullable. A declared type that does not parse, or
				// is not in the registry, aborts the whole read by throwing at the failure branch.
				var typeInfo = ResolveDataType(column.Type, isAutoInc, column.NotNull == 0);
				if (typeInfo.IsSuccess) {
					var columnDef = tableDef.Columns.Add(column.Index, column.Name, column.Name, column.Name, typeInfo.Result, column.Default.HasValue ? column.Default.Value.ToString() : null);
					if (column.PKeyIndex > 0) {
						// The map is keyed by key position. For example, PRIMARY KEY (b, a) gives
						// b position 1 and a position 2, and ordering by key rebuilds b, a.
						pkeys.Add(column.PKeyIndex, new(columnDef));
					}
				} else {
					throw typeInfo.Exception;
				}
			}
			if (pkeys.Count > 0 && pkName is not null) {
				tableDef.SetPrimaryKey(pkName, pkeys.OrderBy(kw => kw.Key).Select(kw => kw.Value).ToArray(), null!);
			}
		}
		return dbDef;

	}
	/// <summary>
	/// For example, "UNSIGNED BIG INT" gives group 2 "UNSIGNED" and two group-3 captures, "BIG" and
	/// "INT", which are joined with single spaces. "VARCHAR(20)" gives name "VARCHAR" with size 20.
	/// "INT8" comes from group 1 alone.
	/// </summary>
	public AmicableResult<ColumnDataType> ResolveDataType(string description, bool isAutoInc, bool isNullable) {
		var match = _DataTypePattern.Match(description);
		if (match.Success) {
			GroupCollection? groups = match.Groups;
			string name;
			if (groups[2].Success) {
				if (groups[3].Success) {
					if (groups[3].Captures.Count == 1) {
						name = $"{groups[2].Value} {groups[3].Value}";
					} else {
						StringBuilder builder = new(groups[2].Value);
						for (int i = 0; i < groups[3].Captures.Count; i++) {
							builder.Append(' ').Append(groups[3].Captures[i].Value);
						}
						name = builder.ToString();
					}
				} else {
					name = groups[2].Value;
				}
			} else {
				name = groups[1].Value;
			}
			// The digit groups are unbounded, so int.Parse throws OverflowException for a number
			// beyond the int range.
			int? size = null, scale = null;
			if (groups[4].Success) {
				size = int.Parse(groups[4].Value);
			}
			if (groups[5].Success) {
				scale = int.Parse(groups[5].Value);
			}
			return SQLiteColumnDataTypeTemplate.ResolveDataType(name, size, scale, isAutoInc, isNullable);
		} else {
			return AmicableResult<ColumnDataType>.Failure(new ArgumentException("指定的数据类型无法解析：" + description, nameof(description)));
		}
	}

	public string BuildTableSymbol(string schema, string table) {
		if (string.IsNullOrEmpty(schema)) {
			return table;
		} else {
			return schema + '.' + table;
		}
	}
	public string BuildColumnSymbol(string? alias, string column) {
		if (string.IsNullOrEmpty(alias)) {
			return column;
		} else {
			return alias + '.' + column;
		}
	}
	/// <summary>
	/// The symbol splits at the first dot only, so "t.a.b" gives alias "t" and column "a.b". The
	/// method never returns false.
	/// </summary>
	public bool TryResolveColumnSymbol(string symbol, out string? alias, [NotNullWhen(true)] out string? column) {
		string[] ss = symbol.Split(['.'], 2);
		if (ss.Length == 1) {
			alias = null;
			column = symbol;
		} else {
			alias = ss[0];
			column = ss[1];
		}
		return true;
	}
	/// <summary>
	/// The symbol is not split: "main.t" comes back whole as the table, with schema null.
	/// </summary>
	public bool TryResolveTableSymbol(string symbol, out string? schema, [NotNullWhen(true)] out string? table) {
		schema = null;
		table = symbol;
		return true;
	}
}
