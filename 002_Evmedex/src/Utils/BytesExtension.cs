/*
 * Byte-array helpers: hex dumping, a packed text encoding that stores 6 bits per character using
 * the 64-character Bits table, its decoder, and resizing an array by truncating or repeating it.
 * The encoder walks the bytes with a bit offset of 0, 2 or 4 plus a carry of leftover low bits.
 * The decoder reverses this with pending-bit counts of 0, 6, 4 and 2. Both map between characters
 * and 6-bit values through the same table, which is in ascending character order.
 */
using System;
using System.Text;


namespace Evmedex.Utils
{
    /// <summary>
    /// 对二进制数组的操作
    /// </summary>
    public static class BytesExtension
    {
        /// <summary>
        /// A character's index is its 6-bit value. The order matters because
        /// TryParseCompressedString finds indices with Array.BinarySearch, which requires sorted
        /// input.
        /// </summary>
        private static readonly char[] Bits = ".0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz".ToCharArray();

        /// <summary>将二进制数组格式化为以空格分隔的十六进制表达式的字符串。</summary>
        /// <param name="bytes">二进制数组。</param>
        /// <param name="offset">二进制数组的起始位置。</param>
        /// <param name="length">二进制数组的长度。</param>
        /// <returns>格式化后表达式的字符串。</returns>
        public static string ToHexString(this byte[] bytes, int offset, int length)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // Only the array indexer checks bounds, so offset plus length past the end throws.
            // Bytes {0x0A, 0xFF} give "0A FF".
            for (int i = 0; i < length; i++)
            {
                // A separator goes before every byte except the first, so there is no trailing
                // space.
                if (stringBuilder.Length > 0)
                {
                    stringBuilder.Append(' ');
                }
                stringBuilder.Append(bytes[offset + i].ToString("X2"));
            }
            return stringBuilder.ToString();
        }

