/*
 * Maps KingbaseES column type text to immutable ColumnDataType values, each carrying a SQL name, a
 * DataAccessor, a size, a scale, an auto-increment flag and a nullability flag. Instances come
 * only from the static factories, which fix the name and accessor for each type.
 * Parse(description) removes a NOT NULL or NULL keyword and rewrites serial keywords into integer
 * names. It then hands the remaining text to the three-argument Parse, which tries compiled
 * regexes in a fixed order and returns a failure result when none match. The four-argument Parse
 * instead switches on a bare type name and decodes length or precision from a lazily supplied
 * modifier value.
 */
using System.Text.RegularExpressions;
using Evmedex.Data.Modelling;

namespace Evmedex.Data.KingbaseES;

#region KingbaseES 数据类型描述 (参考PostgreSQL) ==========================================

/// <summary>
/// The constructor is private, so every instance is built by one of the factories below. Callers
/// choose nullability for all types, auto-increment only for int2, int4 and int8, and size or scale
/// only where a factory takes them as parameters.
/// </summary>
internal sealed class KingbaseESColumnDataType : ColumnDataType
{
    /// <summary>
    /// Stores the values as given, without validation. The factories pass 0 as the size for text,
    /// bytea, json, jsonb and custom types, and pass a scale of 0 for every type except numeric.
    /// </summary>
    private KingbaseESColumnDataType(string name, DataAccessor accessor, int? size, int? scale, bool isAutoInc, bool isNullable)
    {
        this.Name = name;
        this.Accessor = accessor;
        this.Size = size;
        this.Scale = scale;
        this.IsAutoInc = isAutoInc;
        this.IsNullable = isNullable;
    }

    /// <summary>
    /// These are get-only overrides assigned once in the constructor, so a value built here cannot
    /// change after creation.
    /// </summary>
    public override string Name { get; }
    public override DataAccessor Accessor { get; }
    public override int? Size { get; }
    public override int? Scale { get; }
    public override bool IsAutoInc { get; }
    public override bool IsNullable { get; }

    #region 静态工厂方法 ------------------------------------------------

    /// <summary>
    /// 创建 smallint 类型（2字节整数）
    /// </summary>
    public static ColumnDataType int2(bool isAutoInc, bool isNullable)
        => new KingbaseESColumnDataType("smallint", DataAccessor.Short, 2, 0, isAutoInc, isNullable);

    /// <summary>
    /// 创建 integer 类型（4字节整数）
    /// </summary>
    public static ColumnDataType int4(bool isAutoInc, bool isNullable)
        => new KingbaseESColumnDataType("integer", DataAccessor.Integer, 4, 0, isAutoInc, isNullable);

    /// <summary>
    /// 创建 bigint 类型（8字节整数）
    /// </summary>
    public static ColumnDataType int8(bool isAutoInc, bool isNullable)
        => new KingbaseESColumnDataType("bigint", DataAccessor.Long, 8, 0, isAutoInc, isNullable);

    /// <summary>
    /// 创建 numeric 类型（任意精度数值）
    /// </summary>
    /// <param name="size">总位数</param>
    /// <param name="scale">小数位数</param>
    public static ColumnDataType numeric(int size, int scale, bool isNullable)
        => new KingbaseESColumnDataType($"numeric({size},{scale})", DataAccessor.Decimal, size, scale, false, isNullable);

    /// <summary>
    /// 创建 real 类型（单精度浮点数）
    /// </summary>
    public static ColumnDataType real(bool isNullable)
        => new KingbaseESColumnDataType("real", DataAccessor.Single, 4, 0, false, isNullable);

    /// <summary>
    /// 创建 double precision 类型（双精度浮点数）
    /// </summary>
    public static ColumnDataType @double(bool isNullable)
        => new KingbaseESColumnDataType("double precision", DataAccessor.Double, 8, 0, false, isNullable);

