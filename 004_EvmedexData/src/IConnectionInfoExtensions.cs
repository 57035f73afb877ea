namespace Evmedex.Data;

/// <summary>
/// 表示连接信息的通用属性访问扩展包。
/// </summary>
public static class IConnectionInfoExtensions {
    /// <summary>
    /// 获取主机属性。
    /// </summary>
    /// <param name="connectionInfo">连接信息。</param>
    /// <returns>
    /// 如果键名存在则当方法成功执行时获取对应的值，否则返回 null。
    /// </returns>
    public static string? Host(this IConnectionInfo connectionInfo) {
        return connectionInfo.GetValue(ConnectionInfoPartKeys.Host);
    }

    /// <summary>
    /// 获取端口属性。
    /// </summary>
    /// <param name="connectionInfo">连接信息。</param>
    /// <returns>
    /// 如果键名存在则当方法成功执行时获取对应的数值，否则返回 null。
    /// </returns>
    public static int? Port(this IConnectionInfo connectionInfo) {
        // A missing key gives null text, which TryParse rejects, so the result is null rather than
        // an exception.
        return Int32.TryParse(connectionInfo.GetValue(ConnectionInfoPartKeys.Port), out var value)
            ? value
            : null;
    }

    /// <summary>
    /// 获取服务器属性。
    /// </summary>
    /// <param name="connectionInfo">连接信息。</param>
    /// <returns>
    /// 如果键名存在则当方法成功执行时获取对应的值，否则返回 null。
    /// </returns>
    public static string? Server(this IConnectionInfo connectionInfo) {
        return connectionInfo.GetValue(ConnectionInfoPartKeys.Server);
    }

    /// <summary>
    /// 获取服务名属性。
    /// </summary>
    /// <param name="connectionInfo">连接信息。</param>
    /// <returns>
    /// 如果键名存在则当方法成功执行时获取对应的值，否则返回 null。
    /// </returns>
    public static string? Service(this IConnectionInfo connectionInfo) {
        return connectionInfo.GetValue(ConnectionInfoPartKeys.Service);
    }

    /// <summary>
    /// 获取数据库属性。
    /// </summary>
    /// <param name="connectionInfo">连接信息。</param>
    /// <returns>
    /// 如果键名存在则当方法成功执行时获取对应的值，否则返回 null。
    /// </returns>
    public static string? Database(this IConnectionInfo connectionInfo) {
        return connectionInfo.GetValue(ConnectionInfoPartKeys.Database);
    }

    /// <summary>
    /// 获取用户属性。
    /// </summary>
    /// <param name="connectionInfo">连接信息。</param>
    /// <returns>
    /// 如果键名存在则当方法成功执行时获取对应的值，否则返回 null。
    /// </returns>
    public static string? User(this IConnectionInfo connectionInfo) {
        return connectionInfo.GetValue(ConnectionInfoPartKeys.User);
    }

    /// <summary>
    /// 获取密码属性。
    /// </summary>
    /// <param name="connectionInfo">连接信息。</param>
    /// <returns>
    /// 如果键名存在则当方法成功执行时获取对应的值，否则返回 null。
    /// </returns>
    public static string? Password(this IConnectionInfo connectionInfo) {
        // Falls back to the CipherPassword key only when no Password key is stored, and decrypts it.
        return connectionInfo.GetValue(ConnectionInfoPartKeys.Password)
            ?? (connectionInfo.GetValue(ConnectionInfoPartKeys.CipherPassword) is { } cipher ? Evmedex.Security.SecurityContext.DecryptPassword(connectionInfo.User()!, cipher) : null);
    }

    /// <summary>
    /// 获取超时属性。
    /// </summary>
    /// <param name="connectionInfo">连接信息。</param>
    /// <returns>
    /// 如果键名存在则当方法成功执行时获取对应的数值，否则返回 null。
    /// </returns>
    public static int? Timeout(this IConnectionInfo connectionInfo) {
        return Int32.TryParse(connectionInfo.GetValue(ConnectionInfoPartKeys.Timeout), out var value)
            ? value
            : null;
    }

    /// <summary>
    /// 获取路径属性。
    /// </summary>
    /// <param name="connectionInfo">连接信息。</param>
    /// <returns>
    /// 如果键名存在则当方法成功执行时获取对应的值，否则返回 null。
    /// </returns>
    public static string? Path(this IConnectionInfo connectionInfo) {
        return connectionInfo.GetValue(ConnectionInfoPartKeys.Path);
    }

    /// <summary>
    /// 获取只读取权限属性属性。
    /// </summary>
    /// <param name="connectionInfo">连接信息。</param>
    /// <returns>
    /// 如果键名存在则当方法成功执行时获取对应的布尔值，否则返回 null。
    /// </returns>
    public static bool? ReadOnly(this IConnectionInfo connectionInfo) {
        // Missing or unparsable text gives null; "True" and "false" parse in any letter case.
        return Boolean.TryParse(connectionInfo.GetValue(ConnectionInfoPartKeys.ReadOnly), out var value)
            ? value
            : null;
    }

    /// <summary>
    /// 获取Kafa流处理用户组标识属性。
    /// </summary>
    /// <param name="connectionInfo">连接信息。</param>
    /// <returns>
    /// 如果键名存在则当方法成功执行时获取对应的值，否则返回 null。
    /// </returns>
    public static string? GroupId(this IConnectionInfo connectionInfo) {
        return connectionInfo.GetValue(ConnectionInfoPartKeys.GroupId);
    }

    /// <summary>
    /// 获取Kafa主题属性。
    /// </summary>
    /// <param name="connectionInfo">连接信息。</param>
    /// <returns>当方法成功执行时获取对应的值。</returns>
    public static string[]? Topics(this IConnectionInfo connectionInfo) {
        // Empty entries are kept here, so "a,,b" gives three elements, unlike the part type's
        // Resolve, which drops them.
        return connectionInfo.GetValue(ConnectionInfoPartKeys.Topics)?.Split(',');
    }

    /// <summary>
    /// 获取Web地址属性。
    /// </summary>
    /// <param name="connectionInfo">连接信息。</param>
    /// <returns>
    /// 如果键名存在则当方法成功执行时获取对应的值，否则返回 null。
    /// </returns>
    public static string? Url(this IConnectionInfo connectionInfo) {
        return connectionInfo.GetValue(ConnectionInfoPartKeys.Url);
    }

    /// <summary>
    /// 获取ASR Web 服务的密钥属性。
    /// </summary>
    /// <param name="connectionInfo">连接信息。</param>
    /// <returns>
    /// 如果键名存在则当方法成功执行时获取对应的值，否则返回 null。
    /// </returns>
    public static string? APIKey(this IConnectionInfo connectionInfo) {
        return connectionInfo.GetValue(ConnectionInfoPartKeys.APIKey);
    }

    /// <summary>
    /// 获取配置信息。
    /// </summary>
    /// <param name="connectionInfo">连接信息。</param>
    /// <param name="key">键名。</param>
    /// <returns>
    /// 如果键名存在则当方法成功执行时获取对应的值，否则返回 null。
    /// </returns>
    public static string? Property(this IConnectionInfo connectionInfo, string key) {
        return connectionInfo.GetValue(key);
    }

    /// <summary>
    /// 获取配置信息。
    /// </summary>
    /// <param name="connectionInfo">连接信息。</param>
    /// <param name="key">键名。</param>
    /// <returns>
    /// 如果键名存在则当方法成功执行时获取对应的值，否则返回 null。
    /// </returns>
    public static object? ObjectProperty(this IConnectionInfo connectionInfo, string key) {
        return connectionInfo.GetObject(key);
    }
}
