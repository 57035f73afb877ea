/*
 * Backs up one named super table, or every super table that SuperTableInfo.ReadFrom returns, to
 * the path given by the backpath option. The base class's Parse calls ParseArgs before returning a
 * command, so BackPath is set before Execute or ExecuteAsync runs. Each path reads table metadata,
 * opens a BackupRestoreContext on the same session, backs the tables up in turn and then disposes
 * the session and the context.
 */
namespace Evmedex.Data.TDengine;

sealed class BackupCommand : MaintenanceCommand
{
    /// <summary>
    /// 超级表名。
    /// </summary>
    public string? SuperTable { get; private set; }

    /// <summary>
    /// 备份路径。
    /// </summary>
    public string? BackPath { get; private set; }

    protected override void Execute(IDbSQLSession td)
    {
        var s = new List<SuperTableInfo>();

        // An empty or missing stable option means all super tables returned by ReadFrom; otherwise
        // only the named one is loaded.
        if (string.IsNullOrEmpty(SuperTable))
        {
            s.AddRange(SuperTableInfo.ReadFrom(td));
        }
        else
        {
            s.Add(SuperTableInfo.ReadFrom(td, SuperTable));
        }
        var bctx = new BackupRestoreContext(td, BackPath!);
        // Metadata is read before this try, so a failure there propagates without being logged. A
        // failure while backing up one table ends the loop and skips the later tables; it is
        // logged and not rethrown.
        try
        {
            foreach (var sti in s)
            {
                sti.Backup(bctx);
            }
        }
        catch (Exception ex)
        {
            bctx.LogError(ex, "加载基础信息时出错");
        }
        finally
        {
            // The session passed in is disposed here, so the caller must not use it afterwards.
            // Disposing the context flushes the log.
            td.Dispose();
            bctx.Dispose();
        }
    }

    protected override async Task ExecuteAsync(IDbSQLSession td, CancellationToken cancellationToken)
    {
        var stableInfos = new List<SuperTableInfo>();
        if (string.IsNullOrEmpty(SuperTable))
        {
            stableInfos.AddRange(await SuperTableInfo.ReadFromAsync(td, cancellationToken));
        }
        else
        {
            stableInfos.Add(await SuperTableInfo.ReadFromAsync(td, SuperTable, cancellationToken));
        }
        var bctx = new BackupRestoreContext(td, BackPath!);

        try
        {
            foreach (var sti in stableInfos)
            {
                await sti.BackupAsync(bctx, cancellationToken);
            }
        }
        catch (Exception ex)
        {
            bctx.LogError(ex, "加载基础信息时出错");
        }
        finally
        {
            td.Dispose();
            bctx.Dispose();
        }
    }

    protected override AmicableResult ParseArgs(IDictionary<string, string> options)
    {
        // The stable option is read only when backpath is present. Without backpath the result is
        // a failure and SuperTable stays unset.
        if (options.TryGetValue("backpath", out var opt))
        {
            BackPath = opt;

            if(options.TryGetValue("stable", out var optSuperTable))
            {
                SuperTable = optSuperTable;
            }
            return AmicableResult.Succeed();
        }
        else
        {
            return AmicableResult.Failure(new ArgumentException("需要设置备份文件路径参数", "backpath"));
        }
    }
}
