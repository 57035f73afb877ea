/*
 * Reads typed values in order out of a byte array, keeping a cursor (_Position) and an exclusive
 * end index (_Length) that each checked read tests through ValidSpace before it advances the
 * cursor. Multi-byte numbers come from BitConverter, so they follow the machine's byte order.
 * Strings, byte runs and sub-blocks carry an Int16 length prefix, where 0 means empty and a
 * negative value means null. Each nullable read takes a flag byte first. ReadBuffer returns
 * further Block objects over the same array, so they see the same bytes but keep their own
 * cursors.
 */
using System.Collections;
using System.Text;

#pragma warning disable CA1002

namespace Evmedex.IO;

[Serializable]
public sealed class Block : IEnumerable<Byte>
{
    /// <summary>
    /// Shared zero-length block returned for empty length-prefixed buffers; any read on it throws.
    /// </summary>
    public static readonly Block Empty = new(0);

    private readonly byte[] _Buffer;

    private int _Position;

    /// <summary>
    /// An absolute index into _Buffer, not a count: reads may use bytes up to, but not including,
    /// this index.
    /// </summary>
    private int _Length;

    public Block(byte[] buffer, int position, int length)
    {
        _Buffer = buffer;
        _Position = position;
        // Stored as the end index: position 10 with length 5 gives _Length 15, so bytes 10 to 14
        // are readable.
        _Length = position + length;
    }

    public Block(Int32 capacity)
    {
        _Buffer = new byte[capacity];
        _Length = capacity;
    }

    public Block(String file)
    {
        using FileStream stream = File.OpenRead(file);
        _Length = (Int32)stream.Length;
        _Buffer = new byte[_Length];
        stream.Read(_Buffer, 0, _Buffer.Length);
    }

    public Block(Stream stream, Int32 offset, Int32 length)
    {
        _Buffer = new byte[offset + length];
        _Position = offset;
        Int32 read = 0;
        // Stream.Read may return fewer bytes than asked for, so this loops until length bytes have
        // arrived or the stream returns 0 at its end.
        while (read < length)
        {
            Int32 count = stream.Read(_Buffer, offset + read, length - read);
            if (count == 0)
            {
                break;
            }
            read += count;
        }
        // The end reflects what was actually read: offset 4, length 10 and a stream that yields 6
        // bytes give _Length 10, with 6 readable bytes.
        _Length = offset + read;
    }

    private void ValidSpace(Int32 size)
    {
        // Throws with both the remaining count and the requested size; if the cursor has been
        // moved past _Length, the remaining count is negative and every read fails here.
        if (_Length - _Position < size)
        {
            throw new BlockBufferException(_Length - _Position, size);
        }
    }

    public Byte[] Buffer => _Buffer;
    public Int32 Position => _Position;
    public Int32 Length => _Length;

    public Byte ReadInt8()
    {
        ValidSpace(1);
        return _Buffer[_Position++];
    }

    public Int32 ReadInt32()
    {
        ValidSpace(4);
        Int32 value = BitConverter.ToInt32(_Buffer, _Position);
        _Position += 4;
        return value;
    }

    [CLSCompliant(false)]
    public UInt32 ReadUInt32()
    {
        ValidSpace(4);
        UInt32 value = BitConverter.ToUInt32(_Buffer, _Position);
        _Position += 4;
        return value;
    }

    public Int16 ReadInt16()
    {
        ValidSpace(2);
        Int16 value = BitConverter.ToInt16(_Buffer, _Position);
        _Position += 2;
        return value;
    }

    [CLSCompliant(false)]
    public UInt16 ReadUInt16()
    {
        ValidSpace(2);
        UInt16 value = BitConverter.ToUInt16(_Buffer, _Position);
        _Position += 2;
        return value;
    }

    public Int64 ReadInt64()
    {
        ValidSpace(8);
        Int64 value = BitConverter.ToInt64(_Buffer, _Position);
        _Position += 8;
        return value;
    }

    [CLSCompliant(false)]
    public UInt64 ReadUInt64()
    {
        ValidSpace(8);
        UInt64 value = BitConverter.ToUInt64(_Buffer, _Position);
        _Position += 8;
        return value;
    }

    public DateTime ReadDateTime()
    {
        // The value is stored as an 8-byte OLE Automation date (a double) and converted back.
        return DateTime.FromOADate(ReadDouble());
    }

    public Boolean ReadBool()
    {
        ValidSpace(1);
        Boolean value = BitConverter.ToBoolean(_Buffer, _Position);
        _Position += 1;
        return value;
    }

    public String? ReadString()
    {
        // The Int16 prefix limits strings to 32767 bytes, which are decoded as ASCII.
        Int16 size = ReadInt16();
        if (size == 0)
        {
            return String.Empty;
        }
        if (size < 0)
        {
            return null;
        }
        ValidSpace(size);
        String value = Encoding.ASCII.GetString(_Buffer, _Position, size);
        _Position += size;
        return value;
    }

    public Double ReadDouble()
    {
        ValidSpace(8);
        Double value = BitConverter.ToDouble(_Buffer, _Position);
        _Position += 8;
        return value;
    }

    [CLSCompliant(false)]
    public Single ReadFloat()
    {
        ValidSpace(4);
        Single value = BitConverter.ToSingle(_Buffer, _Position);
        _Position += 4;
        return value;
    }

