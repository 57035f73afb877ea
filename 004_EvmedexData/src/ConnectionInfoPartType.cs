/*
 * Represents the kinds of value a connection-info part can hold, as shared static instances. Build
 * and TryBuild turn a part value into its string form for a given connection info, and Resolve
 * turns that string back into a value.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Evmedex.Collections;

namespace Evmedex.Data;

public abstract class ConnectionInfoPartType : INamed {
    public static readonly ConnectionInfoPartType String       = new StringConnectionInfoPartType();
    public static readonly ConnectionInfoPartType Integer      = new IntegerConnectionInfoPartType();
    public static readonly ConnectionInfoPartType Boolean      = new BooleanConnectionInfoPartType();
    public static readonly ConnectionInfoPartType StringArray  = new StringArrayConnectionInfoPartType();
    public static readonly ConnectionInfoPartType Cipher       = new CipherConnectionInfoPartType();

    protected ConnectionInfoPartType(string name) {
        Name = name;
    }

    public string Name { get; }

    public abstract bool TryBuild(IConnectionInfo connectionInfo, object value, [NotNullWhen(true)] out string? partValue);

    public abstract string Build(IConnectionInfo connectionInfo, object value);

    public abstract object Resolve(IConnectionInfo connectionInfo, string value);
}

internal sealed class StringConnectionInfoPartType : ConnectionInfoPartType {
    public StringConnectionInfoPartType() : base("string") {
    }

    public override bool TryBuild(IConnectionInfo connectionInfo, object value, [NotNullWhen(true)] out string? partValue) {
        // ToString accepts any object, so the string form cannot fail here and TryBuild always
        // returns true. The null-forgiving operator assumes ToString does not return null.
        partValue = value.ToString()!;
        return true;
    }

    public override string Build(IConnectionInfo connectionInfo, object value) {
        return value.ToString()!;
    }

    public override object Resolve(IConnectionInfo connectionInfo, string value) {
        return value;
    }
}
