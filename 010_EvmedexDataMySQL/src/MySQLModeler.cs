/*
 * Translates between a generic database model and MySQL. In one direction it writes a CREATE/ALTER
 * script from a DatabaseDefinition, and in the other it reads information_schema into info
 * records. The whole connected database is presented as one schema named "default", so schema
 * arguments are ignored throughout and schema names never reach generated SQL. LoadDatabaseInfo
 * parses the server version into _VersionLevel, and LoadTableColumnInfos reads that field to pick
 * its query. The version therefore has to be loaded on the same instance before columns, or the
 * pre-5.7 query is used. Symbol helpers quote names with backticks and split dotted symbols back
 * into parts.
 */
using Evmedex.Collections;
using Evmedex.Data.Modelling;
using System.Diagnostics.CodeAnalysis;
using System.Text;


namespace Evmedex.Data.MySQL;

/// <summary>
/// One instance serves both scripting and metadata loading. Its only mutable state is
/// _VersionLevel, which is overwritten on every LoadDatabaseInfo call.
/// </summary>
internal sealed class MySQLModeler : IModeler, ISchemasLoader, ISQLSymbolBuilder
{
    /// <summary>
    /// Server version packed as major * 100 + minor, e.g. "5.7.44" gives 507 and "8.0.36" gives
    /// 800. It stays 0 until LoadDatabaseInfo runs.
    /// </summary>
    private int _VersionLevel;
    public MySQLModeler(INamed provider)
    {
        Provider = provider;
    }

    public INamed Provider { get; }

    /// <summary>
    /// Returns null for a null or empty symbol, and returns the symbol unchanged when its first
    /// character is already a backtick. Only that first character is checked. Otherwise the name is
    /// wrapped, so "users" becomes "`users`".
    /// </summary>
    static string WrapSymbol(string symbol)
    {
        if (string.IsNullOrEmpty(symbol))
            return null;
        if (symbol[0] == '`')
            return symbol;
        return '`' + symbol + '`';
    }
    /// <summary>
    /// The alias is emitted as given and only the column is quoted: ("u", "id") gives "u.`id`",
    /// while a null or empty alias gives "`id`".
    /// </summary>
    public string BuildColumnSymbol(string? alias, string column)
    {
        if (string.IsNullOrEmpty(alias))
            return WrapSymbol(column);
        return alias + '.' + WrapSymbol(column);
    }



