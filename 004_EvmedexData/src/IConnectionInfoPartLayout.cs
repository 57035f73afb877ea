/*
 * Defines the well-known part key names and one ConnectionInfoPartLayout per name. Each layout
 * gives a key, a display title, the part type that converts its values, an optional object key and
 * a sensitivity flag. The static constructor builds every public layout and registers it in
 * Defaults, a case-insensitive collection keyed by Key. InternalConnectionInfo and
 * ConnectionInfoPartValue.From consult Defaults to pick the part type for a key, and keys absent
 * from it, such as CipherPassword, fall back to a String layout. Create hands back a registered
 * layout only on a full match and otherwise makes a new one.
 */
#pragma warning disable S2386 // Should not expose mutable static fields

namespace Evmedex.Data;

/// <summary>
/// 表示连接信息部件键名的定义。
/// </summary>
public static class ConnectionInfoPartKeys {
    /// <summary>
    /// 表示“主机”项的键名。
    /// </summary>
    public static readonly string Host = "Host";

    /// <summary>
    /// 表示“端口”项的键名。
    /// </summary>
    public static readonly string Port = "Port";

    /// <summary>
    /// 表示“数据库”项的键名。
    /// </summary>
    public static readonly string Database = "Database";

    /// <summary>
    /// 表示“服务器”项的键名。
    /// </summary>
    public static readonly string Server = "Server";

    /// <summary>
    /// 表示“服务名”项的键名。
    /// </summary>
    public static readonly string Service = "Service";

    /// <summary>
    /// 表示“用户名”项的键名。
    /// </summary>
    public static readonly string User = "User";

    /// <summary>
    /// 表示“密码”项的键名。
    /// </summary>
    public static readonly string Password = "Password";

    /// <summary>
    /// 表示“密文密码”项的键名。
    /// </summary>
    public static readonly string CipherPassword = "CipherPassword";

    /// <summary>
    /// 表示“超时”项的键名。
    /// </summary>
    public static readonly string Timeout = "Timeout";

    /// <summary>
    /// 表示“路径”项的键名。
    /// </summary>
    public static readonly string Path = "Path";

    /// <summary>
    /// 表示“是否只读”项的键名。
    /// </summary>
    public static readonly string ReadOnly = "ReadOnly";

    /// <summary>
    /// 表示“Kafa流处理的用户组标识”项的键名。
    /// </summary>
    public static readonly string GroupId = "GroupId";

    /// <summary>
    /// 表示“Kafka Topics”项的键名。
    /// </summary>
    public static readonly string Topics = "Topics";

    /// <summary>
    /// 表示“Web地址”项的键名。
    /// </summary>
    public static readonly string Url = "Url";

    /// <summary>
    /// 表示“ASR Web 服务的密钥”项的键名。
    /// </summary>
    public static readonly string APIKey = "APIKey";
}

/// <summary>
/// 表示连接信息部件布局。
/// </summary>
public sealed class ConnectionInfoPartLayout : IConnectionInfoPartLayout {
    /// <summary>
    /// 主机定义项。
    /// </summary>

    public static readonly IConnectionInfoPartLayout Host;

    /// <summary>
    /// 端口定义项。
    /// </summary>
    public static readonly IConnectionInfoPartLayout Port;

    /// <summary>
    /// 数据库定义项。
    /// </summary>
    public static readonly IConnectionInfoPartLayout Database;

    /// <summary>
    /// 服务器名定义项。
    /// </summary>
    public static readonly IConnectionInfoPartLayout Server;

    /// <summary>
    /// 服务名定义项。
    /// </summary>
    public static readonly IConnectionInfoPartLayout Service;

    /// <summary>
    /// 用户名定义项。
    /// </summary>
    public static readonly IConnectionInfoPartLayout User;

    /// <summary>
    /// 密码定义项。
    /// </summary>
    public static readonly IConnectionInfoPartLayout Password;

    /// <summary>
    /// 超时定义项。
    /// </summary>
    public static readonly IConnectionInfoPartLayout Timeout;

    /// <summary>
    /// 路径定义项。
    /// </summary>
    public static readonly IConnectionInfoPartLayout Path;

    /// <summary>
    /// 只读取权限定义项。
    /// </summary>
    public static readonly IConnectionInfoPartLayout ReadOnly;

    /// <summary>
    /// Kafa流处理的用户组标识定义项。
    /// </summary>
    public static readonly IConnectionInfoPartLayout GroupId;

    /// <summary>
    /// Kafa流主题集定义项。
    /// </summary>
    public static readonly IConnectionInfoPartLayout Topics;

    /// <summary>
    /// Web地址定义项。
    /// </summary>
    public static readonly IConnectionInfoPartLayout Url;

    /// <summary>
    /// ASR Web 服务的密钥定义项。
    /// </summary>
    public static readonly IConnectionInfoPartLayout APIKey;

#pragma warning disable RCS1159 // Use EqualityComparer<T>.Default
    /// <summary>
    /// Filled only by the static constructor. Lookups ignore case, so "HOST" finds the Host layout.
    /// </summary>
    internal static readonly Collections.IMappedCollection<IConnectionInfoPartLayout, string> Defaults;
#pragma warning restore RCS1159 // Use EqualityComparer<T>.Default

