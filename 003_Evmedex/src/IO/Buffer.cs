/*
 * Reads typed values one after another out of a byte array. A cursor (_Position) and an end offset
 * (_Length) together bound what is still readable. Each fixed-size read first calls ValidSpace,
 * which throws BlockBufferException when fewer bytes remain than needed, and then moves the cursor
 * forward by the value's size. Length-prefixed reads take a 16-bit count where 0 means empty and a
 * negative count means null, and nullable reads take a one-byte presence flag before the value.
 * Child blocks made by ReadBuffer share the parent's array, so both see the same bytes.
 */
using System.Collections;
using System.Text;

namespace Evmedex.IO;

/// <summary>
/// 块读取器空间不够的异常。
/// </summary>
public sealed class BlockBufferException : Exception
{
    /// <summary>
    /// Number of bytes that were still readable when the failing read was attempted.
    /// </summary>
    private readonly int _Actual;
    private readonly int _Expected;
    /// <summary>
    /// 指定需求长度和实际长度初始化异常类型。
    /// </summary>
    /// <param name="actual">实际长度。</param>
    /// <param name="expected">需求长度。</param>
    public BlockBufferException(int actual, int expected)
    {
        this._Actual = actual;
        this._Expected = expected;
    }
    /// <summary>
    /// 获取异常信息。
    /// </summary>
    public override string Message
    {
        get
        {
            // The message reports both the number of bytes the read needed and the number that
            // remained.
            return $"块缓冲区剩余空间不够，期望{this._Expected}字节，实际为{this._Actual}字节";
        }
    }
}

/// <summary>
/// Block 的二进制读取器。
/// </summary>
public sealed class Block : IEnumerable<byte>
{
    private readonly byte[] _Buffer;
    private Int32 _Position;
    private Int32 _Length;
    /// <summary>
    /// 指定数据缓冲数组、起始位置和长度创建读取器对象。
    /// </summary>
    /// <param name="buffer">要读取的数据缓冲数组。</param>
    /// <param name="position">读取起始位置。</param>
    /// <param name="length">可读取长度。</param>
    public Block(byte[] buffer, Int32 position, Int32 length)
    {
        // Only the reference is stored, so later writes to the array are visible through this
        // block.
        this._Buffer = buffer;
        this._Position = position;
        // Kept as the end offset that ValidSpace compares with _Position.
        this._Length = position + length;
    }
    /// <summary>
    /// 指定长度创建空的读取器对象。
    /// </summary>
    /// <param name="capacity">读取器空间长度。</param>
    public Block(Int32 capacity)
    {
        // Position stays at 0 and Length equals capacity, so the whole zero-filled array is
        // readable.
        this._Buffer = new byte[capacity];
        this._Length = capacity;
    }
    /// <summary>
    /// 加载指定的文件到块读取器中。
    /// </summary>
    /// <param name="file">文件名。</param>
    public Block(string file)
    {
        using (FileStream fs = File.OpenRead(file))
        {
            // The stream's long length is cast to int and the array is sized to it; reading then
            // starts at Position 0.
            this._Length = (int)fs.Length;
            this._Buffer = new byte[this._Length];
            fs.Read(this._Buffer, 0, this._Buffer.Length);
        }
    }
    /// <summary>
    /// 创建特定流的块缓冲区对象。
    /// </summary>
    /// <param name="stream">基础流。</param>
    /// <param name="offset">基础流的偏移量。</param>
    /// <param name="length">基础流创建的缓冲区长度。</param>
    public Block(Stream stream, int offset, int length)
    {
        // The first offset bytes of the new array stay zero and are never filled from the stream;
        // data lands from offset onward so that Position can start at offset.
        this._Buffer = new byte[offset + length];
        this._Position = offset;
        // With throwOnEndOfStream false, ReadAtLeast returns how many bytes it actually got, so a
        // short stream lowers Length instead of throwing; for example offset 4, length 10 and 6
        // bytes available give Position 4 and Length 10.
        this._Length = offset + stream.ReadAtLeast(this._Buffer.AsSpan(offset, length), length, false);
    }