    /// <summary>
    /// Runs two passes over all schemas. Every CREATE TABLE is written first and every foreign key
    /// afterwards as ALTER TABLE. This lets a constraint refer to a table that appears later in the
    /// definition. Tables are written by bare name, without schema.
    /// </summary>
    public void BuildScript(DatabaseDefinition database, StringBuilder scriptBuilder)
    {
        foreach (SchemaDefinition schema in database.Schemas)
        {
            foreach (TableDefinition table in schema.Tables)
            {
                // Columns are emitted in ascending Index order, not in the order the collection
                // holds them.
                ColumnDefinition[] columns = table.Columns.OrderBy(c => c.Index).ToArray();
                bool hasPK = false;
                // IF NOT EXISTS lets the script run against a database where some tables already
                // exist, without failing on them.
                scriptBuilder.AppendFormat("CREATE TABLE IF NOT EXISTS `{0}` (", table.Name).AppendLine();
                // hasPK is known before the columns are written, so the last column can get a
                // trailing comma when a PRIMARY KEY clause will follow it.
                if (table.PrimaryKey != null && table.PrimaryKey.Members.Length > 0)
                    hasPK = true;

                for (int i = 0; i < columns.Length; i++)
                {
                    ColumnDefinition column = columns[i];
                    scriptBuilder.Append("\t`").Append(column.Name).Append("` ");
                    // An auto-increment column mapped to long becomes MySQL's serial type, which
                    // already implies NOT NULL and AUTO_INCREMENT. That is why the nullability and
                    // AUTO_INCREMENT suffixes are skipped for it.
                    if (column.DataType.IsAutoInc && column.DataType.Accessor.Map == typeof(long))
                        scriptBuilder.Append("serial");
                    else
                    {
                        scriptBuilder.Append(column.DataType.ToString());
                        // AUTO_INCREMENT is appended only inside the NOT NULL branch, so a
                        // nullable auto-increment column of another type is written with just
                        // NULL.
                        if (!column.DataType.IsNullable)
                        {
                            scriptBuilder.Append(" NOT NULL");
                            if (column.DataType.IsAutoInc)
                                scriptBuilder.Append(" AUTO_INCREMENT");
                        }
                        else
                            scriptBuilder.Append(" NULL");
                    }
                    // Single quotes in the comment are doubled so the text stays inside the SQL
                    // string literal, e.g. it's becomes 'it''s'.
                    if (!string.IsNullOrEmpty(column.Comment))
                        scriptBuilder.Append(" COMMENT '").Append(column.Comment.Replace("'", "''")).Append('\'');
                    // With three columns and no key, commas follow only the first two. With a key,
                    // the third column gets one too, because the PRIMARY KEY line comes next.
                    if (i < columns.Length - 1 || hasPK)
                        scriptBuilder.Append(',');
                    scriptBuilder.AppendLine();
                }

                if (hasPK)
                {
                    PrimaryKeyDefinition pKey = table.PrimaryKey!;
                    // The format string has no placeholder, so the clause is written as an unnamed
                    // PRIMARY KEY followed by the backticked member columns.
                    scriptBuilder.AppendFormat("\tPRIMARY KEY (", pKey.Name);
                    for (int i = 0; i < pKey.Members.Length; i++)
                    {
                        scriptBuilder.Append('`').Append(pKey.Members[i].Column.Name).Append('`');
                        if (i < pKey.Members.Length - 1)
                            scriptBuilder.Append(',');
                    }
                    scriptBuilder.Append(')').AppendLine();
                }
                // Closes the column list. A table comment is added as a COMMENT = table option,
                // with its quotes doubled.
                scriptBuilder.Append(')');
                if (!string.IsNullOrEmpty(table.Comment))
                    scriptBuilder.AppendFormat(" COMMENT = '{0}'", table.Comment.Replace("'", "''"));
                scriptBuilder.AppendLine(";");
            }
        }
        // Second pass, run only after every table has been created. Each relation becomes one
        // named FOREIGN KEY constraint on the table that owns it.
        foreach (SchemaDefinition schema in database.Schemas)
        {
            foreach (TableDefinition table in schema.Tables)
            {
                foreach (RelationDefinition relation in table.Relations)
                {
                    scriptBuilder.AppendFormat("ALTER TABLE `{0}` ADD CONSTRAINT `{1}` FOREIGN KEY (", table.Name, relation.Name);
                    // Referencing columns are comma-separated in array order. That order is paired
                    // position by position with the ReferenceTo list below.
                    for (int i = 0; i < relation.ReferenceFrom.Length; i++)
                    {
                        ColumnDefinition column = relation.ReferenceFrom[i];
                        scriptBuilder.Append('`').Append(column.Name).Append('`');
                        if (i < relation.ReferenceFrom.Length - 1)
                            scriptBuilder.Append(',');
                    }
                    // The referenced table is read from the first target column only, so an empty
                    // ReferenceTo array throws IndexOutOfRangeException here.
                    var reference = relation.ReferenceTo[0].Table;
                    scriptBuilder.AppendFormat(") REFERENCES `{0}` (", reference.Name);
                    for (int i = 0; i < relation.ReferenceTo.Length; i++)
                    {
                        ColumnDefinition column = relation.ReferenceTo[i];
                        scriptBuilder.Append('`').Append(column.Name).Append('`');
                        if (i < relation.ReferenceTo.Length - 1)
                            scriptBuilder.Append(',');
                    }
                    // MySQL keeps no comment on a foreign key, so a relation's comment is not written.
                    scriptBuilder.Append(')');
                    scriptBuilder.AppendLine(";");
                }
            }
        }
    }

