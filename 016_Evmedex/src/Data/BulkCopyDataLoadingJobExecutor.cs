/*
 * Copies rows from a source connection into a destination table in batches. Execute and
 * ExecuteAsync follow the same path. Source parameters become ParameterizeSessionAction objects,
 * which are applied to each reader's executor. Destination parameters become columns of a scratch
 * DataTable, plus a DataRowAction for each one that names a reader column. Each callback from a
 * reader builds one DataRow and collects it, and whenever the collected rows reach PaceSize they
 * go to InsertBulkBy. The row list and running total are shared across all readers of the job, so
 * one batch can hold rows from several readers and the remainder goes out in a last insert.
 */
using Evmedex.Data.Modelling;
using Microsoft.Extensions.Logging;
using System.Data;
using System.Data.Common;

namespace Evmedex.Data;
internal sealed class BulkCopyDataLoadingJobExecutor : IDataLoadingJobExecutor<IBulkCopyDataLoadingJobInfo>
{
    public void Execute
        (IDataLoadingJobExecutingContext context, IBulkCopyDataLoadingJobInfo jobInfo)
    {
        // Sum of the rows handed to the bulk insert, added batch by batch; it is only used for the
        // final log line.
        int total = 0;
        // Both connections are looked up through the context, so source and destination may be the
        // same connection or two different ones.
        var srcConnection = context.GetConnection(jobInfo.Source.Connection);
        var desConnection = context.GetConnection(jobInfo.Destination.Connection);
        var actions = new List<SessionAction>();
        var readingActions = new List<ReadingAction>();
        // With no source parameters the actions list stays empty and nothing is applied to the
        // reader executors.
        if (jobInfo.Source.Params.Length > 0)
        {
            context.Logger.LogInformation("开始装载读取参数...");
            foreach (var param in jobInfo.Source.Params)
            {
                // Built with the source modeler because these actions are applied to executors of
                // the source session; the same list is reused for every reader.
                actions.Add(new ParameterizeSessionAction(srcConnection.Modeler, param.Type, param.Value));
            }
            context.Logger.LogInformation("装载读取参数完成");
        }
        context.Logger.LogInformation("开始装载写入参数...");
        // The table is used only for its columns and as a factory for NewRow, and it is disposed
        // in the finally block even when resolution or an insert throws.
        var dataTable = new DataTable(Utils.SymbolOptions.Default.Generate());
        try
        {
            var rowActions = new List<DataRowAction>();
            // The loop index i matches the column's position in dataTable because columns are
            // added in Params order, and DataRowAction records it as its Index.
            for (int i = 0; i < jobInfo.Destination.Params.Length; i++)
            {
                var param = jobInfo.Destination.Params[i];
                // Nullability is passed as the inverse of NotNull.
                var dtr = desConnection.Modeler.ResolveDataType(param.Type, false, !param.NotNull);
                if (dtr.IsSuccess)
                {
                    var dt = dtr.Result;
                    // The column's .NET type comes from the resolved type's accessor map.
                    dataTable.Columns.Add(param.Name, dt.Accessor.Map);
                    // A negative ReaderIndex still adds a column but no row action, so this code
                    // never sets that column in any row.
                    if (param.ReaderIndex >= 0)
                    {
                        rowActions.Add(new DataRowAction(i, dt, param.NotNull, param.ReaderIndex));
                    }
                }
                else
                {
                    // One unresolvable type aborts the whole job before any reader is executed.
                    throw new InvalidCastException("给定的数据类型" + param.Type + "无效");
                }
            }
            context.Logger.LogInformation("装载写入参数完成");
            // Declared outside the reader loop, so a partly filled batch carries over into the
            // next reader.
            var rows = new List<DataRow>();
            foreach (var reader in jobInfo.Source.Readers)
            {
                context.Logger.LogInformation("开始读取加载器-" + (reader.Comment ?? reader.SQL) + "...");
                // Each reader gets a new executor, and every source action is applied to it before
                // it runs.
                var readingExecutor = srcConnection.Session.NewExecutor(reader.SQL);
                foreach (var action in actions)
                {
                    action.OnExecutor(readingExecutor);
                }
                readingExecutor.Execute(r =>
                {
                    // Each callback invocation produces exactly one DataRow, which is appended to
                    // rows whatever happens to its columns.
                    var row = dataTable.NewRow();
                    foreach (var action in rowActions)
                    {
                        // An exception from one column's action is logged with the target and
                        // source column positions and the loop moves on, so the row is still added
                        // with that column left as it was.
                        try
                        {
                            action.OnDataRow(row, r);
                        }
                        catch (Exception ex)
                        {
                            context.Logger.LogError(ex, $"读取{reader.Comment}时出错：写入列序：{action.Index}；读出列序：{action.ReaderIndex}");
                        }
                    }
                    rows.Add(row);
                    // Example: with PaceSize 1000 and 2500 source rows, two inserts of 1000 happen
                    // inside the callback and the final 500 go after the readers. A PaceSize of
                    // zero or less makes this true after every row, so each row is inserted alone.
                    if (rows.Count >= jobInfo.Destination.PaceSize)
                    {
                        // ToArray copies the list, so clearing rows right afterwards does not
                        // empty the batch just passed in.
                        desConnection.Session.InsertBulkBy(jobInfo.Destination.Table, 
                            rows.ToArray(), s => false, s => true);
                        total+= rows.Count;
                        rows.Clear();
                        dataTable.Rows.Clear();
                    }
                });
                context.Logger.LogInformation("读取加载器-" + (reader.Comment ?? reader.SQL) + "完成");
            }
            // Catches the remainder smaller than PaceSize, or every row if PaceSize was never
            // reached; when nothing is left, no extra insert runs.
            if(rows.Count > 0)
            {
                total += rows.Count;
                desConnection.Session.InsertBulkBy(jobInfo.Destination.Table,
                    rows.ToArray(), s => false, s => true);
            }
            // Falls back to the job Id when the job has no Comment.
            context.Logger.LogInformation($"作业{jobInfo.Comment ?? jobInfo.Id}共写入{total}逻辑行数据");
        } finally
        {
            dataTable.Dispose();
        }
    }

