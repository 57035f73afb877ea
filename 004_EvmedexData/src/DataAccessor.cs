/*
 * Maps type names to objects that read one column of a DbDataReader row and turn text into a typed
 * value. Each accessor pairs a CLR type (Map) with a lookup symbol, a Read for the column at a
 * given ordinal and a TryParseValue for a string. Shared instances live in static fields, and a
 * case-insensitive dictionary keyed by their symbols lets TryParse resolve a name such as "int" or
 * "byte[]" to its instance. Callers resolve an accessor once, then call Read per row or
 * TryParseValue per text value.
 */
using System.Collections;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Numerics;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Evmedex.Data;

public abstract class DataAccessor
{
    /// <summary>
    /// One shared instance per type; none of the accessors holds instance state, so every caller
    /// can use the same object.
    /// </summary>
    public static readonly DataAccessor Integer = new IntegerAccessor();
    public static readonly DataAccessor String = new StringAccessor();
    public static readonly DataAccessor Long = new LongAccessor();
    public static readonly DataAccessor DateTime = new DateTimeAccessor();
    public static readonly DataAccessor Boolean = new BooleanAccessor();
    public static readonly DataAccessor Double = new DoubleAccessor();
    public static readonly DataAccessor Single = new SingleAccessor();
    public static readonly DataAccessor Decimal = new DecimalAccessor();
    public static readonly DataAccessor ByteArray = new ByteArrayAccessor();
    public static readonly DataAccessor Short = new ShortAccessor();
    public static readonly DataAccessor Byte = new ByteAccessor();
    public static readonly DataAccessor TimeSpan = new TimeSpanDataAccessor();
    public static readonly DataAccessor BooleanArray = new BooleanArrayAccessor();
    public static readonly DataAccessor Json = new JsonAccessor();
    public static readonly DataAccessor Guid = new GuidAccessor();
    public static readonly DataAccessor Object = new ObjectAccessor();
    public static readonly DataAccessor UInt64 = new UInt64Accessor();
    public static readonly DataAccessor UInt32 = new UInt32Accessor();
    public static readonly DataAccessor UInt16 = new UInt16Accessor();
    public static readonly DataAccessor SByte = new SByteAccessor();
    public static readonly DataAccessor BigInteger = new BigIntegerAccessor();

    /// <summary>
    /// Static fields initialize in textual order, so this must stay below the instances it lists;
    /// moved above them it would see nulls and fail on x.Symbol during type initialization.
    /// ToDictionary throws on duplicate symbols, including ones that differ only by case. An
    /// accessor not listed here cannot be found by TryParse.
    /// </summary>
    private static readonly IDictionary<string, DataAccessor> _BuiltinAccessors = new DataAccessor[]
    {
        Integer,
        String,
        Long,
        DateTime,
        Boolean,
        Double,
        Single,
        Decimal,
        ByteArray,
        Short,
        Byte,
        Guid,
        TimeSpan,
        BooleanArray,
        Json,
        Object,
        UInt64,
        UInt32,
        UInt16,
        SByte,
        BigInteger,
    }.ToDictionary(x => x.Symbol, StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The CLR type that Read returns and that TryParseValue yields on success.
    /// </summary>
    public abstract Type Map { get; }

    /// <summary>
    /// Default key for the lookup table: System types give their short name (int would give
    /// "Int32"), others their full name. Only BigIntegerAccessor relies on this, so its key is
    /// "System.Numerics.BigInteger".
    /// </summary>
    public virtual string Symbol
    {
        get
        {
            if (Map.Namespace == "System")
            {
                return Map.Name;
            }

            return Map.FullName;
        }
    }

    /// <summary>
    /// Matching ignores case, so "INT" and "Int" both resolve to Integer. A null name throws
    /// ArgumentNullException from the dictionary. On false, accessor is null despite its type, so
    /// callers must check the return value.
    /// </summary>
    public static bool TryParse(string str, out DataAccessor accessor)
    {
        if (_BuiltinAccessors.ContainsKey(str))
        {
            accessor = _BuiltinAccessors[str];

            return true;
        }

        accessor = null!;

        return false;
    }

    public static DataAccessor CreateTupleAccessor(params DataAccessor[] accessors)
    {
        return TupleAccessor.Create(accessors);
    }

    /// <summary>
    /// Reads the column at the zero-based ordinal of the current row. Only JsonAccessor checks for
    /// DBNull; the others go straight to a typed getter or an unboxing cast, so callers should
    /// check IsDBNull first.
    /// </summary>
    public abstract object Read(DbDataReader reader, int index);

    /// <summary>
    /// Parsers below use the overloads without a format provider, so they follow the current
    /// culture.
    /// </summary>
    public abstract bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value);
}

