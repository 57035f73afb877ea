/*
 * Holds the parts of one connection in InternalConnectionInfo and fills them through
 * InternalConnectionInfoBuilder. Each part is kept as a ConnectionInfoPartValue with a string form
 * and an object form, converted by the ConnectionInfoPartType of its layout: string input goes
 * through Resolve and object input through TryBuild. Parts are keyed by layout key, ignoring case,
 * and each add goes through AddOrUpdate on that key. The builder writes straight into a single
 * InternalConnectionInfo that Build hands out, and an optional part list limits which keys its
 * setters accept.
 */
#pragma warning disable CS1591
namespace Evmedex.Data;

internal sealed class InternalConnectionInfo(IEnumerable<ConnectionInfoPartValue>? parts = null) : IConnectionInfo {
    /// <summary>
    /// Keyed by the key of the part's layout with OrdinalIgnoreCase, so "port" and "Port" address
    /// the same entry.
    /// </summary>
    private readonly Collections.IMappedCollection<ConnectionInfoPartValue, string> _Parts = parts is null
        ? MappedCollection.Empty<ConnectionInfoPartValue, string>(cipv => cipv.Layout.Layout.Key, StringComparer.OrdinalIgnoreCase)
        : parts.MapBy(p => p.Layout.Layout.Key, comparer: StringComparer.OrdinalIgnoreCase);

    public void AddStringPart(string key, string value) {
        // Known keys take their registered layout and part type from Defaults. Any other key gets
        // a new String-typed layout whose title equals the key.
        if(!ConnectionInfoPartLayout.Defaults.TryGet(key, out var layout)) {
            layout = ConnectionInfoPartLayout.Create(key, key, ConnectionInfoPartType.String);
        }
        var part = new ConnectionInfoPart(layout, ConnectionInfoPartRedundancy.Used);
        AddStringPart(part, value);
    }

    public void AddStringPart(ConnectionInfoPart part, string value) {
        // Resolve turns the text into the object form and may throw: for Port, "abc" throws
        // ArgumentException. For Password, the text is passed to DecryptPassword with the stored
        // user, so it is taken as already encrypted.
        var objectValue = part.Layout.PartType.Resolve(this, value);
        var cipv = new ConnectionInfoPartValue(part, objectValue, value);
        _Parts.AddOrUpdate(cipv);
    }

    public void AddObjectPart(string key, object value) {
        if(!ConnectionInfoPartLayout.Defaults.TryGet(key, out var layout)) {
            layout = ConnectionInfoPartLayout.Create(key, key, ConnectionInfoPartType.String);
        }
        var part = new ConnectionInfoPart(layout, ConnectionInfoPartRedundancy.Used);
        AddObjectPart(part, value);
    }

    public bool AddObjectPart(ConnectionInfoPart part, object value) {
        // TryBuild derives the string form, which for Password is the EncryptPassword result. For
        // that cipher type, TryBuild returns false when no user is stored, and then nothing is
        // added. The string-key overload above discards this result.
        if(part.Layout.PartType.TryBuild(this, value, out var strValue)) {
            var cipv = new ConnectionInfoPartValue(part, value, strValue);
            _Parts.AddOrUpdate(cipv);
            return true;
        }
        else {
            return false;
        }
    }

    public IDictionary<string, object?> BuildTechInfo() {
        var dict = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
        // Parts whose object form is null are left out. The dictionary uses the same
        // case-insensitive comparison on the same key as the collection.
        foreach(var part in _Parts) {
            var value = part.ObjectValue;
            if(value != null) {
                dict.Add(part.Layout.Layout.Key, value);
            }
        }
        return dict;
    }

    public bool CheckKey(IConnectionInfoPartLayout layout) {
        return _Parts.TryGet(layout.Key, out _);
    }

    /// <summary>
    /// Returns the string form, which for Password is the encrypted text, whereas GetObject returns
    /// the object form.
    /// </summary>
    public string? GetValue(string key) {
        return _Parts.TryGet(key, out var cpv)
            ? cpv.StringValue
            : null;
    }

    public object? GetObject(string key) {
        return _Parts.TryGet(key, out var cpv)
            ? cpv.ObjectValue
            : null;
    }

    public IEnumerator<ConnectionInfoPartValue> GetEnumerator() {
        return _Parts.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
        return _Parts.GetEnumerator();
    }
}

internal sealed class InternalConnectionInfoBuilder : ConnectionStringBuilderBase, IConnectionInfoBuilder {
    /// <summary>
    /// Null when the builder was given no part list, and CheckKey then accepts every key.
    /// </summary>
    private readonly Collections.IMappedCollection<ConnectionInfoPart, string>? _Parts;
    private readonly InternalConnectionInfo _ConnectionInfo;

