namespace Evmedex.Data;

/// <summary>
/// 表示连接信息部件。
/// </summary>
public sealed class ConnectionInfoPart(IConnectionInfoPartLayout layout, ConnectionInfoPartRedundancy redundancy) {
    /// <summary>
    /// 连接信息布局。
    /// </summary>
    public IConnectionInfoPartLayout Layout { get; } = layout;

    /// <summary>
    /// 部件冗余性。
    /// </summary>
    public ConnectionInfoPartRedundancy Redundancy { get; } = redundancy;
}

/// <summary>
/// 表示连接信息部件值。
/// </summary>
public sealed class ConnectionInfoPartValue(ConnectionInfoPart layout, object? objectValue, string stringValue) {
    /// <summary>
    /// 从已有的连接信息中解析出连接信息部件值。
    /// </summary>
    /// <param name="connectionInfo">连接信息。</param>
    /// <param name="key">键名。</param>
    /// <param name="value">字符值。</param>
    /// <returns>返回新创建的 <see cref="ConnectionInfoPartValue"/> 实例。</returns>
    public static ConnectionInfoPartValue From(IConnectionInfo connectionInfo, string key, string value) {
        // An unknown key gets a string layout whose title is the key itself, so any key is
        // accepted here.
        if(!ConnectionInfoPartLayout.Defaults.TryGet(key, out var layout)) {
            layout = ConnectionInfoPartLayout.Create(key, key, ConnectionInfoPartType.String);
        }
        var layoutPart = new ConnectionInfoPart(layout, ConnectionInfoPartRedundancy.Used);
        // Resolving can throw, for example on a non-numeric Port or on a Password when no User is
        // set.
        var objectValue = layout.PartType.Resolve(connectionInfo, value);
        return new ConnectionInfoPartValue(layoutPart, objectValue, value);
    }

    /// <summary>
    /// 连接信息部件。
    /// </summary>
    public ConnectionInfoPart Layout { get; } = layout;

    /// <summary>
    /// 对象值。
    /// </summary>
    public object? ObjectValue { get; } = objectValue;

    /// <summary>
    /// 字符串值。
    /// </summary>
    public string StringValue { get; } = stringValue;
}
