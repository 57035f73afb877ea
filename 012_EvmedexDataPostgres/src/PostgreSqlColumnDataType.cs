/*
 * Builds PostgreSQL column type descriptors, each pairing an SQL type name with a DataAccessor, a
 * size, a scale and the auto-increment and nullability flags. Static factories create every
 * instance. Three Parse overloads turn input into those factories. One takes a DDL-style
 * description: it strips NOT NULL or NULL, rewrites serial names to integer names and matches the
 * remaining text against DataTypePattern. Another takes a catalog type name plus a lazily computed
 * size value and maps it with a switch. Unmatched descriptions fail through AmicableResult, while
 * unknown catalog names fall back to a Custom string-read type.
 */
using Evmedex.Data.Modelling;
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace Evmedex.Data.Postgres;
internal sealed class PostgreSQLColumnDataType : ColumnDataType
{
    /// <summary>
    /// Private, so the name, accessor and size of a descriptor can only be combined through the
    /// static factories below.
    /// </summary>
    private PostgreSQLColumnDataType(string name, DataAccessor accessor, int? size, int? scale, bool isAutoInc, bool isNullable)
    {
        Name = name; Accessor = accessor; Size = size; Scale = scale; IsAutoInc = isAutoInc; IsNullable = isNullable;
    }

    public override string Name { get; }
    public override DataAccessor Accessor { get; }
    public override int? Size { get; }
    public override int? Scale { get; }
    public override bool IsAutoInc { get; }
    public override bool IsNullable { get; }

    /// <summary>
    /// Integer factories use the byte width as size and 0 as scale, and are the only ones that pass
    /// isAutoInc through.
    /// </summary>
    public static ColumnDataType int2(bool isAutoInc, bool isNullable)
        => new PostgreSQLColumnDataType("smallint", DataAccessor.Short, 2, 0, isAutoInc, isNullable);

    public static ColumnDataType int4(bool isAutoInc, bool isNullable)
        => new PostgreSQLColumnDataType("integer", DataAccessor.Integer, 4, 0, isAutoInc, isNullable);

    public static ColumnDataType int8(bool isAutoInc, bool isNullable)
        => new PostgreSQLColumnDataType("bigint", DataAccessor.Long, 8, 0, isAutoInc, isNullable);

    /// <summary>
    /// The scale is embedded in the name, so numeric(10,2) yields the name "numeric(10,2)" with
    /// Size 10 and Scale 2.
    /// </summary>
    public static ColumnDataType numeric(int size, int scale, bool isNullable)
    {
        return new PostgreSQLColumnDataType($"numeric({size},{scale})",
            DataAccessor.Decimal, size, scale, false, isNullable);
    }

    public static ColumnDataType real(bool isNullable)
        => new PostgreSQLColumnDataType($"real",
            DataAccessor.Single, 4, 0, false, isNullable);

    public static ColumnDataType @double(bool isNullable)
        => new PostgreSQLColumnDataType($"double precision",
            DataAccessor.Double, 8, 0, false, isNullable);

    /// <summary>
    /// Money is read through the same Double accessor as double precision, so only the name tells
    /// the two apart.
    /// </summary>
    public static ColumnDataType money(bool isNullable)
        => new PostgreSQLColumnDataType($"money",
            DataAccessor.Double, 8, 0, false, isNullable);

    public static ColumnDataType varchar(int size, bool isNullable)
        => new PostgreSQLColumnDataType($"varchar({size})",
            DataAccessor.String, size, 0, false, isNullable);

    public static ColumnDataType @char(int size, bool isNullable)
        => new PostgreSQLColumnDataType($"char({size})",
            DataAccessor.String, size, 0, false, isNullable);

    /// <summary>
    /// Text reports size 0. Bytea, json and Custom types do the same, since none carries a declared
    /// length here.
    /// </summary>
    public static ColumnDataType text(bool isNullable)
        => new PostgreSQLColumnDataType($"text",
            DataAccessor.String, 0, 0, false, isNullable);

    public static ColumnDataType bytea(bool isNullable)
        => new PostgreSQLColumnDataType("bytea",
            DataAccessor.ByteArray, 0, 0, false, isNullable);

    public static ColumnDataType timestamp(bool isNullable)
        => new PostgreSQLColumnDataType("timestamp",
            DataAccessor.DateTime, 8, 0, false, isNullable);

