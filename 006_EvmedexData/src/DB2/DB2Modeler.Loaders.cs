/*
 * Runs narrowed catalog queries that fill the schema model of a DB2 database from the SYSCAT
 * views. Each method builds a command whose {0} and {1} markers are filled by positional
 * parameters in the order they are added, then maps rows with ReadFirst for one object or Read for
 * many. Every query wraps the schema parameter in COALESCE with CURRENT SCHEMA and keeps to
 * user-owned ('U') schemas or views. Column lists go through the shared ReadColumnInfos, and the
 * key loaders refer to columns by COLNO rather than by name.
 */
using Evmedex.Data.Modelling;
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Data.DB2;

/// <summary>
/// The ISchemasLoader members narrowed to one schema, table or view. They read the same catalog
/// views as the overloads without names; a null schema name stands for the session's CURRENT
/// SCHEMA. Key columns are given by COLNO, the Index of the loaded columns.
/// </summary>
internal sealed partial class DB2Modeler
{
    /// <summary>
    /// Returns null when no row matches, for instance when the named schema exists but its
    /// OWNERTYPE is not 'U'.
    /// </summary>
    public SchemaInfo? LoadSchemaInfo(ISQLSession session, string schemaName)
    {
        return session.NewExecutor("""
            -- 架构
            SELECT SCHEMANAME,REMARKS FROM SYSCAT.SCHEMATA WHERE OWNERTYPE = 'U' AND SCHEMANAME = COALESCE({0}, CURRENT SCHEMA)
            """)
            .AddParameter(schemaName)
            .ReadFirst(r =>
            {
                string name = r.GetString(0);
                return new SchemaInfo(name, name, r.GetNullableString(1));
            });
    }

    /// <summary>
    /// The join on SYSCAT.SCHEMATA drops tables of schemas not owned with type 'U'. No TYPE filter
    /// is applied, so every SYSCAT.TABLES row of the schema that the query returns yields a
    /// TableInfo.
    /// </summary>
    public IEnumerable<TableInfo> LoadTableInfos(ISQLSession session, string schemaName)
    {
        return session.NewExecutor("""
            -- 表格
            SELECT T.TABSCHEMA, T.TABNAME, T.CARD, T.REMARKS FROM SYSCAT.TABLES T 
            INNER JOIN SYSCAT.SCHEMATA S ON S.SCHEMANAME = T.TABSCHEMA AND S.OWNERTYPE = 'U'
            WHERE T.TABSCHEMA = COALESCE({0}, CURRENT SCHEMA);
            """)
            .AddParameter(schemaName)
            .Read(r =>
            {
                // Columns are read by position: 0 is the schema, 1 the name and 3 the remarks,
                // which may be null.
                string name = r.GetString(1);
                return new TableInfo(r.GetString(0), name, name, r.GetNullableString(3));
            });
    }

    /// <summary>
    /// The table name binds to {1} only because it is the second parameter added, so swapping the
    /// two AddParameter calls would swap what the markers compare.
    /// </summary>
    public TableInfo? LoadTableInfo(ISQLSession session, string schemaName, string tableName)
    {
        return session.NewExecutor("""
            -- 表格
            SELECT T.TABSCHEMA, T.TABNAME, T.CARD, T.REMARKS FROM SYSCAT.TABLES T 
            INNER JOIN SYSCAT.SCHEMATA S ON S.SCHEMANAME = T.TABSCHEMA AND S.OWNERTYPE = 'U'
            WHERE T.TABSCHEMA = COALESCE({0}, CURRENT SCHEMA) AND T.TABNAME = {1};
            """)
            .AddParameter(schemaName)
            .AddParameter(tableName)
            .ReadFirst(r =>
            {
                string name = r.GetString(1);
                return new TableInfo(r.GetString(0), name, name, r.GetNullableString(3));
            });
    }

