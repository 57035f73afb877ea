/*
 * Maps a DB2 database into the modelling layer and writes DDL scripts from a model. The Load*
 * methods query the SYSCAT catalog views, mostly limited to schemas whose OWNERTYPE is 'U', and
 * turn each row into an info record. GetDatabaseInfo passes this instance to
 * ModellerExtension.CreateDatabaseInfo, which gets the loader and the symbol builder from the same
 * object. BuildScript goes the other way: it walks a DatabaseDefinition and appends CREATE SCHEMA,
 * CREATE TABLE and COMMENT ON statements. The symbol methods join and split "prefix.name" strings
 * on one dot.
 */
using Evmedex.Collections;
using Evmedex.Data.Modelling;
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Evmedex.Data.DB2;

internal sealed partial class DB2Modeler : IModeler, ISchemasLoader, ISQLSymbolBuilder
{
    /// <summary>
    /// Stores the provider as given; the constructor does no other work.
    /// </summary>
    public DB2Modeler(INamed provider)
    {
        this.Provider = provider;
    }

    public INamed Provider { get; }

    /// <summary>
    /// A null or empty alias gives the bare column: (null, "ID") gives "ID" and ("t", "ID") gives
    /// "t.ID". Neither part is quoted.
    /// </summary>
    public string BuildColumnSymbol(string? alias, string column)
    {
        return string.IsNullOrEmpty(alias) ? column : $"{alias}.{column}";
    }

