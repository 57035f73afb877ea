/*
 * Reads typed values back from a Stream by forwarding each call to StreamExtension methods, with a
 * synchronous and an asynchronous form of each. TimeSpan values are rebuilt from an Int64 tick
 * count, matching the tick-based TimeSpan writes of StreamBinaryWriter, so values must be read in
 * the same order and with the same types they were written. The reader owns its stream: Dispose
 * disposes it whether it was opened from a path or passed in. Position and Length narrow the
 * stream's long values to int, and Seek and Skip move the stream directly.
 */
using Evmedex.Utils;

namespace Evmedex.IO;

public sealed class StreamBinaryReader : IBinaryReader
{
    private readonly Stream _Stream;

    public int Position => (int)_Stream.Position;

    public int Length => (int)_Stream.Length;

    /// <summary>
    /// Opens the file read-only through File.OpenRead; that stream is then disposed along with this
    /// reader.
    /// </summary>
    public StreamBinaryReader(String path) : this(File.OpenRead(path))
    {
    }

    public StreamBinaryReader(Stream stream)
    {
        _Stream = stream;
    }

    /// <summary>
    /// An ObjectDisposedException from the stream is swallowed, so a repeated Dispose does not fail
    /// on that account; any other exception is rethrown as ObjectDisposedException with a fixed
    /// message and the original as its inner exception.
    /// </summary>
    public void Dispose()
    {
        try
        {
            _Stream.Dispose();
        }
        catch (ObjectDisposedException)
        {

        }
        catch (Exception ex)
        {
            throw new ObjectDisposedException("释放二进制读出流出错", ex);
        }
    }

    /// <summary>
    /// Unlike ReadBytes(int), the caller gives no size here; the stream extension decides how many
    /// bytes make up the block.
    /// </summary>
    public byte[] ReadBytes() => _Stream.ReadBytes();
    /// <summary>
    /// Read is repeated until the requested count is filled; if the stream ends first, the unfilled
    /// tail of the array stays zero.
    /// </summary>
    public byte[] ReadBytes(int length)
    {
        // A zero length returns an empty array without reading, and a negative one throws
        // OverflowException on allocation. Example: for length 10, reads returning 6 and then 4
        // bring total to 10 after two calls.
        byte[] rs = new byte[length];
        int total = 0;
        while (total < length)
        {
            int n = _Stream.Read(rs, total, length - total);
            // A result of zero means end of stream; stopping here keeps the loop from spinning
            // forever.
            if (n <= 0) break;
            total += n;
        }
        return rs;
    }
    public async Task<byte[]> ReadBytesAsync() => await _Stream.ReadBytesAsync();
    /// <summary>
    /// As with the synchronous overload, ReadAsync is repeated until the block is filled; if the
    /// stream ends first, trailing zeros remain.
    /// </summary>
    public async Task<byte[]> ReadBytesAsync(int length)
    {
        byte[] bytes = new byte[length];
        int total = 0;
        while (total < length)
        {
            int n = await _Stream.ReadAsync(bytes, total, length - total);
            if (n <= 0) break;
            total += n;
        }
        return bytes;
    }

    public bool ReadBool() => _Stream.ReadBool();
    public async Task<bool> ReadBoolAsync() => await _Stream.ReadBoolAsync();

    public byte ReadByte() => _Stream.ReadInt8();
    public async Task<byte> ReadByteAsync() => await _Stream.ReadInt8Async();

    public DateTime ReadDateTime() => _Stream.ReadDateTime();
    public async Task<DateTime> ReadDateTimeAsync() => await _Stream.ReadDateTimeAsync();

    public decimal ReadDecimal() => _Stream.ReadDecimal();
    public async Task<decimal> ReadDecimalAsync() => await _Stream.ReadDecimalAsync();

    public double ReadDouble() => _Stream.ReadDouble();
    public async Task<double> ReadDoubleAsync() => await _Stream.ReadDoubleAsync();

    public float ReadFloat() => _Stream.ReadFloat();
    public async Task<float> ReadFloatAsync() => await _Stream.ReadFloatAsync();

    public short ReadInt16() => _Stream.ReadInt16();
    public async Task<Int16> ReadInt16Async() => await _Stream.ReadInt16Async();

    public int ReadInt32() => _Stream.ReadInt32();
    public async Task<int> ReadInt32Async() => await _Stream.ReadInt32Async();

    public long ReadInt64() => _Stream.ReadInt64();
    public async Task<long> ReadInt64Async() => await _Stream.ReadInt64Async();

