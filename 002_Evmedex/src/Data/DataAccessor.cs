/*
 * Maps value kinds to accessors that read a typed value from a DbDataReader column and parse the
 * same kind from text. Each kind is held as a single shared static instance that exposes the CLR
 * type it produces, a Symbol naming it, a column read and a text parse. TryParse resolves a Symbol
 * to one of the built-in accessors, ignoring case, and CreateTupleAccessor hands a list of
 * accessors to TupleAccessor to combine. Every concrete kind must override Read and TryParseValue.
 * The shown kinds also replace Symbol with fixed names such as "int" and "bool".
 */
using System.Data.Common;
using System.Globalization;
using System.Numerics;
using System.Text.Json;

namespace Evmedex.Data;

public abstract class DataAccessor
{
    /// <summary>
    /// These fields must stay above _BuiltinAccessors because static initializers run in textual
    /// order; otherwise the dictionary below would see nulls and fail on x.Symbol while the type
    /// initializes. That dictionary keys accessors by Symbol without regard to case, so two symbols
    /// that differ only by case would make ToDictionary throw during type initialization.
    /// </summary>
    public static readonly DataAccessor
        Integer = new IntegerAccessor(),
        String = new StringAccessor(),
        Long = new LongAccessor(),
        DateTime = new DateTimeAccessor(),
        Boolean = new BooleanAccessor(),
        Double = new DoubleAccessor(),
        Single = new SingleAccessor(),
        Decimal = new DecimalAccessor(),
        ByteArray = new ByteArrayAccessor(),
        Short = new ShortAccessor(),
        Byte = new ByteAccessor(),
        TimeSpan = new TimeSpanDataAccessor(),
        BooleanArray = new BooleanArrayAccessor(),
        Json = new JsonAccessor(),
        Guid = new GuidAccessor(),
        Object = new ObjectAccessor(),
        UInt64 = new UInt64Accessor(),
        UInt32 = new UInt32Accessor(),
        UInt16 = new UInt16Accessor(),
        SByte = new SByteAccessor(),
        BigInteger = new BigIntegerAccessor();
    /// <summary>
    /// 内建数据读取器
    /// </summary>
    static readonly IDictionary<string, DataAccessor> _BuiltinAccessors =
    (
        from x in new DataAccessor[]
        {
            Integer, String, Long, DateTime, Boolean, Double, Single, Decimal, ByteArray, Short, Byte,
            Guid, TimeSpan, BooleanArray, Json, Object, UInt64, UInt32, UInt16, SByte, BigInteger
        }
        select x
    ).ToDictionary(x => x.Symbol, StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// The CLR type that Read returns and TryParseValue produces; the default Symbol is derived
    /// from it.
    /// </summary>
    public abstract Type Map { get; }

    /// <summary>
    /// A type directly in the System namespace uses its short name, so typeof(Guid) gives "Guid",
    /// while a type in any other namespace, such as System.Numerics, gives its namespace-qualified
    /// full name. Overrides replace this, as IntegerAccessor does with "int".
    /// </summary>
    public virtual string Symbol
    {
        get
        {
            if (Map.Namespace == "System")
                return Map.Name;
            return Map.FullName;
        }
    }

    /// <summary>
    /// Reads the column at index in the reader's current row and returns it boxed as the Map type.
    /// </summary>
    public abstract object Read(DbDataReader reader, int index);
    /// <summary>
    /// Returns false and sets value to null when the text is not accepted; the numeric and date
    /// overrides shown pass no format provider, so current-culture rules apply.
    /// </summary>
    public abstract bool TryParseValue(string strValue, out object value);

    /// <summary>
    /// The lookup ignores case, so "INT" and "Int" both give IntegerAccessor; an unknown symbol
    /// returns false with a null accessor, and a null str makes the dictionary lookup throw
    /// ArgumentNullException.
    /// </summary>
    public static bool TryParse(string str, out DataAccessor accessor)
    {
        if (_BuiltinAccessors.ContainsKey(str))
        {
            accessor = _BuiltinAccessors[str];
            return true;
        }
        accessor = null;
        return false;
    }

    public static DataAccessor CreateTupleAccessor(params DataAccessor[] accessors)
    {
        return TupleAccessor.Create(accessors);
    }
}

internal sealed class IntegerAccessor : DataAccessor
{
    public override Type Map => typeof(int);

