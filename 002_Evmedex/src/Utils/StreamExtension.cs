/*
 * Reads and writes values on any Stream in a compact binary format, with each method in a
 * synchronous and a Task-based form. Fixed-size numbers, bool and DateTime go through BitConverter
 * in the host's byte order. Nullable scalars get a one-byte size tag in front. Strings and byte
 * arrays carry an Int16 byte count, where -1 marks null. The generic Read<T>/Write<T> and their
 * async forms ask ObjectSerializer.TryBuild for a Serializer: a shared primitive one, an enum or
 * array wrapper, or a reflection-built serializer that walks an object's instance fields through
 * FieldSerializer and calls back into the typed extension methods. Nothing in the stream names a
 * type or field, so reader and writer must make the same calls in the same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;

namespace Evmedex.Utils
{
    /// <summary>
    /// 流扩展方法
    /// </summary>
    public static class StreamExtension
    {
        #region Byte

        /// <summary>
        /// Reads one byte through Stream.ReadByte and narrows the int result to byte. Every
        /// synchronous ReadNullable* method below uses it to read its size tag.
        /// </summary>
        public static byte ReadInt8(this Stream stream)
        {
            return (byte)stream.ReadByte();
        }

        /// <summary>
        /// Writes a single raw byte. The nullable writers pass their size tag with a (byte) cast,
        /// which is what picks this overload over Write(int), since a bare literal like 1 is an
        /// int.
        /// </summary>
        public static void Write(this Stream stream, byte b)
        {
            stream.WriteByte(b);
        }

        /// <summary>
        /// Reads a one-byte tag and then, only when the tag is 1, the value byte. Any other tag,
        /// including 0, gives null after consuming just the tag. Example: bytes 01 2A give 42; a
        /// lone 00 gives null.
        /// </summary>
        public static byte? ReadNullableInt8(this Stream stream)
        {
            var len = ReadInt8(stream);
            if (len == 1)
            {
                return ReadInt8(stream);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 1 and the byte for a value, or the single tag byte 0 for null, so a value
        /// costs two bytes and null costs one. ReadNullableInt8 reverses this.
        /// </summary>
        public static void Write(this Stream stream, byte? b)
        {
            if (b != null)
            {
                Write(stream, (byte)1);
                Write(stream, b.Value);
            }
            else
            {
                Write(stream, (byte)0);
            }
        }

        #endregion

        #region Int16

        /// <summary>
        /// Reads exactly two bytes and decodes them with BitConverter in the host's byte order;
        /// ReadExactly throws EndOfStreamException if the stream ends first. On a little-endian
        /// host, bytes 34 12 decode to 0x1234.
        /// </summary>
        public static short ReadInt16(this Stream stream)
        {
            byte[] buf = new byte[2];
            stream.ReadExactly(buf, 0, buf.Length);
            return BitConverter.ToInt16(buf, 0);
        }

        /// <summary>
        /// Writes the two BitConverter bytes in host order. The string and byte-array writers below
        /// use this overload for their length prefix.
        /// </summary>
        public static void Write(this Stream stream, short s)
        {
            var buf = BitConverter.GetBytes(s);
            stream.Write(buf, 0, 2);
        }

        /// <summary>
        /// Uses the same tag scheme as ReadNullableInt8, but the tag must equal the payload size,
        /// 2. A tag of 0 or any other value returns null.
        /// </summary>
        public static short? ReadNullableInt16(this Stream stream)
        {
            var len = ReadInt8(stream);
            if (len == 2)
            {
                return ReadInt16(stream);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 2 plus the two value bytes, three bytes in all, or a lone 0 for null.
        /// </summary>
        public static void Write(this Stream stream, short? s)
        {
            if (s != null)
            {
                Write(stream, (byte)2);
                Write(stream, s.Value);
            }
            else
            {
                Write(stream, (byte)0);
            }
        }

        #endregion

        #region UInt16

        /// <summary>
        /// Unsigned form of ReadInt16 with the same two-byte host-order layout, so bytes FF FF read
        /// as 65535 rather than -1.
        /// </summary>
        public static ushort ReadUInt16(this Stream stream)
        {
            byte[] buf = new byte[2];
            stream.ReadExactly(buf, 0, buf.Length);
            return BitConverter.ToUInt16(buf, 0);
        }

        /// <summary>
        /// Writes the value's two bytes in host order; the layout is identical to the short writer.
        /// </summary>
        public static void Write(this Stream stream, ushort s)
        {
            var buf = BitConverter.GetBytes(s);
            stream.Write(buf, 0, 2);
        }

        /// <summary>
        /// Accepts only tag 2, the same tag written for short?, so the bytes alone cannot tell a
        /// ushort? from a short?.
        /// </summary>
        public static ushort? ReadNullableUInt16(this Stream stream)
        {
            var len = ReadInt8(stream);
            if (len == 2)
            {
                return ReadUInt16(stream);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 2 and two bytes, or a lone 0 for null.
        /// </summary>
        public static void Write(this Stream stream, ushort? s)
        {
            if (s != null)
            {
                Write(stream, (byte)2);
                Write(stream, s.Value);
            }
            else
            {
                Write(stream, (byte)0);
            }
        }

        #endregion

        #region Int32

        /// <summary>
        /// Reads four bytes in host order; on a little-endian host, 01 00 00 00 decodes to 1.
        /// ReadDecimal, EnumSerializer and Int32Serializer all build on this method.
        /// </summary>
        public static int ReadInt32(this Stream stream)
        {
            var buf = new byte[4];
            stream.ReadExactly(buf, 0, buf.Length);
            return BitConverter.ToInt32(buf, 0);
        }

        /// <summary>
        /// Writes four bytes. A decimal is written as four calls to this overload.
        /// </summary>
        public static void Write(this Stream stream, int i)
        {
            var buf = BitConverter.GetBytes(i);
            stream.Write(buf, 0, 4);
        }

        /// <summary>
        /// Requires tag 4. Example on a little-endian host: 04 05 00 00 00 reads as 5, while 00
        /// reads as null and consumes one byte.
        /// </summary>
        public static int? ReadNullableInt32(this Stream stream)
        {
            var len = ReadInt8(stream);
            if (len == 4)
            {
                return ReadInt32(stream);
            }
            return null;
        }

        /// <summary>
        /// A value costs five bytes (tag 4 plus the payload); null costs one.
        /// </summary>
        public static void Write(this Stream stream, int? i)
        {
            if (i != null)
            {
                Write(stream, (byte)4);
                Write(stream, i.Value);
            }
            else
            {
                Write(stream, (byte)0);
            }
        }

        #endregion

        #region Int64

        /// <summary>
        /// Reads eight bytes in host byte order.
        /// </summary>
        public static long ReadInt64(this Stream stream)
        {
            var buf = new byte[8];
            stream.ReadExactly(buf, 0, buf.Length);
            return BitConverter.ToInt64(buf, 0);
        }

        /// <summary>
        /// Writes all eight bytes BitConverter returns for a long.
        /// </summary>
        public static void Write(this Stream stream, long l)
        {
            var buf = BitConverter.GetBytes(l);
            stream.Write(buf, 0, buf.Length);
        }

        /// <summary>
        /// Requires tag 8. The ulong?, double? and DateTime? readers accept the same tag, so the
        /// tag checks only the payload size, not the type.
        /// </summary>
        public static long? ReadNullableInt64(this Stream stream)
        {
            var len = ReadInt8(stream);
            if (len == 8)
            {
                return ReadInt64(stream);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 8 and the eight value bytes, or a lone 0 for null.
        /// </summary>
        public static void Write(this Stream stream, long? l)
        {
            if (l != null)
            {
                Write(stream, (byte)8);
                Write(stream, l.Value);
            }
            else
            {
                Write(stream, (byte)0);
            }
        }

        #endregion

        #region UInt32

        /// <summary>
        /// Reads four bytes as an unsigned value in host order; FF FF FF FF gives 4294967295.
        /// </summary>
        public static uint ReadUInt32(this Stream stream)
        {
            var buf = new byte[4];
            stream.ReadExactly(buf, 0, buf.Length);
            return BitConverter.ToUInt32(buf, 0);
        }

        /// <summary>
        /// Writes the four BitConverter bytes of the uint.
        /// </summary>
        public static void Write(this Stream stream, uint ui)
        {
            var buf = BitConverter.GetBytes(ui);
            stream.Write(buf, 0, buf.Length);
        }

        /// <summary>
        /// Requires tag 4, the same tag used for int?, float? and uint?.
        /// </summary>
        public static uint? ReadNullableUInt32(this Stream stream)
        {
            var len = ReadInt8(stream);
            if (len == 4)
            {
                return ReadUInt32(stream);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 4 and four bytes, or a lone 0 for null.
        /// </summary>
        public static void Write(this Stream stream, uint? ui)
        {
            if (ui != null)
            {
                Write(stream, (byte)4);
                Write(stream, ui.Value);
            }
            else
            {
                Write(stream, (byte)0);
            }
        }

        #endregion

        #region UInt64

        /// <summary>
        /// Reads eight bytes as an unsigned 64-bit value in host order.
        /// </summary>
        public static ulong ReadUInt64(this Stream stream)
        {
            var buf = new byte[8];
            stream.ReadExactly(buf, 0, buf.Length);
            return BitConverter.ToUInt64(buf, 0);
        }

        /// <summary>
        /// Writes the eight BitConverter bytes of the ulong.
        /// </summary>
        public static void Write(this Stream stream, ulong ul)
        {
            var buf = BitConverter.GetBytes(ul);
            stream.Write(buf, 0, buf.Length);
        }

        /// <summary>
        /// Requires tag 8; any other tag gives null after one byte.
        /// </summary>
        public static ulong? ReadNullableUInt64(this Stream stream)
        {
            var len = ReadInt8(stream);
            if (len == 8)
            {
                return ReadUInt64(stream);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 8 and eight bytes, or a lone 0 for null.
        /// </summary>
        public static void Write(this Stream stream, ulong? ul)
        {
            if (ul != null)
            {
                Write(stream, (byte)8);
                Write(stream, ul.Value);
            }
            else
            {
                Write(stream, (byte)0);
            }
        }

        #endregion

        #region Float

        /// <summary>
        /// Reinterprets four bytes as an IEEE 754 single in host order. The bits are copied, not
        /// parsed, so NaN and infinity values round-trip exactly.
        /// </summary>
        public static float ReadFloat(this Stream stream)
        {
            var buf = new byte[4];
            stream.ReadExactly(buf, 0, buf.Length);
            return BitConverter.ToSingle(buf, 0);
        }

        /// <summary>
        /// Writes the four raw bytes of the float.
        /// </summary>
        public static void Write(this Stream stream, float f)
        {
            var buf = BitConverter.GetBytes(f);
            stream.Write(buf, 0, buf.Length);
        }

        /// <summary>
        /// Requires tag 4 before the four float bytes.
        /// </summary>
        public static float? ReadNullableFloat(this Stream stream)
        {
            var len = ReadInt8(stream);
            if (len == 4)
            {
                return ReadFloat(stream);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 4 and the float's four bytes, or a lone 0 for null.
        /// </summary>
        public static void Write(this Stream stream, float? f)
        {
            if (f != null)
            {
                Write(stream, (byte)4);
                Write(stream, f.Value);
            }
            else
            {
                Write(stream, (byte)0);
            }
        }

        #endregion

        #region Double

        /// <summary>
        /// Reinterprets eight bytes as an IEEE 754 double in host order, so a round trip is
        /// bit-exact.
        /// </summary>
        public static double ReadDouble(this Stream stream)
        {
            var buf = new byte[8];
            stream.ReadExactly(buf, 0, buf.Length);
            return BitConverter.ToDouble(buf, 0);
        }

        /// <summary>
        /// Writes the eight raw bytes of the double. ReadDateTime and Write(DateTime) reuse this
        /// same layout.
        /// </summary>
        public static void Write(this Stream stream, double d)
        {
            var buf = BitConverter.GetBytes(d);
            stream.Write(buf, 0, buf.Length);
        }

        /// <summary>
        /// Requires tag 8 before the eight double bytes.
        /// </summary>
        public static double? ReadNullableDouble(this Stream stream)
        {
            var len = ReadInt8(stream);
            if (len == 8)
            {
                return ReadDouble(stream);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 8 and eight bytes, or a lone 0 for null.
        /// </summary>
        public static void Write(this Stream stream, double? d)
        {
            if (d != null)
            {
                Write(stream, (byte)8);
                Write(stream, d.Value);
            }
            else
            {
                Write(stream, (byte)0);
            }
        }

        #endregion

        #region Decimal

        /// <summary>
        /// Rebuilds a decimal from four Int32 values in the order decimal.GetBits produces them:
        /// the low, middle and high 32 bits of the 96-bit integer, then the flags word that holds
        /// the sign and scale. The decimal(int[]) constructor throws ArgumentException when that
        /// flags word is not a valid sign and scale.
        /// </summary>
        public static decimal ReadDecimal(this Stream stream)
        {
            var bits = new int[4];
            for (int i = 0; i < 4; i++)
            {
                bits[i] = ReadInt32(stream);
            }
            return new decimal(bits);
        }

        /// <summary>
        /// Writes the 16 bytes of decimal.GetBits as four Int32 values in array order. For example,
        /// 1.5m is stored as 15, 0, 0 and 65536, because the scale 1 sits in bits 16 to 23 of the
        /// flags word.
        /// </summary>
        public static void Write(this Stream stream, decimal d)
        {
            var bits = decimal.GetBits(d);
            foreach (var bit in bits)
            {
                Write(stream, bit);
            }
        }

        /// <summary>
        /// Requires tag 16, the full four-int size of a decimal.
        /// </summary>
        public static decimal? ReadNullableDecimal(this Stream stream)
        {
            var len = ReadInt8(stream);
            if (len == 16)
            {
                return ReadDecimal(stream);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 16 followed by 16 bytes, or a lone 0 for null.
        /// </summary>
        public static void Write(this Stream stream, decimal? d)
        {
            if (d != null)
            {
                Write(stream, (byte)16);
                Write(stream, d.Value);
            }
            else
            {
                Write(stream, (byte)0);
            }
        }

        #endregion

        #region String

        /// <summary>
        /// Reads an Int16 byte count followed by that many UTF-8 bytes. A count of 0 gives the
        /// empty string and any negative count gives null, so at most 32767 bytes can be read.
        /// Example on a little-endian host: 03 00 61 62 63 reads as abc.
        /// </summary>
        public static string ReadString(this Stream stream)
        {
            var length = ReadInt16(stream);
            if (length == 0)
            {
                return string.Empty;
            }
            if (length < 0)
            {
                return null;
            }
            var buf = new byte[length];
            stream.ReadExactly(buf, 0, length);
            return Encoding.UTF8.GetString(buf);
        }

        /// <summary>
        /// Reads a field that always takes fixedLength bytes and decodes the UTF-8 text before the
        /// first zero byte. All fixedLength bytes are consumed even when the text is shorter.
        /// Example: fixedLength 6 with bytes 68 69 00 00 00 00 gives hi and moves the stream six
        /// bytes on.
        /// </summary>
        public static string ReadString(this Stream stream, int fixedLength)
        {
            var buf = new byte[fixedLength];
            stream.ReadExactly(buf, 0, fixedLength);
            int length;
            // After this loop, length holds the index of the first zero byte, or fixedLength if
            // the buffer has none; in that case the whole buffer is decoded.
            for (length = 0; length < fixedLength; length++)
            {
                if (buf[length] == '\0')
                {
                    break;
                }
            }
            // A zero first byte, which the fixed-length writer produces for both null and empty
            // input, gives the empty string, so null does not survive the fixed-length form.
            if (length == 0)
            {
                return string.Empty;
            }
            return Encoding.UTF8.GetString(buf, 0, length);
        }

        /// <summary>
        /// Writes the UTF-8 byte count as an Int16 and then the bytes; null is written as count -1
        /// with no body. The count is in bytes, not characters, so é is written as 02 00 C3 A9 on a
        /// little-endian host.
        /// </summary>
        public static void Write(this Stream stream, string s)
        {
            if (s == null)
            {
                Write(stream, (short)-1);
                return;
            }
            var buf = Encoding.UTF8.GetBytes(s);
            // The checked cast throws OverflowException, before any byte is written, when the text
            // encodes to more than 32767 bytes.
            Write(stream, checked((short)buf.Length));
            stream.Write(buf, 0, buf.Length);
            return;
        }

        /// <summary>
        /// Writes exactly fixedLength bytes: the UTF-8 text padded with zeros, or cut off at
        /// fixedLength bytes if it is longer. A new byte array starts zero-filled, so null, empty
        /// and short strings leave zeros after the text, which the fixed-length reader treats as
        /// the end. fixedLength must be at least 1, because buf[0] is always assigned.
        /// </summary>
        public static void Write(this Stream stream, string s, int fixedLength)
        {
            var buf = new byte[fixedLength];
            buf[0] = 0;
            if (!string.IsNullOrEmpty(s))
            {
                var sbuf = Encoding.UTF8.GetBytes(s);
                if (sbuf.Length > fixedLength)
                {
                    // The cut is by byte count, so a multi-byte UTF-8 character at the limit can
                    // be split, and no zero terminator follows it.
                    Array.Copy(sbuf, 0, buf, 0, fixedLength);
                }
                else
                {
                    Array.Copy(sbuf, 0, buf, 0, sbuf.Length);
                    // Text that exactly fills the buffer also has no terminator; the reader then
                    // decodes all fixedLength bytes.
                    if (sbuf.Length < fixedLength)
                    {
                        buf[sbuf.Length] = 0;
                    }
                }
            }
            stream.Write(buf, 0, fixedLength);
        }

        #endregion

        #region Bytes

        /// <summary>
        /// Uses the same framing as ReadString without the text decoding: an Int16 count, where 0
        /// gives an empty array and a negative count gives null. Each call returns a new array; for
        /// example, 02 00 0A 0B gives {10, 11}.
        /// </summary>
        public static byte[] ReadBytes(this Stream stream)
        {
            var length = ReadInt16(stream);
            if (length == 0)
            {
                return new byte[0];
            }
            if (length < 0)
            {
                return null;
            }
            var buf = new byte[length];
            stream.ReadExactly(buf, 0, length);
            return buf;
        }

        /// <summary>
        /// Writes -1 for null, or else the Int16 count and the bytes. An empty array writes only
        /// its two-byte zero count. The checked cast throws before anything is written when the
        /// array has more than 32767 bytes.
        /// </summary>
        public static void Write(this Stream stream, byte[] bytes)
        {
            if (bytes == null)
            {
                Write(stream, (short)-1);
                return;
            }
            var length = checked((short)bytes.Length);
            Write(stream, length);
            if (length > 0)
            {
                stream.Write(bytes, 0, length);
            }
            return;
        }

        #endregion

        #region Boolean

        /// <summary>
        /// Reads one byte through ReadExactly, so the end of the stream raises
        /// EndOfStreamException. BitConverter.ToBoolean treats any nonzero byte as true.
        /// </summary>
        public static bool ReadBool(this Stream stream)
        {
            var buf = new byte[1];
            stream.ReadExactly(buf, 0, buf.Length);
            return BitConverter.ToBoolean(buf, 0);
        }

        /// <summary>
        /// BitConverter encodes true as 1 and false as 0, one byte either way. FieldSerializer
        /// writes its presence flags through this overload.
        /// </summary>
        public static void Write(this Stream stream, bool b)
        {
            var buf = BitConverter.GetBytes(b);
            stream.Write(buf, 0, buf.Length);
        }

        /// <summary>
        /// Requires tag 1; the byte after it is the flag. Example: 01 00 is false, and a lone 00 is
        /// null.
        /// </summary>
        public static bool? ReadNullableBool(this Stream stream)
        {
            var len = ReadInt8(stream);
            if (len == 1)
            {
                return ReadBool(stream);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 1 and the flag byte, or a lone 0 for null.
        /// </summary>
        public static void Write(this Stream stream, bool? b)
        {
            if (b != null)
            {
                Write(stream, (byte)1);
                Write(stream, b.Value);
            }
            else
            {
                Write(stream, (byte)0);
            }
        }

        #endregion

        #region DateTime

        /// <summary>
        /// Reads an eight-byte double and treats it as an OLE Automation date: whole days from a
        /// fixed epoch, with the fraction giving the time of day. FromOADate throws for values
        /// outside the range it accepts.
        /// </summary>
        public static DateTime ReadDateTime(this Stream stream)
        {
            var buf = new byte[8];
            stream.ReadExactly(buf, 0, buf.Length);
            return DateTime.FromOADate(BitConverter.ToDouble(buf, 0));
        }

        /// <summary>
        /// Converts through ToOADate, so only the clock value is kept. The Kind is not stored,
        /// FromOADate hands back Unspecified, and precision finer than a millisecond is rounded
        /// away on the way back. Example: 0.5 stands for noon on the epoch day.
        /// </summary>
        public static void Write(this Stream stream, DateTime datetime)
        {
            var buf = BitConverter.GetBytes(datetime.ToOADate());
            stream.Write(buf, 0, buf.Length);
        }

        /// <summary>
        /// Requires tag 8 before the eight OLE Automation date bytes.
        /// </summary>
        public static DateTime? ReadNullableDateTime(this Stream stream)
        {
            var len = ReadInt8(stream);
            if (len == 8)
            {
                return ReadDateTime(stream);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 8 and the eight-byte date, or a lone 0 for null.
        /// </summary>
        public static void Write(this Stream stream, DateTime? datetime)
        {
            if (datetime != null)
            {
                Write(stream, (byte)8);
                Write(stream, datetime.Value);
            }
            else
            {
                Write(stream, (byte)0);
            }
        }

        #endregion

        #region Object

        /// <summary>
        /// Reads one value of type T with the serializer TryBuild picks. No presence flag or size
        /// tag is expected at this level. A type TryBuild rejects raises SerializationException
        /// carrying the type name. For a class, the result is a new instance whose constructors
        /// were not run.
        /// </summary>
        public static T Read<T>(this Stream stream)
        {
            var type = typeof(T);
            if (ObjectSerializer.TryBuild(type, out var serializer))
            {
                return (T)serializer.OnLoad(stream);
            }

            throw new SerializationException(typeof(T).ToString());
        }

        /// <summary>
        /// Picks the serializer from the static type T, not from obj's runtime type, so a derived
        /// object is saved with only the fields reflection finds on T. Unlike Read&lt;T&gt;, a type
        /// TryBuild rejects is passed over without writing any byte or throwing.
        /// </summary>
        public static void Write<T>(this Stream stream, T obj)
        {
            var type = typeof(T);
            if (ObjectSerializer.TryBuild(type, out var serializer))
            {
                serializer.OnSave(stream, obj);
            }
        }
#endregion

#region Async

#region Byte

        /// <summary>
        /// Reads through ReadExactlyAsync into a one-byte buffer, so the end of the stream raises
        /// EndOfStreamException. Every async nullable reader awaits this for its size tag.
        /// </summary>
        public static async Task<byte> ReadInt8Async(this Stream stream)
        {
            var buf = new byte[1];
            await stream.ReadExactlyAsync(buf, 0, buf.Length);
            return buf[0];
        }

        /// <summary>
        /// Wraps the byte in a one-element array because Stream.WriteAsync takes a buffer. The
        /// async nullable writers call this for their size tags, again chosen by the (byte) cast.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, byte b)
        {
            byte[] buf = new byte[] { b };
            await stream.WriteAsync(buf, 0, buf.Length);
        }

        /// <summary>
        /// Awaits the tag and then, only for tag 1, the value byte. Each read finishes before the
        /// next starts, so the bytes are consumed in order.
        /// </summary>
        public static async Task<byte?> ReadNullableInt8Async(this Stream stream)
        {
            var len = await ReadInt8Async(stream);
            if (len == 1)
            {
                return await ReadInt8Async(stream);
            }
            return null;
        }

        /// <summary>
        /// Produces the same two-byte or one-byte layout as the synchronous byte? writer, so either
        /// side may be sync or async.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, byte? b)
        {
            if (b != null)
            {
                await WriteAsync(stream, (byte)1);
                await WriteAsync(stream, b.Value);
            }
            else
            {
                await WriteAsync(stream, (byte)0);
            }
        }

#endregion

#region Int16

        /// <summary>
        /// Awaits two bytes in host order. The async string and byte-array readers take their
        /// length prefix from here.
        /// </summary>
        public static async Task<short> ReadInt16Async(this Stream stream)
        {
            byte[] buf = new byte[2];
            await stream.ReadExactlyAsync(buf, 0, buf.Length);
            return BitConverter.ToInt16(buf, 0);
        }

        /// <summary>
        /// Writes the two BitConverter bytes, the same as Write(short).
        /// </summary>
        public static async Task WriteAsync(this Stream stream, short s)
        {
            byte[] buf = BitConverter.GetBytes(s);
            await stream.WriteAsync(buf, 0, buf.Length);
        }

        /// <summary>
        /// Returns a value only after tag 2; any other tag gives null after one byte.
        /// </summary>
        public static async Task<short?> ReadNullableInt16Async(this Stream stream)
        {
            var len = await ReadInt8Async(stream);
            if (len == 2)
            {
                return await ReadInt16Async(stream);
            }
            return null;
        }

        /// <summary>
        /// Awaits the tag write before the value write, giving tag 2 and two bytes, or a lone 0.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, short? s)
        {
            if (s != null)
            {
                await WriteAsync(stream, (byte)2);
                await WriteAsync(stream, s.Value);
            }
            else
            {
                await WriteAsync(stream, (byte)0);
            }
        }

#endregion

#region UInt16

        /// <summary>
        /// Awaits two bytes and decodes them as unsigned in host order.
        /// </summary>
        public static async Task<ushort> ReadUInt16Async(this Stream stream)
        {
            byte[] buf = new byte[2];
            await stream.ReadExactlyAsync(buf, 0, buf.Length);
            return BitConverter.ToUInt16(buf, 0);
        }

        /// <summary>
        /// Writes the two bytes of the ushort, the same layout as the short writer.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, ushort s)
        {
            byte[] buf = BitConverter.GetBytes(s);
            await stream.WriteAsync(buf, 0, buf.Length);
        }

        /// <summary>
        /// Requires tag 2 before the two bytes.
        /// </summary>
        public static async Task<ushort?> ReadNullableUInt16Async(this Stream stream)
        {
            var len = await ReadInt8Async(stream);
            if (len == 2)
            {
                return await ReadUInt16Async(stream);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 2 and two bytes, or a lone 0 for null.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, ushort? s)
        {
            if (s != null)
            {
                await WriteAsync(stream, (byte)2);
                await WriteAsync(stream, s.Value);
            }
            else
            {
                await WriteAsync(stream, (byte)0);
            }
        }

#endregion

#region Int32

        /// <summary>
        /// Awaits four bytes in host order. ReadDecimalAsync and the async paths of EnumSerializer
        /// and Int32Serializer rest on this method.
        /// </summary>
        public static async Task<int> ReadInt32Async(this Stream stream)
        {
            var buf = new byte[4];
            await stream.ReadExactlyAsync(buf, 0, buf.Length);
            return BitConverter.ToInt32(buf, 0);
        }

        /// <summary>
        /// Writes four bytes; WriteAsync(decimal) calls this once for each GetBits word.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, int i)
        {
            var buf = BitConverter.GetBytes(i);
            await stream.WriteAsync(buf, 0, buf.Length);
        }

        /// <summary>
        /// Requires tag 4; for example, 04 05 00 00 00 gives 5 on a little-endian host.
        /// </summary>
        public static async Task<int?> ReadNullableInt32Async(this Stream stream)
        {
            var len = await ReadInt8Async(stream);
            if (len == 4)
            {
                return await ReadInt32Async(stream);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 4 and four bytes, or a lone 0 for null.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, int? i)
        {
            if (i != null)
            {
                await WriteAsync(stream, (byte)4);
                await WriteAsync(stream, i.Value);
            }
            else
            {
                await WriteAsync(stream, (byte)0);
            }
        }

#endregion

#region Int64

        /// <summary>
        /// Awaits eight bytes in host order.
        /// </summary>
        public static async Task<long> ReadInt64Async(this Stream stream)
        {
            var buf = new byte[8];
            await stream.ReadExactlyAsync(buf, 0, buf.Length);
            return BitConverter.ToInt64(buf, 0);
        }

        /// <summary>
        /// Writes the eight BitConverter bytes of the long.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, long l)
        {
            var buf = BitConverter.GetBytes(l);
            await stream.WriteAsync(buf, 0, buf.Length);
        }

        /// <summary>
        /// Requires tag 8 before the eight bytes.
        /// </summary>
        public static async Task<long?> ReadNullableInt64Async(this Stream stream)
        {
            var len = await ReadInt8Async(stream);
            if (len == 8)
            {
                return await ReadInt64Async(stream);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 8 and eight bytes, or a lone 0 for null.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, long? l)
        {
            if (l != null)
            {
                await WriteAsync(stream, (byte)8);
                await WriteAsync(stream, l.Value);
            }
            else
            {
                await WriteAsync(stream, (byte)0);
            }
        }

#endregion

#region UInt32

        /// <summary>
        /// Awaits four bytes and decodes them as unsigned in host order.
        /// </summary>
        public static async Task<uint> ReadUInt32Async(this Stream stream)
        {
            var buf = new byte[4];
            await stream.ReadExactlyAsync(buf, 0, buf.Length);
            return BitConverter.ToUInt32(buf, 0);
        }

        /// <summary>
        /// Writes the four bytes of the uint.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, uint ui)
        {
            var buf = BitConverter.GetBytes(ui);
            await stream.WriteAsync(buf, 0, buf.Length);
        }

        /// <summary>
        /// Requires tag 4 before the four bytes.
        /// </summary>
        public static async Task<uint?> ReadNullableUInt32Async(this Stream stream)
        {
            var len = await ReadInt8Async(stream);
            if (len == 4)
            {
                return await ReadUInt32Async(stream);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 4 and four bytes, or a lone 0 for null.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, uint? ui)
        {
            if (ui != null)
            {
                await WriteAsync(stream, (byte)4);
                await WriteAsync(stream, ui.Value);
            }
            else
            {
                await WriteAsync(stream, (byte)0);
            }
        }

#endregion

#region UInt64

        /// <summary>
        /// Awaits eight bytes and decodes them as unsigned in host order.
        /// </summary>
        public static async Task<ulong> ReadUInt64Async(this Stream stream)
        {
            var buf = new byte[8];
            await stream.ReadExactlyAsync(buf, 0, buf.Length);
            return BitConverter.ToUInt64(buf, 0);
        }

        /// <summary>
        /// Writes the eight bytes of the ulong.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, ulong ul)
        {
            var buf = BitConverter.GetBytes(ul);
            await stream.WriteAsync(buf, 0, buf.Length);
        }

        /// <summary>
        /// Requires tag 8 before the eight bytes.
        /// </summary>
        public static async Task<ulong?> ReadNullableUInt64Async(this Stream stream)
        {
            var len = await ReadInt8Async(stream);
            if (len == 8)
            {
                return await ReadUInt64Async(stream);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 8 and eight bytes, or a lone 0 for null.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, ulong? ul)
        {
            if (ul != null)
            {
                await WriteAsync(stream, (byte)8);
                await WriteAsync(stream, ul.Value);
            }
            else
            {
                await WriteAsync(stream, (byte)0);
            }
        }

#endregion

#region Float

        /// <summary>
        /// Awaits four bytes and reinterprets them as a float, bit for bit.
        /// </summary>
        public static async Task<float> ReadFloatAsync(this Stream stream)
        {
            var buf = new byte[4];
            await stream.ReadExactlyAsync(buf, 0, buf.Length);
            return BitConverter.ToSingle(buf, 0);
        }

        /// <summary>
        /// Writes the float's four raw bytes.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, float f)
        {
            var buf = BitConverter.GetBytes(f);
            await stream.WriteAsync(buf, 0, buf.Length);
        }

        /// <summary>
        /// Requires tag 4 before the four float bytes.
        /// </summary>
        public static async Task<float?> ReadNullableFloatAsync(this Stream stream)
        {
            var len = await ReadInt8Async(stream);
            if (len == 4)
            {
                return await ReadFloatAsync(stream);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 4 and four bytes, or a lone 0 for null.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, float? f)
        {
            if (f != null)
            {
                await WriteAsync(stream, (byte)4);
                await WriteAsync(stream, f.Value);
            }
            else
            {
                await WriteAsync(stream, (byte)0);
            }
        }

#endregion

#region Double

        /// <summary>
        /// Awaits eight bytes and reinterprets them as a double, bit for bit.
        /// </summary>
        public static async Task<double> ReadDoubleAsync(this Stream stream)
        {
            var buf = new byte[8];
            await stream.ReadExactlyAsync(buf, 0, buf.Length);
            return BitConverter.ToDouble(buf, 0);
        }

        /// <summary>
        /// Writes the double's eight raw bytes.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, double d)
        {
            var buf = BitConverter.GetBytes(d);
            await stream.WriteAsync(buf, 0, buf.Length);
        }

        /// <summary>
        /// Requires tag 8 before the eight double bytes.
        /// </summary>
        public static async Task<double?> ReadNullableDoubleAsync(this Stream stream)
        {
            var len = await ReadInt8Async(stream);
            if (len == 8)
            {
                return await ReadDoubleAsync(stream);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 8 and eight bytes, or a lone 0 for null.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, double? d)
        {
            if (d != null)
            {
                await WriteAsync(stream, (byte)8);
                await WriteAsync(stream, d.Value);
            }
            else
            {
                await WriteAsync(stream, (byte)0);
            }
        }

#endregion

#region Decimal

        /// <summary>
        /// Awaits the four Int32 reads in turn, filling bits in GetBits order (low, middle, high,
        /// flags). The decimal(int[]) constructor then checks the flags word.
        /// </summary>
        public static async Task<decimal> ReadDecimalAsync(this Stream stream)
        {
            var bits = new int[4];
            for (int i = 0; i < 4; i++)
            {
                bits[i] = await ReadInt32Async(stream);
            }
            return new decimal(bits);
        }

        /// <summary>
        /// Awaits each of the four GetBits words in order, so the 16 bytes match the synchronous
        /// writer's output.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, decimal d)
        {
            var bits = decimal.GetBits(d);
            foreach (var bit in bits)
            {
                await WriteAsync(stream, bit);
            }
        }

        /// <summary>
        /// Requires tag 16 before the four Int32 words.
        /// </summary>
        public static async Task<decimal?> ReadNullableDecimalAsync(this Stream stream)
        {
            var len = await ReadInt8Async(stream);
            if (len == 16)
            {
                return await ReadDecimalAsync(stream);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 16 and the 16 decimal bytes, or a lone 0 for null.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, decimal? d)
        {
            if (d != null)
            {
                await WriteAsync(stream, (byte)16);
                await WriteAsync(stream, d.Value);
            }
            else
            {
                await WriteAsync(stream, (byte)0);
            }
        }

#endregion

#region String

        /// <summary>
        /// Reads an Int16 byte count (0 gives empty, negative gives null) and then that many UTF-8
        /// bytes, like ReadString.
        /// </summary>
        public static async Task<string> ReadStringAsync(this Stream stream)
        {
            var length = await ReadInt16Async(stream);
            if (length == 0)
            {
                return string.Empty;
            }
            if (length < 0)
            {
                return null;
            }
            var buf = new byte[length];
            await stream.ReadExactlyAsync(buf, 0, length);
            return Encoding.UTF8.GetString(buf);
        }

        /// <summary>
        /// Consumes all fixedLength bytes and decodes up to the first zero byte, like the
        /// synchronous fixed-length reader.
        /// </summary>
        public static async Task<string> ReadStringAsync(this Stream stream, int fixedLength)
        {
            var buf = new byte[fixedLength];
            await stream.ReadExactlyAsync(buf, 0, fixedLength);
            int length;
            for (length = 0; length < fixedLength; length++)
            {
                if (buf[length] == '\0')
                {
                    break;
                }
            }
            if (length == 0)
            {
                return string.Empty;
            }
            return Encoding.UTF8.GetString(buf, 0, length);
        }

        /// <summary>
        /// Writes -1 for null, or else the Int16 count and the UTF-8 bytes. The checked cast runs
        /// before the first awaited write, so text over 32767 bytes throws with nothing written.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, string s)
        {
            if (s == null)
            {
                await WriteAsync(stream, (short)-1);
                return;
            }
            var buf = Encoding.UTF8.GetBytes(s);
            await WriteAsync(stream, checked((short)buf.Length));
            await stream.WriteAsync(buf, 0, buf.Length);
            return;
        }

        /// <summary>
        /// Pads with zeros or cuts to exactly fixedLength bytes, like the synchronous overload,
        /// then writes the whole buffer in one call; fixedLength must be at least 1.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, string s, int fixedLength)
        {
            var buf = new byte[fixedLength];
            buf[0] = 0;
            if (!string.IsNullOrEmpty(s))
            {
                var sbuf = Encoding.UTF8.GetBytes(s);
                if (sbuf.Length > fixedLength)
                {
                    Array.Copy(sbuf, 0, buf, 0, fixedLength);
                }
                else
                {
                    Array.Copy(sbuf, 0, buf, 0, sbuf.Length);
                    if (sbuf.Length < fixedLength)
                    {
                        buf[sbuf.Length] = 0;
                    }
                }
            }
            await stream.WriteAsync(buf, 0, fixedLength);
        }

#endregion

#region Bytes

        /// <summary>
        /// Reads an Int16 count, where 0 gives an empty array and a negative count gives null, and
        /// then awaits that many bytes.
        /// </summary>
        public static async Task<byte[]> ReadBytesAsync(this Stream stream)
        {
            var length = await ReadInt16Async(stream);
            if (length == 0)
            {
                return new byte[0];
            }
            if (length < 0)
            {
                return null;
            }
            var buf = new byte[length];
            await stream.ReadExactlyAsync(buf, 0, length);
            return buf;
        }

        /// <summary>
        /// Writes -1 for null, or else the count and, when it is nonzero, the bytes. The checked
        /// cast rejects arrays over 32767 bytes.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, byte[] bytes)
        {
            if (bytes == null)
            {
                await WriteAsync(stream, (short)-1);
                return;
            }
            var length = checked((short)bytes.Length);
            await WriteAsync(stream, length);
            if (length > 0)
            {
                await stream.WriteAsync(bytes, 0, length);
            }
            return;
        }

#endregion

#region Boolean

        /// <summary>
        /// Awaits one byte; any nonzero value reads as true.
        /// </summary>
        public static async Task<bool> ReadBoolAsync(this Stream stream)
        {
            var buf = new byte[1];
            await stream.ReadExactlyAsync(buf, 0, buf.Length);
            return BitConverter.ToBoolean(buf, 0);
        }

        /// <summary>
        /// Writes 1 for true and 0 for false.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, bool b)
        {
            var buf = BitConverter.GetBytes(b);
            await stream.WriteAsync(buf, 0, buf.Length);
        }

        /// <summary>
        /// Requires tag 1 before the flag byte.
        /// </summary>
        public static async Task<bool?> ReadNullableBoolAsync(this Stream stream)
        {
            var len = await ReadInt8Async(stream);
            if (len == 1)
            {
                return await ReadBoolAsync(stream);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 1 and the flag byte, or a lone 0 for null.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, bool? b)
        {
            if (b != null)
            {
                await WriteAsync(stream, (byte)1);
                await WriteAsync(stream, b.Value);
            }
            else
            {
                await WriteAsync(stream, (byte)0);
            }
        }

#endregion

#region DateTime

        /// <summary>
        /// Awaits eight bytes and converts them from an OLE Automation date, so the result's Kind
        /// is Unspecified.
        /// </summary>
        public static async Task<DateTime> ReadDateTimeAsync(this Stream stream)
        {
            var buf = new byte[8];
            await stream.ReadExactlyAsync(buf, 0, buf.Length);
            return DateTime.FromOADate(BitConverter.ToDouble(buf, 0));
        }

        /// <summary>
        /// Stores ToOADate's double, which drops the Kind and anything finer than a millisecond.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, DateTime datetime)
        {
            var buf = BitConverter.GetBytes(datetime.ToOADate());
            await stream.WriteAsync(buf, 0, buf.Length);
        }

        /// <summary>
        /// Requires tag 8 before the eight date bytes.
        /// </summary>
        public static async Task<DateTime?> ReadNullableDateTimeAsync(this Stream stream)
        {
            var len = await ReadInt8Async(stream);
            if (len == 8)
            {
                return await ReadDateTimeAsync(stream);
            }
            return null;
        }

        /// <summary>
        /// Writes tag 8 and the eight-byte date, or a lone 0 for null.
        /// </summary>
        public static async Task WriteAsync(this Stream stream, DateTime? datetime)
        {
            if (datetime != null)
            {
                await WriteAsync(stream, (byte)8);
                await WriteAsync(stream, datetime.Value);
            }
            else
            {
                await WriteAsync(stream, (byte)0);
            }
        }

#endregion

#region Object

        /// <summary>
        /// Async form of Read&lt;T&gt;: the OnLoadAsync result is awaited before the cast to T, and
        /// unsupported types throw SerializationException.
        /// </summary>
        public static async Task<T> ReadAsync<T>(this Stream stream)
        {
            var type = typeof(T);
            if (ObjectSerializer.TryBuild(type, out var serializer))
            {
                return (T)await serializer.OnLoadAsync(stream);
            }

            throw new SerializationException(typeof(T).ToString());
        }

        /// <summary>
        /// Like Write&lt;T&gt;, writes nothing for a type TryBuild cannot handle.
        /// </summary>
        public static async Task WriteAsync<T>(this Stream stream, T obj)
        {
            var type = typeof(T);
            if (ObjectSerializer.TryBuild(type, out var serializer))
            {
                await serializer.OnSaveAsync(stream, obj);
            }
        }

        /// <summary>
        /// Base class for the per-type encoders TryBuild hands out. Each subclass supplies matching
        /// load and save methods, and FieldSerializer reads Nullable to decide whether a field gets
        /// a one-byte presence flag ahead of its value.
        /// </summary>
        private abstract class Serializer
        {
            /// <summary>
            /// Set by TryBuild and the primitive table for the nullable primitives, for arrays and
            /// for reference types. It stays false for plain value types, enums, string and byte[].
            /// </summary>
            public bool Nullable
            {
                get;
                set;
            }

            /// <summary>
            /// Turns a non-null field value into the form OnSave expects. FieldSerializer calls it
            /// only for Nullable serializers, and the default returns the value unchanged.
            /// </summary>
            public virtual object Strip(object source)
            {
                return source;
            }

            /// <summary>
            /// Reads one bare value; any presence flag before it is FieldSerializer's job.
            /// </summary>
            public abstract object OnLoad(Stream stream);

            public abstract Task<object> OnLoadAsync(Stream stream);

            /// <summary>
            /// Writes one bare value; obj arrives boxed and is cast back by each subclass.
            /// </summary>
            public abstract void OnSave(Stream stream, object obj);

            public abstract Task OnSaveAsync(Stream stream, object obj);
        }

        /// <summary>
        /// Stores any enum as its value converted to a four-byte Int32 and rebuilds it with
        /// Enum.ToObject for the saved enum type. An enum value that does not fit in an int makes
        /// Convert.ToInt32 throw OverflowException.
        /// </summary>
        private sealed class EnumSerializer : Serializer
        {
            /// <summary>
            /// The type Enum.ToObject converts back to; TryBuild creates a new EnumSerializer on
            /// each call for an enum type.
            /// </summary>
            private readonly Type _EnumType;

            public EnumSerializer(Type enumType)
            {
                this._EnumType = enumType;
            }

            /// <summary>
            /// Returns the number as an int; OnSave converts it again, which leaves an int
            /// unchanged.
            /// </summary>
            public override object Strip(object source)
            {
                return Convert.ToInt32(source);
            }

            /// <summary>
            /// Enum.ToObject accepts numbers that match no named member, so any stored Int32 loads.
            /// </summary>
            public override object OnLoad(Stream stream)
            {
                return Enum.ToObject(_EnumType, stream.ReadInt32());
            }

            public override async Task<object> OnLoadAsync(Stream stream)
            {
                return Enum.ToObject(_EnumType, await stream.ReadInt32Async());
            }

            public override void OnSave(Stream stream, object obj)
            {
                stream.Write(Convert.ToInt32(obj));
            }

            public override async Task OnSaveAsync(Stream stream, object obj)
            {
                await stream.WriteAsync(Convert.ToInt32(obj));
            }
        }

        /// <summary>
        /// This class and the numeric, decimal, bool and DateTime serializers below share one
        /// pattern. OnLoad and OnSave delegate to the matching typed extension method, and one
        /// class serves both the T and T? table entries, which differ only by Nullable.
        /// </summary>
        private sealed class ByteSerializer : Serializer
        {
            public override object Strip(object source)
            {
                // Unboxes through byte? and reboxes the plain byte. A null would throw here, but
                // FieldSerializer calls Strip only for non-null values.
                return ((Byte?)source).Value;
            }

            public override object OnLoad(Stream stream)
            {
                return stream.ReadInt8();
            }

            public override async Task<object> OnLoadAsync(Stream stream)
            {
                return await stream.ReadInt8Async();
            }

            public override void OnSave(Stream stream, object obj)
            {
                // The cast unboxes obj, so obj must be a boxed byte; a boxed int holding the same
                // number would throw InvalidCastException.
                stream.Write((Byte)obj);
            }

            public override async Task OnSaveAsync(Stream stream, object obj)
            {
                await stream.WriteAsync((Byte)obj);
            }
        }

        /// <summary>
        /// Handles short and short? fields with the two-byte host-order layout.
        /// </summary>
        private sealed class Int16Serializer : Serializer
        {
            public override object Strip(object source)
            {
                return ((Int16?)source).Value;
            }

            public override object OnLoad(Stream stream)
            {
                return stream.ReadInt16();
            }

            public override async Task<object> OnLoadAsync(Stream stream)
            {
                return await stream.ReadInt16Async();
            }

            public override void OnSave(Stream stream, object obj)
            {
                stream.Write((Int16)obj);
            }

            public override async Task OnSaveAsync(Stream stream, object obj)
            {
                await stream.WriteAsync((Int16)obj);
            }
        }

        /// <summary>
        /// Handles int and int? fields with the four-byte layout; the enum serializer writes the
        /// same bytes.
        /// </summary>
        private sealed class Int32Serializer : Serializer
        {
            public override object Strip(object source)
            {
                return ((Int32?)source).Value;
            }

            public override object OnLoad(Stream stream)
            {
                return stream.ReadInt32();
            }

            public override async Task<object> OnLoadAsync(Stream stream)
            {
                return await stream.ReadInt32Async();
            }

            public override void OnSave(Stream stream, object obj)
            {
                stream.Write((Int32)obj);
            }

            public override async Task OnSaveAsync(Stream stream, object obj)
            {
                await stream.WriteAsync((Int32)obj);
            }
        }

        /// <summary>
        /// Handles uint and uint? fields with four bytes.
        /// </summary>
        private sealed class UInt32Serializer : Serializer
        {
            public override object Strip(object source)
            {
                return ((UInt32?)source).Value;
            }

            public override object OnLoad(Stream stream)
            {
                return stream.ReadUInt32();
            }

            public override async Task<object> OnLoadAsync(Stream stream)
            {
                return await stream.ReadUInt32Async();
            }

            public override void OnSave(Stream stream, object obj)
            {
                stream.Write((UInt32)obj);
            }

            public override async Task OnSaveAsync(Stream stream, object obj)
            {
                await stream.WriteAsync((UInt32)obj);
            }
        }

        /// <summary>
        /// Handles long and long? fields with eight bytes.
        /// </summary>
        private sealed class Int64Serializer : Serializer
        {
            public override object Strip(object source)
            {
                return ((Int64?)source).Value;
            }

            public override object OnLoad(Stream stream)
            {
                return stream.ReadInt64();
            }

            public override async Task<object> OnLoadAsync(Stream stream)
            {
                return await stream.ReadInt64Async();
            }

            public override void OnSave(Stream stream, object obj)
            {
                stream.Write((Int64)obj);
            }

            public override async Task OnSaveAsync(Stream stream, object obj)
            {
                await stream.WriteAsync((Int64)obj);
            }
        }

        /// <summary>
        /// Handles ulong and ulong? fields with eight bytes.
        /// </summary>
        private sealed class UInt64Serializer : Serializer
        {
            public override object Strip(object source)
            {
                return ((UInt64?)source).Value;
            }

            public override object OnLoad(Stream stream)
            {
                return stream.ReadUInt64();
            }

            public override async Task<object> OnLoadAsync(Stream stream)
            {
                return await stream.ReadUInt64Async();
            }

            public override void OnSave(Stream stream, object obj)
            {
                stream.Write((UInt64)obj);
            }

            public override async Task OnSaveAsync(Stream stream, object obj)
            {
                await stream.WriteAsync((UInt64)obj);
            }
        }

        /// <summary>
        /// Handles double and double? fields as eight raw IEEE 754 bytes.
        /// </summary>
        private sealed class DoubleSerializer : Serializer
        {
            public override object Strip(object source)
            {
                return ((Double?)source).Value;
            }

            public override object OnLoad(Stream stream)
            {
                return stream.ReadDouble();
            }

            public override async Task<object> OnLoadAsync(Stream stream)
            {
                return await stream.ReadDoubleAsync();
            }

            public override void OnSave(Stream stream, object obj)
            {
                stream.Write((Double)obj);
            }

            public override async Task OnSaveAsync(Stream stream, object obj)
            {
                await stream.WriteAsync((Double)obj);
            }
        }

        /// <summary>
        /// Handles float (Single) and float? fields as four raw bytes.
        /// </summary>
        private sealed class FloatSerializer : Serializer
        {
            public override object Strip(object source)
            {
                return ((Single?)source).Value;
            }

            public override object OnLoad(Stream stream)
            {
                return stream.ReadFloat();
            }

            public override async Task<object> OnLoadAsync(Stream stream)
            {
                return await stream.ReadFloatAsync();
            }

            public override void OnSave(Stream stream, object obj)
            {
                stream.Write((Single)obj);
            }

            public override async Task OnSaveAsync(Stream stream, object obj)
            {
                await stream.WriteAsync((Single)obj);
            }
        }

        /// <summary>
        /// Handles decimal and decimal? fields as the four GetBits words, 16 bytes in all.
        /// </summary>
        private sealed class DecimalSerializer : Serializer
        {
            public override object Strip(object source)
            {
                return ((Decimal?)source).Value;
            }

            public override object OnLoad(Stream stream)
            {
                return stream.ReadDecimal();
            }

            public override async Task<object> OnLoadAsync(Stream stream)
            {
                return await stream.ReadDecimalAsync();
            }

            public override void OnSave(Stream stream, object obj)
            {
                stream.Write((Decimal)obj);
            }

            public override async Task OnSaveAsync(Stream stream, object obj)
            {
                await stream.WriteAsync((Decimal)obj);
            }
        }

        /// <summary>
        /// Uses the length-prefixed string form, where null is count -1, so string fields need no
        /// presence flag. This serializer keeps Nullable false and the default Strip.
        /// </summary>
        private sealed class StringSerializer : Serializer
        {
            public override object OnLoad(Stream stream)
            {
                return stream.ReadString();
            }

            public override async Task<object> OnLoadAsync(Stream stream)
            {
                return await stream.ReadStringAsync();
            }

            public override void OnSave(Stream stream, object obj)
            {
                stream.Write((String)obj);
            }

            public override async Task OnSaveAsync(Stream stream, object obj)
            {
                await stream.WriteAsync((String)obj);
            }
        }

        /// <summary>
        /// Handles bool and bool? fields as one byte.
        /// </summary>
        private sealed class BooleanSerializer : Serializer
        {
            public override object Strip(object source)
            {
                return ((Boolean?)source).Value;
            }

            public override object OnLoad(Stream stream)
            {
                return stream.ReadBool();
            }

            public override async Task<object> OnLoadAsync(Stream stream)
            {
                return await stream.ReadBoolAsync();
            }

            public override void OnSave(Stream stream, object obj)
            {
                stream.Write((Boolean)obj);
            }

            public override async Task OnSaveAsync(Stream stream, object obj)
            {
                await stream.WriteAsync((Boolean)obj);
            }
        }

        /// <summary>
        /// Stores DateTime fields through their OLE Automation double, so they lose their Kind and
        /// any ticks finer than a millisecond.
        /// </summary>
        private sealed class DateTimeSerializer : Serializer
        {
            public override object Strip(object source)
            {
                return ((DateTime?)source).Value;
            }

            public override object OnLoad(Stream stream)
            {
                return stream.ReadDateTime();
            }

            public override async Task<object> OnLoadAsync(Stream stream)
            {
                return await stream.ReadDateTimeAsync();
            }

            public override void OnSave(Stream stream, object obj)
            {
                stream.Write((DateTime)obj);
            }

            public override async Task OnSaveAsync(Stream stream, object obj)
            {
                await stream.WriteAsync((DateTime)obj);
            }
        }

        /// <summary>
        /// Stores byte[] with an Int16 count and the raw bytes but no null marker: null is saved as
        /// count 0 and loads back as an empty array. The primitive table maps byte[] here, so
        /// byte[] fields never use ArraySerializer.
        /// </summary>
        private sealed class BytesSerializer : Serializer
        {
            /// <summary>
            /// Allocates the array before reading and fills it only when the count is positive, so
            /// count 0 gives an empty array.
            /// </summary>
            public override object OnLoad(Stream stream)
            {
                var length = stream.ReadInt16();
                var buf = new byte[length];
                if (length > 0)
                {
                    stream.ReadExactly(buf, 0, length);
                }
                return buf;
            }

            public override async Task<object> OnLoadAsync(Stream stream)
            {
                var length = stream.ReadInt16();
                var buf = new byte[length];
                if (length > 0)
                {
                    await stream.ReadExactlyAsync(buf, 0, length);
                }
                return buf;
            }

            public override void OnSave(Stream stream, object obj)
            {
                var bytes = (byte[])obj;
                // The null-conditional turns a null array into length 0. The checked cast below
                // throws OverflowException for arrays over 32767 bytes before anything is written.
                var length = bytes?.Length ?? 0;
                stream.Write(checked((short)length));
                if (length > 0)
                {
                    stream.Write(bytes, 0, length);
                }
            }

            public override async Task OnSaveAsync(Stream stream, object obj)
            {
                var bytes = (byte[])obj;
                var length = bytes?.Length ?? 0;
                await stream.WriteAsync(checked((short)length));
                if (length > 0)
                {
                    await stream.WriteAsync(bytes, 0, length);
                }
            }
        }

        /// <summary>
        /// Writes T[] as an Int16 element count followed by each element through the element type's
        /// serializer. No element gets a presence flag, even when that serializer is Nullable.
        /// </summary>
        private sealed class ArraySerializer : Serializer
        {
            /// <summary>
            /// Passed to Array.CreateInstance, so a load produces an array of the right runtime
            /// element type.
            /// </summary>
            private readonly Type _ElementType;

            /// <summary>
            /// Built by TryBuild for the element type and reused for every element.
            /// </summary>
            private readonly Serializer _ElementSerializer;

            public ArraySerializer(Type elementType, Serializer elementSerializer)
            {
                this._ElementType = elementType;
                this._ElementSerializer = elementSerializer;
            }

            /// <summary>
            /// Reads the count and then that many elements in index order. Example on a
            /// little-endian host: int[] {1, 2} is 02 00, then 01 00 00 00 and 02 00 00 00.
            /// </summary>
            public override object OnLoad(Stream stream)
            {
                var length = stream.ReadInt16();
                var array = Array.CreateInstance(_ElementType, length);
                if (length > 0)
                {
                    for (int i = 0; i < length; i++)
                    {
                        array.SetValue(_ElementSerializer.OnLoad(stream), i);
                    }
                }
                return array;
            }

            public override async Task<object> OnLoadAsync(Stream stream)
            {
                var length = await stream.ReadInt16Async();
                var array = Array.CreateInstance(_ElementType, length);
                if (length > 0)
                {
                    for (int i = 0; i < length; i++)
                    {
                        array.SetValue(await _ElementSerializer.OnLoadAsync(stream), i);
                    }
                }
                return array;
            }

            public override void OnSave(Stream stream, object obj)
            {
                var array = (Array)obj;
                // The count is stored as an Int16, so the reader expects at most 32767 elements.
                var length = (short)array.Length;
                stream.Write(length);
                if (length > 0)
                {
                    for (int i = 0; i < length; i++)
                    {
                        _ElementSerializer.OnSave(stream, array.GetValue(i));
                    }
                }
            }

            public override async Task OnSaveAsync(Stream stream, object obj)
            {
                var array = (Array)obj;
                var length = (short)array.Length;
                await stream.WriteAsync(length);
                if (length > 0)
                {
                    for (int i = 0; i < length; i++)
                    {
                        await _ElementSerializer.OnSaveAsync(stream, array.GetValue(i));
                    }
                }
            }
        }

        /// <summary>
        /// Builds and runs a field-by-field encoder for classes and structs. Its TryBuild also
        /// serves as the factory the generic Read and Write methods use for every Serializer.
        /// </summary>
        private sealed class ObjectSerializer : Serializer
        {
            private readonly Type _ObjType;

            /// <summary>
            /// One entry per field, in the order GetFields returned them. The same order drives
            /// saving and loading, and nothing else keeps the two sides aligned.
            /// </summary>
            private readonly FieldSerializer[] _Serializers;

            private ObjectSerializer(Type objType, FieldSerializer[] serializers)
            {
                this._ObjType = objType;
                this._Serializers = serializers;
            }

            public override object OnLoad(Stream stream)
            {
                // GetSafeUninitializedObject runs no constructor and no field initializer, so a
                // field whose presence flag is false keeps zero or null. For a struct this is a
                // box, and FieldInfo.SetValue updates that box, which is what is returned.
                var obj = FormatterServices.GetSafeUninitializedObject(_ObjType);

                foreach (var serializer in _Serializers)
                {
                    serializer.Load(stream, obj);
                }
                return obj;
            }

            public override async Task<object> OnLoadAsync(Stream stream)
            {
                var obj = FormatterServices.GetSafeUninitializedObject(_ObjType);

                foreach (var serializer in _Serializers)
                {
                    await serializer.LoadAsync(stream, obj);
                }
                return obj;
            }

            /// <summary>
            /// Writes every field in the same order OnLoad reads them; the object itself gets no
            /// header.
            /// </summary>
            public override void OnSave(Stream stream, object obj)
            {
                foreach (var serializer in _Serializers)
                {
                    serializer.Save(stream, obj);
                }
            }

            public override async Task OnSaveAsync(Stream stream, object obj)
            {
                foreach (var serializer in _Serializers)
                {
                    await serializer.SaveAsync(stream, obj);
                }
            }

            /// <summary>
            /// Picks a serializer for objType in this order: the shared primitive table, then
            /// enums, then arrays (built from the element type), then a reflected field list for
            /// any other type. Returns false when the element type or any field type cannot be
            /// handled, so one unsupported field rejects the whole type.
            /// </summary>
            public static bool TryBuild(Type objType, out Serializer serializer)
            {
                if (_PrimativeSerializers.ContainsKey(objType))
                {
                    // Table entries are shared instances handed to every caller.
                    serializer = _PrimativeSerializers[objType];
                    return true;
                }
                else if (objType.IsEnum)
                {
                    serializer = new EnumSerializer(objType);
                    return true;
                }

                // byte[] never reaches this point because the table matched it first. Other arrays
                // are marked Nullable, so a null array field is written as its false flag alone.
                if (objType.IsArray)
                {
                    var elementType = objType.GetElementType();
                    if (TryBuild(elementType, out var elementSerializer))
                    {
                        serializer = new ArraySerializer(elementType, elementSerializer) { Nullable = true };
                        return true;
                    }
                    else
                    {
                        serializer = null;
                        return false;
                    }
                }

                // Locks on the in-progress dictionary. Monitor locks are re-entrant, so the
                // recursive TryBuild calls for field types on the same thread pass through while
                // other threads wait.
                lock (_ObjectSerializers)
                {
                    // A hit means objType is still being built higher up this call chain, as with
                    // a class that has a field of its own type. The unfinished serializer is
                    // returned so the field shares it instead of recursing without end.
                    if (_ObjectSerializers.ContainsKey(objType))
                    {
                        serializer = _ObjectSerializers[objType];
                        return true;
                    }

                    // Takes public and non-public instance fields, which include
                    // compiler-generated backing fields of auto-properties; static fields are left
                    // out.
                    var fields = objType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.SetField | BindingFlags.GetField);
                    var serializers = new FieldSerializer[fields.Length];
                    var failFields = new List<FieldInfo>();
                    // Reference types get a presence flag when they appear as fields; structs do
                    // not.
                    var built = new ObjectSerializer(objType, serializers) { Nullable = !objType.IsValueType };
                    // Registered before the field loop so that a field of this same type, whether
                    // direct or through other types, finds it.
                    _ObjectSerializers[objType] = built;
                    for (int i = 0; i < fields.Length; i++)
                    {
                        var f = fields[i];
                        var ft = f.FieldType;
                        // Nested class and struct fields recurse here and are inlined field by field.
                        // No type marker or length is written for them; a class field has a presence flag.
                        if (TryBuild(ft, out var fieldSerializer))
                        {
                            serializers[i] = new FieldSerializer
                            {
                                Field = f,
                                Serializer = fieldSerializer
                            };
                        }
                        else
                        {
                            failFields.Add(f);
                        }
                    }
                    // Removed again whether or not the build worked, so the dictionary holds only
                    // types whose build is still running, and each top-level call reflects over
                    // the type afresh.
                    _ObjectSerializers.Remove(objType);
                    // A failed field leaves a null slot in serializers, so only a build with no
                    // failures is returned.
                    if (failFields.Count == 0)
                    {
                        serializer = built;
                        return true;
                    }
                    else
                    {
                        serializer = null;
                        return false;
                    }
                }
            }

            /// <summary>
            /// Shared serializers for the directly supported types. The nullable entries reuse the
            /// same classes with Nullable set, so an int? field holding 7 is written as flag 01 and
            /// then 07 00 00 00 on a little-endian host, not with the size tag Write(int?) uses.
            /// Types missing from this table fall through to the enum, array or reflected path.
            /// </summary>
            private static readonly Dictionary<Type, Serializer> _PrimativeSerializers = new Dictionary<Type, Serializer>
            {
                { typeof(byte), new ByteSerializer() },
                { typeof(short), new Int16Serializer() },
                { typeof(int), new Int32Serializer() },
                { typeof(uint), new UInt32Serializer() },
                { typeof(long), new Int64Serializer() },
                { typeof(ulong), new UInt64Serializer() },
                { typeof(double), new DoubleSerializer() },
                { typeof(float), new FloatSerializer() },
                { typeof(decimal), new DecimalSerializer() },
                { typeof(string), new StringSerializer() },
                { typeof(DateTime), new DateTimeSerializer() },
                { typeof(bool), new BooleanSerializer() },
                { typeof(byte[]), new BytesSerializer() },

                { typeof(byte?), new ByteSerializer { Nullable = true } },
                { typeof(short?), new Int16Serializer { Nullable = true } },
                { typeof(int?), new Int32Serializer { Nullable = true } },
                { typeof(uint?), new UInt32Serializer { Nullable = true } },
                { typeof(long?), new Int64Serializer { Nullable = true } },
                { typeof(ulong?), new UInt64Serializer { Nullable = true } },
                { typeof(double?), new DoubleSerializer { Nullable = true } },
                { typeof(float?), new FloatSerializer { Nullable = true } },
                { typeof(decimal?), new DecimalSerializer { Nullable = true } },
                { typeof(DateTime?), new DateTimeSerializer { Nullable = true } },
                { typeof(bool?), new BooleanSerializer { Nullable = true } }
            };

            /// <summary>
            /// Types whose field serializers are being built right now; guarded by locking on this
            /// dictionary.
            /// </summary>
            private static readonly Dictionary<Type, ObjectSerializer> _ObjectSerializers = new Dictionary<Type, ObjectSerializer>();
        }

        /// <summary>
        /// Ties one field to its Serializer and adds the presence flag when that serializer is
        /// Nullable: a bool true followed by the value, or a bool false alone for null.
        /// </summary>
        private sealed class FieldSerializer
        {
            public FieldInfo Field { get; set; }

            public Serializer Serializer { get; set; }

            /// <summary>
            /// Writes the presence flag as a one-byte bool, where true means a value follows;
            /// writes nothing when the serializer is not Nullable.
            /// </summary>
            private void SavePrefix(Stream stream, bool isNull)
            {
                if (Serializer.Nullable)
                {
                    stream.Write(!isNull);
                }
            }

            private async Task SavePrefixAsync(Stream stream, bool isNull)
            {
                if (Serializer.Nullable)
                {
                    await stream.WriteAsync(!isNull);
                }
            }

            /// <summary>
            /// Reads the flag only for Nullable serializers. When it is false the field is not
            /// assigned and keeps the null or zero of the uninitialized object.
            /// </summary>
            public void Load(Stream stream, object target)
            {
                if (Serializer.Nullable)
                {
                    var notnull = stream.ReadBool();
                    if (notnull)
                    {
                        Field.SetValue(target, Serializer.OnLoad(stream));
                    }
                }
                else
                {
                    // Non-nullable serializers always yield a value, which SetValue stores. For an
                    // enum field, the Enum.ToObject result already has the field's type.
                    Field.SetValue(target, Serializer.OnLoad(stream));
                }
            }

            /// <summary>
            /// Async form of Load; the flag is awaited before the value, so the bytes are consumed
            /// in the same order.
            /// </summary>
            public async Task LoadAsync(Stream stream, object target)
            {
                if (Serializer.Nullable)
                {
                    var notnull = await stream.ReadBoolAsync();
                    if (notnull)
                    {
                        Field.SetValue(target, await Serializer.OnLoadAsync(stream));
                    }
                }
                else
                {
                    Field.SetValue(target, await Serializer.OnLoadAsync(stream));
                }
            }

            public void Save(Stream stream, object target)
            {
                // For a value-type field, GetValue returns a boxed copy. For an int? field it
                // returns either a boxed int or null, which is why the null check below works for
                // nullable primitives.
                var value = Field.GetValue(target);
                if (Serializer.Nullable)
                {
                    if (value != null)
                    {
                        SavePrefix(stream, false);
                        // Strip runs only here, after the null check, so the primitive Strip casts
                        // never see null.
                        Serializer.OnSave(stream, Serializer.Strip(value));
                    }
                    else
                    {
                        SavePrefix(stream, true);
                    }
                }
                else
                {
                    // No flag is written; a string field that may be null relies on the string
                    // serializer's own -1 count.
                    Serializer.OnSave(stream, value);
                }
            }

            /// <summary>
            /// Async form of Save with the same flag-then-value layout, awaiting each write in
            /// order.
            /// </summary>
            public async Task SaveAsync(Stream stream, object source)
            {
                var value = Field.GetValue(source);
                if (Serializer.Nullable)
                {
                    if (value != null)
                    {
                        await SavePrefixAsync(stream, false);
                        await Serializer.OnSaveAsync(stream, Serializer.Strip(value));
                    }
                    else
                    {
                        await SavePrefixAsync(stream, true);
                    }
                }
                else
                {
                    await Serializer.OnSaveAsync(stream, value);
                }
            }
        }
#endregion

#endregion
    }
}
