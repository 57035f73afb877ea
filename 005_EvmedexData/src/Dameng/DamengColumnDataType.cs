/*
 * Models the column types of the Dameng database as immutable ColumnDataType values and turns
 * column type text into them. Static factories build each type with its display name,
 * DataAccessor, size and scale, and fill in defaults when a length or precision is left out.
 * Parsing runs in two stages. The one-argument Parse trims the text and strips an IDENTITY clause
 * and a NOT NULL or NULL marker into flags. The three-argument Parse then tries anchored regular
 * expressions in turn and hands the captured numbers to the matching factory, and text that no
 * pattern accepts comes back as a failed AmicableResult carrying an ArgumentException.
 */
using Evmedex.Data.Modelling;
using System.Text.RegularExpressions;
using System.Linq.Expressions;

namespace Evmedex.Data.Dameng;

/// <summary>
/// Instances come from the static factories or from Parse. All six properties are set once in the
/// constructor and have no setters, so a value never changes after it is created.
/// </summary>
internal sealed class DamengColumnDataType : ColumnDataType
{
    /// <summary>
    /// Stores the arguments unchanged and checks none of them, so Size and Scale may be null or -1
    /// exactly as a factory passes them.
    /// </summary>
    public DamengColumnDataType(string name, DataAccessor accessor, int? size, int? scale, bool isAutoInc, bool isNullable)
    {
        Name = name;
        Accessor = accessor;
        Size = size;
        Scale = scale;
        IsAutoInc = isAutoInc;
        IsNullable = isNullable;
    }

    #region ColumnDataType 实现

    /// <summary>
    /// Name holds the text a factory built, such as "VARCHAR (50)" with a space before the
    /// parenthesis, not the text given to Parse. For example, "varchar2(50)" comes back as "VARCHAR
    /// (50)".
    /// </summary>
    public override string Name { get; }

    public override DataAccessor Accessor { get; }

    /// <summary>
    /// Size means different things per type. It is a character or byte length for CHAR, VARCHAR and
    /// the binary types, a fixed 1, 2, 4 or 8 for the integer types, and a precision for DECIMAL,
    /// FLOAT, DOUBLE, time and interval types. It is -1 for TEXT, IMAGE and BFILE.
    /// </summary>
    public override int? Size { get; }

    /// <summary>
    /// Scale is 0 for most types. DECIMAL keeps its digits after the point here, and the DAY, HOUR
    /// and MINUTE TO SECOND intervals and INTERVAL SECOND keep the fractional-second precision,
    /// which defaults to 6.
    /// </summary>
    public override int? Scale { get; }

    public override bool IsAutoInc { get; }

    public override bool IsNullable { get; }

    #endregion

    #region 静态方法

    /// <summary>
    /// Turns a numbered capture group into an int, or returns null when that optional group took no
    /// part in the match: "VARCHAR" gives null for group 1 and "VARCHAR(20)" gives 20. The groups
    /// capture \d+ only, so int.Parse sees only digits. A run too long for int, such as
    /// "CHAR(99999999999)", makes it throw OverflowException, which escapes Parse as an exception
    /// rather than a failed result.
    /// </summary>
    private static int? GetGroupValue(Match match, int index) =>
        match.Groups[index].Success ? int.Parse(match.Groups[index].Value) : null;

    #region 列数据类型

    /// <summary>
    /// An omitted length gives the bare name "CHAR" but Size 1, while CHAR(10) gives "CHAR (10)"
    /// and Size 10.
    /// </summary>
    public static ColumnDataType CHAR(int? size, bool isNullable = false) =>
        new DamengColumnDataType(size.HasValue ? $"CHAR ({size.Value})" : "CHAR", DataAccessor.String, size ?? 1, 0, false, isNullable);

    /// <summary>
    /// Unlike CHAR, an omitted length leaves Size at 0, with the bare name "VARCHAR".
    /// </summary>
    public static ColumnDataType VARCHAR(int? size, bool isNullable = false) =>
        new DamengColumnDataType(size.HasValue ? $"VARCHAR ({size.Value})" : "VARCHAR", DataAccessor.String, size ?? 0, 0, false, isNullable);

    /// <summary>
    /// Size is fixed at 18 and no length appears in the name.
    /// </summary>
    public static ColumnDataType ROWID(bool isNullable = false) =>
        new DamengColumnDataType($"ROWID", DataAccessor.String, 18, 0, false, isNullable);