    /// <summary>
    /// 对空间进行检查。
    /// </summary>
    /// <param name="size">要确认使用的空间大小。</param>
    /// <exception cref="BlockBufferException">读取器剩余空间不足。</exception>
    private void ValidSpace(int size)
    {
        // Remaining space is the end offset minus the cursor; with Position 10 and Length 12, a
        // 4-byte read sees 2 bytes remaining and throws with actual 2 and expected 4.
        if ((this._Length - this._Position) < size)
            throw new BlockBufferException(this._Length - this._Position, size);
    }

    /// <summary>
    /// 获取内建的缓冲数组。
    /// </summary>
    public byte[] Buffer { get { return this._Buffer; } }
    /// <summary>
    /// 获取当前读取的位置。
    /// </summary>
    public Int32 Position { get { return this._Position; } }
    /// <summary>
    /// 获取可读取缓存的长度。
    /// </summary>
    public Int32 Length { get { return this._Length; } }

    /// <summary>
    /// 读取1字节。
    /// </summary>
    /// <returns>返回读取到的字节。</returns>
    public byte ReadInt8()
    {
        this.ValidSpace(1);
        return this._Buffer[this._Position++];
    }
    /// <summary>
    /// 读取4字节。
    /// </summary>
    /// <returns>返回读取到的整数。</returns>
    public int ReadInt32()
    {
        this.ValidSpace(4);
        // BitConverter decodes in the platform's byte order, so this and every other multi-byte
        // read here only gives the intended value when the writer used the same order.
        int value = BitConverter.ToInt32(this._Buffer, this._Position);
        this._Position += 4;
        return value;
    }
    /// <summary>
    /// 读取4字节无符号整数值。
    /// </summary>
    /// <returns>返回读取到的无符号整数值。</returns>
    public uint ReadUInt32()
    {
        this.ValidSpace(4);
        uint value = BitConverter.ToUInt32(this._Buffer, this._Position);
        this._Position += 4;
        return value;
    }
    /// <summary>
    /// 读取2字节整数值。
    /// </summary>
    /// <returns>返回读取到的短整数。</returns>
    public short ReadInt16()
    {
        this.ValidSpace(2);
        short value = BitConverter.ToInt16(this._Buffer, this._Position);
        this._Position += 2;
        return value;
    }
    /// <summary>
    /// 读取2字节无符号整数值。
    /// </summary>
    /// <returns>返回读取到的无符号短整数。</returns>
    public ushort ReadUInt16()
    {
        this.ValidSpace(2);
        ushort value = BitConverter.ToUInt16(this._Buffer, this._Position);
        this._Position += 2;
        return value;
    }
    /// <summary>
    /// 读取8字节长整数值。
    /// </summary>
    /// <returns>返回读取到的长整数。</returns>
    public long ReadInt64()
    {
        this.ValidSpace(8);
        long value = BitConverter.ToInt64(this._Buffer, this._Position);
        this._Position += 8;
        return value;
    }
    /// <summary>
    /// 读取8字节无符号长整数值。
    /// </summary>
    /// <returns>返回读取到的无符号长整数。</returns>
    public ulong ReadUInt64()
    {
        this.ValidSpace(8);
        ulong value = BitConverter.ToUInt64(this._Buffer, this._Position);
        this._Position += 8;
        return value;
    }
    /// <summary>
    /// 读取8字节时间值。
    /// </summary>
    /// <returns>返回读取到的时间。</returns>
    public DateTime ReadDateTime()
    {
        // Consumes 8 bytes as a double and turns it into a date with DateTime.FromOADate, which
        // throws ArgumentException for values outside the OLE Automation date range.
        return DateTime.FromOADate(this.ReadDouble());
    }
    /// <summary>
    /// 读取1字节逻辑值。
    /// </summary>
    /// <returns>返回读取到的逻辑值。</returns>
    public bool ReadBool()
    {
        this.ValidSpace(1);
        // BitConverter.ToBoolean treats any nonzero byte as true.
        bool value = BitConverter.ToBoolean(this._Buffer, this._Position);
        this._Position += 1;
        return value;
    }
    /// <summary>
    /// 读取一个短整数及指定长度的字符串。
    /// </summary>
    /// <returns>返回读取到的字符串。</returns>
    public string? ReadString()
    {
        // The 2-byte prefix is consumed even when it is 0 or negative, so the cursor always moves
        // at least 2 bytes.
        short len = this.ReadInt16();
        if (len == 0)
            return String.Empty;
        if (len < 0)
            return null;
        // For example, prefix 3 followed by the bytes of "abc" yields "abc" and advances 5 bytes
        // in total; bytes above 127 decode as '?' under ASCII.
        this.ValidSpace(len);
        String value = Encoding.ASCII.GetString(this._Buffer, this._Position, len);
        this._Position += len;
        return value;
    }
    /// <summary>
    /// 读取8字节浮点数。
    /// </summary>
    /// <returns>返回读取到的浮点数。</returns>
    public double ReadDouble()
    {
        this.ValidSpace(8);
        double value = BitConverter.ToDouble(this._Buffer, this._Position);
        this._Position += 8;
        return value;
    }
    /// <summary>
    /// 读取4字节浮点数。
    /// </summary>
    /// <returns>返回读取到的浮点数。</returns>
    public float ReadFloat()
    {
        this.ValidSpace(4);
        float value = BitConverter.ToSingle(this._Buffer, this._Position);
        this._Position += 4;
        return value;
    }
    /// <summary>
    /// 读取16字节定点数。
    /// </summary>
    /// <returns>返回读取到的定点数。</returns>
    public decimal ReadDecimal()
    {
        this.ValidSpace(16);
        // The four ints are, in order, the low, middle and high 32 bits of the 96-bit integer and
        // then the flags word holding sign and scale, which is the layout the decimal(int[])
        // constructor expects; an invalid flags word makes it throw ArgumentException.
        int[] bs = new int[4];
        for (int i = 0; i < 4; ++i)
            bs[i] = BitConverter.ToInt32(this._Buffer, this._Position + i * 4);
        this._Position += 16;
        return new decimal(bs);
    }
    /// <summary>
    /// 读取任意长度的字节块。
    /// </summary>
    /// <param name="length">读取的长度。</param>
    /// <returns>返回读取到的新的字节数组。</returns>
    public byte[] ReadBytes(int length)
    {
        this.ValidSpace(length);
        byte[] buffer = new byte[length];
        // The result is a new array, so changing it does not touch the block's buffer.
        System.Buffer.BlockCopy(this._Buffer, this._Position, buffer, 0, length);
        this._Position += length;
        return buffer;
    }
    /// <summary>
    /// 从当前位置读取一个短整数字节，将其作为长度信息，读取相应的字节数组。
    /// </summary>
    /// <returns>返回读取到的新的字节数组。</returns>
    public byte[]? ReadBytes()
    {
        short len = this.ReadInt16();
        if (len == 0)
            return new byte[0];
        if (len < 0)
            return null;
        // Positive lengths go through ReadBytes(int), which checks the space and advances past the
        // payload.
        return ReadBytes(len);
    }
    /// <summary>
    /// 读取可空的1字节整数。
    /// </summary>
    /// <returns>返回可空的1字节整数。</returns>
    public byte? ReadNullableInt8()
    {
        // The first byte is a presence flag: 0 yields null and consumes only that byte, while any
        // other value is followed by the payload, so a present byte costs 2 bytes.
        if (this.ReadInt8() == 0)
            return null;
        return this.ReadInt8();
    }
    /// <summary>
    /// 读取可空的4字节整数。
    /// </summary>
    /// <returns>返回可空的4字节整数。</returns>
    public int? ReadNullableInt32()
    {
        // Same flag scheme as ReadNullableInt8; a present value costs 5 bytes and an absent one 1
        // byte.
        if (this.ReadInt8() == 0)
            return null;
        return this.ReadInt32();
    }
    /// <summary>
    /// 读取可空的4字节无符号整数。
    /// </summary>
    /// <returns>返回可空的4字节无符号整数。</returns>
    public uint? ReadNullableUInt32()
    {
        if (this.ReadInt8() == 0)
            return null;
        return this.ReadUInt32();
    }
    /// <summary>
    /// 读取可空的2字节短整数。
    /// </summary>
    /// <returns>返回可空的2字节短整数。</returns>
    public short? ReadNullableInt16()
    {
        if (this.ReadInt8() == 0)
            return null;
        return this.ReadInt16();
    }
    /// <summary>
    /// 读取可空的2字节无符号短整数。
    /// </summary>
    /// <returns>返回可空的2字节无符号短整数。</returns>
    public ushort? ReadNullableUInt16()
    {
        if (this.ReadInt8() == 0)
            return null;
        return this.ReadUInt16();
    }
    /// <summary>
    /// 读取可空的8字节整数。
    /// </summary>
    /// <returns>返回可空的8字节整数。</returns>
    public long? ReadNullableInt64()
    {
        if (this.ReadInt8() == 0)
            return null;
        return this.ReadInt64();
    }
    /// <summary>
    /// 读取可空的8字节无符号整数。
    /// </summary>
    /// <returns>返回可空的8字节无符号整数。</returns>
    public ulong? ReadNullableUInt64()
    {
        if (this.ReadInt8() == 0)
            return null;
        return this.ReadUInt64();
    }
    /// <summary>
    /// 读取可空的8字节时间。
    /// </summary>
    /// <returns>返回可空的8字节时间。</returns>
    public DateTime? ReadNullableDateTime()
    {
        if (this.ReadInt8() == 0)
            return null;
        // A present date costs 9 bytes: the flag plus the 8-byte double.
        return this.ReadDateTime();
    }
    /// <summary>
    /// 读取可空的1字节逻辑值。
    /// </summary>
    /// <returns>返回可空的1字节逻辑值。</returns>
    public bool? ReadNullableBool()
    {
        if (this.ReadInt8() == 0)
            return null;
        return this.ReadBool();
    }
    /// <summary>
    /// 读取可空的8字节浮点数。
    /// </summary>
    /// <returns>返回可空的8字节浮点数。</returns>
    public double? ReadNullableDouble()
    {
        if (this.ReadInt8() == 0)
            return null;
        return this.ReadDouble();
    }
    /// <summary>
    /// 读取可空的4字节浮点数。
    /// </summary>
    /// <returns>返回可空的4字节浮点数。</returns>
    public float? ReadNullableFloat()
    {
        if (this.ReadInt8() == 0)
            return null;
        return this.ReadFloat();
    }
    /// <summary>
    /// 读取可空的16字节定点数。
    /// </summary>
    /// <returns>返回可空的16字节定点数。</returns>
    public decimal? ReadNullableDecimal()
    {
        if (this.ReadInt8() == 0)
            return null;
        // A present decimal costs 17 bytes: the flag plus the 16-byte decimal.
        return this.ReadDecimal();
    }
    /// <summary>
    /// 读取一个新的缓冲区，该缓冲区没有空间限制。
    /// </summary>
    /// <returns>返回新的缓冲区对象。</returns>
    public Block ReadBuffer(int position)
    {
        // This block's cursor does not move and position is not checked; the child starts at
        // position and ends at this block's end offset, so Length 100 and position 40 give a child
        // reading offsets 40 to 99.
        return new Block(this._Buffer, position, this._Length - position);
    }
    /// <summary>
    /// 读取一个新的缓冲区，该缓冲区具有大小限制。
    /// </summary>
    /// <returns>返回新的缓冲区对象。</returns>
    public Block ReadBuffer(int position, int length)
    {
        // length is counted from position and neither argument is checked here; the child's own
        // ValidSpace bounds its reads.
        return new Block(this._Buffer, position, length);
    }
    /// <summary>
    /// 从当前位置读取一个短整数字节，将其作为长度信息，读取一个新的缓冲区。
    /// 如果长度是0，则返回 Empty。
    /// </summary>
    /// <returns>返回新的缓冲区对象。</returns>
    public Block ReadBuffer()
    {
        // A prefix of 0 returns the shared Block.Empty instance, and a negative prefix returns
        // null even though the return type is not nullable.
        short len = this.ReadInt16();
        if (len == 0)
            return Block.Empty;
        if (len < 0)
            return null!;
        this.ValidSpace(len);
        // The child covers the next len bytes of the same array while the parent moves past them,
        // so the child can be parsed separately while the parent carries on after it.
        Block block = new Block(this._Buffer, this._Position, (int)len);
        this._Position += len;
        return block;
    }
    /// <summary>
    /// 读取任意长度的字节成指定数组。
    /// </summary>
    /// <param name="array">要调入字节的数组。</param>
    /// <param name="offset">调入数组起始偏移量。</param>
    /// <param name="length">调入字节长度。</param>
    public void CopyTo(byte[] array, int offset, int length)
    {
        this.ValidSpace(length);
        // Array.Copy throws if the target array cannot hold length bytes from offset, and in that
        // case the cursor has not moved yet.
        Array.Copy(this._Buffer, this._Position, array, offset, length);
        this._Position += length;
    }
    /// <summary>
    /// 设置读取的当前位置，起始位置从0开始。
    /// </summary>
    /// <param name="position">要定位的位置。</param>
    public void Seek(Int32 position)
    {
        // No range check is made; a position past Length makes the next read fail in ValidSpace.
        this._Position = position;
    }
    /// <summary>
    /// 跳过若干字节。
    /// </summary>
    /// <param name="length">要跳过的字节个数。</param>
    public void Skip(int length)
    {
        // A negative length moves the cursor backwards; nothing is checked until the next read.
        this._Position += length;
    }
    /// <summary>
    /// 用十六进制表示的缓冲区字符串。
    /// </summary>
    /// <param name="withSeparator">是否在每一个字节之间添加空格。</param>
    /// <param name="withNewLine">是否每16字节换行。</param>
    /// <returns>返回按照十六进制表示的字符串。</returns>
    public string ToHex(bool withSeparator = true, bool withNewLine = true)
    {
        StringBuilder sb = new StringBuilder();
        // The dump runs from the cursor to the end of the underlying array, not to Length, and is
        // capped at 1024 bytes.
        int count = this._Buffer.Length - this._Position;
        if (count > 1024)
            count = 1024;
        for (int i = 0; i < count; ++i)
        {
            bool done = false;
            // Line breaks follow the absolute offset rather than i, so rows line up with 16-byte
            // boundaries of the array; with Position 14 and the bytes 0A 0B 0C 0D the result is "
            // 0A 0B", a newline, then "0C 0D".
            if (withNewLine && i > 0 && ((this._Position + i) % 16) == 0)
            {
                sb.AppendLine();
                done = true;
            }
            if (!done)
            {
                // A separator goes before every byte that does not start a new line, including the
                // very first, so the output begins with a space when withSeparator is true.
                if (withSeparator)
                    sb.Append(' ');
            }
            sb.Append(this._Buffer[this._Position + i].ToString("X2"));
        }
        return sb.ToString();
    }

    #region IEnumerable 成员

    public IEnumerator<byte> GetEnumerator()
    {
        // Enumerates every byte of the underlying array from index 0, whatever Position and Length
        // are.
        return ((IEnumerable<byte>)this._Buffer).GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return this._Buffer.GetEnumerator();
    }

    #endregion

    /// <summary>
    /// 根据缓冲区创建一个新的块读取器对象。
    /// </summary>
    /// <param name="buffer">指定的缓冲区。</param>
    /// <returns>返回新创建的块读取器。</returns>
    public static Block From(byte[] buffer)
    {
        // Wraps the array without copying it, readable from 0 to its end.
        return new Block(buffer, 0, buffer.Length);
    }

    /// <summary>
    /// 获取空缓冲区对象。
    /// </summary>
    public static readonly Block Empty = new Block(0);
}
