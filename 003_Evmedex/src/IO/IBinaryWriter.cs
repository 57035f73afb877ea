/*
 * Declares the writing half of the typed binary format: each overload encodes one value so that
 * IBinaryReader can read it back with the matching typed read, in the same order. Seek moves to an
 * absolute byte offset and Skip moves relative to the current one. Every synchronous write,
 * WriteNull included, has a Task-returning async counterpart.
 */
namespace Evmedex.IO;

/// <summary>
/// 二进制写入器。
/// 使用小端字节序，自动写入强类型信息和长度数据。
/// </summary>
public interface IBinaryWriter : IDisposable
{
    /// <summary>
    /// 当前所处位置
    /// </summary>
    int Position { get; }

    /// <summary>
    /// 设置写入器位置
    /// </summary>
    /// <param name="position"></param>
    void Seek(int position);

    /// <summary>
    /// 跳转长度
    /// </summary>
    /// <param name="length"></param>
    void Skip(int length);

    /// <summary>
    /// 写入null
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
    /// <summary>
    /// StreamBinaryWriter stores a TimeSpan as its Ticks through the long path, so 1.5 seconds goes
    /// out as the long 15000000.
    /// </summary>
    void Write(TimeSpan value);
    void Write(double value);
    void Write(float value);
    void Write(decimal value);
    /// <summary>
    /// Whole-array form; in StreamBinaryWriter it goes through the Utils extension that adds a
    /// length, while the offset/length overload below writes only the raw slice.
    /// </summary>
    void Write(byte[] value);
    void Write(byte[] value, int offset, int length);
    /// <summary>
    /// Nullable overloads let a missing value be written; StreamBinaryWriter passes them straight
    /// to the nullable stream extensions.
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
