/*
 * Maps CLR types to a pair of field data type and data accessor, and builds named field
 * descriptions from them. FieldInfoRegistry keeps one builder per exact type, seeded with built-in
 * mappings for primitives, string, DateTime, TimeSpan, Guid, byte and bool arrays, BigInteger and
 * object. GetFieldInfoBuilder returns that builder, or the registry itself for any other type, and
 * the registry then builds fields typed as Object.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using Evmedex.Collections;

namespace Evmedex.Data;

internal sealed class FieldInfo : IFieldInfo, INamed {
    public FieldInfo(string name, FieldDataType dataType, DataAccessor accessor) {
        Name     = name;
        DataType = dataType;
        Accessor = accessor;
    }

    public string Name { get; }

    public FieldDataType DataType { get; }

    public DataAccessor Accessor { get; }
}

internal sealed class FieldInfoBuilder : IFieldInfoBuilder {
    public FieldInfoBuilder(FieldDataType fieldDataType, DataAccessor accessor) {
        FieldDataType = fieldDataType;
        Accessor      = accessor;
    }

    public FieldDataType FieldDataType { get; }

    public DataAccessor Accessor { get; }

    /// <summary>
    /// Each call makes a new FieldInfo that shares this builder's data type and accessor.
    /// </summary>
    public IFieldInfo Build(string name) {
        return new FieldInfo(name, FieldDataType, Accessor);
    }
}

internal sealed class FieldInfoRegistry : IFieldInfoRegistry, IFieldInfoBuilder {
    private readonly Dictionary<Type, IFieldInfoBuilder> _FieldInfoBuilders;

    public FieldInfoRegistry() {
        // Keys are compared as exact Type objects, so int?, an enum type or any user type finds no
        // entry and falls back to the Object builder.
        _FieldInfoBuilders = new Dictionary<Type, IFieldInfoBuilder>() {
            { typeof(int),        new FieldInfoBuilder(FieldDataType.Integer,      DataAccessor.Integer) },
            { typeof(long),       new FieldInfoBuilder(FieldDataType.Long,         DataAccessor.Long) },
            { typeof(string),     new FieldInfoBuilder(FieldDataType.String,       DataAccessor.String) },
            { typeof(DateTime),   new FieldInfoBuilder(FieldDataType.DateTime,     DataAccessor.DateTime) },
            { typeof(bool),       new FieldInfoBuilder(FieldDataType.Boolean,      DataAccessor.Boolean) },
            { typeof(double),     new FieldInfoBuilder(FieldDataType.Double,       DataAccessor.Double) },
            { typeof(float),      new FieldInfoBuilder(FieldDataType.Float,        DataAccessor.Single) },
            { typeof(decimal),    new FieldInfoBuilder(FieldDataType.Decimal,      DataAccessor.Decimal) },
            { typeof(short),      new FieldInfoBuilder(FieldDataType.Short,        DataAccessor.Short) },
            { typeof(byte[]),     new FieldInfoBuilder(FieldDataType.Blob,         DataAccessor.ByteArray) },
            { typeof(byte),       new FieldInfoBuilder(FieldDataType.Byte,         DataAccessor.Byte) },
            { typeof(Guid),       new FieldInfoBuilder(FieldDataType.Guid,         DataAccessor.Guid) },
            { typeof(TimeSpan),   new FieldInfoBuilder(FieldDataType.TimeSpan,     DataAccessor.TimeSpan) },
            { typeof(bool[]),     new FieldInfoBuilder(FieldDataType.BooleanArray, DataAccessor.BooleanArray) },
            { typeof(ulong),      new FieldInfoBuilder(FieldDataType.ULong,        DataAccessor.UInt64) },
            { typeof(uint),       new FieldInfoBuilder(FieldDataType.UInt,         DataAccessor.UInt32) },
            { typeof(ushort),     new FieldInfoBuilder(FieldDataType.UShort,       DataAccessor.UInt16) },
            { typeof(sbyte),      new FieldInfoBuilder(FieldDataType.SByte,        DataAccessor.SByte) },
            { typeof(BigInteger), new FieldInfoBuilder(FieldDataType.BigInteger,   DataAccessor.BigInteger) },
            { typeof(object),     new FieldInfoBuilder(FieldDataType.Object,       DataAccessor.Object) }
        };
    }

    /// <summary>
    /// Fallback for types without a registered builder: the name is kept, and both data type and
    /// accessor are Object, the same result as the typeof(object) entry.
    /// </summary>
    public IFieldInfo Build(string name) {
        return new FieldInfo(name, FieldDataType.Object, DataAccessor.Object);
    }

    public IFieldInfoBuilder GetFieldInfoBuilder(Type fieldType) {
        // Never returns null, because an unregistered type gets this registry as its builder.
        return _FieldInfoBuilders.TryGetValue(fieldType, out var fieldInfoBuilder) ? fieldInfoBuilder : this;
    }

    public void Register(Type fieldType, IFieldInfoBuilder fieldInfoType) {
        // Dictionary.Add throws ArgumentException for a type already present. Built-in mappings
        // therefore cannot be replaced, and each type can be registered only once.
        _FieldInfoBuilders.Add(fieldType, fieldInfoType);
    }
}
