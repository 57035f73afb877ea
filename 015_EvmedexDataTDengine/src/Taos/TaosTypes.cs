// Written for the build: the binders that TDengineType names and no file of the first commit
// holds, made like the ones in TDengineFactory.cs. As there, a value of another runtime type binds
// as null, and every native block goes into occupancies for the caller to free.
using System.Data;
using System.Runtime.InteropServices;
using Evmedex.Data.TDengine.Taos.Driver;

namespace Evmedex.Data.TDengine.Taos
{
    /// <summary>
    /// Text binds as NCHAR from its UTF-8 bytes, so the bound length counts bytes, not characters:
    /// "é" gives a 2-byte block and a length of 2.
    /// </summary>
    internal sealed class StringTaosType : TDengineType
    {
        public StringTaosType() : base(TDengineDataType.TSDB_DATA_TYPE_NCHAR, System.Data.DbType.String, typeof(string))
        {
        }

        /// <summary>
        /// None of these binders read isInsert or timePrecision; they are present only because the
        /// override's signature requires them.
        /// </summary>
        internal override TAOS_MULTI_BIND Bind(object value, List<nint> occupancies, bool isInsert, TDenginePrecision timePrecision)
            => value is string val ? TaosBinds.Variable(_TDengineDataType, System.Text.Encoding.UTF8.GetBytes(val), occupancies) : BindNull(occupancies);
    }

    internal sealed class BinaryTaosType : TDengineType
    {
        public BinaryTaosType() : base(TDengineDataType.TSDB_DATA_TYPE_BINARY, System.Data.DbType.Binary, typeof(byte[]))
        {
        }

        internal override TAOS_MULTI_BIND Bind(object value, List<nint> occupancies, bool isInsert, TDenginePrecision timePrecision)
            => value is byte[] val ? TaosBinds.Variable(_TDengineDataType, val, occupancies) : BindNull(occupancies);
    }

    internal sealed class BoolTaosType : TDengineType
    {
        public BoolTaosType() : base(TDengineDataType.TSDB_DATA_TYPE_BOOL, System.Data.DbType.Boolean, typeof(bool))
        {
        }

        /// <summary>
        /// A bool becomes one byte, 1 for true and 0 for false, so buffer_length is 1.
        /// </summary>
        internal override TAOS_MULTI_BIND Bind(object value, List<nint> occupancies, bool isInsert, TDenginePrecision timePrecision)
            => value is bool val ? TaosBinds.Fixed(_TDengineDataType, [(byte)(val ? 1 : 0)], occupancies) : BindNull(occupancies);
    }

    internal sealed class UIntTaosType : TDengineType
    {
        public UIntTaosType() : base(TDengineDataType.TSDB_DATA_TYPE_UINT, System.Data.DbType.UInt32, typeof(uint))
        {
        }

        /// <summary>
        /// BitConverter writes in the machine's byte order, so on a little-endian host 7u becomes
        /// 07 00 00 00 and buffer_length is 4; ulong and ushort give 8 and 2 bytes the same way.
        /// </summary>
        internal override TAOS_MULTI_BIND Bind(object value, List<nint> occupancies, bool isInsert, TDenginePrecision timePrecision)
            => value is uint val ? TaosBinds.Fixed(_TDengineDataType, BitConverter.GetBytes(val), occupancies) : BindNull(occupancies);
    }

    internal sealed class ULongTaosType : TDengineType
    {
        public ULongTaosType() : base(TDengineDataType.TSDB_DATA_TYPE_UBIGINT, System.Data.DbType.UInt64, typeof(ulong))
        {
        }

        /// <summary>
        /// The pattern needs a boxed ulong exactly: a value set as the int 5 binds as null here,
        /// while 5UL binds as 5.
        /// </summary>
        internal override TAOS_MULTI_BIND Bind(object value, List<nint> occupancies, bool isInsert, TDenginePrecision timePrecision)
            => value is ulong val ? TaosBinds.Fixed(_TDengineDataType, BitConverter.GetBytes(val), occupancies) : BindNull(occupancies);
    }

    internal sealed class UShortTaosType : TDengineType
    {
        public UShortTaosType() : base(TDengineDataType.TSDB_DATA_TYPE_USMALLINT, System.Data.DbType.UInt16, typeof(ushort))
        {
        }

        internal override TAOS_MULTI_BIND Bind(object value, List<nint> occupancies, bool isInsert, TDenginePrecision timePrecision)
            => value is ushort val ? TaosBinds.Fixed(_TDengineDataType, BitConverter.GetBytes(val), occupancies) : BindNull(occupancies);
    }

    internal sealed class ByteTaosType : TDengineType
    {
        public ByteTaosType() : base(TDengineDataType.TSDB_DATA_TYPE_UTINYINT, System.Data.DbType.Byte, typeof(byte))
        {
        }

        /// <summary>
        /// A byte is already its own one-byte buffer, so no BitConverter step is needed.
        /// </summary>
        internal override TAOS_MULTI_BIND Bind(object value, List<nint> occupancies, bool isInsert, TDenginePrecision timePrecision)
            => value is byte val ? TaosBinds.Fixed(_TDengineDataType, [val], occupancies) : BindNull(occupancies);
    }

    /// <summary>
    /// Copies one value into a native block and describes it as a single-row bind.
    /// </summary>
    internal static class TaosBinds
    {
        /// <summary>
        /// Allocates exactly data.Length unmanaged bytes and returns that pointer, which the bind
        /// struct then refers to.
        /// </summary>
        private static nint Copy(byte[] data, List<nint> occupancies)
        {
            nint source = Marshal.AllocHGlobal(data.Length);
            // The pointer is recorded before the copy, so if Marshal.Copy throws, the finally in
            // TDengineCommand.Run still frees the block.
            occupancies.Add(source);
            Marshal.Copy(data, 0, source, data.Length);
            return source;
        }

        /// <summary>
        /// A fixed-width value: buffer_length is its width.
        /// </summary>
        public static TAOS_MULTI_BIND Fixed(TDengineDataType type, byte[] data, List<nint> occupancies) => new()
        {
            num = 1,
            buffer_type = (int)type,
            buffer = Copy(data, occupancies),
            buffer_length = (nuint)data.Length
        };

        /// <summary>
        /// A variable-length value: its byte count also goes in a 4-byte length block.
        /// </summary>
        public static TAOS_MULTI_BIND Variable(TDengineDataType type, byte[] data, List<nint> occupancies)
        {
            // Fixed copies the bytes and sets buffer_length to their count, so each variable value
            // takes two blocks in occupancies: "abc" gives a 3-byte data block with buffer_length
            // 3, plus a 4-byte block holding 3.
            var bind = Fixed(type, data, occupancies);
            // length points at a single int because num is 1, which means one row per bind.
            bind.length = Copy(BitConverter.GetBytes(data.Length), occupancies);
            return bind;
        }
    }
}
