using System;

namespace Evmedex.Data.TDengine;

/// <summary>
/// 表示 TDengine 数据库连接的相关信息。
/// </summary>
/// <param name="host">表示指定的数据库主机地址。</param>
/// <param name="port">表示指定的数据库主机地址的端口号。</param>
/// <param name="user">用户查询数据库的用户名。</param>
/// <param name="password">用于查询数据库的用户名的密码。</param>
/// <param name="database">用于连接的数据库名。</param>
/// <param name="protocol">表示连接协议。</param>
/// <param name="timeZone">表示连接的时区。</param>
/// <param name="enableCompression">表示是否启用 WebSocket 压缩数据传输。</param>
/// <param name="useSSL">表示是否启用 SSL 安全连接。</param>
/// <param name="token">表示当使用云服务时用于鉴权的token。</param>
/// <param name="connTimeout">表示连接的超时时间。</param>
/// <param name="readTimeout">表示数据读取操作的超时时间。</param>
/// <param name="writeTimeout">表示数据写入操作的超时时间。</param>
internal sealed class TDengineInfo(string host, int port, string user, string password, string database, string protocol = null!,
    TimeZoneInfo timeZone = null!, bool? enableCompression = false, bool? useSSL = false, string? token = null,
    TimeSpan? connTimeout = null, TimeSpan? readTimeout = null, TimeSpan? writeTimeout = null)
{
    /// <summary>
    /// 获取指定的数据库主机地址。
    /// </summary>
    public string Host { get; } = host;

    /// <summary>
    /// 获取指定的数据库主机地址端口。
    /// </summary>
    public int Port { get; } = port;

    /// <summary>
    /// 获取连接的数据库名。
    /// </summary>
    public string Database { get; } = database;

    /// <summary>
    /// 获取查询数据库的用户名。
    /// </summary>
    public string User { get; } = user;

    /// <summary>
    /// 获取查询数据库的用户名的密码。
    /// </summary>
    public string Password { get; } = password;

    /// <summary>
    /// 表示连接协议。
    /// </summary>
    public string? Protocol { get; } = protocol;

    /// <summary>
    /// 表示连接的时区。
    /// </summary>
    public TimeZoneInfo? TimeZone { get; } = timeZone;

    /// <summary>
    /// 表示是否启用 WebSocket 压缩数据传输。
    /// </summary>
    public bool? EnableCompression { get; } = enableCompression;

    /// <summary>
    /// 表示是否启用 SSL 安全连接。
    /// </summary>
    public bool? UseSSL { get; } = useSSL;

    /// <summary>
    /// 表示当使用云服务时用于鉴权的token。
    /// </summary>
    public string? Token { get; } = token;

    /// <summary>
    /// 表示连接的超时时间。
    /// </summary>
    public TimeSpan? ConnectionTimeout { get; } = connTimeout;

    /// <summary>
    /// 表示数据读取操作的超时时间。
    /// </summary>
    public TimeSpan? ReadTimeout { get; } = readTimeout;

    /// <summary>
    /// 表示数据写入操作的超时时间。
    /// </summary>
    public TimeSpan? WriteTimeout { get; } = writeTimeout;
}
