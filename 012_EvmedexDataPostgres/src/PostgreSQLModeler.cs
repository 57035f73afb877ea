/*
 * Converts between PostgreSQL catalog contents and the modelling layer: catalog queries become
 * info objects, and a DatabaseDefinition becomes a DDL script. Each loader builds SQL whose {0}
 * and {1} placeholders are filled, in order, by the AddParameter calls chained after NewExecutor,
 * then maps every row with Read or only the first with ReadFirst. BuildScript writes schemas,
 * tables and comments in one pass and foreign keys in a second. Greenplum handling links two
 * methods: LoadDatabaseInfo stores "gpversion" for Greenplum sessions, and BuildScript adds
 * storage and distribution clauses only when that property is present. The symbol methods quote
 * identifiers with double quotes and split dotted names.
 */
using Evmedex.Collections;
using Evmedex.Data.Modelling;
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Evmedex.Data.Postgres
{
    /// <summary>
    /// 表示一个 PostgreSQL 数据库建模器接口的实现。
    /// </summary>
    internal sealed partial class PostgreSQLModeler(INamed provider) : IModeler, ISchemasLoader, ISQLSymbolBuilder
    {
        #region Methods

        /// <summary>
        /// The cast requires an NpgsqlDataReader and throws InvalidCastException for any other
        /// reader; the as-conversion yields null when the value is not a smallint array, and
        /// callers treat that the same as DBNull.
        /// </summary>
        private static short[] ReadColumnIndics(DbDataReader reader, int index)
        {
            return ((NpgsqlDataReader)reader).GetValue(index) as short[];
        }

        #endregion

        #region IModeler members

        /// <summary>
        /// Substituted only where a method applies "?? DefaultSchema"; the schema-filtered list
        /// loaders pass their argument unchanged.
        /// </summary>
        private static string DefaultSchema => "public";

        public INamed Provider { get; } = provider;

        /// <summary>
        /// Output order: for each schema, its CREATE SCHEMA and comment, then each table's CREATE
        /// TABLE followed by its column and table comments; after all schemas, every foreign key as
        /// ALTER TABLE. Text is appended to the caller's builder, and nothing is cleared first.
        /// </summary>
        public void BuildScript(DatabaseDefinition database, StringBuilder scriptBuilder)
        {
            // Only the presence of "gpversion" counts here; its value is never read, so any
            // non-null version turns on the storage and distribution clauses.
            bool supportGreenplumOptions = false;
            if (database.Properties["gpversion"] is not null)
                supportGreenplumOptions = true;
            foreach (var schema in database.Schemas)
            {
                // IF NOT EXISTS lets the script run against a database that already has some of
                // these schemas or tables. Comment text has each single quote doubled so it stays
                // inside the SQL string literal.
                scriptBuilder.AppendFormat("CREATE SCHEMA IF NOT EXISTS \"{0}\";", schema.Name).AppendLine();
                if (!string.IsNullOrEmpty(schema.Comment))
                    scriptBuilder.AppendFormat("COMMENT ON SCHEMA \"{0}\" IS '{1}';", schema.Name, schema.Comment.Replace("'", "''")).AppendLine();
                foreach (var table in schema.Tables)
                {
                    // Sorting by Index fixes the column order in the DDL, and the distributed_keys
                    // lookup further down indexes this sorted array, so ordinal 1 means
                    // columns[0].
                    var columns = table.Columns.OrderBy(c => c.Index).ToArray();
                    scriptBuilder.AppendFormat("CREATE TABLE IF NOT EXISTS \"{0}\".\"{1}\" (", schema.Name, table.Name).AppendLine();
                    for (int i = 0; i < columns.Length; ++i)
                    {
                        var column = columns[i];
                        // The comma goes before every column except the first, so no trailing
                        // comma is left; the primary-key constraint writes its own leading comma.
                        if (i > 0)
                            scriptBuilder.Append(',').AppendLine();
                        scriptBuilder.Append("\t\"").Append(column.Name).Append("\" ");
                        // Auto-increment columns are written as serial pseudo-types, which already
                        // imply NOT NULL and their own sequence default; the nullability clause and
                        // a default are therefore emitted only for columns that are not
                        // auto-increment.
                        if (column.DataType.IsAutoInc)
                        {
                            // The serial width comes from the mapped CLR type: short gives
                            // smallserial, long gives bigserial, and any other type, int included,
                            // gives serial.
                            if (column.DataType.Accessor.Map == typeof(short))
                                scriptBuilder.Append("smallserial");
                            else if (column.DataType.Accessor.Map == typeof(long))
                                scriptBuilder.Append("bigserial");
                            else
                                scriptBuilder.Append("serial");
                        }
                        else
                        {
                            // Example: a nullable column "name" of type text yields "name" text
                            // NULL, and a non-nullable "qty" of type integer with Default "0"
                            // yields "qty" integer NOT NULL DEFAULT 0.
                            scriptBuilder.Append(column.DataType.Name);
                            if (!column.DataType.IsNullable)
                                scriptBuilder.Append(" NOT");
                            scriptBuilder.Append(" NULL");
                        }
                        // Default is appended verbatim as an SQL expression, the form pg_get_expr
                        // returns when loading, so it is not quoted or escaped here.
                        if (!column.DataType.IsAutoInc && !string.IsNullOrEmpty(column.Default))
                            scriptBuilder.Append(" DEFAULT ").Append(column.Default);
                    }
                    // The constraint is written only when there is at least one member. For
                    // example, a key named pk over id and code gives CONSTRAINT "pk" PRIMARY KEY
                    // ("id","code").
                    if (table.PrimaryKey != null && table.PrimaryKey.Members.Length > 0)
                    {
                        var key = table.PrimaryKey;
                        scriptBuilder.Append(',').AppendLine();
                        scriptBuilder.AppendFormat("\tCONSTRAINT \"{0}\" PRIMARY KEY (", key.Name);
                        for (int i = 0; i < key.Members.Length; ++i)
                        {
                            scriptBuilder.Append('"').Append(key.Members[i].Column.Name).Append('"');
                            if (i < key.Members.Length - 1)
                                scriptBuilder.Append(',');
                        }
                        scriptBuilder.Append(')').AppendLine();
                    }
                    // Without a primary key the last column line has no line break, so the closing
                    // parenthesis follows the column definition directly.
                    scriptBuilder.Append(')');
                    if (supportGreenplumOptions)
                    {
                        // The WITH clause needs both appendonly and orientation; if either is
                        // missing or empty, it is left out. Values are upper-cased, so "true" and
                        // "column" give WITH (APPENDONLY = TRUE, ORIENTATION = COLUMN), followed
                        // by a line break.
                        var appendonly = table.Properties["appendonly"];
                        var orientation = table.Properties["orientation"];
                        if (!string.IsNullOrEmpty(appendonly) && !string.IsNullOrEmpty(orientation))
                            scriptBuilder.Append(" WITH (APPENDONLY = ").Append(appendonly.ToUpper()).Append(", ORIENTATION = ").Append(orientation.ToUpper()).AppendLine(")");
                        // "r" gives DISTRIBUTED REPLICATED and "p" gives DISTRIBUTED BY the listed
                        // columns; a missing property or any other value adds no distribution
                        // clause.
                        switch (table.Properties["distributed_policy"])
                        {
                            case "r":
                                scriptBuilder.Append(" DISTRIBUTED REPLICATED");
                                break;
                            case "p":
                                // distributed_keys holds 1-based column ordinals separated by
                                // spaces. With sorted columns id, name and city, "1 3" gives
                                // DISTRIBUTED BY ("id","city"). A token that is not an integer
                                // makes int.Parse throw, and an ordinal outside the column count
                                // throws IndexOutOfRangeException.
                                scriptBuilder.Append(" DISTRIBUTED BY (\"").Append(string.Join("\",\"", table.Properties["distributed_keys"].Split(_DistributedKeysSplitter).Select(s => columns[int.Parse(s) - 1].Name))).Append("\")");
                                break;
                        }
                    }
                    // The semicolon comes after the optional WITH and DISTRIBUTED clauses, so they
                    // stay part of the CREATE TABLE statement.
                    scriptBuilder.AppendLine(";");
                    // COMMENT ON COLUMN can only run after the table exists, so column comments
                    // follow the CREATE TABLE statement.
                    foreach (var column in columns)
                    {
                        var comment = column.Comment;
                        if (!string.IsNullOrEmpty(comment))
                            scriptBuilder.AppendFormat("COMMENT ON COLUMN \"{0}\".\"{1}\".\"{2}\" IS '{3}';", schema.Name, table.Name, column.Name, comment.Replace("'", "''")).AppendLine();
                    }
                    if (!string.IsNullOrEmpty(table.Comment))
                        scriptBuilder.AppendFormat("COMMENT ON TABLE \"{0}\".\"{1}\" IS '{2}';", schema.Name, table.Name, table.Comment.Replace("'", "''")).AppendLine();
                }
            }
            // Foreign keys wait until every table in every schema has been created, so a
            // constraint can refer to a table that comes later in the model or lives in another
            // schema.
            foreach (var schema in database.Schemas)
            {
                foreach (var table in schema.Tables)
                {
                    foreach (var relation in table.Relations)
                    {
                        scriptBuilder.AppendFormat("ALTER TABLE \"{0}\".\"{1}\" ADD CONSTRAINT \"{2}\" FOREIGN KEY (", schema.Name, table.Name, relation.Name);
                        for (int i = 0; i < relation.ReferenceFrom.Length; ++i)
                        {
                            scriptBuilder.Append('"').Append(relation.ReferenceFrom[i].Name).Append('"');
                            if (i < relation.ReferenceFrom.Length - 1)
                                scriptBuilder.Append(',');
                        }
                        // The REFERENCES target is the table of the first referenced column.
                        // ReferenceFrom and ReferenceTo are written in array order, so position i
                        // of one pairs with position i of the other. An empty ReferenceTo throws
                        // here.
                        var refTable = relation.ReferenceTo[0].Table;
                        scriptBuilder.AppendFormat(") REFERENCES \"{0}\".\"{1}\" (", refTable.Schema.Name, refTable.Name);
                        for (int i = 0; i < relation.ReferenceTo.Length; ++i)
                        {
                            scriptBuilder.Append('"').Append(relation.ReferenceTo[i].Name).Append('"');
                            if (i < relation.ReferenceTo.Length - 1)
                                scriptBuilder.Append(',');
                        }
                        scriptBuilder.AppendLine(");");
                        // A constraint comment has to name the table that owns the constraint, so
                        // schema and table are given with the constraint name.
                        if (!string.IsNullOrEmpty(relation.Comment))
                            scriptBuilder.AppendFormat("COMMENT ON CONSTRAINT \"{0}\" ON \"{1}\".\"{2}\" IS '{3}';", relation.Name, schema.Name, table.Name, relation.Comment.Replace("'", "''")).AppendLine();
                    }
                }
            }
        }

        #endregion

        #region ISchemasLoader members

        /// <summary>
        /// Reads the ctype of every database into a map keyed by name, then looks up the
        /// connection's current database; the "charSet" property holds that datctype value. The
        /// cast to PostgreSQLSession throws for any other session type.
        /// </summary>
        public DatabaseInfo LoadDatabaseInfo(ISQLSession session)
        {
            var charmap = session.NewExecutor("SELECT datname,datctype FROM pg_database/* WHERE NOT datistemplate*/;").Read(r => new { Name = r.GetString(0), CharType = r.GetString(1) }).ToDictionary(x => x.Name, x => x.CharType);
            var psession = (PostgreSQLSession)session;
            var name = psession.Connection.Database;
            var result = new DatabaseInfo(name, default);
            result.Properties.Add("version", psession.Version);
            result.Properties.Add("charSet", charmap[name]);
            // This property is what BuildScript tests to decide whether to emit Greenplum table
            // options.
            if (psession.IsGreenplum)
                result.Properties.Add("gpversion", psession.GPVersion);
            return result;
        }

        /// <summary>
        /// A schema is listed only if it owns at least one table, view or materialized view
        /// (relkind r, v or m), and the two system schemas are excluded. The schema name fills both
        /// name arguments of SchemaInfo.
        /// </summary>
        public IEnumerable<SchemaInfo> LoadSchemaInfos(ISQLSession session)
            => session.NewExecutor("SELECT nspname,des.description FROM pg_namespace AS ns LEFT JOIN pg_description AS des ON des.objoid=ns.oid\r\nWHERE nspname NOT IN ('pg_catalog', 'information_schema') AND ns.oid IN (SELECT relnamespace FROM pg_class WHERE relkind IN ('r', 'v', 'm'));")
            .Read(r => new SchemaInfo(r.GetString(0), r.GetString(0), r.GetNullableString(1)));

        /// <summary>
        /// Uses the same filters as the list form, narrowed to a single name; a null schemaName is
        /// looked up as "public".
        /// </summary>
        public SchemaInfo? LoadSchemaInfo(ISQLSession session, string schemaName)
            => session.NewExecutor("SELECT nspname,des.description FROM pg_namespace AS ns LEFT JOIN pg_description AS des ON des.objoid=ns.oid\r\nWHERE nspname={0} AND nspname NOT IN ('pg_catalog', 'information_schema') AND ns.oid IN (SELECT relnamespace FROM pg_class WHERE relkind IN ('r', 'v', 'm'));")
            .AddParameter(schemaName ?? DefaultSchema).ReadFirst(r => new SchemaInfo(r.GetString(0), r.GetString(0), r.GetNullableString(1)));

        /// <summary>
        /// Both queries return only ordinary tables (relkind 'r'), and des.objsubid=0 keeps the
        /// table's own comment rather than column comments. The Greenplum query adds columns 3 to 7
        /// (storage, options, distribution policy, segment count and distribution key), and only
        /// that variant reads them.
        /// </summary>
        public IEnumerable<TableInfo> LoadTableInfos(ISQLSession session)
        {
            var isGreenplum = (session as PostgreSQLSession)!.IsGreenplum;
            var sql = isGreenplum ? "SELECT ns.nspname,t.relname,des.description\r\n,t.relstorage,t.reloptions,dist.policytype,dist.numsegments,dist.distkey\r\nFROM pg_class AS t INNER JOIN pg_namespace AS ns ON ns.oid=t.relnamespace AND ns.nspname NOT IN ('pg_catalog', 'information_schema')\r\nLEFT OUTER JOIN pg_description AS des ON des.objoid=t.oid AND des.objsubid=0 \r\nLEFT JOIN gp_distribution_policy AS dist ON dist.localoid = t.oid\r\nWHERE relkind = 'r';"
                : "SELECT ns.nspname,t.relname,des.description\r\nFROM pg_class AS t INNER JOIN pg_namespace AS ns ON ns.oid=t.relnamespace AND ns.nspname NOT IN ('pg_catalog', 'information_schema')\r\nLEFT OUTER JOIN pg_description AS des ON des.objoid=t.oid AND des.objsubid=0\r\nWHERE relkind ='r';";
            return session.NewExecutor(sql).Read(r =>
            {
                // These defaults are what non-Greenplum tables keep. NumberOfSegments is not set
                // here, so it stays at its initial value.
                var prop = new TableProperties
                {
                    Storage = TableStorage.Regular,
                    Options = [],
                    DistributionPolicy = default,
                    DistributionColumnIndics = [],
                };
                if (isGreenplum)
                {
                    // Each one-letter relstorage code maps to a storage kind; an unrecognised code
                    // falls back to Regular.
                    prop.Storage = r.GetChar(3) switch
                    {
                        'h' => TableStorage.Regular,
                        'a' => TableStorage.AppendOnly,
                        'c' => TableStorage.AppendOptimized,
                        'x' => TableStorage.External,
                        'f' => TableStorage.ForeignTable,
                        'v' => TableStorage.Virtual,
                        'm' => TableStorage.Materialized,
                        _ => TableStorage.Regular,
                    };
                    // reloptions is a text array whose elements look like appendonly=true. A null
                    // array gives an empty option set; otherwise the array goes to
                    // ParseTableOptions.
                    var options = r.IsDBNull(4) ? default : (string[])r.GetValue(4);
                    prop.Options = options is null ? [] : ParseTableOptions(options);
                    // The LEFT JOIN leaves policytype null for tables without a
                    // gp_distribution_policy row, and those keep the default policy; 'p' means
                    // Partitioned, and any other non-null code is treated as Replicated.
                    prop.DistributionPolicy = r.IsDBNull(5) ? default : (r.GetChar(5) == 'p' ? TableDistributionPolicy.Partitioned : TableDistributionPolicy.Replicated);
                    prop.NumberOfSegments = r.IsDBNull(6) ? default : r.GetInt32(6);
                    // distkey holds column attribute numbers read as smallints and widened to int;
                    // a null or non-smallint value leaves the empty array in place.
                    var indics = r.IsDBNull(7) ? default : ReadColumnIndics(r, 7);
                    if (indics is not null)
                        prop.DistributionColumnIndics = indics.Select(x => (int)x).ToArray();
                }
                // relname fills both name arguments of TableInfo, and CopyTo transfers the
                // collected Greenplum properties onto it.
                return prop.CopyTo(new TableInfo(r.GetString(0), r.GetString(1), r.GetString(1), r.GetNullableString(2)));
            });
        }

        /// <summary>
        /// Same mapping as the unfiltered overload with an added schema filter; schemaName is
        /// passed as given, with no "public" fallback.
        /// </summary>
        public IEnumerable<TableInfo> LoadTableInfos(ISQLSession session, string schemaName)
        {
            var isGreenplum = (session as PostgreSQLSession)!.IsGreenplum;
            var sql = isGreenplum ? "SELECT ns.nspname,t.relname,des.description\r\n,t.relstorage,t.reloptions,dist.policytype,dist.numsegments,dist.distkey\r\nFROM pg_class AS t INNER JOIN pg_namespace AS ns ON ns.oid=t.relnamespace AND ns.nspname NOT IN ('pg_catalog', 'information_schema')\r\nLEFT OUTER JOIN pg_description AS des ON des.objoid=t.oid AND des.objsubid=0 \r\nLEFT JOIN gp_distribution_policy AS dist ON dist.localoid = t.oid\r\nWHERE ns.nspname={0} AND relkind = 'r';"
                : "SELECT ns.nspname,t.relname,des.description\r\nFROM pg_class AS t INNER JOIN pg_namespace AS ns ON ns.oid=t.relnamespace AND ns.nspname NOT IN ('pg_catalog', 'information_schema')\r\nLEFT OUTER JOIN pg_description AS des ON des.objoid=t.oid AND des.objsubid=0\r\nWHERE ns.nspname={0} AND relkind ='r';";
            return session.NewExecutor(sql).AddParameter(schemaName).Read(r =>
            {
                var prop = new TableProperties
                {
                    Storage = TableStorage.Regular,
                    Options = [],
                    DistributionPolicy = default,
                    DistributionColumnIndics = [],
                };
                if (isGreenplum)
                {
                    prop.Storage = r.GetChar(3) switch
                    {
                        'h' => TableStorage.Regular,
                        'a' => TableStorage.AppendOnly,
                        'c' => TableStorage.AppendOptimized,
                        'x' => TableStorage.External,
                        'f' => TableStorage.ForeignTable,
                        'v' => TableStorage.Virtual,
                        'm' => TableStorage.Materialized,
                        _ => TableStorage.Regular,
                    };
                    var options = r.IsDBNull(4) ? default : (string[])r.GetValue(4);
                    prop.Options = options is null ? [] : ParseTableOptions(options);
                    prop.DistributionPolicy = r.IsDBNull(5) ? default : (r.GetChar(5) == 'p' ? TableDistributionPolicy.Partitioned : TableDistributionPolicy.Replicated);
                    prop.NumberOfSegments = r.IsDBNull(6) ? default : r.GetInt32(6);
                    var indics = r.IsDBNull(7) ? default : ReadColumnIndics(r, 7);
                    if (indics is not null)
                        prop.DistributionColumnIndics = indics.Select(x => (int)x).ToArray();
                }
                return prop.CopyTo(new TableInfo(r.GetString(0), r.GetString(1), r.GetString(1), r.GetNullableString(2)));
            });
        }

        /// <summary>
        /// Filters by schema and table name, with a null schema falling back to "public"; ReadFirst
        /// maps only the first matching row.
        /// </summary>
        public TableInfo? LoadTableInfo(ISQLSession session, string schemaName, string tableName)
        {
            var isGreenplum = (session as PostgreSQLSession)!.IsGreenplum;
            var sql = isGreenplum ? "SELECT ns.nspname,t.relname,des.description\r\n,t.relstorage,t.reloptions,dist.policytype,dist.numsegments,dist.distkey\r\nFROM pg_class AS t INNER JOIN pg_namespace AS ns ON ns.oid=t.relnamespace AND ns.nspname NOT IN ('pg_catalog', 'information_schema')\r\nLEFT OUTER JOIN pg_description AS des ON des.objoid=t.oid AND des.objsubid=0 \r\nLEFT JOIN gp_distribution_policy AS dist ON dist.localoid = t.oid\r\nWHERE ns.nspname={0} AND t.relname={1} AND relkind = 'r';"
                : "SELECT ns.nspname,t.relname,des.description\r\nFROM pg_class AS t INNER JOIN pg_namespace AS ns ON ns.oid=t.relnamespace AND ns.nspname NOT IN ('pg_catalog', 'information_schema')\r\nLEFT OUTER JOIN pg_description AS des ON des.objoid=t.oid AND des.objsubid=0\r\nWHERE ns.nspname={0} AND t.relname={1} AND relkind ='r';";
            return session.NewExecutor(sql).AddParameter(schemaName ?? DefaultSchema).AddParameter(tableName).ReadFirst(r =>
            {
                var prop = new TableProperties
                {
                    Storage = TableStorage.Regular,
                    Options = [],
                    DistributionPolicy = default,
                    DistributionColumnIndics = [],
                };
                if (isGreenplum)
                {
                    prop.Storage = r.GetChar(3) switch
                    {
                        'h' => TableStorage.Regular,
                        'a' => TableStorage.AppendOnly,
                        'c' => TableStorage.AppendOptimized,
                        'x' => TableStorage.External,
                        'f' => TableStorage.ForeignTable,
                        'v' => TableStorage.Virtual,
                        'm' => TableStorage.Materialized,
                        _ => TableStorage.Regular,
                    };
                    var options = r.IsDBNull(4) ? default : (string[])r.GetValue(4);
                    prop.Options = options is null ? [] : ParseTableOptions(options);
                    prop.DistributionPolicy = r.IsDBNull(5) ? default : (r.GetChar(5) == 'p' ? TableDistributionPolicy.Partitioned : TableDistributionPolicy.Replicated);
                    prop.NumberOfSegments = r.IsDBNull(6) ? default : r.GetInt32(6);
                    var indics = r.IsDBNull(7) ? default : ReadColumnIndics(r, 7);
                    if (indics is not null)
                        prop.DistributionColumnIndics = indics.Select(x => (int)x).ToArray();
                }
                return prop.CopyTo(new TableInfo(r.GetString(0), r.GetString(1), r.GetString(1), r.GetNullableString(2)));
            });
        }

        /// <summary>
        /// Returns plain views ('v') and materialized views ('m'). The definition comes from
        /// pg_matviews when it has one, otherwise from pg_views. Column 4 is that definition,
        /// relkind 'm' sets the materialized flag, and column 2 is the comment.
        /// </summary>
        public IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session)
            => session.NewExecutor("SELECT ns.nspname,t.relname,des.description,t.relkind\r\n, CASE WHEN mv.definition IS NOT NULL THEN mv.Definition ELSE v.Definition END AS Definition\r\nFROM pg_class AS t INNER JOIN pg_namespace AS ns ON ns.oid=t.relnamespace AND ns.nspname NOT IN ('pg_catalog', 'information_schema')\r\nLEFT OUTER JOIN pg_description AS des ON des.objoid=t.oid AND des.objsubid=0\r\nLEFT OUTER JOIN pg_matviews AS mv ON mv.schemaname = ns.nspname AND mv.matviewname = t.relname \r\nLEFT OUTER JOIN pg_views AS v ON v.schemaname = ns.nspname AND v.viewname = t.relname  \r\nWHERE relkind IN ('v', 'm');")
                .Read(r => new ViewInfo(r.GetString(0), r.GetString(1), r.GetString(1), r.GetNullableString(4), r.GetChar(3) == 'm', r.GetNullableString(2)));

        /// <summary>
        /// Same as the unfiltered overload with a schema filter; schemaName is passed without a
        /// "public" fallback.
        /// </summary>
        public IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session, string schemaName)
            => session.NewExecutor("SELECT ns.nspname,t.relname,des.description,t.relkind\r\n, CASE WHEN mv.definition IS NOT NULL THEN mv.Definition ELSE v.Definition END AS Definition\r\nFROM pg_class AS t INNER JOIN pg_namespace AS ns ON ns.oid=t.relnamespace AND ns.nspname NOT IN ('pg_catalog', 'information_schema')\r\nLEFT OUTER JOIN pg_description AS des ON des.objoid=t.oid AND des.objsubid=0\r\nLEFT OUTER JOIN pg_matviews AS mv ON mv.schemaname = ns.nspname AND mv.matviewname = t.relname \r\nLEFT OUTER JOIN pg_views AS v ON v.schemaname = ns.nspname AND v.viewname = t.relname  \r\nWHERE ns.nspname={0} AND relkind IN ('v', 'm');")
            .AddParameter(schemaName).Read(r => new ViewInfo(r.GetString(0), r.GetString(1), r.GetString(1), r.GetNullableString(4), r.GetChar(3) == 'm', r.GetNullableString(2)));

        /// <summary>
        /// A null schema is looked up as "public"; ReadFirst maps only the first matching row.
        /// </summary>
        public ViewInfo? LoadViewInfo(ISQLSession session, string schemaName, string viewName)
            => session.NewExecutor("SELECT ns.nspname,t.relname,des.description,t.relkind\r\n, CASE WHEN mv.definition IS NOT NULL THEN mv.Definition ELSE v.Definition END AS Definition\r\nFROM pg_class AS t INNER JOIN pg_namespace AS ns ON ns.oid=t.relnamespace AND ns.nspname NOT IN ('pg_catalog', 'information_schema')\r\nLEFT OUTER JOIN pg_description AS des ON des.objoid=t.oid AND des.objsubid=0\r\nLEFT OUTER JOIN pg_matviews AS mv ON mv.schemaname = ns.nspname AND mv.matviewname = t.relname \r\nLEFT OUTER JOIN pg_views AS v ON v.schemaname = ns.nspname AND v.viewname = t.relname  \r\nWHERE ns.nspname={0} AND t.relname={1} AND relkind IN ('v', 'm');")
            .AddParameter(schemaName ?? DefaultSchema).AddParameter(viewName).ReadFirst(r => new ViewInfo(r.GetString(0), r.GetString(1), r.GetString(1), r.GetNullableString(4), r.GetChar(3) == 'm', r.GetNullableString(2)));

        /// <summary>
        /// attnum&gt;0 leaves out system columns. For a domain type (typtype 'd') the domain's
        /// typmod is used instead of the column's. is_primary_key is true when the column's number
        /// appears in the primary index's indkey. Rows are ordered by schema, relation and attnum,
        /// and ReadColumnInfo maps each one.
        /// </summary>
        public IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session)
            => session.NewExecutor("SELECT ns.nspname,t.relname,c.attname,c.attnum,c.attnotnull,c.attlen,cts.nspname,ct.typname\r\n,CASE WHEN ct.typtype='d' THEN ct.typtypmod ELSE c.atttypmod END AS typmod ,pg_get_expr(def.adbin, t.oid) AS default\r\n,CASE WHEN ind.indrelid IS NULL THEN FALSE ELSE TRUE END AS is_primary_key,des.description,t.relkind FROM pg_attribute AS c\r\nINNER JOIN pg_type AS ct ON ct.oid=c.atttypid AND c.attnum>0\r\nINNER JOIN pg_namespace AS cts ON cts.oid=ct.typnamespace\r\nINNER JOIN pg_class AS t ON c.attrelid=t.oid AND t.relkind IN ('r', 'v', 'm')\r\nINNER JOIN pg_namespace AS ns ON ns.oid=t.relnamespace AND ns.nspname NOT IN ('pg_catalog', 'information_schema')\r\nLEFT JOIN pg_index AS ind ON ind.indrelid=t.oid AND ind.indisprimary AND c.attnum=ANY(ind.indkey)\r\nLEFT JOIN pg_description AS des On des.objoid=t.oid AND des.objsubid=c.attnum\r\nLEFT JOIN pg_attrdef AS def ON def.adrelid=t.oid AND def.adnum=c.attnum AND c.atthasdef\r\nORDER BY ns.nspname,t.relname,c.attnum;")
                .Read(r => ReadColumnInfo(r));

        /// <summary>
        /// Restricted to ordinary tables (relkind 'r') with the given schema and name, with a null
        /// schema falling back to "public".
        /// </summary>
        public IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session, string schemaName, string tableName)
            => session.NewExecutor("SELECT ns.nspname,t.relname,c.attname,c.attnum,c.attnotnull,c.attlen,cts.nspname,ct.typname\r\n,CASE WHEN ct.typtype='d' THEN ct.typtypmod ELSE c.atttypmod END AS typmod ,pg_get_expr(def.adbin, t.oid) AS default\r\n,CASE WHEN ind.indrelid IS NULL THEN FALSE ELSE TRUE END AS is_primary_key,des.description,t.relkind FROM pg_attribute AS c\r\nINNER JOIN pg_type AS ct ON ct.oid=c.atttypid AND c.attnum>0\r\nINNER JOIN pg_namespace AS cts ON cts.oid=ct.typnamespace\r\nINNER JOIN pg_class AS t ON c.attrelid=t.oid AND t.relkind ='r' AND t.relname={1}\r\nINNER JOIN pg_namespace AS ns ON ns.oid=t.relnamespace AND ns.nspname={0} AND ns.nspname NOT IN ('pg_catalog', 'information_schema')\r\nLEFT JOIN pg_index AS ind ON ind.indrelid=t.oid AND ind.indisprimary AND c.attnum=ANY(ind.indkey)\r\nLEFT JOIN pg_description AS des On des.objoid=t.oid AND des.objsubid=c.attnum\r\nLEFT JOIN pg_attrdef AS def ON def.adrelid=t.oid AND def.adnum=c.attnum AND c.atthasdef\r\nORDER BY ns.nspname,t.relname,c.attnum;")
            .AddParameter(schemaName ?? DefaultSchema).AddParameter(tableName).Read(r => ReadColumnInfo(r));

        /// <summary>
        /// Same column query restricted to views and materialized views, so is_primary_key will
        /// normally be false, because such relations have no primary index.
        /// </summary>
        public IEnumerable<TableColumnInfo> LoadViewColumnInfos(ISQLSession session, string schemaName, string viewName)
            => session.NewExecutor("SELECT ns.nspname,t.relname,c.attname,c.attnum,c.attnotnull,c.attlen,cts.nspname,ct.typname\r\n,CASE WHEN ct.typtype='d' THEN ct.typtypmod ELSE c.atttypmod END AS typmod ,pg_get_expr(def.adbin, t.oid) AS default\r\n,CASE WHEN ind.indrelid IS NULL THEN FALSE ELSE TRUE END AS is_primary_key,des.description,t.relkind FROM pg_attribute AS c\r\nINNER JOIN pg_type AS ct ON ct.oid=c.atttypid AND c.attnum>0\r\nINNER JOIN pg_namespace AS cts ON cts.oid=ct.typnamespace\r\nINNER JOIN pg_class AS t ON c.attrelid=t.oid AND t.relkind IN ('v', 'm') AND t.relname={1}\r\nINNER JOIN pg_namespace AS ns ON ns.oid=t.relnamespace AND ns.nspname={0} AND ns.nspname NOT IN ('pg_catalog', 'information_schema')\r\nLEFT JOIN pg_index AS ind ON ind.indrelid=t.oid AND ind.indisprimary AND c.attnum=ANY(ind.indkey)\r\nLEFT JOIN pg_description AS des On des.objoid=t.oid AND des.objsubid=c.attnum\r\nLEFT JOIN pg_attrdef AS def ON def.adrelid=t.oid AND def.adnum=c.attnum AND c.atthasdef\r\nORDER BY ns.nspname,t.relname,c.attnum;")
            .AddParameter(schemaName ?? DefaultSchema).AddParameter(viewName).Read(r => ReadColumnInfo(r));

        /// <summary>
        /// conkey is a smallint array of column attribute numbers, widened to int; a null conkey
        /// gives null. Rows are ordered by constraint oid.
        /// </summary>
        public IEnumerable<TablePKeyInfo> LoadTablePKeyInfos(ISQLSession session)
            => session.NewExecutor("SELECT mns.nspname,mt.relname,c.conname,c.conkey,des.description FROM pg_constraint AS c \r\nINNER JOIN pg_class AS mt ON mt.oid=c.conrelid AND c.contype='p' INNER JOIN pg_namespace AS mns ON mns.oid=mt.relnamespace \r\nLEFT JOIN pg_description AS des ON des.objoid=c.oid AND des.objsubid=0 ORDER BY c.oid;")
            .Read(r => new TablePKeyInfo(r.GetString(0), r.GetString(1), r.GetString(2), r.IsDBNull(3) ? null : (r.GetValue(3) as short[])!.Select(x => (int)x).ToArray(), r.GetNullableString(4)));

        /// <summary>
        /// The schema and table filters sit in the join conditions, with a null schema falling back
        /// to "public"; ReadFirst takes the first primary key found.
        /// </summary>
        public TablePKeyInfo? LoadTablePKeyInfo(ISQLSession session, string schemaName, string tableName)
            => session.NewExecutor("SELECT mns.nspname,mt.relname,c.conname,c.conkey,des.description FROM pg_constraint AS c \r\nINNER JOIN pg_class AS mt ON mt.oid=c.conrelid AND c.contype='p' INNER JOIN pg_namespace AS mns ON mns.oid=mt.relnamespace AND mns.nspname={0} AND mt.relname={1}\r\nLEFT JOIN pg_description AS des ON des.objoid=c.oid AND des.objsubid=0 ORDER BY c.oid;")
            .AddParameter(schemaName ?? DefaultSchema).AddParameter(tableName).ReadFirst(r => new TablePKeyInfo(r.GetString(0), r.GetString(1), r.GetString(2), r.IsDBNull(3) ? null : (r.GetValue(3) as short[])!.Select(x => (int)x).ToArray(), r.GetNullableString(4)));

        /// <summary>
        /// Column 0 is the constraint name but becomes the third argument. The argument order is:
        /// owning schema, owning table, name, owning column numbers, referenced schema, referenced
        /// table, referenced column numbers, comment.
        /// </summary>
        public IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session)
            => session.NewExecutor("SELECT c.conname,mns.nspname AS mnsname,mt.relname AS mrelname\r\n,rns.nspname AS rnsname,rt.relname AS rrelname,c.conkey,c.confkey,des.description FROM pg_constraint AS c \r\nINNER JOIN pg_class AS mt ON mt.oid=c.conrelid AND c.contype='f' INNER JOIN pg_namespace AS mns ON mns.oid=mt.relnamespace\r\nINNER JOIN pg_class AS rt ON rt.oid=c.confrelid INNER JOIN pg_namespace AS rns ON rns.oid=rt.relnamespace\r\nLEFT JOIN pg_description AS des ON des.objoid=c.oid AND des.objsubid=0 ORDER BY c.oid;")
            .Read(r => new TableFKeyInfo(r.GetString(1), r.GetString(2), r.GetString(0),
                r.IsDBNull(5) ? null : (r.GetValue(5) as short[])!.Select(x => (int)x).ToArray(), r.GetString(3), r.GetString(4),
                r.IsDBNull(6) ? null : (r.GetValue(6) as short[])!.Select(x => (int)x).ToArray()
                , r.GetNullableString(7)));

        /// <summary>
        /// The schema and table filter sits in the ON clause of the referenced-namespace join, but
        /// it tests mns and mt. Because all these joins are inner, it still keeps only constraints
        /// defined on the given table.
        /// </summary>
        public IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session, string schemaName, string tableName)
            => session.NewExecutor("SELECT c.conname,mns.nspname AS mnsname,mt.relname AS mrelname\r\n,rns.nspname AS rnsname,rt.relname AS rrelname,c.conkey,c.confkey,des.description FROM pg_constraint AS c \r\nINNER JOIN pg_class AS mt ON mt.oid=c.conrelid AND c.contype='f' INNER JOIN pg_namespace AS mns ON mns.oid=mt.relnamespace\r\nINNER JOIN pg_class AS rt ON rt.oid=c.confrelid INNER JOIN pg_namespace AS rns ON rns.oid=rt.relnamespace AND mns.nspname={0} AND mt.relname={1}\r\nLEFT JOIN pg_description AS des ON des.objoid=c.oid AND des.objsubid=0 ORDER BY c.oid;")
            .AddParameter(schemaName ?? DefaultSchema).AddParameter(tableName).Read(r => new TableFKeyInfo(r.GetString(1), r.GetString(2), r.GetString(0),
                r.IsDBNull(5) ? null : (r.GetValue(5) as short[])!.Select(x => (int)x).ToArray(), r.GetString(3), r.GetString(4),
                r.IsDBNull(6) ? null : (r.GetValue(6) as short[])!.Select(x => (int)x).ToArray()
                , r.GetNullableString(7)));

        /// <summary>
        /// Type parsing is delegated entirely to PostgreSQLColumnDataType.Parse with the
        /// auto-increment and nullability flags.
        /// </summary>
        public AmicableResult<ColumnDataType> ResolveDataType(string description, bool isAutoInc, bool isNullable)
            => PostgreSQLColumnDataType.Parse(description, isAutoInc, isNullable);

        #endregion

        #region ISQLSymbolBuilder Members

        /// <summary>
        /// This instance is passed twice, as both the modeler and the schema loader that
        /// CreateDatabaseInfo uses.
        /// </summary>
        public DatabaseDefinition GetDatabaseInfo(ISQLSession session, IModellingHandler handler)
            => ModellerExtension.CreateDatabaseInfo(this, this, session, handler);

        /// <summary>
        /// A symbol that already starts with a double quote is returned unchanged; otherwise it is
        /// wrapped, so orders becomes "orders". A null or empty symbol throws
        /// ArgumentNullException.
        /// </summary>
        private static string WrapSymbol(string symbol)
        {
            if (string.IsNullOrEmpty(symbol))
                throw new ArgumentNullException(nameof(symbol), "未指定符号名。");

            return symbol[0] == '\"' ? symbol : ('\"' + symbol + '\"');
        }

        /// <summary>
        /// A null schema becomes "public", but an empty schema string drops the qualifier. For
        /// example, (null, "orders") gives "public"."orders" and ("", "orders") gives "orders".
        /// </summary>
        public string BuildTableSymbol(string schema, string table)
        {
            if (string.IsNullOrEmpty(table))
                throw new ArgumentNullException(nameof(table), "未指定数据表名。");
            var sch = schema ?? DefaultSchema;
            if (string.IsNullOrEmpty(sch))
                return WrapSymbol(table);
            return WrapSymbol(sch) + '.' + WrapSymbol(table);
        }

        /// <summary>
        /// The alias is not quoted, only the column is: ("t", "id") gives t."id", and a null or
        /// empty alias gives just "id".
        /// </summary>
        public string BuildColumnSymbol(string? alias, string column)
        {
            if (string.IsNullOrEmpty(alias))
                return WrapSymbol(column);
            return alias + '.' + WrapSymbol(column);
        }

        /// <summary>
        /// Splits at the first dot only and keeps any quotes, and the method always returns true.
        /// For example, t."id" gives alias t and column "id", and a.b.c gives alias a and column
        /// b.c.
        /// </summary>
        public bool TryResolveColumnSymbol(string symbol, out string? alias, [NotNullWhen(true)] out string? column)
        {
            var elements = symbol.Split('.', 2);
            if (elements.Length == 1)
            {
                alias = null;
                column = symbol;
            }
            else
            {
                alias = elements[0];
                column = elements[1];
            }

            return true;
        }

        /// <summary>
        /// Splits at the first dot only and keeps any quotes, and the method always returns true:
        /// "public"."orders" gives schema "public" and table "orders".
        /// </summary>
        public bool TryResolveTableSymbol(string symbol, out string? schema, [NotNullWhen(true)] out string? table)
        {
            var elements = symbol.Split('.', 2);
            if (elements.Length == 1)
            {
                schema = null;
                table = symbol;
            }
            else
            {
                schema = elements[0];
                table = elements[1];
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Matches a whole braced list such as {appendonly=true,orientation=column},
        /// case-insensitively, with keys and values limited to letters and digits.
        /// </summary>
        private static readonly Regex _TableOptionsPattern = new("^\\{([0-9a-z]+)\\=([0-9a-z]+)(?:,([0-9a-z]+)\\=([0-9a-z]+))*\\}$", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
        /// <summary>
        /// Matches one key=value element such as appendonly=true; both sides must be letters or
        /// digits only.
        /// </summary>
        private static readonly Regex _TableOptionPattern = new("^([0-9a-z]+)\\=([0-9a-z]+)$", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
        /// <summary>
        /// Separator for the space-delimited distributed_keys ordinals that BuildScript parses.
        /// </summary>
        private static readonly char[] _DistributedKeysSplitter = [' '];
    }
}