    /// <summary>
    /// Async counterpart of Execute: the reads and the last insert are awaited with the token, while
    /// the batch inserts inside the per-row callback stay synchronous, because the callback returns
    /// no task.
    /// </summary>
    public async Task ExecuteAsync(IDataLoadingJobExecutingContext context,
        IBulkCopyDataLoadingJobInfo jobInfo, CancellationToken cancellationToken)
    {
        // Same steps and shared state as Execute, so the batching rules and the edge cases
        // described there hold here too.
        int total = 0;
        var srcConnection = context.GetConnection(jobInfo.Source.Connection);
        var desConnection = context.GetConnection(jobInfo.Destination.Connection);
        var actions = new List<SessionAction>();
        var readingActions = new List<ReadingAction>();
        if (jobInfo.Source.Params.Length > 0)
        {
            context.Logger.LogInformation("开始装载读取参数...");
            foreach (var param in jobInfo.Source.Params)
            {
                actions.Add(new ParameterizeSessionAction(srcConnection.Modeler, param.Type, param.Value));
            }
            context.Logger.LogInformation("装载读取参数完成");
        }
        context.Logger.LogInformation("开始装载写入参数...");
        var dataTable = new DataTable(Utils.SymbolOptions.Default.Generate());
        try
        {
            var rowActions = new List<DataRowAction>();
            for (int i = 0; i < jobInfo.Destination.Params.Length; i++)
            {
                var param = jobInfo.Destination.Params[i];
                var dtr = desConnection.Modeler.ResolveDataType(param.Type, false, !param.NotNull);
                if (dtr.IsSuccess)
                {
                    var dt = dtr.Result;
                    dataTable.Columns.Add(param.Name, dt.Accessor.Map);
                    if (param.ReaderIndex >= 0)
                    {
                        rowActions.Add(new DataRowAction(i, dt, param.NotNull, param.ReaderIndex));
                    }
                }
                else
                {
                    throw new InvalidCastException("给定的数据类型" + param.Type + "无效");
                }
            }
            context.Logger.LogInformation("装载写入参数完成");
            var rows = new List<DataRow>();
            foreach (var reader in jobInfo.Source.Readers)
            {
                context.Logger.LogInformation("开始读取加载器-" + (reader.Comment ?? reader.SQL) + "...");
                var readingExecutor = srcConnection.Session.NewExecutor(reader.SQL);
                foreach (var action in actions)
                {
                    action.OnExecutor(readingExecutor);
                }
                await readingExecutor.ExecuteAsync(r =>
                {
                    var row = dataTable.NewRow();
                    foreach (var action in rowActions)
                    {
                        try
                        {
                            action.OnDataRow(row, r);
                        }
                        catch (Exception ex)
                        {
                            context.Logger.LogError(ex, $"读取{reader.Comment}时出错：写入列序：{action.Index}；读出列序：{action.ReaderIndex}");
                        }
                    }
                    rows.Add(row);
                    // As in Execute, batches fill across readers and a PaceSize of zero or less
                    // inserts each row alone.
                    if (rows.Count >= jobInfo.Destination.PaceSize)
                    {
                        desConnection.Session.InsertBulkBy(jobInfo.Destination.Table,
                            rows.ToArray(), s => false, s => true);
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
                // The remainder is counted into total before the insert is awaited.
                await desConnection.Session.InsertBulkByAsync(jobInfo.Destination.Table,
                    rows.ToArray(), s => false, s => true, cancellationToken);
            }
            context.Logger.LogInformation($"作业{jobInfo.Comment ?? jobInfo.Id}共写入{total}逻辑行数据");
        }
        finally
        {
            dataTable.Dispose();
        }
    }
}