    public static ColumnDataType timestamptz(bool isNullable)
        => new PostgreSQLColumnDataType("timestamptz",
            DataAccessor.DateTime, 8, 0, false, isNullable);

    public static ColumnDataType date(bool isNullable)
        => new PostgreSQLColumnDataType("date",
            DataAccessor.DateTime, 4, 0, false, isNullable);

    public static ColumnDataType time(bool isNullable)
        => new PostgreSQLColumnDataType("time",
            DataAccessor.DateTime, 4, 0, false, isNullable);
    public static ColumnDataType timetz(bool isNullable)
        => new PostgreSQLColumnDataType("timetz",
            DataAccessor.DateTime, 4, 0, false, isNullable);

    public static ColumnDataType interval(bool isNullable)
        => new PostgreSQLColumnDataType("interval",
            DataAccessor.TimeSpan, 4, 0, false, isNullable);

    public static ColumnDataType boolean(bool isNullable)
        => new PostgreSQLColumnDataType("boolean",
            DataAccessor.Boolean, 2, 0, false, isNullable);

    /// <summary>
    /// The size is the declared bit count, and values are read through the BooleanArray accessor.
    /// </summary>
    public static ColumnDataType bit(int size, bool isNullable)
        => new PostgreSQLColumnDataType($"bit({size})",
            DataAccessor.BooleanArray, size, 0, false, isNullable);

    public static ColumnDataType uuid(bool isNullable)
        => new PostgreSQLColumnDataType($"uuid",
            DataAccessor.Guid, 16, 0, false, isNullable);

    public static ColumnDataType json(bool isNullable)
        => new PostgreSQLColumnDataType($"json",
            DataAccessor.Json, 0, 0, false, isNullable);

    /// <summary>
    /// Used for types without a dedicated factory: size and scale are 0, and the type is never
    /// auto-increment.
    /// </summary>
    public static ColumnDataType Custom(string name, DataAccessor accessor, bool isNullable)
    {
        return new PostgreSQLColumnDataType(name, accessor, 0, 0, false, isNullable);
    }

    /// <summary>
    /// For example, "bigserial NOT NULL" loses "NOT NULL" (not nullable), then the 9-character
    /// "bigserial" becomes "int8" with isAutoInc set, and Parse("int8", true, false) returns the
    /// int8 type.
    /// </summary>
    public static AmicableResult<ColumnDataType> Parse(string description)
    {
        bool isAutoInc = false;
        // A description with no null keyword at all therefore yields a nullable column.
        bool isNullable = true;
        description = description.Trim();
        // NOT NULL is tested first because NULLPattern would also match the "null" inside "not
        // null" and leave a stray "not" in the description.
        var notnull = NotNullPattern.Match(description);
        if (notnull.Success)
        {
            isNullable = false;
            // Cuts the matched text out so that only the type remains for DataTypePattern, which
            // is anchored at both ends.
            description = (description.Substring(0, notnull.Index) + description.Substring(notnull.Index + notnull.Length)).Trim();
        }
        else
        {
            var nullMatch = NULLPattern.Match(description);
            if (nullMatch.Success)
            {
                // An explicit NULL gives the same result as no keyword; the match is found only so
                // it can be removed from the text.
                isNullable = true;
                description = (description.Substring(0, nullMatch.Index) + description.Substring(nullMatch.Index + nullMatch.Length)).Trim();
            }
        }
        var serialmatch = SerialPattern.Match(description);
        if (serialmatch.Success)
        {
            isAutoInc = true;
            string name;
            // Match lengths tell the variants apart: "serial" has 6 characters and becomes int4,
            // "bigserial" has 9 and becomes int8, and "smallserial" (11) falls to int2.
            if (serialmatch.Length == 6) name = "int4";
            else if (serialmatch.Length == 9) name = "int8";
            else name = "int2";
            // The serial word is replaced in place by an integer name that DataTypePattern
            // recognises.
            description = (description.Substring(0, serialmatch.Index) + name + description.Substring(serialmatch.Index + serialmatch.Length)).Trim();
        }
        return Parse(description, isAutoInc, isNullable);
    }


