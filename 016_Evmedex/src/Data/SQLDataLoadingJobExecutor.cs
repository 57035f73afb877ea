/*
 * Copies data from a source query by running one or more SQL statements on the destination for
 * every source row, committing in chunks. For each reader, the source parameter actions are
 * applied to a new executor. For every row that executor yields, each destination writer gets a
 * fresh executor, every ReadingAction receives that executor and the current row, and the
 * statement runs. Each writer execution counts as one change, and the session is committed
 * whenever 8000 changes build up and once more at the end for any remainder.
 */
using Evmedex.Data.Modelling;
using Microsoft.Extensions.Logging;
using System.Data.Common;

namespace Evmedex.Data;
internal sealed class SQLDataLoadingJobExecutor : IDataLoadingJobExecutor<ISQLDataLoadingJobInfo>
{
    public void Execute
        (IDataLoadingJobExecutingContext context, ISQLDataLoadingJobInfo jobInfo)
    {
        int total = 0;
        // Executions since the last commit; total grows only when a chunk is committed.
        int changes = 0;
        var srcConnection = context.GetConnection(jobInfo.Source.Connection);
        var desConnection = context.GetConnection(jobInfo.Destination.Connection);
        var actions = new List<SessionAction>();
        // Holds one ReadingAction per destination parameter, in Params order.
        var readingActions = new List<ReadingAction>();
        if(jobInfo.Source.Params.Length > 0)
        {
            context.Logger.LogInformation("开始装载读取参数...");
            foreach (var param in jobInfo.Source.Params)
            {
                actions.Add(new ParameterizeSessionAction(srcConnection.Modeler, param.Type, param.Value));
            }
            context.Logger.LogInformation("装载读取参数完成");
        }
        context.Logger.LogInformation("开始装载写入参数...");
        foreach (var param in jobInfo.Destination.Params)
        {
            var dtr = desConnection.Modeler.ResolveDataType(param.Type, false, !param.NotNull);
            if(dtr.IsSuccess)
            {
                // Unlike the bulk copy path, every parameter gets an action whatever its
                // ReaderIndex, and the index is passed on as it is.
                readingActions.Add(new ReadingAction(param.ReaderIndex, dtr.Result, param.NotNull));
            } else
            {
                // An unresolvable type throws before any reader runs, so nothing is written or
                // committed.
                throw new InvalidCastException("给定的数据类型" + param.Type + "无效");
            }
        }
        context.Logger.LogInformation("装载写入参数完成");
        foreach (var reader in jobInfo.Source.Readers)
        {
            context.Logger.LogInformation("开始读取加载器-" + (reader.Comment ?? reader.SQL) + "...");
            var readingExecutor = srcConnection.Session.NewExecutor(reader.SQL);
            foreach (var action in actions)
            {
                action.OnExecutor(readingExecutor);
            }
            readingExecutor.Execute(r =>
            {
                // Writers run in their declared order for every source row, so N rows and W
                // writers give N×W executions.
                foreach (var writer in jobInfo.Destination.Writers)
                {
                    // A fresh executor per writer per row, so the values set by the reading
                    // actions never leak from one execution to the next.
                    var writingExecutor = desConnection.Session.NewExecutor(writer.SQL);
                    foreach (var action in readingActions)
                    {
                        action.OnReader(writingExecutor, r);
                    }
                    writingExecutor.Execute();
                    changes++;
                    // Example: 3000 rows and 3 writers give 9000 executions, with a commit at 8000
                    // and a final commit of 1000 after the readers, for a total of 9000. The
                    // counter spans readers, so a chunk can mix rows from several readers.
                    if (changes >= 8000)
                    {
                        total += changes;
                        desConnection.Session.Commit();
                        context.Logger.LogInformation($"已写入{changes}逻辑行数据");
                        changes = 0;
                    }
                }
            });
            context.Logger.LogInformation("读取加载器-" + (reader.Comment ?? reader.SQL) + "完成");
        }
        // Commits the remainder; when changes ends at zero, for example after an exact multiple of
        // 8000 or with no source rows, no extra commit is made.
        if (changes > 0)
        {
            desConnection.Session.Commit();
            total += changes;
        }
        // The logged total counts writer executions, not rows the database reports as changed.
        context.Logger.LogInformation($"作业{jobInfo.Comment ?? jobInfo.Id}共写入{total}逻辑行数据");
    }
    /// <summary>
    /// Async counterpart of Execute: the reads are awaited with the token, while the writes and
    /// commits inside the per-row callback stay synchronous, because the callback returns no task.
    /// </summary>
    public async Task ExecuteAsync(IDataLoadingJobExecutingContext context,
        ISQLDataLoadingJobInfo jobInfo, CancellationToken cancellationToken)
    {
        int total = 0;
        int changes = 0;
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
        foreach (var param in jobInfo.Destination.Params)
        {
            var dtr = desConnection.Modeler.ResolveDataType(param.Type, false, !param.NotNull);
            if (dtr.IsSuccess)
            {
                readingActions.Add(new ReadingAction(param.ReaderIndex, dtr.Result, param.NotNull));
            }
            else
            {
                throw new InvalidCastException("给定的数据类型" + param.Type + "无效");
            }
        }
        context.Logger.LogInformation("装载写入参数完成");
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
                foreach (var writer in jobInfo.Destination.Writers)
                {
                    var writingExecutor = desConnection.Session.NewExecutor(writer.SQL);
                    foreach (var action in readingActions)
                    {
                        action.OnReader(writingExecutor, r);
                    }
                    writingExecutor.Execute();
                    changes++;
                    // As in Execute, the counter spans rows, writers and readers, so a chunk
                    // commit can fall in the middle of one row's writers.
                    if (changes >= 8000)
                    {
                        total += changes;
                        desConnection.Session.Commit();
                        context.Logger.LogInformation($"已写入{changes}逻辑行数据");
                        changes = 0;
                    }
                }
            }, cancellationToken);
            context.Logger.LogInformation("读取加载器-" + (reader.Comment ?? reader.SQL) + "完成");
        }
        if (changes > 0)
        {
            await desConnection.Session.CommitAsync(cancellationToken);
            total += changes;
        }
        context.Logger.LogInformation($"作业{jobInfo.Comment ?? jobInfo.Id}共写入{total}逻辑行数据");
    }
}
