/*
 * Defines how a connection-info part converts between its stored object value and its string form,
 * and the layouts that name and describe each part. The part types are shared singletons. Build
 * and TryBuild turn a value into text, and Resolve turns text back into a value; TryBuild reports
 * failure by returning false where Build throws. Layouts bundle a key, title, part type, optional
 * object key and sensitivity flag. The default layouts are created once in the static constructor
 * and registered in a case-insensitive key map, which Create checks so that callers asking for a
 * matching layout get the shared instance.
 */
using System.Diagnostics.CodeAnalysis;
using Evmedex.Collections;
using Evmedex.Security;

namespace Evmedex.Data;

/// <summary>
/// Name identifies a part type when Create compares a requested layout with a default one; the
/// comparison ignores case.
/// </summary>
public abstract class ConnectionInfoPartType(string name) : INamed
{
    public string Name { get; } = name;

    public abstract bool TryBuild(IConnectionInfo connectionInfo, object value, [NotNullWhen(true)] out string? partValue);

    public abstract string Build(IConnectionInfo connectionInfo, object value);

    public abstract object Resolve(IConnectionInfo connectionInfo, string value);

    public static readonly ConnectionInfoPartType String = new StringConnectionInfoPartType();

    public static readonly ConnectionInfoPartType Integer = new IntegerConnectionInfoPartType();

    public static readonly ConnectionInfoPartType Boolean = new BooleanConnectionInfoPartType();

    public static readonly ConnectionInfoPartType StringArray = new StringArrayConnectionInfoPartType();

    public static readonly ConnectionInfoPartType Cipher = new CipherConnectionInfoPartType();
}

sealed class StringConnectionInfoPartType : ConnectionInfoPartType
{
    public StringConnectionInfoPartType() : base("string") { }

    public override bool TryBuild(IConnectionInfo connectionInfo, object value, [NotNullWhen(true)] out string? partValue)
    {
        // Any value is accepted, but a null value throws NullReferenceException from ToString
        // instead of returning false.
        partValue = value.ToString()!;
        return true;
    }

    public override string Build(IConnectionInfo connectionInfo, object value)
    {
        return value.ToString()!;
    }

    public override object Resolve(IConnectionInfo connectionInfo, string value)
    {
        return value;
    }
}

sealed class IntegerConnectionInfoPartType : ConnectionInfoPartType
{
    public IntegerConnectionInfoPartType() : base("integer") { }

    /// <summary>
    /// Nothing checks that the value is an integer; any object's ToString output is accepted, so
    /// checking happens only when the text is resolved.
    /// </summary>
    public override bool TryBuild(IConnectionInfo connectionInfo, object value, [NotNullWhen(true)] out string? partValue)
    {
        partValue = value.ToString()!;
        return true;
    }

    public override string Build(IConnectionInfo connectionInfo, object value)
    {
        return value.ToString()!;
    }

    public override object Resolve(IConnectionInfo connectionInfo, string value)
    {
        // Parses with int.TryParse, so "42" gives 42, while "4.2" or an out-of-range number throws
        // ArgumentException.
        if (int.TryParse(value, out var partValue))
            return partValue;
        throw new ArgumentException(value + "不是一个有效的整数量。", nameof(value));
    }
}

sealed class BooleanConnectionInfoPartType : ConnectionInfoPartType
{
    public BooleanConnectionInfoPartType() : base("boolean") { }

    public override bool TryBuild(IConnectionInfo connectionInfo, object value, [NotNullWhen(true)] out string? partValue)
    {
        partValue = value.ToString()!;
        return true;
    }

    /// <summary>
    /// bool.ToString gives True or False, which Resolve reads back.
    /// </summary>
    public override string Build(IConnectionInfo connectionInfo, object value)
    {
        return value.ToString()!;
    }

    public override object Resolve(IConnectionInfo connectionInfo, string value)
    {
        // bool.TryParse accepts true or false in any case, with surrounding whitespace. Input such
        // as "1" or "yes" throws.
        if (bool.TryParse(value, out var partValue))
            return partValue;
        throw new ArgumentException(value + "不是一个有效的布尔量。", nameof(value));
    }
}

sealed class StringArrayConnectionInfoPartType : ConnectionInfoPartType
{
    public StringArrayConnectionInfoPartType() : base("string[]") { }

