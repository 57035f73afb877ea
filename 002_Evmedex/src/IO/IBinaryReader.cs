/*
 * Sequential binary reading with Position, Length, Seek and Skip. It offers typed reads of
 * fixed-size primitives, strings, dates, time spans and byte arrays, plus nullable forms and
 * Task-returning forms. Position and Length are int, so offsets are limited to the int range. The
 * nullable forms mirror IBinaryWriter's nullable Write overloads and WriteNull in their types, but
 * the encoding is not defined here.
 */
namespace Evmedex.IO;

public interface IBinaryReader : IDisposable
{
    int Position { get; }
    int Length { get; }
    /// <summary>
    /// Seek sets an absolute position, while Skip moves forward by length from the current
    /// position.
    /// </summary>
    void Seek(int position);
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
    /// The parameterless overload reads a byte array whose size is not passed in by the caller,
    /// unlike ReadBytes(int length).
    /// </summary>
    byte[] ReadBytes();

    byte[] ReadBytes(int length);

    /// <summary>
    /// The nullable reads return null where a value can be absent; the plain forms return the value
    /// type directly.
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

    /// <summary>
    /// The async reads take no CancellationToken, so they cannot be cancelled through this
    /// interface.
    /// </summary>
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
