/*
 * Maps a TDengine database to the modelling types and back again. GetDatabaseInfo reads the
 * database row, the super tables and the child and normal tables from information_schema. It then
 * runs DESCRIBE and SHOW TABLE TAGS for each super table and fills a DatabaseDefinition whose
 * single "default" schema holds super tables as table sets, their children as subtables and the
 * rest as plain tables. BuildScript walks such a definition and writes CREATE statements, while
 * the symbol methods keep table names bare and columns as alias.column. ResolveDataType checks
 * type text with a regex, and the NameValueCollection extensions store typed properties as
 * strings, skipping null ones.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Evmedex.Collections;
using Evmedex.Data.Modelling;

namespace Evmedex.Data.TDengine;

/// <summary>
/// Symbols never carry a schema: a table is its bare name and a column joins an optional alias with
/// a dot, so each Build method is undone by the matching TryResolve method.
/// </summary>
internal sealed class TDengineModeler : IModeler, ISQLSymbolBuilder
{
    public TDengineModeler(INamed provider)
    {
        Provider = provider;
    }

    public INamed Provider { get; }

    /// <summary>
    /// An empty or null alias yields the bare column; for example ("", "v") gives "v" and ("t",
    /// "v") gives "t.v".
    /// </summary>
    public string BuildColumnSymbol(string alias, string column)
    {
        if (string.IsNullOrEmpty(alias))
        {
            return column;
        }
        return alias + '.' + column;
    }

    /// <summary>
    /// Writes one statement a line, in the form the backup writes: "CREATE STABLE IF NOT EXISTS n
    /// (c1 t1,c2 t2) TAGS (g1 t3);" for each table set, "CREATE TABLE IF NOT EXISTS s USING n TAGS
    /// (v1);" for each of its subtables, with the values in the order of the set's tags (NULL for
    /// one it lacks), and "CREATE TABLE IF NOT EXISTS t (c1 t1);" for each plain table. Schemas
    /// are left out, since table symbols carry none.
    /// </summary>
    public void BuildScript(DatabaseDefinition database, StringBuilder scriptBuilder)
    {
        // Field types that come from STableFieldType render their own text, such as a length
        // suffix; any other data type falls back to its name.
        static string Field(DataType dataType) => dataType is STableFieldType fieldType ? fieldType.BuildField() : dataType.Name;

        foreach (SchemaDefinition schema in database.Schemas)
        {
            foreach (TableSetDefinition tableSet in schema.TableSets)
            {
                scriptBuilder.Append("CREATE STABLE IF NOT EXISTS `").Append(tableSet.Name).Append("` (")
                    .AppendJoin(',', tableSet.Columns.OrderBy(c => c.Index).Select(c => $"`{c.Name}` {Field(c.DataType)}"))
                    .Append(") TAGS (")
                    .AppendJoin(',', tableSet.Tags.Select(t => $"`{t.Name}` {Field(t.DataType)}"))
                    .Append(");").AppendLine();
                foreach (SubtableDefinition subtable in tableSet.Subtables)
                {
                    // Each tag value is found by comparing its Tag with == against the set's tag,
                    // so a subtable with no value for a tag gets NULL from Literal at that
                    // position.
                    scriptBuilder.Append("CREATE TABLE IF NOT EXISTS `").Append(subtable.Name).Append("` USING `").Append(tableSet.Name).Append("` TAGS (")
                        .AppendJoin(',', tableSet.Tags.Select(t => Literal(subtable.TagValues.FirstOrDefault(v => v.Tag == t)?.Value)))
                        .Append(");").AppendLine();
                }
            }
            foreach (TableDefinition table in schema.Tables)
            {
                scriptBuilder.Append("CREATE TABLE IF NOT EXISTS `").Append(table.Name).Append("` (")
                    .AppendJoin(',', table.Columns.OrderBy(c => c.Index).Select(c => $"`{c.Name}` {Field(c.DataType)}"))
                    .Append(");").AppendLine();
            }
        }
    }

    /// <summary>
    /// A tag value as an SQL literal: text and times quoted, with backslashes and quotes escaped as
    /// GetDatabaseInfo escapes the database name.
    /// </summary>
    private static string Literal(object? value) => value switch
    {
        null or DBNull => "NULL",
        bool b => b ? "true" : "false",
        DateTime dt => $"'{dt:yyyy-MM-dd HH:mm:ss.fff}'",
        IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
        _ => "'" + value.ToString()!.Replace("\\", "\\\\").Replace("'", "\\'") + "'",
    };

    /// <summary>
    /// The schema argument is ignored and every table symbol is just the table name, matching the
    /// single "default" schema that GetDatabaseInfo builds.
    /// </summary>
    public string BuildTableSymbol(string? schema, string table)
    {
        return table;
    }

    /// <summary>
    /// The session must be a TDengineSession, because its version properties are read through a
    /// cast that throws otherwise. Queries run in order: database, super tables, tables, then
    /// DESCRIBE and SHOW TABLE TAGS for each super table.
    /// </summary>
    public DatabaseDefinition? GetDatabaseInfo(ISQLSession session, IModellingHandler handler)
    {
        DataScheme database = new DataScheme(this);

        // Backslashes are doubled before quotes are escaped, so a'b becomes a\'b; the reverse
        // order would double the backslash added for the quote and end the literal early. A null
        // name interpolates as an empty literal.
        string? dbName = session.DatabaseName?.Replace("\\", "\\\\").Replace("'", "\\'");
        session.NewExecutor($"SELECT name, create_time, `vgroups`, ntables, `replica`, `strict`, `duration`, `keep`, `buffer`, `pagesize`, `pages`, `minrows`, `maxrows`, `comp`, `precision`, status, `retentions`, `single_stable`, `cachemodel`, `cachesize`, `wal_level`, `wal_fsync_period`, `wal_retention_period`, `wal_retention_size`, `stt_trigger`, `table_prefix`, `table_suffix`, `tsdb_pagesize` FROM information_schema.ins_databases WHERE name = '{dbName}';")
            .Execute
            (
                r =>
                {
                    string name = r.GetString(0);

                    // The database name doubles as its display name; this callback runs once for
                    // each matching row.
                    DatabaseDefinition dd = database.Databases.Add(name, name);
                    // The extension overloads below turn each typed value into text and drop null
                    // ones, so a missing setting leaves no key.
                    dd.Properties.Add("created_time", r.GetDateTime(1))
                        .Add("vgroups", r.GetInt32(2))
                        .Add("ntables", r.GetInt64(3))
                        .Add("replica", r.GetNullableByte(4))
                        ;
                    dd.Properties.Add("strict", r.GetNullableString(5));
                    dd.Properties.Add("duration", r.GetNullableString(6));
                    dd.Properties.Add("keep", r.GetNullableString(7));
                    // There is no sbyte overload, so sbyte values such as comp and wal_level bind
                    // to one of the wider integer overloads through implicit conversion.
                    dd.Properties.Add("buffer", r.GetNullableInt32(8))
                        .Add("pagesize", r.GetNullableInt32(9))
                        .Add("pages", r.GetNullableInt32(10))
                        .Add("minrows", r.GetNullableInt32(11))
                        .Add("maxrows", r.GetNullableInt32(12))
                        .Add("comp", r.GetNullableSByte(13))
                        ;
                    dd.Properties.Add("precision", r.GetNullableString(14));
                    dd.Properties.Add("status", r.GetNullableString(15));
                    dd.Properties.Add("retentions", r.GetNullableString(16));
                    dd.Properties.Add("single_stable", r.GetNullableBoolean(17));
                    dd.Properties.Add("cachemodel", r.GetNullableString(18));
                    dd.Properties.Add("cachesize", r.GetNullableInt32(19))
                        .Add("wal_level", r.GetNullableSByte(20))
                        .Add("wal_fsync_period", r.GetNullableInt32(21))
                        .Add("wal_retention_period", r.GetNullableInt32(22))
                        .Add("wal_retention_size", r.GetNullableInt64(23))
                        .Add("stt_trigger", r.GetNullableInt16(24))
                        .Add("table_prefix", r.GetNullableInt16(25))
                        .Add("table_suffix", r.GetNullableInt16(26))
                        .Add("tsdb_pagesize", r.GetNullableInt32(27))
                        ;
                }
            )
            ;
        // The definition is taken back from the scheme rather than from the callback, so the
        // ins_databases query must have produced a row for one to be found here.
        DatabaseDefinition db = database.Databases.First();
        db.Properties.Add("server_version", ((TDengineSession)session).ServerVersion);
        db.Properties.Add("client_version", ((TDengineSession)session).ClientVersion);

        // All tables, super tables and subtables go into this one schema.
        SchemaDefinition schema = db.Schemas.Add("default", "default");

        var stables = session.NewExecutor($"SELECT stable_name, db_name, create_time, columns, `tags`, last_update, table_comment, `watermark`, `max_delay`, `rollup` FROM information_schema.ins_stables WHERE db_name = '{dbName}' ORDER BY stable_name;")
            .Read(r => new
            {
                Name = r.GetString(0),
                CreatedTime = r.GetDateTime(2),
                Columns = r.GetInt32(3),
                Tags = r.GetInt32(4),
                LastUpdate = r.GetDateTime(5),
                Comment = r.GetNullableString(6),
                Watermark = r.GetNullableString(7),
                MaxDelay = r.GetNullableString(8),
                Rollup = r.GetNullableString(9),
            })
            ;
        // Sorting by stable_name and then table_name keeps each super table's children together
        // and in name order.
        var tables = session.NewExecutor($"SELECT table_name, db_name, create_time, columns, stable_name, uid, vgroup_id, `ttl`, table_comment FROM information_schema.ins_tables WHERE type IN ('CHILD_TABLE', 'NORMAL_TABLE') AND db_name = '{dbName}' ORDER BY stable_name, table_name;")
            .Read(r => new
            {
                Name = r.GetString(0),
                CreateTime = r.GetDateTime(2),
                SColumns = r.GetInt32(3),
                STable = r.GetNullableString(4),
                UID = r.GetInt64(5),
                VGroupId = r.GetInt32(6),
                TTL = r.GetNullableInt32(7),
                Comment = r.GetNullableString(8),
            })
            ;

        // Rows with a null stable_name are kept as plain tables. The ins_tables query reads both
        // CHILD_TABLE and NORMAL_TABLE rows, so this holds the tables that belong to no super table.
        foreach (var tbl in tables.Where(t => t.STable is null))
        {
            TableDefinition table = schema.Tables.Add(tbl.Name, tbl.Name, tbl.Name, tbl.Comment!);
            table.Properties.Add("created_time", tbl.CreateTime);
            table.Properties.Add("uid", tbl.UID);
            table.Properties.Add("vgroup_id", tbl.VGroupId);
            table.Properties.Add("ttl", tbl.TTL);
        }

        // Children are grouped under their super table name, with both the group key and each
        // child name matched case-insensitively, so a SHOW TABLE TAGS row finds its ins_tables
        // entry regardless of case.
        var groups = tables.Where(t => t.STable != null).GroupBy(t => t.STable!).Select(tg => new
        {
            STable = tg.Key,
            Tables = tg.Select(t => new
            {
                t.Name,
                t.CreateTime,
                t.UID,
                t.VGroupId,
                t.TTL,
                t.Comment,
            })
            .MapBy(t => t.Name, false, StringComparer.OrdinalIgnoreCase),
        })
        .MapBy(tg => tg.STable, false, StringComparer.OrdinalIgnoreCase);
        foreach (var stableinfo in stables)
        {
            string name = stableinfo.Name;
            TableSetDefinition tableSet = schema.TableSets.Add(name, name, name, stableinfo.Comment!);
            // cindex numbers only the non-tag fields, and tagNames keeps the tags in DESCRIBE
            // order for reading SHOW TABLE TAGS columns later.
            int cindex = 0;
            var tagNames = new List<string>();
            session.NewExecutor($"DESCRIBE `{stableinfo.Name}`;")
                .Execute(r =>
                {
                    // This name is the DESCRIBE field name, not the super table name of the
                    // enclosing loop.
                    string name = r.GetString(0);
                    // Column 1 of the DESCRIBE row holds the type text and column 2 its length,
                    // which STableFieldType.Parse combines.
                    var fieldType = STableFieldType.Parse(r, r => r.GetString(1), r=> r.GetInt32(2));
                    // A field whose note column reads TAG, in any case, becomes a tag and any
                    // other field becomes a column. Example: rows ts, v and loc(TAG) give column
                    // ts at index 0, column v at index 1 and tag loc.
                    if (string.Equals("TAG", r.GetNullableString(3), StringComparison.OrdinalIgnoreCase))
                    {
                        tableSet.Tags.Add(name, name, fieldType);
                        tagNames.Add(name);
                    }
                    else
                    {
                        ColumnDefinition column = tableSet.Columns.Add(cindex++, name, name, name, fieldType, null!);
                        // The check follows the add, so only the first non-tag field, the one at
                        // index 0, becomes the ascending primary key.
                        if (tableSet.Columns.Count == 1)
                        {
                            tableSet.AddPrimaryKeyColumn(column, Ordering.Ascent);
                        }
                    }
                })
                ;

            tableSet.Properties.Add("created_time", stableinfo.CreatedTime);
            tableSet.Properties.Add("columns", stableinfo.Columns);
            tableSet.Properties.Add("tags", stableinfo.Tags);
            tableSet.Properties.Add("last_update", stableinfo.LastUpdate);
            tableSet.Properties.Add("comment", stableinfo.Comment);
            tableSet.Properties.Add("watermark", stableinfo.Watermark);
            tableSet.Properties.Add("max_delay", stableinfo.MaxDelay);
            tableSet.Properties.Add("rollup", stableinfo.Rollup);

            // A super table with no child rows in ins_tables has no group, so no SHOW TABLE TAGS
            // query is run for it.
            var tgroup = groups[name];
            if (tgroup is not null)
            {
                // Tag indexes start at 1 because column 0 of SHOW TABLE TAGS holds the child table
                // name. The tag values follow in DESCRIBE order, while Tags is sorted by name, so
                // each tag is found by its DESCRIBE name. Example: with tags b and a, b is read
                // from column 1 and a from column 2.
                var currTags = Enumerable.Range(0, tagNames.Count).Select(i =>
                {
                    // currTags is a deferred query, so these name lookups are repeated for every
                    // SHOW TABLE TAGS row that iterates it.
                    var tag = tableSet.Tags[tagNames[i]]!;
                    return (Index: i + 1, Tag: tag);
                });

                session.NewExecutor($"SHOW TABLE TAGS FROM `{name}`;")
                    .Execute(r =>
                    {
                        // Column 0 holds the child table name; this name shadows the super table
                        // name above.
                        string name = r.GetString(0);
                        var table = tgroup.Tables[name];
                        if (table is not null)
                        {
                            // The subtable takes its name and comment from the ins_tables entry
                            // rather than from this row.
                            SubtableDefinition subtable = tableSet.Subtables.Add(table.Name, table.Name, comment: table.Comment);

                            foreach (var tag in currTags)
                            {
                                // Values are stored as the reader returns them, so a null tag
                                // arrives as DBNull, which Literal writes as NULL.
                                subtable.TagValues.Add(tag.Tag, r.GetValue(tag.Index));
                            }
                        }
                        else
                        {
                            // A child listed by SHOW TABLE TAGS but absent from the ins_tables
                            // group aborts the whole read.
                            throw new Exception($"{name}。。。");
                        }
                    })
                    ;
            }
        }
        // Only the database definition is returned, not the DataScheme that holds it.
        return db;
    }

    /// <summary>
    /// Group 1 holds a fixed-size type name, and groups 2 and 3 hold a sized text type and its
    /// length. Example: "VARCHAR(20)" cannot reach the end through group 1, so it matches with
    /// group 2 VARCHAR and group 3 20. The \s between a type and UNSIGNED allows exactly one
    /// whitespace character.
    /// </summary>
    static readonly Regex _Pattren = new Regex(@"^\s*(?:(TIMESTAMP|INT|INT\sUNSIGNED|BIGINT|BIGINT\sUNSIGNED|FLOAT|DOUBLE|SMALLINT|SMALLINT\sUNSIGNED|TINYINT|TINYINT\sUNSIGNED|BOOL|)|(?:(BINARY|NCHAR|VARCHAR)\s*\((\d+)\)))\s*$"
        , RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);
    public AmicableResult<ColumnDataType> ResolveDataType(string description, bool isAutoInc, bool isNullable)
    {
        var match = _Pattren.Match(description);
        if (match.Success)
        {
            // A fixed-size type gets length 0 and a sized one gets the parsed digits: "INT
            // UNSIGNED" yields that name with 0, and "NCHAR(8)" yields NCHAR with 8.
            return AmicableResult<ColumnDataType>.From(STableFieldType.Parse(match.Groups, gs => gs[1].Success ? gs[1].Value : gs[2].Value, gs => gs[1].Success ? 0 : int.Parse(gs[3].Value)));
        }

        // Text that the pattern rejects returns a failure carrying the original description
        // instead of throwing.
        return AmicableResult<ColumnDataType>.Failure($"无效的数据类型描述：{description}");
    }

    public bool TryResolveColumnSymbol(string symbol, out string? alias, [NotNullWhen(true)] out string? column)
    {
        // Only the first dot splits, so "t.a.b" gives alias t and column a.b; parsing cannot fail,
        // hence the constant true.
        var terms = symbol.Split('.', 2);
        if (terms.Length == 1)
        {
            alias = null;
            column = symbol;
        }
        else
        {
            alias = terms[0];
            column = terms[1];
        }
        return true;
    }

    /// <summary>
    /// Dots are not treated as a schema separator, so "x.y" resolves to the table "x.y" with no
    /// schema.
    /// </summary>
    public bool TryResolveTableSymbol(string symbol, out string? schema, [NotNullWhen(true)] out string? table)
    {
        schema = null;
        table = symbol;
        return true;
    }
}

/// <summary>
/// Each overload adds a property only when it has a value and returns the collection for chaining;
/// each nullable overload unwraps its value and passes it on to its non-nullable twin.
/// </summary>
static class NameValueCollectionExtension
{
    public static NameValueCollection Add(this NameValueCollection properties, string name, string? value)
    {
        if (value is not null)
        {
            // This binds to NameValueCollection's own Add(string, string), because an instance
            // method wins over an extension, so it does not recurse.
            properties.Add(name, value);
        }
        return properties;
    }

    public static NameValueCollection Add(this NameValueCollection properties, string name, DateTime? value)
    {
        if (value.HasValue)
        {
            return properties.Add(name, value.Value);
        }
        return properties;
    }

    /// <summary>
    /// Times are kept to whole seconds, unlike the millisecond form that Literal writes.
    /// </summary>
    public static NameValueCollection Add(this NameValueCollection properties, string name, DateTime value)
    {
        properties.Add(name, value.ToString("yyyy-MM-dd HH:mm:ss"));
        return properties;
    }

    public static NameValueCollection Add(this NameValueCollection properties, string name, int? value)
    {
        if (value.HasValue)
        {
            return properties.Add(name, value.Value);
        }
        return properties;
    }

    public static NameValueCollection Add(this NameValueCollection properties, string name, int value)
    {
        properties.Add(name, value.ToString());
        return properties;
    }

    public static NameValueCollection Add(this NameValueCollection properties, string name, byte? value)
    {
        if (value.HasValue)
        {
            return properties.Add(name, value.Value);
        }
        return properties;
    }

    public static NameValueCollection Add(this NameValueCollection properties, string name, byte value)
    {
        properties.Add(name, value.ToString());
        return properties;
    }

    public static NameValueCollection Add(this NameValueCollection properties, string name, bool? value)
    {
        if (value.HasValue)
        {
            return properties.Add(name, value.Value);
        }
        return properties;
    }

    /// <summary>
    /// A bool is stored through ToString, as "True" or "False".
    /// </summary>
    public static NameValueCollection Add(this NameValueCollection properties, string name, bool value)
    {
        properties.Add(name, value.ToString());
        return properties;
    }

    public static NameValueCollection Add(this NameValueCollection properties, string name, long? value)
    {
        if (value.HasValue)
        {
            return properties.Add(name, value.Value);
        }
        return properties;
    }

    public static NameValueCollection Add(this NameValueCollection properties, string name, long value)
    {
        properties.Add(name, value.ToString());
        return properties;
    }

    public static NameValueCollection Add(this NameValueCollection properties, string name, short? value)
    {
        if (value.HasValue)
        {
            return properties.Add(name, value.Value);
        }
        return properties;
    }

    public static NameValueCollection Add(this NameValueCollection properties, string name, short value)
    {
        properties.Add(name, value.ToString());
        return properties;
    }
}