    /// <summary>
    /// Appends to the caller's builder and never clears it. For each schema it writes CREATE SCHEMA
    /// and then, for each table, CREATE TABLE followed by that table's comments.
    /// </summary>
    public void BuildScript(DatabaseDefinition database, System.Text.StringBuilder scriptBuilder)
    {
        if (!string.IsNullOrEmpty(database.Comment))
        {
            // The database comment is written only as an SQL line comment, not as a statement.
            scriptBuilder.AppendFormat("-- 创建数据库结构：{0}", database.Comment).AppendLine().AppendLine();
        }

        foreach (SchemaDefinition schema in database.Schemas)
        {
            if (!string.IsNullOrEmpty(schema.Comment))
            {
                scriptBuilder.AppendFormat("-- 创建数据库架构：{0}", schema.Comment).AppendLine().AppendLine();
            }

            scriptBuilder.AppendFormat("CREATE SCHEMA \"{0}\";", schema.Name).AppendLine();
            if (!string.IsNullOrEmpty(schema.Comment))
            {
                // Single quotes are doubled so the comment stays one SQL string literal: it's
                // becomes 'it''s'.
                scriptBuilder.Append("COMMENT ON SCHEMA ").Append(schema.Name)
                             .Append(" IS '").Append(schema.Comment.Replace("'", "''")).Append("';").AppendLine();
            }

            foreach (TableDefinition table in schema.Tables)
            {
                scriptBuilder.AppendFormat("CREATE TABLE \"{0}\".\"{1}\" (", schema.Name, table.Name);
                // Sorting by Index makes the script follow the defined column order, whatever
                // order the collection holds.
                ColumnDefinition[] columns = table.Columns.OrderBy(c => c.Index).ToArray();
                bool hasPk = false;
                // A key with zero members counts as no key, so no CONSTRAINT clause is written for
                // it.
                if (table.PrimaryKey != null && table.PrimaryKey.Members.Length > 0)
                {
                    hasPk = true;
                }

                for (int i = 0; i < columns.Length; i++)
                {
                    ColumnDefinition col = columns[i];
                    scriptBuilder.AppendLine().AppendFormat("\t\"{0}\" {1}", col.Name, col.DataType.Name);
                    // Identity columns get only the GENERATED clause. Other columns get an
                    // explicit NULL or NOT NULL.
                    if (col.DataType.IsAutoInc)
                    {
                        scriptBuilder.Append(" GENERATED ALWAYS AS IDENTITY");
                    }
                    else
                    {
                        scriptBuilder.Append(col.DataType.IsNullable ? " NULL" : " NOT NULL");
                    }

                    // Every column except the last takes a comma. The last one takes a comma too
                    // when a key constraint follows. With three columns and a key, all three get
                    // commas; with no key, only the first two do.
                    if ((i < columns.Length - 1) || hasPk)
                    {
                        scriptBuilder.Append(',');
                    }
                }

                if (hasPk)
                {
                    PrimaryKeyDefinition pk = table.PrimaryKey!;
                    // The constraint name is written unquoted, while the member column names below
                    // are quoted.
                    scriptBuilder.AppendLine().AppendFormat("\tCONSTRAINT {0} PRIMARY KEY (", pk.Name);
                    for (int i = 0; i < pk.Members.Length; i++)
                    {
                        scriptBuilder.Append('"').Append(pk.Members[i].Column.Name).Append('"');
                        // Only Ordering.Descent adds DESC. Every other ordering leaves the
                        // database default.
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
                }

                // The statement ends with a semicolon, so the COMMENT ON statements that follow run
                // after the table exists.
                scriptBuilder.AppendLine().Append(");").AppendLine().AppendLine();

                // Column comments are written in the same Index order as the CREATE TABLE, and
                // only for non-empty comments.
                foreach (ColumnDefinition col in columns)
                {
                    if (!string.IsNullOrEmpty(col.Comment))
                    {
                        // The names here are written unquoted, while CREATE TABLE quotes them.
                        scriptBuilder.Append("COMMENT ON COLUMN ").Append(schema.Name)
                                     .Append('.').Append(table.Name)
                                     .Append('.').Append(col.Name)
                                     .Append(" IS '").Append(col.Comment.Replace("'", "''")).Append("';").AppendLine();
                    }
                }

                if (!string.IsNullOrEmpty(table.Comment))
                {
                    scriptBuilder.Append("COMMENT ON TABLE ").Append(schema.Name)
                                 .Append('.').Append(table.Name)
                                 .Append(" IS '").Append(table.Comment.Replace("'", "''")).Append("';").AppendLine();
                }

                // A blank line separates one table's statements from the next.
                scriptBuilder.AppendLine();
            }
        }
    }

    /// <summary>
    /// Builds the same kind of string as BuildColumnSymbol, with the schema as the prefix.
    /// </summary>
    public string BuildTableSymbol(string? schema, string table)
    {
        return string.IsNullOrEmpty(schema) ? table : $"{schema}.{table}";
    }

    /// <summary>
    /// This object is passed twice, once as the modeler and once as the schemas loader.
    /// </summary>
    public DatabaseDefinition GetDatabaseInfo(ISQLSession session, IModellingHandler handler)
    {
        return ModellerExtension.CreateDatabaseInfo(this, this, session, handler);
    }

    public DatabaseInfo LoadDatabaseInfo(ISQLSession session)
    {
        // Returns the distinct catalogs that hold base tables in user-owned schemas. ReadFirst
        // keeps only the first row's value, which is used as both the name and the second name
        // field.
        var executor = session.NewExecutor("""
            -- 数据库
            SELECT DISTINCT TABLE_CATALOG FROM SYSIBM.TABLES WHERE TABLE_TYPE = 'BASE TABLE'
            AND TABLE_SCHEMA IN (SELECT SCHEMANAME FROM SYSCAT.SCHEMATA WHERE OWNERTYPE = 'U');
            """);
        return executor.ReadFirst(r =>
        {
            string name = r.GetString(0);
            return new DatabaseInfo(name, name);
        });
    }

    public IEnumerable<SchemaInfo> LoadSchemaInfos(ISQLSession session)
    {
        // REMARKS may be null, so it is read as a nullable string and becomes the schema comment.
        var executor = session.NewExecutor("""
            -- 架构
            SELECT SCHEMANAME,REMARKS FROM SYSCAT.SCHEMATA WHERE OWNERTYPE = 'U'
            """);
        return executor.Read(r =>
        {
            string name = r.GetString(0);
            return new SchemaInfo(name, name, r.GetNullableString(1));
        });
    }

    public IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session)
    {
        // The joins keep only columns of tables in user-owned schemas. The SELECT order must match
        // the ordinals that ReadColumnInfos reads.
        var executor = session.NewExecutor("""
            -- 列
            SELECT C.TABSCHEMA, C.TABNAME, COLNAME, COLNO, TYPENAME, "LENGTH", "SCALE", "NULLS", C.REMARKS FROM SYSCAT.COLUMNS C
            INNER JOIN SYSCAT.TABLES T ON T.TABSCHEMA = C.TABSCHEMA AND T.TABNAME = C.TABNAME
            INNER JOIN SYSCAT.SCHEMATA S ON S.SCHEMANAME = T.TABSCHEMA AND S.OWNERTYPE = 'U';
            """);
        return ReadColumnInfos(executor);
    }