    /// <summary>
    /// Joins an array with commas and passes a single string through unchanged. Any other value
    /// returns false with a null output.
    /// </summary>
    public override bool TryBuild(IConnectionInfo connectionInfo, object value, [NotNullWhen(true)] out string? partValue)
    {
        if (value is string[] a)
        {
            partValue = string.Join(",", a);
            return true;
        }
        if (value is string b)
        {
            partValue = b;
            return true;
        }
        partValue = null!;
        return false;
    }

    public override string Build(IConnectionInfo connectionInfo, object value)
    {
        if (value is string[] a)
        {
            return string.Join(",", a);
        }
        if (value is string b)
        {
            return b;
        }
        throw new ArgumentException($"{value}不是一个有效的字符串数组量。", nameof(value));
    }

    public override object Resolve(IConnectionInfo connectionInfo, string value)
    {
        // Commas inside an element are not escaped, and empty entries are dropped. For example,
        // ["a", "", "b,c"] builds "a,,b,c", which resolves to ["a", "b", "c"]. An empty string
        // resolves to an empty array.
        return value.Split(',', StringSplitOptions.RemoveEmptyEntries);
    }
}

sealed class CipherConnectionInfoPartType : ConnectionInfoPartType
{
    public CipherConnectionInfoPartType() : base("cipher") { }

    /// <summary>
    /// Uses the non-empty user from the connection info as the key, so the user part must be set
    /// before this part is built. Without a user, TryBuild returns false while Build and Resolve
    /// throw.
    /// </summary>
    public override bool TryBuild(IConnectionInfo connectionInfo, object value, [NotNullWhen(true)] out string? partValue)
    {
        var user = connectionInfo.User();
        if (!string.IsNullOrEmpty(user))
        {
            // The built string is the DecryptPassword result, while Resolve stores the
            // EncryptPassword result, so the object form of this part is the encrypted text.
            partValue = SecurityContext.DecryptPassword(user, value.ToString()!);
            return true;
        }
        partValue = null!;
        return false;
    }

    public override string Build(IConnectionInfo connectionInfo, object value)
    {
        var user = connectionInfo.User();
        if (!string.IsNullOrEmpty(user))
        {
            return SecurityContext.DecryptPassword(user, value.ToString()!);
        }
        // nameof(user) names the local variable, so the exception's ParamName is user.
        throw new ArgumentException("用户名不可为空。", nameof(user));
    }

    public override object Resolve(IConnectionInfo connectionInfo, string value)
    {
        var user = connectionInfo.User();
        if (!string.IsNullOrEmpty(user))
        {
            return SecurityContext.EncryptPassword(user, value);
        }
        throw new ArgumentException("用户名不可为空。", nameof(user));
    }
}

public sealed class ConnectionInfoPart(IConnectionInfoPartLayout layout, ConnectionInfoPartRedundancy redundancy)
{
    public IConnectionInfoPartLayout Layout { get; } = layout;

    public ConnectionInfoPartRedundancy Redundancy { get; } = redundancy;
}

public static class ConnectionInfoPartKeys
{
    public static readonly string Host = "Host";

    public static readonly string Port = "Port";

    public static readonly string Database = "Database";

    public static readonly string Server = "Server";

    public static readonly string Service = "Service";

    public static readonly string User = "User";

    public static readonly string Password = "Password";

    /// <summary>
    /// Not a default layout of its own; it serves as the ObjectKey of the Password layout.
    /// </summary>
    public static readonly string CipherPassword = "CipherPassword";

    public static readonly string Timeout = "Timeout";

    public static readonly string Path = "Path";

    public static readonly string ReadOnly = "ReadOnly";

    public static readonly string GroupId = "GroupId";

    public static readonly string Topics = "Topics";

    public static readonly string Url = "Url";

    public static readonly string APIKey = "APIKey";
}

public sealed class ConnectionInfoPartLayout : IConnectionInfoPartLayout
{
    /// <summary>
    /// Each of these fields is assigned once in the static constructor, which also registers it in
    /// Defaults.
    /// </summary>
    public static readonly IConnectionInfoPartLayout Host;

    public static readonly IConnectionInfoPartLayout Port;

    public static readonly IConnectionInfoPartLayout Database;

    public static readonly IConnectionInfoPartLayout Server;

