/*
 * Writes typed values to a Stream by forwarding each overload to StreamExtension methods, in
 * plain, nullable, async and nullable-async groups. TimeSpan is stored as its Int64 tick count and
 * a null TimeSpan as a null long, which is the form StreamBinaryReader reads back through its
 * Int64-based TimeSpan methods. This class adds no type tags, so readers must request the same
 * types in the same order. When opened from a file name, the stream uses FileShare.None, so no
 * other handle can open the file meanwhile; in either case the writer disposes the stream in
 * Dispose.
 */
using Evmedex.Utils;

namespace Evmedex.IO;

public sealed class StreamBinaryWriter : IBinaryWriter
{
    private readonly Stream _Stream;

    /// <summary>
    /// An existing file is truncated on open, so no old bytes remain after the new data.
    /// </summary>
    public StreamBinaryWriter(string fileName) : this(new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
    {
    }

    public StreamBinaryWriter(Stream stream)
    {
        _Stream = stream;
    }

    public int Position => (int)_Stream.Position;

    /// <summary>
    /// Follows the same disposal rule as the reader: an ObjectDisposedException from the stream is
    /// ignored, and any other failure is rewrapped as ObjectDisposedException with the original as
    /// its inner exception.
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
            throw new ObjectDisposedException("释放二进制写入流出错", ex);
        }
    }

    /// <summary>
    /// Seek is absolute from the start and Skip is relative to the current position; writing after
    /// a backward Seek overwrites bytes in place instead of inserting them.
    /// </summary>
    public void Seek(int position) => _Stream.Seek(position, SeekOrigin.Begin);
    public void Skip(int length) => _Stream.Seek(length, SeekOrigin.Current);

    #region Write
    public void Write(int value) => _Stream.Write(value);

    public void Write(uint value) => _Stream.Write(value);

    public void Write(short value) => _Stream.Write(value);

    public void Write(ushort value) => _Stream.Write(value);

    public void Write(long value) => _Stream.Write(value);

    public void Write(ulong value) => _Stream.Write(value);

    public void Write(byte value) => _Stream.Write(value);

    public void Write(bool value) => _Stream.Write(value);

    public void Write(string value) => _Stream.Write(value);

    public void Write(DateTime value) => _Stream.Write(value);

    /// <summary>
    /// Only the Ticks value is written, so the reader must read it as Int64; one second is written
    /// as 10,000,000.
    /// </summary>
    public void Write(TimeSpan value) => _Stream.Write(value.Ticks);

    public void Write(double value) => _Stream.Write(value);

    public void Write(float value) => _Stream.Write(value);

    public void Write(decimal value) => _Stream.Write(value);

    /// <summary>
    /// The static call form is needed because Stream's own instance Write(ReadOnlySpan&lt;byte&gt;)
    /// accepts a byte[], and instance methods win over extension methods, so _Stream.Write(value)
    /// would bypass the StreamExtension overload.
    /// </summary>
    public void Write(byte[] value) => StreamExtension.Write(_Stream, value);

    /// <summary>
    /// Writes the given slice raw through Stream.Write and does not go through the extension
    /// overload used by Write(byte[]).
    /// </summary>
    public void Write(byte[] value, int offset, int length) => _Stream.Write(value, offset, length);
    #endregion

    #region WriteNullable
    public void Write(int? value) => _Stream.Write(value);

    public void Write(uint? value) => _Stream.Write(value);

    public void Write(short? value) => _Stream.Write(value);

    public void Write(ushort? value) => _Stream.Write(value);

    public void Write(long? value) => _Stream.Write(value);

    public void Write(ulong? value) => _Stream.Write(value);

    public void Write(byte? value) => _Stream.Write(value);

    public void Write(bool? value) => _Stream.Write(value);

    public void Write(DateTime? value) => _Stream.Write(value);

    /// <summary>
    /// value?.Ticks keeps null as a null long?, so the nullable Int64 overload is chosen and
    /// ReadNullableTimeSpan can map it back to null.
    /// </summary>
    public void Write(TimeSpan? value) => _Stream.Write(value?.Ticks);

    public void Write(double? value) => _Stream.Write(value);

    public void Write(float? value) => _Stream.Write(value);

    public void Write(decimal? value) => _Stream.Write(value);
    #endregion

    #region Async
    public async Task WriteAsync(int value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(uint value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(short value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(ushort value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(long value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(ulong value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(byte value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(bool value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(string value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(DateTime value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(TimeSpan value) => await _Stream.WriteAsync(value.Ticks);

    public async Task WriteAsync(double value) => await _Stream.WriteAsync(value);
    
    public async Task WriteAsync(float value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(decimal value) => await _Stream.WriteAsync(value);

    /// <summary>
    /// The static form is used for the same reason as in Write(byte[]): otherwise the instance
    /// Stream.WriteAsync(ReadOnlyMemory&lt;byte&gt;, CancellationToken) would take the array.
    /// </summary>
    public async Task WriteAsync(byte[] value) => await StreamExtension.WriteAsync(_Stream, value);

    public async Task WriteAsync(byte[] value, int offset, int length) => await _Stream.WriteAsync(value, offset, length);
    #endregion

    #region WriteNullableAsync
    public async Task WriteAsync(int? value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(uint? value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(short? value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(ushort? value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(long? value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(ulong? value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(byte? value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(bool? value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(DateTime? value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(TimeSpan? value) => await _Stream.WriteAsync(value?.Ticks);

    public async Task WriteAsync(double? value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(float? value) => await _Stream.WriteAsync(value);

    public async Task WriteAsync(decimal? value) => await _Stream.WriteAsync(value);

    /// <summary>
    /// The cast selects the string extension overload, so the marker is whatever that overload
    /// writes for a null string and should be read back as a string.
    /// </summary>
    public void WriteNull() => _Stream.Write((string)null);

    public async Task WriteNullAsync() => await _Stream.WriteAsync((string)null);
    #endregion
}