    /// <summary>
    /// Reads the rows of a column query (schema, table, column, COLNO, TYPENAME, LENGTH, SCALE,
    /// NULLS, REMARKS) as column infos.
    /// </summary>
    private static IReadOnlyCollection<TableColumnInfo> ReadColumnInfos(IExecutor executor)
    {
        return executor.Read(r =>
        {
            string schema = r.GetString(0);
            string tableName = r.GetString(1);
            string columnName = r.GetString(2);
            // No identity data is read from the catalog, so isAutoInc is false for every column.
            bool isAutoInc = false;
            // Only a NULLS value starting with 'Y' makes the column nullable. Any other first
            // character means NOT NULL.
            bool isNullable = r.GetString(7)[0] == 'Y';
            ColumnDataType dataType;
            // Lower-casing lets the switch match the catalog's type names. Unmatched names go to
            // CUSTOM and keep the lower-cased name.
            string typeName = r.GetString(4).ToLower();
            // LENGTH (ordinal 5) is passed as the size. For decimal and numeric it is the
            // precision, and SCALE (ordinal 6) is read as Int16: DECIMAL(10,2) arrives as LENGTH
            // 10, SCALE 2.
            dataType = typeName switch
            {
                "bigint" => DB2ColumnDataType.BIGINT(isAutoInc, isNullable),
                "binary" => DB2ColumnDataType.BINARY(r.GetInt32(5), isNullable),
                "blob" => DB2ColumnDataType.BLOB(r.GetInt32(5), isNullable),
                "boolean" => DB2ColumnDataType.BOOLEAN(isNullable),
                "char" => DB2ColumnDataType.CHAR(r.GetInt32(5), isNullable),
                "character" => DB2ColumnDataType.CHARACTER(r.GetInt32(5), isNullable),
                "clob" => DB2ColumnDataType.CLOB(r.GetInt32(5), isNullable),
                "date" => DB2ColumnDataType.DATE(isNullable),
                "double" => DB2ColumnDataType.DOUBLE(isNullable),
                "decimal" => DB2ColumnDataType.DECIMAL(r.GetInt32(5), r.GetInt16(6), isNullable),
                "decfloat" => DB2ColumnDataType.DECFLOAT(isNullable),
                "float" => DB2ColumnDataType.FLOAT(isNullable),
                "graphic" => DB2ColumnDataType.GRAPHIC(r.GetInt32(5), isNullable),
                "int" => DB2ColumnDataType.INT(isAutoInc, isNullable),
                "integer" => DB2ColumnDataType.INTEGER(isAutoInc, isNullable),
                "numeric" => DB2ColumnDataType.NUMERIC(r.GetInt32(5), r.GetInt16(6), isNullable),
                "real" => DB2ColumnDataType.REAL(isNullable),
                "smallint" => DB2ColumnDataType.SMALLINT(isAutoInc, isNullable),
                "time" => DB2ColumnDataType.TIME(isNullable),
                "timestamp" => DB2ColumnDataType.TIMESTAMP(isNullable),
                "varbinary" => DB2ColumnDataType.VARBINARY(r.GetInt32(5), isNullable),
                "varchar" => DB2ColumnDataType.VARCHAR(r.GetInt32(5), isNullable),
                "vargraphic" => DB2ColumnDataType.VARGRAPHIC(r.GetInt32(5), isNullable),
                _ => DB2ColumnDataType.CUSTOM(typeName, isNullable),
            };
            // COLNO becomes the column's position and REMARKS its comment.
            return new TableColumnInfo(schema, tableName, columnName, r.GetInt16(3), dataType, null, r.GetNullableString(8));
        });
    }

