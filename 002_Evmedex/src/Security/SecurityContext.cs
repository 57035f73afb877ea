/*
 * Provides keyed password hashing and AES encryption for strings and byte payloads, all keyed from
 * _MajorKey, along with a URL-friendly Base64 variant and length-prefixed
 * BinaryReader/BinaryWriter helpers. Encrypt and Decrypt put a per-call IV in front of the cipher
 * text and use standard Base64. EncryptPassword and DecryptPassword instead derive the IV from the
 * lowercased user name and encode with ToSafeBase64String and FromSafeBase64String. HashPassword
 * chains two HMAC-SHA256 passes, first over the user name and then over the password. Each
 * encrypt/decrypt pair must agree on key, IV source and text encoding for a round trip to succeed.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using Evmedex.Utils;

namespace Evmedex.Security
{
    /// <summary>
    /// 安全上下文器。
    /// </summary>
    internal static class SecurityContext
    {
        private const String DefaultMajorKey = "<major-key>";

        /// <summary>
        /// UTF-16 bytes of the constant. This serves as the HMAC key in HashPassword and as the
        /// seed for every AES key via MakeKey.
        /// </summary>
        private static readonly byte[] _MajorKey = Encoding.Unicode.GetBytes(DefaultMajorKey);

        /// <summary>
        /// 64 symbols indexed by 6-bit value: '-'=0, '0'-'9'=1-10, 'A'-'Z'=11-36, '_'=37,
        /// 'a'-'z'=38-63. FindIndexOf inverts this order, so both must change together.
        /// </summary>
        private static readonly char[] _MapTable = "-0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz".ToArray();

        #region Utils

        private static string ToSafeBase64String(byte[] inArray)
        {
            return ToSafeBase64String(inArray, 0, inArray.Length);
        }

        [System.Security.SecuritySafeCritical]
        [System.Runtime.InteropServices.ComVisible(false)]
        private static unsafe string ToSafeBase64String(byte[] inArray, int offset, int length)
        {
            if (inArray == null)
            {
                throw new ArgumentNullException("inArray");
            }

            if (length < 0)
            {
                throw new ArgumentOutOfRangeException("length");
            }

            if (offset < 0)
            {
                throw new ArgumentOutOfRangeException("offset");
            }

            int sourceCount = inArray.Length;
            // Clamps length to what remains after offset. For example, a 5-byte array with offset
            // 2 and length 10 yields length 3. An offset past the end makes length negative, which
            // the next check rejects.
            if ((sourceCount - offset) < length)
            {
                length = (sourceCount - offset);
            }

            if (length < 0)
            {
                throw new ArgumentOutOfRangeException("offset");
            }

            if (length == 0)
            {
                return String.Empty;
            }

            // Sized above the 4*ceil(n/3) characters actually written, so at least one trailing
            // '\0' remains. For example, 3 bytes gives 7 slots with 4 written. new string(char*)
            // stops at that first '\0'.
            var outArr = new char[(length * 8 + (24 - 1)) / 6];

            fixed (char* outStr = outArr)
            {
                int i = 0;
                int j = 0;
                // Full 3-byte groups become 4 symbols each. The 1 or 2 leftover bytes are handled
                // after the loop with '~' padding.
                int count = length % 3;
                fixed (byte* str = inArray)
                {
                    while (i < length - count)
                    {
                        outStr[j++] = _MapTable[(str[i + offset] & 0xFC) >> 2];
                        outStr[j++] = _MapTable[((str[i + offset] & 0x03) << 4) | ((str[i + 1 + offset] & 0xF0) >> 4)];
                        outStr[j++] = _MapTable[((str[i + 1 + offset] & 0x0F) << 2) | ((str[i + 2 + offset] & 0xC0) >> 6)];
                        outStr[j++] = _MapTable[str[i + 2 + offset] & 0x3F];

                        i += 3;
                    }
                    switch (count)
                    {
                        // A single leftover byte 0xFF gives indexes 63 and 48, so the output is
                        // "zk~~".
                        case 1:
                            outStr[j++] = _MapTable[(str[i + offset] & 0xFC) >> 2];
                            outStr[j++] = _MapTable[(str[i + offset] & 0x03) << 4];
                            outStr[j++] = '~';
                            outStr[j++] = '~';
                            break;
                        case 2:
                            outStr[j++] = _MapTable[(str[i + offset] & 0xFC) >> 2];
                            outStr[j++] = _MapTable[((str[i + offset] & 0x03) << 4) | ((str[i + 1 + offset] & 0xF0) >> 4)];
                            outStr[j++] = _MapTable[(str[i + 1 + offset] & 0x0F) << 2];
                            outStr[j++] = '~';
                            break;
                    }
                }
                return new string(outStr);
            }
        }

        /// <summary>
        /// Maps one character at chars[index + i] back to its 6-bit _MapTable index and stores it
        /// in buf[i]. Any character outside the table throws InvalidOperationException.
        /// </summary>
        private static unsafe void FindIndexOf(char* chars, byte* buf, int index, int i)
        {
            char ch = chars[index + i];

            if (ch == '-')
            {
                buf[i] = 0;
            }
            else if (ch >= '0' && ch <= '9')
            {
                buf[i] = (byte)(ch - '0' + 1);
            }
            else if (ch >= 'A' && ch <= 'Z')
            {
                buf[i] = (byte)(ch - 'A' + 11);
            }
            else if (ch == '_')
            {
                buf[i] = 37;
            }
            else if (ch >= 'a' && ch <= 'z')
            {
                buf[i] = (byte)(ch - 'a' + 38);
            }
            else
            {
                throw new InvalidOperationException($"无效的字符：{ch}");
            }
        }

        [System.Security.SecurityCritical]
        private static unsafe byte[] FromSafeBase64String(char[] inArray)
        {
            if (inArray == null)
            {
                throw new ArgumentNullException("inArray");
            }

            int len = inArray.Length;

            if (len == 0)
            {
                return new byte[0];
            }

            // Strips the '~' padding so that len counts only data symbols. For example, "zk~~"
            // leaves len 2.
            while (inArray[len - 1] == '~')
            {
                --len;
            }

            // Each symbol carries 6 bits, and the fraction is dropped. Two symbols give 1 byte and
            // three give 2.
            byte[] outArr = new byte[len * 6 / 8];

            fixed (byte* outStr = outArr)
            {
                int i = 0;
                int j = 0;
                int count = len % 4;
                fixed (char* str = inArray)
                {
                    fixed (byte* buf = new byte[4])
                    {
                        // Each group of 4 symbols (24 bits) is unpacked into 3 bytes, reversing
                        // the shifts in ToSafeBase64String.
                        while (i < len - count)
                        {
                            for (int n = 0; n < 4; n++)
                            {
                                FindIndexOf(str, buf, i, n);
                            }

                            outStr[j] = (byte)((*buf << 2) | (buf[1] >> 4));
                            outStr[j + 1] = (byte)(((buf[1] & 0x0F) << 4) | (buf[2] >> 2));
                            outStr[j + 2] = (byte)(((buf[2] & 0x03) << 6) | buf[3]);
                            i += 4;
                            j += 3;
                        }
                        // A remainder of 1 symbol cannot hold a full byte, so it falls to default
                        // and throws. Decoding "zk" gives (63<<2)|(48>>4) = 255.
                        switch (count)
                        {
                            case 0:
                                break;
                            case 2:
                                for (int n = 0; n < 2; n++)
                                {
                                    FindIndexOf(str, buf, i, n);
                                }
                                outStr[j] = (byte)((*buf << 2) | (buf[1] >> 4));
                                break;
                            case 3:
                                for (int n = 0; n < 3; n++)
                                {
                                    FindIndexOf(str, buf, i, n);
                                }
                                outStr[j] = (byte)((*buf << 2) | (buf[1] >> 4));
                                // The byte cast discards the bits shifted above bit 7, which has
                                // the same effect as masking buf[1] with 0x0F.
                                outStr[j + 1] = (byte)((buf[1] << 4) | (buf[2] >> 2));
                                break;
                            default:
                                throw new InvalidOperationException($"无效的长度：{len}");
                        }
                    }
                }
                return outArr;
            }
        }

        #endregion

        #region BinaryReader Extensions

        private static DateTime? ReadNullableDateTime(this BinaryReader reader)
        {
            long stamp = reader.ReadInt64();
            // A stored value of 0 marks null, matching the 0L that WriteNullableDateTime writes.
            if (stamp == 0)
            {
                return null;
            }
            return DateTime.FromBinary(stamp);
        }

        private static void WriteNullableDateTime(this BinaryWriter writer, DateTime? value)
        {
            if (value.HasValue)
            {
                writer.Write(value.Value.Ticks);
            }
            else
            {
                writer.Write(0L);
            }
        }

        private static string ReadNullableString(this BinaryReader reader, Encoding encoding = null)
        {
            // The Int16 prefix gives the byte count of the encoded text, not the character count.
            // -1 means null and 0 means empty, so at most 32767 bytes can be read back.
            var length = reader.ReadInt16();
            if (length < 0)
            {
                return null;
            }
            else if (length == 0)
            {
                return String.Empty;
            }
            return (encoding ?? Encoding.UTF8).GetString(reader.ReadBytes(length));
        }

        private static void WriteNullableString(this BinaryWriter writer, string value, Encoding encoding = null)
        {
            if (value == null)
            {
                writer.Write((short)-1);
            }
            else
            {
                // The empty check uses the character count, and a non-empty string's prefix uses
                // its encoded byte length.
                var length = value.Length;
                if (length == 0)
                {
                    writer.Write((short)0);
                }
                else
                {
                    var buff = (encoding ?? Encoding.UTF8).GetBytes(value);
                    writer.Write((short)buff.Length);
                    writer.Write(buff);
                }
            }
        }

        #endregion

        /// <summary>
        /// 使用系统默认的 Hash 算法对指定的用户和密码加密。
        /// </summary>
        /// <param name="user">用户名。</param>
        /// <param name="password">要加密的密码。</param>
        /// <returns>加密完成的结果。</returns>
        internal static String HashPassword(String user, String password)
        {
            // The first HMAC pass turns the UTF-16 user name into a 32-byte subkey. The second
            // pass, keyed with that subkey, hashes the password, so the result depends on both.
            // The user name is not lowercased here, so differing case gives a different hash. The
            // 32-byte digest encodes to 44 Base64 characters.
            var baseKey = _MajorKey;

            var mixKeyProvider = new HMACSHA256(baseKey);

            var subKey = mixKeyProvider.ComputeHash(Encoding.Unicode.GetBytes(user));

            mixKeyProvider.Key = subKey;
            return Convert.ToBase64String(mixKeyProvider.ComputeHash(Encoding.Unicode.GetBytes(password)));
        }

        /// <summary>
        /// 使用指定的算法和密钥生成符合指定字节长度的序列。
        /// </summary>
        /// <param name="len">字节长度。</param>
        /// <param name="key">生成加密密钥的种子数据。不得为 null。</param>
        /// <returns>生成的多字节包含密钥。</returns>
        internal static byte[] MakeKey(int len, byte[] key) => key.ArrangeBytes(len);

        /// <summary>
        /// Seeds the IV with the ASCII bytes of a string from SymbolOptions.Default.Generate(). The
        /// value therefore depends on that generator and may differ per call.
        /// </summary>
        internal static byte[] MakeIV(int len) => MakeIV(len, new ASCIIEncoding().GetBytes(SymbolOptions.Default.Generate()));

        /// <summary>
        /// Callers here ask for 16 bytes for IVs and 32 for keys, matching AES's 128-bit block and
        /// a 256-bit key.
        /// </summary>
        internal static byte[] MakeIV(int len, byte[] iv) => iv.ArrangeBytes(len);

        private static byte[] EncryptToStream(byte[] content)
        {
            using (var aes = Aes.Create())
            {
                // The random IV goes in front of the cipher text, where DecryptFromStream reads it.
                var iv = MakeIV(16);
                var ms = new MemoryStream();
                ms.Write(iv, 0, iv.Length);
                // Aes.Create defaults to CBC mode with PKCS7 padding. A 20-byte input therefore
                // yields 32 bytes of cipher text, and 48 bytes with the IV prefix.
                ICryptoTransform ct = aes.CreateEncryptor(MakeKey(32, _MajorKey), iv);
                var cs = new CryptoStream(ms, ct, CryptoStreamMode.Write);
                cs.Write(content, 0, content.Length);
                // Writes the final padded block. Without it, ms.ToArray would miss the last block
                // and decryption would fail.
                cs.FlushFinalBlock();
                var data = ms.ToArray();
                cs.Close();
                ms.Close();
                return data;
            }
        }

        /// <summary>
        /// 使用系统默认的加密算法加密指定的数据源。
        /// </summary>
        /// <param name="content">要加密的数据源。</param>
        /// <returns>使用 Base64 编码过的加密后的字符。</returns>
        internal static string Encrypt(byte[] content)
        {
            var output = EncryptToStream(content);

            return Convert.ToBase64String(output);
        }

        private static byte[] DecryptFromStream(byte[] data)
        {
            using (var aes = Aes.Create())
            {
                // Skips the 16-byte IV prefix that EncryptToStream wrote. Input shorter than 16
                // bytes makes the stream constructor throw.
                var ms = new MemoryStream(data, 16, data.Length - 16);
                ICryptoTransform ct = aes.CreateDecryptor(MakeKey(32, _MajorKey), data[..16]);
                var cs = new CryptoStream(ms, ct, CryptoStreamMode.Read);
                var output = new MemoryStream();
                cs.CopyTo(output);
                byte[] content = output.ToArray();
                ms.Close();
                cs.Close();
                return content;
            }
        }



        /// <summary>
        /// 使用系统默认的加密算法解密指定的内容。
        /// </summary>
        /// <param name="content">要解密的内容。</param>
        /// <returns>解密后的原始数据源。</returns>
        internal static byte[] Decrypt(string content)
        {
            return DecryptFromStream(Convert.FromBase64String(content));
        }

        /// <summary>
        /// 使用随机种子数据加密的指定的密码。
        /// </summary>
        /// <param name="userName">用户名。</param>
        /// <param name="password">要加密的密码。</param>
        /// <returns>加密后的密文。</returns>
        internal static string EncryptPassword(string userName, string password)
        {
            using (var aes = Aes.Create())
            {
                // The IV comes from the lowercased user name, so the same user and password
                // produce the same cipher text. DecryptPassword must receive the user name in any
                // casing that lowercases the same way.
                ICryptoTransform transform = aes.CreateEncryptor(MakeKey(32, _MajorKey), MakeIV(16, Encoding.UTF8.GetBytes(userName.ToLower())));

                using (var ms = new MemoryStream())
                {
                    using (var cs = new CryptoStream(ms, transform, CryptoStreamMode.Write))
                    {
                        byte[] pass;
                        // Disposing the writer flushes it and closes the CryptoStream, which
                        // writes the final padded block before ms.ToArray reads the bytes.
                        using (var writer = new StreamWriter(cs))
                        {
                            writer.Write(password);
                        }
                        pass = ms.ToArray();

                        // Uses the '-'/'_'/'~' alphabet rather than standard Base64, so only
                        // FromSafeBase64String can decode the result.
                        return ToSafeBase64String(pass);
                    }
                }
            }
        }

        /// <summary>
        /// 解密使用随机种子得到的密码。
        /// </summary>
        /// <param name="userName">用户名。</param>
        /// <param name="cipherPassword">要解密的密文。</param>
        /// <returns>解密后的密码。</returns>
        internal static string DecryptPassword(string userName, string cipherPassword)
        {
            using (var aes = Aes.Create())
            {

                // A character outside the safe alphabet, or a length leaving one unpaired symbol,
                // throws InvalidOperationException here, before any decryption.
                var password = FromSafeBase64String(cipherPassword.ToCharArray());

                // Rebuilds the same key and user-name IV as EncryptPassword. A different
                // lowercased user name gives the wrong IV.
                ICryptoTransform transform = aes.CreateDecryptor(MakeKey(32, _MajorKey), MakeIV(16, Encoding.UTF8.GetBytes(userName.ToLower())));

                using (var ms = new MemoryStream(password))
                {
                    using (var cs = new CryptoStream(ms, transform, CryptoStreamMode.Read))
                    {
                        // Reads the decrypted bytes as UTF-8, the default encoding of the
                        // StreamWriter used in EncryptPassword.
                        using (var reader = new StreamReader(cs))
                        {
                            return reader.ReadToEnd();
                        }
                    }
                }
            }
        }
    }
}
