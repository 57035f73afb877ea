/*
 * Restores data from the file named by the backpath option through SuperTableInfo.Restore. Success
 * or failure is written to the context's log instead of being thrown. The sync and async paths
 * both dispose the session and then the context when they finish.
 */
namespace Evmedex.Data.TDengine;

sealed class RestoreCommand : MaintenanceCommand
{
    /// <summary>
    /// 备份路径。
    /// </summary>
    public string? BackPath { get; private set; }

    protected override void Execute(IDbSQLSession td)
    {
        var bctx = new BackupRestoreContext(td, BackPath!);
        try
        {
            var result = SuperTableInfo.Restore(bctx);
            // A failure reported through the result and an exception thrown during restore are
            // logged separately, each with its own message.
            if (result.IsSuccess)
            {
                bctx.LogInformation("完成数据恢复");
            }
            else
            {
                bctx.LogError(result.Exception!, "恢复数据时出错");
            }
        }
        catch (Exception ex)
        {
            bctx.LogError(ex, "加载基础信息时出错");
        }
        finally
        {
            // The session passed in is disposed here, so the caller must not use it afterwards.
            // The context is disposed last so the final log lines are flushed.
            td.Dispose();
            bctx.Dispose();
        }
    }

    protected override async Task ExecuteAsync(IDbSQLSession td, CancellationToken cancellationToken)
    {
        var bctx = new BackupRestoreContext(td, BackPath!);
        
        try
        {
            var result = await SuperTableInfo.RestoreAsync(bctx, cancellationToken);
            if (result.IsSuccess)
            {
                bctx.LogInformation("完成数据恢复");
            }
            else
            {
                bctx.LogError(result.Exception!, "恢复数据时出错");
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
        // A missing key and an empty value both leave BackPath null or empty, which makes parsing
        // fail.
        BackPath = options.TryGetValue("backpath", out var opt) ? opt : null;

        if (string.IsNullOrEmpty(BackPath))
        {
            return AmicableResult.Failure(new ArgumentException("需要设置备份文件路径参数", "backpath"));
        }

        return AmicableResult.Succeed();
    }
}
