/*
 * Runs a fixed list of SQL statements on the destination connection without reading from any
 * source. Every destination parameter becomes a ParameterizeSessionAction built with the
 * destination modeler. That single list is applied to a fresh executor for each writer before it
 * executes. Executions are counted, and the session is committed after every 8000 and once at the
 * end for the rest; ExecuteAsync follows the same steps, awaiting each execution and commit with
 * the token.
 */
using Microsoft.Extensions.Logging;

namespace Evmedex.Data;
internal sealed class SimpleDataLoadingJobExecutor : IDataLoadingJobExecutor<ISimpleDataLoadingJobInfo>
{
    public void Execute
        (IDataLoadingJobExecutingContext context, ISimpleDataLoadingJobInfo jobInfo)
    {
        int total = 0;
        int changes = 0;
        var desConnection = context.GetConnection(jobInfo.Destination.Connection);
        context.Logger.LogInformation("开始装载写入参数...");
        var actions = new List<SessionAction>();
        foreach (var param in jobInfo.Destination.Params)
        {
            // Each parameter carries a fixed type and value, so every writer receives the same
            // parameter values.
            actions.Add(new ParameterizeSessionAction(desConnection.Modeler, param.Type, param.Value));
        }
        context.Logger.LogInformation("装载写入参数完成");
        // Each writer runs exactly once; there are no source rows to repeat it over.
        foreach (var writer in jobInfo.Destination.Writers)
        {
            var writingExecutor = desConnection.Session.NewExecutor(writer.SQL);
            foreach (var action in actions)
            {
                action.OnExecutor(writingExecutor);
            }
            writingExecutor.Execute();
            changes++;
            // With fewer than 8000 writers this never fires and the only commit is the one after
            // the loop; 8001 writers give a commit of 8000, then 1.
            if (changes >= 8000)
            {
                total += changes;
                desConnection.Session.Commit();
                context.Logger.LogInformation($"已写入{changes}逻辑行数据");
                changes = 0;
            }
        }
        if (changes > 0)
        {
            desConnection.Session.Commit();
            total += changes;
        }
        // The total equals the number of writers executed.
        context.Logger.LogInformation($"作业{jobInfo.Comment ?? jobInfo.Id}共写入{total}逻辑行数据");
    }
    public async Task ExecuteAsync(IDataLoadingJobExecutingContext context,
        ISimpleDataLoadingJobInfo jobInfo, CancellationToken cancellationToken)
    {
        int total = 0;
        int changes = 0;
        var desConnection = context.GetConnection(jobInfo.Destination.Connection);
        context.Logger.LogInformation("开始装载写入参数...");
        var actions = new List<SessionAction>();
        foreach (var param in jobInfo.Destination.Params)
        {
            actions.Add(new ParameterizeSessionAction(desConnection.Modeler, param.Type, param.Value));
        }
        context.Logger.LogInformation("装载写入参数完成");
        foreach (var writer in jobInfo.Destination.Writers)
        {
            var writingExecutor = desConnection.Session.NewExecutor(writer.SQL);
            foreach (var action in actions)
            {
                action.OnExecutor(writingExecutor);
            }
            // Each execution and each commit is awaited in turn, so writers still run one after
            // another in declared order.
            await writingExecutor.ExecuteAsync(cancellationToken);
            changes++;
            if (changes >= 8000)
            {
                total += changes;
                await desConnection.Session.CommitAsync(cancellationToken);
                context.Logger.LogInformation($"已写入{changes}逻辑行数据");
                changes = 0;
            }
        }
        if (changes > 0)
        {
            await desConnection.Session.CommitAsync(cancellationToken);
            total += changes;
        }
        context.Logger.LogInformation($"作业{jobInfo.Comment ?? jobInfo.Id}共写入{total}逻辑行数据");
    }
}