    public IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session)
    {
        // A table with several foreign keys appears in several rows. Only schema and table are
        // read, and Distinct leaves one pair per table, so each table is loaded once before
        // SelectMany flattens the results.
        var executor = session.NewExecutor("""
            -- 外键
            SELECT CONSTNAME, TABSCHEMA, TABNAME, REFKEYNAME, REFTABSCHEMA, REFTABNAME, FK_COLNAMES, PK_COLNAMES FROM SYSCAT.REFERENCES;
            """);
        // Each referencing table's keys, with their column numbers, are read by LoadTableFKeyInfos.
        return executor.Read(r => (Schema: r.GetString(1), Table: r.GetString(2))).Distinct().SelectMany(t => LoadTableFKeyInfos(session, t.Schema, t.Table));
    }

    public IEnumerable<TableInfo> LoadTableInfos(ISQLSession session)
    {
        // Each table's name fills both name fields, and its REMARKS becomes the comment.
        var executor = session.NewExecutor("""
            -- 表格
            SELECT T.TABSCHEMA, T.TABNAME, T.CARD, T.REMARKS FROM SYSCAT.TABLES T 
            INNER JOIN SYSCAT.SCHEMATA S ON S.SCHEMANAME = T.TABSCHEMA AND S.OWNERTYPE = 'U';
            """);
        return executor.Read(r =>
        {
            string name = r.GetString(1);
            return new TableInfo(r.GetString(0), name, name, r.GetNullableString(3));
        });
    }

    public IEnumerable<TablePKeyInfo> LoadTablePKeyInfos(ISQLSession session)
    {
        // The rows are ordered by COLSEQ so each key's columns arrive in key order. MapBy then
        // groups the column names by table name.
        var columnDic = session.NewExecutor("""
            -- 主键列
            SELECT I.INDSCHEMA, I.INDNAME, I.TABNAME, IC.COLNAME, IC.COLORDER FROM SYSCAT.INDEXCOLUSE IC
            INNER JOIN SYSCAT.INDEXES I ON I.INDSCHEMA = IC.INDSCHEMA AND I.INDNAME = IC.INDNAME
            INNER JOIN SYSCAT.TABCONST C ON C.CONSTNAME = I.INDNAME AND C.TABSCHEMA = I.INDSCHEMA AND C.TABNAME =I.TABNAME AND I.UNIQUERULE = 'P'
            INNER JOIN SYSCAT.SCHEMATA S ON S.SCHEMANAME = I.INDSCHEMA AND S.OWNERTYPE = 'U' ORDER BY I.INDSCHEMA, I.INDNAME, I.TABNAME, IC.COLSEQ;
            """).Read(r =>
            {
                // Any COLORDER whose first character is not 'A' counts as descending.
                return new { Schema = r.GetString(0), Table = r.GetString(2), Column = r.GetString(3), Descending = r.GetString(4)[0] != 'A', Index = 0 };
            }).MapBy(x => x.Table, x => x.Column);

        // The UNIQUERULE 'P' index joined to TABCONST by name gives one row per primary key in a
        // user-owned schema.
        var executor = session.NewExecutor("""
            -- 主键
            SELECT I.INDSCHEMA, INDNAME, I.TABNAME FROM SYSCAT.INDEXES I
            INNER JOIN SYSCAT.TABCONST C ON C.CONSTNAME = I.INDNAME AND C.TABSCHEMA = I.INDSCHEMA AND C.TABNAME =I.TABNAME AND I.UNIQUERULE = 'P'
            INNER JOIN SYSCAT.SCHEMATA S ON S.SCHEMANAME = I.INDSCHEMA AND S.OWNERTYPE = 'U';
            """);
        // Each table's key, with its column numbers, is read by LoadTablePKeyInfo.
        return executor.Read(r => (Schema: r.GetString(0), Table: r.GetString(2))).Select(t => LoadTablePKeyInfo(session, t.Schema, t.Table)!);
    }

    public IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session)
    {
        // TEXT holds the view's defining statement text and is passed as the view body.
        var executor = session.NewExecutor("""
            -- 视图
            SELECT V.VIEWSCHEMA, V.VIEWNAME, V.TEXT
            FROM SYSCAT.VIEWS V
            WHERE V.OWNERTYPE = 'U';
            """);
        return executor.Read(r =>
        {
            string name = r.GetString(1);
            return new ViewInfo(r.GetString(0), name, name, r.GetString(2), false, null);
        });
    }

    /// <summary>
    /// Parsing of the type description is left entirely to DB2ColumnDataType.Parse.
    /// </summary>
    public AmicableResult<ColumnDataType> ResolveDataType(string description, bool isAutoInc, bool isNullable)
    {
        return DB2ColumnDataType.Parse(description, isAutoInc, isNullable);
    }

    public bool TryResolveColumnSymbol(string symbol, out string? alias, [NotNullWhen(true)] out string? column)
    {
        // Splitting at the first dot only means "a.b.c" gives alias "a" and column "b.c", while
        // "x" gives a null alias. The method returns true for every input, including an empty
        // string, which gives column "".
        string[] symbols = symbol.Split('.', 2, StringSplitOptions.None);
        if (symbols.Length == 1)
        {
            alias = null;
            column = symbols[0];
        }
        else
        {
            alias = symbols[0];
            column = symbols[1];
        }
        return true;
    }

    public bool TryResolveTableSymbol(string symbol, out string? schema, [NotNullWhen(true)] out string? table)
    {
        // Splits the same way as column symbols. For names without dots this reverses
        // BuildTableSymbol: "s.t" gives schema "s" and table "t".
        string[] symbols = symbol.Split('.', 2, StringSplitOptions.None);
        if (symbols.Length == 1)
        {
            schema = null;
            table = symbols[0];
        }
        else
        {
            schema = symbols[0];
            table = symbols[1];
        }
        return true;
    }
}
