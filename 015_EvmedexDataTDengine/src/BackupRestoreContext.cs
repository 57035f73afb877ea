/*
 * Holds the session and backup path that one backup or restore run shares, plus a log writer that
 * opens lazily in append mode. Nothing is written, and no log file is created, until a logging
 * method is first called. Dispose flushes and closes that writer but leaves the session to its
 * owner.
 */
using System.Text;

namespace Evmedex.Data.TDengine;

/// <summary>
/// 备份恢复操作的上下文信息。
/// </summary>
sealed class BackupRestoreContext : IDisposable
{
    /// <summary>
    /// 初始化备份恢复操作的上下文信息实例。
    /// </summary>
    public BackupRestoreContext(IDbSQLSession session, string path)
    {
        Session = session;
        Path = path;
    }

    /// <summary>
    /// 操作的目标数据库会话。
    /// </summary>
    public IDbSQLSession Session { get; }

    /// <summary>
    /// 备份路径。
    /// </summary>
    public string Path { get; }

    private TextWriter? _LogWriter;
    /// <summary>
    /// 过程日志流。
    /// </summary>
    public TextWriter Log => _LogWriter ?? (_LogWriter = CreateLogWriter());

    private TextWriter CreateLogWriter()
    {
        // The log folder sits beside the backup path. For a path such as /data/bk/x.bak it is
        // /data/bk/logs, and the file is named after today's date, so runs on the same day append
        // to one file.
        string logPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Path)!, "logs");
        if (!Directory.Exists(logPath))
            Directory.CreateDirectory(logPath);

        return new StreamWriter(System.IO.Path.Combine(logPath, $"{DateTime.Today:yyyy-MM-dd}.log"), true, Encoding.UTF8);
    }
    /// <summary>
    /// 记录一般信息日志。
    /// </summary>
    /// <param name="message">日志内容。</param>
    public void LogInformation(string message)
        => Log.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}\tINFO\t{message}");
    /// <summary>
    /// 记录一般错误日志。
    /// </summary>
    /// <param name="message">日志内容。</param>
    public void LogError(string message)
        => Log.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}\tERROR\t{message}");
    /// <summary>
    /// 记录出错时的日志。
    /// </summary>
    /// <param name="exception">错误现场。</param>
    /// <param name="message">出错时要记录的内容。</param>
    public void LogError(Exception exception, string message)
    {
        // With an empty message the message column is left out. Each line then holds a time, a
        // level and the exception text, which includes its stack trace.
        if (string.IsNullOrEmpty(message))
            Log.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}\tERROR\t{exception}");
        else
            Log.WriteLine($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff}\tERROR\t{message}\t{exception}");
    }
    public void Dispose()
    {
        if (_LogWriter is not null)
        {
            _LogWriter.Flush();
            _LogWriter.Dispose();
        }
    }
}
