/*
 * Adapts a Block to the IBinaryReader interface, so code written against that interface can decode
 * values from a Block. Every read is forwarded to the wrapped Block. Position, Length, Seek and
 * Skip are read from or passed to that same Block, so they share whatever position it tracks. The
 * asynchronous methods do no asynchronous work: each runs the synchronous read at once and wraps
 * the result in an already finished task. TimeSpan values travel as Int64 tick counts and are
 * rebuilt with TimeSpan.FromTicks.
 */
using System;
using System.Threading.Tasks;

namespace Evmedex.IO;

public sealed class BlockReader : IBinaryReader
{
    /// <summary>
    /// The wrapped block holds all the state, since this class keeps none of its own. Two readers
    /// built over the same Block therefore share one position.
    /// </summary>
    private readonly Block _Block;

    /// <summary>
    /// Position and Length are read from the Block on each access rather than cached. They reflect
    /// reads made by anything else that uses the same Block.
    /// </summary>
    public int Position => _Block.Position;

    public int Length => _Block.Length;

    /// <summary>
    /// The block is stored as given, with no check. A null block is accepted here and fails only on
    /// the first member that uses it.
    /// </summary>
    public BlockReader(Block block)
    {
        _Block = block;
    }

    /// <summary>
    /// Does nothing, so the Block is neither disposed nor reset when this reader is disposed.
    /// </summary>
    public void Dispose()
    {
    }

    /// <summary>
    /// Block.ReadBytes decides how many bytes come back, not this reader.
    /// </summary>
    public byte[] ReadBytes()
    {
        return _Block.ReadBytes();
    }

    /// <summary>
    /// The byte count is passed straight through. Block.ReadBytes decides how it handles a count
    /// larger than what remains.
    /// </summary>
    public byte[] ReadBytes(int length)
    {
        return _Block.ReadBytes(length);
    }

    public Task<byte[]> ReadBytesAsync()
    {
        // The try/catch turns any exception from the synchronous read into a faulted task. The
        // error then appears when the task is awaited, not at the call. Without it, a caller that
        // stores the task and awaits it later would see the exception thrown earlier.
        try
        {
            // The read finishes on the calling thread before this method returns. The caller gets
            // a task that has already completed and never yields.
            return Task.FromResult<byte[]>(_Block.ReadBytes());
        }
        catch (Exception ex)
        {
            return Task.FromException<byte[]>(ex);
        }
    }

    public Task<byte[]> ReadBytesAsync(int length)
    {
        try
        {
            // The length is handled exactly as in the synchronous overload. Task.FromResult only
            // packages the array that Block.ReadBytes returned.
            return Task.FromResult<byte[]>(_Block.ReadBytes(length));
        }
        catch (Exception ex)
        {
            return Task.FromException<byte[]>(ex);
        }
    }

    public bool ReadBool()
    {
        return _Block.ReadBool();
    }

    public Task<bool> ReadBoolAsync()
    {
        try
        {
            return Task.FromResult<bool>(_Block.ReadBool());
        }
        catch (Exception ex)
        {
            return Task.FromException<bool>(ex);
        }
    }

    /// <summary>
    /// The byte read maps to Block.ReadInt8, whose value is returned unchanged as a byte.
    /// </summary>
    public byte ReadByte()
    {
        return _Block.ReadInt8();
    }

    public Task<byte> ReadByteAsync()
    {
        try
        {
            return Task.FromResult<byte>(_Block.ReadInt8());
        }
        catch (Exception ex)
        {
            return Task.FromException<byte>(ex);
        }
    }

    /// <summary>
    /// DateTime decoding, including its byte layout, is left entirely to the Block.
    /// </summary>
    public DateTime ReadDateTime()
    {
        return _Block.ReadDateTime();
    }

    public Task<DateTime> ReadDateTimeAsync()
    {
        try
        {
            return Task.FromResult<DateTime>(_Block.ReadDateTime());
        }
        catch (Exception ex)
        {
            return Task.FromException<DateTime>(ex);
        }
    }

    public decimal ReadDecimal()
    {
        return _Block.ReadDecimal();
    }

    public Task<decimal> ReadDecimalAsync()
    {
        try
        {
            return Task.FromResult<decimal>(_Block.ReadDecimal());
        }
        catch (Exception ex)
        {
            return Task.FromException<decimal>(ex);
        }
    }

    public double ReadDouble()
    {
        return _Block.ReadDouble();
    }

    public Task<double> ReadDoubleAsync()
    {
        try
        {
            return Task.FromResult<double>(_Block.ReadDouble());
        }
        catch (Exception ex)
        {
            return Task.FromException<double>(ex);
        }
    }

