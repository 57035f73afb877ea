/*
 * Sequential binary writing, the counterpart of IBinaryReader. It has Position, Seek and Skip but
 * no Length. It offers typed Write overloads for primitives, strings, dates, time spans and byte
 * arrays, plus nullable overloads, WriteNull and Task-returning forms. Overload resolution picks
 * the nullable form only when the argument is typed as nullable.
 */
namespace Evmedex.IO;

public interface IBinaryWriter : IDisposable
{
    int Position { get; }
    void Seek(int position);
    void Skip(int length);

    /// <summary>
    /// WriteNull writes a null marker with no value type attached.
    /// </summary>
    void WriteNull();

    void Write(int value);

    void Write(uint value);

    void Write(short value);

    void Write(ushort value);

    void Write(long value);

    void Write(ulong value);

    void Write(byte value);

    void Write(bool value);

    void Write(string value);

    void Write(DateTime value);

    void Write(TimeSpan value);

    void Write(double value);

    void Write(float value);

    void Write(decimal value);

    void Write(byte[] value);

    /// <summary>
    /// Writes only the range of value from offset for length, unlike the whole-array overload.
    /// </summary>
    void Write(byte[] value, int offset, int length);

    /// <summary>
    /// The nullable overloads accept null directly.
    /// </summary>
    void Write(int? value);

    void Write(uint? value);

    void Write(short? value);

    void Write(ushort? value);

    void Write(long? value);

    void Write(ulong? value);

    void Write(byte? value);

    void Write(bool? value);

    void Write(DateTime? value);

    void Write(TimeSpan? value);

    void Write(double? value);

    void Write(float? value);

    void Write(decimal? value);

    /// <summary>
    /// The async writes take no CancellationToken.
    /// </summary>
    Task WriteNullAsync();

    Task WriteAsync(int value);

    Task WriteAsync(uint value);

    Task WriteAsync(short value);

    Task WriteAsync(ushort value);

    Task WriteAsync(long value);

    Task WriteAsync(ulong value);

    Task WriteAsync(byte value);

    Task WriteAsync(bool value);

    Task WriteAsync(string value);

    Task WriteAsync(DateTime value);

    Task WriteAsync(TimeSpan value);

    Task WriteAsync(double value);

    Task WriteAsync(float value);

    Task WriteAsync(decimal value);

    Task WriteAsync(byte[] value);

    Task WriteAsync(byte[] value, int offset, int length);

    Task WriteAsync(int? value);

    Task WriteAsync(uint? value);

    Task WriteAsync(short? value);

    Task WriteAsync(ushort? value);

    Task WriteAsync(long? value);

    Task WriteAsync(ulong? value);

    Task WriteAsync(byte? value);

    Task WriteAsync(bool? value);

    Task WriteAsync(DateTime? value);

    Task WriteAsync(TimeSpan? value);

    Task WriteAsync(double? value);

    Task WriteAsync(float? value);

    Task WriteAsync(decimal? value);
}