    /// <summary>
    /// Views are filtered on the view's own OWNERTYPE in SYSCAT.VIEWS, not through a join to
    /// SYSCAT.SCHEMATA as for tables.
    /// </summary>
    public IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session, string schemaName)
    {
        return session.NewExecutor("""
            -- 视图
            SELECT V.VIEWSCHEMA, V.VIEWNAME, V.TEXT
            FROM SYSCAT.VIEWS V
            WHERE V.OWNERTYPE = 'U' AND V.VIEWSCHEMA = COALESCE({0}, CURRENT SCHEMA);
            """)
            .AddParameter(schemaName)
            .Read(r =>
            {
                string name = r.GetString(1);
                // TEXT is read with GetString, not GetNullableString, so this mapping takes the
                // view text as present in every row.
                return new ViewInfo(r.GetString(0), name, name, r.GetString(2), false, null);
            });
    }

    public ViewInfo? LoadViewInfo(ISQLSession session, string schemaName, string viewName)
    {
        return session.NewExecutor("""
            -- 视图
            SELECT V.VIEWSCHEMA, V.VIEWNAME, V.TEXT
            FROM SYSCAT.VIEWS V
            WHERE V.OWNERTYPE = 'U' AND V.VIEWSCHEMA = COALESCE({0}, CURRENT SCHEMA) AND V.VIEWNAME = {1};
            """)
            .AddParameter(schemaName)
            .AddParameter(viewName)
            .ReadFirst(r =>
            {
                string name = r.GetString(1);
                return new ViewInfo(r.GetString(0), name, name, r.GetString(2), false, null);
            });
    }

    /// <summary>
    /// The join to SYSCAT.TABLES has no TYPE filter, so it keeps any column whose owner row exists.
    /// LoadViewColumnInfos differs only by T.TYPE = 'V'. Both hand the executor, with both
    /// parameters added, to ReadColumnInfos.
    /// </summary>
    public IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session, string schemaName, string tableName)
    {
        return ReadColumnInfos(session.NewExecutor("""
            -- 列
            SELECT C.TABSCHEMA, C.TABNAME, COLNAME, COLNO, TYPENAME, "LENGTH", "SCALE", "NULLS", C.REMARKS FROM SYSCAT.COLUMNS C
            INNER JOIN SYSCAT.TABLES T ON T.TABSCHEMA = C.TABSCHEMA AND T.TABNAME = C.TABNAME
            WHERE C.TABSCHEMA = COALESCE({0}, CURRENT SCHEMA) AND C.TABNAME = {1};
            """)
            .AddParameter(schemaName)
            .AddParameter(tableName));
    }

    public IEnumerable<TableColumnInfo> LoadViewColumnInfos(ISQLSession session, string schemaName, string viewName)
    {
        return ReadColumnInfos(session.NewExecutor("""
            -- 视图列
            SELECT C.TABSCHEMA, C.TABNAME, COLNAME, COLNO, TYPENAME, "LENGTH", "SCALE", "NULLS", C.REMARKS FROM SYSCAT.COLUMNS C
            INNER JOIN SYSCAT.TABLES T ON T.TABSCHEMA = C.TABSCHEMA AND T.TABNAME = C.TABNAME AND T.TYPE = 'V'
            WHERE C.TABSCHEMA = COALESCE({0}, CURRENT SCHEMA) AND C.TABNAME = {1};
            """)
            .AddParameter(schemaName)
            .AddParameter(viewName));
    }

    /// <summary>
    /// Returns null when the table has no primary key. Key columns come in key order (COLSEQ).
    /// </summary>
    public TablePKeyInfo? LoadTablePKeyInfo(ISQLSession session, string schemaName, string tableName)
    {
        // Joins the primary key constraint to its key columns and then to SYSCAT.COLUMNS to turn
        // each column name into its COLNO. COLNO is read as a 16-bit value and widened to int.
        var keys = session.NewExecutor("""
            -- 主键
            SELECT C.TABSCHEMA, C.TABNAME, C.CONSTNAME, COL.COLNO, C.REMARKS FROM SYSCAT.TABCONST C
            INNER JOIN SYSCAT.KEYCOLUSE K ON K.CONSTNAME = C.CONSTNAME AND K.TABSCHEMA = C.TABSCHEMA AND K.TABNAME = C.TABNAME
            INNER JOIN SYSCAT.COLUMNS COL ON COL.TABSCHEMA = K.TABSCHEMA AND COL.TABNAME = K.TABNAME AND COL.COLNAME = K.COLNAME
            WHERE C.TYPE = 'P' AND C.TABSCHEMA = COALESCE({0}, CURRENT SCHEMA) AND C.TABNAME = {1}
            ORDER BY K.COLSEQ;
            """)
            .AddParameter(schemaName)
            .AddParameter(tableName)
            .Read(r => new { Schema = r.GetString(0), Table = r.GetString(1), Name = r.GetString(2), Column = (int)r.GetInt16(3), Comment = r.GetNullableString(4) });
        if (keys.Count == 0)
            return null;
        // A table has at most one primary key, so all rows carry the same schema, table,
        // constraint name and remarks, and the first row supplies them. The column list keeps the
        // query's COLSEQ order: a key on the columns numbered 2 and 0 gives [2, 0].
        var first = keys.First();
        return new TablePKeyInfo(first.Schema, first.Table, first.Name, [.. keys.Select(k => k.Column)], first.Comment);
    }

    /// <summary>
    /// One entry per constraint. Referencing and referenced columns are paired by their place
    /// (COLSEQ) in the two keys.
    /// </summary>
    public IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session, string schemaName, string tableName)
    {
        // PK.COLSEQ = FK.COLSEQ pairs the n-th referencing column with the n-th column of the
        // referenced key named by REFKEYNAME, and FC and PC turn both column names into COLNO
        // values. Read returns all rows, and the grouping below then runs over them in memory.
        return session.NewExecutor("""
            -- 外键
            SELECT R.TABSCHEMA, R.TABNAME, R.CONSTNAME, FC.COLNO, R.REFTABSCHEMA, R.REFTABNAME, PC.COLNO, C.REMARKS FROM SYSCAT.REFERENCES R
            INNER JOIN SYSCAT.TABCONST C ON C.CONSTNAME = R.CONSTNAME AND C.TABSCHEMA = R.TABSCHEMA AND C.TABNAME = R.TABNAME
            INNER JOIN SYSCAT.KEYCOLUSE FK ON FK.CONSTNAME = R.CONSTNAME AND FK.TABSCHEMA = R.TABSCHEMA AND FK.TABNAME = R.TABNAME
            INNER JOIN SYSCAT.KEYCOLUSE PK ON PK.CONSTNAME = R.REFKEYNAME AND PK.TABSCHEMA = R.REFTABSCHEMA AND PK.TABNAME = R.REFTABNAME AND PK.COLSEQ = FK.COLSEQ
            INNER JOIN SYSCAT.COLUMNS FC ON FC.TABSCHEMA = FK.TABSCHEMA AND FC.TABNAME = FK.TABNAME AND FC.COLNAME = FK.COLNAME
            INNER JOIN SYSCAT.COLUMNS PC ON PC.TABSCHEMA = PK.TABSCHEMA AND PC.TABNAME = PK.TABNAME AND PC.COLNAME = PK.COLNAME
            WHERE R.TABSCHEMA = COALESCE({0}, CURRENT SCHEMA) AND R.TABNAME = {1}
            ORDER BY R.CONSTNAME, FK.COLSEQ;
            """)
            .AddParameter(schemaName)
            .AddParameter(tableName)
            .Read(r => new { Schema = r.GetString(0), Table = r.GetString(1), Name = r.GetString(2), Column = (int)r.GetInt16(3), RefSchema = r.GetString(4), RefTable = r.GetString(5), RefColumn = (int)r.GetInt16(6), Comment = r.GetNullableString(7) })
            .GroupBy(f => f.Name)
            .Select(g =>
            {
                // GroupBy keeps groups in the order of their first row and keeps rows in source
                // order, so both lists stay in COLSEQ order. A constraint FK1 on (A, B)
                // referencing (X, Y) gives two rows that form one group, with the COLNOs of A and
                // B and of X and Y; the other fields come from the first row.
                var f = g.First();
                return new TableFKeyInfo(f.Schema, f.Table, g.Key, [.. g.Select(x => x.Column)], f.RefSchema, f.RefTable, [.. g.Select(x => x.RefColumn)], f.Comment);
            });
    }
}