    public float ReadFloat()
    {
        return _Block.ReadFloat();
    }

    public Task<float> ReadFloatAsync()
    {
        try
        {
            return Task.FromResult<float>(_Block.ReadFloat());
        }
        catch (Exception ex)
        {
            return Task.FromException<float>(ex);
        }
    }

    public short ReadInt16()
    {
        return _Block.ReadInt16();
    }

    public Task<short> ReadInt16Async()
    {
        try
        {
            return Task.FromResult<short>(_Block.ReadInt16());
        }
        catch (Exception ex)
        {
            return Task.FromException<short>(ex);
        }
    }

    public int ReadInt32()
    {
        return _Block.ReadInt32();
    }

    public Task<int> ReadInt32Async()
    {
        try
        {
            return Task.FromResult<int>(_Block.ReadInt32());
        }
        catch (Exception ex)
        {
            return Task.FromException<int>(ex);
        }
    }

    public long ReadInt64()
    {
        return _Block.ReadInt64();
    }

    public Task<long> ReadInt64Async()
    {
        try
        {
            return Task.FromResult<long>(_Block.ReadInt64());
        }
        catch (Exception ex)
        {
            return Task.FromException<long>(ex);
        }
    }

    /// <summary>
    /// Whether a nullable value is present is decided by Block.ReadNullableBool. This method only
    /// passes its answer along.
    /// </summary>
    public bool? ReadNullableBool()
    {
        return _Block.ReadNullableBool();
    }

    public Task<bool?> ReadNullableBoolAsync()
    {
        try
        {
            return Task.FromResult<bool?>(_Block.ReadNullableBool());
        }
        catch (Exception ex)
        {
            return Task.FromException<bool?>(ex);
        }
    }

    /// <summary>
    /// The nullable byte maps to Block.ReadNullableInt8, matching ReadByte's use of ReadInt8.
    /// </summary>
    public byte? ReadNullableByte()
    {
        return _Block.ReadNullableInt8();
    }

    public Task<byte?> ReadNullableByteAsync()
    {
        try
        {
            return Task.FromResult<byte?>(_Block.ReadNullableInt8());
        }
        catch (Exception ex)
        {
            return Task.FromException<byte?>(ex);
        }
    }

    public DateTime? ReadNullableDateTime()
    {
        return _Block.ReadNullableDateTime();
    }

    public Task<DateTime?> ReadNullableDateTimeAsync()
    {
        try
        {
            return Task.FromResult<DateTime?>(_Block.ReadNullableDateTime());
        }
        catch (Exception ex)
        {
            return Task.FromException<DateTime?>(ex);
        }
    }

    public decimal? ReadNullableDecimal()
    {
        return _Block.ReadNullableDecimal();
    }

    public Task<decimal?> ReadNullableDecimalAsync()
    {
        try
        {
            return Task.FromResult<decimal?>(_Block.ReadNullableDecimal());
        }
        catch (Exception ex)
        {
            return Task.FromException<decimal?>(ex);
        }
    }

    public double? ReadNullableDouble()
    {
        return _Block.ReadNullableDouble();
    }

    public Task<double?> ReadNullableDoubleAsync()
    {
        try
        {
            return Task.FromResult<double?>(_Block.ReadNullableDouble());
        }
        catch (Exception ex)
        {
            return Task.FromException<double?>(ex);
        }
    }

    public float? ReadNullableFloat()
    {
        return _Block.ReadNullableFloat();
    }

    public Task<float?> ReadNullableFloatAsync()
    {
        try
        {
            return Task.FromResult<float?>(_Block.ReadNullableFloat());
        }
        catch (Exception ex)
        {
            return Task.FromException<float?>(ex);
        }
    }

    public short? ReadNullableInt16()
    {
        return _Block.ReadNullableInt16();
    }

    public Task<short?> ReadNullableInt16Async()
    {
        try
        {
            return Task.FromResult<short?>(_Block.ReadNullableInt16());
        }
        catch (Exception ex)
        {
            return Task.FromException<short?>(ex);
        }
    }

    public int? ReadNullableInt32()
    {
        return _Block.ReadNullableInt32();
    }

    public Task<int?> ReadNullableInt32Async()
    {
        try
        {
            return Task.FromResult<int?>(_Block.ReadNullableInt32());
        }
        catch (Exception ex)
        {
            return Task.FromException<int?>(ex);
        }
    }

    public long? ReadNullableInt64()
    {
        return _Block.ReadNullableInt64();
    }

