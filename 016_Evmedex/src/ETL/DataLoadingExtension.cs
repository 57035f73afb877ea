/*
 * Loads rows from source databases into destination tables according to a load scheme. Load runs
 * each enabled task, reads every enabled task source from its data source, and writes the rows in
 * batches into the task's destination table. A source table is either named directly or found by
 * matching a regular expression against the data source's table list, and each one is kept or
 * dropped by a range check against its current load time point. On the first visit to a task, the
 * destination table is created from the column definitions or, in some modes, truncated.
 * Per-column builders supply both the SELECT expressions and the value conversion, while the time
 * or id column builders raise the points stored in the table info that the load record reports. A
 * failure inside the load loop ends the whole run with a failure result instead of going on to
 * later tasks.
 */
using Evmedex.Data;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Evmedex.ETL
{
    /// <summary>
    /// 数据加载扩展类。
    /// </summary>
    public static class DataLoadingExtension
    {
        /// <summary>
        /// Range check used when no table-name match is available. With RangeStart set, the time
        /// point must lie in [RangeStart, RangeStart + RangeLength), or only at or after RangeStart
        /// when RangeLength is null. RangeEnd is consulted only when RangeStart is null, and then
        /// as an exclusive upper bound. With none of them set, every time point passes. Example:
        /// RangeStart S with a RangeLength of 2 hours accepts S and S + 1h59m but rejects S + 2h.
        /// </summary>
        private static bool ResolveUsing(this IDataLoadTaskSource dataSource, DateTime timePoint)
        {
            if (dataSource.RangeStart is not null)
            {
                if (timePoint < dataSource.RangeStart)
                    return false;
                if (dataSource.RangeLength is not null)
                {
                    if (timePoint >= dataSource.RangeStart + dataSource.RangeLength)
                        return false;
                }
            }
            else if (dataSource.RangeEnd is not null && timePoint >= dataSource.RangeEnd)
                return false;
            return true;
        }
        /// <summary>
        /// Pattern-matched variant. It runs the plain check first, then derives a start from the
        /// table name when RangeStart is null and RangeStartFormat is set. It shifts that start
        /// earlier by RangeStartAdvance or, only when that is null, later by RangeStartPostpone,
        /// and then checks the time point against the shifted start and RangeLength. When
        /// RangeStart is set, the shift is also applied to it here, so both the unshifted and the
        /// shifted window must accept the time point.
        /// </summary>
        private static bool ResolveUsing(this IDataLoadTaskSource dataSource, DateTime timePoint, Match match)
        {
            if (!dataSource.ResolveUsing(timePoint))
                return false;

            DateTime? rs = dataSource.RangeStart;
            if (rs is null && !string.IsNullOrEmpty(dataSource.RangeStartFormat))
            {
                // Capture groups 1 onward become format arguments 0 onward; group 0, the whole
                // match, is left out, and groups that did not take part stay null. Example: a
                // pattern with two groups and the format "{0}-{1}" joins the two captured texts
                // with a hyphen. A format that names an index past the last group throws
                // FormatException, which the outer catch in Load turns into a failure result.
                string[] ss = new string[match.Groups.Count - 1];
                for (int i = 1; i < match.Groups.Count; i++)
                {
                    var g = match.Groups[i];
                    if (g.Success)
                        ss[i - 1] = g.Value;
                }
                // DateTime.TryParse uses the current culture. If the formatted text does not
                // parse, rs stays null, the shift and window checks below are skipped, and the
                // table is kept.
                if (DateTime.TryParse(string.Format(dataSource.RangeStartFormat, ss), out var d))
                    rs = d;
            }
            if (rs is not null)
            {
                if (dataSource.RangeStartAdvance is not null)
                {
                    rs -= dataSource.RangeStartAdvance.Value;
                }
                else if (dataSource.RangeStartPostpone is not null)
                {
                    rs += dataSource.RangeStartPostpone.Value;
                }
                // The shifted start is inclusive and rs + RangeLength is exclusive; without
                // RangeLength, only the lower bound applies.
                if (timePoint < rs) return false;

                if (dataSource.RangeLength is not null)
                {
                    if (timePoint >= rs + dataSource.RangeLength) return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 加载数据。
        /// </summary>
        /// <param name="scheme">指定的数据加载模式。</param>
        /// <param name="context">提供数据加载处理上下文。</param>
        /// <returns>返回数据加载结果。</returns>
        public static AmicableResult Load(this IDataLoadScheme scheme, IDataLoadingContext context)
        {
            // A MaxPaceSize of 0 selects batches of 8192 rows. The value sizes both the reusable
            // row buffer and the number of rows sent per bulk insert.
            int paceSize = context.MaxPaceSize == 0 ? 8192 : context.MaxPaceSize;
            var logger = context.Logger;
            // One destination session serves the whole run for DDL, truncation and every bulk
            // insert, and it is disposed when Load returns.
            using var dest = context.GetDestinationSession();
            var now = DateTime.Now;
            // One stopwatch is restarted for each source table. The seconds and records variables
            // add up the per-data-source totals for the final summary.
            var sw = new Stopwatch();
            double seconds = 0d;
            long records = 0;
            try
            {
                logger.Debug("准备导入");
                // One loader is created per enabled task. It builds its column builders and row
                // table once and is reused for every source table of that task.
                var loaders = scheme.DataLoadTasks.Where(t => t.Using).Select(t => new InternalDataSourceLoader(context, t)).ToArray();
                // Flattens the scheme into one (task source, loader) pair for each enabled source
                // of each enabled task.
                var taskSources = from loader in loaders
                                  from ds in loader.Task.DataLoadTaskSources.Where(s => s.Using)
                                  select (ds, loader);
                // Pairs are grouped by data source id, and then by task id below. A task whose
                // sources come from several data sources is therefore visited once per data
                // source, and preparedTasks makes the create-or-truncate step run only on the
                // first visit that found source tables.
                var sourceDatas = taskSources.GroupBy(x => x.ds.Source.Id);
                var preparedTasks = new HashSet<IDataLoadTask>();
                foreach (var sourceData in sourceDatas)
                {
                    // The data source definition is looked up by the grouping key; its description
                    // is used only for logging.
                    var ds = scheme.DataSources[sourceData.Key];
                    logger.Debug("\t准备从数据源" + ds.Description + "导入数据...");
                    long totalRecords = 0;
                    double totalSeconds = 0;
                    var tasks = sourceData.GroupBy(ti => ti.loader.Task.Id);
                    foreach (var task in tasks)
                    {
                        var loader = task.First().loader;
                        var scheduledTask = loader.Task;
                        var destination = scheduledTask.DataLoadTaskDestination;
                        string destTable = destination.Table;
                        logger.Debug($"\t\t准备向目标表{destTable}({destination.Comment})导入数据");
                        var taskSourcesDef = scheduledTask.DataLoadTaskSources;
                        string param = taskSourcesDef.Parameters;
                        DataLoadMode mode = taskSourcesDef.Mode;
                        // Without a time or id column name, incremental and sequential loads
                        // cannot filter, so they are treated as Disposable here and an existing
                        // table gets truncated. GetStatementBuilder likewise adds no WHERE clause
                        // when Parameters is empty.
                        if (string.IsNullOrEmpty(param))
                        {
                            if (mode == DataLoadMode.Incremental || mode == DataLoadMode.Sequential)
                                mode = DataLoadMode.Disposable;
                        }
                        var srcTables = new List<InternalDataSourceTableInfo>();
                        foreach (var taskSource in task)
                        {
                            var src = taskSource.ds;
                            // A fixed table name is checked only against the context's current
                            // load time point. When the context has no time point for that table,
                            // it is taken without any range check.
                            if (!string.IsNullOrEmpty(src.Table))
                            {
                                var timePoint = context.GetCurrentLoadTimePoint(src.Source.Id, src.Table);
                                if (timePoint is not null)
                                {
                                    if (src.ResolveUsing(timePoint.Value))
                                        srcTables.Add(new InternalDataSourceTableInfo(src.Table, src, timePoint, null));
                                }
                                else
                                {
                                    srcTables.Add(new InternalDataSourceTableInfo(src.Table, src, timePoint, null));
                                }
                            }
                            else if (src.TablePattern is not null)
                            {
                                // A pattern source scans every table of the data source, and the
                                // list is requested again for each pattern source of the task.
                                // Each matching name is range-checked with that match's groups.
                                string[] tables = context.GetSourceTables(sourceData.Key).ToArray();
                                foreach (string tbl in tables)
                                {
                                    var match = src.TablePattern.Match(tbl);
                                    if (match.Success)
                                    {
                                        var timePoint = context.GetCurrentLoadTimePoint(src.Source.Id, tbl);
                                        if (timePoint is not null)
                                        {
                                            if (src.ResolveUsing(timePoint.Value, match))
                                                srcTables.Add(new InternalDataSourceTableInfo(tbl, src, timePoint, null));
                                        }
                                        else
                                        {
                                            srcTables.Add(new InternalDataSourceTableInfo(tbl, src, timePoint, null));
                                        }
                                    }
                                }
                            }
                        }
                        // A task with no eligible source table skips table creation and
                        // truncation, and it is not added to preparedTasks.
                        if (srcTables.Count == 0)
                        {
                            logger.Info(string.Format("\t\t未从数据源中发现与当前任务相匹配的表，未导入任何数据到{0}中", destTable));
                        }
                        else
                        {
                            try
                            {
                                long taskRecord = 0;
                                double taskSeconds = 0;
                                string[] destTables = context.GetDestinationTables().ToArray();
                                // BinarySearch assumes the destination table list is sorted under
                                // the same case-insensitive ordinal comparison. A negative index
                                // is read as the table not existing yet.
                                var tabIdx = Array.BinarySearch(destTables, destTable, StringComparer.OrdinalIgnoreCase);
                                bool isFirstPass = preparedTasks.Add(scheduledTask);
                                // A newly created table is empty, so it is not truncated; only an
                                // existing table in Disposable or Fully mode is cleared before
                                // loading. Both happen once per task, before its first source.
                                if (tabIdx < 0 && isFirstPass)// 表还不存在，准备创建
                                {
                                    string tabName = destTable;
                                    // The schema prefix before the first dot is dropped from the
                                    // primary key constraint name: "ods.orders" gives
                                    // "orders_pkey", while the table itself is created under the
                                    // full name.
                                    int j = tabName.IndexOf('.');
                                    if (j > 0)
                                    {
                                        tabName = tabName[(j + 1)..];
                                    }
                                    StringBuilder createTableSQLBuilder = new("create table ");
                                    createTableSQLBuilder.Append(destTable).AppendLine(" (");
                                    // Column definitions follow the destination column order,
                                    // which is also the order of the DataTable columns and of the
                                    // SELECT list, so position i means the same column everywhere.
                                    for (j = 0; j < destination.Columns.Count; j++)
                                    {
                                        var column = destination.Columns[j];
                                        if (j > 0)
                                            createTableSQLBuilder.Append(',').AppendLine();
                                        createTableSQLBuilder.Append('\t').Append(column.Destination).Append(' ').Append(column.Type);
                                        if (column.NotNull)
                                            createTableSQLBuilder.Append(" not null");
                                    }
                                    if (!string.IsNullOrEmpty(destination.PrimaryKey))
                                        createTableSQLBuilder.Append(',').AppendLine().Append("\tconstraint ").Append(tabName).Append("_pkey primary key (").Append(destination.PrimaryKey).Append(')').AppendLine();
                                    createTableSQLBuilder.Append(')');
                                    // Storage options: AppendOnly adds a with-clause whose
                                    // orientation defaults to row, and Distributed is appended
                                    // verbatim after the keyword distributed.
                                    if (destination.AppendOnly)
                                        createTableSQLBuilder.AppendLine().Append("with ( appendonly = true, orientation = ").Append(destination.Orientation ?? "row").Append(" )");
                                    if (!string.IsNullOrEmpty(destination.Distributed))
                                        createTableSQLBuilder.AppendLine().Append("distributed ").Append(destination.Distributed);
                                    createTableSQLBuilder.Append(';');
                                    string createTableSQL = createTableSQLBuilder.ToString();
                                    logger.Debug(createTableSQL);
                                    dest.NewExecutor(createTableSQL).Execute();
                                    // Indexes are created after the table, one btree index per
                                    // definition, using the name and column list exactly as given.
                                    foreach (IDataLoadDestinationIndex di in destination.Indices)
                                    {
                                        string indexSQL = string.Format("create index {0} on {1} using btree ({2});", di.Name, destTable, di.Columns);
                                        logger.Debug(indexSQL);
                                        dest.NewExecutor(indexSQL).Execute();
                                    }
                                    foreach (IDataLoadDesinationColumn col in destination.Columns)
                                    {
                                        if (!string.IsNullOrEmpty(col.Comment))
                                        {
                                            // Single quotes in comments are doubled so the text
                                            // stays inside the SQL string literal; for example,
                                            // it's becomes it''s.
                                            string comSQL = string.Format("comment on column {0}.{1} is '{2}';", destTable, col.Destination, col.Comment.Replace("'", "''"));
                                            logger.Debug(comSQL);
                                            dest.NewExecutor(comSQL).Execute();
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(destination.Comment))
                                    {
                                        string comSQL = string.Format("comment on table {0} is '{1}';", destTable, destination.Comment.Replace("'", "''"));
                                        logger.Debug(comSQL);
                                        dest.NewExecutor(comSQL).Execute();
                                    }
                                    // The DDL is committed before any data is loaded, so the new
                                    // table remains even if the load that follows fails.
                                    dest.Commit();
                                }
                                else if (isFirstPass && (mode == DataLoadMode.Disposable || mode == DataLoadMode.Fully))
                                {
                                    dest.NewExecutor("TRUNCATE TABLE " + destTable).Execute();
                                    dest.Commit();
                                }
                                bool isDestTableReady = true;
                                try
                                {
                                    foreach (var sti in srcTables)
                                    {
                                        int total = 0;
                                        int rowIndex = 0;
                                        logger.Debug($"\t\t\t准备从数据表{sti}导入数据到目标表");
                                        sw.Restart();
                                        // A fresh buffer of paceSize slots is made for each source
                                        // table. Rows are created lazily from the loader's
                                        // DataTable and then overwritten in place for each batch;
                                        // they are never added to that table.
                                        var rows = new DataRow[paceSize];
                                        // Building the statement also points each field builder at
                                        // sti, so the time or id values read below raise sti's
                                        // points.
                                        var sBuilder = loader.GetStatementBuilder(context, sti);
                                        logger.Debug($"\t\t\tJob SQL: {sBuilder}");
                                        try
                                        {
                                            // The reader callback runs once per source row. Reader
                                            // column i holds destination column i because the
                                            // SELECT list follows the builder order.
                                            context.GetSourceSession(sourceData.Key).NewExecutor(sBuilder)
                                                .Execute(r =>
                                                {
                                                    var row = rows[rowIndex];
                                                    if (row is null)
                                                    {
                                                        row = loader.Table.NewRow();
                                                        rows[rowIndex] = row;
                                                    }
                                                    for (int i = 0; i < destination.Columns.Count; i++)
                                                    {
                                                        // Null values are stored as DBNull without calling
                                                        // the builder, so a null time or id value never
                                                        // moves the tracked point.
                                                        if (r.IsDBNull(i))
                                                        {
                                                            row[i] = DBNull.Value;
                                                        }
                                                        else
                                                        {
                                                            row[i] = loader.Builders[i].Read(i, r);
                                                        }
                                                    }
                                                    rowIndex += 1;
                                                    // Full buffers are flushed as they fill. With a
                                                    // paceSize of 8192 and 20000 rows, two inserts of
                                                    // 8192 rows happen here, and the remaining 3616 rows
                                                    // go out after the reader ends.
                                                    if (rowIndex >= paceSize)
                                                    {
                                                        total += rowIndex;
                                                        dest.InsertBulkBy(destTable, rows, 0, rowIndex, null, s => true);
                                                        rowIndex = 0;
                                                    }
                                                });
                                            // Flushes the partly filled last batch; when no rows
                                            // remain, no insert is made.
                                            if (rowIndex > 0)
                                            {
                                                total += rowIndex;
                                                dest.InsertBulkBy(destTable, rows, 0, rowIndex, null, s => true);
                                            }
                                            sw.Stop();
                                            TimeSpan ts = sw.Elapsed;
                                            // Only tables that yielded rows add to the task
                                            // totals. The rps value is rows over elapsed seconds;
                                            // for example, 10000 rows in 4 seconds gives 2500.
                                            if (total > 0)
                                            {
                                                double se = ts.TotalSeconds;
                                                double rps = total / se;
                                                // With a single source table, the message uses the
                                                // task-level indentation, since no per-task summary
                                                // follows.
                                                if (srcTables.Count == 1)
                                                {
                                                    logger.Info(string.Format("\t\t已从{0}导入{2}行数据到{1}中，共耗时{3}秒，平均每秒导入{4}行", sti, destTable, total, se, rps));
                                                }
                                                else
                                                {
                                                    logger.Info(string.Format("\t\t\t已从{0}导入{2}行数据到{1}中，共耗时{3}秒，平均每秒导入{4}行", sti, destTable, total, se, rps));
                                                }
                                                taskRecord += total;
                                                taskSeconds += se;
                                            }
                                            else
                                            {
                                                if (srcTables.Count == 1)
                                                {
                                                    logger.Info(string.Format("\t\t未从{0}导入任何数据到{1}中", sti, destTable));
                                                }
                                                else
                                                {
                                                    logger.Info(string.Format("\t\t\t未从{0}导入任何数据到{1}中", sti, destTable));
                                                }
                                            }
                                            // The success record reads TimePoint and IdPoint from
                                            // sti. These now hold the highest tracked values seen
                                            // in this load, or their starting values when none
                                            // were read.
                                            context.WriteRecord(InternalDataLoadTaskLoadRecord.Succeed(scheme.Id, scheduledTask, sti, total, ts));
                                        }
                                        catch (Exception exWrite)
                                        {
                                            // A failure is recorded for this table and then
                                            // rethrown with the statement text. That skips the
                                            // remaining tables and tasks through the catch below,
                                            // which returns a failure result.
                                            context.WriteRecord(InternalDataLoadTaskLoadRecord.Error(scheme.Id, scheduledTask, sti, exWrite.ToString()));
                                            throw new DataException($"加载数据时出错：{sBuilder}", exWrite);
                                        }
                                    }
                                    // The per-task summary is logged only when there are several
                                    // source tables, but the totals are added either way.
                                    if (taskRecord > 0)
                                    {
                                        if (srcTables.Count > 1)
                                        {
                                            logger.Info(string.Format("\t\t已完成对目标表{0}的全部数据导入，共导入{1}行数据，共耗时{2}秒，平均每秒导入{3}行数据", destTable, taskRecord, taskSeconds, taskRecord / taskSeconds));
                                        }
                                        totalRecords += taskRecord;
                                        totalSeconds += taskSeconds;
                                    }
                                }
                                catch (Exception exUsing)
                                {
                                    if (isDestTableReady)
                                    {
                                        logger.Error($"从数据源导入{destTable}数据时失败", exUsing);
                                        return AmicableResult.Failure($"从数据源导入{destTable}数据时失败：{exUsing}");
                                    }
                                    else
                                    {
                                        logger.Error($"创建数据表{destTable}失败", exUsing);
                                        return AmicableResult.Failure($"创建数据表{destTable}失败：{exUsing}");
                                    }
                                }
                            }
                            catch (Exception exTask)
                            {
                                // Failures while listing, creating or truncating the destination
                                // table end up here.
                                logger.Error($"从数据源[{task.First().ds.Source.Description}]导入数据时失败", exTask);
                                return AmicableResult.Failure($"从数据源[{task.First().ds.Source.Description}]导入数据时失败：{exTask}");
                            }
                        }
                    }
                    // Per-data-source summary, with totals summed over that data source's tasks.
                    logger.Info(string.Format("\t已完成对数据源{0}的全部数据导入，共导入{1}行数据，共耗时{2}秒，平均每秒导入{3}行数据", ds.Description, totalRecords, totalSeconds, totalRecords / totalSeconds));
                    records += totalRecords;
                    seconds += totalSeconds;
                }

                logger.Info(string.Format("已完成对所有目标表的全部数据导入，共导入{0}行数据，共耗时{1}秒，平均每秒导入{2}行数据", records, seconds, records / seconds));
                // The loaders, and with them their DataTables, are disposed after every data
                // source has been processed.
                foreach (var loader in loaders)
                    loader.Dispose();
                return AmicableResult.Succeed();
            }
            catch (Exception exLoad)
            {
                logger.Error($"数据导入失败", exLoad);
                return AmicableResult.Failure($"数据导入失败：{exLoad}");
            }
        }

        /// <summary>
        /// Pairs one concrete source table name with its task source definition and the load points
        /// for that table. TimePoint starts as the context's current load time point, and IdPoint
        /// is always passed as null by Load; both can only rise during a load.
        /// </summary>
        private sealed class InternalDataSourceTableInfo
        {
            public InternalDataSourceTableInfo(string tableName, IDataLoadTaskSource source, DateTime? timePoint, long? idPoint)
            {
                this.TableName = tableName;
                this.Source = source;
                this.TimePoint = timePoint;
                this.IdPoint = idPoint;
            }
            public string TableName { get; }
            public IDataLoadTaskSource Source { get; }

            public DateTime? TimePoint { get; private set; }
            public long? IdPoint { get; private set; }
            /// <summary>
            /// Multi-line description used in Load's log messages. It gives the matched name with
            /// the data source id and description, then the table or pattern, the comment, the
            /// format, the range settings and the properties.
            /// </summary>
            public override string ToString()
            {
                var sb = new StringBuilder(TableName);
                sb.Append(':').Append(Source.Source.Id).Append('[').Append(Source.Source.Description).Append(']').AppendLine();
                if (!string.IsNullOrEmpty(Source.Table))
                    sb.Append("Table:").Append(Source.Table);
                else if (Source.TablePattern is not null)
                    sb.Append("Table Pattern:").Append(Source.TablePattern);
                if (!string.IsNullOrEmpty(Source.Comment))
                    sb.Append('[').Append(Source.Comment).Append(']');
                if (!string.IsNullOrEmpty(Source.TableFormat))
                    sb.Append("; Format:").Append(Source.TableFormat);
                if (Source.RangeStart is not null)
                    sb.AppendLine().Append("Range Start:").Append(Source.RangeStart.Value);
                if (Source.RangeEnd is not null)
                    sb.AppendLine().Append("Range End:").Append(Source.RangeEnd.Value);
                if (!string.IsNullOrEmpty(Source.RangeStartFormat))
                {
                    sb.Append("Range Start Format:").Append(Source.RangeStartFormat);
                    if (Source.RangeStartAdvance is not null)
                        sb.Append("; Advance:").Append(Source.RangeStartAdvance.Value);
                    if (Source.RangeStartPostpone is not null)
                        sb.Append("; Postpone:").Append(Source.RangeStartPostpone.Value);
                }
                if (Source.Properties.Count > 0)
                {
                    sb.AppendLine().Append("Properties:");
                    bool isFirst = true;
                    foreach (string key in Source.Properties.AllKeys)
                    {
                        if (isFirst)
                            isFirst = false;
                        else
                            sb.Append("; ");
                        sb.Append('{').Append(key).Append(':').Append(Source.Properties[key]).Append('}');
                    }
                }
                return sb.ToString();
            }
            /// <summary>
            /// Keeps the maximum: starting from null, reading 10:00 and then 09:00 leaves 10:00.
            /// </summary>
            public void UpdateTimePoint(DateTime timePoint)
            {
                if (TimePoint is null)
                    TimePoint = timePoint;
                else if (timePoint > TimePoint)
                    TimePoint = timePoint;
            }
            /// <summary>
            /// Same max-keeping rule for id points: reading 7 and then 5 leaves 7.
            /// </summary>
            public void UpdateIdPoint(long idPoint)
            {
                if (IdPoint is null)
                    IdPoint = idPoint;
                else if (idPoint > IdPoint)
                    IdPoint = idPoint;
            }
        }

        private interface IPointUpdater
        {
            void Update(object point);
        }

        /// <summary>
        /// Per-destination-column strategy. Build supplies the SELECT-list expression for a source
        /// table, and Read converts the reader value at a given index through the column type's
        /// accessor.
        /// </summary>
        private abstract class ColumnMemberBuilder
        {
            protected abstract string BuildMember(InternalDataSourceTableInfo tableInfo);
            protected ColumnMemberBuilder(DataAccessor accessor)
            {
                this.Accessor = accessor;
            }
            protected DataAccessor Accessor { get; }
            public virtual object Read(int index, DbDataReader reader)
            {
                return Accessor.Read(reader, index);
            }
            public string Build(InternalDataSourceTableInfo tableInfo)
            {
                return BuildMember(tableInfo);
            }
            /// <summary>
            /// Builds one builder per destination column. It also adds matching columns to the
            /// table in the same order, each named by the column's destination and typed by the
            /// accessor's mapped type.
            /// </summary>
            public static ColumnMemberBuilder[] CreateColumnMemberBuilders(IDataLoadingContext context, IDataLoadTask task, DataTable table)
            {
                var columns = task.DataLoadTaskDestination.Columns;
                var builders = new ColumnMemberBuilder[columns.Count];
                for (int i = 0; i < columns.Count; i++)
                {
                    IDataLoadDesinationColumn column = columns[i];
                    var type = context.ParseColumnType(column.Type);
                    var accessor = type.Accessor;
                    table.Columns.Add(column.Destination, accessor.Map);
                    switch (column.SourceKind)
                    {
                        case ColumnSourceKind.Field:
                            // The column whose source name equals Parameters, compared
                            // case-insensitively, tracks the load point. It tracks a DateTime
                            // point in Incremental mode, or an int or long id in Sequential mode;
                            // any other id type is rejected with an exception.
                            if (task.DataLoadTaskSources.Mode == DataLoadMode.Incremental && string.Equals(column.Source, task.DataLoadTaskSources.Parameters, StringComparison.OrdinalIgnoreCase))
                                builders[i] = new TimePointUpdaterColumnMemberBuilder(accessor, column.Source);
                            else if (task.DataLoadTaskSources.Mode == DataLoadMode.Sequential && string.Equals(column.Source, task.DataLoadTaskSources.Parameters, StringComparison.OrdinalIgnoreCase))
                            {
                                if (accessor.Map == typeof(int))
                                    builders[i] = new IntIdPointUpdaterColumnMemberBuilder(accessor, column.Source);
                                else if (accessor.Map == typeof(long))
                                    builders[i] = new LongIdPointUpdaterColumnMemberBuilder(accessor, column.Source);
                                else
                                    throw new Exception($"无效的标识字段类型：{accessor.Map}");
                            }
                            else
                                builders[i] = new FieldColumnMemberBuilder(accessor, column.Source);
                            break;
                        case ColumnSourceKind.Property:
                            builders[i] = new PropertyColumnMemberBuilder(accessor, column.Source, i);
                            break;
                        case ColumnSourceKind.Constant:
                            builders[i] = new ConstantColumnMemberBuilder(accessor, column.Source, i);
                            break;
                        default:
                            // An unknown source kind stops loader construction with an exception.
                            throw new Exception("无效的字段来源定义：" + column.Source);
                    }
                }
                return builders;
            }
        }
        /// <summary>
        /// Reads a source column named by Content. Build remembers the table info it was built for,
        /// so Build must run before Read, and every Read until the next Build reports to that
        /// table.
        /// </summary>
        private class FieldColumnMemberBuilder : ColumnMemberBuilder
        {
            public FieldColumnMemberBuilder(DataAccessor accessor, string content) : base(accessor)
            {
                this.Content = content;
            }
            protected InternalDataSourceTableInfo? SourceTableInfo { get; private set; }
            protected string Content { get; }
            protected virtual void OnRead(InternalDataSourceTableInfo tableInfo, object value)
            {
            }
            protected override string BuildMember(InternalDataSourceTableInfo tableInfo)
            {
                this.SourceTableInfo = tableInfo;
                return this.Content;
            }
            public override object Read(int index, DbDataReader reader)
            {
                object v = base.Read(index, reader);
                // OnRead receives the value after the accessor has converted it.
                this.OnRead(this.SourceTableInfo!, v);
                return v;
            }
        }
        private sealed class TimePointUpdaterColumnMemberBuilder : FieldColumnMemberBuilder
        {
            public TimePointUpdaterColumnMemberBuilder(DataAccessor accessor, string content) : base(accessor, content)
            {
            }
            /// <summary>
            /// The accessor must yield a DateTime; any other boxed type makes this cast throw.
            /// </summary>
            protected override void OnRead(InternalDataSourceTableInfo tableInfo, object value)
            {
                tableInfo.UpdateTimePoint((DateTime)value);
            }
        }
        private sealed class LongIdPointUpdaterColumnMemberBuilder : FieldColumnMemberBuilder
        {
            public LongIdPointUpdaterColumnMemberBuilder(DataAccessor accessor, string content) : base(accessor, content)
            {
            }
            protected override void OnRead(InternalDataSourceTableInfo tableInfo, object value)
            {
                // The accessor must yield a boxed long for this cast to succeed.
                tableInfo.UpdateIdPoint((long)value);
            }
        }
        private sealed class IntIdPointUpdaterColumnMemberBuilder : FieldColumnMemberBuilder
        {
            public IntIdPointUpdaterColumnMemberBuilder(DataAccessor accessor, string content) : base(accessor, content)
            {
            }
            protected override void OnRead(InternalDataSourceTableInfo tableInfo, object value)
            {
                // The int value is widened to long before the id point is updated.
                tableInfo.UpdateIdPoint((int)value);
            }
        }
        private sealed class ConstantColumnMemberBuilder : ColumnMemberBuilder
        {
            public ConstantColumnMemberBuilder(DataAccessor accessor, string constant, int index) : base(accessor)
            {
                // The constant text is used as a SQL expression, with an alias made unique by the
                // column index: constant 0 at index 3 gives "0 AS __c_3".
                this.ConstantMember = constant + " AS __c_" + index;
            }
            public string ConstantMember { get; }
            protected override string BuildMember(InternalDataSourceTableInfo tableInfo)
            {
                return this.ConstantMember;
            }
        }
        private sealed class PropertyColumnMemberBuilder : ColumnMemberBuilder
        {
            public PropertyColumnMemberBuilder(DataAccessor accessor, string propertyName, int index) : base(accessor)
            {
                this.PropertyName = propertyName;
                this.Index = index;
            }
            public string PropertyName { get; }
            public int Index { get; }
            protected override string BuildMember(InternalDataSourceTableInfo tableInfo)
            {
                // Takes the SQL expression from the task source's properties, so one task can
                // select a different value for each source. A value of 'east' at index 2 gives
                // "'east' AS __p_2".
                return tableInfo.Source.Properties[this.PropertyName] + " AS __p_" + this.Index;
            }
        }
        /// <summary>
        /// Outcome of loading one source table, handed to the context through WriteRecord.
        /// </summary>
        private sealed class InternalDataLoadTaskLoadRecord : IDataLoadTaskLoadRecord
        {
            private InternalDataLoadTaskLoadRecord(int schemeId, IDataLoadTask task, InternalDataSourceTableInfo srcTableInfo)
            {
                this.SchemeId = schemeId;
                this.Task = task;
                this.SourceTableInfo = srcTableInfo;
            }
            public int SchemeId { get; }
            public IDataLoadTask Task { get; }
            public InternalDataSourceTableInfo SourceTableInfo { get; }
            public int Source => this.SourceTableInfo.Source.Source.Id;
            public string TaskName => this.Task.Name;
            public string TableName => this.SourceTableInfo.TableName;
            public DateTime FinishedTime { get; private set; }
            /// <summary>
            /// These are read live from the table info, so they show its points at the moment they
            /// are accessed.
            /// </summary>
            public DateTime? LastTimePoint => this.SourceTableInfo.TimePoint;
            public long? LastIdPoint => this.SourceTableInfo.IdPoint;
            public bool IsSuccess { get; private set; }
            public string? ErrorMessage { get; private set; }
            public long Records { get; private set; }
            public double Elapsed { get; private set; }
            /// <summary>
            /// Rows per second on success; for example, 5000 rows over 2 seconds gives 2500. A
            /// failed record reports 0 and carries ErrorMessage instead of Records and Elapsed.
            /// </summary>
            public double RPS => this.IsSuccess ? this.Records / this.Elapsed : 0;

            public static IDataLoadTaskLoadRecord Succeed(int schemeId, IDataLoadTask task, InternalDataSourceTableInfo srcTableInfo, long records, TimeSpan elapsed)
            {
                return new InternalDataLoadTaskLoadRecord(schemeId, task, srcTableInfo)
                {
                    FinishedTime = DateTime.Now,
                    IsSuccess = true,
                    Records = records,
                    Elapsed = elapsed.TotalSeconds
                };
            }
            public static IDataLoadTaskLoadRecord Error(int schemeId, IDataLoadTask task, InternalDataSourceTableInfo srcTableInfo, string errorMessage)
            {
                return new InternalDataLoadTaskLoadRecord(schemeId, task, srcTableInfo)
                {
                    FinishedTime = DateTime.Now,
                    IsSuccess = false,
                    ErrorMessage = errorMessage
                };
            }
        }
        /// <summary>
        /// Per-task state shared across all of the task's source tables: the row-shape DataTable,
        /// the column builders and a single statement builder.
        /// </summary>
        private sealed class InternalDataSourceLoader : IDisposable
        {
            private readonly IDataLoadTask _Task;
            private readonly ColumnMemberBuilder[] _ColumnMemberBuilders;
            private readonly DataTable _Table;
            private readonly SQLStatementBuilder _SQLStatementBuilder;

            public InternalDataSourceLoader(IDataLoadingContext context, IDataLoadTask task)
            {
                this._Task = task;
                this._Table = new DataTable(task.DataLoadTaskDestination.Table);
                this._SQLStatementBuilder = new();
                var columns = task.DataLoadTaskDestination.Columns;
                this._ColumnMemberBuilders = ColumnMemberBuilder.CreateColumnMemberBuilders(context, task, _Table);
            }
            public IDataLoadTask Task => _Task;
            public DataTable Table => _Table;
            public ColumnMemberBuilder[] Builders => _ColumnMemberBuilders;
            /// <summary>
            /// Resets and refills the shared statement builder, so the returned object is valid
            /// only until the next call on this loader. The SELECT list is the builders' members
            /// joined by commas.
            /// </summary>
            public SQLStatementBuilder GetStatementBuilder(IDataLoadingContext context, InternalDataSourceTableInfo tableInfo)
            {
                this._SQLStatementBuilder
                    .Reset()
                    .Append("SELECT ").Append(string.Join(",", _ColumnMemberBuilders.Select(cmb => cmb.Build(tableInfo))))
                    .Append(" FROM ");
                // The FROM clause reads the formatted name; the last load point is kept under the
                // table name as it stands, as the load records are.
                string dataTableName = tableInfo.TableName;
                var dts = tableInfo.Source;
                // TableFormat wraps the name; for example, the format "src.{0}" with the table
                // orders gives src.orders.
                if (!string.IsNullOrEmpty(dts.TableFormat))
                    dataTableName = string.Format(dts.TableFormat, dataTableName);
                this._SQLStatementBuilder.Append(dataTableName);
                // Sequential and Incremental modes add WHERE Parameters > last point, with the
                // point passed as a command parameter, so rows equal to the last point are not
                // read again. With no stored point, or in any other mode, the whole table is read.
                switch (Task.DataLoadTaskSources.Mode)
                {
                    case DataLoadMode.Sequential:
                        {
                            string parameter = Task.DataLoadTaskSources.Parameters;
                            if (!string.IsNullOrEmpty(parameter))
                            {
                                // The last id point is looked up by data source id and table name,
                                // through a different context call from the current time point
                                // that selected the table in Load.
                                var lastIP = context.GetLastLoadIdPoint(tableInfo.Source.Source.Id, tableInfo.TableName);
                                if (lastIP is not null)
                                    this._SQLStatementBuilder.Append(" WHERE ").Append(parameter).Append(">").Append(e => e.AddParameter(lastIP.Value));
                            }
                            break;
                        }
                    case DataLoadMode.Incremental:
                        {
                            string parameter = Task.DataLoadTaskSources.Parameters;
                            if (!string.IsNullOrEmpty(parameter))
                            {
                                // Incremental loads use the last stored time point the same way;
                                // when it is null, the full table is selected.
                                var lastTP = context.GetLastLoadTimePoint(tableInfo.Source.Source.Id, tableInfo.TableName);
                                if (lastTP is not null)
                                    this._SQLStatementBuilder.Append(" WHERE ").Append(parameter).Append(">").Append(e => e.AddParameter(lastTP.Value));
                            }
                            break;
                        }
                }
                return this._SQLStatementBuilder;
            }

            public void Dispose()
            {
                // Only the row-shape table is owned here; the builders and statement builder hold
                // no resources that need releasing.
                _Table.Dispose();
            }
        }
    }
}