    /// <summary>
    /// Precision is required here. An omitted scale is left out of the name but stored as Scale 0:
    /// DECIMAL(10, null) gives "DECIMAL (10)" with Scale 0, while DECIMAL(10, 2) gives "DECIMAL
    /// (10,2)".
    /// </summary>
    public static ColumnDataType DECIMAL(int size, int? scale, bool isNullable = false) =>
        new DamengColumnDataType(scale.HasValue ? $"DECIMAL ({size},{scale.Value})" : $"DECIMAL ({size})", DataAccessor.Decimal, size, scale ?? 0, false, isNullable);

    /// <summary>
    /// The integer factories take isAutoInc so that an IDENTITY flag from Parse survives. INTEGER,
    /// BIGINT, SMALLINT and TINYINT store 4, 8, 2 and 1 as Size.
    /// </summary>
    public static ColumnDataType INTEGER(bool isAutoInc = false, bool isNullable = false) =>
        new DamengColumnDataType($"INTEGER", DataAccessor.Integer, 4, 0, isAutoInc, isNullable);

    public static ColumnDataType BIGINT(bool isAutoInc = false, bool isNullable = false) =>
        new DamengColumnDataType($"BIGINT", DataAccessor.Long, 8, 0, isAutoInc, isNullable);

    public static ColumnDataType TINYINT(bool isAutoInc = false, bool isNullable = false) =>
        new DamengColumnDataType("TINYINT", DataAccessor.SByte, 1, 0, isAutoInc, isNullable);

    /// <summary>
    /// Stores Size 1 with DataAccessor.Byte, where TINYINT uses DataAccessor.SByte.
    /// </summary>
    public static ColumnDataType BYTE(bool isAutoInc = false, bool isNullable = false) =>
        new DamengColumnDataType("BYTE", DataAccessor.Byte, 1, 0, isAutoInc, isNullable);

    public static ColumnDataType SMALLINT(bool isAutoInc = false, bool isNullable = false) =>
        new DamengColumnDataType("SMALLINT", DataAccessor.Short, 2, 0, isAutoInc, isNullable);

    /// <summary>
    /// Unlike CHAR and VARCHAR, BINARY and VARBINARY pass a missing length straight through, so
    /// Size stays null.
    /// </summary>
    public static ColumnDataType BINARY(int? size, bool isNullable = false) =>
        new DamengColumnDataType(size.HasValue ? $"BINARY ({size.Value})" : "BINARY", DataAccessor.ByteArray, size, 0, false, isNullable);

    public static ColumnDataType VARBINARY(int? size, bool isNullable = false) =>
        new DamengColumnDataType(size.HasValue ? $"VARBINARY ({size.Value})" : "VARBINARY", DataAccessor.ByteArray, size, 0, false, isNullable);

    /// <summary>
    /// An omitted precision gives Size 4 and the bare name, while FLOAT(24) gives "FLOAT (24)" and
    /// Size 24.
    /// </summary>
    public static ColumnDataType FLOAT(int? precision, bool isNullable = false) =>
        new DamengColumnDataType(precision.HasValue ? $"FLOAT ({precision.Value})" : "FLOAT", DataAccessor.Single, precision ?? 4, 0, false, isNullable);

    public static ColumnDataType REAL(bool isNullable = false) =>
        new DamengColumnDataType("REAL", DataAccessor.Single, 4, 0, false, isNullable);

    /// <summary>
    /// The name always uses the two-word form "DOUBLE PRECISION", whatever spelling was parsed. An
    /// omitted precision gives Size 126.
    /// </summary>
    public static ColumnDataType DOUBLE(int? precision, bool isNullable = false) =>
        new DamengColumnDataType(precision.HasValue ? $"DOUBLE PRECISION ({precision.Value})" : "DOUBLE PRECISION", DataAccessor.Double, precision ?? 126, 0, false, isNullable);

    public static ColumnDataType BIT(bool isNullable = false) =>
        new DamengColumnDataType("BIT", DataAccessor.Boolean, 1, 0, false, isNullable);

    /// <summary>
    /// Size is fixed at 4. DATE maps to DataAccessor.DateTime, as every date and time factory here
    /// does.
    /// </summary>
    public static ColumnDataType DATE(bool isNullable = false) =>
        new DamengColumnDataType("DATE", DataAccessor.DateTime, 4, 0, false, isNullable);

    /// <summary>
    /// Size holds the precision, 0 when omitted: TIME(3) gives "TIME (3)" and Size 3.
    /// </summary>
    public static ColumnDataType TIME(int? precision, bool isNullable = false) =>
        new DamengColumnDataType(precision.HasValue ? $"TIME ({precision.Value})" : "TIME", DataAccessor.DateTime, precision ?? 0, 0, false, isNullable);

