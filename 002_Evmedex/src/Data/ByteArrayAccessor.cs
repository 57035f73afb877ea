/*
 * Maps binary columns and parses text as hex when it fits the pattern, otherwise as Base64,
 * returning false only when both fail.
 */
using System.Data.Common;
using System.Text.RegularExpressions;

namespace Evmedex.Data;

internal sealed class ByteArrayAccessor: DataAccessor
{
    public override Type Map => typeof(byte[]);

    public override string Symbol => "byte[]";

    /// <summary>
    /// Requires whole pairs of hex digits with an optional 0x prefix, in any letter case: "0xA1FF"
    /// gives two bytes, while the odd-length "abc" does not match.
    /// </summary>
    private static readonly Regex HexPattern = new Regex("^(?:0x)?((?:[0-9a-f][0-9a-f])+)$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    public override object? Read(DbDataReader reader, int index)
        => reader.GetBinary(index);

    public override bool TryParseValue(string? strValue, out object? value)
    {
        // Hex is tried before Base64, so "abcd" decodes as hex to 0xAB, 0xCD. Null or empty text
        // succeeds with a null value.
        if(!string.IsNullOrEmpty(strValue)) {
            Match matcher = HexPattern.Match(strValue);
            if(matcher.Success) {
                value = Convert.FromHexString(matcher.Groups[1].Value);
                return true;
            }
            else {
                try {
                    byte[] pBuffer = Convert.FromBase64String(strValue);
                    value = pBuffer;
                    return true;
                } 
                catch {
                }
                value = null;
                return false;
            }
        }
        value = null;
        return true;
    }
}