        /// <summary>将二进制数组格式化为以空格分隔的十六进制表达式的字符串。</summary>
        /// <param name="bytes">二进制数组。</param>
        /// <returns>格式化后表达式的字符串。</returns>
        public static string ToHexString(this byte[] bytes)
        {
            return ToHexString(bytes, 0, bytes.Length);
        }
        /// <summary>根据键值对字符集将0-255的码值序列转换为6位（实际使用64个字符）压缩字符串。</summary>
        /// <param name="bytes">按一个字节（0-255）一位可取值的码值序列。</param>
        /// <returns>6位（实际使用64个字符）压缩字符串。</returns>
        public static string ToCompressedString(this byte[] bytes)
        {
            int bitOffset = 0;
            byte carryForward = 0;
            // Output length is the bit count divided by 6, rounded up: 1 byte gives 2 characters,
            // 2 bytes give 3, and 3 bytes give 4.
            char[] si = new char[(bytes.Length * 8 + 5) / 6];
            int index = 0;
            for (int bi = 0; bi < bytes.Length; bi++)
            {
                byte b = bytes[bi];
                switch (bitOffset)
                {
                    // Offset 0: the top 6 bits make a character and the low 2 bits carry forward.
                    case 0:
                        si[index++] = Bits[b >> 2];
                        bitOffset = 2;
                        carryForward = (byte)(b & 0x3);
                        break;
                    // Offset 2: the 2 carried bits above the high nibble make a character, and the
                    // low 4 bits carry forward.
                    case 2:
                        si[index++] = Bits[(carryForward << 4) | ((b >> 4) & 0xF)];
                        bitOffset = 4;
                        carryForward = (byte)(b & 0xF);
                        break;
                    // Offset 4: the 4 carried bits plus the top 2 bits make one character and the
                    // low 6 bits a second. Every three bytes thus become four characters, and the
                    // state resets.
                    case 4:
                        si[index++] = Bits[(carryForward << 2) | ((b >> 6) & 0x3)];
                        si[index++] = Bits[(byte)(b & 0x3F)];
                        bitOffset = 0;
                        carryForward = 0;
                        break;
                }
            }
            // Leftover bits move to the high end of a final character, zero-padded below. For the
            // single byte 0xFF, the first index is 63 and this final one is 3 shifted left by 4,
            // which is 48.
            if (bitOffset > 0)
            {
                si[index] = Bits[carryForward << (6 - bitOffset)];
            }
            return new string(si);
        }
        /// <summary>尝试解析压缩字符串为原始的二进制数组。</summary>
        /// <param name="str">压缩字符串。</param>
        /// <param name="bytes">原始的二进制数组。</param>
        /// <returns>解析成功时返回<see langword="true" />,否则返回<see langword="false" />,如果解析失败则<paramref name="bytes" />为<see langword="null" />。</returns>
        public static bool TryParseCompressedString(this string str, out byte[] bytes)
        {
            int bitOffset = 0;
            byte carryForward = 0;
            // The buffer holds 6 bits per character, rounded down, as the encoder's padding is
            // under 8 bits. For example, 3 characters give 18/8 = 2 bytes.
            bytes = new byte[str.Length * 6 / 8];
            int bi = 0;
            for (int ci = 0; ci < str.Length; ci++)
            {
                // Any character not in the table fails the whole parse, with bytes set to null.
                int index = Array.BinarySearch(Bits, str[ci]);
                if (index < 0)
                {
                    bytes = null;
                    return false;
                }
                byte b = (byte)index;
                switch (bitOffset)
                {
                    // No pending bits: the 6-bit value is held and 6 bits become pending.
                    case 0:
                        carryForward = (b);
                        bitOffset = 6;
                        break;
                    // 2 pending bits above all 6 new bits complete a byte and clear the state.
                    case 2:
                        bytes[bi++] = ((byte)((carryForward << 6) | b));
                        carryForward = 0;
                        bitOffset = 0;
                        break;
                    // 4 pending bits above the top 4 new bits make a byte, and the low 2 remain
                    // pending.
                    case 4:
                        bytes[bi++] = ((byte)((carryForward << 4) | ((b >> 2) & 0xF)));
                        carryForward = (byte)(b & 0x3);
                        bitOffset = 2;
                        break;
                    // 6 pending bits above the top 2 new bits make a byte, and the low 4 remain
                    // pending.
                    case 6:
                        bytes[bi++] = ((byte)((carryForward << 2) | ((b >> 4) & 0x3)));
                        carryForward = (byte)(b & 0xF);
                        bitOffset = 4;
                        break;
                }
            }
            // Round trip of 0xFF: indices 63 then 48 produce (63 << 2) | 3 = 255, with the 4 zero
            // padding bits left pending. The 1-byte buffer (2 * 6 / 8) is then full, so nothing
            // more is stored.
            if (bitOffset > 0 && bi < bytes.Length)
            {
                // Pending bits are stored only while the buffer has room, so the encoder's padding
                // bits never add an extra byte.
                bytes[bi] = ((byte)(carryForward << (8 - bitOffset)));
            }
            return true;
        }

        /// <summary>将序列安排为特定长度的序列。</summary>
        /// <param name="bytes">原始序列。</param>
        /// <param name="length">目标长度。</param>
        /// <returns>当<paramref name="bytes" />大于等于<paramref name="length" />时返回截取前<paramref name="length" />个元素的新序列；小于<paramref name="length" />时返回重复连接填充后的序列。</returns>
        public static byte[] ArrangeBytes(this byte[] bytes, int length)
        {
            // A new array is returned on every path, even when the lengths already match, so the
            // result never shares storage with the input.
            byte[] buf = new byte[length];
            if (bytes.Length == length)
            {
                Array.Copy(bytes, buf, length);
            }
            else if (bytes.Length > length)
            {
                Array.Copy(bytes, 0, buf, 0, length);
            }
            else
            {
                // Shorter input repeats from its start until the buffer is full: {1,2,3} arranged
                // to length 7 gives {1,2,3,1,2,3,1}.
                int offset = 0;
                int len = bytes.Length;
                // An empty input leaves the buffer filled with zeros.
                while (offset < length && len > 0)
                {
                    int j = len;
                    // The last copy is cut down to the space left in the buffer.
                    if (length - offset < j)
                    {
                        j = length - offset;
                    }
                    Array.Copy(bytes, 0, buf, offset, j);
                    offset += j;
                }
            }
            return buf;
        }
    }
}
