/*
 * Describes one TDengine super table, with its data columns, tags and child tables, and runs its
 * backup and restore. ReadFrom builds an instance from DESCRIBE and a TBNAME-plus-tags query,
 * which gives the CREATE statements. Backup writes those statements to Path/name/name.sql, then
 * has each TableInfo export its rows as CSV under the same folder. Restore walks the backup
 * folders, replays each .sql file line by line and reads the schema back through ReadFrom. It then
 * turns every CSV file into batched INSERT statements for the child table of the same name. Each
 * method has an async twin, and both restore methods dispose the context's session when they
 * finish.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Evmedex.Collections;
using Evmedex.IO;

namespace Evmedex.Data.TDengine
{
    /// <summary>
    /// 表示SuperTable的数据信息
    /// </summary>
    internal sealed class SuperTableInfo
    {
        /// <summary>
        /// Private, so instances come only from ReadFrom and ReadFromAsync, which set CreateSQL,
        /// Columns, Tags and Tables before returning.
        /// </summary>
        private SuperTableInfo(string name) => Name = name;
        public string Name { get; }

        #region 备份和恢复

        /// <summary>
        /// Writes the schema file first and then lets every child table export its rows. Restore
        /// depends on this layout: it matches the .sql file by folder name and each CSV file by its
        /// file name.
        /// </summary>
        public void Backup(BackupRestoreContext context)
        {
            // 先创建基础的SQL文件
            var dir = Path.Combine(context.Path, Name);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            // Opened with append false, so an earlier backup file of the same name is overwritten.
            // The "-- name --" header starts with "--", so Restore logs it but does not execute
            // it.
            using (var writer = new StreamWriter(Path.Combine(dir, Name + ".sql"), false, Encoding.UTF8))
            {
                writer.Write("-- ");
                writer.Write(Name);
                writer.WriteLine(" --");
                writer.WriteLine(CreateSQL);

                // One CREATE TABLE per line, because Restore reads statements line by line and the
                // statements built in ReadFrom contain no line breaks.
                foreach (var table in this.Tables)
                {
                    writer.WriteLine(table.CreateSQL);
                }

                writer.Flush();
            }

            // Each table reads its column list from this instance, so Columns must already be set,
            // as it is for any instance made by ReadFrom.
            foreach (var table in Tables)
            {
                table.Backup(context);
            }
        }

        /// <summary>
        /// Same steps as Backup. A cancellation request stops further CREATE lines and skips every
        /// table export, and the method then returns normally without throwing.
        /// </summary>
        public async Task BackupAsync(BackupRestoreContext context, CancellationToken cancellationToken)
        {
            // 先创建基础的SQL文件
            var dir = Path.Combine(context.Path, Name);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            var filePath = Path.Combine(dir, Name + ".sql");

            using (var writer = new StreamWriter(filePath, false, Encoding.UTF8))
            {
                await writer.WriteAsync("-- ");
                await writer.WriteAsync(Name);
                await writer.WriteLineAsync(" --");
                await writer.WriteLineAsync(CreateSQL);

                foreach (var table in this.Tables)
                {
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        await writer.WriteLineAsync(table.CreateSQL);
                    }
                }

                // The file is still flushed and closed after cancellation, keeping whatever lines
                // were already written.
                await writer.FlushAsync();
            }

            if (!cancellationToken.IsCancellationRequested)
            {
                foreach (var table in Tables)
                {
                    if (!cancellationToken.IsCancellationRequested)
                    {
                        await table.BackupAsync(context, cancellationToken);
                    }
                }
            }
        }

        /// <summary>
        /// Built by ReadFrom in the form CREATE STABLE IF NOT EXISTS name (col type,...) TAGS (tag
        /// type,...); with fields in DESCRIBE order.
        /// </summary>
        public string CreateSQL { get; private set; }

        /// <summary>
        /// Data columns in DESCRIBE order. On restore, CSV fields are matched to them by position,
        /// and TableInfo uses the first one as the time key for its monthly queries.
        /// </summary>
        public STableFieldInfo[] Columns { get; private set; }

        /// <summary>
        /// Fields whose DESCRIBE note is TAG, in the same order as the values written into each
        /// child table's TAGS list.
        /// </summary>
        public STableFieldInfo[] Tags { get; private set; }

        /// <summary>
        /// One entry per row returned by the TBNAME query in ReadFrom, each carrying its own CREATE
        /// TABLE ... USING statement.
        /// </summary>
        public TableInfo[] Tables { get; private set; }

        /// <summary>
        /// Restores every super table found under context.Path. A failing SQL line or CSV file is
        /// logged and skipped, so Failure is returned only for errors outside those inner catches,
        /// such as listing folders or reading the schema back.
        /// </summary>
        public static AmicableResult Restore(BackupRestoreContext context)
        {
            var session = context.Session;

            // One splitter array shared by every CSV line of every file.
            char[] csvSplitter = new[] { ',' };
            try
            {
                // A folder counts as a super table only if it holds a .sql file named after the
                // folder; other folders are passed over.
                foreach (var dir in Directory.EnumerateDirectories(context.Path))
                {
                    var name = Path.GetFileName(dir);
                    var sqlPath = Path.Combine(dir, name + ".sql");
                    if (File.Exists(sqlPath))
                    {
                        context.LogInformation($"开始恢复目录{dir}下的超级表{name}的备份数据...");

                        // The true argument lets the reader detect a byte order mark, such as the
                        // UTF-8 preamble that the writer in Backup emits.
                        using (var reader = new StreamReader(sqlPath, Encoding.UTF8, true))
                        {
                            string? sql;
                            // Reading stops at the first empty line as well as at end of file, so
                            // the statements must not be separated by blank lines.
                            while (!string.IsNullOrEmpty(sql = reader.ReadLine()))
                            {
                                context.LogInformation("即将运行SQL: " + sql + " ...");

                                // Header lines starting with -- are only logged.
                                if (!sql.StartsWith("--"))
                                {
                                    try
                                    {
                                        // Each statement runs on its own, and an error is logged
                                        // while the following lines are still tried. Because the
                                        // statements use IF NOT EXISTS, replaying them over tables
                                        // that already exist does not create duplicates.
                                        session.NewExecutor(sql).Execute();
                                        context.LogInformation("运行SQL完成: " + sql + " ...");
                                    }
                                    catch (Exception ex)
                                    {
                                        context.LogError(ex, "运行SQL时出错: " + sql);
                                    }
                                }
                            }
                        }

                        // 读取创建时的信息
                        var stable = ReadFrom(session, name);

                        // 根据名字和超级表信息来构建表的集合
                        var tables = stable.Tables.MapBy(static t => t.Name, false, StringComparer.OrdinalIgnoreCase);

                        // The schema has just been read back from the database, so column types
                        // come from the live super table. This one builder holds the current
                        // INSERT batch and is reused for every CSV file of this super table.
                        StringBuilder sqlBuilder = new StringBuilder();

                        STableFieldInfo[] columns = stable.Columns;

                        // The number of data columns, which is also the most pieces a CSV line is
                        // split into.
                        int cols = columns.Length;

                        // 必须从次级目录扫描，避免读取第一级的SQL文件
                        var csvFileNames = Directory.EnumerateFiles(dir, "*.csv", SearchOption.AllDirectories);
                        // Files are found in every subfolder, one per child table per month. A
                        // table with data in several months is therefore restored from several
                        // files, each in its own pass.
                        foreach (var csvPath in csvFileNames)
                        {
                            // The file name without extension is the child table name, e.g.
                            // d1001.csv restores into d1001.
                            var tableName = Path.GetFileNameWithoutExtension(csvPath);
                            // The map was built with OrdinalIgnoreCase, so the file name matches
                            // the table name regardless of case.
                            if (tables.TryGet(tableName, out var table))
                            {
                                context.LogInformation($"开始恢复备份文件{Path.GetFileName(csvPath)}中的数据到表格{table.Name}中...");

                                try
                                {
                                    using (var reader = new StreamReader(csvPath, Encoding.UTF8, true))
                                    {
                                        string? line;

                                        int rows = 0;
                                        // An empty line ends the file's data, just as the end of
                                        // the file does.
                                        while (!string.IsNullOrEmpty(line = reader.ReadLine()))
                                        {
                                            // Splitting into at most cols pieces leaves any extra
                                            // commas in the last field: with 3 columns, a,b,c,d
                                            // gives a, b and c,d. A line with fewer pieces than
                                            // columns makes fields[i] throw, which the catch below
                                            // logs, and the rest of that file is dropped.
                                            var fields = line.Split(csvSplitter, cols);
                                            // The INSERT prefix is written only when the builder
                                            // is empty, that is, at the start of each batch.
                                            if (sqlBuilder.Length == 0)
                                            {
                                                sqlBuilder.Append("INSERT INTO ").Append(tableName).Append(" VALUES ");
                                            }

                                            // Each row adds one value tuple, so a batch reads
                                            // INSERT INTO t VALUES  (...) (...) with many rows in
                                            // one statement.
                                            sqlBuilder.Append(" (");
                                            for (int i = 0; i < cols; i++)
                                            {
                                                if (i > 0)
                                                {
                                                    sqlBuilder.Append(',');
                                                }
                                                // Each column's own type turns its CSV text into an
                                                // SQL value, taken in column order.
                                                columns[i].Write(sqlBuilder, fields[i]);
                                            }
                                            sqlBuilder.Append(')');
                                            rows++;

                                            // A batch is sent once it holds more than 2000 rows,
                                            // so 5000 lines go out as batches of 2001, 2001 and
                                            // 998 rows.
                                            if (rows > 2000)
                                            {
                                                // 分次插入
                                                sqlBuilder.Append(';');
                                                var sql = sqlBuilder.ToString();
                                                sqlBuilder.Clear();

                                                rows = 0;
                                                // Each full batch statement is logged in full before
                                                // it runs.
                                                context.LogInformation(sql);
                                                session.NewExecutor(sql).Execute();
                                            }
                                        }

                                        // Sends the rows left after the last full batch. This is
                                        // skipped when the file held no rows or an exact multiple
                                        // of 2001 rows, since the builder is then empty.
                                        if (sqlBuilder.Length > 0)
                                        {
                                            sqlBuilder.Append(';');
                                            var sql = sqlBuilder.ToString();
                                            sqlBuilder.Clear();

                                            rows = 0;
                                            session.NewExecutor(sql).Execute();
                                        }
                                    }
                                    context.LogInformation($"成功恢复备份文件{Path.GetFileName(csvPath)}中的数据到表格{table.Name}中");
                                }
                                catch (Exception ex)
                                {
                                    // Drops a half-built batch so it is not prepended to the next
                                    // file's INSERT. Rows from batches already sent stay in the
                                    // table.
                                    sqlBuilder.Clear();
                                    context.LogError(ex, $"恢复备份文件{Path.GetFileName(csvPath)}中的数据到表格{table.Name}时出错");
                                }
                            }
                            else
                            {
                                // A CSV file whose name matches no child table is logged and
                                // skipped.
                                context.LogError("未发现名称为" + tableName + "的子表");
                            }
                        }
                    }
                }

                // 恢复完成
                return AmicableResult.Succeed();
            }
            catch (Exception ex)
            {
                // Reached only by errors outside the per-statement and per-file catches, and it
                // ends the whole restore.
                context.LogError(ex, "恢复数据时出错");

                return AmicableResult.Failure(ex);
            }
            finally
            {
                // Runs on every path, so context.Session is disposed once Restore returns, even
                // after success.
                session.Dispose();
            }
        }

        /// <summary>
        /// Async twin of Restore with the same folder, SQL and CSV steps. The token is passed to
        /// each statement execution and to ReadFromAsync, but the folder and file loops do not
        /// check it themselves. Exceptions from those calls go through the same catches as in
        /// Restore.
        /// </summary>
        public static async Task<AmicableResult> RestoreAsync(BackupRestoreContext context, CancellationToken cancellationToken)
        {
            var session = context.Session;

            char[] csvSplitter = new[] { ',' };
            try
            {
                foreach (var dir in Directory.EnumerateDirectories(context.Path))
                {
                    var name = Path.GetFileName(dir);
                    var sqlPath = Path.Combine(dir, name + ".sql");
                    if (File.Exists(sqlPath))
                    {
                        context.LogInformation($"开始恢复目录{dir}下的超级表{name}的备份数据...");

                        using (var reader = new StreamReader(sqlPath, Encoding.UTF8, true))
                        {
                            string? sql;
                            // Same rule as in Restore: an empty line ends the .sql file.
                            while (!string.IsNullOrEmpty(sql = await reader.ReadLineAsync()))
                            {
                                context.LogInformation("即将运行SQL: " + sql + " ...");

                                if (!sql.StartsWith("--"))
                                {
                                    try
                                    {
                                        await session.NewExecutor(sql).ExecuteAsync(cancellationToken);
                                        context.LogInformation("运行SQL完成: " + sql + " ...");
                                    }
                                    catch (Exception ex)
                                    {
                                        context.LogError(ex, "运行SQL时出错: " + sql);
                                    }
                                }
                            }
                        }

                        // 读取创建时的信息
                        var stable = await ReadFromAsync(session, name, cancellationToken);

                        // Child tables keyed by name, case-insensitively, so CSV file names can be
                        // matched to them.
                        var tables = stable.Tables.MapBy(static t => t.Name, false, StringComparer.OrdinalIgnoreCase);

                        StringBuilder sqlBuilder = new StringBuilder();

                        STableFieldInfo[] columns = stable.Columns;

                        int cols = columns.Length;

                        // 必须从次级目录扫描，避免读取第一级的SQL文件
                        var csvFileNames = Directory.EnumerateFiles(dir, "*.csv", SearchOption.AllDirectories);
                        foreach (var csvPath in csvFileNames)
                        {
                            var tableName = Path.GetFileNameWithoutExtension(csvPath);
                            if (tables.TryGet(tableName, out var table))
                            {
                                context.LogInformation($"开始恢复备份文件{Path.GetFileName(csvPath)}中的数据到表格{table.Name}中...");

                                try
                                {
                                    using (var reader = new StreamReader(csvPath, Encoding.UTF8, true))
                                    {
                                        string? line;

                                        int rows = 0;
                                        while (!string.IsNullOrEmpty(line = await reader.ReadLineAsync()))
                                        {
                                            // Same split rule as in Restore: extra commas stay in
                                            // the last field, and a short line throws into the
                                            // per-file catch.
                                            var fields = line.Split(csvSplitter, cols);
                                            if (sqlBuilder.Length == 0)
                                            {
                                                sqlBuilder.Append("INSERT INTO ").Append(tableName).Append(" VALUES ");
                                            }

                                            sqlBuilder.Append(" (");
                                            for (int i = 0; i < cols; i++)
                                            {
                                                if (i > 0)
                                                {
                                                    sqlBuilder.Append(',');
                                                }
                                                columns[i].Write(sqlBuilder, fields[i]);
                                            }
                                            sqlBuilder.Append(')');
                                            rows++;

                                            // Same threshold as Restore: a batch goes out after
                                            // 2001 rows.
                                            if (rows > 2000)
                                            {
                                                // 分次插入
                                                sqlBuilder.Append(';');
                                                var sql = sqlBuilder.ToString();
                                                sqlBuilder.Clear();

                                                rows = 0;
                                                context.LogInformation(sql);
                                                await session.NewExecutor(sql).ExecuteAsync(cancellationToken);
                                            }
                                        }

                                        if (sqlBuilder.Length > 0)
                                        {
                                            sqlBuilder.Append(';');
                                            var sql = sqlBuilder.ToString();
                                            sqlBuilder.Clear();

                                            rows = 0;
                                            await session.NewExecutor(sql).ExecuteAsync(cancellationToken);
                                        }
                                    }
                                    context.LogInformation($"成功恢复备份文件{Path.GetFileName(csvPath)}中的数据到表格{table.Name}中");
                                }
                                catch (Exception ex)
                                {
                                    // Clears a partial batch so the next file starts a fresh
                                    // INSERT.
                                    sqlBuilder.Clear();
                                    context.LogError(ex, $"恢复备份文件{Path.GetFileName(csvPath)}中的数据到表格{table.Name}时出错");
                                }
                            }
                            else
                            {
                                context.LogError("未发现名称为" + tableName + "的子表");
                            }
                        }
                    }
                }

                // 恢复完成
                return AmicableResult.Succeed();
            }
            catch (Exception ex)
            {
                context.LogError(ex, "恢复数据时出错");

                return AmicableResult.Failure(ex);
            }
            finally
            {
                session.Dispose();
            }
        }

        #endregion

        #region 数据信息获取

        /// <summary>
        /// Lists super table names with SHOW STABLES, then reads each one in full. ToList collects
        /// all the names before the per-table DESCRIBE and TBNAME queries run on the same session.
        /// </summary>
        public static IEnumerable<SuperTableInfo> ReadFrom(IDbSQLSession session)
        {
            // 先读取STable的名称
            var superTables = session
                .NewExecutor("SHOW STABLES;")
                .Read(static r => r.GetString(0));

            List<SuperTableInfo> infos = new List<SuperTableInfo>();
            foreach (var superTable in superTables.ToList())
            {
                infos.Add(ReadFrom(session, superTable));
            }

            return infos;
        }

        /// <summary>
        /// Async twin of ReadFrom(session), reading the super tables one after another rather than
        /// in parallel.
        /// </summary>
        public static async Task<IEnumerable<SuperTableInfo>> ReadFromAsync(IDbSQLSession session, CancellationToken cancellationToken)
        {
            // 先读取STable的名称
            var superTables = await session
                .NewExecutor("SHOW STABLES;")
                .ReadAsync(static r => r.GetString(0), cancellationToken);

            List<SuperTableInfo> infos = new List<SuperTableInfo>();
            foreach (var superTable in superTables.ToList())
            {
                infos.Add(await ReadFromAsync(session, superTable, cancellationToken));
            }

            return infos;
        }

        /// <summary>
        /// Splits the DESCRIBE rows into columns and tags and builds the CREATE STABLE statement.
        /// It then runs SELECT TBNAME,&lt;tags&gt; FROM name and turns each returned row into a
        /// TableInfo with a CREATE TABLE ... USING ... TAGS (...) statement.
        /// </summary>
        public static SuperTableInfo ReadFrom(IDbSQLSession session, string name)
        {
            List<STableFieldInfo> columns = new List<STableFieldInfo>();
            List<STableFieldInfo> tags = new List<STableFieldInfo>();

            session
                .NewExecutor($@"DESCRIBE {name};")
                .Execute(r =>
                {
                    // Column 3 of the DESCRIBE result is read as the note. TAG, in any letter
                    // case, marks a tag; anything else, null included, marks a data column.
                    var note = r.GetNullableString(3);
                    STableFieldInfo field = STableFieldInfo.Read(r);
                    if (string.Equals(note, "TAG", StringComparison.OrdinalIgnoreCase))
                    {
                        tags.Add(field);
                    }
                    else
                    {
                        columns.Add(field);
                    }
                });

            var stableInfo = new SuperTableInfo(name)
            {
                Columns = columns.ToArray(),
                Tags = tags.ToArray()
            };

            // 构建SQL语句
            var createSQLBuilder = new StringBuilder("CREATE STABLE IF NOT EXISTS ");
            // Collects the tag names so the child-table query returns them right after TBNAME.
            var readSQLBuilder = new StringBuilder("SELECT TBNAME");
            createSQLBuilder.Append(name).Append(" (");
            for (int i = 0; i < columns.Count; i++)
            {
                STableFieldInfo field = columns[i];
                if (i > 0)
                {
                    createSQLBuilder.Append(',');
                }

                // Each entry is the field name followed by the type text from BuildField.
                createSQLBuilder.Append(field.Name).Append(' ').Append(field.BuildField());
            }
            createSQLBuilder.Append(") TAGS (");
            for (int i = 0; i < tags.Count; i++)
            {
                STableFieldInfo field = tags[i];
                if (i > 0)
                {
                    createSQLBuilder.Append(',');
                }

                createSQLBuilder.Append(field.Name).Append(' ').Append(field.BuildField());

                // Tags are appended to both statements in the same order, so tag i is result
                // column i + 1 in the query below.
                readSQLBuilder.Append(',').Append(field.Name);
            }
            createSQLBuilder.Append(");");
            stableInfo.CreateSQL = createSQLBuilder.ToString();

            // For tags location and groupid on meters this gives SELECT TBNAME,location,groupid
            // FROM meters;
            readSQLBuilder.Append(" FROM ").Append(name).Append(';');

            // 子表信息
            var tableInfos = new List<TableInfo>();
            session
                .NewExecutor(readSQLBuilder.ToString())
                .Execute(r =>
                {
                    // Column 0 of the result is TBNAME, the child table name.
                    var tname = r.GetString(0);
                    var sb = new StringBuilder("CREATE TABLE IF NOT EXISTS ");
                    sb.Append(tname).Append(" USING ").Append(name).Append(" TAGS (");
                    for (int i = 0; i < tags.Count; i++)
                    {
                        if (i > 0)
                        {
                            sb.Append(',');
                        }

                        // i + 1 skips the TBNAME column; each tag writes its value as SQL text for
                        // the TAGS list.
                        tags[i].Write(sb, r, i + 1);
                    }
                    sb.Append(");");

                    tableInfos.Add(new TableInfo(stableInfo, tname, sb.ToString()));
                });

            // The same stableInfo instance that each TableInfo points to receives the array here,
            // after the query has finished.
            stableInfo.Tables = tableInfos.ToArray();

            return stableInfo;
        }

        /// <summary>
        /// Async twin of ReadFrom(session, name), filling CreateSQL, Columns, Tags and Tables the
        /// same way.
        /// </summary>
        public static async Task<SuperTableInfo> ReadFromAsync(IDbSQLSession session, string name, CancellationToken cancellationToken)
        {
            List<STableFieldInfo> columns = new List<STableFieldInfo>();
            List<STableFieldInfo> tags = new List<STableFieldInfo>();

            await session
                .NewExecutor($@"DESCRIBE {name};")
                .ExecuteAsync(r =>
                {
                    // Same rule as in ReadFrom: a TAG note in column 3 marks a tag.
                    var note = r.GetNullableString(3);
                    STableFieldInfo field = STableFieldInfo.Read(r);
                    if (string.Equals(note, "TAG", StringComparison.OrdinalIgnoreCase))
                    {
                        tags.Add(field);
                    }
                    else
                    {
                        columns.Add(field);
                    }
                }, cancellationToken);

            var stableInfo = new SuperTableInfo(name)
            {
                Columns = columns.ToArray(),
                Tags = tags.ToArray()
            };

            // 构建SQL语句
            var createSQLBuilder = new StringBuilder("CREATE STABLE IF NOT EXISTS ");
            var readSQLBuilder = new StringBuilder("SELECT TBNAME");
            createSQLBuilder.Append(name).Append(" (");
            for (int i = 0; i < columns.Count; i++)
            {
                STableFieldInfo field = columns[i];
                if (i > 0)
                {
                    createSQLBuilder.Append(',');
                }

                createSQLBuilder.Append(field.Name).Append(' ').Append(field.BuildField());
            }
            createSQLBuilder.Append(") TAGS (");
            for (int i = 0; i < tags.Count; i++)
            {
                STableFieldInfo field = tags[i];
                if (i > 0)
                {
                    createSQLBuilder.Append(',');
                }

                createSQLBuilder.Append(field.Name).Append(' ').Append(field.BuildField());

                // Same order rule as in ReadFrom: tag i is result column i + 1.
                readSQLBuilder.Append(',').Append(field.Name);
            }
            createSQLBuilder.Append(");");
            stableInfo.CreateSQL = createSQLBuilder.ToString();

            readSQLBuilder.Append(" FROM ").Append(name).Append(';');

            // 子表信息
            var tableInfos = new List<TableInfo>();
            await session
                .NewExecutor(readSQLBuilder.ToString())
                .ExecuteAsync(r =>
                {
                    var tname = r.GetString(0);
                    var sb = new StringBuilder("CREATE TABLE IF NOT EXISTS ");
                    sb.Append(tname).Append(" USING ").Append(name).Append(" TAGS (");
                    for (int i = 0; i < tags.Count; i++)
                    {
                        if (i > 0)
                        {
                            sb.Append(',');
                        }

                        // i + 1 skips the TBNAME column.
                        tags[i].Write(sb, r, i + 1);
                    }
                    sb.Append(");");

                    tableInfos.Add(new TableInfo(stableInfo, tname, sb.ToString()));
                }, cancellationToken);
            stableInfo.Tables = tableInfos.ToArray();

            return stableInfo;
        }
        #endregion
    }

}
