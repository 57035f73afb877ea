/*
 * Reads the structure of a Microsoft SQL Server database from its catalog views and writes a
 * definition back out as a T-SQL creation script. It also builds and splits bracket-quoted table
 * and column names. Each Load* method runs one catalog query through a session executor, binding
 * schema and object names as positional parameters, and turns the rows into info records. The
 * column loaders first read a map of alias types to their base system types, so LoadColumnDataType
 * can pick the matching SqlServerColumnDataType factory. A null schema name is replaced by
 * DefaultSchema wherever one is accepted. BuildScript works on an already built
 * DatabaseDefinition: it emits schemas and tables first, then every foreign key in a second pass.
 */
using Evmedex.Collections;
using Evmedex.Data.Modelling;
using Evmedex.Data.MSSqlServer;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Evmedex.Data.MSSqlServer
{
    /// <summary>
    /// Microsoft SqlServer 数据库建模器
    /// </summary>
    sealed class SqlServerModeler(INamed provider) : IModeler, ISchemasLoader, ISQLSymbolBuilder
    {
        /// <summary>
        /// Set once from the primary-constructor argument and never reassigned.
        /// </summary>
        public INamed Provider { get; } = provider;

        /// <summary>
        /// Maps one column row to a data type by reading fixed ordinals of the column queries
        /// below: 2 type name, 3 max_length, 4 precision, 5 scale, 6 is_identity and 7 is_nullable.
        /// Any change to those SELECT lists must keep these positions. An alias type name is first
        /// replaced by its base type through customTypes, so a column of an alias built on nvarchar
        /// reaches the nvarchar case with its own length.
        /// </summary>
        private ColumnDataType LoadColumnDataType(DbDataReader r,IDictionary<string,string> customTypes)
        {
            bool isAutoInc = r.GetBoolean(6);
            bool isNullable = r.GetBoolean(7);
            var dbType = r.GetNullableString(2);
            // A null or empty type name, as when the left join to sys.types finds no row, becomes
            // empty and falls through to the default case as CUSTOM with an empty name.
            if (string.IsNullOrEmpty(dbType)) dbType = string.Empty;
            else if (customTypes.ContainsKey(dbType)) dbType = customTypes[dbType];
            // Matching is exact and case-sensitive, and the alias map's values are lowercased so
            // that mapped names can reach these lowercase cases. Only bigint, int, smallint and
            // tinyint receive isAutoInc; every other type drops the identity flag.
            switch (dbType)
            {
                case "bigint": return SqlServerColumnDataType.BIGINT(isAutoInc, isNullable);
                // Length-bearing types take max_length from ordinal 3 as a 16-bit value and pass
                // it on as read.
                case "binary": return SqlServerColumnDataType.BINARY(r.GetInt16(3), isNullable);
                case "bit": return SqlServerColumnDataType.BIT(isNullable);
                case "char": return SqlServerColumnDataType.CHAR(r.GetInt16(3), isNullable);
                case "date": return SqlServerColumnDataType.DATE(isNullable);
                case "datetime": return SqlServerColumnDataType.DATETIME(isNullable);
                case "datetime2": return SqlServerColumnDataType.DATETIME2(r.GetInt16(3), isNullable);
                case "datetimeoffset": return SqlServerColumnDataType.DATETIMEOFFSET(r.GetInt16(3), isNullable);
                // decimal and numeric take precision and scale from ordinals 4 and 5, both read as
                // bytes.
                case "decimal": return SqlServerColumnDataType.DECIMAL(r.GetByte(4), r.GetByte(5), isNullable);
                case "float": return SqlServerColumnDataType.FLOAT(isNullable);
                // Spatial, hierarchy and variant types have no dedicated factory, so they are kept
                // as CUSTOM types under their own names.
                case "geography": return SqlServerColumnDataType.CUSTOM("geography", isNullable);
                case "geometry": return SqlServerColumnDataType.CUSTOM("geometry", isNullable);
                case "hierarchyid": return SqlServerColumnDataType.CUSTOM("hierarchyid", isNullable);
                case "image": return SqlServerColumnDataType.IMAGE(isNullable);
                case "int": return SqlServerColumnDataType.INT(isAutoInc, isNullable);
                case "money": return SqlServerColumnDataType.MONEY(isNullable);
                case "nchar": return SqlServerColumnDataType.NCHAR(r.GetInt16(3), isNullable);
                case "ntext": return SqlServerColumnDataType.NTEXT(isNullable);
                case "numeric": return SqlServerColumnDataType.NUMERIC(r.GetByte(4), r.GetByte(5), isNullable);
                case "nvarchar": return SqlServerColumnDataType.NVARCHAR(r.GetInt16(3), isNullable);
                case "real": return SqlServerColumnDataType.REAL(isNullable);
                case "smalldatetime": return SqlServerColumnDataType.SMALLDATETIME(isNullable);
                case "smallint": return SqlServerColumnDataType.SMALLINT(isAutoInc, isNullable);
                case "smallmoney": return SqlServerColumnDataType.SMALLMONEY(isNullable);
                case "sql_variant": return SqlServerColumnDataType.CUSTOM("sql_variant", isNullable);
                case "text": return SqlServerColumnDataType.TEXT(isNullable);
                case "time": return SqlServerColumnDataType.TIME(r.GetInt16(3), isNullable);
                case "timestamp": return SqlServerColumnDataType.TIMESTAMP(isNullable);
                case "tinyint": return SqlServerColumnDataType.TINYINT(isAutoInc, isNullable);
                case "uniqueidentifier": return SqlServerColumnDataType.UNIQUEIDENTIFIER(isNullable);
                case "varbinary": return SqlServerColumnDataType.VARBINARY(r.GetInt16(3), isNullable);
                case "varchar": return SqlServerColumnDataType.VARCHAR(r.GetInt16(3), isNullable);
                case "xml": return SqlServerColumnDataType.XML(isNullable);
                // Any name not listed, including an alias missing from the map, is kept as a
                // CUSTOM type that carries the name as read.
                default: return SqlServerColumnDataType.CUSTOM(dbType, isNullable);
            }
        }
        /// <summary>
        /// Substituted whenever a caller passes a null schema name. An empty string is not
        /// replaced.
        /// </summary>
        static string DefaultSchema => "pub";

        /// <summary>
        /// Delegates to IModeler's CreateDatabaseInfo, passing this instance, which also implements
        /// ISchemasLoader. The Load* methods of this class therefore supply the catalog data.
        /// </summary>
        public DatabaseDefinition GetDatabaseInfo(ISQLSession session, IModellingHandler handler)
        {
            return ((IModeler)this).CreateDatabaseInfo(this, session, handler);
        }
        /// <summary>
        /// Appends a T-SQL script for the whole definition. Statements are separated by GO lines,
        /// which client tools such as sqlcmd treat as batch ends, so the text is meant for such
        /// tools rather than for a single command execution. Names are placed inside square
        /// brackets as given.
        /// </summary>
        public void BuildScript(DatabaseDefinition database, StringBuilder scriptBuilder)
        {
            if (!string.IsNullOrEmpty(database.Comment))
            {
                scriptBuilder.AppendFormat("-- 创建数据库结构：{0}", database.Comment).AppendLine()
                    .AppendLine();
            }
            // USE switches to the target database before any object is created, so every later
            // statement runs there.
            scriptBuilder.AppendFormat("USE [{0}]", database.Name).AppendLine()
                .AppendLine("GO").AppendLine();
            foreach (var schema in database.Schemas)
            {
                if (!string.IsNullOrEmpty(schema.Comment))
                {
                    scriptBuilder.AppendFormat("-- 创建数据库架构：{0}", schema.Comment).AppendLine()
                        .AppendLine();
                }
                // CREATE SCHEMA must be the only statement in its batch, so it is run through
                // sp_executesql inside the IF NOT EXISTS guard. Rerunning the script leaves an
                // existing schema untouched.
                scriptBuilder.AppendFormat("IF NOT EXISTS (SELECT * FROM sys.schemas WHERE name = N'{0}')", schema.Name).AppendLine()
                    .AppendLine("BEGIN")
                    .AppendFormat("\tEXEC sys.sp_executesql N'CREATE SCHEMA [{0}]'", schema.Name).AppendLine()
                    .AppendLine("END").AppendLine("GO").AppendLine();
                foreach (TableDefinition table in schema.Tables)
                {
                    scriptBuilder.AppendFormat("CREATE TABLE [{0}].[{1}] (", schema.Name, table.Name);
                    // Columns are written in ascending Index order. The same sorted array is
                    // reused below for the column descriptions.
                    var columns = table.Columns.OrderBy(c => c.Index).ToArray();
                    bool hasPrimaryKey = false;
                    // A primary key with no members counts as none, so no empty CONSTRAINT clause
                    // is written.
                    if (table.PrimaryKey != null && table.PrimaryKey.Members.Length > 0) hasPrimaryKey = true;
                    for (int i = 0; i < columns.Length; i++)
                    {
                        var column = columns[i];
                        scriptBuilder.AppendLine().AppendFormat("\t[{0}] {1}", column.Name, column.DataType.Name);
                        // Identity columns get only IDENTITY; neither NULL/NOT NULL nor DEFAULT is
                        // written for them.
                        if (column.DataType.IsAutoInc) scriptBuilder.Append(" IDENTITY");
                        else
                        {
                            if (column.DataType.IsNullable) scriptBuilder.Append(" NULL");
                            else scriptBuilder.Append(" NOT NULL");
                            // Default is appended as raw expression text without quoting, in the
                            // form the catalog's definition column stores it.
                            if (!string.IsNullOrEmpty(column.Default)) scriptBuilder.Append(" DEFAULT ").Append(column.Default);
                        }
                        // A comma follows every column except the last, and the last one too when
                        // a key clause follows. With columns a, b and a key the output is "a,"
                        // "b," and then CONSTRAINT; without a key it is "a," "b".
                        if (i < columns.Length - 1 || hasPrimaryKey) scriptBuilder.Append(',');
                    }
                    if (hasPrimaryKey)
                    {
                        var pk = table.PrimaryKey;
                        scriptBuilder.AppendLine().AppendFormat("\tCONSTRAINT {0} PRIMARY KEY (", pk.Name);
                        // Members are listed in key order. DESC is added only for descending
                        // members, because ascending is the default.
                        for (int i = 0; i < pk.Members.Length; i++)
                        {
                            scriptBuilder.Append('[').Append(pk.Members[i].Column.Name).Append(']');
                            if (pk.Members[i].Ordering == Ordering.DESC) scriptBuilder.Append(" DESC");
                            if (i < pk.Members.Length - 1) scriptBuilder.Append(',');
                        }
                        scriptBuilder.Append(')');
                    }
                    // Closes the column list and ends the CREATE TABLE batch, so the extended
                    // property calls below can refer to the new table.
                    scriptBuilder.AppendLine().Append(')').AppendLine().AppendLine("GO").AppendLine();
                    // 创建注释
                    foreach (var column in columns)
                    {
                        if (!string.IsNullOrEmpty(column.Comment))
                        {
                            // Column descriptions are stored as the MS_Description extended
                            // property at SCHEMA/TABLE/COLUMN level, the same property the Load*
                            // queries read back. Single quotes are doubled so that a comment such
                            // as it's stays a valid N'' literal.
                            scriptBuilder.Append("EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'").Append(column.Comment.Replace("'", "''"))
                                .Append("' , @level0type=N'SCHEMA',@level0name=N'").Append(schema.Name)
                                .Append("', @level1type=N'TABLE',@level1name=N'").Append(table.Name)
                                .Append("', @level2type=N'COLUMN',@level2name=N'").Append(column.Name).Append('\'').AppendLine()
                                .AppendLine("GO");
                        }
                    }
                    if (!string.IsNullOrEmpty(table.Comment)) // 这是表注释
                    {
                        // The table description uses the same property, set at SCHEMA/TABLE level
                        // only.
                        scriptBuilder.Append("EXEC sys.sp_addextendedproperty @name=N'MS_Description', @value=N'").Append(table.Comment.Replace("'", "''"))
                                .Append("' , @level0type=N'SCHEMA',@level0name=N'").Append(schema.Name)
                                .Append("', @level1type=N'TABLE',@level1name=N'").Append(table.Name).Append('\'').AppendLine()
                                .AppendLine("GO");
                    }
                    scriptBuilder.AppendLine();
                }
            }
            // 创建外键
            foreach (var schema in database.Schemas)
            {
                // Foreign keys are added in a second pass over all schemas, after every table
                // exists. A key may therefore reference a table that appears later in the list.
                foreach (var table in schema.Tables)
                {
                    foreach (var relation in table.Relations)
                    {
                        if (!string.IsNullOrEmpty(relation.Comment)) scriptBuilder.AppendFormat("-- 外键: {0}", relation.Comment).AppendLine();
                        // The referenced table is taken from the first referenced column. Each
                        // relation therefore needs at least one ReferenceTo entry, and all its
                        // referenced columns are taken to belong to that table.
                        var pv = relation.ReferenceTo[0].Table;
                        var pk = relation.Symbol;
                        // Without a stored symbol the name is FK_ plus the child and parent table
                        // names, so table subjects referencing schools gives FK_subjects_schools.
                        if (string.IsNullOrEmpty(pk)) pk = string.Format("FK_{0}_{1}", table.Name, pv.Name);     // FK_subjects_schools
                        scriptBuilder.AppendFormat("ALTER TABLE [{0}].[{1}] WITH CHECK ADD CONSTRAINT [{2}] FOREIGN KEY (",
                            schema.Name, table.Name, pk);
                        // ReferenceFrom and ReferenceTo are paired by position: the i-th local
                        // column refers to the i-th referenced column.
                        for (int i = 0; i < relation.ReferenceFrom.Length; i++)
                        {
                            scriptBuilder.AppendFormat("[{0}]", relation.ReferenceFrom[i].Name);
                            if (i < relation.ReferenceFrom.Length - 1) scriptBuilder.Append(',');
                        }
                        scriptBuilder.AppendFormat(") REFERENCES [{0}].[{1}] (", pv.Schema.Name, pv.Name);
                        for (int i = 0; i < relation.ReferenceTo.Length; i++)
                        {
                            scriptBuilder.AppendFormat("[{0}]", relation.ReferenceTo[i].Name);
                            if (i < relation.ReferenceTo.Length - 1) scriptBuilder.Append(',');
                        }
                        scriptBuilder.Append(')').AppendLine().AppendLine("GO");
                        // WITH CHECK validates existing rows when the key is added. The following
                        // CHECK CONSTRAINT statement then enables the constraint for later
                        // changes.
                        scriptBuilder.AppendFormat("ALTER TABLE [{0}].[{1}] CHECK CONSTRAINT [{2}]", schema.Name, table.Name, pk)
                            .AppendLine().AppendLine("GO");
                    }
                }
            }
        }
        /// <summary>
        /// Reads the current database's name. INFORMATION_SCHEMA.TABLES lists only the current
        /// database's tables, so the IN filter keeps just that database, provided it holds at least
        /// one table. Only the name column is used.
        /// </summary>
        public DatabaseInfo LoadDatabaseInfo(ISQLSession session)
        {
            var dbInfo = session.NewExecutor(
@$"-- 数据库
SELECT name,database_id,create_date,compatibility_level,collation_name FROM sys.databases 
WHERE name IN (SELECT TABLE_CATALOG FROM INFORMATION_SCHEMA.TABLES)"
                ).ReadFirst(r => new DatabaseInfo(r.GetString(0)));

            // The session must be a SqlServerSession, whose Version is stored under the "version"
            // property; any other session type fails the cast.
            dbInfo.Properties.Add("version", ((SqlServerSession)session).Version);
            return dbInfo;
        }
        /// <summary>
        /// Lists only schemas that own at least one table, because of the inner join to sys.tables,
        /// and DISTINCT collapses the one-row-per-table result to one row per schema. The numeric
        /// schema_id becomes the string id, and the MS_Description property at minor_id 0 becomes
        /// the description.
        /// </summary>
        public IEnumerable<SchemaInfo> LoadSchemaInfos(ISQLSession session)
        {
            return session.NewExecutor(
  @$"-- 架构
SELECT DISTINCT s.schema_id,s.name,E.value [desc] FROM sys.tables T INNER JOIN sys.schemas S ON S.schema_id = T.schema_id
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=S.schema_id AND E.minor_id=0 AND E.name=N'MS_Description'"
                ).Read(r => new SchemaInfo(r.GetInt32(0).ToString(), r.GetString(1), r.GetNullableString(2)));
        }

        /// <summary>
        /// Same query filtered by name. In the interpolated verbatim string {{0}} becomes the
        /// literal {0}, the placeholder filled by the first AddParameter call; parameters bind in
        /// the order they are added.
        /// </summary>
        public SchemaInfo LoadSchemaInfo(ISQLSession session, string schemaName)
        {
            return session.NewExecutor(
@$"-- 架构
SELECT DISTINCT s.schema_id,s.name,E.value [desc] FROM sys.tables T INNER JOIN sys.schemas S ON S.schema_id = T.schema_id
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=S.schema_id AND E.minor_id=0 AND E.name=N'MS_Description'
WHERE s.name={{0}}"
            ).AddParameter(schemaName ?? DefaultSchema).ReadFirst(r => new SchemaInfo(r.GetInt32(0).ToString(), r.GetString(1), r.GetNullableString(2)));
        }

        /// <summary>
        /// Returns one row per table with its schema, object_id as the string id, and the
        /// table-level description. class 1 with minor_id 0 restricts the property to the table
        /// itself rather than to one of its columns.
        /// </summary>
        public IEnumerable<TableInfo> LoadTableInfos(ISQLSession session)
        {
            return session.NewExecutor(
@$"-- 表格
SELECT S.name [schema],T.name [table],object_id,E.value [desc] FROM sys.tables T INNER JOIN sys.schemas S ON S.schema_id=T.schema_id
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=T.object_id AND E.minor_id=0 AND E.name=N'MS_Description' AND E.class=1 AND E.class_desc=N'OBJECT_OR_COLUMN'"
                ).Read(r => new TableInfo(r.GetString(0), r.GetInt32(2).ToString(), r.GetString(1), r.GetNullableString(3)));
        }

        /// <summary>
        /// A null schema name means DefaultSchema, so tables in other schemas are not returned.
        /// </summary>
        public IEnumerable<TableInfo> LoadTableInfos(ISQLSession session, string? schemaName)
        {
            return session.NewExecutor(
@$"-- 表格
SELECT S.name [schema],T.name [table],object_id,E.value [desc] FROM sys.tables T INNER JOIN sys.schemas S ON S.schema_id=T.schema_id
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=T.object_id AND E.minor_id=0 AND E.name=N'MS_Description' AND E.class=1 AND E.class_desc=N'OBJECT_OR_COLUMN'
WHERE S.name={{0}}"
                ).AddParameter(schemaName ?? DefaultSchema).Read(r => new TableInfo(r.GetString(0), r.GetInt32(2).ToString(), r.GetString(1), r.GetNullableString(3)));
        }

        /// <summary>
        /// Looks up a single table by schema and name. {0} is the schema and {1} the table,
        /// matching the AddParameter order.
        /// </summary>
        public TableInfo LoadTableInfo(ISQLSession session, string? schemaName, string tableName)
        {
            return session.NewExecutor(
@$"-- 表格
SELECT S.name [schema],T.name [table],object_id,E.value [desc] FROM sys.tables T INNER JOIN sys.schemas S ON S.schema_id=T.schema_id
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=T.object_id AND E.minor_id=0 AND E.name=N'MS_Description' AND E.class=1 AND E.class_desc=N'OBJECT_OR_COLUMN'
WHERE S.name={{0}} AND T.name={{1}}"
                ).AddParameter(schemaName ?? DefaultSchema).AddParameter(tableName)
                .ReadFirst(r => new TableInfo(r.GetString(0), r.GetInt32(2).ToString(), r.GetString(1), r.GetNullableString(3)));
        }

        /// <summary>
        /// Returns views with their source text from OBJECT_DEFINITION, looked up by
        /// schema-qualified name. The fifth constructor argument is always false here.
        /// </summary>
        public IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session)
        {
            return session.NewExecutor(
@$"-- 视图
SELECT S.name,V.name,V.object_id,OBJECT_DEFINITION (OBJECT_ID(S.name + '.' + V.name)) AS ViewDefinition,E.value [desc] FROM sys.views V
INNER JOIN sys.schemas S ON S.schema_id = V.schema_id
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=V.object_id AND E.minor_id=0 AND E.name=N'MS_Description' AND E.class=1 AND E.class_desc=N'OBJECT_OR_COLUMN'"
                ).Read(r => new ViewInfo(r.GetString(0), r.GetInt32(2).ToString(), r.GetString(1), r.GetString(3), false, r.GetNullableString(4)));
        }

        /// <summary>
        /// The schema filter sits in the inner join condition, which has the same effect as a WHERE
        /// clause.
        /// </summary>
        public IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session,string? schemaName)
        {
            return session.NewExecutor(
@$"-- 视图
SELECT S.name,V.name,V.object_id,OBJECT_DEFINITION (OBJECT_ID(S.name + '.' + V.name)) AS ViewDefinition,E.value [desc] FROM sys.views V
INNER JOIN sys.schemas S ON S.schema_id = V.schema_id AND S.name={{0}}
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=V.object_id AND E.minor_id=0 AND E.name=N'MS_Description' AND E.class=1 AND E.class_desc=N'OBJECT_OR_COLUMN'"
                ).AddParameter(schemaName ?? DefaultSchema).Read(r => new ViewInfo(r.GetString(0), r.GetInt32(2).ToString(), r.GetString(1), r.GetString(3), false, r.GetNullableString(4)));
        }

        /// <summary>
        /// Returns the first view matching schema and name, with the schema defaulting to
        /// DefaultSchema.
        /// </summary>
        public ViewInfo LoadViewInfo(ISQLSession session, string? schemaName, string viewName)
        {
            return session.NewExecutor(
@$"-- 视图
SELECT S.name,V.name,V.object_id,OBJECT_DEFINITION (OBJECT_ID(S.name + '.' + V.name)) AS ViewDefinition,E.value [desc] FROM sys.views V
INNER JOIN sys.schemas S ON S.schema_id = V.schema_id AND S.name={{0}} AND V.name={{1}}
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=V.object_id AND E.minor_id=0 AND E.name=N'MS_Description' AND E.class=1 AND E.class_desc=N'OBJECT_OR_COLUMN'"
                ).AddParameter(schemaName ?? DefaultSchema).AddParameter(viewName)
                .ReadFirst(r => new ViewInfo(r.GetString(0), r.GetInt32(2).ToString(), r.GetString(1), r.GetString(3), false, r.GetNullableString(4)));
        }

        /// <summary>
        /// Loads the columns of every table and view. A first query builds the alias map by joining
        /// each user type to the system type whose user_type_id equals its system_type_id; rows
        /// where both names match are dropped, which removes the system types themselves. Keys
        /// compare case-insensitively and values are lowercased for the switch in
        /// LoadColumnDataType.
        /// </summary>
        public IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session)
        {
            var customTypes = session.NewExecutor(
@$"-- 类型
SELECT TU.name AS UType,TS.name AS SType FROM sys.types TU
INNER JOIN sys.types TS ON TS.[user_type_id]=TU.[system_type_id] AND TU.name<>TS.name
ORDER BY TS.name,TU.name").Read(r => new { Type = r.GetString(0), Map = r.GetString(1) }).ToDictionary(x => x.Type, x => x.Map.ToLower(), StringComparer.OrdinalIgnoreCase);

            // The UNION merges table and view columns into one list and drops fully identical
            // rows. Both halves must keep the same column order, because LoadColumnDataType and
            // the mapping below read by ordinal.
            return session.NewExecutor(
@$"-- 表列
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
LEFT JOIN sys.default_constraints DC ON C.object_id = DC.parent_object_id AND C.column_id = DC.parent_column_id"
                ).Read(r =>
                {
                    // Ordinals 9 and 10 give the schema and owner name, 0 and 1 the column name
                    // and id, 12 the default expression and 8 the description.
                    var t = LoadColumnDataType(r, customTypes);
                    return new TableColumnInfo(r.GetString(9), r.GetString(10), r.GetString(0), r.GetInt32(1), t, r.GetNullableString(12), r.GetNullableString(8));
                });
        }

        /// <summary>
        /// Table-only variant. The alias map is limited to system_type_ids used by that table's
        /// columns, and both queries take the schema as {0} and the table as {1}.
        /// </summary>
        public IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session, string? schemaName, string tableName)
        {
            var sc = schemaName ?? DefaultSchema;
            var customTypes = session.NewExecutor(
@$"-- 类型
SELECT TU.name AS UType,TS.name AS SType FROM sys.types TU
INNER JOIN sys.types TS ON TS.[user_type_id]=TU.[system_type_id] AND TU.name<>TS.name
WHERE TU.system_type_id IN (
	SELECT system_type_id FROM sys.columns C INNER JOIN sys.tables T ON T.object_id=C.object_id
	INNER JOIN sys.schemas S ON S.schema_id = T.schema_id AND S.name={{0}} AND T.name={{1}}
)
ORDER BY TS.name,TU.name")
            .AddParameter(sc).AddParameter(tableName)
            .Read(r => new { Type = r.GetString(0), Map = r.GetString(1) }).ToDictionary(x => x.Type, x => x.Map.ToLower(), StringComparer.OrdinalIgnoreCase);

            return session.NewExecutor(
@$"-- 表列
SELECT C.name,c.column_id,ST.name AS [systype],C.max_length,C.precision,C.scale
,C.is_identity,C.is_nullable,E.value [desc],S.name AS [sname], T.name AS [tname], C.object_id, DC.definition
FROM sys.columns C INNER JOIN sys.tables T ON T.object_id=C.object_id
INNER JOIN sys.schemas S ON S.schema_id = T.schema_id AND S.name={{0}} AND T.name={{1}}
LEFT OUTER JOIN sys.identity_columns I ON I.object_id=C.object_id AND I.column_id=C.column_id
LEFT OUTER JOIN (SELECT K.parent_object_id,IC.column_id FROM sys.key_constraints K
INNER JOIN sys.index_columns IC ON IC.[object_id]=K.parent_object_id) PK ON PK.parent_object_id=C.object_id AND PK.column_id=C.column_id
LEFT OUTER JOIN sys.types ST ON ST.system_type_id=C.system_type_id AND ST.user_type_id=C.user_type_id
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=C.object_id AND E.minor_id=C.column_id AND E.name=N'MS_Description'
--AND E.class=1 AND E.class_desc=N'OBJECT_OR_COLUMN'
LEFT JOIN sys.default_constraints DC ON C.object_id = DC.parent_object_id AND C.column_id = DC.parent_column_id"
                ).AddParameter(sc).AddParameter(tableName).Read(r =>
                {
                    var t = LoadColumnDataType(r, customTypes);
                    return new TableColumnInfo(r.GetString(9), r.GetString(10), r.GetString(0), r.GetInt32(1), t, r.GetNullableString(12), r.GetNullableString(8));
                });
        }

        /// <summary>
        /// View variant with the same shape as the table one, but joined to sys.views and without
        /// the identity or key joins.
        /// </summary>
        public IEnumerable<TableColumnInfo> LoadViewColumnInfos(ISQLSession session, string? schemaName, string viewName)
        {
            var sc = schemaName ?? DefaultSchema;
            var customTypes = session.NewExecutor(
@$"-- 类型
SELECT TU.name AS UType,TS.name AS SType FROM sys.types TU
INNER JOIN sys.types TS ON TS.[user_type_id]=TU.[system_type_id] AND TU.name<>TS.name
WHERE TU.system_type_id IN (
	SELECT system_type_id FROM sys.columns C INNER JOIN sys.views V ON V.object_id=C.object_id
	INNER JOIN sys.schemas S ON S.schema_id = V.schema_id AND S.name={{0}} AND V.name={{1}}
)
ORDER BY TS.name,TU.name")
            .AddParameter(sc).AddParameter(viewName)
            .Read(r => new { Type = r.GetString(0), Map = r.GetString(1) }).ToDictionary(x => x.Type, x => x.Map.ToLower(), StringComparer.OrdinalIgnoreCase);

            return session.NewExecutor(
@$"-- 视图列
SELECT C.name,c.column_id,ST.name AS [systype],C.max_length,C.precision,C.scale
,C.is_identity,C.is_nullable,E.value [desc],S.name AS [sname], V.name AS [tname], C.object_id, DC.definition
FROM sys.columns C INNER JOIN sys.views V ON V.object_id=C.object_id
INNER JOIN sys.schemas S ON S.schema_id = V.schema_id AND S.name={{0}} AND V.name={{1}}
LEFT OUTER JOIN sys.types ST ON ST.system_type_id=C.system_type_id AND ST.user_type_id=C.user_type_id
LEFT OUTER JOIN sys.extended_properties E ON E.major_id=C.object_id AND E.minor_id=C.column_id AND E.name=N'MS_Description'
--AND E.class=1 AND E.class_desc=N'OBJECT_OR_COLUMN'
LEFT JOIN sys.default_constraints DC ON C.object_id = DC.parent_object_id AND C.column_id = DC.parent_column_id"
                ).AddParameter(sc).AddParameter(viewName).Read(r =>
                {
                    var t = LoadColumnDataType(r, customTypes);
                    return new TableColumnInfo(r.GetString(9), r.GetString(10), r.GetString(0), r.GetInt32(1), t, r.GetNullableString(12), r.GetNullableString(8));
                });
        }

        /// <summary>
        /// Key columns arrive one row per column, ordered by column_id within each table. They are
        /// grouped on the bracketed schema.table name, ignoring case. The first row of a group
        /// supplies the names, and the group's column ids become the key members in column_id
        /// order.
        /// </summary>
        public IEnumerable<TablePKeyInfo> LoadTablePKeyInfos(ISQLSession session)
        {
            return session.NewExecutor(
@$"-- 主键
SELECT DISTINCT S.name, T.name, C.name AS pkname, IC.column_id ,IC.is_descending_key FROM sys.indexes I
INNER JOIN sys.key_constraints C ON C.parent_object_id=I.object_id AND C.type='PK' AND C.unique_index_id=I.index_id
INNER JOIN sys.tables T ON T.object_id=C.parent_object_id
INNER JOIN sys.schemas S ON S.schema_id = T.schema_id 
INNER JOIN sys.index_columns IC ON IC.object_id=I.object_id AND IC.index_id=I.index_id
ORDER BY S.name, T.name, IC.column_id"
                ).Read(r => new { Schame = r.GetString(0), Table = r.GetString(1), Name = r.GetString(2), Column = r.GetInt32(3), IsDesc = r.GetBoolean(4) })
                .GroupBy(x => $"[{x.Schame}].[{x.Table}]", StringComparer.OrdinalIgnoreCase)
                .Select(g =>
                {
                    var p = g.First();
                    return new TablePKeyInfo(p.Schame, p.Table, p.Name, [.. g.Select(x => x.Column)]);
                });
        }

        public TablePKeyInfo? LoadTablePKeyInfo(ISQLSession session, string? schemaName, string tableName)
        {
            var r1 = session.NewExecutor(
@$"-- 主键
SELECT DISTINCT S.name, T.name, C.name AS pkname, IC.column_id ,IC.is_descending_key FROM sys.indexes I
INNER JOIN sys.key_constraints C ON C.parent_object_id=I.object_id AND C.type='PK' AND C.unique_index_id=I.index_id
INNER JOIN sys.tables T ON T.object_id=C.parent_object_id AND T.name = {{1}}
INNER JOIN sys.schemas S ON S.schema_id = T.schema_id AND S.name = {{0}}
INNER JOIN sys.index_columns IC ON IC.object_id=I.object_id AND IC.index_id=I.index_id
ORDER BY S.name, T.name, IC.column_id"
                ).AddParameter(schemaName ?? DefaultSchema).AddParameter(tableName)
                .Read(r => new { Schame = r.GetString(0), Table = r.GetString(1), Name = r.GetString(2), Column = r.GetInt32(3), IsDesc = r.GetBoolean(4) });
            // An empty result means the table has no primary key, and null is returned.
            if(r1.Count == 0) return null;
            var p = r1.First();
            return new TablePKeyInfo(p.Schame, p.Table, p.Name, [.. r1.Select(x => x.Column)]);
        }

        /// <summary>
        /// Returns one row per column pair of each foreign key, grouped on schema, table and key
        /// name. Each row carries both the local and the referenced column id, so the two lists
        /// built from a group stay aligned by position. The first row supplies the single
        /// referenced schema and table.
        /// </summary>
        public IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session)
        {
            return session.NewExecutor(
@$"-- 外键
SELECT PS.name AS [PSName], PT.name AS [PTName], FK.name, PC.column_id parent_column
,RS.name AS [RSName], RT.name AS [RTName], RC.column_id referenced_column FROM sys.foreign_key_columns FKC
INNER JOIN sys.foreign_keys FK ON FK.object_id=FKC.constraint_object_id
INNER JOIN sys.tables PT ON PT.object_id=FKC.parent_object_id
INNER JOIN sys.schemas PS ON PS.schema_id = PT.schema_id 
INNER JOIN sys.columns PC ON PC.object_id=PT.object_id AND PC.column_id=FKC.parent_column_id
INNER JOIN sys.tables RT ON RT.object_id=FKC.referenced_object_id
INNER JOIN sys.schemas RS ON RS.schema_id = RT.schema_id
INNER JOIN sys.columns RC ON RC.object_id=RT.object_id AND RC.column_id=FKC.referenced_column_id
ORDER BY PS.name, PT.name, FK.name ;"
                ).Read(r => new { Schema = r.GetString(0), Table = r.GetString(1), Name = r.GetString(2), Column = r.GetInt32(3), RSchema = r.GetString(4), RTable = r.GetString(5), RColumn = r.GetInt32(6) })
                .GroupBy(x => $"[{x.Schema}].[{x.Table}].[{x.Name}]", StringComparer.OrdinalIgnoreCase)
                .Select(g =>
                {
                    var p = g.First();
                    return new TableFKeyInfo(p.Schema, p.Table, p.Name, [.. g.Select(x => x.Column)], p.RSchema, p.RTable, [.. g.Select(x => x.RColumn)]);
                });
        }

        /// <summary>
        /// Restricted to keys declared on one table; the referenced tables may be in any schema.
        /// </summary>
        public IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session, string? schemaName, string tableName)
        {
            return session.NewExecutor(
@$"-- 外键
SELECT PS.name AS [PSName], PT.name AS [PTName], FK.name, PC.column_id parent_column
,RS.name AS [RSName], RT.name AS [RTName], RC.column_id referenced_column FROM sys.foreign_key_columns FKC
INNER JOIN sys.foreign_keys FK ON FK.object_id=FKC.constraint_object_id
INNER JOIN sys.tables PT ON PT.object_id=FKC.parent_object_id AND PT.name = {{1}}
INNER JOIN sys.schemas PS ON PS.schema_id = PT.schema_id AND PS.name = {{0}}
INNER JOIN sys.columns PC ON PC.object_id=PT.object_id AND PC.column_id=FKC.parent_column_id
INNER JOIN sys.tables RT ON RT.object_id=FKC.referenced_object_id
INNER JOIN sys.schemas RS ON RS.schema_id = RT.schema_id
INNER JOIN sys.columns RC ON RC.object_id=RT.object_id AND RC.column_id=FKC.referenced_column_id
ORDER BY PS.name, PT.name, FK.name ;"
                ).AddParameter(schemaName ?? DefaultSchema).AddParameter(tableName)
                .Read(r => new { Schema = r.GetString(0), Table = r.GetString(1), Name = r.GetString(2), Column = r.GetInt32(3), RSchema = r.GetString(4), RTable = r.GetString(5), RColumn = r.GetInt32(6) })
                .GroupBy(x => $"[{x.Schema}].[{x.Table}].[{x.Name}]", StringComparer.OrdinalIgnoreCase)
                .Select(g =>
                {
                    var p = g.First();
                    return new TableFKeyInfo(p.Schema, p.Table, p.Name, [.. g.Select(x => x.Column)], p.RSchema, p.RTable, [.. g.Select(x => x.RColumn)]);
                });
        }

        /// <summary>
        /// Hands textual type descriptions to SqlServerColumnDataType.Parse along with the two
        /// flags.
        /// </summary>
        public AmicableResult<ColumnDataType> ResolveDataType(string? description, bool isAutoInc, bool isNullable)
        {
            return SqlServerColumnDataType.Parse(description, isAutoInc, isNullable);
        }

        /// <summary>
        /// Brackets a name unless it already starts with '[': "users" gives "[users]", and
        /// "[users]" is returned unchanged. Null or empty input throws.
        /// </summary>
        private static string WrapSymbol(string symbol)
        {
            if (string.IsNullOrEmpty(symbol)) throw new ArgumentNullException(nameof(symbol), "未指定包装目标名");
            if (symbol[0] == '[') return symbol;
            return '[' + symbol + ']';
        }

        /// <summary>
        /// A null schema becomes DefaultSchema, so table users gives "[pub].[users]". An empty
        /// schema yields the bare "[users]".
        /// </summary>
        public string BuildTableSymbol(string? schema, string table)
        {
            if (string.IsNullOrEmpty(table)) throw new ArgumentNullException(nameof(table), "未指定数据表名");
            string sc = schema ?? DefaultSchema;
            if (string.IsNullOrEmpty(sc)) return WrapSymbol(table);
            return WrapSymbol(sc) + '.' + WrapSymbol(table);
        }

        /// <summary>
        /// The alias is used as given, without brackets: alias t and column id give "t.[id]", and
        /// no alias gives "[id]".
        /// </summary>
        public string BuildColumnSymbol(string? alias, string column)
        {
            if (string.IsNullOrEmpty(column)) throw new ArgumentNullException(nameof(column), "未指定数据列名");
            if (string.IsNullOrEmpty(alias)) return WrapSymbol(column);
            return alias + '.' + WrapSymbol(column);
        }

        /// <summary>
        /// Splits at the first dot only and always returns true. Brackets are not removed, so
        /// "t.[id]" yields alias t and column [id], and "a.b.c" yields a and b.c.
        /// </summary>
        public bool TryResolveColumnSymbol(string symbol, out string? alias, [NotNullWhen(true)] out string column)
        {
            var parts = symbol.Split('.', 2);
            if (parts.Length == 1) { alias = null; column = symbol; }
            else { alias = parts[0]; column = parts[1]; }
            return true;
        }

        /// <summary>
        /// Same split for table names. A name without a dot gets a null schema, not DefaultSchema.
        /// </summary>
        public bool TryResolveTableSymbol(string symbol, out string? schema, [NotNullWhen(true)] out string table)
        {
            var parts = symbol.Split('.', 2);
            if (parts.Length == 1) { schema = null; table = symbol; }
            else { schema = parts[0]; table = parts[1]; }
            return true;
        }
    }
}