    /// <summary>
    /// 创建 money 类型（货币）
    /// </summary>
    public static ColumnDataType money(bool isNullable)
        => new KingbaseESColumnDataType("money", DataAccessor.Double, 8, 0, false, isNullable);

    /// <summary>
    /// 创建 varchar 类型（可变长度字符串）
    /// </summary>
    public static ColumnDataType varchar(int size, bool isNullable)
        => new KingbaseESColumnDataType($"varchar({size})", DataAccessor.String, size, 0, false, isNullable);

    /// <summary>
    /// 创建 char 类型（固定长度字符串）
    /// </summary>
    public static ColumnDataType @char(int size, bool isNullable)
        => new KingbaseESColumnDataType($"char({size})", DataAccessor.String, size, 0, false, isNullable);

    /// <summary>
    /// 创建 text 类型（任意长度文本）
    /// </summary>
    public static ColumnDataType text(bool isNullable)
        => new KingbaseESColumnDataType("text", DataAccessor.String, 0, 0, false, isNullable);

    /// <summary>
    /// 创建 bytea 类型（二进制数据）
    /// </summary>
    public static ColumnDataType bytea(bool isNullable)
        => new KingbaseESColumnDataType("bytea", DataAccessor.ByteArray, 0, 0, false, isNullable);

    /// <summary>
    /// 创建 timestamp 类型（日期和时间）
    /// </summary>
    public static ColumnDataType timestamp(bool isNullable)
        => new KingbaseESColumnDataType("timestamp", DataAccessor.DateTime, 8, 0, false, isNullable);

    /// <summary>
    /// 创建 timestamptz 类型（带时区的日期和时间）
    /// </summary>
    public static ColumnDataType timestamptz(bool isNullable)
        => new KingbaseESColumnDataType("timestamptz", DataAccessor.DateTime, 8, 0, false, isNullable);

    /// <summary>
    /// 创建 date 类型（日期）
    /// </summary>
    public static ColumnDataType date(bool isNullable)
        => new KingbaseESColumnDataType("date", DataAccessor.DateTime, 4, 0, false, isNullable);

    /// <summary>
    /// 创建 time 类型（时间）
    /// </summary>
    public static ColumnDataType time(bool isNullable)
        => new KingbaseESColumnDataType("time", DataAccessor.DateTime, 4, 0, false, isNullable);

    /// <summary>
    /// 创建 timetz 类型（带时区的时间）
    /// </summary>
    public static ColumnDataType timetz(bool isNullable)
        => new KingbaseESColumnDataType("timetz", DataAccessor.DateTime, 4, 0, false, isNullable);

    /// <summary>
    /// 创建 interval 类型（时间跨度）
    /// </summary>
    public static ColumnDataType interval(bool isNullable)
        => new KingbaseESColumnDataType("interval", DataAccessor.TimeSpan, 4, 0, false, isNullable);

    /// <summary>
    /// 创建 boolean 类型（布尔值）
    /// </summary>
    public static ColumnDataType boolean(bool isNullable)
        => new KingbaseESColumnDataType("boolean", DataAccessor.Boolean, 2, 0, false, isNullable);

    /// <summary>
    /// 创建 bit 类型（固定长度的位串）
    /// </summary>
    public static ColumnDataType bit(int size, bool isNullable)
        => new KingbaseESColumnDataType($"bit({size})", DataAccessor.BooleanArray, size, 0, false, isNullable);

    /// <summary>
    /// 创建 uuid 类型（通用唯一标识符）
    /// </summary>
    public static ColumnDataType uuid(bool isNullable)
        => new KingbaseESColumnDataType("uuid", DataAccessor.Guid, 16, 0, false, isNullable);

    /// <summary>
    /// 创建 json 类型（JSON数据）
    /// </summary>
    public static ColumnDataType json(bool isNullable)
        => new KingbaseESColumnDataType("json", DataAccessor.Json, 0, 0, false, isNullable);

