/*
 * Upserts rows read from source queries into a destination table through a staging temporary
 * table. Execute, and ExecuteAsync in the same order with awaited calls, first map destination
 * params to typed DataTable columns and per-column row actions, then empty or create the staging
 * table, stream every reader's records into it in batches of PaceSize, and finally run three
 * statements built here: mark staged rows whose key already exists, update those destination rows,
 * and insert the unmarked rest. The join text built from the key params is shared by the marking
 * and update statements, and the ___status___ column carries the marked state from one statement
 * to the next.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Evmedex.ETL;
using Evmedex.Utils;
using Microsoft.Extensions.Logging;

namespace Evmedex.Data
{
    /// <summary>
    /// 更新写入作业执行器
    /// </summary>
    internal sealed class UpsertDataLoadingJobExecutor : IDataLoadingJobExecutor<IUpsertDataLoadingJobInfo>
    {
        /// <summary>
        /// 构造临时表DDL
        /// </summary>
        private string BuildCreateSQL(IUpsertDataLoadingJobInfo jobInfo)
        {
            // Columns follow Params order, then the ___status___ marker, then a primary key over
            // the IsKey params. For a table tmp with Id INT (key, NotNull) and Name TEXT this
            // yields, one item per line, CREATE TEMP TABLE tmp ( Id INT NOT NULL, Name TEXT,
            // ___status___ INT, CONSTRAINT tmp_pk PRIMARY KEY (Id) );
            var sb = new StringBuilder("CREATE TEMP TABLE ");
            sb.Append(jobInfo.Destination.ProvisionalTable).AppendLine(" (");
            foreach (var p in jobInfo.Destination.Params)
            {
                sb.Append('\t').Append(p.Name).Append(' ').Append(p.Type);
                if (p.NotNull)
                    sb.Append(" NOT NULL");
                sb.Append(',').AppendLine();
            }
            // The marker column is nullable with no default, so every freshly staged row starts as
            // NULL, which is what BuildInsertSQL later selects on.
            sb.AppendLine("\t___status___ INT,");
            sb.Append("\tCONSTRAINT ").Append(jobInfo.Destination.ProvisionalTable).Append("_pk PRIMARY KEY ");
            // Because the key params become the staging primary key, two source records with the
            // same key make the bulk insert into a table created here fail.
            sb.Append('(').Append(string.Join(",", jobInfo.Destination.Params.Where(p => p.IsKey).Select(p => p.Name)));
            sb.Append(')').AppendLine().Append(");").AppendLine();
            return sb.ToString();
        }
        /// <summary>
        /// 构造更新状态SQL
        /// </summary>
        /// <param name="jobInfo">任务</param>
        /// <param name="joins">关联</param>
        private string BuildUpdateStatusSQL(IUpsertDataLoadingJobInfo jobInfo, string joins)
        {
            // Here a is the staging table and b the destination; joins is written as a.key = b.key
            // pairs, an equality that reads the same whichever table each alias names, so the same
            // text also serves BuildUpdateSQL where the aliases are swapped.
            var sb = new StringBuilder("UPDATE ");
            sb.Append(jobInfo.Destination.ProvisionalTable).AppendLine(" AS a SET ___status___ = 1")
                .Append("FROM ").Append(jobInfo.Destination.Table).AppendLine(" AS b")
                .Append("WHERE ").AppendLine(joins);
            return sb.ToString();
        }
        /// <summary>
        /// 构造更新SQL
        /// </summary>
        private string BuildUpdateSQL(IUpsertDataLoadingJobInfo jobInfo, string joins)
        {
            var sb = new StringBuilder("UPDATE ");
            // Only non-key columns are assigned, each from the staged row b and only for rows
            // marked 1, so key values in the destination never change. With non-key Name and Price
            // the SET list reads Name = b.Name, Price = b.Price, one per line.
            sb.Append(jobInfo.Destination.Table).Append(" AS a SET ");
            bool first = true;
            foreach (var p in jobInfo.Destination.Params.Where(p => !p.IsKey))
            {
                if (first)
                    first = false;
                else
                    sb.AppendLine(",");
                sb.Append(p.Name).Append(" = b.").Append(p.Name);
            }
            sb.AppendLine().Append("FROM ").Append(jobInfo.Destination.ProvisionalTable).AppendLine(" b")
                .Append("WHERE b.___status___ = 1 AND ").Append(joins).Append(';').AppendLine();
            var result = sb.ToString();
            return result;
        }
        /// <summary>
        /// 构造插入SQL
        /// </summary>
        private string BuildInsertSQL(IUpsertDataLoadingJobInfo jobInfo)
        {
            var sb = new StringBuilder("INSERT INTO ");
            // One list of all params, keys included, is used for both the target column list and
            // the SELECT, so the positions line up by construction.
            var columns = string.Join(", ", jobInfo.Destination.Params.Select(p => p.Name));
            sb.Append(jobInfo.Destination.Table).Append(" (").Append(columns).Append(')').AppendLine()
                .Append("SELECT ").Append(columns).Append(" FROM ").AppendLine(jobInfo.Destination.ProvisionalTable)
                .AppendLine("WHERE ___status___ IS NULL;");
            return sb.ToString();
        }
        /// <summary>
        /// 执行
        /// </summary>
        public void Execute(IDataLoadingJobExecutingContext context, IUpsertDataLoadingJobInfo jobInfo)
        {
            int total = 0;
            var srcConnection = context.GetConnection(jobInfo.Source.Connection);
            Debug.Assert(srcConnection != null);

            var destConnection = context.GetConnection(jobInfo.Destination.Connection);

            // 根据读取源构造Session增加部分
            var actions = new List<SessionAction>();

            // Each source param becomes a session action that is later applied to every reader
            // executor before it runs, so all readers see the same parameter values.
            if (jobInfo.Source.Params.Length > 0)
            {
                context.Logger.LogInformation("开始装载读取参数...");
                foreach (var param in jobInfo.Source.Params)
                {
                    actions.Add(new ParameterizeSessionAction(srcConnection.Modeler, param.Type, param.Value));
                }
                context.Logger.LogInformation("装载读取参数完成");
            }

            // 加载写入设置
            context.Logger.LogInformation("开始装载写入参数...");
            // The DataTable serves as a factory for rows with typed columns; it gets a generated
            // name and is disposed once loading ends, before the upsert statements run.
            using (var dataTable = new DataTable(SymbolOptions.Default.Generate()))
            {
                var rowActions = new List<DataRowAction>();
                for (int i = 0; i < jobInfo.Destination.Params.Length; i++)
                {
                    var param = jobInfo.Destination.Params[i];
                    // The nullable flag is the inverse of NotNull; a type that cannot be resolved
                    // stops the job before anything touches the staging table.
                    var dtr = destConnection.Modeler.ResolveDataType(param.Type, false, !param.NotNull);
                    if (dtr.IsSuccess)
                    {
                        var dt = dtr.Result;
                        // Columns are added in Params order, so the index i handed to
                        // DataRowAction names the same column in each new row.
                        dataTable.Columns.Add(param.Name, dt.Accessor.Map);
                        // Params with a negative ReaderIndex get a column but no action, so
                        // nothing from the source record is written into it.
                        if (param.ReaderIndex >= 0)
                        {
                            rowActions.Add(new DataRowAction(
                                i,
                                dt,
                                param.NotNull,
                                param.ReaderIndex
                            ));
                        }
                    }
                    else
                        throw new InvalidCastException("给定的数据类型" + param.Type + "无效");
                }
                context.Logger.LogInformation("装载写入参数完成");

                // 如果存在已定义表，强制清空表
                bool tmpExists = true;
                try
                {
                    // A successful DELETE means the staging table already exists in this session;
                    // any failure of it, whatever the cause, is taken to mean the table must be
                    // created.
                    destConnection.Session.NewExecutor("DELETE FROM " + jobInfo.Destination.ProvisionalTable + ";").Execute();
                    context.Logger.LogInformation("已清空临时表");
                }
                catch
                {
                    // 可以确保开启新的事务：
                    destConnection.Session.Rollback();
                    tmpExists = false;
                }

                if (!tmpExists)
                {
                    // 根据写入设置构造临时表
                    string createTmpTable = BuildCreateSQL(jobInfo);

                    try
                    {
                        // Creation errors are logged with the full DDL text and rethrown, ending
                        // the job.
                        destConnection.Session.NewExecutor(createTmpTable).Execute();
                        context.Logger.LogInformation("已创建临时表");
                    }
                    catch (Exception ex)
                    {
                        context.Logger.LogError(ex, "创建临时表出错：" + createTmpTable);
                        throw;
                    }
                }

                // 执行读取加载器
                var rows = new List<DataRow>();
                // Readers run one after another on the same source session and fill one shared
                // buffer, so a batch may mix rows from two readers.
                foreach (var reader in jobInfo.Source.Readers)
                {
                    context.Logger.LogInformation("开始读取加载器-" + (reader.Comment ?? reader.SQL) + "...");
                    var readingExecutor = srcConnection.Session.NewExecutor(reader.SQL);
                    foreach (var action in actions)
                    {
                        action.OnExecutor(readingExecutor);
                    }
                    // Each source record becomes a staged row. A failing column is logged and stops
                    // the job, so no partial row is staged.
                    readingExecutor.Execute((r) =>
                    {
                        var row = dataTable.NewRow();
                        foreach (var ra in rowActions)
                        {
                            try
                            {
                                ra.OnDataRow(row, r);
                            }
                            catch (Exception ex)
                            {
                                context.Logger.LogError(ex,
                                    $"读取{reader.Comment}时出错：写入列序：{ra.Index}；读出列序：{ra.ReaderIndex}");
                                throw;
                            }
                        }
                        rows.Add(row);
                        // With PaceSize 1000 and 2500 records in all, two batches of 1000 are
                        // written inside the callback and the last 500 after the loop, so total
                        // ends at 2500. A PaceSize of zero or less writes after every row, since
                        // Count is at least 1 here.
                        if (rows.Count >= jobInfo.Destination.PaceSize)
                        {
                            destConnection.Session.InsertBulkBy(jobInfo.Destination.ProvisionalTable, rows.ToArray(), s => false, s => true);
                            // total counts rows handed to the staging insert; it is later compared
                            // with the marked count to decide whether an insert is needed.
                            total += rows.Count;
                            rows.Clear();
                            dataTable.Rows.Clear();
                        }
                    });
                    context.Logger.LogInformation("读取加载器-" + (reader.Comment ?? reader.SQL) + "完成");
                }
                // A partial batch left after all readers finish is written here; unlike the
                // batches inside the callback, this write logs the destination table name on
                // failure before rethrowing.
                if (rows.Count > 0)
                {
                    total += rows.Count;
                    try
                    {
                        destConnection.Session.InsertBulkBy(jobInfo.Destination.ProvisionalTable, rows.ToArray(), s => false, s => true);
                    }
                    catch (Exception ex)
                    {
                        context.Logger.LogError(ex, "提交数据出错：" + jobInfo.Destination.Table);
                        throw;
                    }
                }
                context.Logger.LogInformation($"作业{jobInfo.Comment ?? jobInfo.Id}共写入{total}逻辑行数据");
            }

            // When no row was staged, none of the upsert statements run and Commit is not called.
            if (total > 0)
            {
                // 构造关联条件
                var part = new StringBuilder();
                // Keys Id and Code give a.Id = b.Id AND a.Code = b.Code.
                foreach (var param in jobInfo.Destination.Params.Where(p => p.IsKey))
                {
                    if (part.Length > 0)
                        part.Append(" AND ");
                    part.Append("a.").Append(param.Name).Append(" = b.").Append(param.Name);
                }
                var spart = part.ToString();
                // The returned count is the number of staged rows whose key matched an existing
                // destination row.
                int updateRows = destConnection.Session.NewExecutor(BuildUpdateStatusSQL(jobInfo, spart)).Execute();
                if (updateRows > 0)
                {
                    context.Logger.LogInformation($"标记需要更新的行完成，需要更新{updateRows}行");
                    // 构造更新SQL语句
                    string updateSQL = BuildUpdateSQL(jobInfo, spart);
                    int updatedRows = destConnection.Session.NewExecutor(updateSQL).Execute();
                    context.Logger.LogInformation($"已更新{updatedRows}行数据");
                }
                else
                    context.Logger.LogInformation("标记需要更新的行完成，本次不更新任何行");

                // Inserts are derived, not counted: 10 staged rows with 3 marked leave 7, so the
                // INSERT runs; if every row was marked the result is 0 and the INSERT is skipped.
                int insertRows = total - updateRows;
                if (insertRows > 0)
                {
                    int insertedRows = destConnection.Session.NewExecutor(BuildInsertSQL(jobInfo)).Execute();
                    context.Logger.LogInformation($"已插入{insertedRows}行数据");
                }

                // Commit is issued once, after the update and the insert have both run.
                destConnection.Session.Commit();
                context.Logger.LogInformation("更新或插入数据完成");
            }
        }
        /// <summary>
        /// 异步执行
        /// </summary>
        public async Task ExecuteAsync(IDataLoadingJobExecutingContext context, IUpsertDataLoadingJobInfo jobInfo, CancellationToken cancellationToken)
        {
            // Same steps as Execute, with the token passed to each awaited database call.
            int total = 0;
            var srcConnection = context.GetConnection(jobInfo.Source.Connection);
            Debug.Assert(srcConnection != null);

            var destConnection = context.GetConnection(jobInfo.Destination.Connection);

            // 根据读取源构造Session增加部分
            var actions = new List<SessionAction>();

            if (jobInfo.Source.Params.Length > 0)
            {
                context.Logger.LogInformation("开始装载读取参数...");
                foreach (var param in jobInfo.Source.Params)
                {
                    actions.Add(new ParameterizeSessionAction(srcConnection.Modeler, param.Type, param.Value));
                }
                context.Logger.LogInformation("装载读取参数完成");
            }

            // 加载写入设置
            context.Logger.LogInformation("开始装载写入参数...");
            using (var dataTable = new DataTable(SymbolOptions.Default.Generate()))
            {
                var rowActions = new List<DataRowAction>();
                for (int i = 0; i < jobInfo.Destination.Params.Length; i++)
                {
                    var param = jobInfo.Destination.Params[i];
                    var dtr = destConnection.Modeler.ResolveDataType(param.Type, false, !param.NotNull);
                    if (dtr.IsSuccess)
                    {
                        var dt = dtr.Result;
                        dataTable.Columns.Add(param.Name, dt.Accessor.Map);
                        if (param.ReaderIndex >= 0)
                        {
                            rowActions.Add(new DataRowAction(
                                i,
                                dt,
                                param.NotNull,
                                param.ReaderIndex
                            ));
                        }
                    }
                    else
                        throw new InvalidCastException("给定的数据类型" + param.Type + "无效");
                }
                context.Logger.LogInformation("装载写入参数完成");

                // 如果存在已定义表，强制清空表
                bool tmpExists = true;
                try
                {
                    await destConnection.Session.NewExecutor("DELETE FROM " + jobInfo.Destination.ProvisionalTable + ";").ExecuteAsync(cancellationToken);
                    context.Logger.LogInformation("已清空临时表");
                }
                catch
                {
                    // 可以确保开启新的事务：
                    await destConnection.Session.RollbackAsync(cancellationToken);
                    tmpExists = false;
                }

                if (!tmpExists)
                {
                    // 根据写入设置构造临时表
                    string createTmpTable = BuildCreateSQL(jobInfo);

                    try
                    {
                        await destConnection.Session.NewExecutor(createTmpTable).ExecuteAsync(cancellationToken);
                        context.Logger.LogInformation("已创建临时表");
                    }
                    catch (Exception ex)
                    {
                        context.Logger.LogError(ex, "创建临时表出错：" + createTmpTable);
                        throw;
                    }
                }

                // 执行读取加载器
                var rows = new List<DataRow>();
                foreach (var reader in jobInfo.Source.Readers)
                {
                    context.Logger.LogInformation("开始读取加载器-" + (reader.Comment ?? reader.SQL) + "...");
                    var readingExecutor = srcConnection.Session.NewExecutor(reader.SQL);
                    foreach (var action in actions)
                    {
                        action.OnExecutor(readingExecutor);
                    }
                    // The per-record callback itself stays synchronous: full batches inside it go
                    // through InsertBulkBy, while the final partial batch uses InsertBulkByAsync
                    // with the token.
                    await readingExecutor.ExecuteAsync((r) =>
                    {
                        var row = dataTable.NewRow();
                        foreach (var ra in rowActions)
                        {
                            try
                            {
                                ra.OnDataRow(row, r);
                            }
                            catch (Exception ex)
                            {
                                context.Logger.LogError(ex,
                                    $"读取{reader.Comment}时出错：写入列序：{ra.Index}；读出列序：{ra.ReaderIndex}");
                                throw;
                            }
                        }
                        rows.Add(row);
                        if (rows.Count >= jobInfo.Destination.PaceSize)
                        {
                            destConnection.Session.InsertBulkBy(jobInfo.Destination.ProvisionalTable, rows.ToArray(), s => false, s => true);
                            total += rows.Count;
                            rows.Clear();
                            dataTable.Rows.Clear();
                        }
                    }, cancellationToken);
                    context.Logger.LogInformation("读取加载器-" + (reader.Comment ?? reader.SQL) + "完成");
                }
                if (rows.Count > 0)
                {
                    total += rows.Count;
                    try
                    {
                        await destConnection.Session.InsertBulkByAsync(jobInfo.Destination.ProvisionalTable, rows.ToArray(), s => false, s => true, cancellationToken);
                    }
                    catch (Exception ex)
                    {
                        context.Logger.LogError(ex, "提交数据出错：" + jobInfo.Destination.Table);
                        throw;
                    }
                }
                context.Logger.LogInformation($"作业{jobInfo.Comment ?? jobInfo.Id}共写入{total}逻辑行数据");
            }

            if (total > 0)
            {
                // 构造关联条件
                var part = new StringBuilder();
                foreach (var param in jobInfo.Destination.Params.Where(p => p.IsKey))
                {
                    if (part.Length > 0)
                        part.Append(" AND ");
                    part.Append("a.").Append(param.Name).Append(" = b.").Append(param.Name);
                }
                var spart = part.ToString();
                int updateRows = await destConnection.Session.NewExecutor(BuildUpdateStatusSQL(jobInfo, spart)).ExecuteAsync(cancellationToken);
                if (updateRows > 0)
                {
                    context.Logger.LogInformation($"标记需要更新的行完成，需要更新{updateRows}行");
                    // 构造更新SQL语句
                    string updateSQL = BuildUpdateSQL(jobInfo, spart);
                    int updatedRows = await destConnection.Session.NewExecutor(updateSQL).ExecuteAsync(cancellationToken);
                    context.Logger.LogInformation($"已更新{updatedRows}行数据");
                }
                else
                    context.Logger.LogInformation("标记需要更新的行完成，本次不更新任何行");

                // Same derivation as in Execute: staged total minus marked rows.
                int insertRows = total - updateRows;
                if (insertRows > 0)
                {
                    int insertedRows = await destConnection.Session.NewExecutor(BuildInsertSQL(jobInfo)).ExecuteAsync(cancellationToken);
                    context.Logger.LogInformation($"已插入{insertedRows}行数据");
                }

                await destConnection.Session.CommitAsync(cancellationToken);
                context.Logger.LogInformation("更新或插入数据完成");
            }
        }
    }
}
