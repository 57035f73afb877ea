/*
 * Reads the structure of a SQL Server database from its catalog views, writes a T-SQL creation
 * script from a database model, and builds or splits bracketed table and column names. Each loader
 * runs one or two queries through an executor created by the session. The column loaders first
 * build a map from user-defined type names to their base system types, and LoadColumnDataType uses
 * that map to turn each reader row into a column type. GetDatabaseInfo passes this object to
 * CreateDatabaseInfo as the loader. BuildScript writes every schema and table before any foreign
 * key. Wherever a schema name is null, the fixed default schema is used instead.
 */
using Evmedex.Collections;
using Evmedex.Data.Modelling;
using System.Collections;
using System.Data.Common;
using System.Text;

namespace Evmedex.Data.SqlServer
{
    /// <summary>
    /// Acts as the modeler, the schema loader and the symbol builder for one provider. The only
    /// instance state is the provider passed to the primary constructor, so one instance can serve
    /// any number of sessions.
    /// </summary>
    internal sealed class SqlServerModeler(INamed provider) : IModeler, ISchemasLoader, ISQLSymbolBuilder
    {
        public INamed Provider { get; } = provider;

        /// <summary>
        /// Expects a row from one of the column queries below, with the type name at ordinal 2,
        /// max_length at 3, precision at 4, scale at 5, is_identity at 6 and is_nullable at 7. A
        /// user-defined alias type is first replaced by its base system type through customTypes.
        /// For example, an alias Phone based on nvarchar becomes "nvarchar" and takes the NVARCHAR
        /// arm.
        /// </summary>
        private ColumnDataType LoadColumnDataType(DbDataReader r, IDictionary<string, string> customTypes)
        {
            var ai = r.GetBoolean(6);
            var us = r.GetBoolean(7);
            // The type name comes through a LEFT OUTER JOIN on sys.types, so it can be null. A
            // null or empty name becomes string.Empty. Because the switch has no arm for an empty
            // name, it reaches the default arm and yields a custom type with an empty name.
            var sname = r.GetNullableString(2);
            if (string.IsNullOrEmpty(sname))
            {
                sname = string.Empty;
            }
            else if (customTypes.ContainsKey(sname))
            {
                sname = customTypes[sname];
            }
            // Length-bearing types receive sys.columns max_length exactly as read, as an Int16.
            // That value is a byte count: nvarchar(50) reads as 100, and a (max) type reads as -1.
            // Only the integer types receive the identity flag. Names without an arm, such as
            // table types, become custom types under their own name.
            return sname switch
            {
                "bigint" => SqlServerColumnDataType.BIGINT(ai, us),
                "binary" => SqlServerColumnDataType.BINARY(r.GetInt16(3), us),
                "bit" => SqlServerColumnDataType.BIT(us),
                "char" => SqlServerColumnDataType.CHAR(r.GetInt16(3), us),
                "date" => SqlServerColumnDataType.DATE(us),
                "datetime" => SqlServerColumnDataType.DATETIME(us),
                "datetime2" => SqlServerColumnDataType.DATETIME2(r.GetInt16(3), us),
                "datetimeoffset" => SqlServerColumnDataType.DATETIMEOFFSET(r.GetInt16(3), us),
                "decimal" => SqlServerColumnDataType.DECIMAL(r.GetByte(4), r.GetByte(5), us),
                "float" => SqlServerColumnDataType.FLOAT(us),
                "geography" => SqlServerColumnDataType.CUSTOM("geography", us),
                "geometry" => SqlServerColumnDataType.CUSTOM("geometry", us),
                "hierarchyid" => SqlServerColumnDataType.CUSTOM("hierarchyid", us),
                "image" => SqlServerColumnDataType.IMAGE(us),
                "int" => SqlServerColumnDataType.INT(ai, us),
                "money" => SqlServerColumnDataType.MONEY(us),
                "nchar" => SqlServerColumnDataType.NCHAR(r.GetInt16(3), us),
                "ntext" => SqlServerColumnDataType.NTEXT(us),
                "numeric" => SqlServerColumnDataType.NUMERIC(r.GetByte(4), r.GetByte(5), us),
                "nvarchar" => SqlServerColumnDataType.NVARCHAR(r.GetInt16(3), us),
                "real" => SqlServerColumnDataType.REAL(us),
                "smalldatetime" => SqlServerColumnDataType.SMALLDATETIME(us),
                "smallint" => SqlServerColumnDataType.SMALLINT(ai, us),
                "smallmoney" => SqlServerColumnDataType.SMALLMONEY(us),
                "sql_variant" => SqlServerColumnDataType.CUSTOM("sql_variant", us),
                "text" => SqlServerColumnDataType.TEXT(us),
                "time" => SqlServerColumnDataType.TIME(r.GetInt16(3), us),
                "timestamp" => SqlServerColumnDataType.TIMESTAMP(us),
                "tinyint" => SqlServerColumnDataType.TINYINT(ai, us),
                "uniqueidentifier" => SqlServerColumnDataType.UNIQUEIDENTIFIER(us),
                "varbinary" => SqlServerColumnDataType.VARBINARY(r.GetInt16(3), us),
                "varchar" => SqlServerColumnDataType.VARCHAR(r.GetInt16(3), us),
                "xml" => SqlServerColumnDataType.XML(us),
                _ => SqlServerColumnDataType.CUSTOM(sname, us),
            };
        }