    public InternalConnectionInfoBuilder(IEnumerable<ConnectionInfoPart>? parts) {
        _ConnectionInfo = new InternalConnectionInfo();
        _Parts = parts?.MapBy(p => p.Layout.Key, comparer: StringComparer.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Returns the key unchanged so that setters can pass it straight on. Throws ArgumentException
    /// for a key outside a given part list.
    /// </summary>
    private string CheckKey(string key) {
        return _Parts is not null && !_Parts.TryGet(key, out _)
            ? throw new ArgumentException("无效的数据库连接信息键名：" + key, nameof(key))
            : key;
    }

    public IConnectionInfoBuilder SetDatabase(string database) {
        _ConnectionInfo.AddStringPart(CheckKey(ConnectionInfoPartKeys.Database), database);
        return this;
    }

    public IConnectionInfoBuilder SetHost(string host) {
        _ConnectionInfo.AddStringPart(CheckKey(ConnectionInfoPartKeys.Host), host);
        return this;
    }

    public IConnectionInfoBuilder SetPassword(string password) {
        // The cipher password type encrypts with the user name, so the user must already be
        // stored; otherwise this throws before anything is added.
        if(String.IsNullOrEmpty(_ConnectionInfo.User())) {
            throw new InvalidOperationException("设置用户密码前应先设置数据用户名。");
        }
        _ConnectionInfo.AddObjectPart(CheckKey(ConnectionInfoPartKeys.Password), password);
        return this;
    }

    public IConnectionInfoBuilder SetCipherPassword(string cipherPassword) {
        if(String.IsNullOrEmpty(_ConnectionInfo.User())) {
            throw new InvalidOperationException("设置用户密码前应先设置数据用户名。");
        }
        _ConnectionInfo.AddObjectPart(CheckKey(ConnectionInfoPartKeys.Password), cipherPassword);
        return this;
    }

    public IConnectionInfoBuilder SetPath(string path) {
        _ConnectionInfo.AddStringPart(CheckKey(ConnectionInfoPartKeys.Path), path);
        return this;
    }

    public IConnectionInfoBuilder SetPort(int port) {
        // Zero leaves the Port part unset. Any other value, negative ones included, is stored.
        if(port != 0) {
            _ConnectionInfo.AddObjectPart(CheckKey(ConnectionInfoPartKeys.Port), port);
        }
        return this;
    }

    public IConnectionInfoBuilder SetProperty(ConnectionInfoPart part, string value) {
        // Called only for its exception on a key outside the part list; the part itself is stored
        // as given.
        CheckKey(part.Layout.Key);
        _ConnectionInfo.AddStringPart(part, value);
        return this;
    }

    public IConnectionInfoBuilder SetProperty(ConnectionInfoPart part, object value) {
        CheckKey(part.Layout.Key);
        _ConnectionInfo.AddObjectPart(part, value);
        return this;
    }

    public bool TrySetProperty(ConnectionInfoPart part, object value) {
        // An unknown key still throws. False comes only from the part type refusing the value.
        CheckKey(part.Layout.Key);
        return _ConnectionInfo.AddObjectPart(part, value);
    }

    public IConnectionInfoBuilder SetProperty(string key, string value) {
        _ConnectionInfo.AddStringPart(CheckKey(key), value);
        return this;
    }

    public IConnectionInfoBuilder SetProperty(string key, int value) {
        _ConnectionInfo.AddObjectPart(CheckKey(key), value);
        return this;
    }

    public IConnectionInfoBuilder SetProperty(string key, bool value) {
        _ConnectionInfo.AddObjectPart(CheckKey(key), value);
        return this;
    }

    public IConnectionInfoBuilder SetProperty(string key, string[] value) {
        _ConnectionInfo.AddObjectPart(CheckKey(key), value);
        return this;
    }

    public IConnectionInfoBuilder SetReadOnly(bool readOnly) {
        // Only true is stored. False leaves the key absent, so the ReadOnly() extension then
        // returns null.
        if(readOnly) {
            _ConnectionInfo.AddObjectPart(CheckKey(ConnectionInfoPartKeys.ReadOnly), readOnly);
        }
        return this;
    }

    public IConnectionInfoBuilder SetServer(string server) {
        _ConnectionInfo.AddStringPart(CheckKey(ConnectionInfoPartKeys.Server), server);
        return this;
    }

    public IConnectionInfoBuilder SetTimeout(int timeout) {
        _ConnectionInfo.AddObjectPart(CheckKey(ConnectionInfoPartKeys.Timeout), timeout);
        return this;
    }

    public IConnectionInfoBuilder SetUser(string user) {
        _ConnectionInfo.AddStringPart(CheckKey(ConnectionInfoPartKeys.User), user);
        return this;
    }

    public IConnectionInfoBuilder SetGroupId(string groupId) {
        _ConnectionInfo.AddStringPart(CheckKey(ConnectionInfoPartKeys.GroupId), groupId);
        return this;
    }

    public IConnectionInfoBuilder SetTopics(string[] topics) {
        _ConnectionInfo.AddObjectPart(CheckKey(ConnectionInfoPartKeys.Topics), topics);
        return this;
    }

    public IConnectionInfoBuilder SetUrl(string url) {
        _ConnectionInfo.AddStringPart(CheckKey(ConnectionInfoPartKeys.Url), url);
        return this;
    }

    public IConnectionInfoBuilder SetAPIKey(string apiKey) {
        _ConnectionInfo.AddStringPart(CheckKey(ConnectionInfoPartKeys.APIKey), apiKey);
        return this;
    }

    /// <summary>
    /// Returns the same live instance each time, so setter calls made after Build change the info
    /// already handed out.
    /// </summary>
    public IConnectionInfo Build() => _ConnectionInfo;
}