    /// <summary>
    /// The precision goes between TIME and WITH TIME ZONE, so TIMETZ(2) gives "TIME (2) WITH TIME
    /// ZONE".
    /// </summary>
    public static ColumnDataType TIMETZ(int? precision, bool isNullable = false) =>
        new DamengColumnDataType(precision.HasValue ? $"TIME ({precision.Value}) WITH TIME ZONE" : "TIME WITH TIME ZONE", DataAccessor.DateTime, precision ?? 0, 0, false, isNullable);

    public static ColumnDataType TIMESTAMP(int? precision, bool isNullable = false) =>
        new DamengColumnDataType(precision.HasValue ? $"TIMESTAMP ({precision.Value})" : "TIMESTAMP", DataAccessor.DateTime, precision ?? 0, 0, false, isNullable);

    public static ColumnDataType TIMESTAMPTZ(int? precision, bool isNullable = false) =>
        new DamengColumnDataType(precision.HasValue ? $"TIMESTAMP ({precision.Value}) WITH TIME ZONE" : "TIMESTAMP WITH TIME ZONE", DataAccessor.DateTime, precision ?? 0, 0, false, isNullable);

    /// <summary>
    /// Same layout as TIMESTAMPTZ with LOCAL inserted; an omitted precision gives Size 0.
    /// </summary>
    public static ColumnDataType TIMESTAMPLTZ(int? precision, bool isNullable = false) =>
        new DamengColumnDataType(precision.HasValue ? $"TIMESTAMP ({precision.Value}) WITH LOCAL TIME ZONE" : "TIMESTAMP WITH LOCAL TIME ZONE", DataAccessor.DateTime, precision ?? 0, 0, false, isNullable);

    /// <summary>
    /// The interval factories map to DataAccessor.TimeSpan and default the leading precision to 2.
    /// INTERVALYEARTOMONTH(4) gives "INTERVAL YEAR (4) TO MONTH" with Size 4.
    /// </summary>
    public static ColumnDataType INTERVALYEARTOMONTH(int? precision, bool isNullable = false) =>
        new DamengColumnDataType(precision.HasValue ? $"INTERVAL YEAR ({precision.Value}) TO MONTH" : "INTERVAL YEAR TO MONTH", DataAccessor.TimeSpan, precision ?? 2, 0, false, isNullable);

    public static ColumnDataType INTERVALYEAR(int? precision, bool isNullable = false) =>
        new DamengColumnDataType(precision.HasValue ? $"INTERVAL YEAR ({precision.Value})" : "INTERVAL YEAR", DataAccessor.TimeSpan, precision ?? 2, 0, false, isNullable);

    public static ColumnDataType INTERVALMONTH(int? precision, bool isNullable = false) =>
        new DamengColumnDataType(precision.HasValue ? $"INTERVAL MONTH ({precision.Value})" : "INTERVAL MONTH", DataAccessor.TimeSpan, precision ?? 2, 0, false, isNullable);

    public static ColumnDataType INTERVALDAY(int? precision, bool isNullable = false) =>
        new DamengColumnDataType(precision.HasValue ? $"INTERVAL DAY ({precision.Value})" : "INTERVAL DAY", DataAccessor.TimeSpan, precision ?? 2, 0, false, isNullable);

    public static ColumnDataType INTERVALDAYTOHOUR(int? precision, bool isNullable = false) =>
        new DamengColumnDataType(precision.HasValue ? $"INTERVAL DAY ({precision.Value}) TO HOUR" : "INTERVAL DAY TO HOUR", DataAccessor.TimeSpan, precision ?? 2, 0, false, isNullable);

    public static ColumnDataType INTERVALDAYTOMINUTE(int? precision, bool isNullable = false) =>
        new DamengColumnDataType(precision.HasValue ? $"INTERVAL DAY ({precision.Value}) TO MINUTE" : "INTERVAL DAY TO MINUTE", DataAccessor.TimeSpan, precision ?? 2, 0, false, isNullable);

    /// <summary>
    /// Both precisions are optional and are inserted independently. (3, null) gives "INTERVAL DAY
    /// (3) TO SECOND" with Size 3 and Scale 6, while (null, 2) gives "INTERVAL DAY TO SECOND (2)"
    /// with Size 2 and Scale 2.
    /// </summary>
    public static ColumnDataType INTERVALDAYTOSECOND(int? precision, int? secondPrecision, bool isNullable = false) =>
        new DamengColumnDataType($"INTERVAL DAY{(precision.HasValue ? $" ({precision.Value})" : string.Empty)} TO SECOND{(secondPrecision.HasValue ? $" ({secondPrecision.Value})" : string.Empty)}", DataAccessor.TimeSpan, precision ?? 2, secondPrecision ?? 6, false, isNullable);

