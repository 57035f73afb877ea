/*
 * Base for the backup and restore maintenance commands. Parse turns name/value options into a
 * command: it finds cmd, creates the matching subclass and lets that subclass's ParseArgs fill its
 * settings. Bad input gives a failure result instead of an exception. A parsed command then runs
 * with a session, a session builder or a connection string. The string form gets a builder from
 * one shared TDengine provider, and every overload ends in Execute or ExecuteAsync.
 */
using System.Collections.Specialized;

namespace Evmedex.Data.TDengine;

/// <summary>
/// 维护程序命令。
/// </summary>
abstract class MaintenanceCommand
{
    /// <summary>
    /// One provider instance is shared by all commands and is used only by the connection-string
    /// overloads of Run and RunAsync.
    /// </summary>
    private static readonly IDbSQLSessionBuilderProvider _TDengine = new TDengineSessionBuilderProvider();

    /// <summary>
    /// 将参数字符串转换为字典。
    /// </summary>
    protected static IDictionary<string, string> LoadOptions(NameValueCollection options)
    {
        // Keys compare without regard to case, so CMD or BackPath match the lower-case names the
        // commands look up. Add throws if two source keys differ only in case.
        Dictionary<string, string> dict = new(StringComparer.OrdinalIgnoreCase);
        foreach (string key in options.AllKeys)
        {
            // A NameValueCollection joins repeated values for one key with commas, and that joined
            // text is what gets stored.
            dict.Add(key, options[key]!);
        }
        return dict;
    }

    /// <summary>
    /// 解析参数字典。
    /// </summary>
    protected abstract AmicableResult ParseArgs(IDictionary<string, string> options);
    /// <summary>
    /// 执行命令。
    /// </summary>
    protected abstract void Execute(IDbSQLSession td);
    /// <summary>
    /// 异步执行命令。
    /// </summary>
    protected abstract Task ExecuteAsync(IDbSQLSession td, CancellationToken cancellationToken);
    /// <summary>
    /// 执行当前命令。
    /// </summary>
    public void Run(IDbSQLSession td)
        => Execute(td!);
    /// <summary>
    /// 执行当前命令。
    /// </summary>
    public void Run(IDbSQLSessionBuilder tdb)
    {
        // The using disposes the session built here when Execute returns.
        using var td = tdb.Build();
        Execute(td!);
    }
    /// <summary>
    /// 执行当前命令。
    /// </summary>
    public void Run(string connectionString)
        => Run(_TDengine.Get(connectionString));
    /// <summary>
    /// 执行当前命令。
    /// </summary>
    public async Task RunAsync(IDbSQLSession td, CancellationToken cancellationToken)
        => await ExecuteAsync(td, cancellationToken);
    /// <summary>
    /// 执行当前命令。
    /// </summary>
    public async Task RunAsync(IDbSQLSessionBuilder tdb, CancellationToken cancellationToken)
    {
        using var td = tdb.Build();
        await ExecuteAsync(td, cancellationToken);
    }
    /// <summary>
    /// 执行当前命令。
    /// </summary>
    public async Task RunAsync(string connectionString, CancellationToken cancellationToken)
        => await RunAsync(_TDengine.Get(connectionString), cancellationToken);


    /// <summary>
    /// 分析参数。
    /// </summary>
    public static AmicableResult<MaintenanceCommand> Parse(NameValueCollection options)
    {
        var dict = LoadOptions(options);
        dict.TryGetValue("cmd", out string? cmd);
        if (string.IsNullOrEmpty(cmd))
        {
            return AmicableResult<MaintenanceCommand>.Failure("未发现命令行参数: cmd");
        }

        // The command name is lower-cased, so Backup and BACKUP select the same case. Any other
        // name becomes a failure that quotes the value.
        switch (cmd.ToLower())
        {
            case "backup":
            {
                var backup = new BackupCommand();
                // If ParseArgs fails, its exception is passed on as the failure, and the
                // half-filled command is dropped.
                var pr = backup.ParseArgs(dict);
                if (pr.IsSuccess)
                    return AmicableResult<MaintenanceCommand>.From(backup);
                else
                    return AmicableResult<MaintenanceCommand>.Failure(pr.Exception!);
            }
            case "restore":
            {
                var restore = new RestoreCommand();
                var pr = restore.ParseArgs(dict);
                if (pr.IsSuccess)
                    return AmicableResult<MaintenanceCommand>.From(restore);
                else
                    return AmicableResult<MaintenanceCommand>.Failure(pr.Exception!);
            }
            default:
                return AmicableResult<MaintenanceCommand>.Failure(new ArgumentException($"无效的命令：{cmd}", nameof(cmd)));
        }
    }
}
