/*
 * Describes table columns as metadata: a name, the CLR type of the values, whether null is
 * allowed, and a comment. The generic layer fixes the type to T and requires an Accessor. Each
 * sealed subclass pairs one CLR type with the matching DataAccessor member, so code that reads or
 * writes a column picks its conversion from the map rather than from the value. The object maps
 * have no accessor of their own; they borrow the accessor of a reference column, so the object is
 * handled through that column's key type.
 */
using System;

namespace Evmedex.Data
{
    /// <summary>
    /// 数据列映射。
    /// </summary>
    public abstract class DataColumnMap
    {
        /// <summary>
        /// 构建一个数据列的实例。
        /// </summary>
        /// <param name="name">映射名称。</param>
        /// <param name="type">映射类型。</param>
        /// <param name="isNullable">是否允许空值。</param>
        /// <param name="comment">备注。</param>
        protected DataColumnMap(String name, Type type, Boolean isNullable = true, String comment = null)
        {
            // The generic subclasses supply Type as typeof(T); callers of the base constructor can
            // pass any type.
            Name = name;
            Type = type;
            // Nullability is an independent flag that defaults to true, even when the mapped type
            // is a value type such as Int32.
            IsNullable = isNullable;
            Comment = comment;
        }

        /// <summary>
        /// 获取映射名称。
        /// </summary>
        public String Name { get; }

        /// <summary>
        /// 获取映射类型。
        /// </summary>
        public Type Type { get; }

        /// <summary>
        /// 获取是否允许空值。
        /// </summary>
        public Boolean IsNullable { get; }

        /// <summary>
        /// 获取备注。
        /// </summary>
        public String Comment { get; }
    }

    /// <summary>
    /// 数据列映射。
    /// </summary>
    /// <typeparam name="T">列映射对应的强类型。</typeparam>
    public abstract class DataColumnMap<T> : DataColumnMap
    {
        /// <summary>
        /// Each concrete map returns the DataAccessor that matches its T. The non-generic
        /// DataColumnMap has no Accessor, so code holding only the base type must cast to reach it.
        /// </summary>
        public abstract DataAccessor Accessor { get; }

        /// <summary>
        /// 构建一个数据列的实例。
        /// </summary>
        /// <param name="name">映射名称。</param>
        /// <param name="isNullable">是否允许空值。</param>
        /// <param name="comment">备注。</param>
        protected DataColumnMap(String name, Boolean isNullable = true, String comment = null) : base(name, typeof(T), isNullable, comment)
        {
        }
    }

    /// <summary>
    /// 长整数数据列映射。
    /// </summary>
    public sealed class LongDataColumnMap : DataColumnMap<Int64>
    {
        /// <summary>
        /// Maps Int64 values. Every constructor in this file forwards name, nullability and comment
        /// unchanged and takes the type from the generic argument.
        /// </summary>
        public LongDataColumnMap(String name, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
        }

        public override DataAccessor Accessor => DataAccessor.Long;
    }

    /// <summary>
    /// 整数数据列映射。
    /// </summary>
    public sealed class IntegerDataColumnMap : DataColumnMap<Int32>
    {
        public IntegerDataColumnMap(String name, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
        }

        public override DataAccessor Accessor => DataAccessor.Integer;
    }

    /// <summary>
    /// 字符串数据列映射。
    /// </summary>
    public sealed class StringDataColumnMap : DataColumnMap<String>
    {
        public StringDataColumnMap(String name, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
        }

        /// <summary>
        /// String is a reference type, so null can occur for it whatever IsNullable says; the flag
        /// describes the column, not the CLR type.
        /// </summary>
        public override DataAccessor Accessor => DataAccessor.String;
    }

    /// <summary>
    /// 日期时间数据列映射。
    /// </summary>
    public sealed class DateTimeColumnMap : DataColumnMap<DateTime>
    {
        public DateTimeColumnMap(String name, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
        }

        /// <summary>
        /// The map holds no format or time-zone setting of its own; DateTime handling rests
        /// entirely on the DateTime accessor.
        /// </summary>
        public override DataAccessor Accessor => DataAccessor.DateTime;
    }

    /// <summary>
    /// 布尔值数据列映射。
    /// </summary>
    public sealed class BooleanColumnMap : DataColumnMap<Boolean>
    {
        public BooleanColumnMap(String name, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
        }

        public override DataAccessor Accessor => DataAccessor.Boolean;
    }

    /// <summary>
    /// 双精度浮点数列映射。
    /// </summary>
    public sealed class DoubleColumnMap : DataColumnMap<Double>
    {
        public DoubleColumnMap(String name, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
        }

        public override DataAccessor Accessor => DataAccessor.Double;
    }

    /// <summary>
    /// 单精度浮点数列映射。
    /// </summary>
    public sealed class FloatColumnMap : DataColumnMap<Single>
    {
        public FloatColumnMap(String name, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
        }

        /// <summary>
        /// Single (C# float) and Double each have their own accessor, so the two precisions stay on
        /// separate accessors.
        /// </summary>
        public override DataAccessor Accessor => DataAccessor.Single;
    }

    /// <summary>
    /// 十进制数列映射。
    /// </summary>
    public sealed class DecimalColumnMap : DataColumnMap<Decimal>
    {
        public DecimalColumnMap(String name, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
        }

        public override DataAccessor Accessor => DataAccessor.Decimal;
    }

    /// <summary>
    /// 短整数数据列映射。
    /// </summary>
    public sealed class ShortColumnMap : DataColumnMap<Int16>
    {
        public ShortColumnMap(String name, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
        }

        /// <summary>
        /// Int16 pairs with the Short accessor. The unsigned maps below use the UInt16, UInt32 and
        /// UInt64 accessors rather than Short, Integer and Long.
        /// </summary>
        public override DataAccessor Accessor => DataAccessor.Short;
    }