    public static ColumnDataType INTERVALHOUR(int? precision, bool isNullable = false) =>
        new DamengColumnDataType(precision.HasValue ? $"INTERVAL HOUR ({precision.Value})" : "INTERVAL HOUR", DataAccessor.TimeSpan, precision ?? 2, 0, false, isNullable);

    public static ColumnDataType INTERVALHOURTOMINUTE(int? precision, bool isNullable = false) =>
        new DamengColumnDataType(precision.HasValue ? $"INTERVAL HOUR ({precision.Value}) TO MINUTE" : "INTERVAL HOUR TO MINUTE", DataAccessor.TimeSpan, precision ?? 2, 0, false, isNullable);

    /// <summary>
    /// Same scheme as INTERVALDAYTOSECOND, with HOUR as the leading field.
    /// </summary>
    public static ColumnDataType INTERVALHOURTOSECOND(int? precision, int? secondPrecision, bool isNullable = false) =>
        new DamengColumnDataType($"INTERVAL HOUR{(precision.HasValue ? $" ({precision.Value})" : string.Empty)} TO SECOND{(secondPrecision.HasValue ? $" ({secondPrecision.Value})" : string.Empty)}", DataAccessor.TimeSpan, precision ?? 2, secondPrecision ?? 6, false, isNullable);

    public static ColumnDataType INTERVALMINUTE(int? precision, bool isNullable = false) =>
        new DamengColumnDataType(precision.HasValue ? $"INTERVAL MINUTE ({precision.Value})" : "INTERVAL MINUTE", DataAccessor.TimeSpan, precision ?? 2, 0, false, isNullable);

    /// <summary>
    /// Same scheme again, with MINUTE as the leading field.
    /// </summary>
    public static ColumnDataType INTERVALMINUTETOSECOND(int? precision, int? secondPrecision, bool isNullable = false) =>
        new DamengColumnDataType($"INTERVAL MINUTE{(precision.HasValue ? $" ({precision.Value})" : string.Empty)} TO SECOND{(secondPrecision.HasValue ? $" ({secondPrecision.Value})" : string.Empty)}", DataAccessor.TimeSpan, precision ?? 2, secondPrecision ?? 6, false, isNullable);

    /// <summary>
    /// The scale is written only inside the precision's parentheses, so a scale given without a
    /// precision is absent from the name yet still sets Scale. (null, 3) gives "INTERVAL SECOND"
    /// with Size 2 and Scale 3, while (4, 2) gives "INTERVAL SECOND (4,2)".
    /// </summary>
    public static ColumnDataType INTERVALSECOND(int? precision, int? scale, bool isNullable = false) =>
        new DamengColumnDataType($"INTERVAL SECOND{(precision.HasValue ? $" ({precision.Value}{(scale.HasValue ? $",{scale.Value}" : string.Empty)})" : string.Empty)}", DataAccessor.TimeSpan, precision ?? 2, scale ?? 6, false, isNullable);

    /// <summary>
    /// Stores -1 as Size in place of a length, as IMAGE and BFILE also do.
    /// </summary>
    public static ColumnDataType TEXT(bool isNullable = false) =>
        new DamengColumnDataType("TEXT", DataAccessor.String, -1, 0, false, isNullable);

    public static ColumnDataType IMAGE(bool isNullable = false) =>
        new DamengColumnDataType("IMAGE", DataAccessor.ByteArray, -1, 0, false, isNullable);

    public static ColumnDataType BFILE(bool isNullable = false) =>
        new DamengColumnDataType("BFILE", DataAccessor.ByteArray, -1, 0, false, isNullable);

    #endregion

