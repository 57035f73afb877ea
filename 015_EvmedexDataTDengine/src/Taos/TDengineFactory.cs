/*
 * Exposes the TDengine ADO.NET factory and converts .NET parameter values into native
 * TAOS_MULTI_BIND structures for parameter binding. BindParameter picks a TDengineType singleton
 * from the value's runtime type with From, then calls BindNull for null or that type's Bind
 * override. Each Bind copies the value into freshly allocated unmanaged memory and records every
 * pointer in the caller's occupancies list; nothing here frees them, so the list's owner must
 * release them once the native call is done. Two static registries map DbType and TDengine type
 * codes to the singletons.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Runtime.InteropServices;
using Evmedex.Data.TDengine.Taos.Driver;
namespace Evmedex.Data.TDengine.Taos
{
    /// <summary>
    /// Standard ADO.NET entry point; each Create method returns a new, unconfigured object.
    /// </summary>
    public class TDengineFactory : DbProviderFactory
    {
        public override DbCommand CreateCommand() => new TDengineCommand();

        /// <summary>
        /// The connection starts with an empty connection string, so callers must set one before
        /// opening it.
        /// </summary>
        public override DbConnection CreateConnection() => new TDengineConnection(string.Empty);

        public override DbConnectionStringBuilder CreateConnectionStringBuilder() => new TDengineConnectionStringBuilder();

        public override DbParameter CreateParameter() => new TDengineParameter();
    }

    /// <summary>
    /// Base class for one singleton per supported column type, each pairing a TDengine type code, a
    /// DbType and a CLR type with a Bind routine.
    /// </summary>
    public abstract class TDengineType
    {
        /// <summary>
        /// Filled by the constructor as each static instance below is created. Static initializers
        /// run in textual order, so both dictionaries must stay declared above the instances or the
        /// constructor's Add calls hit null.
        /// </summary>
        private static readonly IDictionary<DbType, TDengineType> _TaosTypesByDbType = new Dictionary<DbType, TDengineType>();

        private static readonly IDictionary<TDengineDataType, TDengineType> _TaosTypesByTdType = new Dictionary<TDengineDataType, TDengineType>();

        /// <summary>
        /// Registered under DbType -1, a value no real DbType member uses, so it cannot collide
        /// with another type's key.
        /// </summary>
        public static readonly TDengineType Null = new NullTaosType();

        public static readonly TDengineType BigInt = new BigIntTaosType();

        public static readonly TDengineType DateTime = new DateTimeTaosType();

        public static readonly TDengineType SByte = new SByteTaosType();

        public static readonly TDengineType Int = new IntTaosType();

        public static readonly TDengineType Float = new FloatTaosType();

        public static readonly TDengineType Double = new DoubleTaosType();

        public static readonly TDengineType Short = new ShortTaosType();

        public static readonly TDengineType String = new StringTaosType();

        public static readonly TDengineType Bool = new BoolTaosType();

        public static readonly TDengineType Binary = new BinaryTaosType();

        public static readonly TDengineType UInt = new UIntTaosType();

        public static readonly TDengineType ULong = new ULongTaosType();

        public static readonly TDengineType UShort = new UShortTaosType();

        public static readonly TDengineType Byte = new ByteTaosType();

        internal readonly TDengineDataType _TDengineDataType;

        internal readonly DbType _DbType;

        internal readonly Type _ObjectType;

        /// <summary>
        /// Subclasses return a single-row bind (num = 1) and must add every unmanaged pointer they
        /// allocate to occupancies.
        /// </summary>
        internal abstract TAOS_MULTI_BIND Bind(object value, List<nint> occupancies, bool isInsert, TDenginePrecision timePrecision);

        internal TDengineType(TDengineDataType tdType, DbType dbType, Type objectType)
        {
            _TDengineDataType = tdType;
            _DbType = dbType;
            _ObjectType = objectType;
            // Dictionary.Add throws on a duplicate key, so two subclasses sharing a DbType or
            // TDengine type code would fail type initialization.
            _TaosTypesByDbType.Add(dbType, this);
            _TaosTypesByTdType.Add(tdType, this);
        }

        /// <summary>
        /// Allocates one byte set to 1 as the is_null flag and leaves buffer unset, so the row is
        /// sent as NULL typed with this instance's own type code.
        /// </summary>
        internal TAOS_MULTI_BIND BindNull(List<nint> occupancies)
        {
            nint ptr = Marshal.AllocHGlobal(TDengineConstant.ByteSize);
            Marshal.WriteByte(ptr, 1);
            occupancies.Add(ptr);
            return new TAOS_MULTI_BIND
            {
                buffer_type = (int)_TDengineDataType,
                num = 1,
                is_null = ptr
            };
        }

        public static implicit operator DbType(TDengineType taosType) => taosType._DbType;

        /// <summary>
        /// Only DbTypes registered by a constructed instance convert; any other DbType throws
        /// InvalidOperationException rather than returning null.
        /// </summary>
        public static implicit operator TDengineType(DbType dbType)
        {
            if (_TaosTypesByDbType.ContainsKey(dbType))
            {
                return _TaosTypesByDbType[dbType];
            }
            throw new InvalidOperationException($"不支持{dbType}类型。");
        }

        /// <summary>
        /// Dispatches on the exact runtime type: null maps to Null, byte[] to Binary, and unlisted
        /// types such as decimal or char throw InvalidOperationException.
        /// </summary>
        public static TDengineType From(object obj) => obj switch
        {
            null => Null,
            System.DateTime => DateTime,
            int => Int,
            float => Float,
            double => Double,
            string => String,
            bool => Bool,
            long => BigInt,
            sbyte => SByte,
            short => Short,
            byte[] => Binary,
            uint => UInt,
            ulong => ULong,
            ushort => UShort,
            byte => Byte,
            _ => throw new InvalidOperationException($"无效的类型：{obj}。"),
        };

        /// <summary>
        /// From runs first, so an unsupported value throws before any memory is allocated; a null
        /// value then takes the BindNull path instead of the Null instance's Bind.
        /// </summary>
        internal static TAOS_MULTI_BIND BindParameter(object value, List<nint> occupancies, bool isInsert, TDenginePrecision timePrecision)
        {
            var type = From(value);
            if (value == null)
            {
                return type.BindNull(occupancies);
            }
            return type.Bind(value, occupancies, isInsert, timePrecision);
        }
    }

    internal sealed class NullTaosType : TDengineType
    {
        /// <summary>
        /// Maps to DBNull and has no DbType of its own.
        /// </summary>
        public NullTaosType() : base(TDengineDataType.TSDB_DATA_TYPE_NULL, (DbType)(-1), typeof(DBNull))
        {
        }

        /// <summary>
        /// Ignores value entirely; every call yields a NULL bind.
        /// </summary>
        internal override TAOS_MULTI_BIND Bind(object value, List<nint> occupancies, bool isInsert, TDenginePrecision timePrecision)
        {
            return base.BindNull(occupancies);
        }
    }

    internal sealed class BigIntTaosType : TDengineType
    {
        public BigIntTaosType() : base(TDengineDataType.TSDB_DATA_TYPE_BIGINT, System.Data.DbType.Int64, typeof(long))
        {
        }

        internal override TAOS_MULTI_BIND Bind(object value, List<nint> occupancies, bool isInsert, TDenginePrecision timePrecision)
        {
            // The pattern test succeeds only for a boxed long; any other value is bound as NULL
            // rather than converted, for example an int passed straight to this Bind.
            if (!(value is long val))
            {
                return base.BindNull(occupancies);
            }
            nint source = Marshal.AllocHGlobal(TDengineConstant.Int64Size);
            byte[] value2 = BitConverter.GetBytes(val);
            Marshal.Copy(value2, 0, source, value2.Length);
            occupancies.Add(source);
            return new TAOS_MULTI_BIND
            {
                num = 1,
                buffer_type = (int)base._TDengineDataType,
                buffer = source,
                buffer_length = (nuint)TDengineConstant.Int64Size
            };
        }
    }

    /// <summary>
    /// Binds differently for inserts and for other statements: inserts send a numeric tick count,
    /// other statements send text.
    /// </summary>
    internal sealed class DateTimeTaosType : TDengineType
    {
        public DateTimeTaosType() : base(TDengineDataType.TSDB_DATA_TYPE_TIMESTAMP, System.Data.DbType.DateTime, typeof(System.DateTime))
        {
        }

        internal override TAOS_MULTI_BIND Bind(object value, List<nint> occupancies, bool isInsert, TDenginePrecision timePrecision)
        {
            if (!(value is System.DateTime val))
            {
                return base.BindNull(occupancies);
            }
            if (isInsert)
            {
                // Insert path: ConvertDatetimeToTick turns the value into an integer count at the
                // table's precision, written as an 8-byte timestamp buffer.
                nint source = Marshal.AllocHGlobal(TDengineConstant.Int64Size);
                occupancies.Add(source);
                byte[] value2 = BitConverter.GetBytes(TDengineConstant.ConvertDatetimeToTick(val, timePrecision));
                Marshal.Copy(value2, 0, source, value2.Length);
                return new TAOS_MULTI_BIND
                {
                    num = 1,
                    buffer_type = (int)base._TDengineDataType,
                    buffer = source,
                    buffer_length = (nuint)TDengineConstant.Int64Size
                };
            }
            // Non-insert path: the format has 23 fixed characters and K adds the offset, which is
            // "Z" for a UTC value (24 bytes), "+hh:mm" for a local one and nothing for an
            // Unspecified one.
            string s = val.ToString("yyyy-MM-dd'T'HH:mm:ss.fffK");
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(s);
            nint source2 = Marshal.AllocHGlobal(bytes.Length);
            occupancies.Add(source2);
            Marshal.Copy(bytes, 0, source2, bytes.Length);
            // A separate 4-byte cell holds the byte count and is passed as length, because the
            // text buffer has no terminator.
            nint destination = Marshal.AllocHGlobal(4);
            occupancies.Add(destination);
            Marshal.WriteInt32(destination, bytes.Length);
            // Uses the literal type code 8 instead of this instance's timestamp code, so the
            // string is not tagged as a timestamp.
            return new TAOS_MULTI_BIND
            {
                num = 1,
                buffer_type = 8,
                buffer = source2,
                buffer_length = (nuint)bytes.Length,
                length = destination
            };
        }
    }

    internal sealed class SByteTaosType : TDengineType
    {
        public SByteTaosType() : base(TDengineDataType.TSDB_DATA_TYPE_TINYINT, System.Data.DbType.SByte, typeof(sbyte))
        {
        }

        internal override TAOS_MULTI_BIND Bind(object value, List<nint> occupancies, bool isInsert, TDenginePrecision timePrecision)
        {
            if (!(value is sbyte val))
            {
                return base.BindNull(occupancies);
            }
            // Widening to short yields two bytes and only the first TDengineConstant.Int8Size
            // bytes are copied; on a little-endian host that first byte is the low byte, so -5 (FB
            // FF) sends FB.
            nint source = Marshal.AllocHGlobal(TDengineConstant.Int8Size);
            byte[] value2 = BitConverter.GetBytes((short)val);
            Marshal.Copy(value2, 0, source, TDengineConstant.Int8Size);
            occupancies.Add(source);
            return new TAOS_MULTI_BIND
            {
                num = 1,
                buffer_type = (int)base._TDengineDataType,
                buffer = source,
                buffer_length = (nuint)TDengineConstant.Int8Size
            };
        }
    }

    internal sealed class IntTaosType : TDengineType
    {
        public IntTaosType() : base(TDengineDataType.TSDB_DATA_TYPE_INT, System.Data.DbType.Int32, typeof(int))
        {
        }

        internal override TAOS_MULTI_BIND Bind(object value, List<nint> occupancies, bool isInsert, TDenginePrecision timePrecision)
        {
            if (!(value is int val))
            {
                return base.BindNull(occupancies);
            }
            // Same pattern as the other fixed-width types: allocate the native size, copy the
            // BitConverter bytes in host byte order, record the pointer, then report the size as
            // buffer_length.
            nint source = Marshal.AllocHGlobal(TDengineConstant.Int32Size);
            byte[] value2 = BitConverter.GetBytes(val);
            Marshal.Copy(value2, 0, source, value2.Length);
            occupancies.Add(source);
            return new TAOS_MULTI_BIND
            {
                num = 1,
                buffer_type = (int)base._TDengineDataType,
                buffer = source,
                buffer_length = (nuint)TDengineConstant.Int32Size
            };
        }
    }

    internal sealed class FloatTaosType : TDengineType
    {
        public FloatTaosType() : base(TDengineDataType.TSDB_DATA_TYPE_FLOAT, System.Data.DbType.Single, typeof(float))
        {
        }

        internal override TAOS_MULTI_BIND Bind(object value, List<nint> occupancies, bool isInsert, TDenginePrecision timePrecision)
        {
            // A boxed double does not match float, so passing a double here binds NULL rather than
            // narrowing it.
            if (!(value is float val))
            {
                return base.BindNull(occupancies);
            }
            nint source = Marshal.AllocHGlobal(TDengineConstant.Float32Size);
            byte[] value2 = BitConverter.GetBytes(val);
            Marshal.Copy(value2, 0, source, value2.Length);
            occupancies.Add(source);
            return new TAOS_MULTI_BIND
            {
                num = 1,
                buffer_type = (int)base._TDengineDataType,
                buffer = source,
                buffer_length = (nuint)TDengineConstant.Float32Size
            };
        }
    }

    internal sealed class DoubleTaosType : TDengineType
    {
        public DoubleTaosType() : base(TDengineDataType.TSDB_DATA_TYPE_DOUBLE, System.Data.DbType.Double, typeof(double))
        {
        }

        internal override TAOS_MULTI_BIND Bind(object value, List<nint> occupancies, bool isInsert, TDenginePrecision timePrecision)
        {
            if (!(value is double val))
            {
                return base.BindNull(occupancies);
            }
            // The buffer is sized by Float64Size; BitConverter returns 8 bytes for a double, so
            // the copy and the reported buffer_length agree only while that constant is 8.
            nint source = Marshal.AllocHGlobal(TDengineConstant.Float64Size);
            byte[] value2 = BitConverter.GetBytes(val);
            Marshal.Copy(value2, 0, source, value2.Length);
            occupancies.Add(source);
            return new TAOS_MULTI_BIND
            {
                num = 1,
                buffer_type = (int)base._TDengineDataType,
                buffer = source,
                buffer_length = (nuint)TDengineConstant.Float64Size
            };
        }
    }
}