        /// <summary>
        /// Used wherever a caller passes a null schema name, both in the loader queries and in
        /// BuildTableSymbol.
        /// </summary>
        private static string DefaultSchema => "pub";

        /// <summary>
        /// Passes this object to the CreateDatabaseInfo extension as the schema loader, together
        /// with the session and the handler.
        /// </summary>
        public DatabaseDefinition GetDatabaseInfo(ISQLSession session, IModellingHandler handler)
        {
            return this.CreateDatabaseInfo(this, session, handler);
        }

        /// <summary>
        /// Writes the script in two passes. The first pass writes a USE statement, then each schema
        /// under an IF NOT EXISTS guard, then each table with its column and table descriptions.
        /// The second pass adds every foreign key afterwards, because a constraint can only
        /// reference a table that already exists. GO separates the batches, because CREATE SCHEMA
        /// must be the only statement in its batch. It is run through sp_executesql inside the IF
        /// block for the same reason.
        /// </summary>
        public void BuildScript(DatabaseDefinition database, StringBuilder scriptBuilder)
        {
            if (!string.IsNullOrEmpty(database.Comment))
            {
                _ = scriptBuilder.AppendFormat("-- 创建数据库结构：{0}", database.Comment).AppendLine().AppendLine();
            }

            _ = scriptBuilder.AppendFormat("USE [{0}]", database.Name).AppendLine().AppendLine("GO").AppendLine();

            foreach (var schema in database.Schemas)
            {
                if (!string.IsNullOrEmpty(schema.Comment))
                {
                    _ = scriptBuilder.AppendFormat("-- 创建数据库架构：{0}", schema.Comment).AppendLine().AppendLine();
                }

                _ = scriptBuilder.AppendFormat("IF NOT EXISTS (SELECT * FROM sys.schemas WHERE name = N'{0}')", schema.Name).AppendLine().AppendLine("BEGIN");
                _ = scriptBuilder.AppendFormat("	EXEC sys.sp_executesql N'CREATE SCHEMA [{0}]'", schema.Name).AppendLine().AppendLine("END").AppendLine("GO").AppendLine();

                foreach (var table in schema.Tables)
                {
                    _ = scriptBuilder.AppendFormat("CREATE TABLE [{0}].[{1}] (", schema.Name, table.Name);

                    // Columns are written in ascending Index order, whatever order the model holds
                    // them in.
                    var columns = table.Columns.OrderBy(c => c.Index).ToArray();
                    // A primary key is written only when it has at least one member. A key object
                    // with no members produces no constraint line.
                    var hasKeyConstraint = false;
                    if (table.PrimaryKey is not null && 0 != table.PrimaryKey.Members.Length)
                    {
                        hasKeyConstraint = true;
                    }

                    for (var i = 0; i < columns.Length; i++)
                    {
                        var col = columns[i];
                        // The data type name is appended verbatim, so it must already be valid
                        // T-SQL, such as nvarchar(50).
                        _ = scriptBuilder.AppendLine().AppendFormat("	[{0}] {1}", col.Name, col.DataType.Name);

                        // An IDENTITY column gets no NULL, NOT NULL or DEFAULT clause, so SQL
                        // Server applies its own seed and increment of 1 and makes the column NOT
                        // NULL.
                        if (col.DataType.IsAutoInc)
                        {
                            _ = scriptBuilder.Append(" IDENTITY");
                        }
                        else
                        {
                            if (col.DataType.IsNullable)
                            {
                                _ = scriptBuilder.Append(" NULL");
                            }
                            else
                            {
                                _ = scriptBuilder.Append(" NOT NULL");
                            }

                            if (!string.IsNullOrEmpty(col.Default))
                            {
                                // The default text is appended unquoted. It must therefore already
                                // be a T-SQL expression, such as the ((0)) form that
                                // sys.default_constraints stores.
                                _ = scriptBuilder.Append(" DEFAULT ").Append(col.Default);
                            }
                        }

                        // A comma follows every column except the last one. When a primary key
                        // constraint follows, the last column gets a comma too. For example, two
                        // columns and a key give "[a] ...," then "[b] ...," then the CONSTRAINT
                        // line.
                        if (i < columns.Length - 1 || hasKeyConstraint)
                        {
                            _ = scriptBuilder.Append(',');
                        }
                    }

                    if (hasKeyConstraint)
                    {
                        var pk = table.PrimaryKey!;
                        // The constraint name is written without brackets, while the member
                        // columns are bracketed. A member with descending ordering gets DESC.
                        _ = scriptBuilder.AppendLine().AppendFormat("	CONSTRAINT {0} PRIMARY KEY (", pk.Name);
                        for (var i = 0; i < pk.Members.Length; i++)
                        {
                            _ = scriptBuilder.Append('[').Append(pk.Members[i].Column.Name).Append(']');
                            if (pk.Members[i].Ordering == Ordering.Descent)
                            {
                                _ = scriptBuilder.Append(" DESC");
                            }

                            if (i < pk.Members.Length - 1)
                            {
                                _ = scriptBuilder.Append(',');
                            }
                        }

                        _ = scriptBuilder.Append(')');
                    }

                    // Closes the column list and ends the CREATE TABLE batch, so the extended
                    // properties below can refer to the new table.
                    _ = scriptBuilder.AppendLine().Append(')').AppendLine().AppendLine("GO").AppendLine();

                    // Descriptions are stored as MS_Description extended properties. They can only
                    // be added after the table exists, so they follow its GO. The comment text is
                    // put inside N'...' with its quotes doubled.
                    foreach (var col in columns)
                    {
                        if (!string.IsNullOrEmpty(col.Comment))
                        {
                            _ = scriptBuilder
                                .Append("EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'")
                                .Append(col.Comment.Replace("'", "''"))
                                .Append("' , @level0type=N'SCHEMA',@level0name=N'")
                                .Append(schema.Name)
                                .Append("', @level1type=N'TABLE',@level1name=N'")
                                .Append(table.Name)
                                .Append("', @level2type=N'COLUMN',@level2name=N'")
                                .Append(col.Name)
                                .Append('\'')
                                .AppendLine().AppendLine("GO");
                        }
                    }

                    if (!string.IsNullOrEmpty(table.Comment))
                    {
                        _ = scriptBuilder
                                .Append("EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'")
                                .Append(table.Comment.Replace("'", "''"))
                                .Append("' , @level0type=N'SCHEMA',@level0name=N'")
                                .Append(schema.Name)
                                .Append("', @level1type=N'TABLE',@level1name=N'")
                                .Append(table.Name)
                                .Append('\'')
                                .AppendLine().AppendLine("GO");
                    }

                    // Separates one table's block from the next with a blank line.
                    _ = scriptBuilder.AppendLine();
                }
            }

            // This second loop runs only after every table of every schema has been written. A
            // foreign key can therefore point at a table that comes later in the model.
            foreach (var schema in database.Schemas)
            {
                foreach (var table in schema.Tables)
                {
                    foreach (var rel in table.Relations)
                    {
                        if (!string.IsNullOrEmpty(rel.Comment))
                        {
                            _ = scriptBuilder.AppendFormat("-- 外键: {0}", rel.Comment).AppendLine();
                        }

                        // The referenced table is taken from the first referenced column, so each
                        // relation needs at least one entry in ReferenceTo. The referenced table's
                        // own schema name is used, which lets a key cross schemas.
                        var rTable = rel.ReferenceTo[0].Table;
                        var name = rel.Symbol;
                        // When no symbol is set, the name is built from the two table names. A
                        // relation from Order to Customer becomes FK_Order_Customer.
                        if (string.IsNullOrEmpty(name))
                        {
                            name = string.Format("FK_{0}_{1}", table.Name, rTable.Name);
                        }

                        _ = scriptBuilder.AppendFormat("ALTER TABLE [{0}].[{1}] WITH CHECK ADD CONSTRAINT [{2}] FOREIGN KEY (", schema.Name, table.Name, name);
                        // The referencing columns pair up with the referenced columns below by
                        // position. Both lists are written in their stored order, so they must
                        // have the same length and order.
                        for (var i = 0; i < rel.ReferenceFrom.Length; i++)
                        {
                            _ = scriptBuilder.AppendFormat("[{0}]", rel.ReferenceFrom[i].Name);
                            if (i < rel.ReferenceFrom.Length - 1)
                            {
                                _ = scriptBuilder.Append(',');
                            }
                        }
                        _ = scriptBuilder.AppendFormat(") REFERENCES [{0}].[{1}] (", rTable.Schema.Name, rTable.Name);

                        for (var i = 0; i < rel.ReferenceTo.Length; i++)
                        {
                            _ = scriptBuilder.AppendFormat("[{0}]", rel.ReferenceTo[i].Name);
                            if (i < rel.ReferenceTo.Length - 1)
                            {
                                _ = scriptBuilder.Append(',');
                            }
                        }

                        _ = scriptBuilder.Append(')').AppendLine().AppendLine("GO");
                        // WITH CHECK validates existing rows when the key is added. The following
                        // CHECK CONSTRAINT statement leaves the constraint enabled.
                        _ = scriptBuilder.AppendFormat("ALTER TABLE [{0}].[{1}] CHECK CONSTRAINT [{2}]", schema.Name, table.Name, name).AppendLine().AppendLine("GO");
                    }
                }
            }
        }