    /// <summary>
    /// The size delegate is invoked only for numeric, varchar, char and bit, so callers can defer
    /// fetching the type modifier. Name matching ignores case through ToLower.
    /// </summary>
    public static ColumnDataType Parse(string typeName, bool isAutoInc, bool isNullable, Func<long> size)
    {
       
        switch (typeName.ToLower())
        {
            case "int4":
            case "int":
            case "integer":
                return PostgreSQLColumnDataType.int4(isAutoInc, isNullable);
            case "int2":
            case "smallint":
                return PostgreSQLColumnDataType.int2(isAutoInc, isNullable);
            case "int8":
            case "bigint":
                return PostgreSQLColumnDataType.int8(isAutoInc, isNullable);
            // The packed value holds the precision in the high 16 bits and the scale plus 4 in the
            // low 16 bits. For example, numeric(10,2) arrives as (10<<16)|6 = 655366, which gives
            // precision 10 and scale 6 - 4 = 2.
            case "numeric" or "decimal":
                var num = size();
                if(num > 0)
                {
                    int one = (int)(num >> 16);
                    int two = (int)(num & 0xFFFF);
                    return PostgreSQLColumnDataType.numeric(one, two - 4, isNullable);
                }
                // A value of zero or below yields numeric(0,0).
                return PostgreSQLColumnDataType.numeric(0, 0, isNullable);

            case "real" or "float4":
                return PostgreSQLColumnDataType.real(isNullable);
            case "float8" or "double precision":
                return PostgreSQLColumnDataType.@double(isNullable);
            case "money":
                return PostgreSQLColumnDataType.money(isNullable);

            case "varchar":
                // The value carries the declared length plus 4, so varchar(50) arrives as 54 and
                // yields 50.
                // A value below that offset means no length was declared, reported as plain varchar.
                var len = size();
                if (len > 4)
                    return PostgreSQLColumnDataType.varchar((int)len - 4, isNullable);
                return PostgreSQLColumnDataType.Custom("varchar", DataAccessor.String, isNullable);
            // Subtracts the same offset of 4 as varchar, so 14 becomes char(10).
            case "char" or "bpchar":
                return PostgreSQLColumnDataType.@char((int)size() - 4, isNullable);
            case "text":
                return PostgreSQLColumnDataType.text(isNullable);
            case "bytea":
                return PostgreSQLColumnDataType.bytea(isNullable);

            case "timestamp":
                return PostgreSQLColumnDataType.timestamp(isNullable);
            case "timestamptz":
                return PostgreSQLColumnDataType.timestamptz(isNullable);
            case "date":
                return PostgreSQLColumnDataType.date(isNullable);
            case "time":
                return PostgreSQLColumnDataType.time(isNullable);
            case "timetz":
                return PostgreSQLColumnDataType.timetz(isNullable);
            case "interval":
                return PostgreSQLColumnDataType.interval(isNullable);

            case "bool" or "boolean":
                return PostgreSQLColumnDataType.boolean(isNullable);
            // The value is used as the bit count directly, with no offset.
            case "bit":
                return PostgreSQLColumnDataType.bit((int)size(), isNullable);
            case "uuid":
                return PostgreSQLColumnDataType.uuid(isNullable);
            case "json":
                return PostgreSQLColumnDataType.json(isNullable);
            // Keeps the name as given, with or without the "public." prefix, and attaches a fresh
            // GeometryAccessor that deserializes JSON text into a GeoObject.
            case "geometry" or "public.geometry":
                return PostgreSQLColumnDataType.Custom(typeName, new GeometryAccessor(), isNullable);


            // Any other name becomes a Custom type read as a string, so this overload returns a
            // type for every input.
            default:
                return PostgreSQLColumnDataType.Custom(typeName, DataAccessor.String, isNullable);
        }
    }
    /// <summary>
    /// Matches the whole description against DataTypePattern and tests the capture groups in order.
    /// The first group that succeeded picks the factory, and groups 5, 6, 11, 13 and 22 supply the
    /// numeric arguments.
    /// </summary>
    public static AmicableResult<ColumnDataType> Parse(string description, bool isAutoInc, bool isNullable)
    {
        var m = DataTypePattern.Match(description);
        if (m.Success)
        {
            var g = m.Groups;
            // These group numbers follow the order of the parentheses in DataTypePattern. Adding
            // or reordering groups there shifts every index used below.
            if (g[1].Success) // smallint
                return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.int2(isAutoInc, isNullable));
            if (g[2].Success) // integer
                return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.int4(isAutoInc, isNullable));
            if (g[3].Success) // bigint
                return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.int8(isAutoInc, isNullable));
            // Group 5 is the precision and group 6 the scale. "decimal(12, 3)" therefore becomes a
            // type named "numeric(12,3)", so decimal is normalised to numeric.
            if (g[4].Success) // numeric(x,y)
                return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.numeric(int.Parse(g[5].Value), int.Parse(g[6].Value), isNullable));
            if (g[7].Success) // real
                return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.real(isNullable));
            if (g[8].Success) // double
                return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.@double(isNullable));
            if (g[9].Success) // money
                return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.money(isNullable));
            if (g[10].Success) // varchar(n)
                return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.varchar(int.Parse(g[11].Value), isNullable));
            // This group also matches "bpchar(n)", and both spellings produce a char(n) type.
            if (g[12].Success) // char(n)
                return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.@char(int.Parse(g[13].Value), isNullable));
            if (g[14].Success) // text
                return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.text(isNullable));
            if (g[15].Success) // bytea
                return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.bytea(isNullable));
            // One group covers both spellings, so the captured text, compared without regard to
            // case, decides between timestamptz and timestamp.
            if (g[16].Success) // timestamp[tz]
            {
                if (string.Equals(g[16].Value, "timestamptz", StringComparison.OrdinalIgnoreCase))
                    return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.timestamptz(isNullable));
                return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.timestamp(isNullable));
            }
            if (g[17].Success) // date
                return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.date(isNullable));
            // As with timestamp, the captured text separates timetz from time.
            if (g[18].Success) // time[tz]
            {
                if (string.Equals(g[18].Value, "timetz", StringComparison.OrdinalIgnoreCase))
                    return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.timetz(isNullable));
                return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.time(isNullable));
            }
            if (g[19].Success) // interval
                return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.interval(isNullable));
            if (g[20].Success) // boolean
                return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.boolean(isNullable));
            if (g[21].Success) // bit(n)
                return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.bit(int.Parse(g[22].Value), isNullable));
            if (g[23].Success) // uuid
                return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.uuid(isNullable));
            if (g[24].Success) // json
                return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.json(isNullable));
            // The captured text, including any "public." prefix, becomes the Custom type name.
            if (g[25].Success) // geometry
                return AmicableResult<ColumnDataType>.From(PostgreSQLColumnDataType.Custom(g[25].Value, new GeometryAccessor(), isNullable));
            // Reached only if the pattern matched but none of the tested groups did.
            return AmicableResult<ColumnDataType>.Failure(new NotSupportedException());
        }

        // Any description that is not exactly one known type, such as "integer default 0", ends
        // here as a failure instead of throwing.
        return AmicableResult<ColumnDataType>.Failure(new NotImplementedException("data type " + description + " not implementated"));
    }

    /// <summary>
    /// Allows any run of whitespace, including line breaks, between "not" and "null", with case
    /// ignored.
    /// </summary>
    private readonly static Regex NotNullPattern = new Regex(@"not\s+null", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    /// <summary>
    /// Unanchored, so it matches "null" anywhere in the description, including inside longer words.
    /// </summary>
    private readonly static Regex NULLPattern = new Regex(@"null", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    /// <summary>
    /// Matches serial, smallserial or bigserial anywhere in the text, ignoring case.
    /// </summary>
    private readonly static Regex SerialPattern = new Regex(@"(?:small|big)?serial", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    /// <summary>
    /// Anchored with ^ and $, so the entire trimmed description must be one alternative. Whitespace
    /// is allowed around the parentheses and commas of sized types, and the only boolean spelling
    /// accepted here is "boolean".
    /// </summary>
    private readonly static Regex DataTypePattern = new Regex(@"^(?:((?:smallint)|(?:int2))|((?:integer)|(?:int4)|(?:int))|((?:bigint)|(?:int8))|((?:(?:decimal)|(?:numeric))\s*\(\s*(\d+)\s*\,\s*(\d+)\s*\))|((?:real)|(?:float4))|((?:double\s*precision)|(?:float8))|(money)|(varchar\s*\(\s*(\d+)\s*\))|((?:bp)?char\s*\(\s*(\d+)\s*\))|(text)|(bytea)|(timestamp(?:tz)?)|(date)|(time(?:tz)?)|(interval)|(boolean)|(bit\s*\(\s*(\d+)\s*\))|(uuid)|(json)|((?:public\.)?geometry))$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
}