    /// <summary>
    /// 创建 jsonb 类型（二进制JSON数据）
    /// </summary>
    public static ColumnDataType jsonb(bool isNullable)
        => new KingbaseESColumnDataType("jsonb", DataAccessor.Json, 0, 0, false, isNullable);

    /// <summary>
    /// 创建 tinyint 类型（KingbaseES特有，1字节整数）
    /// </summary>
    public static ColumnDataType tinyint(bool isNullable)
        => new KingbaseESColumnDataType("tinyint", DataAccessor.Byte, 1, 0, false, isNullable);

    /// <summary>
    /// 创建自定义类型
    /// </summary>
    public static ColumnDataType Custom(string name, DataAccessor accessor, bool isNullable)
        => new KingbaseESColumnDataType(name, accessor, 0, 0, false, isNullable);

    #endregion ---------------------------------------------------------------

    #region 类型解析 --------------------------------------------------------

    // 预编译正则表达式用于解析类型描述
    private static readonly Regex NotNullPattern = new Regex(@"not\s+null", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex NULLPattern = new Regex(@"null", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    /// <summary>
    /// Matches serial, smallserial and bigserial; the length of the match later decides which
    /// integer name replaces it.
    /// </summary>
    private static readonly Regex SerialPattern = new Regex(@"(?:small|big)?serial", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex BIGINTPattern = new Regex(@"^bigint|int8$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex SMALLINTPattern = new Regex(@"^smallint|int2$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    /// <summary>
    /// Anchored at both ends, so this pattern accepts exactly int, integer or int4 and nothing
    /// longer.
    /// </summary>
    private static readonly Regex INTPattern = new Regex(@"^(?:int(?:eger)?|int4)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex TINYINTPattern = new Regex(@"^tinyint$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex VARCHARPattern = new Regex(@"^varchar\s*\(\s*(\d+)\s*\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    /// <summary>
    /// Accepts char(n) and bpchar(n), with optional spaces around the parentheses; the captured
    /// digits become the size.
    /// </summary>
    private static readonly Regex CHARPattern = new Regex(@"^(?:bp)?char\s*\(\s*(\d+)\s*\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex TEXTPattern = new Regex(@"^text$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex BYTEAPattern = new Regex(@"^bytea$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    /// <summary>
    /// The lookahead combined with the end anchor leaves this pattern matching only the bare word
    /// timestamp, so timestamptz and "timestamp with time zone" fall through to the next pattern.
    /// </summary>
    private static readonly Regex TIMESTAMPPattern = new Regex(@"^timestamp(?!tz| with time zone)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex TIMESTAMPTZPattern = new Regex(@"^timestamptz|timestamp with time zone$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex DATEPattern = new Regex(@"^date$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    /// <summary>
    /// Works the same way as the timestamp pattern: only the bare word time matches here, and the
    /// tz forms are left for TIMETZPattern.
    /// </summary>
    private static readonly Regex TIMEPattern = new Regex(@"^time(?!tz| with time zone)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex TIMETZPattern = new Regex(@"^timetz|time with time zone$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex INTERVALPattern = new Regex(@"^interval$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex DOUBLEPattern = new Regex(@"^double\s*precision|float8$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex REALPattern = new Regex(@"^real|float4$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    /// <summary>
    /// Both precision and scale must be present as captured digits, so a bare "numeric" with no
    /// parentheses matches none of these patterns.
    /// </summary>
    private static readonly Regex NUMERICPattern = new Regex(@"^numeric\s*\(\s*(\d+)\s*\,\s*(\d+)\s*\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex DECIMALPattern = new Regex(@"^decimal\s*\(\s*(\d+)\s*\,\s*(\d+)\s*\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex MONEYPattern = new Regex(@"^money$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    /// <summary>
    /// Accepts both bool and boolean.
    /// </summary>
    private static readonly Regex BOOLEANPattern = new Regex(@"^bool(?:ean)?$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex BITPattern = new Regex(@"^bit\s*\(\s*(\d+)\s*\)$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex UUIDPattern = new Regex(@"^uuid$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex JSONPattern = new Regex(@"^json$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    private static readonly Regex JSONBPattern = new Regex(@"^jsonb$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);

    /// <summary>
    /// 从类型描述解析出驱动数据类型
    /// </summary>
    /// <param name="description">完整数据类型</param>
    public static AmicableResult<ColumnDataType> Parse(string description)
    {
        // By default a column is not auto-increment and is nullable, unless the description says
        // otherwise.
        var isAutoInc = false;
        var isNullable = true;

        // Trimmed first so that the ^ and $ anchors in the type patterns do not see surrounding
        // whitespace.
        description = description.Trim();

        // NOT NULL must be tested before plain NULL because "not null" also contains "null". In
        // the other order only "null" would be removed, "not" would stay in the text and break
        // type matching, and the column would stay nullable.
        var notNullMatch = NotNullPattern.Match(description);
        if (notNullMatch.Success)
        {
            isNullable = false;
            // Removes the matched phrase by joining the text before and after it, then trims the
            // leftover gap. Example: "integer not null" becomes "integer" with isNullable false.
            description = (description[..notNullMatch.Index] + description[(notNullMatch.Index + notNullMatch.Length)..]).Trim();
        }
        else
        {
            var nullMatch = NULLPattern.Match(description);
            if (nullMatch.Success)
            {
                // An explicit NULL keeps the default; the keyword is removed only so that it
                // cannot interfere with type matching.
                isNullable = true;
                description = (description[..nullMatch.Index] + description[(nullMatch.Index + nullMatch.Length)..]).Trim();
            }
        }

        var serialMatch = SerialPattern.Match(description);
        if (serialMatch.Success)
        {
            isAutoInc = true;
            // The integer width is chosen by the length of the match: "serial" has 6 characters
            // and becomes int4, "bigserial" has 9 and becomes int8, and anything else, such as
            // "smallserial" with 11, becomes int2. Example: "bigserial not null" ends up as
            // "int8", with auto-increment true and nullable false.
            var t = serialMatch.Length == 6 ? "int4" : serialMatch.Length == 9 ? "int8" : "int2";
            description = (description[..serialMatch.Index] + t + description[(serialMatch.Index + serialMatch.Length)..]).Trim();
        }

        // The flags worked out above are passed unchanged to the regex-based overload, which does
        // the actual type matching.
        return Parse(description, isAutoInc, isNullable);
    }

    /// <summary>
    /// 解析数据类型
    /// </summary>
    /// <param name="typeName">类型名称</param>
    /// <param name="isAutoInc">是否自动增长</param>
    /// <param name="isNullable">是否可空</param>
    /// <param name="size">空间长度</param>
    public static ColumnDataType Parse(string typeName, bool isAutoInc, bool isNullable, Func<long> size)
    {
        // The name is lowercased only for the comparison; the default and kingbase branches keep
        // the caller's original spelling in the Custom name.
        switch (typeName.ToLower())
        {
            case "int4":
            case "int":
            case "integer": return int4(isAutoInc, isNullable);
            case "int2":
            case "smallint": return int2(isAutoInc, isNullable);
            case "int8":
            case "bigint": return int8(isAutoInc, isNullable);
            case "numeric":
            case "decimal":
                // The size delegate is called only in branches that need a modifier:
                // numeric/decimal, varchar, char/bpchar and bit.
                var s = size.Invoke();
                if (s > 0)
                {
                    // The modifier holds precision in the high 16 bits and scale plus 4 in the low
                    // 16 bits. Example: numeric(10,2) arrives as 655366, which is (10<<16)+6. That
                    // gives s1 = 10 and s2 = 6, so the scale is 6 - 4 = 2.
                    var s1 = (int)(s >> 16);
                    var s2 = (int)(s & 0xFFFF);
                    return numeric(s1, s2 - 4, isNullable);
                }
                // A modifier of zero or less gives a numeric type named "numeric(0,0)", with size
                // 0 and scale 0.
                return numeric(0, 0, isNullable);
            case "real":
            case "float4": return real(isNullable);
            case "float8":
            case "double precision": return @double(isNullable);
            case "money": return money(isNullable);
            // The modifier includes a 4-byte header, so it is subtracted here. Example:
            // varchar(50) arrives as 54.
            // A negative modifier means no length was declared, so the type stays unbounded.
            case "varchar":
                var v = size.Invoke();
                return v < 0 ? Custom("varchar", DataAccessor.String, isNullable) : varchar((int)v - 4, isNullable);
            case "char":
            // Uses the same 4-byte offset as varchar: char(10) arrives as 14 and produces
            // char(10).
            case "bpchar": return @char((int)size.Invoke() - 4, isNullable);
            case "text": return text(isNullable);
            case "bytea": return bytea(isNullable);
            case "timestamp": return timestamp(isNullable);
            case "timestamptz": return timestamptz(isNullable);
            case "date": return date(isNullable);
            case "time": return time(isNullable);
            case "timetz": return timetz(isNullable);
            case "interval": return interval(isNullable);
            case "bool":
            case "boolean": return boolean(isNullable);
            // The bit length is taken from the modifier as it stands, with no offset subtracted.
            case "bit": return bit((int)size.Invoke(), isNullable);
            case "uuid": return uuid(isNullable);
            case "json": return json(isNullable);
            case "jsonb": return jsonb(isNullable);
            case "tinyint": return tinyint(isNullable);
            // The kingbase name becomes a custom type read as a byte array, keeping its original
            // name.
            case "kingbase": return Custom(typeName, DataAccessor.ByteArray, isNullable);
            // Unlike the description parser, an unrecognised name does not fail here; it becomes a
            // custom type read as a string.
            default: return Custom(typeName, DataAccessor.String, isNullable);
        }
    }
    
    /// <summary>
    /// 解析数据类型
    /// </summary>
    /// <param name="description">完整类型描述</param>
    /// <param name="isAutoInc">是否自动增长</param>
    /// <param name="isNullable">是否可空</param>
    public static AmicableResult<ColumnDataType> Parse(string description, bool isAutoInc, bool isNullable)
    {
        // 匹配完整类型字符串
        var bigintMatch = BIGINTPattern.Match(description);
        // Patterns are tried in a fixed order and the first one that matches decides the type; the
        // integer kinds are tested before all others.
        if (bigintMatch.Success)
            return AmicableResult<ColumnDataType>.From(int8(isAutoInc, isNullable));

        var smallintMatch = SMALLINTPattern.Match(description);
        if (smallintMatch.Success)
            return AmicableResult<ColumnDataType>.From(int2(isAutoInc, isNullable));

        // INTPattern is reached only after the bigint and smallint checks have both failed.
        var intMatch = INTPattern.Match(description);
        if (intMatch.Success)
            return AmicableResult<ColumnDataType>.From(int4(isAutoInc, isNullable));

        var tinyintMatch = TINYINTPattern.Match(description);
        // The tinyint factory takes no auto-increment flag, so isAutoInc is dropped for this type.
        if (tinyintMatch.Success)
            return AmicableResult<ColumnDataType>.From(tinyint(isNullable));

        var varcharMatch = VARCHARPattern.Match(description);
        if (varcharMatch.Success)
            return AmicableResult<ColumnDataType>.From(varchar(int.Parse(varcharMatch.Groups[1].Value), isNullable));

        var charMatch = CHARPattern.Match(description);
        if (charMatch.Success)
            return AmicableResult<ColumnDataType>.From(@char(int.Parse(charMatch.Groups[1].Value), isNullable));

        var textMatch = TEXTPattern.Match(description);
        if (textMatch.Success)
            return AmicableResult<ColumnDataType>.From(text(isNullable));

        var byteaMatch = BYTEAPattern.Match(description);
        if (byteaMatch.Success)
            return AmicableResult<ColumnDataType>.From(bytea(isNullable));

        // Because the timestamp pattern rejects tz suffixes, "timestamptz" and "timestamp with
        // time zone" fail here and are matched by the next check.
        var timestampMatch = TIMESTAMPPattern.Match(description);
        if (timestampMatch.Success)
            return AmicableResult<ColumnDataType>.From(timestamp(isNullable));

        var timestamptzMatch = TIMESTAMPTZPattern.Match(description);
        if (timestamptzMatch.Success)
            return AmicableResult<ColumnDataType>.From(timestamptz(isNullable));

        var dateMatch = DATEPattern.Match(description);
        if (dateMatch.Success)
            return AmicableResult<ColumnDataType>.From(date(isNullable));

        // "time with time zone" and "timetz" fail this check and are matched by the timetz check
        // that follows.
        var timeMatch = TIMEPattern.Match(description);
        if (timeMatch.Success)
            return AmicableResult<ColumnDataType>.From(time(isNullable));

        var timetzMatch = TIMETZPattern.Match(description);
        if (timetzMatch.Success)
            return AmicableResult<ColumnDataType>.From(timetz(isNullable));

        var intervalMatch = INTERVALPattern.Match(description);
        if (intervalMatch.Success)
            return AmicableResult<ColumnDataType>.From(interval(isNullable));

        var doubleMatch = DOUBLEPattern.Match(description);
        if (doubleMatch.Success)
            return AmicableResult<ColumnDataType>.From(@double(isNullable));

        var realMatch = REALPattern.Match(description);
        if (realMatch.Success)
            return AmicableResult<ColumnDataType>.From(real(isNullable));

        var numericMatch = NUMERICPattern.Match(description);
        if (numericMatch.Success)
            return AmicableResult<ColumnDataType>.From(numeric(int.Parse(numericMatch.Groups[1].Value), int.Parse(numericMatch.Groups[2].Value), isNullable));

        var decimalMatch = DECIMALPattern.Match(description);
        if (decimalMatch.Success)
            return AmicableResult<ColumnDataType>.From(numeric(int.Parse(decimalMatch.Groups[1].Value), int.Parse(decimalMatch.Groups[2].Value), isNullable));

        var moneyMatch = MONEYPattern.Match(description);
        if (moneyMatch.Success)
            return AmicableResult<ColumnDataType>.From(money(isNullable));

        var boolMatch = BOOLEANPattern.Match(description);
        if (boolMatch.Success)
            return AmicableResult<ColumnDataType>.From(boolean(isNullable));

        var bitMatch = BITPattern.Match(description);
        if (bitMatch.Success)
            return AmicableResult<ColumnDataType>.From(bit(int.Parse(bitMatch.Groups[1].Value), isNullable));

        var uuidMatch = UUIDPattern.Match(description);
        if (uuidMatch.Success)
            return AmicableResult<ColumnDataType>.From(uuid(isNullable));

        // jsonb is tested before json.
        var jsonbMatch = JSONBPattern.Match(description);
        if (jsonbMatch.Success)
            return AmicableResult<ColumnDataType>.From(jsonb(isNullable));

        var jsonMatch = JSONPattern.Match(description);
        if (jsonMatch.Success)
            return AmicableResult<ColumnDataType>.From(json(isNullable));

        // If no pattern matches, the method returns a failure result wrapping an ArgumentException
        // that holds the text left after stripping, rather than throwing.
        return AmicableResult<ColumnDataType>.Failure(new ArgumentException($"无效的数据类型：{description}", nameof(description)));
    }

    #endregion -------------------------------------------------------------
}

#endregion ---------------------------------------------------------------
