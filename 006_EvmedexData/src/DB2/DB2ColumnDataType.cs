/*
 * Describes DB2 column types as immutable ColumnDataType values and turns DB2 type declarations
 * such as "varchar(20) not null" back into them. Each static factory fixes the name, DataAccessor,
 * size and scale for one type, and parameterised types build their Name from their arguments, so a
 * parsed type gets a normalised spelling. The one-argument Parse strips a NOT NULL or NULL marker
 * to settle nullability, then hands the rest to the three-argument Parse. That overload tries
 * case-insensitive regexes in a set order and calls the first matching factory. A declaration that
 * matches none comes back as a failed AmicableResult instead of a thrown exception.
 */
using System;
using System.Text.RegularExpressions;

using Evmedex;
using Evmedex.Data.Modelling;

namespace Evmedex.Data.DB2;

/// <summary>
/// Instances are only created through the static factories, because the constructor is private, and
/// every property is get-only, so a value never changes after creation.
/// </summary>
internal sealed class DB2ColumnDataType : ColumnDataType
{
    /// <summary>
    /// Stores the arguments exactly as given and does no checks, so a negative or zero size passed
    /// to a factory is kept as it is.
    /// </summary>
    private DB2ColumnDataType(string name, DataAccessor accessor, int? size, int? scale, bool isAutoInc, bool isNullable)
    {
        Name = name;
        Accessor = accessor;
        Size = size;
        Scale = scale;
        IsAutoInc = isAutoInc;
        IsNullable = isNullable;
    }

    public override string Name { get; }

    public override DataAccessor Accessor { get; }

    public override int? Size { get; }

    public override int? Scale { get; }

    public override bool IsAutoInc { get; }

    public override bool IsNullable { get; }

    /// <summary>
    /// The INT, INTEGER, BIGINT and SMALLINT factories are the only ones that take isAutoInc, and
    /// all four default to a non-nullable column when called directly.
    /// </summary>
    public static ColumnDataType INT(bool isAutoInc = false, bool isNullable = false)
    {
        return new DB2ColumnDataType("INT", DataAccessor.Integer, 4, 0, isAutoInc, isNullable);
    }

    public static ColumnDataType INTEGER(bool isAutoInc = false, bool isNullable = false)
    {
        return new DB2ColumnDataType("INTEGER", DataAccessor.Integer, 4, 0, isAutoInc, isNullable);
    }

    public static ColumnDataType BIGINT(bool isAutoInc = false, bool isNullable = false)
    {
        return new DB2ColumnDataType("BIGINT", DataAccessor.Long, 8, 0, isAutoInc, isNullable);
    }

    public static ColumnDataType SMALLINT(bool isAutoInc = false, bool isNullable = false)
    {
        return new DB2ColumnDataType("SMALLINT", DataAccessor.Short, 2, 0, isAutoInc, isNullable);
    }

    /// <summary>
    /// FLOAT, DECFLOAT, DOUBLE and REAL always pass false for auto-increment and set Scale to 0, so
    /// a caller cannot mark a floating-point column as auto-incrementing.
    /// </summary>
    public static ColumnDataType FLOAT(bool isNullable = false)
    {
        return new DB2ColumnDataType("FLOAT", DataAccessor.Double, 8, 0, false, isNullable);
    }

    public static ColumnDataType DECFLOAT(bool isNullable = false)
    {
        return new DB2ColumnDataType("DECFLOAT", DataAccessor.Double, 8, 0, false, isNullable);
    }

    public static ColumnDataType DOUBLE(bool isNullable = false)
    {
        return new DB2ColumnDataType("DOUBLE", DataAccessor.Double, 8, 0, false, isNullable);
    }

    public static ColumnDataType REAL(bool isNullable = false)
    {
        return new DB2ColumnDataType("REAL", DataAccessor.Single, 4, 0, false, isNullable);
    }