        /// <summary>
        /// INFORMATION_SCHEMA.TABLES covers only the current database, so the IN filter keeps that
        /// database's row. Only the name column is read. The session must be a SqlServerSession,
        /// because the cast that reads its Version throws InvalidCastException for any other
        /// session type.
        /// </summary>
        public DatabaseInfo LoadDatabaseInfo(ISQLSession session)
        {
            var info = session
                .NewExecutor("-- 数据库\r\nSELECT name,database_id,create_date,compatibility_level,collation_name FROM sys.databases \r\nWHERE name IN (SELECT TABLE_CATALOG FROM INFORMATION_SCHEMA.TABLES)")
                .ReadFirst(r => new DatabaseInfo(r.GetString(0), null));
            info.Properties.Add("version", ((SqlServerSession)session).Version);
            return info;
        }

        /// <summary>
        /// The INNER JOIN on sys.tables gives one row per table, so only schemas that contain at
        /// least one table appear, and DISTINCT folds them to one row each. The schema id is passed
        /// as the id string. The description is null when the schema has no MS_Description
        /// property.
        /// </summary>
        public IEnumerable<SchemaInfo> LoadSchemaInfos(ISQLSession session)
        {
            return session.NewExecutor(@"-- 架构
SELECT DISTINCT s.schema_id,s.name,E.value [desc] FROM sys.tables T INNER JOIN sys.schemas S ON S.schema_id = T.schema_id
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=S.schema_id AND E.minor_id=0 AND E.name=N'MS_Description'")
            .Read(r => new SchemaInfo(r.GetInt32(0).ToString(), r.GetString(1), r.GetNullableString(2)));
        }

        /// <summary>
        /// Uses the same query as LoadSchemaInfos but keeps only the named schema. The {0}
        /// placeholder takes the value of the AddParameter call, which falls back to the default
        /// schema when the name is null.
        /// </summary>
        public SchemaInfo LoadSchemaInfo(ISQLSession session, string schemaName)
        {
            return session.NewExecutor(@"-- 架构
SELECT DISTINCT s.schema_id,s.name,E.value [desc] FROM sys.tables T INNER JOIN sys.schemas S ON S.schema_id = T.schema_id
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=S.schema_id AND E.minor_id=0 AND E.name=N'MS_Description'
WHERE s.name={0}")
            .AddParameter(schemaName ?? DefaultSchema)
            .ReadFirst(r => new SchemaInfo(r.GetInt32(0).ToString(), r.GetString(1), r.GetNullableString(2)));
        }

        /// <summary>
        /// minor_id=0 with class 1 keeps only the property set on the table itself, not the
        /// properties set on its columns. The table's object_id becomes the id string and the
        /// description argument comes from ordinal 3. The constructor takes the schema first, then
        /// the id, then the name.
        /// </summary>
        public IEnumerable<TableInfo> LoadTableInfos(ISQLSession session)
        {
            return session
                .NewExecutor(@"-- 表格
SELECT S.name [schema],T.name [table],object_id,E.value [desc] FROM sys.tables T INNER JOIN sys.schemas S ON S.schema_id=T.schema_id
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=T.object_id AND E.minor_id=0 AND E.name=N'MS_Description' AND E.class=1 AND E.class_desc=N'OBJECT_OR_COLUMN'")
                .Read(r => new TableInfo(r.GetString(0), r.GetInt32(2).ToString(), r.GetString(1), r.GetNullableString(3)));
        }

        /// <summary>
        /// Uses the same query as LoadTableInfos, filtered to one schema, with a null schema name
        /// replaced by the default.
        /// </summary>
        public IEnumerable<TableInfo> LoadTableInfos(ISQLSession session, string schemaName)
        {
            return session
                .NewExecutor(@"-- 表格
SELECT S.name [schema],T.name [table],object_id,E.value [desc] FROM sys.tables T INNER JOIN sys.schemas S ON S.schema_id=T.schema_id
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=T.object_id AND E.minor_id=0 AND E.name=N'MS_Description' AND E.class=1 AND E.class_desc=N'OBJECT_OR_COLUMN'
WHERE S.name={0}")
                .AddParameter(schemaName ?? DefaultSchema)
                .Read(r => new TableInfo(r.GetString(0), r.GetInt32(2).ToString(), r.GetString(1), r.GetNullableString(3)));
        }

        /// <summary>
        /// The schema and table names fill {0} and {1} in the order the two AddParameter calls are
        /// made.
        /// </summary>
        public TableInfo LoadTableInfo(ISQLSession session, string schemaName, string tableName)
        {
            return session
                .NewExecutor(@"-- 表格
SELECT S.name [schema],T.name [table],object_id,E.value [desc] FROM sys.tables T INNER JOIN sys.schemas S ON S.schema_id=T.schema_id
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=T.object_id AND E.minor_id=0 AND E.name=N'MS_Description' AND E.class=1 AND E.class_desc=N'OBJECT_OR_COLUMN'
WHERE S.name={0} AND T.name={1}")
                .AddParameter(schemaName ?? DefaultSchema)
                .AddParameter(tableName)
                .ReadFirst(r => new TableInfo(r.GetString(0), r.GetInt32(2).ToString(), r.GetString(1), r.GetNullableString(3)));
        }

        /// <summary>
        /// The view body comes from OBJECT_DEFINITION on the view's object id, empty for an
        /// encrypted view. Every view is created with the flag passed as false.
        /// </summary>
        public IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session)
        {
            // The view body at ordinal 3 can be null, for example for an encrypted view. In that
            // case it is replaced by an empty string, so ViewInfo never receives a null
            // definition.
            return session.NewExecutor(@"-- 视图
SELECT S.name,V.name,V.object_id,OBJECT_DEFINITION (V.object_id) AS ViewDefinition,E.value [desc] FROM sys.views V
INNER JOIN sys.schemas S ON S.schema_id = V.schema_id
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=V.object_id AND E.minor_id=0 AND E.name=N'MS_Description' AND E.class=1 AND E.class_desc=N'OBJECT_OR_COLUMN'")
                .Read(r => new ViewInfo(r.GetString(0), r.GetInt32(2).ToString(), r.GetString(1), r.GetNullableString(3) ?? string.Empty, false, r.GetNullableString(4)));
        }

        /// <summary>
        /// Here the schema filter sits in the INNER JOIN rather than in a WHERE clause, which has
        /// the same effect for an inner join.
        /// </summary>
        public IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session, string schemaName)
        {
            return session
                .NewExecutor(@"-- 视图
SELECT S.name,V.name,V.object_id,OBJECT_DEFINITION (V.object_id) AS ViewDefinition,E.value [desc] FROM sys.views V
INNER JOIN sys.schemas S ON S.schema_id = V.schema_id AND S.name={0}
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=V.object_id AND E.minor_id=0 AND E.name=N'MS_Description' AND E.class=1 AND E.class_desc=N'OBJECT_OR_COLUMN'")
                .AddParameter(schemaName ?? DefaultSchema)
                .Read(r => new ViewInfo(r.GetString(0), r.GetInt32(2).ToString(), r.GetString(1), r.GetNullableString(3) ?? string.Empty, false, r.GetNullableString(4)));
        }

        /// <summary>
        /// Both names are matched inside the join, so a view that does not exist in that schema
        /// yields no row.
        /// </summary>
        public ViewInfo LoadViewInfo(ISQLSession session, string schemaName, string viewName)
        {
            return session.NewExecutor(@"-- 视图
SELECT S.name,V.name,V.object_id,OBJECT_DEFINITION (V.object_id) AS ViewDefinition,E.value [desc] FROM sys.views V
INNER JOIN sys.schemas S ON S.schema_id = V.schema_id AND S.name={0} AND V.name={1}
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=V.object_id AND E.minor_id=0 AND E.name=N'MS_Description' AND E.class=1 AND E.class_desc=N'OBJECT_OR_COLUMN'")
                .AddParameter(schemaName ?? DefaultSchema)
                .AddParameter(viewName)
                .ReadFirst(r => new ViewInfo(r.GetString(0), r.GetInt32(2).ToString(), r.GetString(1), r.GetNullableString(3) ?? string.Empty, false, r.GetNullableString(4)));
        }

        /// <summary>
        /// Loads columns of every table and every view in one query. The first query maps each
        /// alias type to its base type, because the column query reports the declared type name.
        /// ToDictionary throws when two rows share an alias name.
        /// </summary>
        public IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session)
        {
            var customTypes = session.NewExecutor(@"-- 类型
SELECT TU.name AS UType,TS.name AS SType FROM sys.types TU
INNER JOIN sys.types TS ON TS.[user_type_id]=TU.[system_type_id] AND TU.name<>TS.name
ORDER BY TS.name,TU.name")
                .Read(r => new { Type = r.GetString(0), Map = r.GetString(1) })
                .ToDictionary(
                    x => x.Type,
                    x => x.Map.ToLower(),
                    StringComparer.OrdinalIgnoreCase);

            // Column ordinals match LoadColumnDataType and the constructor call below. UNION
            // merges the table half and the view half and drops duplicate rows. The view half has
            // no identity or key joins. The description is at ordinal 8 and the default definition
            // at ordinal 12.
            return session
                .NewExecutor(@"-- 表列
SELECT C.name,c.column_id,ST.name AS [systype],C.max_length,C.precision,C.scale
,C.is_identity,C.is_nullable,E.value [desc],S.name AS [sname], T.name AS [tname], C.object_id, DC.definition
FROM sys.columns C INNER JOIN sys.tables T ON T.object_id=C.object_id
INNER JOIN sys.schemas S ON S.schema_id = T.schema_id 
LEFT OUTER JOIN sys.identity_columns I ON I.object_id=C.object_id AND I.column_id=C.column_id
LEFT OUTER JOIN (SELECT K.parent_object_id,IC.column_id FROM sys.key_constraints K
INNER JOIN sys.index_columns IC ON IC.[object_id]=K.parent_object_id) PK ON PK.parent_object_id=C.object_id AND PK.column_id=C.column_id
LEFT OUTER JOIN sys.types ST ON ST.system_type_id=C.system_type_id AND ST.user_type_id=C.user_type_id
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=C.object_id AND E.minor_id=C.column_id AND E.name=N'MS_Description'
LEFT JOIN sys.default_constraints DC ON C.object_id = DC.parent_object_id AND C.column_id = DC.parent_column_id
--AND E.class=1 AND E.class_desc=N'OBJECT_OR_COLUMN'
UNION -- 视图列
SELECT C.name,c.column_id,ST.name AS [systype],C.max_length,C.precision,C.scale
,C.is_identity,C.is_nullable,E.value [desc],S.name AS [sname], V.name AS [tname], C.object_id, DC.definition
FROM sys.columns C INNER JOIN sys.views V ON V.object_id=C.object_id
INNER JOIN sys.schemas S ON S.schema_id = V.schema_id 
LEFT OUTER JOIN sys.types ST ON ST.system_type_id=C.system_type_id AND ST.user_type_id=C.user_type_id
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=C.object_id AND E.minor_id=C.column_id AND E.name=N'MS_Description'
--AND E.class=1 AND E.class_desc=N'OBJECT_OR_COLUMN'
LEFT JOIN sys.default_constraints DC ON C.object_id = DC.parent_object_id AND C.column_id = DC.parent_column_id")
                .Read(r =>
                {
                    // The constructor receives the schema (9), the owner name (10), the column
                    // name (0), the column id (1), the resolved type, the default (12) and the
                    // description (8).
                    var type = LoadColumnDataType(r, customTypes);
                    return new TableColumnInfo(r.GetString(9), r.GetString(10), r.GetString(0), r.GetInt32(1), type, r.GetNullableString(12), r.GetNullableString(8));
                });
        }

        /// <summary>
        /// Same shape as the unfiltered overload, but both queries take the schema and table names
        /// as {0} and {1}. The type map holds only aliases whose system_type_id occurs among this
        /// table's columns.
        /// </summary>
        public IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session, string schemaName, string tableName)
        {
            var schema = schemaName ?? DefaultSchema;

            var customTypes = session
                .NewExecutor(@"-- 类型
SELECT TU.name AS UType,TS.name AS SType FROM sys.types TU
INNER JOIN sys.types TS ON TS.[user_type_id]=TU.[system_type_id] AND TU.name<>TS.name
WHERE TU.system_type_id IN (
	SELECT system_type_id FROM sys.columns C INNER JOIN sys.tables T ON T.object_id=C.object_id
	INNER JOIN sys.schemas S ON S.schema_id = T.schema_id AND S.name={0} AND T.name={1}
)
ORDER BY TS.name,TU.name")
                .AddParameter(schema)
                .AddParameter(tableName)
                .Read(r => new { Type = r.GetString(0), Map = r.GetString(1) })
                .ToDictionary(
                    x => x.Type,
                    x => x.Map.ToLower(),
                    StringComparer.OrdinalIgnoreCase);

            // The schema and table filter sits in the schema join, so columns of other tables
            // never reach LoadColumnDataType.
            return session
                .NewExecutor(@"-- 表列
SELECT C.name,c.column_id,ST.name AS [systype],C.max_length,C.precision,C.scale
,C.is_identity,C.is_nullable,E.value [desc],S.name AS [sname], T.name AS [tname], C.object_id, DC.definition
FROM sys.columns C INNER JOIN sys.tables T ON T.object_id=C.object_id
INNER JOIN sys.schemas S ON S.schema_id = T.schema_id AND S.name={0} AND T.name={1}
LEFT OUTER JOIN sys.identity_columns I ON I.object_id=C.object_id AND I.column_id=C.column_id
LEFT OUTER JOIN (SELECT K.parent_object_id,IC.column_id FROM sys.key_constraints K
INNER JOIN sys.index_columns IC ON IC.[object_id]=K.parent_object_id AND IC.index_id=K.unique_index_id AND K.type='PK') PK ON PK.parent_object_id=C.object_id AND PK.column_id=C.column_id
LEFT OUTER JOIN sys.types ST ON ST.system_type_id=C.system_type_id AND ST.user_type_id=C.user_type_id
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=C.object_id AND E.minor_id=C.column_id AND E.name=N'MS_Description'
--AND E.class=1 AND E.class_desc=N'OBJECT_OR_COLUMN'
LEFT JOIN sys.default_constraints DC ON C.object_id = DC.parent_object_id AND C.column_id = DC.parent_column_id")
                .AddParameter(schema)
                .AddParameter(tableName)
                .Read(r =>
                {
                    var type = LoadColumnDataType(r, customTypes);
                    return new TableColumnInfo(r.GetString(9), r.GetString(10), r.GetString(0), r.GetInt32(1), type, r.GetNullableString(12), r.GetNullableString(8));
                });
        }

        /// <summary>
        /// Works like the per-table overload but against sys.views. Because the query has no
        /// identity join, is_identity comes straight from sys.columns.
        /// </summary>
        public IEnumerable<TableColumnInfo> LoadViewColumnInfos(ISQLSession session, string schemaName, string viewName)
        {
            var schema = schemaName ?? DefaultSchema;

            var customTypes = session
                .NewExecutor(@"-- 类型
SELECT TU.name AS UType,TS.name AS SType FROM sys.types TU
INNER JOIN sys.types TS ON TS.[user_type_id]=TU.[system_type_id] AND TU.name<>TS.name
WHERE TU.system_type_id IN (
	SELECT system_type_id FROM sys.columns C INNER JOIN sys.views V ON V.object_id=C.object_id
	INNER JOIN sys.schemas S ON S.schema_id = V.schema_id AND S.name={0} AND V.name={1}
)
ORDER BY TS.name,TU.name")
                .AddParameter(schema)
                .AddParameter(viewName)
                .Read(r => new { Type = r.GetString(0), Map = r.GetString(1) })
                .ToDictionary(
                    x => x.Type,
                    x => x.Map.ToLower(),
                    StringComparer.OrdinalIgnoreCase);

            return session
                .NewExecutor(@"-- 视图列
SELECT C.name,c.column_id,ST.name AS [systype],C.max_length,C.precision,C.scale
,C.is_identity,C.is_nullable,E.value [desc],S.name AS [sname], V.name AS [tname], C.object_id, DC.definition
FROM sys.columns C INNER JOIN sys.views V ON V.object_id=C.object_id
INNER JOIN sys.schemas S ON S.schema_id = V.schema_id AND S.name={0} AND V.name={1}
LEFT OUTER JOIN sys.types ST ON ST.system_type_id=C.system_type_id AND ST.user_type_id=C.user_type_id
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=C.object_id AND E.minor_id=C.column_id AND E.name=N'MS_Description'
--AND E.class=1 AND E.class_desc=N'OBJECT_OR_COLUMN'
LEFT JOIN sys.default_constraints DC ON C.object_id = DC.parent_object_id AND C.column_id = DC.parent_column_id")
                .AddParameter(schema)
                .AddParameter(viewName)
                .Read(r =>
                {
                    var type = LoadColumnDataType(r, customTypes);
                    return new TableColumnInfo(r.GetString(9), r.GetString(10), r.GetString(0), r.GetInt32(1), type, r.GetNullableString(12), r.GetNullableString(8));
                });
        }

        /// <summary>
        /// DISTINCT removes duplicate rows from the index join. Rows are ordered so that each
        /// table's key columns are adjacent and in column_id order. They are grouped by schema and
        /// table name, both compared without regard to case. The first row of a group supplies the
        /// names, and the key members are the group's column ids in order.
        /// </summary>
        public IEnumerable<TablePKeyInfo> LoadTablePKeyInfos(ISQLSession session)
        {
            return session
                .NewExecutor(@"-- 主键
SELECT DISTINCT S.name, T.name, C.name AS pkname, IC.column_id ,IC.is_descending_key FROM sys.indexes I
INNER JOIN sys.key_constraints C ON C.parent_object_id=I.object_id AND C.type='PK'
INNER JOIN sys.tables T ON T.object_id=C.parent_object_id
INNER JOIN sys.schemas S ON S.schema_id = T.schema_id 
INNER JOIN sys.index_columns IC ON IC.object_id=I.object_id AND IC.index_id=I.index_id AND I.index_id=C.unique_index_id
ORDER BY S.name, T.name, IC.column_id")
                .Read(r => new { Schame = r.GetString(0), Table = r.GetString(1), Name = r.GetString(2), Column = r.GetInt32(3), IsDesc = r.GetBoolean(4) })
                .MGroupBy(x => x.Schame, x => x.Table, StringComparer.OrdinalIgnoreCase, StringComparer.OrdinalIgnoreCase)
                .Select(g =>
                {
                    var x = g.First();
                    return new TablePKeyInfo(x.Schame, x.Table, x.Name, [.. g.Select(x => x.Column)], null);
                });
        }

        /// <summary>
        /// Returns null when the table has no primary key, meaning the query produced no rows.
        /// Otherwise it builds the same result as one group of LoadTablePKeyInfos.
        /// </summary>
        public TablePKeyInfo? LoadTablePKeyInfo(ISQLSession session, string schemaName, string tableName)
        {
            var s = schemaName ?? DefaultSchema;

            var items = session
                .NewExecutor(@"-- 主键
SELECT DISTINCT S.name, T.name, C.name AS pkname, IC.column_id ,IC.is_descending_key FROM sys.indexes I
INNER JOIN sys.key_constraints C ON C.parent_object_id=I.object_id AND C.type='PK'
INNER JOIN sys.tables T ON T.object_id=C.parent_object_id AND T.name = {1}
INNER JOIN sys.schemas S ON S.schema_id = T.schema_id AND S.name = {0}
INNER JOIN sys.index_columns IC ON IC.object_id=I.object_id AND IC.index_id=I.index_id AND I.index_id=C.unique_index_id
ORDER BY S.name, T.name, IC.column_id")
                .AddParameter(s)
                .AddParameter(tableName)
                .Read(r => new { Schame = r.GetString(0), Table = r.GetString(1), Name = r.GetString(2), Column = r.GetInt32(3), IsDesc = r.GetBoolean(4) });

            if (items.Count is 0)
            {
                return null;
            }
            var x = items.First();
            // All rows belong to the one table, so the first row supplies the schema, table and
            // key name, and every row contributes one column id.
            return new TablePKeyInfo(x.Schame, x.Table, x.Name, [.. items.Select(x => x.Column)], null);
        }

        /// <summary>
        /// Rows are grouped per key, so the first row of a key gives its table and referenced
        /// table. Parent and referenced columns pair up by position within the group.
        /// </summary>
        public IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session)
        {
            // One row per column pair of a foreign key. The parent side (ordinals 0 to 3) and the
            // referenced side (4 to 6) come from separate joins on sys.tables, sys.schemas and
            // sys.columns, so the referenced table can sit in another schema.
            return session
                .NewExecutor(@"-- 外键
SELECT PS.name AS [PSName], PT.name AS [PTName], FK.name, PC.column_id parent_column
,RS.name AS [RSName], RT.name AS [RTName], RC.column_id referenced_column FROM sys.foreign_key_columns FKC
INNER JOIN sys.foreign_keys FK ON FK.object_id=FKC.constraint_object_id
INNER JOIN sys.tables PT ON PT.object_id=FKC.parent_object_id
INNER JOIN sys.schemas PS ON PS.schema_id = PT.schema_id 
INNER JOIN sys.columns PC ON PC.object_id=PT.object_id AND PC.column_id=FKC.parent_column_id
INNER JOIN sys.tables RT ON RT.object_id=FKC.referenced_object_id
INNER JOIN sys.schemas RS ON RS.schema_id = RT.schema_id
INNER JOIN sys.columns RC ON RC.object_id=RT.object_id AND RC.column_id=FKC.referenced_column_id
ORDER BY PS.name, PT.name, FK.name ;")
                .Read(r => new
                {
                    Schema = r.GetString(0),
                    Table = r.GetString(1),
                    Name = r.GetString(2),
                    Column = r.GetInt32(3),
                    RSchema = r.GetString(4),
                    RTable = r.GetString(5),
                    RColumn = r.GetInt32(6)
                })
                .MGroupBy(x => x.Schema, x => x.Name, StringComparer.OrdinalIgnoreCase, StringComparer.Ordinal)
                .Select(g =>
                {
                    var f = g.First();
                    return new TableFKeyInfo(
                        f.Schema, f.Table, f.Name,
                        [.. g.Select(x => x.Column)],
                        f.RSchema, f.RTable,
                        [.. g.Select(x => x.RColumn)], null);
                });
        }

        /// <summary>
        /// Same as the unfiltered overload, but restricted to keys whose parent table matches the
        /// given schema and table. A null schema name falls back to the default schema.
        /// </summary>
        public IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session, string schemaName, string tableName)
        {
            var s = schemaName ?? DefaultSchema;

            return session
                .NewExecutor(@"-- 外键
SELECT PS.name AS [PSName], PT.name AS [PTName], FK.name, PC.column_id parent_column
,RS.name AS [RSName], RT.name AS [RTName], RC.column_id referenced_column FROM sys.foreign_key_columns FKC
INNER JOIN sys.foreign_keys FK ON FK.object_id=FKC.constraint_object_id
INNER JOIN sys.tables PT ON PT.object_id=FKC.parent_object_id AND PT.name = {1}
INNER JOIN sys.schemas PS ON PS.schema_id = PT.schema_id AND PS.name = {0}
INNER JOIN sys.columns PC ON PC.object_id=PT.object_id AND PC.column_id=FKC.parent_column_id
INNER JOIN sys.tables RT ON RT.object_id=FKC.referenced_object_id
INNER JOIN sys.schemas RS ON RS.schema_id = RT.schema_id
INNER JOIN sys.columns RC ON RC.object_id=RT.object_id AND RC.column_id=FKC.referenced_column_id
ORDER BY PS.name, PT.name, FK.name ;")
                .AddParameter(s)
                .AddParameter(tableName)
                .Read(r => new
                {
                    Schema = r.GetString(0),
                    Table = r.GetString(1),
                    Name = r.GetString(2),
                    Column = r.GetInt32(3),
                    RSchema = r.GetString(4),
                    RTable = r.GetString(5),
                    RColumn = r.GetInt32(6)
                })
                .MGroupBy(x => x.Schema, x => x.Name, StringComparer.OrdinalIgnoreCase, StringComparer.Ordinal)
                .Select(g =>
                {
                    var f = g.First();
                    return new TableFKeyInfo(
                        f.Schema, f.Table, f.Name,
                        [.. g.Select(x => x.Column)],
                        f.RSchema, f.RTable,
                        [.. g.Select(x => x.RColumn)], null);
                });
        }

        /// <summary>
        /// Turns a type description back into a column type by delegating to
        /// SqlServerColumnDataType.Parse with the two flags.
        /// </summary>
        public AmicableResult<ColumnDataType> ResolveDataType(string description, bool isAutoInc, bool isNullable)
        {
            return SqlServerColumnDataType.Parse(description, isAutoInc, isNullable);
        }

        /// <summary>
        /// A null or empty symbol throws ArgumentNullException. A symbol that already starts with
        /// '[' is returned unchanged, so wrapping twice has no extra effect. Users becomes [Users],
        /// and [Users] stays [Users].
        /// </summary>
        private static string WrapSymbol(string symbol)
        {
            if (string.IsNullOrEmpty(symbol))
            {
                throw new ArgumentNullException(nameof(symbol), "未指定包装目标名");
            }

            if (symbol[0] is '[')
            {
                return symbol;
            }

            return string.Concat('[', symbol, ']');
        }

        /// <summary>
        /// A null schema becomes the default schema, while an empty schema omits the schema part.
        /// (null, "Orders") gives [pub].[Orders], ("", "Orders") gives [Orders], and ("dbo",
        /// "[Orders]") gives [dbo].[Orders].
        /// </summary>
        public string BuildTableSymbol(string? schema, string table)
        {
            if (string.IsNullOrEmpty(table))
            {
                throw new ArgumentNullException(nameof(table), "未指定数据表名");
            }

            var s = schema ?? DefaultSchema;

            if (string.IsNullOrEmpty(s))
            {
                return WrapSymbol(table);
            }

            return string.Concat(WrapSymbol(s), '.', WrapSymbol(table));
        }

        /// <summary>
        /// The alias is written as given and only the column is wrapped. ("t", "Name") gives
        /// t.[Name], and a null or empty alias gives just [Name].
        /// </summary>
        public string BuildColumnSymbol(string? alias, string column)
        {
            if (string.IsNullOrEmpty(column))
            {
                throw new ArgumentNullException(nameof(column), "未指定数据列名");
            }

            if (string.IsNullOrEmpty(alias))
            {
                return WrapSymbol(column);
            }

            return string.Concat(alias, '.', WrapSymbol(column));
        }

        /// <summary>
        /// Splits at the first dot only and keeps any brackets. t.[Name] gives alias t and column
        /// [Name], and a.b.c gives a and b.c. This overload always returns true, and a null symbol
        /// throws when Split is called.
        /// </summary>
        public bool TryResolveColumnSymbol(string symbol, out string? alias, out string column)
        {
            var idx = symbol.Split('.', 2);

            if (idx.Length is 1)
            {
                alias = null;
                column = symbol;
            }
            else
            {
                alias = idx[0];
                column = idx[1];
            }

            return true;
        }

        /// <summary>
        /// Mirrors TryResolveColumnSymbol: [pub].[Orders] gives the schema [pub] and the table
        /// [Orders]. A symbol without a dot gives a null schema. This method always returns true.
        /// </summary>
        public bool TryResolveTableSymbol(string symbol, out string? schema, out string table)
        {
            var idx = symbol.Split('.', 2);

            if (idx.Length is 1)
            {
                schema = null;
                table = symbol;
            }
            else
            {
                schema = idx[0];
                table = idx[1];
            }

            return true;
        }
    }
}