internal sealed class IntegerAccessor : DataAccessor
{
    public override Type Map => typeof(int);

    /// <summary>
    /// Overrides the default, which would be "Int32"; looking up "Int32" therefore fails while
    /// "int" succeeds.
    /// </summary>
    public override string Symbol => "int";

    public override object Read(DbDataReader reader, int index)
    {
        return reader.GetInt32(index);
    }

    public override bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value)
    {
        // Allows surrounding whitespace and a sign but no group separators; out-of-range text such
        // as "2147483648" returns false rather than wrapping.
        if (int.TryParse(strValue, out var result))
        {
            value = result;
            return true;
        }

        value = null;
        return false;
    }
}

internal sealed class StringAccessor : DataAccessor
{
    public override Type Map => typeof(string);

    public override string Symbol => "string";

    public override object Read(DbDataReader reader, int index)
    {
        return reader.GetString(index);
    }

    public override bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value)
    {
        // Any text is a valid string, so the input is returned unchanged and parsing always
        // succeeds.
        value = strValue;
        return true;
    }
}

internal sealed class LongAccessor : DataAccessor
{
    public override Type Map => typeof(long);

    public override string Symbol => "long";

    public override object Read(DbDataReader reader, int index)
    {
        return reader.GetInt64(index);
    }

    public override bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value)
    {
        if (long.TryParse(strValue, out var result))
        {
            value = result;
            return true;
        }

        value = null;
        return false;
    }
}

internal sealed class DateTimeAccessor : DataAccessor
{
    public override Type Map => typeof(System.DateTime);

    public override string Symbol => "DateTime";

    public override object Read(DbDataReader reader, int index)
    {
        return reader.GetDateTime(index);
    }

    public override bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value)
    {
        // General parse in the current culture, tried first.
        if (System.DateTime.TryParse(strValue, out var result))
        {
            value = result;

            return true;
        }

        // Fallback for the compact eight-digit year-month-day form, which the general parse may
        // not accept.
        if (System.DateTime.TryParseExact(strValue, "yyyyMMdd", null, DateTimeStyles.None, out var result2))
        {
            value = result2;
            return true;
        }

        value = null;
        return false;
    }
}

internal sealed class BooleanAccessor : DataAccessor
{
    public override Type Map => typeof(bool);

    public override string Symbol => "bool";

    public override object Read(DbDataReader reader, int index)
    {
        return reader.GetBoolean(index);
    }

