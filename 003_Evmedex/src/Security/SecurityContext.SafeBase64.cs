/*
 * Converts between bytes and a Base64-style text whose six-bit groups are looked up in _MapTable
 * and whose padding is '~'. ToSafeBase64String packs each three input bytes into four table
 * characters. FromSafeBase64String strips the '~' padding and turns each four characters back into
 * three bytes through FindIndexOf. Both work on pinned arrays through pointers, and the decoder
 * expects the layout the encoder writes: full four-character groups, then a tail of two or three
 * characters.
 */
namespace Evmedex.Security;

/// <summary>
/// The path-safe Base64 coding of <see cref="SecurityContext"/>, brought from the older copy of this class (002).
/// </summary>
public static partial class SecurityContext
{
    /// <summary>
    /// Encodes length bytes starting at offset. A length past the end of the array is cut down to
    /// the bytes left, and an offset beyond the end then makes length negative and throws. One
    /// leftover byte gives two table characters and "~~", two give three and "~".
    /// </summary>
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

        // The buffer of (length * 8 + 23) / 6 chars is always longer than the 4 * ceil(length / 3)
        // chars written (3 bytes: 7 against 4), so new string(char*) stops at the first unused
        // '\0'.
        var outArr = new char[(length * 8 + (24 - 1)) / 6];

        fixed (char* outStr = outArr)
        {
            int i = 0;
            int j = 0;
            int count = length % 3;
            fixed (byte* str = inArray)
            {
                // Full groups run up to length - count, and the switch below handles the 0, 1 or 2
                // leftover bytes, whose missing low bits come in as zero.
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
    /// After trailing '~' are dropped, len * 6 / 8 bytes are produced: four characters give 3
    /// bytes, two give 1 and three give 2. A remainder of one character cannot carry a whole byte
    /// and throws InvalidOperationException.
    /// </summary>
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

        while (inArray[len - 1] == '~')
        {
            --len;
        }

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
                    while (i < len - count)
                    {
                        for (int n = 0; n < 4; n++)
                        {
                            // FindIndexOf gets the group start i and slot n, and the shifts below
                            // treat buf[0] to buf[3] as the group's four six-bit values.
                            FindIndexOf(str, buf, i, n);
                        }

                        outStr[j] = (byte)((*buf << 2) | (buf[1] >> 4));
                        outStr[j + 1] = (byte)(((buf[1] & 0x0F) << 4) | (buf[2] >> 2));
                        outStr[j + 2] = (byte)(((buf[2] & 0x03) << 6) | buf[3]);
                        i += 4;
                        j += 3;
                    }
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
                            // The cast to byte drops the high bits of buf[1] << 4, which does what
                            // the & 0x0F mask does in the full-group case.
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
}