    public static readonly IConnectionInfoPartLayout Service;

    public static readonly IConnectionInfoPartLayout User;

    public static readonly IConnectionInfoPartLayout Password;

    public static readonly IConnectionInfoPartLayout Timeout;

    public static readonly IConnectionInfoPartLayout Path;

    public static readonly IConnectionInfoPartLayout ReadOnly;

    public static readonly IConnectionInfoPartLayout GroupId;

    public static readonly IConnectionInfoPartLayout Topics;

    public static readonly IConnectionInfoPartLayout Url;

    public static readonly IConnectionInfoPartLayout APIKey;

    /// <summary>
    /// Field initializers run before the static constructor body, so this map exists when the
    /// defaults are added. Keys match case-insensitively, so host finds Host.
    /// </summary>
    internal static readonly IMappedCollection<IConnectionInfoPartLayout, string> Defaults = MappedCollection.Empty<IConnectionInfoPartLayout, string>(l => l.Key, StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Private, so outside code obtains layouts through Create or the static fields.
    /// </summary>
    private ConnectionInfoPartLayout(string key, string title, ConnectionInfoPartType partType, string objectKey = null!, bool isSensitive = false)
    {
        Key = key;
        Title = title;
        PartType = partType;
        ObjectKey = objectKey;
        IsSensitive = isSensitive;
    }

    public string Key { get; }

    public string Title { get; }

    public ConnectionInfoPartType PartType { get; }

    public string ObjectKey { get; }

    public bool IsSensitive { get; }

    public static IConnectionInfoPartLayout Create(string key, string title, ConnectionInfoPartType partType, string objectKey = null!, bool isSensitive = false)
    {
        // Reuses a default only when key, title and part-type name all match, ignoring case.
        // objectKey and isSensitive are not compared, so asking for Password with its default
        // title and the Cipher type returns the shared layout with ObjectKey CipherPassword and
        // IsSensitive true, whatever was passed.
        if (Defaults.TryGet(key, out var p))
        {
            if (string.Equals(p.Title, title, StringComparison.OrdinalIgnoreCase) && string.Equals(p.PartType.Name, partType.Name, StringComparison.OrdinalIgnoreCase))
            {
                return p;
            }
        }
        // Layouts made here are not added to Defaults, so each such call returns a new instance.
        return new ConnectionInfoPartLayout(key, title, partType, objectKey, isSensitive);
    }

    static ConnectionInfoPartLayout()
    {
        Defaults.Add(Host = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.Host, "主机名", ConnectionInfoPartType.String));
        Defaults.Add(Port = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.Port, "端口", ConnectionInfoPartType.Integer));
        Defaults.Add(Database = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.Database, "Database", ConnectionInfoPartType.String));
        Defaults.Add(Server = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.Server, "服务器", ConnectionInfoPartType.String));
        Defaults.Add(Service = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.Service, "服务名", ConnectionInfoPartType.String));
        Defaults.Add(User = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.User, "用户名", ConnectionInfoPartType.String));
        // Password is the only default with an object key and the sensitive flag, and the only one
        // using the Cipher type.
        Defaults.Add(Password = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.Password, "密码", ConnectionInfoPartType.Cipher, ConnectionInfoPartKeys.CipherPassword, true));
        // Timeout uses the String type, so its value is kept as text rather than parsed as an
        // integer.
        Defaults.Add(Timeout = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.Timeout, "超时（毫秒）", ConnectionInfoPartType.String));
        Defaults.Add(Path = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.Path, "数据库文件路径", ConnectionInfoPartType.String));
        Defaults.Add(ReadOnly = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.ReadOnly, "数据库是否只读", ConnectionInfoPartType.Boolean));
        Defaults.Add(GroupId = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.GroupId, "组标识", ConnectionInfoPartType.String));
        // Topics is the only default using StringArray, so its value round-trips through the comma
        // rules of that type.
        Defaults.Add(Topics = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.Topics, "主题集", ConnectionInfoPartType.StringArray));
        Defaults.Add(Url = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.Url, "访问路径", ConnectionInfoPartType.String));
        Defaults.Add(APIKey = new ConnectionInfoPartLayout(ConnectionInfoPartKeys.APIKey, "API Key", ConnectionInfoPartType.String));
    }
}