    /// <summary>
    /// Size holds the precision and Scale the digit count after the point, and both also appear in
    /// Name, so DECIMAL(10, 2) gives Name "DECIMAL (10,2)", Size 10, Scale 2.
    /// </summary>
    public static ColumnDataType DECIMAL(int size, int scale, bool isNullable = false)
    {
        return new DB2ColumnDataType($"DECIMAL ({size},{scale})", DataAccessor.Decimal, size, scale, false, isNullable);
    }

    public static ColumnDataType NUMERIC(int size, int scale, bool isNullable = false)
    {
        return new DB2ColumnDataType($"NUMERIC ({size},{scale})", DataAccessor.Decimal, size, scale, false, isNullable);
    }

    /// <summary>
    /// The string and binary factories put the length into both Size and Name and leave Scale at 0,
    /// so VARCHAR(20) gives Name "VARCHAR (20)" and Size 20.
    /// </summary>
    public static ColumnDataType VARCHAR(int size, bool isNullable = false)
    {
        return new DB2ColumnDataType($"VARCHAR ({size})", DataAccessor.String, size, 0, false, isNullable);
    }

    public static ColumnDataType CHAR(int size, bool isNullable = false)
    {
        return new DB2ColumnDataType($"CHAR ({size})", DataAccessor.String, size, 0, false, isNullable);
    }

    public static ColumnDataType CHARACTER(int size, bool isNullable = false)
    {
        return new DB2ColumnDataType($"CHARACTER ({size})", DataAccessor.String, size, 0, false, isNullable);
    }

    public static ColumnDataType CLOB(int size, bool isNullable = false)
    {
        return new DB2ColumnDataType($"CLOB ({size})", DataAccessor.String, size, 0, false, isNullable);
    }

    public static ColumnDataType DBCLOB(int size, bool isNullable = false)
    {
        return new DB2ColumnDataType($"DBCLOB ({size})", DataAccessor.String, size, 0, false, isNullable);
    }

    public static ColumnDataType DATE(bool isNullable = false)
    {
        return new DB2ColumnDataType("DATE", DataAccessor.DateTime, 4, 0, false, isNullable);
    }

    public static ColumnDataType TIME(bool isNullable = false)
    {
        return new DB2ColumnDataType("TIME", DataAccessor.DateTime, 4, 0, false, isNullable);
    }

    /// <summary>
    /// Unlike most factories, TIMESTAMP and BOOLEAN have no default for isNullable, so callers must
    /// always state it.
    /// </summary>
    public static ColumnDataType TIMESTAMP(bool isNullable)
    {
        return new DB2ColumnDataType("TIMESTAMP", DataAccessor.DateTime, 8, 0, false, isNullable);
    }

    public static ColumnDataType BINARY(int size, bool isNullable = false)
    {
        return new DB2ColumnDataType($"BINARY ({size})", DataAccessor.ByteArray, size, 0, false, isNullable);
    }

    public static ColumnDataType VARBINARY(int size, bool isNullable = false)
    {
        return new DB2ColumnDataType($"VARBINARY ({size})", DataAccessor.ByteArray, size, 0, false, isNullable);
    }

    public static ColumnDataType GRAPHIC(int size, bool isNullable = false)
    {
        return new DB2ColumnDataType($"GRAPHIC ({size})", DataAccessor.ByteArray, size, 0, false, isNullable);
    }

    public static ColumnDataType VARGRAPHIC(int size, bool isNullable = false)
    {
        return new DB2ColumnDataType($"VARGRAPHIC ({size})", DataAccessor.ByteArray, size, 0, false, isNullable);
    }

    public static ColumnDataType BLOB(int size, bool isNullable = false)
    {
        return new DB2ColumnDataType($"BLOB ({size})", DataAccessor.ByteArray, size, 0, false, isNullable);
    }

    public static ColumnDataType BOOLEAN(bool isNullable)
    {
        return new DB2ColumnDataType("BOOLEAN", DataAccessor.Boolean, 2, 0, false, isNullable);
    }