    public override bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value)
    {
        // Accepts "true" or "false" in any case with surrounding whitespace; the shorthand checks
        // below compare the raw text, so " y" fails while "Y" succeeds.
        if (bool.TryParse(strValue, out var result))
        {
            value = result;
            return true;
        }

        // Letters, words and digits each map to true here and to false in the second group;
        // anything else, such as "2" or "on", fails.
        if (string.Equals(strValue, "y", StringComparison.OrdinalIgnoreCase))
        {
            value = true;
            return true;
        }
        if (string.Equals(strValue, "yes", StringComparison.OrdinalIgnoreCase))
        {
            value = true;
            return true;
        }
        if (string.Equals(strValue, "1", StringComparison.OrdinalIgnoreCase))
        {
            value = true;
            return true;
        }
        if (string.Equals(strValue, "t", StringComparison.OrdinalIgnoreCase))
        {
            value = true;
            return true;
        }


        if (string.Equals(strValue, "n", StringComparison.OrdinalIgnoreCase))
        {
            value = false;
            return true;
        }
        if (string.Equals(strValue, "no", StringComparison.OrdinalIgnoreCase))
        {
            value = false;
            return true;
        }
        if (string.Equals(strValue, "0", StringComparison.OrdinalIgnoreCase))
        {
            value = false;
            return true;
        }
        if (string.Equals(strValue, "f", StringComparison.OrdinalIgnoreCase))
        {
            value = false;
            return true;
        }

        value = null;
        return false;
    }
}

internal sealed class DoubleAccessor : DataAccessor
{
    public override Type Map => typeof(double);

    public override string Symbol => "double";

    public override object Read(DbDataReader reader, int index)
    {
        return reader.GetDouble(index);
    }

    public override bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value)
    {
        // Decimal and group separators come from the current culture, so the same text can yield
        // different values on different machines.
        if (double.TryParse(strValue, out var result))
        {
            value = result;
            return true;
        }

        value = null;
        return false;
    }
}

internal sealed class SingleAccessor : DataAccessor
{
    public override Type Map => typeof(float);

    /// <summary>
    /// Key is "single", not "float"; lookup ignores case, so "Single" also works.
    /// </summary>
    public override string Symbol => "single";

    public override object Read(DbDataReader reader, int index)
    {
        return reader.GetFloat(index);
    }

    public override bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value)
    {
        if (float.TryParse(strValue, out var result))
        {
            value = result;
            return true;
        }

        value = null;
        return false;
    }
}

internal sealed class DecimalAccessor : DataAccessor
{
    public override Type Map => typeof(decimal);

    public override string Symbol => "decimal";

    public override object Read(DbDataReader reader, int index)
    {
        // The provider's declared column type picks the read path, because GetDecimal is not
        // guaranteed to convert other numeric types.
        var type = reader.GetFieldType(index);

        if (type == typeof(decimal))
        {
            return reader.GetDecimal(index);
        }

        if (type == typeof(double))
        {
            // The explicit double-to-decimal conversion throws OverflowException for NaN, infinity
            // or values beyond decimal's range.
            return (decimal)reader.GetDouble(index);
        }

        // An unboxing cast succeeds only if the boxed value is exactly a decimal; a boxed float or
        // DBNull throws InvalidCastException.
        return (decimal)reader.GetValue(index);
    }

    public override bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value)
    {
        if (decimal.TryParse(strValue, out var result))
        {
            value = result;
            return true;
        }

        value = null;
        return false;
    }
}

internal sealed class ByteArrayAccessor : DataAccessor
{
    public override Type Map => typeof(byte[]);

    public override string Symbol => "byte[]";

    public override object Read(DbDataReader reader, int index)
    {
        return reader.GetBinary(index);
    }

    /// <summary>
    /// Optional 0x prefix, then an even number of hex digits in any case; group 1 holds the digits
    /// without the prefix. Because $ also matches before a final newline, "ab\n" is accepted as one
    /// byte.
    /// </summary>
    private static readonly Regex HexPattern = new Regex(
        "^(?:0x)?((?:[0-9a-f][0-9a-f])+)$",
        RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline
    );

    public override bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value)
    {
        if (!string.IsNullOrEmpty(strValue))
        {
            // Hex is tried before base64, so text valid as both is read as hex: "abcd" yields the
            // two bytes 0xAB, 0xCD, not its base64 decoding. "0xAB01" yields 0xAB, 0x01.
            var match = HexPattern.Match(strValue);

            if (match.Success)
            {
                value = Convert.FromHexString(match.Groups[1].Value);

                return true;
            }

            try
            {
                // Fallback for non-hex text, e.g. "AQI=" yields bytes 1 and 2; odd-length hex like
                // "abc" fails the pattern and is invalid base64 here, so the method returns false.
                value = Convert.FromBase64String(strValue);

                return true;
            }
            catch
            {
            }

            value = null;

            return false;
        }

        value = null;

        return true;
    }
}

