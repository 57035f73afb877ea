/*
 * Describes SQL Server column types and turns the type text of a column definition into them. The
 * Parse overload that takes only a string strips an IDENTITY clause and a NULL or NOT NULL marker.
 * It sets the auto-increment and nullability flags from what it removed, then passes the bare type
 * name to the second Parse. That overload tries anchored patterns one at a time and calls the
 * factory for the first one that matches. Each factory fixes the type's name, the accessor that
 * reads and parses its values, and its size and scale.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Frozen;
using System.Data.Common;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Xml.Linq;

using Evmedex.Data.Modelling;

namespace Evmedex.Data.MSSqlServer;

/// <summary>
/// Holds the accessor instance that the XML factory below passes to every column type it builds.
/// </summary>
internal static class SqlServerDataAccessor
{
    /// <summary>
    /// A single instance is shared by every XML column type; XmlAccessor keeps no per-column state,
    /// so sharing it is enough.
    /// </summary>
    public static readonly DataAccessor Xml = new XmlAccessor();
}

/// <summary>
/// Maps xml columns to XElement, both when reading a result row and when turning a string into a
/// value.
/// </summary>
internal sealed class XmlAccessor : DataAccessor
{
    /// <summary>
    /// Map is the CLR type that Read and TryParseValue produce for this column kind.
    /// </summary>
    public override Type Map => typeof(XElement);

    public override string Symbol => "xml";

    /// <summary>
    /// Fetches the column as text and parses all of it, so each call builds a new XElement tree;
    /// text that is not well-formed XML makes XElement.Parse throw here instead of returning null.
    /// </summary>
    public override object? Read(DbDataReader reader, int index) => XElement.Parse(reader.GetString(index));

    /// <summary>
    /// Null and empty input both count as a successful parse that yields a null value, so only
    /// non-empty text is handed to XElement.Parse.
    /// </summary>
    public override bool TryParseValue(string? strValue, out object? value)
    {
        if (string.IsNullOrEmpty(strValue))
        {
            value = null;

            return true;
        }

        // Malformed XML gives false with a null value.
        try
        {
            value = XElement.Parse(strValue);
        }
        catch (System.Xml.XmlException)
        {
            value = null;

            return false;
        }

        return true;
    }
}

/// <summary>
/// Immutable description of one SQL Server column type: its name as written in DDL, the accessor
/// for its values, its size and scale, and the IDENTITY and nullability flags. The constructor is
/// private, so instances come only from the static factories, which Parse also uses.
/// </summary>
internal sealed class SqlServerColumnDataType : ColumnDataType
{
    private SqlServerColumnDataType(string name, DataAccessor accessor, int? size, int? scale, bool isAutoInc, bool isNullable)
    {
        Name = name;
        Accessor = accessor;
        Size = size;
        Scale = scale;
        IsAutoInc = isAutoInc;
        IsNullable = isNullable;
    }

    /// <summary>
    /// Matches IDENTITY with an optional (seed, increment) pair anywhere in the text; only the
    /// matched span is cut out, so "INT IDENTITY(1,1)" leaves "INT".
    /// </summary>
    private static readonly Regex IdentityPattern = new(@"IDENTITY\s*(?:\(\s*\d+\,\s*\d+\s*\))?", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    /// <summary>
    /// Tested before NULLPattern so that "NOT NULL" is removed as a whole and does not leave a
    /// stray "NOT" in the type text.
    /// </summary>
    private static readonly Regex NOTNULLPattern = new(@"NOT\s+NULL", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    /// <summary>
    /// Has no anchors, so it finds NULL at any position; Parse consults it only when NOT NULL was
    /// not found.
    /// </summary>
    private static readonly Regex NULLPattern = new(@"NULL", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    /// <summary>
    /// The type patterns from here on are anchored with ^ and $ and accept only the whole remaining
    /// text, which is why the modifiers must be stripped first.
    /// </summary>
    private static readonly Regex BIGINTPattern = new(@"^BIGINT$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex INTPattern = new(@"^INT$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    /// <summary>
    /// Group 1 captures the length digits; the MAX form needs its own pattern because \d+ cannot
    /// match MAX.
    /// </summary>
    private static readonly Regex VarcharPattern = new(@"^VARCHAR\s*\(\s*(\d+)\s*\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex VarcharMaxPattern = new(@"^VARCHAR\s*\(\s*MAX\s*\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex NVarcharPattern = new(@"^NVARCHAR\s*\(\s*(\d+)\s*\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex NVarcharMaxPattern = new(@"^NVARCHAR\s*\(\s*MAX\s*\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex CharPattern = new(@"^CHAR\s*\(\s*(\d+)\s*\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex NCharPattern = new(@"^NCHAR\s*\(\s*(\d+)\s*\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex DATETIMEPattern = new(@"^DATETIME$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex DATEPattern = new(@"^DATE$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex FLOATPattern = new(@"^FLOAT$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex REALPattern = new(@"^REAL$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex SINGLEPattern = new(@"^SINGLE$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex DECIMALPattern = new(@"^DECIMAL\s*\(\s*(\d+)\s*\,\s*(\d+)\s*\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex NUMERICPattern = new(@"^NUMERIC\s*\(\s*(\d+)\s*\,\s*(\d+)\s*\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex TEXTPattern = new(@"^TEXT$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex NTEXTPattern = new(@"^NTEXT$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex BITPattern = new(@"^BIT$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex IMAGEPattern = new(@"^IMAGE$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex VarBinaryPattern = new(@"^VARBINARY\s*\(\s*(\d+)\s*\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex VarBinaryMaxPattern = new(@"^VARBINARY\s*\(\s*MAX\s*\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    /// <summary>
    /// This pattern and XmlPattern have only a start anchor, so any text after the keyword is still
    /// accepted.
    /// </summary>
    private static readonly Regex UniqueIdentifierPattern = new(@"^UNIQUEIDENTIFIER", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex XmlPattern = new(@"^XML", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    /// <summary>
    /// The integer factories store their byte width as Size and 0 as Scale; they are the only
    /// factories that take isAutoInc.
    /// </summary>
    public static ColumnDataType INT(bool isAutoInc = false, bool isNullable = false) => new SqlServerColumnDataType("INT", DataAccessor.Integer, 4, 0, isAutoInc, isNullable);

    public static ColumnDataType BIGINT(bool isAutoInc = false, bool isNullable = false) => new SqlServerColumnDataType("BIGINT", DataAccessor.Long, 8, 0, isAutoInc, isNullable);

    public static ColumnDataType SMALLINT(bool isAutoInc = false, bool isNullable = false) => new SqlServerColumnDataType("SMALLINT", DataAccessor.Short, 2, 0, isAutoInc, isNullable);

    public static ColumnDataType TINYINT(bool isAutoInc = false, bool isNullable = false) => new SqlServerColumnDataType("TINYINT", DataAccessor.Byte, 1, 0, isAutoInc, isNullable);

    /// <summary>
    /// A size of -1 stands for MAX: VARCHAR(-1) is named "VARCHAR (MAX)" with Size -1, while
    /// VARCHAR(50) is named "VARCHAR (50)". The space before the parenthesis still parses back,
    /// since the patterns allow whitespace there.
    /// </summary>
    public static ColumnDataType VARCHAR(int size, bool isNullable = false) => new SqlServerColumnDataType($"VARCHAR ({(size == -1 ? "MAX" : size.ToString())})", DataAccessor.String, size, 0, false, isNullable);

    /// <summary>
    /// Has no MAX form, so a size of -1 here would give the name "CHAR (-1)".
    /// </summary>
    public static ColumnDataType CHAR(int size, bool isNullable = false) => new SqlServerColumnDataType($"CHAR ({size})", DataAccessor.String, size, 0, false, isNullable);

    public static ColumnDataType NVARCHAR(int size, bool isNullable = false) => new SqlServerColumnDataType($"NVARCHAR ({(size == -1 ? "MAX" : size.ToString())})", DataAccessor.String, size, 0, false, isNullable);

    public static ColumnDataType NCHAR(int size, bool isNullable = false) => new SqlServerColumnDataType($"NCHAR ({size})", DataAccessor.String, size, 0, false, isNullable);

    /// <summary>
    /// Every date and time type shares the DateTime accessor; for DATETIME2, DATETIMEOFFSET and
    /// TIME the size argument goes into both the name and Size.
    /// </summary>
    public static ColumnDataType DATETIME(bool isNullable = false) => new SqlServerColumnDataType("DATETIME", DataAccessor.DateTime, 8, 0, false, isNullable);

    public static ColumnDataType DATETIME2(int size, bool isNullable = false) => new SqlServerColumnDataType($"DATETIME2 ({size})", DataAccessor.DateTime, size, 0, false, isNullable);

    public static ColumnDataType DATE(bool isNullable = false) => new SqlServerColumnDataType("DATE", DataAccessor.DateTime, 4, 0, false, isNullable);

    public static ColumnDataType DATETIMEOFFSET(int size, bool isNullable = false) => new SqlServerColumnDataType($"DATETIMEOFFSET ({size})", DataAccessor.DateTime, size, 0, false, isNullable);

    public static ColumnDataType SMALLDATETIME(bool isNullable = false) => new SqlServerColumnDataType("SMALLDATETIME", DataAccessor.DateTime, 4, 0, false, isNullable);

    public static ColumnDataType TIME(int size, bool isNullable = false) => new SqlServerColumnDataType($"TIME ({size})", DataAccessor.DateTime, size, 0, false, isNullable);

    /// <summary>
    /// Read through the byte-array accessor, even though the name suggests a time value.
    /// </summary>
    public static ColumnDataType TIMESTAMP(bool isNullable = false) => new SqlServerColumnDataType("TIMESTAMP", DataAccessor.ByteArray, 8, 0, false, isNullable);

    public static ColumnDataType FLOAT(bool isNullable = false) => new SqlServerColumnDataType("FLOAT", DataAccessor.Double, 8, 0, false, isNullable);

    public static ColumnDataType SINGLE(bool isNullable = false) => new SqlServerColumnDataType("SINGLE", DataAccessor.Single, 4, 0, false, isNullable);
    
    public static ColumnDataType REAL(bool isNullable = false) => new SqlServerColumnDataType("REAL", DataAccessor.Single, 4, 0, false, isNullable);

    public static ColumnDataType DECIMAL(int size, int scale, bool isNullable = false) => new SqlServerColumnDataType($"DECIMAL ({size},{scale})", DataAccessor.Decimal, size, scale, false, isNullable);

    public static ColumnDataType NUMERIC(int size, int scale, bool isNullable = false) => new SqlServerColumnDataType($"NUMERIC ({size},{scale})", DataAccessor.Decimal, size, scale, false, isNullable);

    /// <summary>
    /// MONEY uses the Double accessor and SMALLMONEY the Single one, not the Decimal accessor used
    /// by DECIMAL and NUMERIC.
    /// </summary>
    public static ColumnDataType MONEY(bool isNullable = false) => new SqlServerColumnDataType("MONEY", DataAccessor.Double, 8, 0, false, isNullable);

    public static ColumnDataType SMALLMONEY(bool isNullable = false) => new SqlServerColumnDataType("SMALLMONEY", DataAccessor.Single, 4, 0, false, isNullable);

    public static ColumnDataType BIT(bool isNullable = false) => new SqlServerColumnDataType("BIT", DataAccessor.Boolean, 1, 0, false, isNullable);

    public static ColumnDataType BOOLEAN(bool isNullable = false) => new SqlServerColumnDataType("BOOLEAN", DataAccessor.Boolean, 1, 0, false, isNullable);

    public static ColumnDataType UNIQUEIDENTIFIER(bool isNullable = false) => new SqlServerColumnDataType("UNIQUEIDENTIFIER", DataAccessor.Guid, 16, 0, false, isNullable);

    public static ColumnDataType VARBINARY(int size, bool isNullable = false) => new SqlServerColumnDataType($"VARBINARY ({(size == -1 ? "MAX" : size.ToString())})", DataAccessor.ByteArray, size, 0, false, isNullable);

    public static ColumnDataType BINARY(int size, bool isNullable = false) => new SqlServerColumnDataType($"BINARY ({size})", DataAccessor.ByteArray, size, 0, false, isNullable);

    /// <summary>
    /// TEXT, NTEXT, IMAGE, XML and CUSTOM carry no length in their names and record Size -1.
    /// </summary>
    public static ColumnDataType TEXT(bool isNullable = false) => new SqlServerColumnDataType("TEXT", DataAccessor.String, -1, 0, false, isNullable);

    public static ColumnDataType NTEXT(bool isNullable = false) => new SqlServerColumnDataType("NTEXT", DataAccessor.String, -1, 0, false, isNullable);
    
    public static ColumnDataType IMAGE(bool isNullable = false) => new SqlServerColumnDataType("IMAGE", DataAccessor.ByteArray, -1, 0, false, isNullable);

    public static ColumnDataType XML(bool isNullable = false) => new SqlServerColumnDataType("XML", SqlServerDataAccessor.Xml, -1, 0, false, isNullable);

    /// <summary>
    /// Keeps the given name unchanged and reads the values as raw bytes.
    /// </summary>
    public static ColumnDataType CUSTOM(string name, bool isNullable = false) => new SqlServerColumnDataType(name, DataAccessor.ByteArray, -1, 0, false, isNullable);

    public override string Name { get; }

    public override DataAccessor Accessor { get; }

    public override int? Size { get; }

    public override int? Scale { get; }

    public override bool IsAutoInc { get; }

    public override bool IsNullable { get; }

    /// <summary>
    /// The input must not be null, because Trim is called on it directly. Nullability defaults to
    /// true when the text has no NULL marker, unlike the factories, whose isNullable defaults to
    /// false. Example: "int IDENTITY(1,1) NOT NULL" first loses "IDENTITY(1,1)" and becomes "int
    /// NOT NULL", then loses "NOT NULL" and becomes "int". The result is INT with isAutoInc true,
    /// isNullable false, Size 4 and Scale 0.
    /// </summary>
    public static AmicableResult<ColumnDataType> Parse(string dataType)
    {
        bool isAutoInc = false, isNullable = true;

        dataType = dataType.Trim();

        Match match = IdentityPattern.Match(dataType);

        if (match.Success)
        {
            isAutoInc = true;

            // Cuts the matched span out and trims again, so the anchored type patterns see only
            // the type name.
            dataType = (dataType[..match.Index] + dataType[(match.Index + match.Length)..]).Trim();
        }

        match = NOTNULLPattern.Match(dataType);
        if (match.Success)
        {
            isNullable = false;

            dataType = (dataType[..match.Index] + dataType[(match.Index + match.Length)..]).Trim();
        }
        else
        {
            // NULL is stripped as well, so "VARCHAR(10) NULL" leaves "VARCHAR(10)"; isNullable is
            // already true, and the assignment only restates it.
            match = NULLPattern.Match(dataType);
            if (match.Success)
            {
                isNullable = true;

                dataType = (dataType[..match.Index] + dataType[(match.Index + match.Length)..]).Trim();
            }
        }

        return Parse(dataType, isAutoInc, isNullable);
    }

    /// <summary>
    /// Returns the first pattern that matches. The text must already be free of modifiers, because
    /// every pattern except the UNIQUEIDENTIFIER and XML ones is anchored at both ends. isAutoInc
    /// reaches only INT and BIGINT; every other type drops it. Types that have factories but no
    /// pattern, such as SMALLINT, DATETIME2 or MONEY, fall through to the failure result.
    /// </summary>
    public static AmicableResult<ColumnDataType> Parse(string dataType, bool isAutoInc, bool isNullable)
    {
        if (BIGINTPattern.Match(dataType).Success)
            return AmicableResult<ColumnDataType>.From(BIGINT(isAutoInc, isNullable));

        if (INTPattern.Match(dataType).Success)
            return AmicableResult<ColumnDataType>.From(INT(isAutoInc, isNullable));

        var matcher = VarcharPattern.Match(dataType);

        // Example: "varchar(255)" captures 255 and builds a type named "VARCHAR (255)" with Size
        // 255.
        if (matcher.Success)
            return AmicableResult<ColumnDataType>.From(VARCHAR(int.Parse(matcher.Groups[1].Value), isNullable));

        // MAX maps to size -1, the same value that the factory turns back into "MAX" in the name.
        if (VarcharMaxPattern.Match(dataType).Success)
            return AmicableResult<ColumnDataType>.From(VARCHAR(-1, isNullable));

        matcher = NVarcharPattern.Match(dataType);

        if (matcher.Success)
            return AmicableResult<ColumnDataType>.From(NVARCHAR(int.Parse(matcher.Groups[1].Value), isNullable));

        if (NVarcharMaxPattern.Match(dataType).Success)
            return AmicableResult<ColumnDataType>.From(NVARCHAR(-1, isNullable));

        matcher = CharPattern.Match(dataType);

        if (matcher.Success)
            return AmicableResult<ColumnDataType>.From(CHAR(int.Parse(matcher.Groups[1].Value), isNullable));

        matcher = NCharPattern.Match(dataType);

        if (matcher.Success)
            return AmicableResult<ColumnDataType>.From(NCHAR(int.Parse(matcher.Groups[1].Value), isNullable));

        // DATETIME and DATE are both fully anchored, so "DATETIME2(7)" matches neither and ends in
        // failure.
        if (DATETIMEPattern.Match(dataType).Success)
            return AmicableResult<ColumnDataType>.From(DATETIME(isNullable));

        if (DATEPattern.Match(dataType).Success)
            return AmicableResult<ColumnDataType>.From(DATE(isNullable));

        if (FLOATPattern.Match(dataType).Success)
            return AmicableResult<ColumnDataType>.From(FLOAT(isNullable));

        if (REALPattern.Match(dataType).Success)
            return AmicableResult<ColumnDataType>.From(REAL(isNullable));

        if (SINGLEPattern.Match(dataType).Success)
            return AmicableResult<ColumnDataType>.From(SINGLE(isNullable));

        // DECIMAL and NUMERIC require both precision and scale; "DECIMAL(18)" has no scale,
        // matches neither pattern and ends in failure. "decimal(18, 2)" gives Size 18 and Scale 2.
        matcher = DECIMALPattern.Match(dataType);

        if (matcher.Success)
            return AmicableResult<ColumnDataType>.From(DECIMAL(int.Parse(matcher.Groups[1].Value), int.Parse(matcher.Groups[2].Value), isNullable));

        matcher = NUMERICPattern.Match(dataType);

        if (matcher.Success)
            return AmicableResult<ColumnDataType>.From(NUMERIC(int.Parse(matcher.Groups[1].Value), int.Parse(matcher.Groups[2].Value), isNullable));

        if (TEXTPattern.Match(dataType).Success)
            return AmicableResult<ColumnDataType>.From(TEXT(isNullable));

        if (NTEXTPattern.Match(dataType).Success)
            return AmicableResult<ColumnDataType>.From(NTEXT(isNullable));

        if (BITPattern.Match(dataType).Success)
            return AmicableResult<ColumnDataType>.From(BIT(isNullable));

        if (IMAGEPattern.Match(dataType).Success)
            return AmicableResult<ColumnDataType>.From(IMAGE(isNullable));

        matcher = VarBinaryPattern.Match(dataType);

        if (matcher.Success)
            return AmicableResult<ColumnDataType>.From(VARBINARY(int.Parse(matcher.Groups[1].Value), isNullable));

        if (VarBinaryMaxPattern.Match(dataType).Success)
            return AmicableResult<ColumnDataType>.From(VARBINARY(-1, isNullable));

        if (UniqueIdentifierPattern.Match(dataType).Success)
            return AmicableResult<ColumnDataType>.From(UNIQUEIDENTIFIER(isNullable));

        if (XmlPattern.Match(dataType).Success)
            return AmicableResult<ColumnDataType>.From(XML(isNullable));

        // The failure carries an ArgumentException that names the dataType parameter and includes
        // the text left after stripping.
        return AmicableResult<ColumnDataType>.Failure(new ArgumentException("无效的数据类型：" + dataType, nameof(dataType)));
    }
}