    public override string Symbol => "int";

    public override object Read(DbDataReader reader, int index) => reader.GetInt32(index);

    /// <summary>
    /// Accepts only text that Int32.TryParse accepts; out-of-range text such as "3000000000" fails
    /// and leaves value null instead of wrapping.
    /// </summary>
    public override bool TryParseValue(string strValue, out object value)
    {
        if (Int32.TryParse(strValue, out int i32))
        {
            value = i32;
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

    public override object Read(DbDataReader reader, int index) => reader.GetString(index);

    /// <summary>
    /// Every input succeeds and is passed through unchanged, including null and the empty string.
    /// </summary>
    public override bool TryParseValue(string strValue, out object value)
    {
        value = strValue;
        return true;
    }
}

internal sealed class LongAccessor : DataAccessor
{
    public override Type Map => typeof(Int64);

    public override string Symbol => "long";

    public override object Read(DbDataReader reader, int index) => reader.GetInt64(index);

    public override bool TryParseValue(string strValue, out object value)
    {
        if (Int64.TryParse(strValue, out long i64))
        {
            value = i64;
            return true;
        }
        value = null;
        return false;
    }
}

internal sealed class DateTimeAccessor : DataAccessor
{
    public override Type Map => typeof(DateTime);

    public override string Symbol => "DateTime";

    public override object Read(DbDataReader reader, int index) => reader.GetDateTime(index);

    public override bool TryParseValue(string strValue, out object value)
    {
        // A general culture-sensitive parse is tried first; only when it fails is the text read as
        // exactly eight digits, year then month then day, with no separators.
        if (System.DateTime.TryParse(strValue, out DateTime dt))
        {
            value = dt;
            return true;
        }
        if (System.DateTime.TryParseExact(strValue, "yyyyMMdd", null, DateTimeStyles.None, out DateTime res))
        {
            value = res;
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

    public override object Read(DbDataReader reader, int index) => reader.GetBoolean(index);

    /// <summary>
    /// bool.TryParse handles "true" and "false" in any case. After that, y, yes, 1 and t mean true
    /// and n, no, 0 and f mean false, all compared ignoring case, so "YES" gives true. Anything
    /// else, such as "2" or an empty string, fails with value null.
    /// </summary>
    public override bool TryParseValue(string strValue, out object value)
    {
        if (bool.TryParse(strValue, out bool b8))
        {
            value = b8;
            return true;
        }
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
    public override Type Map => typeof(Double);

    public override string Symbol => "double";

    public override object Read(DbDataReader reader, int index) => reader.GetDouble(index);

    public override bool TryParseValue(string strValue, out object value)
    {
        if (double.TryParse(strValue, out double fp64))
        {
            value = fp64;
            return true;
        }
        value = null;
        return false;
    }
}

internal sealed class SingleAccessor : DataAccessor
{
    public override Type Map => typeof(Single);

    public override string Symbol => "single";

    public override object Read(DbDataReader reader, int index) => reader.GetFloat(index);

    public override bool TryParseValue(string strValue, out object value)
    {
        if (float.TryParse(strValue, out float fp32))
        {
            value = fp32;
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

    /// <summary>
    /// Columns reported as double are converted to decimal. Any other type is unboxed directly as
    /// decimal, which throws unless the value already is one.
    /// </summary>
    public override object Read(DbDataReader reader, int index)
    {
        // The reported field type picks the getter; the (decimal) conversion of a double throws
        // OverflowException for NaN, infinity, or magnitudes beyond decimal's range.
        Type t = reader.GetFieldType(index);
        if (t == typeof(decimal))
            return reader.GetDecimal(index);
        if (t == typeof(double))
            return (decimal)reader.GetDouble(index);
        return (decimal)reader.GetValue(index);
    }

    public override bool TryParseValue(string strValue, out object value)
    {
        // Text outside decimal's range fails and leaves value null.
        if (decimal.TryParse(strValue, out decimal decimal128))
        {
            value = decimal128;
            return true;
        }
        value = null;
        return false;
    }
}
