/*
 * Adapts a Block to IBinaryReader by passing each read straight to the Block, so the cursor,
 * bounds checks, length prefixes and null flags all belong to Block. Each async method performs
 * the same read synchronously and wraps the outcome in an already-completed Task, storing any
 * exception in a faulted task instead of throwing it from the call. TimeSpan values, which Block
 * has no reader for, are read as Int64 tick counts. The reader owns nothing and Dispose does
 * nothing, so the Block stays usable afterward.
 */
namespace Evmedex.IO;

public sealed class BlockReader : IBinaryReader
{
    /// <summary>
    /// Every read moves this block's cursor, so any other code holding the same Block sees the
    /// change.
    /// </summary>
    private readonly Block _Block;

    /// <summary>
    /// Both values are absolute indexes into the Block's array; the bytes left to read are Length
    /// minus Position.
    /// </summary>
    public Int32 Position => _Block.Position;

    public Int32 Length => _Block.Length;

    public BlockReader(Block block)
    {
        _Block = block;
    }

    public void Dispose()
    {
    }

    /// <summary>
    /// Reads an Int16 length and then that many bytes; a zero prefix gives an empty array and a
    /// negative prefix passes through Block's null.
    /// </summary>
    public Byte[] ReadBytes()
    {
        return _Block.ReadBytes();
    }

    /// <summary>
    /// Reads exactly length bytes with no prefix, throwing from Block if fewer remain.
    /// </summary>
    public Byte[] ReadBytes(Int32 length)
    {
        return _Block.ReadBytes(length);
    }

    public Task<byte[]> ReadBytesAsync()
    {
        // The read happens now, on the caller's thread; a failure such as a short buffer is stored
        // in the returned task and surfaces when the task is awaited.
        try
        {
            return Task.FromResult(_Block.ReadBytes());
        }
        catch (Exception e)
        {
            return Task.FromException<byte[]>(e);
        }
    }

    public Task<byte[]> ReadBytesAsync(int length)
    {
        try
        {
            return Task.FromResult(_Block.ReadBytes(length));
        }
        catch (Exception e)
        {
            return Task.FromException<byte[]>(e);
        }
    }

    /// <summary>
    /// One byte decoded by BitConverter.ToBoolean, so any nonzero byte is true.
    /// </summary>
    public Boolean ReadBool()
    {
        return _Block.ReadBool();
    }

    public Task<Boolean> ReadBoolAsync()
    {
        try
        {
            return Task.FromResult(_Block.ReadBool());
        }
        catch ( Exception e )
        {
            return Task.FromException<Boolean>(e);
        }
    }

    public Byte ReadByte()
    {
        return _Block.ReadInt8();
    }

    public Task<Byte> ReadByteAsync()
    {
        try
        {
            return Task.FromResult(_Block.ReadInt8());
        }
        catch ( Exception e )
        {
            return Task.FromException<Byte>(e);
        }
    }

    /// <summary>
    /// Eight bytes that hold an OLE Automation date.
    /// </summary>
    public DateTime ReadDateTime()
    {
        return _Block.ReadDateTime();
    }

    public Task<DateTime> ReadDateTimeAsync()
    {
        try
        {
            return Task.FromResult(_Block.ReadDateTime());
        }
        catch ( Exception e )
        {
            return Task.FromException<DateTime>(e);
        }
    }

    /// <summary>
    /// Sixteen bytes, read as four Int32 words.
    /// </summary>
    public Decimal ReadDecimal()
    {
        return _Block.ReadDecimal();
    }

    public Task<Decimal> ReadDecimalAsync()
    {
        try
        {
            return Task.FromResult(_Block.ReadDecimal());
        }
        catch ( Exception e )
        {
            return Task.FromException<Decimal>(e);
        }
    }

    /// <summary>
    /// Eight bytes in the machine's byte order.
    /// </summary>
    public Double ReadDouble()
    {
        return _Block.ReadDouble();
    }

    public Task<Double> ReadDoubleAsync()
    {
        try
        {
            return Task.FromResult(_Block.ReadDouble());
        }
        catch ( Exception e )
        {
            return Task.FromException<Double>(e);
        }
    }

    /// <summary>
    /// Four bytes in the machine's byte order.
    /// </summary>
    public Single ReadFloat()
    {
        return _Block.ReadFloat();
    }

    public Task<Single> ReadFloatAsync()
    {
        try
        {
            return Task.FromResult(_Block.ReadFloat());
        }
        catch ( Exception e )
        {
            return Task.FromException<Single>(e);
        }
    }