    /// <summary>
    /// The pattern is unanchored, so it finds the first IDENTITY anywhere in the text, together
    /// with an optional "(n,m)" pair whose numbers are then dropped. No space is allowed before the
    /// comma, so "IDENTITY(1 ,1)" removes only "IDENTITY" and leaves "(1 ,1)" behind.
    /// </summary>
    private static readonly Regex IdentityPattern = new Regex("IDENTITY\\s*(?:\\(\\s*\\d+\\,\\s*\\d+\\s*\\))?", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// At least one whitespace character must separate NOT and NULL. "NOTNULL" therefore is not
    /// taken as this marker; the NULL pattern then strips "NULL" from it and leaves "NOT".
    /// </summary>
    private static readonly Regex NOTNULLPattern = new Regex(@"NOT\s+NULL", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// Matches the bare word NULL anywhere in the text, with no word boundary.
    /// </summary>
    private static readonly Regex NULLPattern = new Regex("NULL", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// Accepts CHAR or CHARACTER with an optional length. The long form needs a space after it, so
    /// "CHARACTER (10)" matches but "CHARACTER(10)" and a bare "CHARACTER" do not.
    /// </summary>
    private static readonly Regex CharPattern = new Regex(@"^CHAR(?:ACTER )?\s*(?:\(\s*(\d+)\s*\))?$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// Also accepts VARCHAR2, which parses to the same VARCHAR type.
    /// </summary>
    private static readonly Regex VarCharPattern = new Regex(@"^VARCHAR2?\s*(?:\(\s*(\d+)\s*\))?$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex RowIdPattern = new Regex("^ROWID$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// Accepts NUMERIC, NUMER, DEC and DECIMAL with an optional precision and scale. The regex
    /// allows the precision to be missing, but Parse then reports failure.
    /// </summary>
    private static readonly Regex DecimalPattern = new Regex(@"^(?:NUMER(?:IC)?|DEC(?:IMAL)?)\s*(?:\(\s*(\d+)\s*(?:\,\s*(\d+)\s*)?\))?$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// Also accepts PLS_INTEGER, which becomes INTEGER.
    /// </summary>
    private static readonly Regex IntegerPattern = new Regex(@"^(?:PLS_)?INTEGER$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex BigIntPattern = new Regex(@"^BIGINT$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex TinyIntPattern = new Regex(@"^TINYINT$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex BytePattern = new Regex(@"^BYTE$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex SmallIntPattern = new Regex(@"^SMALLINT$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// The length is optional in both binary patterns, and whitespace is allowed before the
    /// parenthesis.
    /// </summary>
    private static readonly Regex BinaryPattern = new Regex(@"^BINARY(?:\s*\(\s*(\d+)\s*\))?$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex VarBinaryPattern = new Regex(@"^VARBINARY(?:\s*\(\s*(\d+)\s*\))?$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex FloatPattern = new Regex(@"^FLOAT(?:\s*\(\s*(\d+)\s*\))?$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex RealPattern = new Regex(@"^REAL$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// Matches DOUBLE, DOUBLE PRECISION or DOUBLE(n) but not DOUBLE PRECISION(n), since the two
    /// suffixes are alternatives.
    /// </summary>
    private static readonly Regex DoublePattern = new Regex(@"^DOUBLE(?:(?:\s+PRECISION)|(?:\s*\(\s*(\d+)\s*\)))?$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex BitPattern = new Regex(@"^BIT$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex DatePattern = new Regex(@"^DATE$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// The TIME precision accepts a single digit from 0 to 6, so TIME(7) or TIME(10) fails to
    /// parse.
    /// </summary>
    private static readonly Regex TimePattern = new Regex(@"^TIME(?:\s*\(\s*([0-6])\s*\))?$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex TimeTZPattern = new Regex(@"^TIME(?:\s*\(\s*([0-6])\s*\))?\s+WITH\s+TIME\s+ZONE$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// DATETIME is accepted as another spelling and becomes TIMESTAMP. Unlike TIME, the timestamp
    /// patterns accept a precision of any digit count.
    /// </summary>
    private static readonly Regex TimestampPattern = new Regex(@"^(?:TIMESTAMP(?:\s*\(\s*(\d+)\s*\))?|DATETIME)$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex TimestampTZPattern = new Regex(@"^TIMESTAMP(?:\s*\(\s*(\d+)\s*\))?\s+WITH\s+TIME\s+ZONE$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex TimestampLTZPattern = new Regex(@"^TIMESTAMP(?:\s*\(\s*(\d+)\s*\))?\s+WITH\s+LOCAL\s+TIME\s+ZONE$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// The interval leading precision is a single digit from 1 to 9, so INTERVAL YEAR(0) or
    /// YEAR(10) fails. The $ anchor keeps the plain YEAR pattern below from matching this TO MONTH
    /// form.
    /// </summary>
    private static readonly Regex IntervalY2MPattern = new Regex(@"^INTERVAL\s+YEAR(?:\s*\(\s*([1-9])\s*\))?\s+TO\s+MONTH$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex IntervalYPattern = new Regex(@"^INTERVAL\s+YEAR(?:\s*\(\s*([1-9])\s*\))?$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex IntervalMPattern = new Regex(@"^INTERVAL\s+MONTH(?:\s*\(\s*([1-9])\s*\))?$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex IntervalDPattern = new Regex(@"^INTERVAL\s+DAY(?:\s*\(\s*([1-9])\s*\))?$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex IntervalD2HPattern = new Regex(@"^INTERVAL\s+DAY(?:\s*\(\s*([1-9])\s*\))?\s+TO\s+HOUR$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex IntervalD2MinPattern = new Regex(@"^INTERVAL\s+DAY(?:\s*\(\s*([1-9])\s*\))?\s+TO\s+MINUTE$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// The fractional-second precision after TO SECOND is a single digit from 0 to 6.
    /// </summary>
    private static readonly Regex IntervalD2SPattern = new Regex(@"^INTERVAL\s+DAY(?:\s*\(\s*([1-9])\s*\))?\s+TO\s+SECOND(?:\s*\(\s*([0-6])\s*\))?$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex IntervalHPattern = new Regex(@"^INTERVAL\s+HOUR(?:\s*\(\s*([1-9])\s*\))?$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex IntervalH2MinPattern = new Regex(@"^INTERVAL\s+HOUR(?:\s*\(\s*([1-9])\s*\))?\s+TO\s+MINUTE$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex IntervalH2SPattern = new Regex(@"^INTERVAL\s+HOUR(?:\s*\(\s*([1-9])\s*\))?\s+TO\s+SECOND(?:\s*\(\s*([0-6])\s*\))?$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex IntervalMinPattern = new Regex(@"^INTERVAL\s+MINUTE(?:\s*\(\s*([1-9])\s*\))?$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex IntervalMin2SPattern = new Regex(@"^INTERVAL\s+MINUTE(?:\s*\(\s*([1-9])\s*\))?\s+TO\s+SECOND(?:\s*\(\s*([0-6])\s*\))?$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// When a scale is given, no whitespace is allowed after the comma or before the closing
    /// parenthesis. "INTERVAL SECOND(4,2)" matches but "INTERVAL SECOND(4, 2)" does not.
    /// </summary>
    private static readonly Regex IntervalSPattern = new Regex(@"^INTERVAL\s+SECOND(?:\s*\(\s*([1-9])\s*(?:\,([0-6]))?\))?$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// LONG, LONGVARCHAR and CLOB all become TEXT; ImagePattern likewise folds LONGVARBINARY and
    /// BLOB into IMAGE.
    /// </summary>
    private static readonly Regex TextPattern = new Regex(@"^(?:TEXT|LONG|LONGVARCHAR|CLOB)$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex ImagePattern = new Regex(@"^(?:IMAGE|LONGVARBINARY|BLOB)$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex BFilePattern = new Regex(@"^BFILE$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase);

    /// <summary>
    /// Nullability defaults to true here, while the factories default to false. Trace: "  BIGINT
    /// IDENTITY(1,1) NOT NULL " is trimmed, loses "IDENTITY(1,1)" to become "BIGINT  NOT NULL",
    /// then loses "NOT NULL" to become "BIGINT". It ends as BIGINT with IsAutoInc true and
    /// IsNullable false. A null dataType throws at Trim.
    /// </summary>
    public static AmicableResult<ColumnDataType> Parse(string dataType)
    {
        bool isAutoInc = false;
        bool isNullable = true;

        // Each removal below trims again, because splicing the text around a match leaves behind
        // the spaces that stood on either side of it.
        dataType = dataType.Trim();

        Match match = IdentityPattern.Match(dataType);
        if (match.Success)
        {
            isAutoInc = true;
            // Splices out only the first match by its index and length. A second IDENTITY in the
            // text would stay and stop the type from matching.
            dataType = (dataType[..match.Index] + dataType[(match.Index + match.Length)..]).Trim();
        }

        // NOT NULL must be tried before NULL. The NULL pattern would also match inside "NOT NULL"
        // and leave a stray "NOT" that no type pattern accepts.
        match = NOTNULLPattern.Match(dataType);
        if (match.Success)
        {
            isNullable = false;
            dataType = (dataType[..match.Index] + dataType[(match.Index + match.Length)..]).Trim();
        }
        else
        {
            match = NULLPattern.Match(dataType);
            if (match.Success)
            {
                // An explicit NULL keeps the default of true; this branch exists to strip the word
                // so that the type text can match.
                isNullable = true;
                dataType = (dataType[..match.Index] + dataType[(match.Index + match.Length)..]).Trim();
            }
        }

        return Parse(dataType, isAutoInc, isNullable);
    }

    /// <summary>
    /// Expects the markers to be removed and the text trimmed already, since this overload does not
    /// trim. Each pattern is anchored with ^ and $, so it matches the whole string and never a
    /// prefix, such as CHAR inside VARCHAR. The first pattern that matches decides the type.
    /// isAutoInc reaches only BIGINT, INTEGER, SMALLINT and TINYINT; every other type drops it.
    /// </summary>
    public static AmicableResult<ColumnDataType> Parse(string dataType, bool isAutoInc, bool isNullable)
    {
        if (BigIntPattern.Match(dataType) is Match { Success: true })
            return AmicableResult<ColumnDataType>.From(BIGINT(isAutoInc, isNullable));

        if (IntegerPattern.Match(dataType) is Match { Success: true })
            return AmicableResult<ColumnDataType>.From(INTEGER(isAutoInc, isNullable));

        if (SmallIntPattern.Match(dataType) is Match { Success: true })
            return AmicableResult<ColumnDataType>.From(SMALLINT(isAutoInc, isNullable));

        if (TinyIntPattern.Match(dataType) is Match { Success: true })
            return AmicableResult<ColumnDataType>.From(TINYINT(isAutoInc, isNullable));

        // Passes false for isAutoInc, so an IDENTITY on a BYTE column is dropped.
        if (BytePattern.Match(dataType) is Match { Success: true })
            return AmicableResult<ColumnDataType>.From(BYTE(false, isNullable));

        // Group 1 is the optional length. Without it, VARCHAR gets Size 0 and CHAR gets Size 1
        // from the factory defaults.
        if (VarCharPattern.Match(dataType) is Match { Success: true } varCharMatch)
            return AmicableResult<ColumnDataType>.From(VARCHAR(GetGroupValue(varCharMatch, 1), isNullable));

        if (CharPattern.Match(dataType) is Match { Success: true } charMatch)
            return AmicableResult<ColumnDataType>.From(CHAR(GetGroupValue(charMatch, 1), isNullable));

        if (RowIdPattern.Match(dataType) is Match { Success: true })
            return AmicableResult<ColumnDataType>.From(ROWID(isNullable));

        if (VarBinaryPattern.Match(dataType) is Match { Success: true } varBinaryMatch)
            return AmicableResult<ColumnDataType>.From(VARBINARY(GetGroupValue(varBinaryMatch, 1), isNullable));

        if (BinaryPattern.Match(dataType) is Match { Success: true } binaryMatch)
            return AmicableResult<ColumnDataType>.From(BINARY(GetGroupValue(binaryMatch, 1), isNullable));

        if (FloatPattern.Match(dataType) is Match { Success: true } floatMatch)
            return AmicableResult<ColumnDataType>.From(FLOAT(GetGroupValue(floatMatch, 1), isNullable));

        if (RealPattern.Match(dataType) is Match { Success: true })
            return AmicableResult<ColumnDataType>.From(REAL(isNullable));

        // DOUBLE and DOUBLE PRECISION leave group 1 empty, so both give Size 126.
        if (DoublePattern.Match(dataType) is Match { Success: true } doubleMatch)
            return AmicableResult<ColumnDataType>.From(DOUBLE(GetGroupValue(doubleMatch, 1), isNullable));

        // A DECIMAL without a precision is a failure, not a default. When a precision is present,
        // a missing scale becomes 0 before the call, so the name always carries a scale:
        // "NUMERIC(10)" gives "DECIMAL (10,0)".
        if (DecimalPattern.Match(dataType) is Match { Success: true } decimalMatch)
            return GetGroupValue(decimalMatch, 1) is int decimalSize
                ? AmicableResult<ColumnDataType>.From(DECIMAL(decimalSize, GetGroupValue(decimalMatch, 2) ?? 0, isNullable))
                : AmicableResult<ColumnDataType>.Failure(new ArgumentException("无效的数据类型：" + dataType, nameof(dataType)));

        if (DatePattern.Match(dataType) is Match { Success: true })
            return AmicableResult<ColumnDataType>.From(DATE(isNullable));

        if (TimePattern.Match(dataType) is Match { Success: true } timeMatch)
            return AmicableResult<ColumnDataType>.From(TIME(GetGroupValue(timeMatch, 1), isNullable));

        if (TimeTZPattern.Match(dataType) is Match { Success: true } timeTZMatch)
            return AmicableResult<ColumnDataType>.From(TIMETZ(GetGroupValue(timeTZMatch, 1), isNullable));

        // DATETIME has no group 1, so it gives TIMESTAMP with Size 0.
        if (TimestampPattern.Match(dataType) is Match { Success: true } timestampMatch)
            return AmicableResult<ColumnDataType>.From(TIMESTAMP(GetGroupValue(timestampMatch, 1), isNullable));

        if (TimestampTZPattern.Match(dataType) is Match { Success: true } timestampTZMatch)
            return AmicableResult<ColumnDataType>.From(TIMESTAMPTZ(GetGroupValue(timestampTZMatch, 1), isNullable));

        if (TimestampLTZPattern.Match(dataType) is Match { Success: true } timestampLTZMatch)
            return AmicableResult<ColumnDataType>.From(TIMESTAMPLTZ(GetGroupValue(timestampLTZMatch, 1), isNullable));

        if (IntervalY2MPattern.Match(dataType) is Match { Success: true } intervalY2MMatch)
            return AmicableResult<ColumnDataType>.From(INTERVALYEARTOMONTH(GetGroupValue(intervalY2MMatch, 1), isNullable));

        if (IntervalYPattern.Match(dataType) is Match { Success: true } intervalYMatch)
            return AmicableResult<ColumnDataType>.From(INTERVALYEAR(GetGroupValue(intervalYMatch, 1), isNullable));

        if (IntervalMPattern.Match(dataType) is Match { Success: true } intervalMMatch)
            return AmicableResult<ColumnDataType>.From(INTERVALMONTH(GetGroupValue(intervalMMatch, 1), isNullable));

        if (IntervalDPattern.Match(dataType) is Match { Success: true } intervalDMatch)
            return AmicableResult<ColumnDataType>.From(INTERVALDAY(GetGroupValue(intervalDMatch, 1), isNullable));

        if (IntervalD2HPattern.Match(dataType) is Match { Success: true } intervalD2HMatch)
            return AmicableResult<ColumnDataType>.From(INTERVALDAYTOHOUR(GetGroupValue(intervalD2HMatch, 1), isNullable));

        if (IntervalD2MinPattern.Match(dataType) is Match { Success: true } intervalD2MinMatch)
            return AmicableResult<ColumnDataType>.From(INTERVALDAYTOMINUTE(GetGroupValue(intervalD2MinMatch, 1), isNullable));

        // Group 1 is the leading precision and group 2 the fractional-second precision. Either may
        // be missing, and then takes the factory default of 2 or 6.
        if (IntervalD2SPattern.Match(dataType) is Match { Success: true } intervalD2SMatch)
            return AmicableResult<ColumnDataType>.From(INTERVALDAYTOSECOND(GetGroupValue(intervalD2SMatch, 1), GetGroupValue(intervalD2SMatch, 2), isNullable));

        if (IntervalHPattern.Match(dataType) is Match { Success: true } intervalHMatch)
            return AmicableResult<ColumnDataType>.From(INTERVALHOUR(GetGroupValue(intervalHMatch, 1), isNullable));

        if (IntervalH2MinPattern.Match(dataType) is Match { Success: true } intervalH2MinMatch)
            return AmicableResult<ColumnDataType>.From(INTERVALHOURTOMINUTE(GetGroupValue(intervalH2MinMatch, 1), isNullable));

        if (IntervalH2SPattern.Match(dataType) is Match { Success: true } intervalH2SMatch)
            return AmicableResult<ColumnDataType>.From(INTERVALHOURTOSECOND(GetGroupValue(intervalH2SMatch, 1), GetGroupValue(intervalH2SMatch, 2), isNullable));

        if (IntervalMinPattern.Match(dataType) is Match { Success: true } intervalMinMatch)
            return AmicableResult<ColumnDataType>.From(INTERVALMINUTE(GetGroupValue(intervalMinMatch, 1), isNullable));

        if (IntervalMin2SPattern.Match(dataType) is Match { Success: true } intervalMin2SMatch)
            return AmicableResult<ColumnDataType>.From(INTERVALMINUTETOSECOND(GetGroupValue(intervalMin2SMatch, 1), GetGroupValue(intervalMin2SMatch, 2), isNullable));

        // Group 2 can match only inside group 1's parentheses, so a parsed scale always comes with
        // a precision.
        if (IntervalSPattern.Match(dataType) is Match { Success: true } intervalSMatch)
            return AmicableResult<ColumnDataType>.From(INTERVALSECOND(GetGroupValue(intervalSMatch, 1), GetGroupValue(intervalSMatch, 2), isNullable));

        if (TextPattern.Match(dataType) is Match { Success: true })
            return AmicableResult<ColumnDataType>.From(TEXT(isNullable));

        if (BitPattern.Match(dataType) is Match { Success: true })
            return AmicableResult<ColumnDataType>.From(BIT(isNullable));

        if (ImagePattern.Match(dataType) is Match { Success: true })
            return AmicableResult<ColumnDataType>.From(IMAGE(isNullable));

        if (BFilePattern.Match(dataType) is Match { Success: true })
            return AmicableResult<ColumnDataType>.From(BFILE(isNullable));

        // Reached when no pattern matches. The message includes the text after marker removal, not
        // the original input.
        return AmicableResult<ColumnDataType>.Failure(new ArgumentException("无效的数据类型：" + dataType, nameof(dataType)));
    }
    #endregion
}