    public bool? ReadNullableBool() => _Stream.ReadNullableBool();
    public async Task<bool?> ReadNullableBoolAsync() => await _Stream.ReadNullableBoolAsync();

    public byte? ReadNullableByte() => _Stream.ReadNullableInt8();
    public async Task<byte?> ReadNullableByteAsync() => await _Stream.ReadNullableInt8Async();

    public DateTime? ReadNullableDateTime() => _Stream.ReadNullableDateTime();
    public async Task<DateTime?> ReadNullableDateTimeAsync() => await _Stream.ReadNullableDateTimeAsync();

    public decimal? ReadNullableDecimal() => _Stream.ReadNullableDecimal();
    public async Task<decimal?> ReadNullableDecimalAsync() => await _Stream.ReadNullableDecimalAsync();

    public double? ReadNullableDouble() => _Stream.ReadNullableDouble();
    public async Task<double?> ReadNullableDoubleAsync() => await _Stream.ReadNullableDoubleAsync();

    public float? ReadNullableFloat() => _Stream.ReadNullableFloat();
    public async Task<float?> ReadNullableFloatAsync() => await _Stream.ReadNullableFloatAsync();

    public Int16? ReadNullableInt16() => _Stream.ReadNullableInt16();
    public async Task<Int16?> ReadNullableInt16Async() => await _Stream.ReadNullableInt16Async();

    public Int32? ReadNullableInt32() => _Stream.ReadNullableInt32();
    public async Task<Int32?> ReadNullableInt32Async() => await _Stream.ReadNullableInt32Async();

    public Int64? ReadNullableInt64() => _Stream.ReadNullableInt64();
    public async Task<long?> ReadNullableInt64Async() => await _Stream.ReadNullableInt64Async();

    public TimeSpan? ReadNullableTimeSpan()
    {
        // A null tick count stays null; otherwise the ticks become a TimeSpan, so 10,000,000 ticks
        // give one second.
        long? ticks = _Stream.ReadNullableInt64();
        return ticks.HasValue ? TimeSpan.FromTicks(ticks.Value) : null;
    }

    public async Task<TimeSpan?> ReadNullableTimeSpanAsync()
    {
        long? nl = await _Stream.ReadNullableInt64Async();
        return nl.HasValue ? TimeSpan.FromTicks(nl.Value) : null;
    }

    public UInt16? ReadNullableUInt16() => _Stream.ReadNullableUInt16();
    public async Task<UInt16?> ReadNullableUInt16Async() => await _Stream.ReadNullableUInt16Async();

    public UInt32? ReadNullableUInt32() => _Stream.ReadNullableUInt32();
    public async Task<UInt32?> ReadNullableUInt32Async() => await _Stream.ReadNullableUInt32Async();

    public UInt64? ReadNullableUInt64() => _Stream.ReadNullableUInt64();
    public async Task<UInt64?> ReadNullableUInt64Async() => await _Stream.ReadNullableUInt64Async();

    public string ReadString() => _Stream.ReadString();
    public async Task<string> ReadStringAsync() => await _Stream.ReadStringAsync();

    /// <summary>
    /// Reads a plain Int64 tick count, which is the encoding the writer's Write(TimeSpan) produces
    /// through value.Ticks.
    /// </summary>
    public TimeSpan ReadTimeSpan() => TimeSpan.FromTicks(_Stream.ReadInt64());
    public async Task<TimeSpan> ReadTimeSpanAsync() => TimeSpan.FromTicks(await _Stream.ReadInt64Async());

    public ushort ReadUInt16() => _Stream.ReadUInt16();
    public async Task<UInt16> ReadUInt16Async() => await _Stream.ReadUInt16Async();

    public uint ReadUInt32() => _Stream.ReadUInt32();
    public async Task<UInt32> ReadUInt32Async() => await _Stream.ReadUInt32Async();

    public ulong ReadUInt64() => _Stream.ReadUInt64();
    public async Task<UInt64> ReadUInt64Async() => await _Stream.ReadUInt64Async();

    /// <summary>
    /// Seek positions absolutely from the start, and Skip moves relative to the current position,
    /// so a negative length moves back; both need a seekable stream, or Stream.Seek throws
    /// NotSupportedException.
    /// </summary>
    public void Seek(int position) => _Stream.Seek(position, SeekOrigin.Begin);

    public void Skip(int length) => _Stream.Seek(length, SeekOrigin.Current);


}