    public Int16 ReadInt16()
    {
        return _Block.ReadInt16();
    }

    public Task<Int16> ReadInt16Async()
    {
        try
        {
            return Task.FromResult(_Block.ReadInt16());
        }
        catch ( Exception e )
        {
            return Task.FromException<Int16>(e);
        }
    }

    public Int32 ReadInt32()
    {
        return _Block.ReadInt32();
    }

    public Task<Int32> ReadInt32Async()
    {
        try
        {
            return Task.FromResult(_Block.ReadInt32());
        }
        catch ( Exception e )
        {
            return Task.FromException<Int32>(e);
        }
    }

    public Int64 ReadInt64()
    {
        return _Block.ReadInt64();
    }

    public Task<Int64> ReadInt64Async()
    {
        try
        {
            return Task.FromResult(_Block.ReadInt64());
        }
        catch ( Exception e )
        {
            return Task.FromException<Int64>(e);
        }
    }

    /// <summary>
    /// Nullable reads take a flag byte first; zero gives null and consumes only that byte, while
    /// any other flag is followed by the value, for example 1 then 1 for true.
    /// </summary>
    public Boolean? ReadNullableBool()
    {
        return _Block.ReadNullableBool();
    }

    public Task<Boolean?> ReadNullableBoolAsync()
    {
        try
        {
            return Task.FromResult(_Block.ReadNullableBool());
        }
        catch ( Exception e )
        {
            return Task.FromException<Boolean?>(e);
        }
    }

    /// <summary>
    /// Two bytes when present (the flag, then the value), one byte when null.
    /// </summary>
    public Byte? ReadNullableByte()
    {
        return _Block.ReadNullableInt8();
    }

    public Task<Byte?> ReadNullableByteAsync()
    {
        try
        {
            return Task.FromResult(_Block.ReadNullableInt8());
        }
        catch ( Exception e )
        {
            return Task.FromException<Byte?>(e);
        }
    }

    /// <summary>
    /// Nine bytes when present: the flag byte and an 8-byte OLE date.
    /// </summary>
    public DateTime? ReadNullableDateTime()
    {
        return _Block.ReadNullableDateTime();
    }

    public Task<DateTime?> ReadNullableDateTimeAsync()
    {
        try
        {
            return Task.FromResult(_Block.ReadNullableDateTime());
        }
        catch ( Exception e )
        {
            return Task.FromException<DateTime?>(e);
        }
    }

    /// <summary>
    /// Seventeen bytes when present, one when null.
    /// </summary>
    public Decimal? ReadNullableDecimal()
    {
        return _Block.ReadNullableDecimal();
    }

    public Task<Decimal?> ReadNullableDecimalAsync()
    {
        try
        {
            return Task.FromResult(_Block.ReadNullableDecimal());
        }
        catch ( Exception e )
        {
            return Task.FromException<Decimal?>(e);
        }
    }

    public Double? ReadNullableDouble()
    {
        return _Block.ReadNullableDouble();
    }

    public Task<Double?> ReadNullableDoubleAsync()
    {
        try
        {
            return Task.FromResult(_Block.ReadNullableDouble());
        }
        catch ( Exception e )
        {
            return Task.FromException<Double?>(e);
        }
    }

    public Single? ReadNullableFloat()
    {
        return _Block.ReadNullableFloat();
    }

    public Task<Single?> ReadNullableFloatAsync()
    {
        try
        {
            return Task.FromResult(_Block.ReadNullableFloat());
        }
        catch ( Exception e )
        {
            return Task.FromException<Single?>(e);
        }
    }

    public Int16? ReadNullableInt16()
    {
        return _Block.ReadNullableInt16();
    }

    public Task<Int16?> ReadNullableInt16Async()
    {
        try
        {
            return Task.FromResult(_Block.ReadNullableInt16());
        }
        catch ( Exception e )
        {
            return Task.FromException<Int16?>(e);
        }
    }

    public Int32? ReadNullableInt32()
    {
        return _Block.ReadNullableInt32();
    }

    public Task<Int32?> ReadNullableInt32Async()
    {
        try
        {
            return Task.FromResult(_Block.ReadNullableInt32());
        }
        catch ( Exception e )
        {
            return Task.FromException<Int32?>(e);
        }
    }

    /// <summary>
    /// Nine bytes when present: the flag, then eight value bytes.
    /// </summary>
    public Int64? ReadNullableInt64()
    {
        return _Block.ReadNullableInt64();
    }

    public Task<Int64?> ReadNullableInt64Async()
    {
        try
        {
            return Task.FromResult(_Block.ReadNullableInt64());
        }
        catch ( Exception e )
        {
            return Task.FromException<Int64?>(e);
        }
    }

