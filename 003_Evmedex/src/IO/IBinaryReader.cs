/*
 * Declares the reading half of the typed binary format that IBinaryWriter produces, so callers
 * read values back with the same types and in the same order they were written. Position, Length,
 * Seek and Skip let a caller move through the data in bytes using int offsets, so data beyond
 * int.MaxValue bytes cannot be addressed. Each synchronous read has an async counterpart with the
 * same result type wrapped in a Task.
 */
namespace Evmedex.IO;

/// <summary>
/// 二进制读取器。
/// 使用小端字节序，读取强类型，并处理N长度问题。
/// </summary>
public interface IBinaryReader : IDisposable
{
    /// <summary>
    /// 当前所处位置
    /// </summary>
    int Position { get; }

    /// <summary>
    /// 全部长度
    /// </summary>
    int Length { get; }

    /// <summary>
    /// 设置读取器位置
    /// </summary>
    /// <param name="position"></param>
    void Seek(int position);

    /// <summary>
    /// 跳转长度
    /// </summary>
    /// <param name="length"></param>
    void Skip(int length);

    int ReadInt32();
    uint ReadUInt32();
    short ReadInt16();
    ushort ReadUInt16();
    long ReadInt64();
    ulong ReadUInt64();
    byte ReadByte();
    bool ReadBool();
    string ReadString();
    DateTime ReadDateTime();
    TimeSpan ReadTimeSpan();
    double ReadDouble();
    float ReadFloat();
    decimal ReadDecimal();
    /// <summary>
    /// Takes no count, so the byte length has to come from the data itself, as written by the
    /// writer's Write(byte[]); ReadBytes(int) suits data written with Write(byte[], int, int),
    /// which the stream writer emits with no length in front.
    /// </summary>
    byte[] ReadBytes();
    byte[] ReadBytes(int length);
    /// <summary>
    /// Nullable reads are the counterparts of the writer's nullable overloads of the same type; a
    /// value written as nullable is read back with these, not with the plain reads above.
    /// </summary>
    int? ReadNullableInt32();
    uint? ReadNullableUInt32();
    short? ReadNullableInt16();
    ushort? ReadNullableUInt16();
    long? ReadNullableInt64();
    ulong? ReadNullableUInt64();
    byte? ReadNullableByte();
    bool? ReadNullableBool();
    DateTime? ReadNullableDateTime();
    TimeSpan? ReadNullableTimeSpan();
    double? ReadNullableDouble();
    float? ReadNullableFloat();
    decimal? ReadNullableDecimal();

    Task<int> ReadInt32Async();
    Task<uint> ReadUInt32Async();
    Task<short> ReadInt16Async();
    Task<ushort> ReadUInt16Async();
    Task<long> ReadInt64Async();
    Task<ulong> ReadUInt64Async();
    Task<byte> ReadByteAsync();
    Task<bool> ReadBoolAsync();
    Task<string> ReadStringAsync();
    Task<DateTime> ReadDateTimeAsync();
    Task<TimeSpan> ReadTimeSpanAsync();
    Task<double> ReadDoubleAsync();
    Task<float> ReadFloatAsync();
    Task<decimal> ReadDecimalAsync();
    Task<byte[]> ReadBytesAsync();
    Task<byte[]> ReadBytesAsync(int length);
    Task<int?> ReadNullableInt32Async();
    Task<uint?> ReadNullableUInt32Async();
    Task<short?> ReadNullableInt16Async();
    Task<ushort?> ReadNullableUInt16Async();
    Task<long?> ReadNullableInt64Async();
    Task<ulong?> ReadNullableUInt64Async();
    Task<byte?> ReadNullableByteAsync();
    Task<bool?> ReadNullableBoolAsync();
    Task<DateTime?> ReadNullableDateTimeAsync();
    Task<TimeSpan?> ReadNullableTimeSpanAsync();
    Task<double?> ReadNullableDoubleAsync();
    Task<float?> ReadNullableFloatAsync();
    Task<decimal?> ReadNullableDecimalAsync();
}