internal sealed class ShortAccessor : DataAccessor
{
    public override Type Map => typeof(short);

    /// <summary>
    /// Key is "short", so "Int16" does not resolve.
    /// </summary>
    public override string Symbol => "short";

    public override object Read(DbDataReader reader, int index)
    {
        return reader.GetInt16(index);
    }

    public override bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value)
    {
        if (short.TryParse(strValue, out var result))
        {
            value = result;
            return true;
        }

        value = null;
        return false;
    }
}

internal sealed class ByteAccessor : DataAccessor
{
    public override Type Map => typeof(byte);

    public override string Symbol => "byte";

    public override object Read(DbDataReader reader, int index)
    {
        return reader.GetByte(index);
    }

    public override bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value)
    {
        if (byte.TryParse(strValue, out var result))
        {
            value = result;
            return true;
        }

        value = null;
        return false;
    }
}

internal sealed class GuidAccessor : DataAccessor
{
    public override Type Map => typeof(System.Guid);

    public override string Symbol => "Guid";

    public override object Read(DbDataReader reader, int index)
    {
        return reader.GetGuid(index);
    }

    public override bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value)
    {
        if (System.Guid.TryParse(strValue, out var result))
        {
            value = result;
            return true;
        }

        value = null;
        return false;
    }
}

internal sealed class TimeSpanDataAccessor : DataAccessor
{
    public override Type Map => typeof(System.TimeSpan);

    public override string Symbol => "TimeSpan";

    public override object Read(DbDataReader reader, int index)
    {
        // Unboxing cast: works only when the provider returns a boxed TimeSpan, and throws on
        // DBNull.
        return (System.TimeSpan)reader.GetValue(index);
    }

    public override bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value)
    {
        if (System.TimeSpan.TryParse(strValue, out var result))
        {
            value = result;
            return true;
        }

        value = null;
        return false;
    }
}

internal sealed class BooleanArrayAccessor : DataAccessor
{
    /// <summary>
    /// Expands one int into its 32 bits, least significant first: 5 gives true, false, true
    /// followed by 29 false; -1 gives 32 true values.
    /// </summary>
    private static bool[] ConvertToBooleanArray(int value)
    {
        var bitArray = new BitArray([value]);

        var booleanArray = new bool[bitArray.Count];

        bitArray.CopyTo(booleanArray, 0);

        return booleanArray;
    }

    public override Type Map => typeof(bool[]);

    public override string Symbol => "bool[]";

    public override object Read(DbDataReader reader, int index)
    {
        // The flags are stored as a single integer column and unpacked per bit.
        var value = reader.GetInt32(index);

        return ConvertToBooleanArray(value);
    }

    public override bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value)
    {
        // Text is read as a decimal integer, not as a bit string: "5" and "101" give different
        // arrays.
        if (int.TryParse(strValue, out var result))
        {
            value = ConvertToBooleanArray(result);
            return true;
        }

        value = null;
        return false;
    }
}

internal sealed class JsonAccessor : DataAccessor
{
    public override Type Map => typeof(JsonDocument);

    public override string Symbol => "json";

    public override object Read(DbDataReader reader, int index)
    {
        // Unlike the other accessors, a database null is returned as null instead of throwing.
        if (reader.IsDBNull(index))
        {
            return null!;
        }

        var jsonString = reader.GetString(index);

        // Invalid JSON makes Parse throw JsonException out of Read. The returned JsonDocument is
        // IDisposable and the caller becomes its owner.
        return JsonDocument.Parse(jsonString)!;
    }