    public Task<long?> ReadNullableInt64Async()
    {
        try
        {
            return Task.FromResult<long?>(_Block.ReadNullableInt64());
        }
        catch (Exception ex)
        {
            return Task.FromException<long?>(ex);
        }
    }

    public TimeSpan? ReadNullableTimeSpan()
    {
        // The TimeSpan is read as a nullable Int64 tick count. No separate TimeSpan layout exists
        // in the Block calls used here.
        long? ticks = _Block.ReadNullableInt64();
        // The HasValue check is needed because TimeSpan.FromTicks takes a non-nullable long. A
        // null tick count yields a null TimeSpan. A count of 10,000,000 ticks gives one second.
        if (ticks.HasValue)
        {
            return TimeSpan.FromTicks(ticks.Value);
        }
        return null;
    }

    public Task<TimeSpan?> ReadNullableTimeSpanAsync()
    {
        try
        {
            // Reuses ReadNullableTimeSpan, so the synchronous and task-returning paths share the
            // same null handling and tick conversion.
            return Task.FromResult<TimeSpan?>(ReadNullableTimeSpan());
        }
        catch (Exception ex)
        {
            return Task.FromException<TimeSpan?>(ex);
        }
    }

    public ushort? ReadNullableUInt16()
    {
        return _Block.ReadNullableUInt16();
    }

    public Task<ushort?> ReadNullableUInt16Async()
    {
        try
        {
            return Task.FromResult<ushort?>(_Block.ReadNullableUInt16());
        }
        catch (Exception ex)
        {
            return Task.FromException<ushort?>(ex);
        }
    }

    public uint? ReadNullableUInt32()
    {
        return _Block.ReadNullableUInt32();
    }

    public Task<uint?> ReadNullableUInt32Async()
    {
        try
        {
            return Task.FromResult<uint?>(_Block.ReadNullableUInt32());
        }
        catch (Exception ex)
        {
            return Task.FromException<uint?>(ex);
        }
    }

    public ulong? ReadNullableUInt64()
    {
        return _Block.ReadNullableUInt64();
    }

    public Task<ulong?> ReadNullableUInt64Async()
    {
        try
        {
            return Task.FromResult<ulong?>(_Block.ReadNullableUInt64());
        }
        catch (Exception ex)
        {
            return Task.FromException<ulong?>(ex);
        }
    }

    public string ReadString()
    {
        return _Block.ReadString();
    }

    public Task<string> ReadStringAsync()
    {
        try
        {
            return Task.FromResult<string>(_Block.ReadString());
        }
        catch (Exception ex)
        {
            return Task.FromException<string>(ex);
        }
    }

    public TimeSpan ReadTimeSpan()
    {
        // The non-nullable form reads a plain Int64 tick count. 25,000,000 ticks gives 2.5
        // seconds, and a negative count gives a negative TimeSpan.
        return TimeSpan.FromTicks(_Block.ReadInt64());
    }

    public Task<TimeSpan> ReadTimeSpanAsync()
    {
        try
        {
            // Calls ReadTimeSpan rather than Block.ReadInt64 directly, keeping the tick conversion
            // in one place.
            return Task.FromResult<TimeSpan>(ReadTimeSpan());
        }
        catch (Exception ex)
        {
            return Task.FromException<TimeSpan>(ex);
        }
    }

    public ushort ReadUInt16()
    {
        return _Block.ReadUInt16();
    }

    public Task<ushort> ReadUInt16Async()
    {
        try
        {
            return Task.FromResult<ushort>(_Block.ReadUInt16());
        }
        catch (Exception ex)
        {
            return Task.FromException<ushort>(ex);
        }
    }

    public uint ReadUInt32()
    {
        return _Block.ReadUInt32();
    }

    public Task<uint> ReadUInt32Async()
    {
        try
        {
            return Task.FromResult<uint>(_Block.ReadUInt32());
        }
        catch (Exception ex)
        {
            return Task.FromException<uint>(ex);
        }
    }

    public ulong ReadUInt64()
    {
        return _Block.ReadUInt64();
    }

    public Task<ulong> ReadUInt64Async()
    {
        try
        {
            return Task.FromResult<ulong>(_Block.ReadUInt64());
        }
        catch (Exception ex)
        {
            return Task.FromException<ulong>(ex);
        }
    }

    public void Seek(int position)
    {
        // The new position is used by later reads and reported by Position, since all of them go
        // through the same Block. Which positions are valid is decided by Block.Seek.
        _Block.Seek(position);
    }

    public void Skip(int length)
    {
        // The length is handed to Block.Skip unchanged. The Block decides how the move is done and
        // where it is bounded.
        _Block.Skip(length);
    }
}
