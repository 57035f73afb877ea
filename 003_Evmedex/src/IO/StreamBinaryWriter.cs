/*
 * Implements IBinaryWriter over one Stream. Most overloads hand the value to stream extension
 * methods; TimeSpan values are reduced to Ticks first and WriteNull writes a null string, so both
 * reuse other types' encodings. The offset/length byte overloads go to Stream's own methods and
 * write raw bytes. Seek and Skip map onto Stream.Seek, so they need a seekable stream, and Dispose
 * disposes the stream, so the writer owns it.
 */
using Evmedex.Utils;

namespace Evmedex.IO;

public sealed class StreamBinaryWriter(Stream stream) : IBinaryWriter
{
    /// <summary>
    /// Held for the writer's whole lifetime and disposed by Dispose, so callers should not keep
    /// using the stream after disposing the writer.
    /// </summary>
    private readonly Stream _Stream = stream;

    /// <summary>
    /// 初始化<see cref="StreamBinaryWriter"/>
    /// </summary>
    /// <param name="fileName"></param>
    public StreamBinaryWriter(string fileName)
   : this(new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None)) { }
    /// <summary>
    /// Narrows the stream's long position to int to fit the interface.
    /// </summary>
    public int Position => (int)_Stream.Position;

    public void Dispose()
    {
        // An ObjectDisposedException from disposing is ignored; any other exception is rethrown
        // wrapped in ObjectDisposedException with the original as InnerException.
        try { _Stream.Dispose(); }
        catch (ObjectDisposedException) { }
        catch (Exception ex) { throw new ObjectDisposedException("释放二进制写入流出错", ex); }
    }

    public void Seek(int position)
    {
        // Absolute move from the start of the stream; a later write overwrites the bytes there
        // rather than inserting.
        _Stream.Seek(position, SeekOrigin.Begin);
    }

    public void Skip(int length)
    {
        // Relative move from the current position; a negative length steps back.
        _Stream.Seek(length, SeekOrigin.Current);
    }

    /// <summary>
    /// Encoding of every overload is left to the Evmedex.Utils stream extensions; this class only
    /// forwards.
    /// </summary>
    public void Write(int value)
    {
        _Stream.Write(value);
    }

    public void Write(uint value)
    {
        _Stream.Write(value);
    }

    public void Write(short value)
    {
        _Stream.Write(value);
    }

    public void Write(ushort value)
    {
        _Stream.Write(value);
    }

    public void Write(long value)
    {
        _Stream.Write(value);
    }

    public void Write(ulong value)
    {
        _Stream.Write(value);
    }

    public void Write(byte value)
    {
        _Stream.Write(value);
    }
    public void Write(bool value)
    {
        _Stream.Write(value);
    }

    public void Write(string value)
    {
        _Stream.Write(value);
    }

    public void Write(DateTime value)
    {
        _Stream.Write(value);
    }

    public void Write(TimeSpan value)
    {
        // Written as its Ticks through the long overload, e.g. TimeSpan.FromMinutes(1) becomes
        // 600000000.
        _Stream.Write(value.Ticks);
    }

    public void Write(double value)
    {
        _Stream.Write(value);
    }

    public void Write(float value)
    {
        _Stream.Write(value);
    }

    public void Write(decimal value)
    {
        _Stream.Write(value);
    }

    public void Write(byte[] value)
    {
        // Called as a static method: Stream's own Write(ReadOnlySpan<byte>) would win and drop the length.
        Utils.Extensions.Write(_Stream, value);
    }

    public void Write(byte[] value, int offset, int length)
    {
        // Resolves to Stream's own instance Write(byte[], int, int), not an extension, so only the
        // slice's bytes are written with no length in front.
        _Stream.Write(value, offset, length);
    }

    public void Write(int? value)
    {
        _Stream.Write(value);
    }

    public void Write(uint? value)
    {
        _Stream.Write(value);
    }

    public void Write(short? value)
    {
        _Stream.Write(value);
    }

    public void Write(ushort? value)
    {
        _Stream.Write(value);
    }

    public void Write(long? value)
    {
        _Stream.Write(value);
    }

    public void Write(ulong? value)
    {
        _Stream.Write(value);
    }

    public void Write(byte? value)
    {
        _Stream.Write(value);
    }

    public void Write(bool? value)
    {
        _Stream.Write(value);
    }

    public void Write(DateTime? value)
    {
        _Stream.Write(value);
    }

    public void Write(TimeSpan? value)
    {
        // value?.Ticks yields a long?, so a null TimeSpan? is written exactly as a null long?
        // would be.
        _Stream.Write(value?.Ticks);
    }

    public void Write(double? value)
    {
        _Stream.Write(value);
    }

    public void Write(float? value)
    {
        _Stream.Write(value);
    }

    public void Write(decimal? value)
    {
        _Stream.Write(value);
    }

    public async Task WriteAsync(int value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(uint value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(short value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(ushort value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(long value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(ulong value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(byte value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(bool value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(string value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(DateTime value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(TimeSpan value)
    {
        await _Stream.WriteAsync(value.Ticks);
    }

    public async Task WriteAsync(double value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(float value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(decimal value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(byte[] value)
    {
        // Static call for the same reason as Write(byte[]): Stream's instance
        // WriteAsync(ReadOnlyMemory<byte>, CancellationToken) would otherwise be chosen.
        await Utils.Extensions.WriteAsync(_Stream, value);
    }

    public async Task WriteAsync(byte[] value, int offset, int length)
    {
        // Stream's instance WriteAsync(byte[], int, int): the raw slice, with no length.
        await _Stream.WriteAsync(value, offset, length);
    }

    public async Task WriteAsync(int? value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(uint? value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(short? value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(ushort? value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(long? value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(ulong? value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(byte? value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(bool? value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(DateTime? value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(TimeSpan? value)
    {
        await _Stream.WriteAsync(value?.Ticks);
    }

    public async Task WriteAsync(double? value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(float? value)
    {
        await _Stream.WriteAsync(value);
    }

    public async Task WriteAsync(decimal? value)
    {
        await _Stream.WriteAsync(value);
    }

    public void WriteNull()
    {
        // The cast selects the extension's string? overload, since a bare null could match several
        // overloads; the null marker therefore has whatever encoding that overload gives a null
        // string.
        _Stream.Write((string?)null);
    }

    public async Task WriteNullAsync()
    {
        // Same null-string marker as WriteNull, written asynchronously.
        await _Stream.WriteAsync((string?)null);
    }
}