    /// <summary>
    /// The schema argument is dropped because the model has a single schema; only the table name is
    /// quoted.
    /// </summary>
    public string BuildTableSymbol(string schema, string table)
    {
        return WrapSymbol(table);
    }

    /// <summary>
    /// Passes this modeler to CreateDatabaseInfo together with the session and handler to build the
    /// full definition.
    /// </summary>
    public DatabaseDefinition GetDatabaseInfo(ISQLSession session, IModellingHandler handler)
    {
        return this.CreateDatabaseInfo(this, session, handler);
    }

    /// <summary>
    /// Records the version text and the database's default character set as properties. As a side
    /// effect it sets _VersionLevel for later column loading. The session must be a MySQLSession,
    /// or the cast throws InvalidCastException.
    /// </summary>
    public DatabaseInfo LoadDatabaseInfo(ISQLSession session)
    {
        DatabaseInfo databaseInfo = new DatabaseInfo(session.DatabaseName, null);
        string versionText = ((MySQLSession)session).Connection.ServerVersion;
        _VersionLevel = 0;
        int versionCharIndex = 0;
        int[] versions = new int[2];
        int versionIndex = 0;
        // _VersionLevel is 0 throughout this loop, so the loop ends only at the end of the text or
        // at the second dot. For "8.0.36-log" it reads 8, then 0, and stops at the second dot.
        while (_VersionLevel < 100 && versionCharIndex < versionText.Length)
        {
            char character = versionText[versionCharIndex++];
            // Digits extend the current number and dots move to the next one. Any other character
            // is skipped without ending the current number.
            if (char.IsDigit(character))
                versions[versionIndex] = versions[versionIndex] * 10 + (character - '0');
            else if (character == '.')
            {
                ++versionIndex;
                if (versionIndex >= versions.Length)
                    break;
            }
        }
        // Only major and minor count, e.g. versions {5, 7} give 507. A text with no digits leaves
        // both parts 0.
        _VersionLevel = versions[0] * 100 + versions[1];
        databaseInfo.Properties.Add("version", versionText);
        // The default character set is read from information_schema.SCHEMATA for the session's
        // database name.
        string charSet = session.NewExecutor("""
            SELECT DEFAULT_CHARACTER_SET_NAME
            FROM information_schema.SCHEMATA WHERE CATALOG_NAME='def' AND SCHEMA_NAME={0};
            """)
            .AddParameter(session.DatabaseName)
            .ReadFirst(r => r.GetString(0));
        databaseInfo.Properties.Add("charSet", charSet);
        return databaseInfo;
    }

    /// <summary>
    /// MySQL has no schema level inside a database here, so exactly one schema named DEFAULT is
    /// yielded.
    /// </summary>
    public IEnumerable<SchemaInfo> LoadSchemaInfos(ISQLSession session)
    {
        yield return new SchemaInfo(DEFAULT, DEFAULT, null);
    }

    /// <summary>
    /// schemaName is ignored; the one fixed schema is returned.
    /// </summary>
    public SchemaInfo LoadSchemaInfo(ISQLSession session, string schemaName) => LoadSchemaInfos(session).First();

