/*
 * Implements four part types that convert a part value between its stored string form and its
 * object form: TryBuild and Build go from object to string, and Resolve goes from string to
 * object. Integer and Boolean use ToString one way and parsing the other, string[] joins and
 * splits on commas, and the cipher type encrypts and decrypts through SecurityContext. The cipher
 * type passes the connection's user name, so that user must be stored first. Where TryBuild
 * reports failure with false, Build throws ArgumentException for the same input.
 */
using System.Diagnostics.CodeAnalysis;

namespace Evmedex.Data;

/// <summary>
/// 表示整数部件类型。
/// </summary>
internal sealed class IntegerConnectionInfoPartType : ConnectionInfoPartType {
    /// <summary>
    /// 初始化 <see cref="IntegerConnectionInfoPartType"/> 类的新实例。
    /// </summary>
    public IntegerConnectionInfoPartType() : base("integer") {
    }

    /// <inheritdoc/>
    public override bool TryBuild(IConnectionInfo connectionInfo, object value, [NotNullWhen(true)] out string? partValue) {
        // No type check: any object's ToString is accepted, e.g. 5432 becomes "5432".
        partValue = value.ToString()!;
        return true;
    }

    /// <inheritdoc/>
    public override string Build(IConnectionInfo connectionInfo, object value) {
        return value.ToString()!;
    }

    /// <inheritdoc/>
    public override object Resolve(IConnectionInfo connectionInfo, string value) {
        // Text that does not parse, e.g. "abc", throws instead of being kept.
        return int.TryParse(value, out var result)
            ? result
            : throw new ArgumentException($"{value}不是一个有效的整数量。", nameof(value));
    }
}

/// <summary>
/// 表示布尔部件类型。
/// </summary>
internal sealed class BooleanConnectionInfoPartType : ConnectionInfoPartType {
    /// <summary>
    /// 初始化 <see cref="BooleanConnectionInfoPartType"/> 类的新实例。
    /// </summary>
    public BooleanConnectionInfoPartType() : base("boolean") {
    }

    /// <inheritdoc/>
    public override bool TryBuild(IConnectionInfo connectionInfo, object value, [NotNullWhen(true)] out string? partValue) {
        // bool.ToString gives "True" or "False", which Resolve's bool.TryParse reads back because
        // it ignores case.
        partValue = value.ToString()!;
        return true;
    }

    /// <inheritdoc/>
    public override string Build(IConnectionInfo connectionInfo, object value) {
        return value.ToString()!;
    }

    /// <inheritdoc/>
    public override object Resolve(IConnectionInfo connectionInfo, string value) {
        return bool.TryParse(value, out var result)
            ? result
            : throw new ArgumentException($"{value}不是一个有效的布尔量。", nameof(value));
    }
}

/// <summary>
/// 表示字符串数组部件类型。
/// </summary>
internal sealed class StringArrayConnectionInfoPartType : ConnectionInfoPartType {
    /// <summary>
    /// 初始化 <see cref="StringArrayConnectionInfoPartType"/> 类的新实例。
    /// </summary>
    public StringArrayConnectionInfoPartType() : base("string[]") {
    }

    /// <inheritdoc/>
    public override bool TryBuild(IConnectionInfo connectionInfo, object value, [NotNullWhen(true)] out string? partValue) {
        // A string[] is joined with ',', e.g. ["a","b"] becomes "a,b". A single string is kept as
        // is, and any other value fails.
        if (value is string[] strValues) {
            partValue = String.Join(',', strValues);
            return true;
        }
        else if (value is string strValue) {
            partValue = strValue;
            return true;
        }
        else {
            partValue = null;
            return false;
        }
    }

    /// <inheritdoc/>
    public override string Build(IConnectionInfo connectionInfo, object value) {
        if (value is string[] strValues) {
            return String.Join(',', strValues);
        }
        else if (value is string strValue) {
            return strValue;
        }
        else {
            throw new ArgumentException($"{value}不是一个有效的字符串数组量。", nameof(value));
        }
    }

    /// <inheritdoc/>
    public override object Resolve(IConnectionInfo connectionInfo, string value) {
        // Empty entries are dropped: "a,,b," gives ["a","b"].
        return value.Split(',', StringSplitOptions.RemoveEmptyEntries);
    }
}

/// <summary>
/// 表示密文部件类型。
/// </summary>
internal sealed class CipherConnectionInfoPartType : ConnectionInfoPartType {
    /// <summary>
    /// 初始化 <see cref="CipherConnectionInfoPartType"/> 类的新实例。
    /// </summary>
    public CipherConnectionInfoPartType() : base("cipher") {
    }

    /// <inheritdoc/>
    public override bool TryBuild(IConnectionInfo connectionInfo, object value, [NotNullWhen(true)] out string? partValue) {
        var user = connectionInfo.User();
        // With no user name nothing is encrypted, so false is returned and the caller stores
        // nothing.
        if (!String.IsNullOrEmpty(user)) {
            partValue = Security.SecurityContext.EncryptPassword(user, value.ToString()!);
            return true;
        }
        else {
            partValue = null;
            return false;
        }
    }

    /// <inheritdoc/>
    public override string Build(IConnectionInfo connectionInfo, object value) {
        var user = connectionInfo.User();
        return !String.IsNullOrEmpty(user)
            ? Security.SecurityContext.EncryptPassword(user, value.ToString()!)
            : throw new ArgumentException($"用户名不可为空。", nameof(user));
    }

    /// <inheritdoc/>
    public override object Resolve(IConnectionInfo connectionInfo, string value) {
        // The user name read here is the one passed to DecryptPassword, so the User part must be
        // stored before a password text is resolved.
        var user = connectionInfo.User();
        return !String.IsNullOrEmpty(user)
            ? Security.SecurityContext.DecryptPassword(user, value)
            : throw new ArgumentException($"用户名不可为空。", nameof(user));
    }
}