    [CLSCompliant(false)]
    public Decimal ReadDecimal()
    {
        ValidSpace(16);
        Int32[] bits = new Int32[4];
        for (Int32 i = 0; i < 4; i++)
        {
            // The four words are passed in the order that Decimal(int[]) expects: the low, middle
            // and high parts of the 96-bit integer, then the sign-and-scale word.
            bits[i] = BitConverter.ToInt32(_Buffer, _Position + i * 4);
        }
        _Position += 16;
        return new Decimal(bits);
    }

    public byte[]? ReadBytes(Int32 length)
    {
        ValidSpace(length);
        Byte[] value = new Byte[length];
        System.Buffer.BlockCopy(_Buffer, _Position, value, 0, length);
        _Position += length;
        return value;
    }

    public byte[]? ReadBytes()
    {
        Int16 len = ReadInt16();
        if (len == 0)
        {
            return [];
        }
        if (len < 0)
        {
            return null;
        }
        return ReadBytes(len);
    }

    public Byte? ReadNullableInt8()
    {
        // The left-hand ReadInt8 is the flag and is consumed even when it is zero; any nonzero
        // flag means the value follows it.
        return ReadInt8() == 0 ? null : ReadInt8();
    }

    public Int32? ReadNullableInt32()
    {
        return ReadInt8() == 0 ? null : ReadInt32();
    }

    [CLSCompliant(false)]
    public UInt32? ReadNullableUInt32()
    {
        return ReadInt8() == 0 ? null : ReadUInt32();
    }

    public Int16? ReadNullableInt16()
    {
        return ReadInt8() == 0 ? null : ReadInt16();
    }

    [CLSCompliant(false)]
    public UInt16? ReadNullableUInt16()
    {
        return ReadInt8() == 0 ? null : ReadUInt16();
    }

    public Int64? ReadNullableInt64()
    {
        return ReadInt8() == 0 ? null : ReadInt64();
    }

    [CLSCompliant(false)]
    public UInt64? ReadNullableUInt64()
    {
        return ReadInt8() == 0 ? null : ReadUInt64();
    }

    public DateTime? ReadNullableDateTime()
    {
        return ReadInt8() == 0 ? null : ReadDateTime();
    }

    public Boolean? ReadNullableBool()
    {
        return ReadInt8() == 0 ? null : ReadBool();
    }

    public Double? ReadNullableDouble()
    {
        return ReadInt8() == 0 ? null : ReadDouble();
    }

    [CLSCompliant(false)]
    public Single? ReadNullableFloat()
    {
        return ReadInt8() == 0 ? null : ReadFloat();
    }

    [CLSCompliant(false)]
    public Decimal? ReadNullableDecimal()
    {
        return ReadInt8() == 0 ? null : ReadDecimal();
    }

    public Block ReadBuffer(int position)
    {
        // The new block shares the array and keeps this block's end; its cursor starts at the
        // given absolute position.
        return new Block(_Buffer, position, _Length - position);
    }

    public Block ReadBuffer(int position, int length)
    {
        return new Block(_Buffer, position, length);
    }

    public Block? ReadBuffer()
    {
        Int16 size = ReadInt16();
        if ( size == 0 )
        {
            return Empty;
        }
        if ( size < 0 )
        {
            return null;
        }
        ValidSpace(size);
        // A view over the same bytes, not a copy; this block's cursor then moves past them.
        Block value = new(_Buffer, _Position, size);
        _Position += size;
        return value;
    }

    public void CopyTo(Byte[] array, Int32 offset, Int32 length)
    {
        ValidSpace(length);
        Array.Copy(_Buffer, _Position, array, offset, length);
        _Position += length;
    }

    public void Seek(Int32 position)
    {
        // Not checked here; a position past _Length makes the next checked read throw in
        // ValidSpace.
        _Position = position;
    }

    public void Skip(Int32 length)
    {
        _Position += length;
    }

    public String ToHex()
    {
        StringBuilder sb = new();
        // Measured from the cursor to the end of the backing array, and capped at 1024 bytes.
        Int32 len = _Buffer.Length - _Position;
        if (len > 1024)
        {
            len = 1024;
        }
        for (Int32 i = 0; i < len; i++)
        {
            // Rows break before each absolute index that is a multiple of 16, so with the cursor
            // at 14 the first row holds two bytes and the next starts at index 16; every other
            // byte, including the first, gets a leading space.
            if (i > 0 && ((_Position + i) % 16 == 0))
            {
                _ = sb.AppendLine();
            }
            else
            {
                _ = sb.Append(' ');
            }
            _ = sb.Append(_Buffer[_Position + i].ToString("X2"));   // X2 比 "X"更好
        }
        return sb.ToString();
    }

    #region IEnumerable<Byte>

    public IEnumerator<Byte> GetEnumerator()
    {
        // Enumerates the whole backing array, whatever the cursor and end are.
        return ((IEnumerable<Byte>)_Buffer).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return _Buffer.GetEnumerator();
    }
    public static Block From(byte[] buffer)
    {
        // Wraps the caller's array itself, so later changes to that array show through the block.
        return new Block(buffer, 0, buffer.Length);
    }

    #endregion
}
