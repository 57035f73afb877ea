/*
 * Maps CLR types to a pair of field data type and data accessor, and builds named field
 * descriptions from them. The registry returns the builder registered for a type. When none is
 * registered it falls back to itself, which builds Object fields, so every lookup yields a
 * builder.
 */
using System.Numerics;

namespace Evmedex.Data;

/// <summary>
/// Immutable holder whose values come from the builder that created it.
/// </summary>
sealed class FieldInfo : IFieldInfo
{
    public FieldInfo(string name, FieldDataType dataType, DataAccessor accessor)
    {
        Name = name;
        DataType = dataType;
        Accessor = accessor;
    }

    public string Name { get; }

    public FieldDataType DataType { get; }

    public DataAccessor Accessor { get; }
}

sealed class FieldInfoBuilder : IFieldInfoBuilder
{
    public FieldInfoBuilder(FieldDataType fieldDataType, DataAccessor accessor)
    {
        FieldDataType = fieldDataType;
        Accessor = accessor;
    }

    public FieldDataType FieldDataType { get; }

    public DataAccessor Accessor { get; }

    /// <summary>
    /// Each call makes a new FieldInfo that shares this builder's type and accessor.
    /// </summary>
    public IFieldInfo Build(string name)
    {
        return new FieldInfo(name, FieldDataType, Accessor);
    }
}

sealed class FieldInfoRegistry : IFieldInfoRegistry, IFieldInfoBuilder
{
    private readonly Dictionary<Type, IFieldInfoBuilder> _FieldInfoBuilders;

    public FieldInfoRegistry()
    {
        // Keys are matched exactly, so int? or a subclass of a listed type is not found and falls
        // back to Object. float pairs with DataAccessor.Single, and the unsigned types pair with
        // the UInt accessors.
        _FieldInfoBuilders = new Dictionary<Type, IFieldInfoBuilder>
        {
            { typeof(int), new FieldInfoBuilder(FieldDataType.Integer, DataAccessor.Integer) },
            { typeof(long), new FieldInfoBuilder(FieldDataType.Long, DataAccessor.Long) },
            { typeof(string), new FieldInfoBuilder(FieldDataType.String, DataAccessor.String) },
            { typeof(DateTime), new FieldInfoBuilder(FieldDataType.DateTime, DataAccessor.DateTime) },
            { typeof(bool), new FieldInfoBuilder(FieldDataType.Boolean, DataAccessor.Boolean) },
            { typeof(double), new FieldInfoBuilder(FieldDataType.Double, DataAccessor.Double) },
            { typeof(float), new FieldInfoBuilder(FieldDataType.Float, DataAccessor.Single) },
            { typeof(decimal), new FieldInfoBuilder(FieldDataType.Decimal, DataAccessor.Decimal) },
            { typeof(short), new FieldInfoBuilder(FieldDataType.Short, DataAccessor.Short) },
            { typeof(byte[]), new FieldInfoBuilder(FieldDataType.Blob, DataAccessor.ByteArray) },
            { typeof(byte), new FieldInfoBuilder(FieldDataType.Byte, DataAccessor.Byte) },
            { typeof(Guid), new FieldInfoBuilder(FieldDataType.Guid, DataAccessor.Guid) },
            { typeof(TimeSpan), new FieldInfoBuilder(FieldDataType.TimeSpan, DataAccessor.TimeSpan) },
            { typeof(bool[]), new FieldInfoBuilder(FieldDataType.BooleanArray, DataAccessor.BooleanArray) },
            { typeof(ulong), new FieldInfoBuilder(FieldDataType.ULong, DataAccessor.UInt64) },
            { typeof(uint), new FieldInfoBuilder(FieldDataType.UInt, DataAccessor.UInt32) },
            { typeof(ushort), new FieldInfoBuilder(FieldDataType.UShort, DataAccessor.UInt16) },
            { typeof(sbyte), new FieldInfoBuilder(FieldDataType.SByte, DataAccessor.SByte) },
            { typeof(BigInteger), new FieldInfoBuilder(FieldDataType.BigInteger, DataAccessor.BigInteger) },
            { typeof(object), new FieldInfoBuilder(FieldDataType.Object, DataAccessor.Object) }
        };
    }

    /// <summary>
    /// This is the fallback builder: it ignores the requested type and describes every field as
    /// Object.
    /// </summary>
    public IFieldInfo Build(string name)
    {
        return new FieldInfo(name, FieldDataType.Object, DataAccessor.Object);
    }

    public IFieldInfoBuilder GetFieldInfoBuilder(Type fieldType)
    {
        // For example, typeof(long) gives the Long builder, while typeof(Guid?) returns this
        // registry.
        if (_FieldInfoBuilders.TryGetValue(fieldType, out var fieldInfoBuilder))
            return fieldInfoBuilder;
        return this;
    }

    public void Register(Type fieldType, IFieldInfoBuilder fieldInfoType)
    {
        // Dictionary.Add throws ArgumentException for an existing key, so Register can add new
        // types but cannot replace a built-in mapping such as int.
        _FieldInfoBuilders.Add(fieldType, fieldInfoType);
    }
}