    /// <summary>
    /// Defaults must exist before the first Add. Each line both assigns a public field and
    /// registers it, so the field and the registry entry are the same instance.
    /// </summary>
    static ConnectionInfoPartLayout() {
        Defaults = MappedCollection.Empty<IConnectionInfoPartLayout, string>(line => line.Key, StringComparer.OrdinalIgnoreCase);
        Defaults.Add(Host = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.Host, "主机名", ConnectionInfoPartType.String));
        // Integer type: string values go through int parsing, so a non-numeric port text throws
        // when stored.
        Defaults.Add(Port = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.Port, "端口", ConnectionInfoPartType.Integer));
        Defaults.Add(Database = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.Database, "Database", ConnectionInfoPartType.String));
        Defaults.Add(Server = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.Server, "服务器", ConnectionInfoPartType.String));
        Defaults.Add(Service = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.Service, "服务名", ConnectionInfoPartType.String));
        Defaults.Add(User = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.User, "用户名", ConnectionInfoPartType.String));
        // The only Cipher-typed and sensitive layout here. Its values are encrypted and decrypted
        // with the stored user name, and its object key names CipherPassword.
        Defaults.Add(Password = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.Password, "密码", ConnectionInfoPartType.Cipher, "CipherPassword", true));
        // Timeout is String-typed rather than Integer, so the Timeout() extension parses its
        // string form with Int32.TryParse on read and returns null when that fails.
        Defaults.Add(Timeout = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.Timeout, "超时（毫秒）", ConnectionInfoPartType.String));
        Defaults.Add(Path = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.Path, "数据库文件路径", ConnectionInfoPartType.String));
        // Boolean type: stored text must parse as true or false, in any letter case.
        Defaults.Add(ReadOnly = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.ReadOnly, "数据库是否只读", ConnectionInfoPartType.Boolean));
        Defaults.Add(GroupId = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.GroupId, "组标识", ConnectionInfoPartType.String));
        // StringArray type: an array is stored as one comma-joined string, e.g. ["a","b"] as
        // "a,b".
        Defaults.Add(Topics = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.Topics, "主题集", ConnectionInfoPartType.StringArray));
        Defaults.Add(Url = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.Url, "访问路径", ConnectionInfoPartType.String));
        Defaults.Add(APIKey = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.APIKey, "API Key", ConnectionInfoPartType.String));
    }

    /// <summary>
    /// Private, so layouts come only from the static constructor or Create.
    /// </summary>
    private ConnectionInfoPartLayout(string key, string title, ConnectionInfoPartType partType, string? objectKey = null, bool isSensitive = false) {
        Key = key;
        Title = title;
        PartType = partType;
        ObjectKey = objectKey;
        IsSensitive = isSensitive;
    }

    /// <inheritdoc/>
    public string Key { get; }

    /// <inheritdoc/>
    public string Title { get; }

    /// <inheritdoc/>
    public ConnectionInfoPartType PartType { get; }

    /// <inheritdoc/>
    public string? ObjectKey { get; }

    /// <inheritdoc/>
    public bool IsSensitive { get; }

    /// <summary>
    /// 新建一个用户定义且不具有初始值的 <see cref="IConnectionInfoPartLayout"/> 对象。
    /// </summary>
    /// <param name="key">键名。</param>
    /// <param name="title">抬头。</param>
    /// <param name="partType">部件类型。</param>
    /// <param name="objectKey">对象的键名。</param>
    /// <param name="isSensitive">是否敏感。</param>
    /// <returns>返回新获取的 <see cref="IConnectionInfoPartLayout"/> 对象。</returns>
    /// <remarks>
    /// <para>创建连接字符串构建器时候可以自定义连接字符串项目，如果要使用的字段不是默认字段，应该首先调用该方法创建字段描述，否则调用连接字符串构建器设置自定义字段时将导致抛出异常。</para>
    /// </remarks>
    public static IConnectionInfoPartLayout Create(string key, string title, ConnectionInfoPartType partType, string? objectKey = null, bool isSensitive = false) {
        // Returns the registered layout only when key, title and type name all match, ignoring
        // case. For example, Create("host", "主机名", ConnectionInfoPartType.String) gives Host, but
        // Create("Port", "Port", ConnectionInfoPartType.Integer) gets a new layout because the
        // title differs. objectKey and isSensitive are not compared, so a match ignores the values
        // passed for them.
        return Defaults.TryGet(key, out var part) && String.Equals(part.Title, title, StringComparison.OrdinalIgnoreCase) && String.Equals(part.PartType.Name, partType.Name, StringComparison.OrdinalIgnoreCase)
            ? part
            : new ConnectionInfoPartLayout(key, title, partType, objectKey, isSensitive);
    }
}
