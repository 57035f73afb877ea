/*
 * Serves as the Dameng modeler: it quotes and splits schema, table and column symbols, reads
 * schema, table, view, column, primary-key and foreign-key metadata from the SYS catalog views
 * through session executors, and writes a DDL script from a DatabaseDefinition. Each loader builds
 * SQL text with {0} and {1} placeholders, binds values with AddParameter in placeholder order, and
 * maps rows with Read or ReadFirst. Variants that take an optional schema name choose between two
 * queries and compare names through UPPER, so those lookups ignore case. All column loaders select
 * one row layout, which lets LoadColumnDataType read any of them, and key loaders hand their
 * binary key columns to LoadKeyColumns. BuildScript only reads the definition tree it is given,
 * and the single field is the provider captured at construction.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Text;
using Evmedex.Collections;
using Evmedex.Data.Modelling;

namespace Evmedex.Data.Dameng;

/// <summary>
/// 表示 <see cref="DamengSessionBuilderProvider"/> 的建模控制器。
/// </summary>
/// <param name="provider">所属会话构建器提供者。</param>
internal sealed class DamengModeler(DamengSessionBuilderProvider provider) : IModeler, ISchemasLoader, ISQLSymbolBuilder
{
	/// <summary>
	/// Captured from the primary constructor and exposed only through Provider as an INamed. The
	/// modeler keeps no other state, so its methods have no required call order.
	/// </summary>
	private readonly DamengSessionBuilderProvider _Provider = provider;

	/// <inheritdoc/>
	public INamed Provider => _Provider;

	/// <summary>
	/// Double-quotes a name for use as a SQL identifier, so Name becomes "Name". Only the first
	/// character is tested: a name that already starts with a double quote is returned unchanged,
	/// which lets symbols built here be wrapped again without doubling the quotes.
	/// </summary>
	private static string WrapSymbol(string symbol)
	{
		// Null and empty both throw ArgumentNullException, because the next step needs a first
		// character to test.
		if (string.IsNullOrEmpty(symbol))
		{
			throw new ArgumentNullException(nameof(symbol), "未指定包装目标名");
		}
		if (symbol[0] == '"')
		{
			return symbol;
		}
		return $"\"{symbol}\"";
	}

	/// <summary>
	/// Turns the current row of a column query into a ColumnDataType. It expects the shared
	/// column-loader layout: ordinal 4 is the type name, 5 the length, 6 the scale (which may be
	/// null), 7 the nullability flag and 8 the computed AutoInc boolean. Changing any of those
	/// SELECT lists means changing these ordinals as well.
	/// </summary>
	private ColumnDataType LoadColumnDataType(DbDataReader reader)
	{
		// Only the exact string Y counts as nullable; any other value, such as N, produces a NOT
		// NULL type.
		bool isAutoInc = reader.GetBoolean(8);
		bool isNullable = reader.GetString(7) == "Y";
		string typeName = reader.GetString(4);
		int length = reader.GetInt32(5);
		short? decimals = reader.GetNullableInt16(6);

		// Matching uses the upper-cased name, so lower- or mixed-case catalog names map the same
		// way. Several spellings share one case, so VARCHAR2 produces the same VARCHAR type with
		// the same length.
		switch (typeName.ToUpper())
		{
			case "CHAR":
			case "CHARACTER":
				return DamengColumnDataType.CHAR(length, isNullable);
			case "VARCHAR":
			case "VARCHAR2":
				return DamengColumnDataType.VARCHAR(length, isNullable);
			case "ROWID":
				return DamengColumnDataType.ROWID(isNullable);
			case "NUMERIC":
			case "DECIMAL":
			case "DEC":
			case "NUMBER":
				// The catalog length is the first argument. A missing scale stays null rather than
				// becoming zero.
				return DamengColumnDataType.DECIMAL(length, decimals.HasValue ? decimals.GetValueOrDefault() : null, isNullable);
			case "INTEGER":
			case "INT":
			case "PLS_INTEGER":
				return DamengColumnDataType.INTEGER(isAutoInc, isNullable);
			case "BIGINT":
				return DamengColumnDataType.BIGINT(isAutoInc, isNullable);
			case "TINYINT":
				return DamengColumnDataType.TINYINT(isAutoInc, isNullable);
			case "BYTE":
				return DamengColumnDataType.BYTE(isAutoInc, isNullable);
			case "SMALLINT":
				return DamengColumnDataType.SMALLINT(isAutoInc, isNullable);
			case "VARBINARY":
			case "RAW":
				return DamengColumnDataType.VARBINARY(length, isNullable);
			case "FLOAT":
				// FLOAT and DOUBLE receive only the scale value, not the length.
				return DamengColumnDataType.FLOAT(decimals.HasValue ? decimals.GetValueOrDefault() : null, isNullable);
			case "REAL":
				return DamengColumnDataType.REAL(isNullable);
			case "DOUBLE":
			case "DOUBLE PRECISION":
				return DamengColumnDataType.DOUBLE(decimals.HasValue ? decimals.GetValueOrDefault() : null, isNullable);
			case "BIT":
				return DamengColumnDataType.BIT(isNullable);
			case "DATE":
				return DamengColumnDataType.DATE(isNullable);
			case "TIME":
				return DamengColumnDataType.TIME(decimals.HasValue ? decimals.GetValueOrDefault() : null, isNullable);
			case "TIME WITH TIME ZONE":
				// For the time-zone types only the low three bits of the scale are kept. A scale
				// of 54 (binary 110110) passes 6, and a null scale passes null.
				return DamengColumnDataType.TIMETZ(!decimals.HasValue ? null : (decimals.Value & 7), isNullable);
			case "TIMESTAMP":
			case "DATETIME":
				return DamengColumnDataType.TIMESTAMP(decimals.HasValue ? decimals.GetValueOrDefault() : null, isNullable);
			case "TIMESTAMP WITH TIME ZONE":
				return DamengColumnDataType.TIMESTAMPTZ(!decimals.HasValue ? null : (decimals.Value & 7), isNullable);
			case "TIMESTAMP WITH LOCAL TIME ZONE":
				return DamengColumnDataType.TIMESTAMPLTZ(!decimals.HasValue ? null : (decimals.Value & 7), isNullable);
			case "INTERVAL YEAR TO MONTH":
				// Interval types take a value from bits 4 to 6 of the scale. For 54, (54 >> 4) & 7
				// gives 3. Intervals that do not end in SECOND use only this value.
				return DamengColumnDataType.INTERVALYEARTOMONTH(!decimals.HasValue ? null : ((decimals.Value >> 4) & 7), isNullable);
			case "INTERVAL YEAR":
				return DamengColumnDataType.INTERVALYEAR(!decimals.HasValue ? null : ((decimals.Value >> 4) & 7), isNullable);
			case "INTERVAL MONTH":
				return DamengColumnDataType.INTERVALMONTH(!decimals.HasValue ? null : ((decimals.Value >> 4) & 7), isNullable);
			case "INTERVAL DAY":
				return DamengColumnDataType.INTERVALDAY(!decimals.HasValue ? null : ((decimals.Value >> 4) & 7), isNullable);
			case "INTERVAL DAY TO HOUR":
				return DamengColumnDataType.INTERVALDAYTOHOUR(!decimals.HasValue ? null : ((decimals.Value >> 4) & 7), isNullable);
			case "INTERVAL DAY TO MINUTE":
				return DamengColumnDataType.INTERVALDAYTOMINUTE(!decimals.HasValue ? null : ((decimals.Value >> 4) & 7), isNullable);
			case "INTERVAL DAY TO SECOND":
				// Intervals ending in SECOND pass two values: the shifted bits first, then the low
				// three bits. A scale of 54 gives 3 and 6, and a null scale gives null for both.
				return DamengColumnDataType.INTERVALDAYTOSECOND(!decimals.HasValue ? null : ((decimals.Value >> 4) & 7), !decimals.HasValue ? null : (decimals.Value & 7), isNullable);
			case "INTERVAL HOUR":
				return DamengColumnDataType.INTERVALHOUR(!decimals.HasValue ? null : ((decimals.Value >> 4) & 7), isNullable);
			case "INTERVAL HOUR TO MINUTE":
				return DamengColumnDataType.INTERVALHOURTOMINUTE(!decimals.HasValue ? null : ((decimals.Value >> 4) & 7), isNullable);
			case "INTERVAL HOUR TO SECOND":
				return DamengColumnDataType.INTERVALHOURTOSECOND(!decimals.HasValue ? null : ((decimals.Value >> 4) & 7), !decimals.HasValue ? null : (decimals.Value & 7), isNullable);
			case "INTERVAL MINUTE":
				return DamengColumnDataType.INTERVALMINUTE(!decimals.HasValue ? null : ((decimals.Value >> 4) & 7), isNullable);
			case "INTERVAL MINUTE TO SECOND":
				return DamengColumnDataType.INTERVALMINUTETOSECOND(!decimals.HasValue ? null : ((decimals.Value >> 4) & 7), !decimals.HasValue ? null : (decimals.Value & 7), isNullable);
			case "INTERVAL SECOND":
				return DamengColumnDataType.INTERVALSECOND(!decimals.HasValue ? null : ((decimals.Value >> 4) & 7), !decimals.HasValue ? null : (decimals.Value & 7), isNullable);
			case "TEXT":
			case "LONG":
			case "CLOB":
			case "LONGVARCHAR":
				return DamengColumnDataType.TEXT(isNullable);
			case "BLOB":
			case "IMAGE":
			case "LONGVARBINARY":
				return DamengColumnDataType.IMAGE(isNullable);
			case "BFILE":
				return DamengColumnDataType.BFILE(isNullable);
			// Any type name not listed throws NotSupportedException carrying the raw catalog name.
			// The exception leaves the row mapper that called this method.
			default:
				throw new NotSupportedException("无效的数据类型名：" + typeName);
		}
	}

	/// <summary>
	/// Decodes the binary key description at the given ordinal into column ids, in the order they
	/// are stored. The primary key loaders read KEYINFO at ordinal 5 and the foreign key loaders
	/// read the two KEYINFO columns at ordinals 6 and 12.
	/// </summary>
	private int[] LoadKeyColumns(DbDataReader reader, int ordinal)
	{
		// GetBinary may return null. Both null and an empty buffer yield an empty array instead of
		// an error, so a key with no column data has zero members.
		byte[]? buffer = reader.GetBinary(ordinal);
		if (buffer == null || buffer.Length == 0)
		{
			return Array.Empty<int>();
		}

		// Each entry takes three bytes and only the first two are read. A 6-byte buffer gives two
		// ids, from bytes 0–1 and 3–4. The integer division drops leftover bytes that do not fill
		// a whole entry, as in a 7-byte buffer.
		int[] columns = new int[buffer.Length / 3];
		for (int i = 0; i < columns.Length; i++)
		{
			// BitConverter reads in the machine's byte order, so on a little-endian host the bytes
			// 02 00 give column id 2. The short widens to int without change.
			columns[i] = BitConverter.ToInt16(buffer, i * 3);
		}
		return columns;
	}

	/// <inheritdoc/>
	public string BuildColumnSymbol(string? alias, string column)
	{
		// Null or empty column names are rejected before WrapSymbol is called, so the exception
		// names this method's parameter and carries its message.
		if (string.IsNullOrEmpty(column))
		{
			throw new ArgumentNullException(nameof(column), "未指定数据列名");
		}

		// Without an alias the result is just the quoted column, so id becomes "id".
		if (string.IsNullOrEmpty(alias))
		{
			return WrapSymbol(column);
		}

		// The alias is inserted as given and only the column is quoted: alias t and column id give
		// t."id". TryResolveColumnSymbol splits such a string back at its first dot.
		return $"{alias}.{WrapSymbol(column)}";
	}

	/// <inheritdoc/>
	public void BuildScript(DatabaseDefinition database, StringBuilder scriptBuilder)
	{
		// Writes one block per schema: an optional comment line, CREATE SCHEMA, then every table
		// with its comment statements, then every view. Schema, table and column names are written
		// as stored, without WrapSymbol quoting.
		foreach (SchemaDefinition schema in database.Schemas)
		{
			if (!string.IsNullOrEmpty(schema.Comment))
			{
				scriptBuilder.AppendFormat("-- 创建数据库架构：{0}", schema.Comment).AppendLine().AppendLine();
			}
			scriptBuilder.AppendFormat("CREATE SCHEMA {0};", schema.Name).AppendLine();
			foreach (TableDefinition table in schema.Tables)
			{
				// The opening parenthesis stays on this line, and each column, key and foreign-key
				// clause starts on its own tab-indented line below it.
				scriptBuilder.AppendFormat("CREATE TABLE {0}.{1} (", schema.Name, table.Name);
				// Columns are written in Index order rather than collection order. The same sorted
				// array is reused for the column comments further down.
				ColumnDefinition[] columns = [.. table.Columns.OrderBy(c => c.Index)];
				// flag2 means a primary-key clause will follow. A PrimaryKey with no members
				// counts as absent, so an empty PRIMARY KEY () is never written.
				bool flag2 = false;
				if (table.PrimaryKey is not null && table.PrimaryKey.Members.Length > 0)
				{
					flag2 = true;
				}
				// flag3 means at least one FOREIGN KEY clause will follow. Both flags are computed
				// before the columns because they decide whether the last column needs a trailing
				// comma.
				bool flag3 = table.Relations.Any();
				for (int i = 0; i < columns.Length; i++)
				{
					ColumnDefinition columnSchema = columns[i];
					scriptBuilder.AppendLine().AppendFormat("\t{0} {1}", columnSchema.Name, columnSchema.DataType.Name);
					// Identity columns get only IDENTITY, because the else branch that writes
					// nullability and the default is skipped for them.
					if (columnSchema.DataType.IsAutoInc)
					{
						scriptBuilder.Append(" IDENTITY");
					}
					else
					{
						if (columnSchema.DataType.IsNullable)
						{
							scriptBuilder.Append(" NULL");
						}
						else
						{
							scriptBuilder.Append(" NOT NULL");
						}

						// The default text is appended verbatim, so it must already be a valid SQL
						// expression or literal.
						if (!string.IsNullOrEmpty(columnSchema.Default))
						{
							scriptBuilder.Append(" DEFAULT ").Append(columnSchema.Default);
						}
					}

					// The non-short-circuit | evaluates all three terms. A comma follows every
					// column except the last, and the last one too when a key or foreign-key
					// clause comes after it. With two columns and a primary key, both columns get
					// commas and the PRIMARY KEY line closes the list.
					if (i < columns.Length - 1 | flag2 | flag3)
					{
						scriptBuilder.Append(',');
					}
				}

				if (flag2)
				{
					PrimaryKeyDefinition pk = table.PrimaryKey!;
					// The clause is written without a constraint name. Member columns are listed
					// in their stored order, separated by commas.
					scriptBuilder.AppendLine().AppendFormat("\tPRIMARY KEY (", pk.Name);
					for (int i = 0; i < pk.Members.Length; i++)
					{
						scriptBuilder.Append(pk.Members[i].Column.Name);
						// Only descending members are marked; ascending members get no suffix and
						// take the default order.
						if (pk.Members[i].Ordering == Ordering.Descent)
						{
							scriptBuilder.Append(" DESC");
						}
						if (i < pk.Members.Length - 1)
						{
							scriptBuilder.Append(',');
						}
					}
					scriptBuilder.Append(')');
					// A comma after the key is written only when foreign-key clauses follow, so
					// the list never ends with a trailing comma.
					if (flag3)
					{
						scriptBuilder.Append(',');
					}
				}

				if (flag3)
				{
					// A comma separates consecutive FOREIGN KEY clauses.
					string separator = string.Empty;
					foreach (RelationDefinition relation in table.Relations)
					{
						// The referenced table comes from the first target column alone. Every
						// relation therefore needs at least one ReferenceTo column, and all its
						// target columns are written as belonging to that table.
						TableOrViewDefinition referenceTable = relation.ReferenceTo[0].Table;
						scriptBuilder.Append(separator).AppendLine().Append("\tFOREIGN KEY (");
						// The separator is set only after the first clause is appended, so the
						// first relation starts without one.
						separator = ",";
						for (int i = 0; i < relation.ReferenceFrom.Length; i++)
						{
							scriptBuilder.AppendFormat("{0}", relation.ReferenceFrom[i].Name);
							if (i < relation.ReferenceFrom.Length - 1)
							{
								scriptBuilder.Append(',');
							}
						}
						// Source and target columns are each written in array order and are paired
						// by position, so the order of the two arrays must correspond.
						scriptBuilder.AppendFormat(") REFERENCES {0}.{1} (", referenceTable.Schema.Name, referenceTable.Name);
						for (int i = 0; i < relation.ReferenceTo.Length; i++)
						{
							scriptBuilder.Append(relation.ReferenceTo[i].Name);
							if (i < relation.ReferenceTo.Length - 1)
							{
								scriptBuilder.Append(',');
							}
						}
						scriptBuilder.Append(')');
					}
				}

				// The closing parenthesis goes on its own line and ends the CREATE TABLE statement
				// before any COMMENT statements are written.
				scriptBuilder.AppendLine().Append(");").AppendLine();

				if (!string.IsNullOrEmpty(table.Comment))
				{
					// Single quotes in the comment are doubled so the text stays inside the SQL
					// string literal; it's becomes it''s.
					scriptBuilder.AppendFormat("COMMENT ON TABLE {0}.{1} IS '{2}';", schema.Name, table.Name, table.Comment.Replace("'", "''")).AppendLine();
				}
				foreach (ColumnDefinition columnSchema in columns)
				{
					if (!string.IsNullOrEmpty(columnSchema.Comment))
					{
						// Column comments follow the same Index order as the column list and are
						// written only for columns with a non-empty comment.
						scriptBuilder.AppendFormat("COMMENT ON COLUMN {0}.{1}.{2} IS '{3}';", [schema.Name, table.Name, columnSchema.Name, columnSchema.Comment.Replace("'", "''")]).AppendLine();
					}
				}
				// The blank line separates this table's statements from the next table's.
				scriptBuilder.AppendLine();
			}

			// Views are written after all tables of the same schema, so when the script runs in
			// order, any table of this schema that a view reads is created before the view.
			foreach (ViewDefinition view in schema.Views)
			{
				scriptBuilder.AppendLine().Append("CREATE ");
				if (view.IsMaterialized)
				{
					scriptBuilder.Append("MATERIALIZED ");
				}
				// The stored Script is appended unchanged on its own line. No semicolon is added
				// here, so any terminator must already be part of Script.
				scriptBuilder.AppendFormat("VIEW {0}.{1} AS ", view.Schema.Name, view.Name).AppendLine().AppendLine(view.Script);
			}
		}
	}

	/// <inheritdoc/>
	public string BuildTableSymbol(string? schema, string table)
	{
		// Checked here so the exception names table and this method's message, not WrapSymbol's
		// parameter.
		if (string.IsNullOrEmpty(table))
		{
			throw new ArgumentNullException(nameof(table), "未指定数据表名");
		}

		if (string.IsNullOrEmpty(schema))
		{
			return WrapSymbol(table);
		}

		// The schema is inserted unquoted and only the table is wrapped: schema app and table
		// Orders give app."Orders".
		return $"{schema}.{WrapSymbol(table)}";
	}

	/// <inheritdoc/>
	public DatabaseDefinition GetDatabaseInfo(ISQLSession session, IModellingHandler handler) => this.CreateDatabaseInfo(this, session, handler);

	/// <inheritdoc/>
	public DatabaseInfo LoadDatabaseInfo(ISQLSession session)
	{
		// The session must be a DamengSession. Any other type makes the as-cast yield null, and
		// the property read then throws NullReferenceException. The second DatabaseInfo argument
		// is always null.
		DamengSession _session = (session as DamengSession)!;
		return new DatabaseInfo(_session.DatabaseName, null);
	}

	/// <inheritdoc/>
	public SchemaInfo? LoadSchemaInfo(ISQLSession session, string? schemaName)
	{
		// A null or empty name returns null without running a query.
		if (string.IsNullOrEmpty(schemaName))
		{
			return null;
		}
		// Unlike the table and view loaders, this query compares the schema name exactly, not
		// through UPPER, so the case must match the catalog. ReadFirst maps the first row: the
		// numeric ID as a string, the name, and the text column, which may be null because of the
		// outer join.
		return session.NewExecutor("-- 架构\r\nSELECT DISTINCT o.ID, o.NAME, t.TXT\r\nFROM SYS.VSYSOBJECTS o\r\nLEFT OUTER JOIN SYS.VSYSTEXTS t ON t.ID = o.ID\r\nWHERE o.TYPE$ = 'SCH' AND o.NAME = {0};").AddParameter(schemaName).ReadFirst(r => new SchemaInfo(r.GetInt32(0).ToString(), r.GetString(1), r.GetNullableString(2)));
	}

	/// <inheritdoc/>
	public IEnumerable<SchemaInfo> LoadSchemaInfos(ISQLSession session) => session.NewExecutor("-- 架构\r\nWITH o AS (\r\n\tSELECT os.ID, os.NAME SCHNAME, ot.NAME, 'TABLE' AS OTYPE\r\n\tFROM SYS.VSYSOBJECTS ot\r\n\tINNER JOIN SYS.VSYSOBJECTS os ON os.TYPE$ = 'SCH' AND os.INFO2 IS NULL AND os.ID = ot.SCHID\r\n\tWHERE ot.TYPE$ = 'SCHOBJ' AND ot.VALID = 'Y'\tAND ot.SUBTYPE$ = 'UTAB' AND (ot.INFO3 & 2097152) = 0\r\n\tUNION SELECT os.ID, os.NAME SCHNAME, ov.NAME, 'VIEW' AS OTYPE\r\n\tFROM SYS.VSYSOBJECTS ov\r\n\tINNER JOIN SYS.VSYSOBJECTS os ON os.TYPE$ = 'SCH' AND os.INFO2 IS NULL AND os.ID = ov.SCHID\r\n\tWHERE ov.TYPE$ = 'SCHOBJ' AND ov.VALID = 'Y' AND ov.SUBTYPE$ = 'VIEW' \r\n)\r\nSELECT DISTINCT o.ID, o.SCHNAME, t.TXT\r\nFROM o\r\nLEFT OUTER JOIN SYS.VSYSTEXTS t ON t.ID = o.ID \r\nORDER BY o.ID;").Read(r => new SchemaInfo(r.GetInt32(0).ToString(), r.GetString(1), r.GetNullableString(2)));

	/// <inheritdoc/>
	public IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session) => session.NewExecutor("-- 表及视图列\r\nWITH o AS (\r\n\tSELECT ot.ID, os.NAME SCHNAME, ot.NAME, 'TABLE' AS OTYPE\r\n\tFROM SYS.VSYSOBJECTS ot\r\n\tINNER JOIN SYS.VSYSOBJECTS os ON os.TYPE$ = 'SCH' AND os.INFO2 IS NULL AND os.ID = ot.SCHID\r\n\tWHERE ot.TYPE$ = 'SCHOBJ' AND ot.VALID = 'Y'\tAND ot.SUBTYPE$ = 'UTAB' AND (ot.INFO3 & 2097152) = 0\r\n\tUNION SELECT ov.ID, os.NAME SCHNAME, ov.NAME, 'VIEW' AS OTYPE\r\n\tFROM SYS.VSYSOBJECTS ov\r\n\tINNER JOIN SYS.VSYSOBJECTS os ON os.TYPE$ = 'SCH' AND os.INFO2 IS NULL AND os.ID = ov.SCHID\r\n\tWHERE ov.TYPE$ = 'SCHOBJ' AND ov.VALID = 'Y' AND ov.SUBTYPE$ = 'VIEW' \r\n)\r\n SELECT o.SCHNAME, o.NAME AS TVNAME, c.NAME, COLID\r\n\t, TYPE$, LENGTH$, SCALE, NULLABLE$, CASE WHEN (INFO2 & 1) = 1 THEN TRUE ELSE FALSE END AS AutoInc\r\n\t, DEFVAL, cc.COMMENT$\r\nFROM SYS.VSYSCOLUMNS c\r\nINNER JOIN o ON o.ID = c.ID\r\nLEFT OUTER JOIN SYS.VSYSCOLUMNCOMMENTS cc ON cc.SCHNAME = o.SCHNAME AND cc.TVNAME = o.NAME AND cc.COLNAME = c.NAME AND cc.TABLE_TYPE = o.OTYPE\r\nORDER BY SCHNAME, TVNAME, COLID;").Read(r => new TableColumnInfo(r.GetString(0), r.GetString(1), r.GetString(2), r.GetInt16(3), LoadColumnDataType(r), r.GetNullableString(9), r.GetNullableString(10)));

	/// <inheritdoc/>
	public IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session, string? schemaName, string tableName) => (string.IsNullOrEmpty(schemaName) ? session.NewExecutor("-- 表列\r\nSELECT os.NAME AS SCHNAME, ot.NAME AS TVNAME, c.NAME, COLID\r\n\t, c.TYPE$, LENGTH$, SCALE, NULLABLE$, CASE WHEN (c.INFO2 & 1) = 1 THEN TRUE ELSE FALSE END AS AutoInc\r\n\t, DEFVAL, cc.COMMENT$\r\nFROM SYS.VSYSCOLUMNS c\r\nINNER JOIN SYS.VSYSOBJECTS ot ON ot.ID = c.ID AND ot.TYPE$ = 'SCHOBJ' AND ot.VALID = 'Y'\tAND ot.SUBTYPE$ = 'UTAB' AND (ot.INFO3 & 2097152) = 0\r\n\tAND UPPER(ot.NAME) = UPPER({0})\r\nINNER JOIN SYS.VSYSOBJECTS os ON os.TYPE$ = 'SCH' AND os.INFO2 IS NULL AND os.ID = ot.SCHID\r\nLEFT OUTER JOIN SYS.VSYSCOLUMNCOMMENTS cc ON cc.SCHNAME = os.NAME AND cc.TVNAME = ot.NAME AND cc.COLNAME = c.NAME AND cc.TABLE_TYPE = 'TABLE'\r\nORDER BY SCHNAME, TVNAME, COLID;") : session.NewExecutor("-- 表列\r\nSELECT os.NAME AS SCHNAME, ot.NAME AS TVNAME, c.NAME, COLID\r\n\t, c.TYPE$, LENGTH$, SCALE, NULLABLE$, CASE WHEN (c.INFO2 & 1) = 1 THEN TRUE ELSE FALSE END AS AutoInc\r\n\t, DEFVAL, cc.COMMENT$\r\nFROM SYS.VSYSCOLUMNS c\r\nINNER JOIN SYS.VSYSOBJECTS ot ON ot.ID = c.ID AND ot.TYPE$ = 'SCHOBJ' AND ot.VALID = 'Y'\tAND ot.SUBTYPE$ = 'UTAB' AND (ot.INFO3 & 2097152) = 0\r\nINNER JOIN SYS.VSYSOBJECTS os ON os.TYPE$ = 'SCH' AND os.INFO2 IS NULL AND os.ID = ot.SCHID\r\n\tAND UPPER(os.NAME) = UPPER({0}) AND UPPER(ot.NAME) = UPPER({1})\r\nLEFT OUTER JOIN SYS.VSYSCOLUMNCOMMENTS cc ON cc.SCHNAME = os.NAME AND cc.TVNAME = ot.NAME AND cc.COLNAME = c.NAME AND cc.TABLE_TYPE = 'TABLE'\r\nORDER BY SCHNAME, TVNAME, COLID;").AddParameter(schemaName)).AddParameter(tableName).Read(r => new TableColumnInfo(r.GetString(0), r.GetString(1), r.GetString(2), r.GetInt16(3), LoadColumnDataType(r), r.GetNullableString(9), r.GetNullableString(10)));

	/// <inheritdoc/>
	public IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session) => session.NewExecutor("-- 外键\r\nSELECT c.ID, t.ID TABLEID, s.NAME SCHNAME, t.NAME TVNAME\r\n\t, pi.ID, pi.KEYNUM, pi.KEYINFO\r\n\t, pt.ID PKID, po.NAME PKSCHNAME, pt.NAME PKTVNAME\r\n\t, fi.ID, fi.KEYNUM, fi.KEYINFO\r\n\t, c.CHECKINFO, c.FACTION, c.TRIGID\r\nFROM SYS.VSYSCONS c\r\nINNER JOIN SYS.VSYSOBJECTS t ON t.ID = c.TABLEID AND t.TYPE$ = 'SCHOBJ' AND t.VALID = 'Y'\r\n\tAND t.SUBTYPE$ = 'UTAB' AND (t.INFO3 & 2097152) = 0 AND c.TYPE$ = 'F' AND c.VALID = 'Y'\r\nINNER JOIN SYS.VSYSOBJECTS s ON s.TYPE$ = 'SCH' AND s.INFO2 IS NULL AND s.ID = t.SCHID\r\nINNER JOIN SYS.VSYSINDEXES fi ON fi.ID = c.FINDEXID\r\nINNER JOIN SYS.VSYSINDEXES pi ON pi.ID = c.INDEXID\r\nINNER JOIN SYS.VSYSCONS pc ON pc.INDEXID = c.FINDEXID AND pc.TYPE$ = 'P'\r\nINNER JOIN SYS.VSYSOBJECTS pt ON pt.ID = pc.TABLEID\r\nINNER JOIN SYS.VSYSOBJECTS po ON po.ID = pt.SCHID;").Read(r => new TableFKeyInfo(r.GetString(2), r.GetString(3), string.Empty, LoadKeyColumns(r, 6), r.GetString(8), r.GetString(9), LoadKeyColumns(r, 12), null));

	/// <inheritdoc/>
	public IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session, string? schemaName, string tableName) => (string.IsNullOrEmpty(schemaName) ? session.NewExecutor("-- 外键\r\nSELECT c.ID, t.ID TABLEID, s.NAME SCHNAME, t.NAME TVNAME\r\n\t, pi.ID, pi.KEYNUM, pi.KEYINFO\r\n\t, pt.ID PKID, po.NAME PKSCHNAME, pt.NAME PKTVNAME\r\n\t, fi.ID, fi.KEYNUM, fi.KEYINFO\r\n\t, c.CHECKINFO, c.FACTION, c.TRIGID\r\nFROM SYS.VSYSCONS c\r\nINNER JOIN SYS.VSYSOBJECTS t ON t.ID = c.TABLEID AND t.TYPE$ = 'SCHOBJ' AND t.VALID = 'Y'\r\n\tAND t.SUBTYPE$ = 'UTAB' AND (t.INFO3 & 2097152) = 0 AND c.TYPE$ = 'F' AND c.VALID = 'Y'\r\nINNER JOIN SYS.VSYSOBJECTS s ON s.TYPE$ = 'SCH' AND s.INFO2 IS NULL AND s.ID = t.SCHID\r\n\tAND UPPER(t.NAME) = UPPER({0})\r\nINNER JOIN SYS.VSYSINDEXES fi ON fi.ID = c.FINDEXID\r\nINNER JOIN SYS.VSYSINDEXES pi ON pi.ID = c.INDEXID\r\nINNER JOIN SYS.VSYSCONS pc ON pc.INDEXID = c.FINDEXID AND pc.TYPE$ = 'P'\r\nINNER JOIN SYS.VSYSOBJECTS pt ON pt.ID = pc.TABLEID\r\nINNER JOIN SYS.VSYSOBJECTS po ON po.ID = pt.SCHID;") : session.NewExecutor("-- 外键\r\nSELECT c.ID, t.ID TABLEID, s.NAME SCHNAME, t.NAME TVNAME\r\n\t, pi.ID, pi.KEYNUM, pi.KEYINFO\r\n\t, pt.ID PKID, po.NAME PKSCHNAME, pt.NAME PKTVNAME\r\n\t, fi.ID, fi.KEYNUM, fi.KEYINFO\r\n\t, c.CHECKINFO, c.FACTION, c.TRIGID\r\nFROM SYS.VSYSCONS c\r\nINNER JOIN SYS.VSYSOBJECTS t ON t.ID = c.TABLEID AND t.TYPE$ = 'SCHOBJ' AND t.VALID = 'Y'\r\n\tAND t.SUBTYPE$ = 'UTAB' AND (t.INFO3 & 2097152) = 0 AND c.TYPE$ = 'F' AND c.VALID = 'Y'\r\nINNER JOIN SYS.VSYSOBJECTS s ON s.TYPE$ = 'SCH' AND s.INFO2 IS NULL AND s.ID = t.SCHID\r\n\tAND UPPER(s.NAME) = UPPER({0}) AND UPPER(t.NAME) = UPPER({1})\r\nINNER JOIN SYS.VSYSINDEXES fi ON fi.ID = c.FINDEXID\r\nINNER JOIN SYS.VSYSINDEXES pi ON pi.ID = c.INDEXID\r\nINNER JOIN SYS.VSYSCONS pc ON pc.INDEXID = c.FINDEXID AND pc.TYPE$ = 'P'\r\nINNER JOIN SYS.VSYSOBJECTS pt ON pt.ID = pc.TABLEID\r\nINNER JOIN SYS.VSYSOBJECTS po ON po.ID = pt.SCHID;").AddParameter(schemaName)).AddParameter(tableName).Read(r => new TableFKeyInfo(r.GetString(2), r.GetString(3), string.Empty, LoadKeyColumns(r, 6), r.GetString(8), r.GetString(9), LoadKeyColumns(r, 12), null));

	/// <inheritdoc/>
	public TableInfo? LoadTableInfo(ISQLSession session, string? schemaName, string tableName) => (string.IsNullOrEmpty(schemaName) ? session.NewExecutor("-- 表格\r\nSELECT ot.ID, os.NAME SCH_NAME, ot.NAME, tc.COMMENT$\r\nFROM SYS.VSYSOBJECTS ot\r\nINNER JOIN SYS.VSYSOBJECTS os ON os.TYPE$ = 'SCH' AND os.INFO2 IS NULL AND os.ID = ot.SCHID\r\n\tAND UPPER(ot.NAME) = UPPER({0})\r\nLEFT OUTER JOIN SYS.VSYSTABLECOMMENTS tc ON tc.SCHNAME = os.NAME AND tc.TVNAME = ot.NAME AND tc.TABLE_TYPE = 'TABLE' \r\nWHERE ot.TYPE$ = 'SCHOBJ' AND ot.VALID = 'Y'\tAND ot.SUBTYPE$ = 'UTAB' AND (ot.INFO3 & 2097152) = 0;") : session.NewExecutor("-- 表格\r\nSELECT ot.ID, os.NAME SCH_NAME, ot.NAME, tc.COMMENT$\r\nFROM SYS.VSYSOBJECTS ot\r\nINNER JOIN SYS.VSYSOBJECTS os ON os.TYPE$ = 'SCH' AND os.INFO2 IS NULL AND os.ID = ot.SCHID\r\n\tAND UPPER(ot.NAME) = UPPER({1}) AND UPPER(os.NAME) = UPPER({0})\r\nLEFT OUTER JOIN SYS.VSYSTABLECOMMENTS tc ON tc.SCHNAME = os.NAME AND tc.TVNAME = ot.NAME AND tc.TABLE_TYPE = 'TABLE' \r\nWHERE ot.TYPE$ = 'SCHOBJ' AND ot.VALID = 'Y'\tAND ot.SUBTYPE$ = 'UTAB' AND (ot.INFO3 & 2097152) = 0;").AddParameter(schemaName)).AddParameter(tableName).ReadFirst(r => new TableInfo(r.GetString(1), r.GetInt32(0).ToString(), r.GetString(2), r.GetNullableString(3)));

	/// <inheritdoc/>
	public IEnumerable<TableInfo> LoadTableInfos(ISQLSession session) => session.NewExecutor("-- 表格\r\nSELECT ot.ID, os.NAME SCH_NAME, ot.NAME, tc.COMMENT$\r\nFROM SYS.VSYSOBJECTS ot\r\nINNER JOIN SYS.VSYSOBJECTS os ON os.TYPE$ = 'SCH' AND os.INFO2 IS NULL AND os.ID = ot.SCHID\r\nLEFT OUTER JOIN SYS.VSYSTABLECOMMENTS tc ON tc.SCHNAME = os.NAME AND tc.TVNAME = ot.NAME AND tc.TABLE_TYPE = 'TABLE' \r\nWHERE ot.TYPE$ = 'SCHOBJ' AND ot.VALID = 'Y'\tAND ot.SUBTYPE$ = 'UTAB' AND (ot.INFO3 & 2097152) = 0;").Read(r => new TableInfo(r.GetString(1), r.GetInt32(0).ToString(), r.GetString(2), r.GetNullableString(3)));

	/// <inheritdoc/>
	public IEnumerable<TableInfo> LoadTableInfos(ISQLSession session, string? schemaName) => session.NewExecutor("-- 表格\r\nSELECT ot.ID, os.NAME SCH_NAME, ot.NAME, tc.COMMENT$\r\nFROM SYS.VSYSOBJECTS ot\r\nINNER JOIN SYS.VSYSOBJECTS os ON os.TYPE$ = 'SCH' AND os.INFO2 IS NULL AND os.ID = ot.SCHID\r\n\tAND UPPER(os.NAME) = UPPER({0})\r\nLEFT OUTER JOIN SYS.VSYSTABLECOMMENTS tc ON tc.SCHNAME = os.NAME AND tc.TVNAME = ot.NAME AND tc.TABLE_TYPE = 'TABLE' \r\nWHERE ot.TYPE$ = 'SCHOBJ' AND ot.VALID = 'Y'\tAND ot.SUBTYPE$ = 'UTAB' AND (ot.INFO3 & 2097152) = 0;").AddParameter(schemaName).Read(r => new TableInfo(r.GetString(1), r.GetInt32(0).ToString(), r.GetString(2), r.GetNullableString(3)));

	/// <inheritdoc/>
	public TablePKeyInfo? LoadTablePKeyInfo(ISQLSession session, string? schemaName, string tableName) => (string.IsNullOrEmpty(schemaName) ? session.NewExecutor("-- 主键\r\nSELECT c.ID, t.ID TABLEID, s.NAME SCHNAME, t.NAME TVNAME\r\n\t, i.KEYNUM, i.KEYINFO\r\nFROM SYS.VSYSCONS c\r\nINNER JOIN SYS.VSYSOBJECTS t ON t.ID = c.TABLEID AND t.TYPE$ = 'SCHOBJ' AND t.VALID = 'Y'\r\n\tAND t.SUBTYPE$ = 'UTAB' AND (t.INFO3 & 2097152) = 0 AND c.TYPE$ = 'P' AND c.VALID = 'Y'\r\nINNER JOIN SYS.VSYSOBJECTS s ON s.TYPE$ = 'SCH' AND s.INFO2 IS NULL AND s.ID = t.SCHID\r\n\tAND UPPER(t.NAME) = UPPER({0})\r\nINNER JOIN SYS.VSYSINDEXES i ON i.ID = c.INDEXID;") : session.NewExecutor("-- 主键\r\nSELECT c.ID, t.ID TABLEID, s.NAME SCHNAME, t.NAME TVNAME\r\n\t, i.KEYNUM, i.KEYINFO\r\nFROM SYS.VSYSCONS c\r\nINNER JOIN SYS.VSYSOBJECTS t ON t.ID = c.TABLEID AND t.TYPE$ = 'SCHOBJ' AND t.VALID = 'Y'\r\n\tAND t.SUBTYPE$ = 'UTAB' AND (t.INFO3 & 2097152) = 0 AND c.TYPE$ = 'P' AND c.VALID = 'Y'\r\nINNER JOIN SYS.VSYSOBJECTS s ON s.TYPE$ = 'SCH' AND s.INFO2 IS NULL AND s.ID = t.SCHID\r\n\tAND UPPER(s.NAME) = UPPER({0}) AND UPPER(t.NAME) = UPPER({1})\r\nINNER JOIN SYS.VSYSINDEXES i ON i.ID = c.INDEXID;").AddParameter(schemaName)).AddParameter(tableName).ReadFirst(r => new TablePKeyInfo(r.GetString(2), r.GetString(3), string.Empty, LoadKeyColumns(r, 5), null));

	/// <inheritdoc/>
	public IEnumerable<TablePKeyInfo> LoadTablePKeyInfos(ISQLSession session) => session.NewExecutor("-- 主键\r\nSELECT c.ID, t.ID TABLEID, s.NAME SCHNAME, t.NAME TVNAME\r\n\t, i.KEYNUM, i.KEYINFO\r\nFROM SYS.VSYSCONS c\r\nINNER JOIN SYS.VSYSOBJECTS t ON t.ID = c.TABLEID AND t.TYPE$ = 'SCHOBJ' AND t.VALID = 'Y'\r\n\tAND t.SUBTYPE$ = 'UTAB' AND (t.INFO3 & 2097152) = 0 AND c.TYPE$ = 'P' AND c.VALID = 'Y'\r\nINNER JOIN SYS.VSYSOBJECTS s ON s.TYPE$ = 'SCH' AND s.INFO2 IS NULL AND s.ID = t.SCHID\r\nINNER JOIN SYS.VSYSINDEXES i ON i.ID = c.INDEXID;").Read(r => new TablePKeyInfo(r.GetString(2), r.GetString(3), string.Empty, LoadKeyColumns(r, 5), null));

	/// <inheritdoc/>
	public IEnumerable<TableColumnInfo> LoadViewColumnInfos(ISQLSession session, string? schemaName, string viewName) => (string.IsNullOrEmpty(schemaName) ? session.NewExecutor("-- 视图列\r\nSELECT os.NAME AS SCHNAME, ov.NAME AS TVNAME, c.NAME, COLID\r\n\t, c.TYPE$, LENGTH$, SCALE, NULLABLE$, CASE WHEN (c.INFO2 & 1) = 1 THEN TRUE ELSE FALSE END AS AutoInc\r\n\t, DEFVAL, cc.COMMENT$\r\nFROM SYS.VSYSCOLUMNS c\r\nINNER JOIN SYS.VSYSOBJECTS ov ON ov.ID = c.ID AND ov.TYPE$ = 'SCHOBJ' AND ov.VALID = 'Y'\tAND ov.SUBTYPE$ = 'VIEW'\r\n\tAND UPPER(ov.NAME) = UPPER({0})\r\nINNER JOIN SYS.VSYSOBJECTS os ON os.TYPE$ = 'SCH' AND os.INFO2 IS NULL AND os.ID = ov.SCHID\r\nLEFT OUTER JOIN SYS.VSYSCOLUMNCOMMENTS cc ON cc.SCHNAME = os.NAME AND cc.TVNAME = ov.NAME AND cc.COLNAME = c.NAME AND cc.TABLE_TYPE = 'VIEW'\r\nORDER BY SCHNAME, TVNAME, COLID;") : session.NewExecutor("-- 视图列\r\nSELECT os.NAME AS SCHNAME, ov.NAME AS TVNAME, c.NAME, COLID\r\n\t, c.TYPE$, LENGTH$, SCALE, NULLABLE$, CASE WHEN (c.INFO2 & 1) = 1 THEN TRUE ELSE FALSE END AS AutoInc\r\n\t, DEFVAL, cc.COMMENT$\r\nFROM SYS.VSYSCOLUMNS c\r\nINNER JOIN SYS.VSYSOBJECTS ov ON ov.ID = c.ID AND ov.TYPE$ = 'SCHOBJ' AND ov.VALID = 'Y'\tAND ov.SUBTYPE$ = 'VIEW'\r\nINNER JOIN SYS.VSYSOBJECTS os ON os.TYPE$ = 'SCH' AND os.INFO2 IS NULL AND os.ID = ov.SCHID\r\n\tAND UPPER(os.NAME) = UPPER({0}) AND UPPER(ov.NAME) = UPPER({1})\r\nLEFT OUTER JOIN SYS.VSYSCOLUMNCOMMENTS cc ON cc.SCHNAME = os.NAME AND cc.TVNAME = ov.NAME AND cc.COLNAME = c.NAME AND cc.TABLE_TYPE = 'VIEW'\r\nORDER BY SCHNAME, TVNAME, COLID;").AddParameter(schemaName)).AddParameter(viewName).Read(r => new TableColumnInfo(r.GetString(0), r.GetString(1), r.GetString(2), r.GetInt16(3), LoadColumnDataType(r), r.GetNullableString(9), r.GetNullableString(10)));

	/// <inheritdoc/>
	public ViewInfo? LoadViewInfo(ISQLSession session, string? schemaName, string viewName) => (string.IsNullOrEmpty(schemaName) ? session.NewExecutor("-- 视图\r\nSELECT ov.ID, os.NAME SCH_NAME, ov.NAME\r\n\t, (t0.TXT || ' AS ' || t1.TXT) SCRPT\r\n\t, CASE WHEN (ov.INFO3 & 4294967296) > 0 THEN TRUE ELSE FALSE END MAT\r\n\t, vc.COMMENT$\r\nFROM SYS.VSYSOBJECTS ov\r\nINNER JOIN SYS.VSYSOBJECTS os ON os.TYPE$ = 'SCH' AND os.INFO2 IS NULL AND os.ID = ov.SCHID AND UPPER(ov.NAME) = UPPER({0})\r\nINNER JOIN SYS.VSYSTEXTS t0 ON t0.ID = ov.ID AND t0.SEQNO = 0\r\nINNER JOIN SYS.VSYSTEXTS t1 ON t1.ID = ov.ID AND t1.SEQNO = 1\r\nLEFT OUTER JOIN SYS.VSYSTABLECOMMENTS vc ON vc.SCHNAME = os.NAME AND vc.TVNAME = ov.NAME AND vc.TABLE_TYPE = 'VIEW' \r\nWHERE ov.TYPE$ = 'SCHOBJ' AND ov.VALID = 'Y' AND ov.SUBTYPE$ = 'VIEW';") : session.NewExecutor("-- 视图\r\nSELECT ov.ID, os.NAME SCH_NAME, ov.NAME\r\n\t, (t0.TXT || ' AS ' || t1.TXT) SCRPT\r\n\t, CASE WHEN (ov.INFO3 & 4294967296) > 0 THEN TRUE ELSE FALSE END MAT\r\n\t, vc.COMMENT$\r\nFROM SYS.VSYSOBJECTS ov\r\nINNER JOIN SYS.VSYSOBJECTS os ON os.TYPE$ = 'SCH' AND os.INFO2 IS NULL AND os.ID = ov.SCHID\r\n\tAND UPPER(os.NAME) = UPPER({0}) AND UPPER(ov.NAME) = UPPER({1})\r\nINNER JOIN SYS.VSYSTEXTS t0 ON t0.ID = ov.ID AND t0.SEQNO = 0\r\nINNER JOIN SYS.VSYSTEXTS t1 ON t1.ID = ov.ID AND t1.SEQNO = 1\r\nLEFT OUTER JOIN SYS.VSYSTABLECOMMENTS vc ON vc.SCHNAME = os.NAME AND vc.TVNAME = ov.NAME AND vc.TABLE_TYPE = 'VIEW' \r\nWHERE ov.TYPE$ = 'SCHOBJ' AND ov.VALID = 'Y' AND ov.SUBTYPE$ = 'VIEW';").AddParameter(schemaName)).AddParameter(viewName).ReadFirst(r => new ViewInfo(r.GetString(1), r.GetInt32(0).ToString(), r.GetString(2), r.GetString(3), r.GetBoolean(4), r.GetNullableString(5)));

	/// <inheritdoc/>
	public IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session) => session.NewExecutor("-- 视图\r\nSELECT ov.ID, os.NAME SCH_NAME, ov.NAME\r\n\t, (t0.TXT || ' AS ' || t1.TXT) SCRPT\r\n\t, CASE WHEN (ov.INFO3 & 4294967296) > 0 THEN TRUE ELSE FALSE END MAT\r\n\t, vc.COMMENT$\r\nFROM SYS.VSYSOBJECTS ov\r\nINNER JOIN SYS.VSYSOBJECTS os ON os.TYPE$ = 'SCH' AND os.INFO2 IS NULL AND os.ID = ov.SCHID\r\nINNER JOIN SYS.VSYSTEXTS t0 ON t0.ID = ov.ID AND t0.SEQNO = 0\r\nINNER JOIN SYS.VSYSTEXTS t1 ON t1.ID = ov.ID AND t1.SEQNO = 1\r\nLEFT OUTER JOIN SYS.VSYSTABLECOMMENTS vc ON vc.SCHNAME = os.NAME AND vc.TVNAME = ov.NAME AND vc.TABLE_TYPE = 'VIEW' \r\nWHERE ov.TYPE$ = 'SCHOBJ' AND ov.VALID = 'Y' AND ov.SUBTYPE$ = 'VIEW';").Read(r => new ViewInfo(r.GetString(1), r.GetInt32(0).ToString(), r.GetString(2), r.GetString(3), r.GetBoolean(4), r.GetNullableString(5)));

	/// <inheritdoc/>
	public IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session, string? schemaName) => session.NewExecutor("-- 视图\r\nSELECT ov.ID, os.NAME SCH_NAME, ov.NAME\r\n\t, (t0.TXT || ' AS ' || t1.TXT) SCRPT\r\n\t, CASE WHEN (ov.INFO3 & 4294967296) > 0 THEN TRUE ELSE FALSE END MAT\r\n\t, vc.COMMENT$\r\nFROM SYS.VSYSOBJECTS ov\r\nINNER JOIN SYS.VSYSOBJECTS os ON os.TYPE$ = 'SCH' AND os.INFO2 IS NULL AND os.ID = ov.SCHID AND UPPER(os.NAME) = UPPER({0})\r\nINNER JOIN SYS.VSYSTEXTS t0 ON t0.ID = ov.ID AND t0.SEQNO = 0\r\nINNER JOIN SYS.VSYSTEXTS t1 ON t1.ID = ov.ID AND t1.SEQNO = 1\r\nLEFT OUTER JOIN SYS.VSYSTABLECOMMENTS vc ON vc.SCHNAME = os.NAME AND vc.TVNAME = ov.NAME AND vc.TABLE_TYPE = 'VIEW' \r\nWHERE ov.TYPE$ = 'SCHOBJ' AND ov.VALID = 'Y' AND ov.SUBTYPE$ = 'VIEW';").AddParameter(schemaName).Read(r => new ViewInfo(r.GetString(1), r.GetInt32(0).ToString(), r.GetString(2), r.GetString(3), r.GetBoolean(4), r.GetNullableString(5)));

	/// <inheritdoc/>
	public AmicableResult<ColumnDataType> ResolveDataType(string description, bool isAutoInc, bool isNullable) => DamengColumnDataType.Parse(description, isAutoInc, isNullable);

	/// <inheritdoc/>
	public bool TryResolveColumnSymbol(string symbol, out string? alias, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out string? column)
	{
		// Split with a count of 2 cuts only at the first dot: t.id gives alias t and column id,
		// while a.b.c gives alias a and column b.c. Quotes stay in place, so t."id" yields the
		// column "id", which WrapSymbol keeps as is.
		string[] symbols = symbol.Split('.', 2);
		// A symbol without a dot is taken whole as the column, and that includes an empty string.
		if (symbols.Length == 1)
		{
			alias = null;
			column = symbol;
		}
		else
		{
			alias = symbols[0];
			column = symbols[1];
		}

		// There is no failure path. The out column is never null when this returns, which matches
		// the NotNullWhen(true) annotation.
		return true;
	}

	/// <inheritdoc/>
	public bool TryResolveTableSymbol(string symbol, out string? schema, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out string? table)
	{
		// Splits the same way as TryResolveColumnSymbol: app.Orders gives schema app and table
		// Orders, and output from BuildTableSymbol splits back into its two parts.
		string[] symbols = symbol.Split('.', 2);
		if (symbols.Length == 1)
		{
			schema = null;
			table = symbol;
		}
		else
		{
			schema = symbols[0];
			table = symbols[1];
		}

		// There is no failure path, so callers never receive false.
		return true;
	}
}