    /// <summary>
    /// 二进制数据列映射。
    /// </summary>
    public sealed class BlobColumnMap : DataColumnMap<Byte[]>
    {
        public BlobColumnMap(String name, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
        }

        /// <summary>
        /// Binary data (Byte[]) uses the ByteArray accessor, not Byte, which serves the single-byte
        /// map.
        /// </summary>
        public override DataAccessor Accessor => DataAccessor.ByteArray;
    }

    /// <summary>
    /// 单字节数据列映射。
    /// </summary>
    public sealed class ByteColumnMap : DataColumnMap<Byte>
    {
        public ByteColumnMap(String name, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
        }

        public override DataAccessor Accessor => DataAccessor.Byte;
    }

    /// <summary>
    /// 全局唯一标志数据列映射。
    /// </summary>
    public sealed class GuidColumnMap : DataColumnMap<Guid>
    {
        public GuidColumnMap(String name, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
        }

        public override DataAccessor Accessor => DataAccessor.Guid;
    }

    /// <summary>
    /// 时间区域数据列映射。
    /// </summary>
    public sealed class TimeSpanColumnMap : DataColumnMap<TimeSpan>
    {
        public TimeSpanColumnMap(String name, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
        }

        public override DataAccessor Accessor => DataAccessor.TimeSpan;
    }

    /// <summary>
    /// 布尔值数据序列列映射。
    /// </summary>
    public sealed class BooleanArrayColumnMap : DataColumnMap<Boolean[]>
    {
        public BooleanArrayColumnMap(String name, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
        }

        /// <summary>
        /// Boolean[] uses its own BooleanArray accessor rather than the Boolean one.
        /// </summary>
        public override DataAccessor Accessor => DataAccessor.BooleanArray;
    }

    /// <summary>
    /// 无符号长整数数据列映射。
    /// </summary>
    public sealed class ULongColumnMap : DataColumnMap<UInt64>
    {
        public ULongColumnMap(String name, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
        }

        public override DataAccessor Accessor => DataAccessor.UInt64;
    }

    /// <summary>
    /// 无符号整数数据列映射。
    /// </summary>
    public sealed class UIntegerColumnMap : DataColumnMap<UInt32>
    {
        public UIntegerColumnMap(String name, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
        }

        public override DataAccessor Accessor => DataAccessor.UInt32;
    }

    /// <summary>
    /// 无符号短整数数据列映射。
    /// </summary>
    public sealed class UShortColumnMap : DataColumnMap<UInt16>
    {
        public UShortColumnMap(String name, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
        }

        public override DataAccessor Accessor => DataAccessor.UInt16;
    }

    /// <summary>
    /// 有符号字节数据列映射。
    /// </summary>
    public sealed class SByteColumnMap : DataColumnMap<SByte>
    {
        public SByteColumnMap(String name, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
        }

        public override DataAccessor Accessor => DataAccessor.SByte;
    }

    /// <summary>
    /// 大整数数据列映射。
    /// </summary>
    public sealed class BigIntegerColumnMap : DataColumnMap<System.Numerics.BigInteger>
    {
        public BigIntegerColumnMap(String name, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
        }

        /// <summary>
        /// BigInteger from System.Numerics has its own accessor, separate from the fixed-width
        /// integer maps.
        /// </summary>
        public override DataAccessor Accessor => DataAccessor.BigInteger;
    }

    /// <summary>
    /// JSON对象映射。
    /// </summary>
    /// <typeparam name="T">任意引用类型。</typeparam>
    public sealed class JsonObjectDataColumnMap<T> : DataColumnMap<T>
    {
        public JsonObjectDataColumnMap(String name, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
        }

        /// <summary>
        /// Any T goes through the single Json accessor, so the generic argument only sets Type and
        /// does not change how values are accessed.
        /// </summary>
        public override DataAccessor Accessor => DataAccessor.Json;
    }

    /// <summary>
    /// 对象映射。
    /// </summary>
    /// <typeparam name="T">任意引用类型。</typeparam>
    public sealed class ObjectDataColumnMap<T> : DataColumnMap<T>
    {
        /// <summary>
        /// refColumn is stored as given. Accessor dereferences it, so a null reference column makes
        /// reading Accessor throw NullReferenceException.
        /// </summary>
        public ObjectDataColumnMap(String name, StringDataColumnMap refColumn, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
            RefColumn = refColumn;
        }

        public StringDataColumnMap RefColumn { get; }

        /// <summary>
        /// The object's values go through the reference column's String accessor.
        /// </summary>
        public override DataAccessor Accessor => RefColumn.Accessor;
    }

    /// <summary>
    /// 对象映射。
    /// </summary>
    /// <typeparam name="T">任意引用类型。</typeparam>
    public class ObjectDataColumnMap<T, TKC, TK> : DataColumnMap<T> where TKC : DataColumnMap<TK> where TK : unmanaged
    {
        /// <summary>
        /// TK must be an unmanaged type and TKC a column map of TK. For example,
        /// ObjectDataColumnMap&lt;SomeEntity, LongDataColumnMap, Int64&gt; takes a
        /// LongDataColumnMap and ends up on the Long accessor.
        /// </summary>
        public ObjectDataColumnMap(String name, TKC refColumn, Boolean isNullable = true, String comment = null) : base(name, isNullable, comment)
        {
            RefColumn = refColumn;
        }

        public TKC RefColumn { get; }

        /// <summary>
        /// Borrows the accessor the same way as the string-keyed map, but from the typed key
        /// column.
        /// </summary>
        public override DataAccessor Accessor => RefColumn.Accessor;
    }
}