    /// <summary>
    /// Uses the nullable Int64 layout: a flag byte, then ticks of 100 nanoseconds each, so
    /// 10,000,000 ticks make one second.
    /// </summary>
    public TimeSpan? ReadNullableTimeSpan()
    {
        Int64? data = _Block.ReadNullableInt64();
        return data.HasValue ? TimeSpan.FromTicks(data.Value) : null;
    }

    public Task<TimeSpan?> ReadNullableTimeSpanAsync()
    {
        try
        {
            // Calls this class's own method, so the tick conversion also runs inside the try.
            return Task.FromResult(ReadNullableTimeSpan());
        }
        catch ( Exception e )
        {
            return Task.FromException<TimeSpan?>(e);
        }
    }

    public UInt16? ReadNullableUInt16()
    {
        return _Block.ReadNullableUInt16();
    }

    public Task<UInt16?> ReadNullableUInt16Async()
    {
        try
        {
            return Task.FromResult(_Block.ReadNullableUInt16());
        }
        catch ( Exception e )
        {
            return Task.FromException<UInt16?>(e);
        }
    }

    public UInt32? ReadNullableUInt32()
    {
        return _Block.ReadNullableUInt32();
    }

    public Task<UInt32?> ReadNullableUInt32Async()
    {
        try
        {
            return Task.FromResult(_Block.ReadNullableUInt32());
        }
        catch ( Exception e )
        {
            return Task.FromException<UInt32?>(e);
        }
    }

    public UInt64? ReadNullableUInt64()
    {
        return _Block.ReadNullableUInt64();
    }

    public Task<UInt64?> ReadNullableUInt64Async()
    {
        try
        {
            return Task.FromResult(_Block.ReadNullableUInt64());
        }
        catch ( Exception e )
        {
            return Task.FromException<UInt64?>(e);
        }
    }

    /// <summary>
    /// An Int16 length prefix followed by ASCII bytes; a zero prefix gives an empty string and a
    /// negative prefix gives null.
    /// </summary>
    public string? ReadString()
    {
        return _Block.ReadString();
    }

    /// <summary>
    /// If the prefix claims more bytes than remain, Block throws and the task comes back faulted.
    /// </summary>
    public Task<string?> ReadStringAsync()
    {
        try
        {
            return Task.FromResult(_Block.ReadString());
        }
        catch ( Exception e )
        {
            return Task.FromException<String?>(e);
        }
    }

    /// <summary>
    /// Eight bytes read as a signed tick count and passed to TimeSpan.FromTicks.
    /// </summary>
    public TimeSpan ReadTimeSpan()
    {
        return TimeSpan.FromTicks(_Block.ReadInt64());
    }

    public Task<TimeSpan> ReadTimeSpanAsync()
    {
        try
        {
            return Task.FromResult(ReadTimeSpan());
        }
        catch ( Exception e )
        {
            return Task.FromException<TimeSpan>(e);
        }
    }

    /// <summary>
    /// The unsigned reads use the same byte counts as their signed forms: 2, 4 and 8.
    /// </summary>
    public UInt16 ReadUInt16()
    {
        return _Block.ReadUInt16();
    }

    public Task<UInt16> ReadUInt16Async()
    {
        try
        {
            return Task.FromResult(_Block.ReadUInt16());
        }
        catch ( Exception e )
        {
            return Task.FromException<UInt16>(e);
        }
    }

    public UInt32 ReadUInt32()
    {
        return _Block.ReadUInt32();
    }

    public Task<UInt32> ReadUInt32Async()
    {
        try
        {
            return Task.FromResult(_Block.ReadUInt32());
        }
        catch ( Exception e )
        {
            return Task.FromException<UInt32>(e);
        }
    }

    public UInt64 ReadUInt64()
    {
        return _Block.ReadUInt64();
    }

    public Task<UInt64> ReadUInt64Async()
    {
        try
        {
            return Task.FromResult(_Block.ReadUInt64());
        }
        catch ( Exception e )
        {
            return Task.FromException<UInt64>(e);
        }
    }

    /// <summary>
    /// Moves the cursor to an absolute index without a check; the next read fails in Block if the
    /// index lies past Length.
    /// </summary>
    public void Seek(Int32 position)
    {
        _Block.Seek(position);
    }

    /// <summary>
    /// Advances from the current cursor, also without a check.
    /// </summary>
    public void Skip(Int32 length)
    {
        _Block.Skip(length);
    }


}