    /// <summary>
    /// Schema name stamped on every info record this class creates, and the only schema
    /// LoadSchemaInfos reports.
    /// </summary>
    static readonly string DEFAULT = "default";
    public IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session)
    {
        // Rows arrive ordered by table and ordinal. Rows whose ordinal matches the previous row of
        // the same table are dropped. This only holds while the ORDER BY stays.
        string lastTable = null;
        // Reset to -1 at each new table, so the first row of a table always passes, since ordinals
        // start at 1.
        int lastOrdinal = -1;
        var columns = new List<TableColumnInfo>();
        // Below level 507, i.e. before MySQL 5.7, the query selects NULL as DATETIME_PRECISION.
        // Otherwise it reads the real column. With _VersionLevel still 0 the older query is
        // chosen. Both queries keep the same column order, so the reader below serves either one.
        session.NewExecutor(_VersionLevel < 507 ? """
            SELECT DISTINCT T.TABLE_NAME,T.TABLE_TYPE,C.COLUMN_NAME,C.ORDINAL_POSITION
            ,C.COLUMN_DEFAULT,C.IS_NULLABLE,C.DATA_TYPE,C.CHARACTER_MAXIMUM_LENGTH,C.NUMERIC_SCALE,C.NUMERIC_PRECISION
            ,NULL AS DATETIME_PRECISION,C.COLUMN_TYPE,C.COLUMN_KEY,C.COLUMN_COMMENT,C.EXTRA FROM information_schema.COLUMNS C
            INNER JOIN information_schema.TABLES T ON T.TABLE_CATALOG=C.TABLE_CATALOG AND T.TABLE_SCHEMA=C.TABLE_SCHEMA AND T.TABLE_NAME=C.TABLE_NAME
            	AND T.TABLE_CATALOG='def' AND T.TABLE_SCHEMA={0} ORDER BY T.TABLE_NAME,C.ORDINAL_POSITION;
            """ : """
            SELECT DISTINCT T.TABLE_NAME,T.TABLE_TYPE,C.COLUMN_NAME,C.ORDINAL_POSITION
            ,C.COLUMN_DEFAULT,C.IS_NULLABLE,C.DATA_TYPE,C.CHARACTER_MAXIMUM_LENGTH,C.NUMERIC_SCALE,C.NUMERIC_PRECISION
            ,C.DATETIME_PRECISION,C.COLUMN_TYPE,C.COLUMN_KEY,C.COLUMN_COMMENT,C.EXTRA FROM information_schema.COLUMNS C
            INNER JOIN information_schema.TABLES T ON T.TABLE_CATALOG=C.TABLE_CATALOG AND T.TABLE_SCHEMA=C.TABLE_SCHEMA AND T.TABLE_NAME=C.TABLE_NAME
            	AND T.TABLE_CATALOG='def' AND T.TABLE_SCHEMA={0} ORDER BY T.TABLE_NAME,C.ORDINAL_POSITION;
            """)
            .AddParameter(session.DatabaseName)
            .Execute(r =>
            {
                string table = r.GetString(0);
                // Table names are compared ignoring case, so two names differing only in case
                // count as the same table for duplicate detection.
                if (!string.Equals(table, lastTable, StringComparison.OrdinalIgnoreCase))
                {
                    lastTable = table;
                    lastOrdinal = -1;
                }
                int ordinal = r.GetInt32(3);
                if (ordinal != lastOrdinal)
                {
                    lastOrdinal = ordinal;
                    string name = r.GetString(2);

                    // Data type, full column type and EXTRA are passed raw to Solve. EXTRA is
                    // where MySQL marks auto_increment.
                    string typename = r.GetNullableString(6);
                    string columnType = r.GetNullableString(11);
                    string extra = r.GetNullableString(14);
                    // IS_NULLABLE holds YES or NO and is read as a bool.
                    bool isNullable = r.GetForYesNo(5);
                    int? characterMaximumLength = (int?)r.GetNullableInt64(7);
                    int? numericScale = (int?)r.GetNullableInt64(8);
                    int? numericPrecision = (int?)r.GetNullableInt64(9);
                    int? datetimePrecision = (int?)r.GetNullableInt64(10);
                    // Lengths, scale and precisions are read as nullable Int64 and narrowed to
                    // int? before Solve combines them into one column type.
                    var columnDataType = MySQL.MySQLColumnDataType.Solve(typename, columnType, extra, isNullable, characterMaximumLength, numericScale, numericPrecision, datetimePrecision);
                    // The default value comes from COLUMN_DEFAULT and the comment from
                    // COLUMN_COMMENT. Both may be null.
                    columns.Add(new TableColumnInfo(DEFAULT, table, name, ordinal, columnDataType, r.GetNullableString(4), r.GetNullableString(13)));
                }
            });
        // The query has fully run and been buffered by this point, so the caller receives a
        // complete list, not a deferred sequence.
        return columns;
    }

    /// <summary>
    /// schemaName is ignored; the columns of the named table, in ordinal order.
    /// </summary>
    public IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session, string schemaName, string tableName)
        => LoadTableColumnInfos(session).Where(c => string.Equals(c.TableName, tableName, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// The column query covers views as well as tables.
    /// </summary>
    public IEnumerable<TableColumnInfo> LoadViewColumnInfos(ISQLSession session, string schemaName, string viewName)
        => LoadTableColumnInfos(session, schemaName, viewName);

    /// <summary>
    /// One TableFKeyInfo per constraint name. Column positions are the columns' ORDINAL_POSITION in
    /// the referencing and the referenced table, paired in key order.
    /// </summary>
    public IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session)
    {
        // Rows are ordered by table and then by position in the referenced key. GroupBy keeps that
        // order inside each group, so the two position arrays stay paired column by column.
        return session.NewExecutor("""
            SELECT C.CONSTRAINT_NAME,KC.TABLE_NAME,KC.COLUMN_NAME
            ,MC.ORDINAL_POSITION,RC.ORDINAL_POSITION,KC.REFERENCED_TABLE_NAME,KC.REFERENCED_COLUMN_NAME
            FROM information_schema.KEY_COLUMN_USAGE KC
            INNER JOIN information_schema.COLUMNS MC ON MC.TABLE_SCHEMA=KC.TABLE_SCHEMA AND MC.TABLE_NAME=KC.TABLE_NAME AND MC.COLUMN_NAME=KC.COLUMN_NAME
            INNER JOIN information_schema.COLUMNS RC ON RC.TABLE_SCHEMA=KC.REFERENCED_TABLE_SCHEMA AND RC.TABLE_NAME=KC.REFERENCED_TABLE_NAME AND RC.COLUMN_NAME=KC.REFERENCED_COLUMN_NAME
            INNER JOIN information_schema.TABLE_CONSTRAINTS C ON C.CONSTRAINT_CATALOG='def' AND C.CONSTRAINT_SCHEMA={0}
            	AND C.CONSTRAINT_CATALOG=KC.CONSTRAINT_CATALOG AND C.CONSTRAINT_SCHEMA=KC.CONSTRAINT_SCHEMA
            	AND C.CONSTRAINT_NAME=KC.CONSTRAINT_NAME AND C.CONSTRAINT_TYPE='FOREIGN KEY'
            ORDER BY C.TABLE_NAME,KC.POSITION_IN_UNIQUE_CONSTRAINT;
            """)
            .AddParameter(session.DatabaseName)
            .Read(r => new { FKName = r.GetString(0), MainTable = r.GetString(1), MainColumn = r.GetString(2), MainPosition = r.GetInt32(3), RefPosition = r.GetInt32(4), RefTable = r.GetString(5), RefColumn = r.GetString(6) })
            .GroupBy(f => f.FKName)
            .Select(g =>
            {
                // Table names come from the group's first row; every row of one constraint is
                // expected to share them.
                var first = g.First();
                int[] main = g.Select(f => f.MainPosition).ToArray();
                int[] refPositions = g.Select(f => f.RefPosition).ToArray();
                // Referencing and referenced positions both come from information_schema.COLUMNS
                // ORDINAL_POSITION, not from key order. The comment slot is null.
                return new TableFKeyInfo(DEFAULT, first.MainTable, g.Key, main, DEFAULT, first.RefTable, refPositions, null);
            });
    }

    /// <summary>
    /// Same query as the unfiltered overload, with the referencing table bound as the second
    /// parameter; schemaName is ignored.
    /// </summary>
    public IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session, string schemaName, string tableName)
    {
        return session.NewExecutor("""
            SELECT C.CONSTRAINT_NAME,KC.TABLE_NAME,KC.COLUMN_NAME
            ,MC.ORDINAL_POSITION,RC.ORDINAL_POSITION,KC.REFERENCED_TABLE_NAME,KC.REFERENCED_COLUMN_NAME
            FROM information_schema.KEY_COLUMN_USAGE KC
            INNER JOIN information_schema.COLUMNS MC ON MC.TABLE_SCHEMA=KC.TABLE_SCHEMA AND MC.TABLE_NAME=KC.TABLE_NAME AND MC.COLUMN_NAME=KC.COLUMN_NAME
            INNER JOIN information_schema.COLUMNS RC ON RC.TABLE_SCHEMA=KC.REFERENCED_TABLE_SCHEMA AND RC.TABLE_NAME=KC.REFERENCED_TABLE_NAME AND RC.COLUMN_NAME=KC.REFERENCED_COLUMN_NAME
            INNER JOIN information_schema.TABLE_CONSTRAINTS C ON C.CONSTRAINT_CATALOG='def' AND C.CONSTRAINT_SCHEMA={0}
            	AND C.CONSTRAINT_CATALOG=KC.CONSTRAINT_CATALOG AND C.CONSTRAINT_SCHEMA=KC.CONSTRAINT_SCHEMA
            	AND C.CONSTRAINT_NAME=KC.CONSTRAINT_NAME AND C.CONSTRAINT_TYPE='FOREIGN KEY' AND KC.TABLE_NAME={1}
            ORDER BY C.TABLE_NAME,KC.POSITION_IN_UNIQUE_CONSTRAINT;
            """)
            .AddParameter(session.DatabaseName)
            .AddParameter(tableName)
            .Read(r => new { FKName = r.GetString(0), MainTable = r.GetString(1), MainColumn = r.GetString(2), MainPosition = r.GetInt32(3), RefPosition = r.GetInt32(4), RefTable = r.GetString(5), RefColumn = r.GetString(6) })
            .GroupBy(f => f.FKName)
            .Select(g =>
            {
                var first = g.First();
                int[] main = g.Select(f => f.MainPosition).ToArray();
                int[] refPositions = g.Select(f => f.RefPosition).ToArray();
                return new TableFKeyInfo(DEFAULT, first.MainTable, g.Key, main, DEFAULT, first.RefTable, refPositions, null);
            });
    }

    /// <summary>
    /// Only BASE TABLE rows are returned, so views are excluded. The name fills both name slots of
    /// TableInfo, and TABLE_COMMENT may be null.
    /// </summary>
    public IEnumerable<TableInfo> LoadTableInfos(ISQLSession session)
    {
        return session.NewExecutor(
            """
            SELECT TABLE_NAME,TABLE_TYPE,TABLE_COMMENT
            FROM information_schema.TABLES WHERE TABLE_CATALOG = 'def' AND TABLE_TYPE = 'BASE TABLE' AND TABLE_SCHEMA = {0};
            """)
            .AddParameter(session.DatabaseName)
            .Read(r =>
            {
                string name = r.GetString(0);
                return new TableInfo(DEFAULT, name, name, r.GetNullableString(2));
            });
    }

    /// <summary>
    /// schemaName is ignored; this runs the same query as the overload above for the session's
    /// database.
    /// </summary>
    public IEnumerable<TableInfo> LoadTableInfos(ISQLSession session, string schemaName)
    {
        return session.NewExecutor(
            """
            SELECT TABLE_NAME,TABLE_TYPE,TABLE_COMMENT
            FROM information_schema.TABLES WHERE TABLE_CATALOG = 'def' AND TABLE_TYPE = 'BASE TABLE' AND TABLE_SCHEMA = {0};
            """)
            .AddParameter(session.DatabaseName)
            .Read(r =>
            {
                string name = r.GetString(0);
                return new TableInfo(DEFAULT, name, name, r.GetNullableString(2));
            });
    }

    /// <summary>
    /// schemaName is ignored; returns null when the table does not exist.
    /// </summary>
    public TableInfo? LoadTableInfo(ISQLSession session, string schemaName, string tableName)
        => LoadTableInfos(session).FirstOrDefault(t => string.Equals(t.Name, tableName, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// MySQL always names a primary key PRIMARY, so a per-table name is made as "PK_" + table.
    /// Positions are the key columns' ORDINAL_POSITION in the table, in key order.
    /// </summary>
    public IEnumerable<TablePKeyInfo> LoadTablePKeyInfos(ISQLSession session)
    {
        return session.NewExecutor("""
            SELECT PK.TABLE_NAME,C.COLUMN_NAME,TC.ORDINAL_POSITION
            FROM information_schema.TABLE_CONSTRAINTS PK
            INNER JOIN information_schema.TABLES T ON T.TABLE_CATALOG='def' AND T.TABLE_SCHEMA={0}
            	AND T.TABLE_CATALOG=PK.CONSTRAINT_CATALOG AND T.TABLE_SCHEMA=PK.TABLE_SCHEMA 
                AND T.TABLE_NAME=PK.TABLE_NAME AND PK.CONSTRAINT_TYPE='PRIMARY KEY'
            INNER JOIN information_schema.KEY_COLUMN_USAGE C ON C.CONSTRAINT_CATALOG=PK.CONSTRAINT_CATALOG
            	AND C.CONSTRAINT_NAME=PK.CONSTRAINT_NAME AND C.CONSTRAINT_SCHEMA=PK.CONSTRAINT_SCHEMA
            	AND C.TABLE_CATALOG=T.TABLE_CATALOG AND C.TABLE_SCHEMA=T.TABLE_SCHEMA AND C.TABLE_NAME=T.TABLE_NAME
            INNER JOIN information_schema.COLUMNS TC ON TC.TABLE_SCHEMA=C.TABLE_SCHEMA AND TC.TABLE_NAME=C.TABLE_NAME AND TC.COLUMN_NAME=C.COLUMN_NAME
            ORDER BY PK.TABLE_NAME,C.ORDINAL_POSITION;
            """)
            .AddParameter(session.DatabaseName)
            .Read(r => new { Table = r.GetString(0), Column = r.GetString(1), Position = r.GetInt32(2) })
            .GroupBy(k => k.Table)
            .Select(g => new TablePKeyInfo(DEFAULT, g.Key, "PK_" + g.Key, [.. g.Select(k => k.Position)], null));
    }

    /// <summary>
    /// Single-table form of LoadTablePKeyInfos. The table is bound as the second parameter, so only
    /// that table's key rows are read.
    /// </summary>
    public TablePKeyInfo? LoadTablePKeyInfo(ISQLSession session, string schemaName, string tableName)
    {
        var r = session.NewExecutor("""
            SELECT PK.TABLE_NAME,C.COLUMN_NAME,TC.ORDINAL_POSITION
            FROM information_schema.TABLE_CONSTRAINTS PK
            INNER JOIN information_schema.TABLES T ON T.TABLE_CATALOG='def' AND T.TABLE_SCHEMA={0}
            	AND T.TABLE_CATALOG=PK.CONSTRAINT_CATALOG AND T.TABLE_SCHEMA=PK.TABLE_SCHEMA 
                AND T.TABLE_NAME=PK.TABLE_NAME AND PK.CONSTRAINT_TYPE='PRIMARY KEY' AND PK.TABLE_NAME={1}
            INNER JOIN information_schema.KEY_COLUMN_USAGE C ON C.CONSTRAINT_CATALOG=PK.CONSTRAINT_CATALOG
            	AND C.CONSTRAINT_NAME=PK.CONSTRAINT_NAME AND C.CONSTRAINT_SCHEMA=PK.CONSTRAINT_SCHEMA
            	AND C.TABLE_CATALOG=T.TABLE_CATALOG AND C.TABLE_SCHEMA=T.TABLE_SCHEMA AND C.TABLE_NAME=T.TABLE_NAME
            INNER JOIN information_schema.COLUMNS TC ON TC.TABLE_SCHEMA=C.TABLE_SCHEMA AND TC.TABLE_NAME=C.TABLE_NAME AND TC.COLUMN_NAME=C.COLUMN_NAME
            ORDER BY PK.TABLE_NAME,C.ORDINAL_POSITION;
            """)
            .AddParameter(session.DatabaseName)
            .AddParameter(tableName)
            .Read(r => new { Table = r.GetString(0), Column = r.GetString(1), Position = r.GetInt32(2) });
        // No rows means the table has no primary key or does not exist in this database.
        if (r.Count == 0)
            return null;
        // The name is taken from the returned row, so the result carries the server's spelling
        // rather than the argument's.
        string table = r.First().Table;
        return new TablePKeyInfo(DEFAULT, table, "PK_" + table, [.. r.Select(k => k.Position)], null);
    }

    /// <summary>
    /// Works in two steps. First it lists the VIEW rows of the database, then it issues one SHOW
    /// CREATE VIEW per view. Column 1 of that result holds the CREATE statement, stored as the
    /// view's definition.
    /// </summary>
    public IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session)
    {
        var views = session.NewExecutor("""
            SELECT TABLE_NAME,TABLE_TYPE,TABLE_COMMENT
            FROM information_schema.TABLES WHERE TABLE_CATALOG = 'def' AND TABLE_TYPE = 'VIEW' AND TABLE_SCHEMA = {0};
            """)
            .AddParameter(session.DatabaseName)
            .Read(r =>
            {
                _ = r.GetString(0);
                return new { Name = r.GetString(0), Comment = r.GetNullableString(2) };
            });
        // Backticks inside a view name are doubled before it is placed in the quoted identifier,
        // e.g. a`b becomes `a``b`.
        var results = new List<ViewInfo>();
        foreach(var viewInfo in views)
            session.NewExecutor($"SHOW CREATE VIEW `{viewInfo.Name.Replace("`", "``")}`;")
                .Execute((Action<System.Data.Common.DbDataReader>)(r => results.Add(new ViewInfo(DEFAULT, viewInfo.Name, viewInfo.Name, r.GetString(1), false, viewInfo.Comment))));
        return results;
    }

    /// <summary>
    /// schemaName is ignored; all views of the session's database are returned.
    /// </summary>
    public IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session, string schemaName) => LoadViewInfos(session);

    /// <summary>
    /// schemaName is ignored; returns null when the view does not exist.
    /// </summary>
    public ViewInfo? LoadViewInfo(ISQLSession session, string schemaName, string viewName)
        => LoadViewInfos(session).FirstOrDefault(v => string.Equals(v.Name, viewName, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Parsing of a type description such as a MySQL column type string is left entirely to
    /// MySQLColumnDataType.Parse.
    /// </summary>
    public AmicableResult<ColumnDataType> ResolveDataType(string description, bool isAutoInc, bool isNullable)
    {
        return MySQLColumnDataType.Parse(description, isAutoInc, isNullable);
    }

    /// <summary>
    /// Splits at the first dot only and always succeeds. "u.id" gives alias "u" and column "id",
    /// "a.b.c" gives alias "a" and column "b.c", and "id" gives a null alias. Backticks are not
    /// stripped.
    /// </summary>
    public bool TryResolveColumnSymbol(string symbol, out string? alias, [NotNullWhen(true)] out string? column)
    {
        var result = symbol.Split('.', 2);
        if (result.Length == 1)
        {
            alias = null;
            column = symbol;
        }
        else
        {
            alias = result[0];
            column = result[1];
        }
        return true;
    }

    /// <summary>
    /// Always succeeds and never yields a schema. The whole symbol, quotes included, becomes the
    /// table name.
    /// </summary>
    public bool TryResolveTableSymbol(string symbol, out string? schema, [NotNullWhen(true)] out string? table)
    {
        schema = null;
        table = symbol;
        return true;
    }
}