    public override bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value)
    {
        if (string.IsNullOrEmpty(strValue))
        {
            value = null;
            return true;
        }

        try
        {
            // Any parse failure is caught below and reported as false; on success the caller owns
            // and must dispose the document.
            var jsonDocument = JsonDocument.Parse(strValue);
            value = jsonDocument;
            return true;
        }
        catch
        {
            value = null;
            return false;
        }
    }
}

internal sealed class ObjectAccessor : DataAccessor
{
    public override Type Map => typeof(object);

    public override string Symbol => "object";

    public override object Read(DbDataReader reader, int index)
    {
        // Returns whatever the provider boxes, including DBNull.Value for a null column.
        return reader.GetValue(index)!;
    }

    public override bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value)
    {
        // No type can be inferred from text, so parsing always fails for this accessor.
        value = null;
        return false;
    }
}

internal sealed class UInt32Accessor : DataAccessor
{
    public override Type Map => typeof(uint);

    public override string Symbol => "uint";

    public override object Read(DbDataReader reader, int index)
    {
        // Unboxing cast: succeeds only if the provider returns exactly a boxed uint; a boxed long
        // or int of the same value throws InvalidCastException.
        return (uint)reader.GetValue(index)!;
    }

    public override bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value)
    {
        if (uint.TryParse(strValue, out var result))
        {
            value = result;
            return true;
        }

        value = null;
        return false;
    }
}

internal sealed class UInt64Accessor : DataAccessor
{
    public override Type Map => typeof(ulong);

    public override string Symbol => "ulong";

    public override object Read(DbDataReader reader, int index)
    {
        // Same unboxing rule as UInt32Accessor: the boxed value must be exactly ulong.
        return (ulong)reader.GetValue(index)!;
    }

    public override bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value)
    {
        if (ulong.TryParse(strValue, out var result))
        {
            value = result;
            return true;
        }

        value = null;
        return false;
    }
}

internal sealed class UInt16Accessor : DataAccessor
{
    public override Type Map => typeof(ushort);

    public override string Symbol => "ushort";

    public override object Read(DbDataReader reader, int index)
    {
        // Same unboxing rule: the boxed value must be exactly ushort.
        return (ushort)reader.GetValue(index)!;
    }

    public override bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value)
    {
        if (ushort.TryParse(strValue, out var result))
        {
            value = result;
            return true;
        }

        value = null;
        return false;
    }
}

internal sealed class SByteAccessor : DataAccessor
{
    public override Type Map => typeof(sbyte);

    public override string Symbol => "sbyte";

    public override object Read(DbDataReader reader, int index)
    {
        // Same unboxing rule: the boxed value must be exactly sbyte.
        return (sbyte)reader.GetValue(index)!;
    }

    public override bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value)
    {
        if (sbyte.TryParse(strValue, out var result))
        {
            value = result;
            return true;
        }

        value = null;
        return false;
    }
}

internal sealed class BigIntegerAccessor : DataAccessor
{
    /// <summary>
    /// No Symbol override, so the default rule applies: the namespace is System.Numerics, giving
    /// the key "System.Numerics.BigInteger"; "BigInteger" alone does not resolve.
    /// </summary>
    public override Type Map => typeof(System.Numerics.BigInteger);

    public override object Read(DbDataReader reader, int index)
    {
        // Requires the provider to box a BigInteger itself; a boxed decimal or long throws
        // InvalidCastException.
        return (System.Numerics.BigInteger)reader.GetValue(index)!;
    }

    public override bool TryParseValue(string strValue, [NotNullWhen(true)] out object? value)
    {
        // Has no size limit, so "18446744073709551616", one past ulong's maximum, parses here
        // while UInt64Accessor rejects it.
        if (System.Numerics.BigInteger.TryParse(strValue, out var result))
        {
            value = result;
            return true;
        }

        value = null;
        return false;
    }
}
