/*
 * Merges by running one prepared statement against the target instead of staging rows. The merge
 * executor's affected-row count becomes the result, and the session is committed when the options
 * ask for it. When an update-timestamp column is configured, a second query supplies the timestamp
 * returned with that count.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Data.DuckDBImpl;

internal sealed partial class DuckDBDirectlyMergingEngine(string query, Action<IExecutor> action, DuckDBField[] fields)
    : DuckDBMergingEngine
{
    private readonly string _Query = query;
    private readonly Action<IExecutor> _Action = action;

    public DuckDBField[] Fields { get; } = fields;

    protected override DataMergingResult Merge(DuckDBMergingContext context)
    {
        var rows = this.BuildMergeExecutor(context).Execute();
        if (context.Options.WouldCommit)
            context.Session.Commit();
        // Without a timestamp column the result carries only the row count.
        if (string.IsNullOrEmpty(context.UpdateTimestampColumnName))
            return new(rows);
        // Runs after the optional commit; only column 0 of the first returned row is read, as a
        // DateTime.
        var timestamp = this.BuildMaxExecutor(context)
            .ReadFirst(static r => r.GetDateTime(0));
        return new(rows, timestamp);
    }
    protected override async Task<DataMergingResult> MergeAsync(DuckDBMergingContext context, CancellationToken cancellationToken = default)
    {
        var rows = await this.BuildMergeExecutor(context).ExecuteAsync(cancellationToken);
        if (context.Options.WouldCommit)
            await context.Session.CommitAsync(cancellationToken);
        if (string.IsNullOrEmpty(context.UpdateTimestampColumnName))
            return new(rows);
        var timestamp = await this.BuildMaxExecutor(context)
            .ReadFirstAsync(static r => r.GetDateTime(0), cancellationToken);
        return new(rows, timestamp);
    }
}
