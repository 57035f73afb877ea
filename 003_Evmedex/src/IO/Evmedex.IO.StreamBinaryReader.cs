/*
 * Implements IBinaryReader over a Stream, either opened from a file path or supplied by the
 * caller. Most values are decoded by Stream extension methods from the Evmedex.Utils namespace,
 * starting at the stream's current position. Only the fixed-length byte reads and the TimeSpan
 * conversions are written out here. The Async methods really await the stream's asynchronous reads
 * rather than returning finished tasks. Position, Length, Seek and Skip all use the stream's own
 * position and length, so they need a stream that supports seeking.
 */
using Evmedex.Utils;
using System;
using System.IO;
using System.Threading.Tasks;

namespace Evmedex.IO
{
    public sealed class StreamBinaryReader : IBinaryReader
    {
        /// <summary>
        /// The reader owns this stream, because Dispose closes it. A stream passed to the
        /// constructor should not be used by the caller after the reader is disposed.
        /// </summary>
        private readonly Stream _Stream;
        /// <summary>
        /// Narrows the stream's long Position to int. On a stream that cannot seek, reading
        /// Position throws NotSupportedException.
        /// </summary>
        public int Position => (int)_Stream.Position;
        public int Length => (int)_Stream.Length;
        /// <summary>
        /// File.OpenRead opens the file read-only. The file handle stays open until Dispose closes
        /// the stream.
        /// </summary>
        public StreamBinaryReader(string path)
            : this(File.OpenRead(path)) 
        { }
        public StreamBinaryReader(Stream stream) 
        {
            _Stream = stream;
        }
        public void Dispose() 
        {
            // ObjectDisposedException is swallowed, so disposing a stream that is already closed
            // does not throw. Any other exception from Dispose still propagates.
            try
            {
                _Stream.Dispose();
            }
            catch (ObjectDisposedException) { }
        }
        public byte[] ReadBytes()
        {
            // The Evmedex.Utils extension decides how many bytes this form reads.
            return _Stream.ReadBytes();
        }
        public byte[] ReadBytes(int length)
        {
            // A length of 0 returns an empty array. A negative length fails here with
            // OverflowException before the stream is touched.
            var bytes = new byte[length];
            // ReadExactly keeps reading until all length bytes have arrived. It throws
            // EndOfStreamException if the stream ends first, so a returned array is always fully
            // filled. Asking for 4 bytes with 3 left throws rather than returning a short array.
            _Stream.ReadExactly(bytes, 0, length);
            return bytes;
        }
        public async Task<byte[]> ReadBytesAsync()
        {
            return await _Stream.ReadBytesAsync();
        }
        public async Task<byte[]> ReadBytesAsync(int length)
        {
            var bytes = new byte[length];
            // The asynchronous form gives the same guarantee. The await yields while the stream is
            // still supplying the remaining bytes.
            await _Stream.ReadExactlyAsync(bytes, 0, length);
            return bytes;
        }
        public bool ReadBool()
        {
            return _Stream.ReadBool();
        }
        public async Task<bool> ReadBoolAsync()
        {
            return await _Stream.ReadBoolAsync();
        }
        public byte ReadByte()
        {
            // ReadByte maps to the ReadInt8 extension, matching the nullable form's use of
            // ReadNullableInt8.
            return _Stream.ReadInt8();
        }
        public async Task<byte> ReadByteAsync()
        {
            return await _Stream.ReadInt8Async();
        }
        public DateTime ReadDateTime()
        {
            return _Stream.ReadDateTime();
        }
        public async Task<DateTime> ReadDateTimeAsync()
        {
            return await _Stream.ReadDateTimeAsync();
        }
        public decimal ReadDecimal()
        {
            return _Stream.ReadDecimal();
        }
        public async Task<decimal> ReadDecimalAsync()
        {
            return await _Stream.ReadDecimalAsync();
        }
        public double ReadDouble()
        {
            return _Stream.ReadDouble();
        }
        public async Task<double> ReadDoubleAsync()
        {
            return await _Stream.ReadDoubleAsync();
        }
        public float ReadFloat()
        {
            return _Stream.ReadFloat();
        }
        public async Task<float> ReadFloatAsync()
        {
            return await _Stream.ReadFloatAsync();
        }
        public short ReadInt16()
        {
            return _Stream.ReadInt16();
        }
        public async Task<short> ReadInt16Async()
        {
            return await _Stream.ReadInt16Async();
        }
        public int ReadInt32()
        {
            return _Stream.ReadInt32();
        }
        public async Task<int> ReadInt32Async()
        {
            return await _Stream.ReadInt32Async();
        }
        public long ReadInt64()
        {
            return _Stream.ReadInt64();
        }
        public async Task<long> ReadInt64Async()
        {
            return await _Stream.ReadInt64Async();
        }
        public bool? ReadNullableBool()
        {
            return _Stream.ReadNullableBool();
        }
        public async Task<bool?> ReadNullableBoolAsync()
        {
            return await _Stream.ReadNullableBoolAsync();
        }
        public byte? ReadNullableByte()
        {
            return _Stream.ReadNullableInt8();
        }
        public async Task<byte?> ReadNullableByteAsync()
        {
            return await _Stream.ReadNullableInt8Async();
        }
        public DateTime? ReadNullableDateTime()
        {
            return _Stream.ReadNullableDateTime();
        }
        public async Task<DateTime?> ReadNullableDateTimeAsync()
        {
            return await _Stream.ReadNullableDateTimeAsync();
        }
        public decimal? ReadNullableDecimal()
        {
            return _Stream.ReadNullableDecimal();
        }
        public async Task<decimal?> ReadNullableDecimalAsync()
        {
            return await _Stream.ReadNullableDecimalAsync();
        }
        public double? ReadNullableDouble()
        {
            return _Stream.ReadNullableDouble();
        }
        public async Task<double?> ReadNullableDoubleAsync()
        {
            return await _Stream.ReadNullableDoubleAsync();
        }
        public float? ReadNullableFloat()
        {
            return _Stream.ReadNullableFloat();
        }
        public async Task<float?> ReadNullableFloatAsync()
        {
            return await _Stream.ReadNullableFloatAsync();
        }
        public short? ReadNullableInt16()
        {
            return _Stream.ReadNullableInt16();
        }
        public async Task<short?> ReadNullableInt16Async()
        {
            return await _Stream.ReadNullableInt16Async();
        }
        public int? ReadNullableInt32()
        {
            return _Stream.ReadNullableInt32();
        }
        public async Task<int?> ReadNullableInt32Async()
        {
            return await _Stream.ReadNullableInt32Async();
        }
        public long? ReadNullableInt64()
        {
            return _Stream.ReadNullableInt64();
        }
        public async Task<long?> ReadNullableInt64Async()
        {
            return await _Stream.ReadNullableInt64Async();
        }
        public TimeSpan? ReadNullableTimeSpan()
        {
            // A null tick count from ReadNullableInt64 becomes a null TimeSpan. Any other count
            // goes through TimeSpan.FromTicks.
            long? ticks = _Stream.ReadNullableInt64();
            if (ticks.HasValue)
            {
                return TimeSpan.FromTicks(ticks.Value);
            }
            return null;
        }
        public async Task<TimeSpan?> ReadNullableTimeSpanAsync()
        {
            // Same null handling as the synchronous method. The conversion runs only after the
            // awaited read has completed.
            long? ticks = await _Stream.ReadNullableInt64Async();
            if (ticks.HasValue)
            {
                return TimeSpan.FromTicks(ticks.Value);
            }
            return null;
        }
        public ushort? ReadNullableUInt16()
        {
            return _Stream.ReadNullableUInt16();
        }
        public async Task<ushort?> ReadNullableUInt16Async()
        {
            return await _Stream.ReadNullableUInt16Async();
        }
        public uint? ReadNullableUInt32()
        {
            return _Stream.ReadNullableUInt32();
        }
        public async Task<uint?> ReadNullableUInt32Async()
        {
            return await _Stream.ReadNullableUInt32Async();
        }
        public ulong? ReadNullableUInt64()
        {
            return _Stream.ReadNullableUInt64();
        }
        public async Task<ulong?> ReadNullableUInt64Async()
        {
            return await _Stream.ReadNullableUInt64Async();
        }
        public string ReadString()
        {
            return _Stream.ReadString();
        }
        public async Task<string> ReadStringAsync()
        {
            return await _Stream.ReadStringAsync();
        }
        public TimeSpan ReadTimeSpan()
        {
            // The TimeSpan is stored as an Int64 tick count. 600,000,000 ticks gives one minute.
            return TimeSpan.FromTicks(_Stream.ReadInt64());
        }
        public async Task<TimeSpan> ReadTimeSpanAsync()
        {
            return TimeSpan.FromTicks(await _Stream.ReadInt64Async());
        }
        public ushort ReadUInt16()
        {
            return _Stream.ReadUInt16();
        }
        public async Task<ushort> ReadUInt16Async()
        {
            return await _Stream.ReadUInt16Async();
        }
        public uint ReadUInt32()
        {
            return _Stream.ReadUInt32();
        }
        public async Task<uint> ReadUInt32Async()
        {
            return await _Stream.ReadUInt32Async();
        }
        public ulong ReadUInt64()
        {
            return _Stream.ReadUInt64();
        }
        public async Task<ulong> ReadUInt64Async()
        {
            return await _Stream.ReadUInt64Async();
        }
        public void Seek(int position)
        {
            // Seeks from the start of the stream, so Seek(0) makes the next read begin at the
            // first byte. A stream that cannot seek throws NotSupportedException.
            _Stream.Seek(position, SeekOrigin.Begin);
        }
        public void Skip(int length)
        {
            // Moves relative to the current position, so a negative length moves backwards. At
            // position 10, Skip(-4) moves to position 6.
            _Stream.Seek(length, SeekOrigin.Current);
        }
    }
}