    /// <summary>
    /// Keeps the given name as it is and reads values through the ByteArray accessor with Size 0;
    /// Parse never returns this type, so only code that calls CUSTOM directly produces it.
    /// </summary>
    public static ColumnDataType CUSTOM(string customTypeName, bool isNullable)
    {
        return new DB2ColumnDataType(customTypeName, DataAccessor.ByteArray, 0, 0, false, isNullable);
    }

    /// <summary>
    /// This pattern is tried before NULLPattern, because NULLPattern would also match the NULL
    /// inside "NOT NULL" and leave "NOT" behind in the type text.
    /// </summary>
    private static readonly Regex NOTNULLPattern = new(@"NOT\s+NULL",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    /// <summary>
    /// Unanchored, so it finds the first "NULL" anywhere in the declaration and removes only that
    /// one.
    /// </summary>
    private static readonly Regex NULLPattern = new(@"NULL",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly Regex BIGINTPattern = new(@"^BIGINT$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly Regex INTPattern = new(@"^INT$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly Regex INTEGERPattern = new(@"^INTEGER$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly Regex SMALLINTPattern = new(@"^SMALLINT$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly Regex FLOATPattern = new(@"^FLOAT$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly Regex DECFLOATPattern = new(@"^DECFLOAT$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    /// <summary>
    /// This pattern has no closing $, so any text starting with DOUBLE matches, for example "DOUBLE
    /// PRECISION".
    /// </summary>
    private static readonly Regex DOUBLEPattern = new(@"^DOUBLE",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly Regex REALPattern = new(@"^REAL$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    /// <summary>
    /// Digits only, with optional whitespace around the comma. "DECIMAL(10,2)", "DECIMAL (
    /// 10,2 )" and "DECIMAL (10, 2)" all match.
    /// </summary>
    private static readonly Regex DECIMALPattern = new((
        @"^DECIMAL\s*"
        + @"\(\s*(\d+)\s*\,\s*(\d+)\s*\)$"),
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly Regex NUMERICPattern = new((
        @"^NUMERIC\s*"
        + @"\(\s*(\d+)\s*\,\s*(\d+)\s*\)$"),
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly Regex VARCHARPattern = new((
        @"^VARCHAR\s*"
        + @"\(\s*(\d+)\s*\)$"),
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    /// <summary>
    /// A "(" must follow CHAR after optional spaces, so "CHARACTER (5)" never matches here and
    /// still reaches CHARACTERPattern.
    /// </summary>
    private static readonly Regex CHARPattern = new((
        @"^CHAR\s*"
        + @"\(\s*(\d+)\s*\)$"),
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly Regex CHARACTERPattern = new((
        @"^CHARACTER\s*"
        + @"\(\s*(\d+)\s*\)$"),
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly Regex CLOBPattern = new((
        @"^CLOB\s*"
        + @"\(\s*(\d+)\s*\)$"),
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly Regex DBCLOBPattern = new((
        @"^DBCLOB\s*"
        + @"\(\s*(\d+)\s*\)$"),
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly Regex DATEPattern = new(@"^DATE$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    /// <summary>
    /// This pattern has no closing $, so it also matches "TIMESTAMP"; that is why Parse tests
    /// TIMESTAMPPattern first.
    /// </summary>
    private static readonly Regex TIMEPattern = new(@"^TIME",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly Regex TIMESTAMPPattern = new(@"^TIMESTAMP",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly Regex BINARYPattern = new((
        @"^BINARY\s*"
        + @"\(\s*(\d+)\s*\)$"),
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly Regex VARBINARYPattern = new((
        @"^VARBINARY\s*"
        + @"\(\s*(\d+)\s*\)$"),
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly Regex GRAPHICPattern = new((
        @"^GRAPHIC\s*"
        + @"\(\s*(\d+)\s*\)$"),
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly Regex VARGRAPHICPattern = new((
        @"^VARGRAPHIC\s*"
        + @"\(\s*(\d+)\s*\)$"),
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly Regex BLOBPattern = new((
        @"^BLOB\s*"
        + @"\(\s*(\d+)\s*\)$"),
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    private static readonly Regex BOOLEANPattern = new(@"^BOOLEAN$",
        RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    /// <summary>
    /// Example: "INTEGER NOT NULL" loses "NOT NULL", is trimmed to "INTEGER" and yields INTEGER
    /// with IsNullable false. "BIGINT" with no marker stays nullable. A null string makes the regex
    /// Match call throw ArgumentNullException.
    /// </summary>
    public static AmicableResult<ColumnDataType> Parse(string dataType)
    {
        // This overload has no way to mark auto-increment, so types parsed through it are never
        // auto-increment.
        var isAutoInc = false;
        // A declaration with no NULL or NOT NULL marker counts as nullable.
        var isNullable = true;
        var m = NOTNULLPattern.Match(dataType);

        if (m.Success)
        {
            isNullable = false;
            // Joins the text before and after the match and trims the ends, so "INT NOT NULL"
            // becomes "INT". Spaces inside the remaining text are kept, so a marker between other
            // words can leave a double space.
            dataType = (dataType[..m.Index] + dataType[(m.Index + m.Length)..]).Trim();
        }
        else
        {
            var mxx = NULLPattern.Match(dataType);

            if (mxx.Success)
            {
                isNullable = true;
                // Removes the NULL marker the same way as NOT NULL, so "CHAR(3) NULL" becomes
                // "CHAR(3)" before matching.
                dataType = (dataType[..mxx.Index] + dataType[(mxx.Index + mxx.Length)..]).Trim();
            }
        }

        return Parse(dataType, isAutoInc, isNullable);
    }

    /// <summary>
    /// Tests each pattern in turn and returns as soon as one matches, so order matters only where a
    /// pattern lacks its closing $. The text must already be free of nullability markers, because
    /// every pattern here is anchored at the start and most at the end.
    /// </summary>
    public static AmicableResult<ColumnDataType> Parse(string dataType, bool isAutoInc, bool isNullable)
    {
        var m = default(Match);

        // The four integer types are the only branches that pass isAutoInc on; every other branch
        // drops it.
        if (BIGINTPattern.Match(dataType).Success)
        {
            return AmicableResult<ColumnDataType>.From(BIGINT(isAutoInc, isNullable));
        }
        if (INTPattern.Match(dataType).Success)
        {
            return AmicableResult<ColumnDataType>.From(INT(isAutoInc, isNullable));
        }
        if (SMALLINTPattern.Match(dataType).Success)
        {
            return AmicableResult<ColumnDataType>.From(SMALLINT(isAutoInc, isNullable));
        }
        if (INTEGERPattern.Match(dataType).Success)
        {
            return AmicableResult<ColumnDataType>.From(INTEGER(isAutoInc, isNullable));
        }

        // Group 1 holds only digits, so int.Parse cannot see a bad format. A length too large for
        // an int makes it throw OverflowException instead of returning a Failure, and the same
        // holds for every sized branch below.
        m = VARCHARPattern.Match(dataType);
        if (m.Success)
        {
            return AmicableResult<ColumnDataType>.From(VARCHAR(int.Parse(m.Groups[1].Value), isNullable));
        }

        m = CHARPattern.Match(dataType);
        if (m.Success)
        {
            return AmicableResult<ColumnDataType>.From(CHAR(int.Parse(m.Groups[1].Value), isNullable));
        }

        m = CHARACTERPattern.Match(dataType);
        if (m.Success)
        {
            return AmicableResult<ColumnDataType>.From(CHARACTER(int.Parse(m.Groups[1].Value), isNullable));
        }
        m = CLOBPattern.Match(dataType);
        if (m.Success)
        {
            return AmicableResult<ColumnDataType>.From(CLOB(int.Parse(m.Groups[1].Value), isNullable));
        }
        m = DBCLOBPattern.Match(dataType);
        if (m.Success)
        {
            return AmicableResult<ColumnDataType>.From(DBCLOB(int.Parse(m.Groups[1].Value), isNullable));
        }

        // TIMESTAMP must come before TIME, because the unanchored TIMEPattern would otherwise turn
        // "TIMESTAMP" into a TIME column.
        if (TIMESTAMPPattern.Match(dataType).Success)
        {
            return AmicableResult<ColumnDataType>.From(TIMESTAMP(isNullable));
        }
        // Any text starting with TIME that TIMESTAMPPattern did not take, such as "TIME WITH
        // ZONE", also maps to TIME.
        if (TIMEPattern.Match(dataType).Success)
        {
            return AmicableResult<ColumnDataType>.From(TIME(isNullable));
        }
        if (DATEPattern.Match(dataType).Success)
        {
            return AmicableResult<ColumnDataType>.From(DATE(isNullable));
        }
        if (FLOATPattern.Match(dataType).Success)
        {
            return AmicableResult<ColumnDataType>.From(FLOAT(isNullable));
        }
        if (DECFLOATPattern.Match(dataType).Success)
        {
            return AmicableResult<ColumnDataType>.From(DECFLOAT(isNullable));
        }
        if (REALPattern.Match(dataType).Success)
        {
            return AmicableResult<ColumnDataType>.From(REAL(isNullable));
        }
        if (DOUBLEPattern.Match(dataType).Success)
        {
            return AmicableResult<ColumnDataType>.From(DOUBLE(isNullable));
        }

        // Both groups are taken, so "DECIMAL (10, 2)" gives precision 10 and scale 2. The pattern
        // needs exactly two numbers, so "DECIMAL" or "DECIMAL(10)" alone falls through to the
        // failure at the end.
        m = DECIMALPattern.Match(dataType);
        if (m.Success)
        {
            return AmicableResult<ColumnDataType>.From(DECIMAL(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), isNullable));
        }

        m = NUMERICPattern.Match(dataType);
        if (m.Success)
        {
            return AmicableResult<ColumnDataType>.From(NUMERIC(int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), isNullable));
        }

        m = BINARYPattern.Match(dataType);
        if (m.Success)
        {
            return AmicableResult<ColumnDataType>.From(BINARY(int.Parse(m.Groups[1].Value), isNullable));
        }

        m = VARBINARYPattern.Match(dataType);
        if (m.Success)
        {
            return AmicableResult<ColumnDataType>.From(VARBINARY(int.Parse(m.Groups[1].Value), isNullable));
        }
        m = GRAPHICPattern.Match(dataType);
        if (m.Success)
        {
            return AmicableResult<ColumnDataType>.From(GRAPHIC(int.Parse(m.Groups[1].Value), isNullable));
        }
        m = VARGRAPHICPattern.Match(dataType);
        if (m.Success)
        {
            return AmicableResult<ColumnDataType>.From(VARGRAPHIC(int.Parse(m.Groups[1].Value), isNullable));
        }
        m = BLOBPattern.Match(dataType);
        if (m.Success)
        {
            return AmicableResult<ColumnDataType>.From(BLOB(int.Parse(m.Groups[1].Value), isNullable));
        }

        if (BOOLEANPattern.Match(dataType).Success)
        {
            return AmicableResult<ColumnDataType>.From(BOOLEAN(isNullable));
        }

        // Returns a failed result instead of throwing; the ArgumentException message ends with the
        // dataType text as it was after marker removal, and its parameter name is "dataType".
        return AmicableResult<ColumnDataType>.Failure(new ArgumentException("无效的数据类型：" + dataType, nameof(dataType)));
    }
}
