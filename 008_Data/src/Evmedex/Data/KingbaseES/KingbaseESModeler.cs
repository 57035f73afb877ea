/*
 * Reads KingbaseES catalog tables (pg_namespace, pg_class, pg_attribute, pg_constraint and related
 * ones) with SQL built from constant fragments, and turns each result row into schema, table,
 * view, column or key info objects. It also writes a DDL script back out from a
 * DatabaseDefinition. Each query is a shared select fragment plus a condition the calling method
 * adds, so the all-objects and single-object variants use one column layout and one row reader.
 * The schema, table, view and column queries leave out the system schemas in ExcludedSchemas, and
 * a null schema name falls back to "public". The symbol builders quote identifiers in double
 * quotes, and the resolvers split a dotted symbol at its first dot.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using Evmedex.Collections;
using Evmedex.Data.Modelling;
using Kdbndp;

namespace Evmedex.Data.KingbaseES;

/// <summary>
/// KingbaseES 数据库建模器：读取数据库、架构、表、视图、字段与键的结构信息，并可生成建库脚本。
/// </summary>
internal sealed class KingbaseESModeler : IModeler, ISchemasLoader, ISQLSymbolBuilder
{
    /// <summary>
    /// The parenthesized list is spliced into several queries as the operand of NOT IN, so it must
    /// stay a valid SQL list literal.
    /// </summary>
    private const string ExcludedSchemas = "('pg_catalog', 'information_schema', 'sys', 'sys_catalog', 'dbms_sql', 'dbms_job')";

    /// <summary>
    /// Ends with "WHERE " so callers can append their own condition. SchemaFilter then keeps only
    /// schemas that own at least one table ('r'), view ('v') or materialized view ('m').
    /// </summary>
    private const string SchemaSelect = "SELECT nspname,des.description FROM pg_namespace AS ns\nLEFT JOIN pg_description AS des ON des.objoid=ns.oid\nWHERE ";
    /// <summary>
    /// Carries the closing semicolon, so it must be the last fragment. LoadSchemaInfo puts its name
    /// test in front of it, joined with "AND".
    /// </summary>
    private const string SchemaFilter = "nspname NOT IN " + ExcludedSchemas + "\nAND ns.oid IN (SELECT relnamespace FROM pg_class WHERE relkind IN ('r', 'v', 'm'));";

    /// <summary>
    /// The column order (schema, name, description) is what ReadTableInfo reads by ordinal.
    /// objsubid=0 picks the comment on the relation itself rather than on one of its columns.
    /// Callers append the relkind test after WHERE.
    /// </summary>
    private const string TableSelect = "SELECT ns.nspname,t.relname,des.description\nFROM pg_class AS t INNER JOIN pg_namespace AS ns ON ns.oid=t.relnamespace AND ns.nspname NOT IN " + ExcludedSchemas
        + "\nLEFT OUTER JOIN pg_description AS des ON des.objoid=t.oid AND des.objsubid=0\nWHERE ";

    /// <summary>
    /// For a materialized view the definition comes from pg_matviews, and otherwise from pg_views.
    /// relkind is returned as column 3 so ReadViewInfo can tell the two kinds apart.
    /// </summary>
    private const string ViewSelect = "SELECT ns.nspname,t.relname,des.description,t.relkind\n, CASE WHEN mv.definition IS NOT NULL THEN mv.Definition ELSE v.Definition END AS Definition\n"
        + "FROM pg_class AS t INNER JOIN pg_namespace AS ns ON ns.oid=t.relnamespace AND ns.nspname NOT IN " + ExcludedSchemas
        + "\nLEFT OUTER JOIN pg_description AS des ON des.objoid=t.oid AND des.objsubid=0"
        + "\nLEFT OUTER JOIN pg_matviews AS mv ON mv.schemaname = ns.nspname AND mv.matviewname = t.relname"
        + "\nLEFT OUTER JOIN pg_views AS v ON v.schemaname = ns.nspname AND v.viewname = t.relname\nWHERE ";

    /// <summary>
    /// Stops mid-clause at "t.relkind ", so a caller must append a relkind test, such as "IN ('r',
    /// 'v', 'm')" or "='r' AND t.relname={1}", before ColumnNamespaceJoin. attnum&gt;0 drops system
    /// columns. For a domain type (typtype 'd') the type modifier is taken from the domain instead
    /// of the column.
    /// </summary>
    private const string ColumnSelect = "SELECT ns.nspname,t.relname,c.attname,c.attnum,c.attnotnull,c.attlen,cts.nspname,ct.typname\n"
        + ",CASE WHEN ct.typtype='d' THEN ct.typtypmod ELSE c.atttypmod END AS typmod ,pg_get_expr(def.adbin, t.oid) AS default\n"
        + ",CASE WHEN ind.indrelid IS NULL THEN FALSE ELSE TRUE END AS is_primary_key,des.description,t.relkind FROM pg_attribute AS c\n"
        + "INNER JOIN pg_type AS ct ON ct.oid=c.atttypid AND c.attnum>0\n"
        + "INNER JOIN pg_namespace AS cts ON cts.oid=ct.typnamespace\n"
        + "INNER JOIN pg_class AS t ON c.attrelid=t.oid AND t.relkind ";
    /// <summary>
    /// Ends in "AND ", so either a schema test ending in "AND " or ColumnTail's exclusion list must
    /// follow directly.
    /// </summary>
    private const string ColumnNamespaceJoin = "\nINNER JOIN pg_namespace AS ns ON ns.oid=t.relnamespace AND ";
    /// <summary>
    /// The pg_attrdef join only matches columns flagged atthasdef, and pg_get_expr in ColumnSelect
    /// renders that default as text. Rows come back sorted by schema, table and column number.
    /// </summary>
    private const string ColumnTail = "ns.nspname NOT IN " + ExcludedSchemas
        + "\nLEFT JOIN pg_index AS ind ON ind.indrelid=t.oid AND ind.indisprimary AND c.attnum=ANY(ind.indkey)"
        + "\nLEFT JOIN pg_description AS des On des.objoid=t.oid AND des.objsubid=c.attnum"
        + "\nLEFT JOIN pg_attrdef AS def ON def.adrelid=t.oid AND def.adnum=c.attnum AND c.atthasdef"
        + "\nORDER BY ns.nspname,t.relname,c.attnum;";

    /// <summary>
    /// Has no WHERE clause. Callers narrow it by appending "AND" conditions, which extend the ON
    /// clause of the last INNER JOIN and so filter the rows. conkey is a smallint array of column
    /// numbers.
    /// </summary>
    private const string PKeySelect = "SELECT mns.nspname,mt.relname,c.conname,c.conkey,des.description FROM pg_constraint AS c\n"
        + "INNER JOIN pg_class AS mt ON mt.oid=c.conrelid AND c.contype='p' INNER JOIN pg_namespace AS mns ON mns.oid=mt.relnamespace";
    /// <summary>
    /// Sorting by constraint oid gives the rows a stable order.
    /// </summary>
    private const string PKeyTail = "\nLEFT JOIN pg_description AS des ON des.objoid=c.oid AND des.objsubid=0 ORDER BY c.oid;";

    /// <summary>
    /// Column order: 0 name, 1 and 2 the referencing schema and table, 3 and 4 the referenced
    /// schema and table, 5 conkey, 6 confkey, 7 description. ReadFKeyInfo depends on these
    /// ordinals.
    /// </summary>
    private const string FKeySelect = "SELECT c.conname,mns.nspname AS mnsname,mt.relname AS mrelname\n"
        + ",rns.nspname AS rnsname,rt.relname AS rrelname,c.conkey,c.confkey,des.description FROM pg_constraint AS c\n"
        + "INNER JOIN pg_class AS mt ON mt.oid=c.conrelid AND c.contype='f' INNER JOIN pg_namespace AS mns ON mns.oid=mt.relnamespace\n"
        + "INNER JOIN pg_class AS rt ON rt.oid=c.confrelid INNER JOIN pg_namespace AS rns ON rns.oid=rt.relnamespace";
    private const string FKeyTail = "\nLEFT JOIN pg_description AS des ON des.objoid=c.oid AND des.objsubid=0 ORDER BY c.oid;";

    /// <summary>
    /// Exposed unchanged through Provider.
    /// </summary>
    private readonly KingbaseESSessionBuilderProvider _Provider;

    public KingbaseESModeler(KingbaseESSessionBuilderProvider provider)
    {
        _Provider = provider;
    }

    /// <summary>
    /// Returns the provider typed only as INamed.
    /// </summary>
    public INamed Provider => _Provider;

    /// <summary>
    /// Used wherever a caller passes a null schema name.
    /// </summary>
    private static string DefaultSchema => "public";

    /// <summary>
    /// conkey and confkey come back as smallint arrays. The reader must be a KdbndpDataReader or
    /// the cast throws InvalidCastException. A value that is not a short[] gives null through "as".
    /// </summary>
    private static short[] ReadColumnIndics(DbDataReader reader, int index)
    {
        return ((KdbndpDataReader)reader).GetValue(index) as short[];
    }

    /// <summary>
    /// A null or empty symbol throws ArgumentNullException. A symbol whose first character is a
    /// double quote is treated as already quoted and returned as is. Otherwise it is wrapped:
    /// orders becomes "orders".
    /// </summary>
    private static string WrapSymbol(string symbol)
    {
        if (string.IsNullOrEmpty(symbol))
        {
            throw new ArgumentNullException(nameof(symbol), "未指定符号名。");
        }
        if (symbol[0] == '"')
        {
            return symbol;
        }
        return "\"" + symbol + "\"";
    }

    /// <summary>
    /// Doubles single quotes so the text fits inside a '...' literal: it's becomes it''s. Every
    /// caller checks for null or empty first.
    /// </summary>
    private static string EscapeText(string text) => text.Replace("'", "''");

    /// <summary>
    /// Works in two passes over the schemas. The first creates the schemas, tables, primary keys
    /// and comments. The second adds all foreign keys, so every referenced table already exists by
    /// the time an ALTER TABLE ... FOREIGN KEY points at it.
    /// </summary>
    public void BuildScript(DatabaseDefinition database, StringBuilder scriptBuilder)
    {
        foreach (SchemaDefinition schema in database.Schemas)
        {
            scriptBuilder.AppendFormat("CREATE SCHEMA IF NOT EXISTS \"{0}\";", schema.Name).AppendLine();
            if (!string.IsNullOrEmpty(schema.Comment))
            {
                scriptBuilder.AppendFormat("COMMENT ON SCHEMA \"{0}\" IS '{1}';", schema.Name, EscapeText(schema.Comment)).AppendLine();
            }
            foreach (TableDefinition table in schema.Tables)
            {
                // Sorting by Index lists the columns in catalog order. The same sorted array is
                // reused later for the column comments.
                ColumnDefinition[] columns = table.Columns.OrderBy(c => c.Index).ToArray();
                scriptBuilder.AppendFormat("CREATE TABLE IF NOT EXISTS \"{0}\".\"{1}\" (", schema.Name, table.Name).AppendLine();
                for (int i = 0; i < columns.Length; i++)
                {
                    ColumnDefinition column = columns[i];
                    // Writes a comma before every column except the first, so the list has no
                    // trailing comma. Three columns give "a",\n"b",\n"c".
                    if (i > 0)
                    {
                        scriptBuilder.Append(',').AppendLine();
                    }
                    scriptBuilder.Append("\t\"").Append(column.Name).Append("\" ");
                    // Auto-increment columns are written as a serial type picked by the mapped CLR
                    // type: short gives smallserial, long gives bigserial, and anything else gives
                    // serial. These columns get no NULL or NOT NULL clause.
                    if (column.DataType.IsAutoInc)
                    {
                        if (column.DataType.Accessor.Map == typeof(short))
                        {
                            scriptBuilder.Append("smallserial");
                        }
                        else if (column.DataType.Accessor.Map == typeof(long))
                        {
                            scriptBuilder.Append("bigserial");
                        }
                        else
                        {
                            scriptBuilder.Append("serial");
                        }
                    }
                    else
                    {
                        scriptBuilder.Append(column.DataType.Name);
                        // A nullable column gets " NULL" and any other column gets " NOT NULL".
                        if (!column.DataType.IsNullable)
                        {
                            scriptBuilder.Append(" NOT");
                        }
                        scriptBuilder.Append(" NULL");
                    }
                    // The default text is appended unescaped, as the database returns it. A serial
                    // type brings its own sequence default, so an auto-increment column gets none.
                    if (!column.DataType.IsAutoInc && !string.IsNullOrEmpty(column.Default))
                    {
                        scriptBuilder.Append(" DEFAULT ").Append(column.Default);
                    }
                }
                // The key clause is written only when the key has at least one member. Its leading
                // comma continues the column list.
                if (table.PrimaryKey != null && table.PrimaryKey.Members.Length != 0)
                {
                    PrimaryKeyDefinition primaryKey = table.PrimaryKey;
                    scriptBuilder.Append(',').AppendLine();
                    scriptBuilder.AppendFormat("\tCONSTRAINT \"{0}\" PRIMARY KEY (", primaryKey.Name);
                    for (int i = 0; i < primaryKey.Members.Length; i++)
                    {
                        scriptBuilder.Append('"').Append(primaryKey.Members[i].Column.Name).Append('"');
                        if (i < primaryKey.Members.Length - 1)
                        {
                            scriptBuilder.Append(',');
                        }
                    }
                    // The key's closing parenthesis ends its line, and the ");" below then closes
                    // CREATE TABLE.
                    scriptBuilder.Append(')').AppendLine();
                }
                scriptBuilder.AppendLine(");");
                // Column comments come after CREATE TABLE because COMMENT ON COLUMN needs the
                // column to exist.
                foreach (ColumnDefinition column in columns)
                {
                    string comment = column.Comment;
                    if (!string.IsNullOrEmpty(comment))
                    {
                        scriptBuilder.AppendFormat("COMMENT ON COLUMN \"{0}\".\"{1}\".\"{2}\" IS '{3}';", schema.Name, table.Name, column.Name, EscapeText(comment)).AppendLine();
                    }
                }
                if (!string.IsNullOrEmpty(table.Comment))
                {
                    scriptBuilder.AppendFormat("COMMENT ON TABLE \"{0}\".\"{1}\" IS '{2}';", schema.Name, table.Name, EscapeText(table.Comment)).AppendLine();
                }
            }
        }
        // This second pass runs only after every table in every schema has been written.
        foreach (SchemaDefinition schema in database.Schemas)
        {
            foreach (TableDefinition table in schema.Tables)
            {
                foreach (RelationDefinition relation in table.Relations)
                {
                    scriptBuilder.AppendFormat("ALTER TABLE \"{0}\".\"{1}\" ADD CONSTRAINT \"{2}\" FOREIGN KEY (", schema.Name, table.Name, relation.Name);
                    for (int i = 0; i < relation.ReferenceFrom.Length; i++)
                    {
                        scriptBuilder.Append('"').Append(relation.ReferenceFrom[i].Name).Append('"');
                        if (i < relation.ReferenceFrom.Length - 1)
                        {
                            scriptBuilder.Append(',');
                        }
                    }
                    // The referenced table is read from the first target column only, so
                    // ReferenceTo must have at least one entry.
                    TableOrViewDefinition referenced = relation.ReferenceTo[0].Table;
                    scriptBuilder.AppendFormat(") REFERENCES \"{0}\".\"{1}\" (", referenced.Schema.Name, referenced.Name);
                    for (int i = 0; i < relation.ReferenceTo.Length; i++)
                    {
                        scriptBuilder.Append('"').Append(relation.ReferenceTo[i].Name).Append('"');
                        if (i < relation.ReferenceTo.Length - 1)
                        {
                            scriptBuilder.Append(',');
                        }
                    }
                    scriptBuilder.AppendLine(");");
                    if (!string.IsNullOrEmpty(relation.Comment))
                    {
                        // A constraint comment is written right after its ALTER TABLE, once the
                        // constraint exists.
                        scriptBuilder.AppendFormat("COMMENT ON CONSTRAINT \"{0}\" ON \"{1}\".\"{2}\" IS '{3}';", relation.Name, schema.Name, table.Name, EscapeText(relation.Comment)).AppendLine();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Loads every database's datctype into a dictionary keyed by name, then looks up the database
    /// of the current connection. The session must be a KingbaseESSession or the cast throws.
    /// </summary>
    public DatabaseInfo LoadDatabaseInfo(ISQLSession session)
    {
        Dictionary<string, string> charTypes = session.NewExecutor("SELECT datname,datctype FROM pg_database;")
            .Read(r => new { Name = r.GetString(0), CharType = r.GetString(1) })
            .ToDictionary(x => x.Name, x => x.CharType);
        string databaseName = ((KingbaseESSession)session).Connection.Database;
        DatabaseInfo info = new DatabaseInfo(databaseName, (string?)null);
        // A null version is stored as an empty string, so the "version" key is always present.
        // "charSet" is added only when the current database appears in pg_database.
        string? version = session.NewExecutor("SELECT version();").ReadScalar<string>();
        info.Properties.Add("version", version ?? string.Empty);
        if (charTypes.ContainsKey(databaseName))
        {
            info.Properties.Add("charSet", charTypes[databaseName]);
        }
        return info;
    }

    private static SchemaInfo ReadSchemaInfo(DbDataReader reader)
    {
        // The schema name is passed as both the name and the display text. The description may be
        // null.
        return new SchemaInfo(reader.GetString(0), reader.GetString(0), reader.GetNullableString(1));
    }

    public IEnumerable<SchemaInfo> LoadSchemaInfos(ISQLSession session)
    {
        return session.NewExecutor(SchemaSelect + SchemaFilter).Read(r => ReadSchemaInfo(r));
    }

    /// <summary>
    /// A null schemaName falls back to "public". The name test goes in front of SchemaFilter,
    /// joined with "AND".
    /// </summary>
    public SchemaInfo LoadSchemaInfo(ISQLSession session, string? schemaName)
    {
        return session.NewExecutor(SchemaSelect + "nspname={0} AND " + SchemaFilter)
            .AddParameter(schemaName ?? DefaultSchema)
            .ReadFirst(r => ReadSchemaInfo(r));
    }

    private static TableInfo ReadTableInfo(DbDataReader reader)
    {
        string name = reader.GetString(1);
        // The table name is used for both the name and the display text.
        return new TableInfo(reader.GetString(0), name, name, reader.GetNullableString(2));
    }

    public IEnumerable<TableInfo> LoadTableInfos(ISQLSession session)
    {
        return session.NewExecutor(TableSelect + "relkind ='r';").Read(r => ReadTableInfo(r));
    }

    public IEnumerable<TableInfo> LoadTableInfos(ISQLSession session, string schemaName)
    {
        return session.NewExecutor(TableSelect + "ns.nspname={0} AND relkind ='r';")
            .AddParameter(schemaName)
            .Read(r => ReadTableInfo(r));
    }

    public TableInfo LoadTableInfo(ISQLSession session, string? schemaName, string tableName)
    {
        return session.NewExecutor(TableSelect + "ns.nspname={0} AND t.relname={1} AND relkind ='r';")
            .AddParameter(schemaName ?? DefaultSchema)
            .AddParameter(tableName)
            .ReadFirst(r => ReadTableInfo(r));
    }

    private static ViewInfo ReadViewInfo(DbDataReader reader)
    {
        string name = reader.GetString(1);
        // relkind 'm' marks a materialized view. A 'v' row gives isMaterialized = false.
        bool isMaterialized = string.Equals(reader.GetChar(3).ToString(), "m", StringComparison.OrdinalIgnoreCase);
        return new ViewInfo(reader.GetString(0), name, name, reader.GetString(4), isMaterialized, reader.GetNullableString(2));
    }

    public IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session)
    {
        return session.NewExecutor(ViewSelect + "relkind IN ('v', 'm');").Read(r => ReadViewInfo(r));
    }

    public IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session, string schemaName)
    {
        return session.NewExecutor(ViewSelect + "ns.nspname={0} AND relkind IN ('v', 'm');")
            .AddParameter(schemaName)
            .Read(r => ReadViewInfo(r));
    }

    public ViewInfo LoadViewInfo(ISQLSession session, string? schemaName, string viewName)
    {
        return session.NewExecutor(ViewSelect + "ns.nspname={0} AND t.relname={1} AND relkind IN ('v', 'm');")
            .AddParameter(schemaName ?? DefaultSchema)
            .AddParameter(viewName)
            .ReadFirst(r => ReadViewInfo(r));
    }

    /// <summary>
    /// A default that starts with "nextval('", such as nextval('t_id_seq'::regclass), marks the
    /// column as auto-increment. attnotnull is inverted to get nullability.
    /// </summary>
    private static TableColumnInfo ReadColumnInfo(DbDataReader reader)
    {
        bool isAutoInc = false;
        if (!reader.IsDBNull(9) && reader.GetString(9).StartsWith("nextval('"))
        {
            isAutoInc = true;
        }
        bool isNullable = !reader.GetBoolean(4);
        string typeSchema = reader.GetString(6);
        string typeName = reader.GetString(7);
        // Types outside pg_catalog are qualified with their schema, so a domain mytype in schema s
        // becomes "s.mytype", while a built-in type stays bare, such as "int4". The type modifier
        // is passed as a delegate over column 8, not as a value.
        ColumnDataType dataType = KingbaseESColumnDataType.Parse(
            typeSchema == "pg_catalog" ? typeName : typeSchema + "." + typeName,
            isAutoInc,
            isNullable,
            () => reader.GetInt64(8));
        // attnum is read as Int16. Column 9 (default) and column 11 (description) may be null.
        return new TableColumnInfo(reader.GetString(0), reader.GetString(1), reader.GetString(2), reader.GetInt16(3), dataType,
            reader.GetNullableString(9), reader.GetNullableString(11));
    }

    public IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session)
    {
        // Covers tables, views and materialized views in all non-system schemas.
        return session.NewExecutor(ColumnSelect + "IN ('r', 'v', 'm')" + ColumnNamespaceJoin + ColumnTail)
            .Read(r => ReadColumnInfo(r));
    }

    public IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session, string? schemaName, string tableName)
    {
        // Placeholders are numbered, so {1} can appear before {0} while the AddParameter order
        // stays schema then table. The assembled SQL reads "...t.relkind ='r' AND t.relname={1}
        // ... ON ns.oid=t.relnamespace AND ns.nspname={0} AND ns.nspname NOT IN (...)". A system
        // schema name therefore returns no rows.
        return session.NewExecutor(ColumnSelect + "='r' AND t.relname={1}" + ColumnNamespaceJoin + "ns.nspname={0} AND " + ColumnTail)
            .AddParameter(schemaName ?? DefaultSchema)
            .AddParameter(tableName)
            .Read(r => ReadColumnInfo(r));
    }

    public IEnumerable<TableColumnInfo> LoadViewColumnInfos(ISQLSession session, string? schemaName, string viewName)
    {
        // Same as the table variant, but it matches views and materialized views instead of
        // ordinary tables.
        return session.NewExecutor(ColumnSelect + "IN ('v', 'm') AND t.relname={1}" + ColumnNamespaceJoin + "ns.nspname={0} AND " + ColumnTail)
            .AddParameter(schemaName ?? DefaultSchema)
            .AddParameter(viewName)
            .Read(r => ReadColumnInfo(r));
    }

    private static TablePKeyInfo ReadPKeyInfo(DbDataReader reader)
    {
        // Widens the smallint column numbers to int.
        return new TablePKeyInfo(reader.GetString(0), reader.GetString(1), reader.GetString(2),
            ReadColumnIndics(reader, 3).Select(x => (int)x).ToArray(),
            reader.GetNullableString(4));
    }

    public IEnumerable<TablePKeyInfo> LoadTablePKeyInfos(ISQLSession session)
    {
        return session.NewExecutor(PKeySelect + PKeyTail).Read(r => ReadPKeyInfo(r));
    }

    public TablePKeyInfo LoadTablePKeyInfo(ISQLSession session, string? schemaName, string tableName)
    {
        // Appended after the last INNER JOIN's ON clause, so the schema and table tests narrow the
        // join before PKeyTail adds the description and the ordering.
        return session.NewExecutor(PKeySelect + " AND mns.nspname={0} AND mt.relname={1}" + PKeyTail)
            .AddParameter(schemaName ?? DefaultSchema)
            .AddParameter(tableName)
            .ReadFirst(r => ReadPKeyInfo(r));
    }

    private static TableFKeyInfo ReadFKeyInfo(DbDataReader reader)
    {
        // Arguments go in this order: referencing schema, referencing table, constraint name, its
        // column numbers, then referenced schema, referenced table, their column numbers, and the
        // comment.
        return new TableFKeyInfo(reader.GetString(1), reader.GetString(2), reader.GetString(0),
            ReadColumnIndics(reader, 5).Select(x => (int)x).ToArray(),
            reader.GetString(3), reader.GetString(4),
            ReadColumnIndics(reader, 6).Select(x => (int)x).ToArray(),
            reader.GetNullableString(7));
    }

    public IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session)
    {
        return session.NewExecutor(FKeySelect + FKeyTail).Read(r => ReadFKeyInfo(r));
    }

    public IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session, string? schemaName, string tableName)
    {
        return session.NewExecutor(FKeySelect + " AND mns.nspname={0} AND mt.relname={1}" + FKeyTail)
            .AddParameter(schemaName ?? DefaultSchema)
            .AddParameter(tableName)
            .Read(r => ReadFKeyInfo(r));
    }

    /// <summary>
    /// Uses the Parse overload that takes no type-modifier reader.
    /// </summary>
    public AmicableResult<ColumnDataType> ResolveDataType(string description, bool isAutoInc, bool isNullable)
    {
        return KingbaseESColumnDataType.Parse(description, isAutoInc, isNullable);
    }

    /// <summary>
    /// Passes this instance twice, once in each of the two roles that CreateDatabaseInfo asks for.
    /// </summary>
    public DatabaseDefinition GetDatabaseInfo(ISQLSession session, IModellingHandler handler)
    {
        return ModellerExtension.CreateDatabaseInfo(this, this, session, handler);
    }

    /// <summary>
    /// A null or empty table throws. A null schema becomes "public", so ("public" omitted, "t")
    /// yields "public"."t". An explicitly empty schema yields just "t" in quotes.
    /// </summary>
    public string BuildTableSymbol(string? schema, string table)
    {
        if (string.IsNullOrEmpty(table))
        {
            throw new ArgumentNullException(nameof(table), "未指定数据表名。");
        }
        string schemaName = schema ?? DefaultSchema;
        if (string.IsNullOrEmpty(schemaName))
        {
            return WrapSymbol(table);
        }
        return WrapSymbol(schemaName) + "." + WrapSymbol(table);
    }

    /// <summary>
    /// The alias is not quoted. With alias t and column id the result is t."id".
    /// </summary>
    public string BuildColumnSymbol(string? alias, string column)
    {
        if (string.IsNullOrEmpty(alias))
        {
            return WrapSymbol(column);
        }
        return alias + "." + WrapSymbol(column);
    }

    /// <summary>
    /// Splits only at the first dot, so "t.a.b" gives alias t and column a.b. Quotes are kept in
    /// the parts, and the method returns true for every input.
    /// </summary>
    public bool TryResolveColumnSymbol(string symbol, out string? alias, [NotNullWhen(true)] out string? column)
    {
        string[] parts = symbol.Split(new[] { '.' }, 2);
        if (parts.Length == 1)
        {
            alias = null;
            column = symbol;
        }
        else
        {
            alias = parts[0];
            column = parts[1];
        }
        return true;
    }

    /// <summary>
    /// Same rule as for columns: "s.t" gives schema s and table t, and a symbol without a dot gives
    /// a null schema.
    /// </summary>
    public bool TryResolveTableSymbol(string symbol, out string? schema, [NotNullWhen(true)] out string? table)
    {
        string[] parts = symbol.Split(new[] { '.' }, 2);
        if (parts.Length == 1)
        {
            schema = null;
            table = symbol;
        }
        else
        {
            schema = parts[0];
            table = parts[1];
        }
        return true;
    }
}
