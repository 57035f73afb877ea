/*
 * Describes SQL Server column types as ColumnDataType values and turns column-definition text back
 * into them. Every instance comes from a static factory that fixes the SQL name text, the
 * DataAccessor used to read and convert values, a Size and Scale, and the auto-increment and
 * nullability flags. The one-argument Parse strips IDENTITY and NOT NULL/NULL modifiers from the
 * text to get those flags. It then hands the bare type to the three-argument Parse, which tries
 * the static regexes one by one and calls the matching factory. Text that matches no pattern
 * yields a Failure result instead of an exception.
 */
using System;
using Evmedex.Data.Modelling;
using System.Text.RegularExpressions;
using System.Diagnostics.CodeAnalysis;
using static System.Text.RegularExpressions.RegexOptions;

namespace Evmedex.Data.SqlServer
{
    sealed class SqlServerColumnDataType : ColumnDataType
    {
        /// <summary>
        /// Private, so instances come only from the factory methods below; all properties are set
        /// once here and never change afterwards.
        /// </summary>
        private SqlServerColumnDataType(String name, DataAccessor accessor, Int32? size, Int32? scale, Boolean isAutoInc, Boolean isNullable)
        {
            Name = name;
            Accessor = accessor;
            Size = size;
            Scale = scale;
            IsAutoInc = isAutoInc;
            IsNullable = isNullable;
        }

        public override String Name { get; }
        public override DataAccessor Accessor { get; }
        public override Int32? Size { get; }
        public override Int32? Scale { get; }
        public override Boolean IsAutoInc { get; }
        public override Boolean IsNullable { get; }

        /// <summary>
        /// Integer types carry their storage width in bytes as Size and a Scale of 0; these four
        /// are the only factories that accept isAutoInc, and every other factory passes false.
        /// </summary>
        public static ColumnDataType INT(Boolean isAutoInc = false, Boolean isNullable = false) => new SqlServerColumnDataType("INT", DataAccessor.Integer, 4, 0, isAutoInc, isNullable);
        public static ColumnDataType BIGINT(Boolean isAutoInc = false, Boolean isNullable = false) => new SqlServerColumnDataType("BIGINT", DataAccessor.Long, 8, 0, isAutoInc, isNullable);
        public static ColumnDataType SMALLINT(Boolean isAutoInc = false, Boolean isNullable = false) => new SqlServerColumnDataType("SMALLINT", DataAccessor.Short, 2, 0, isAutoInc, isNullable);
        public static ColumnDataType TINYINT(Boolean isAutoInc = false, Boolean isNullable = false) => new SqlServerColumnDataType("TINYINT", DataAccessor.Byte, 1, 0, isAutoInc, isNullable);

        /// <summary>
        /// A size of -1 becomes MAX in the name, so VARCHAR(-1) is named "VARCHAR (MAX)" while Size
        /// stays -1; any other size is written as digits, so VARCHAR(50) is named "VARCHAR (50)",
        /// with a space before the parenthesis.
        /// </summary>
        public static ColumnDataType VARCHAR(Int32 size, Boolean isNullable = false) => new SqlServerColumnDataType($"VARCHAR ({(size == -1 ? "MAX" : size.ToString())})", DataAccessor.String, size, 0, false, isNullable);
        /// <summary>
        /// CHAR and NCHAR have no MAX mapping, so a size of -1 here would yield the name "CHAR
        /// (-1)".
        /// </summary>
        public static ColumnDataType CHAR(Int32 size, Boolean isNullable = false) => new SqlServerColumnDataType($"CHAR ({size})", DataAccessor.String, size, 0, false, isNullable);
        public static ColumnDataType NVARCHAR(Int32 size, Boolean isNullable = false) => new SqlServerColumnDataType($"NVARCHAR ({(size == -1 ? "MAX" : size.ToString())})", DataAccessor.String, size, 0, false, isNullable);
        public static ColumnDataType NCHAR(Int32 size, Boolean isNullable = false) => new SqlServerColumnDataType($"NCHAR ({size})", DataAccessor.String, size, 0, false, isNullable);
        /// <summary>
        /// DATETIME and DATE use fixed Size values (8 and 4), whereas DATETIME2, DATETIMEOFFSET and
        /// TIME below put the caller's size into both the name and Size, so DATETIME2(7) is named
        /// "DATETIME2 (7)" with Size 7.
        /// </summary>
        public static ColumnDataType DATETIME(Boolean isNullable = false) => new SqlServerColumnDataType("DATETIME", DataAccessor.DateTime, 8, 0, false, isNullable);
        public static ColumnDataType DATETIME2(Int32 size, Boolean isNullable = false) => new SqlServerColumnDataType($"DATETIME2 ({size})", DataAccessor.DateTime, size, 0, false, isNullable);
        public static ColumnDataType DATE(Boolean isNullable = false) => new SqlServerColumnDataType("DATE", DataAccessor.DateTime, 4, 0, false, isNullable);
        public static ColumnDataType DATETIMEOFFSET(Int32 size, Boolean isNullable = false) => new SqlServerColumnDataType($"DATETIMEOFFSET ({size})", DataAccessor.DateTime, size, 0, false, isNullable);
        public static ColumnDataType SMALLDATETIME(Boolean isNullable = false) => new SqlServerColumnDataType("SMALLDATETIME", DataAccessor.DateTime, 4, 0, false, isNullable);
        public static ColumnDataType TIME(Int32 size, Boolean isNullable = false) => new SqlServerColumnDataType($"TIME ({size})", DataAccessor.DateTime, size, 0, false, isNullable);
        /// <summary>
        /// TIMESTAMP is read as a byte array of Size 8 rather than as a DateTime.
        /// </summary>
        public static ColumnDataType TIMESTAMP(Boolean isNullable = false) => new SqlServerColumnDataType("TIMESTAMP", DataAccessor.ByteArray, 8, 0, false, isNullable);
        public static ColumnDataType FLOAT(Boolean isNullable = false) => new SqlServerColumnDataType("FLOAT", DataAccessor.Double, 8, 0, false, isNullable);
        public static ColumnDataType SINGLE(Boolean isNullable = false) => new SqlServerColumnDataType("SINGLE", DataAccessor.Single, 4, 0, false, isNullable);
        public static ColumnDataType REAL(Boolean isNullable = false) => new SqlServerColumnDataType("REAL", DataAccessor.Single, 4, 0, false, isNullable);
        /// <summary>
        /// Size and scale go into both the name and the properties: DECIMAL(18, 2) is named
        /// "DECIMAL (18,2)" with Size 18 and Scale 2.
        /// </summary>
        public static ColumnDataType DECIMAL(Int32 size, Int32 scale, Boolean isNullable = false) => new SqlServerColumnDataType($"DECIMAL ({size},{scale})", DataAccessor.Decimal, size, scale, false, isNullable);
        public static ColumnDataType NUMERIC(Int32 size, Int32 scale, Boolean isNullable = false) => new SqlServerColumnDataType($"NUMERIC ({size},{scale})", DataAccessor.Decimal, size, scale, false, isNullable);
        /// <summary>
        /// MONEY maps to the Double accessor and SMALLMONEY below to Single, not to Decimal.
        /// </summary>
        public static ColumnDataType MONEY(Boolean isNullable = false) => new SqlServerColumnDataType("MONEY", DataAccessor.Double, 8, 0, false, isNullable);
        public static ColumnDataType SMALLMONEY(Boolean isNullable = false) => new SqlServerColumnDataType("SMALLMONEY", DataAccessor.Single, 4, 0, false, isNullable);
        public static ColumnDataType BIT(Boolean isNullable = false) => new SqlServerColumnDataType("BIT", DataAccessor.Boolean, 1, 0, false, isNullable);
        public static ColumnDataType BOOLEAN(Boolean isNullable = false) => new SqlServerColumnDataType("BOOLEAN", DataAccessor.Boolean, 1, 0, false, isNullable);
        public static ColumnDataType UNIQUEIDENTIFIER(Boolean isNullable = false) => new SqlServerColumnDataType("UNIQUEIDENTIFIER", DataAccessor.Guid, 16, 0, false, isNullable);
        public static ColumnDataType VARBINARY(Int32 size, Boolean isNullable = false) => new SqlServerColumnDataType($"VARBINARY ({(size == -1 ? "MAX" : size.ToString())})", DataAccessor.ByteArray, size, 0, false, isNullable);
        public static ColumnDataType BINARY(Int32 size, Boolean isNullable = false) => new SqlServerColumnDataType($"BINARY ({size})", DataAccessor.ByteArray, size, 0, false, isNullable);
        /// <summary>
        /// Types with no declared length, here TEXT, NTEXT, IMAGE, XML and CUSTOM, report Size -1.
        /// </summary>
        public static ColumnDataType TEXT(Boolean isNullable = false) => new SqlServerColumnDataType("TEXT", DataAccessor.String, -1, 0, false, isNullable);
        public static ColumnDataType NTEXT(Boolean isNullable = false) => new SqlServerColumnDataType("NTEXT", DataAccessor.String, -1, 0, false, isNullable);
        public static ColumnDataType IMAGE(Boolean isNullable = false) => new SqlServerColumnDataType("IMAGE", DataAccessor.ByteArray, -1, 0, false, isNullable);
        /// <summary>
        /// XML is the one factory using SqlServerDataAccessor.Xml instead of a shared DataAccessor
        /// member, so its values are read as XElement.
        /// </summary>
        public static ColumnDataType XML(Boolean isNullable = false) => new SqlServerColumnDataType("XML", SqlServerDataAccessor.Xml, -1, 0, false, isNullable);

        /// <summary>
        /// The name is used exactly as given, with no checks or formatting, and values are handled
        /// as raw bytes with Size -1.
        /// </summary>
        public static ColumnDataType CUSTOM(String name, Boolean isNullable = false) => new SqlServerColumnDataType(name, DataAccessor.ByteArray, -1, 0, false, isNullable);

        /// <summary>
        /// Nullability defaults to true when neither NOT NULL nor NULL appears, and auto-increment
        /// is set only by an IDENTITY keyword. A null argument fails at the Trim call, because the
        /// NotNull attribute adds no runtime check. Example: "int identity(1,1) not null" loses
        /// "identity(1,1)", then "not null", leaving "int", and becomes INT with isAutoInc true and
        /// isNullable false.
        /// </summary>
        public static AmicableResult<ColumnDataType> Parse([NotNull] string dataType)
        {
            var isAutoInc = false;
            var isNullable = true;
            dataType = dataType.Trim();
            var idrm = IdentityPattern.Match(dataType);
            if (idrm.Success)
            {
                isAutoInc = true;
                // Splices out the matched modifier by joining the text before and after it, then
                // trims the spaces left at the ends; NOT NULL and NULL are removed the same way
                // below.
                dataType = (dataType[..idrm.Index] + dataType[(idrm.Index + idrm.Length)..]).Trim();
            }
            // NOT NULL must be checked before NULL: NULLPattern also matches the NULL inside "NOT
            // NULL", which would leave "NOT" in the type text, and no type pattern would then
            // match.
            var nnrm = NOTNULLPattern.Match(dataType);
            if (nnrm.Success)
            {
                isNullable = false;
                dataType = (dataType[..nnrm.Index] + dataType[(nnrm.Index + nnrm.Length)..]).Trim();
            }
            else
            {
                var nrm = NULLPattern.Match(dataType);
                if (nrm.Success)
                {
                    isNullable = true;
                    dataType = (dataType[..nrm.Index] + dataType[(nrm.Index + nrm.Length)..]).Trim();
                }
            }
            return Parse(dataType, isAutoInc, isNullable);
        }

        /// <summary>
        /// Patterns are tried in order and the first match wins; nearly all are anchored at both
        /// ends, so the text must be the bare type with no modifiers left. isAutoInc reaches only
        /// INT and BIGINT, and every other branch drops it, so "NVARCHAR(10) IDENTITY" parses with
        /// IsAutoInc false. Types that have a factory but no pattern here, such as SMALLINT,
        /// DATETIME2 or MONEY, come back as Failure.
        /// </summary>
        public static AmicableResult<ColumnDataType> Parse(string dataType, Boolean isAutoInc, Boolean isNullable)
        {
            // BIGINT类型
            var bigintMatch = BIGINTPattern.Match(dataType);
            if (bigintMatch.Success)
            {
                return AmicableResult<ColumnDataType>.From(BIGINT(isAutoInc, isNullable));
            }
            // INT类型
            var intMatch = INTPattern.Match(dataType);
            if (intMatch.Success)
            {
                return AmicableResult<ColumnDataType>.From(INT(isAutoInc, isNullable));
            }
            // VARCHAR 类型
            var varcharMatch = VarcharPattern.Match(dataType);
            if (varcharMatch.Success)
            {
                // The group holds only digits, but Int32.Parse still throws OverflowException for
                // a length beyond the Int32 range, and that exception escapes instead of becoming
                // a Failure; the same holds for every size and scale parsed below.
                return AmicableResult<ColumnDataType>.From(VARCHAR(Int32.Parse(varcharMatch.Groups[1].Value), isNullable));
            }
            // VARCHAR(MAX) 类型
            var varcharMaxMatch = VarcharMaxPattern.Match(dataType);
            if (varcharMaxMatch.Success)
            {
                // MAX is matched case-insensitively, so "varchar(max)" ends here with size -1.
                return AmicableResult<ColumnDataType>.From(VARCHAR(-1, isNullable));
            }
            // NVARCHAR 类型
            var nvarcharMatch = NVarcharPattern.Match(dataType);
            if (nvarcharMatch.Success)
            {
                return AmicableResult<ColumnDataType>.From(NVARCHAR(Int32.Parse(nvarcharMatch.Groups[1].Value), isNullable));
            }
            // NVARCHAR(MAX) 类型
            var nvarcharMaxMatch = NVarcharMaxPattern.Match(dataType);
            if (nvarcharMaxMatch.Success)
            {
                return AmicableResult<ColumnDataType>.From(NVARCHAR(-1, isNullable));
            }
            // CHAR 类型
            var charMatch = CharPattern.Match(dataType);
            if (charMatch.Success)
            {
                return AmicableResult<ColumnDataType>.From(CHAR(Int32.Parse(charMatch.Groups[1].Value), isNullable));
            }
            // NCHAR 类型
            var ncharMatch = NCharPattern.Match(dataType);
            if (ncharMatch.Success)
            {
                return AmicableResult<ColumnDataType>.From(NCHAR(Int32.Parse(ncharMatch.Groups[1].Value), isNullable));
            }
            // Because both patterns are anchored, "DATETIME" cannot be taken by the DATE check,
            // and "DATETIME2" matches neither of them.
            var datetimeMatch = DATETIMEPattern.Match(dataType);
            if (datetimeMatch.Success)
            {
                return AmicableResult<ColumnDataType>.From(DATETIME(isNullable));
            }
            var dateMatch = DATEPattern.Match(dataType);
            if (dateMatch.Success)
            {
                return AmicableResult<ColumnDataType>.From(DATE(isNullable));
            }
            var floatMatch = FLOATPattern.Match(dataType);
            if (floatMatch.Success)
            {
                return AmicableResult<ColumnDataType>.From(FLOAT(isNullable));
            }
            var realMatch = REALPattern.Match(dataType);
            if (realMatch.Success)
            {
                return AmicableResult<ColumnDataType>.From(REAL(isNullable));
            }
            var singleMatch = SINGLEPattern.Match(dataType);
            if (singleMatch.Success)
            {
                return AmicableResult<ColumnDataType>.From(SINGLE(isNullable));
            }
            var decimalMatch = DECIMALPattern.Match(dataType);
            if (decimalMatch.Success)
            {
                return AmicableResult<ColumnDataType>.From(DECIMAL(Int32.Parse(decimalMatch.Groups[1].Value), Int32.Parse(decimalMatch.Groups[2].Value), isNullable));
            }
            var numericMatch = NUMERICPattern.Match(dataType);
            if (numericMatch.Success)
            {
                // Group 1 is the precision and group 2 the scale, so "numeric(10, 4)" gives Size
                // 10 and Scale 4.
                return AmicableResult<ColumnDataType>.From(NUMERIC(Int32.Parse(numericMatch.Groups[1].Value), Int32.Parse(numericMatch.Groups[2].Value), isNullable));
            }
            // TEXT 类型
            var textMatch = TEXTPattern.Match(dataType);
            if (textMatch.Success)
            {
                return AmicableResult<ColumnDataType>.From(TEXT(isNullable));
            }
            // NTEXT 类型
            var ntextMatch = NTEXTPattern.Match(dataType);
            if (ntextMatch.Success)
            {
                return AmicableResult<ColumnDataType>.From(NTEXT(isNullable));
            }
            var bitMatch = BITPattern.Match(dataType);
            if (bitMatch.Success)
            {
                return AmicableResult<ColumnDataType>.From(BIT(isNullable));
            }
            var imageMatch = IMAGEPattern.Match(dataType);
            if (imageMatch.Success)
            {
                return AmicableResult<ColumnDataType>.From(IMAGE(isNullable));
            }
            var varbinaryMatch = VarBinaryPattern.Match(dataType);
            if (varbinaryMatch.Success)
            {
                return AmicableResult<ColumnDataType>.From(VARBINARY(Int32.Parse(varbinaryMatch.Groups[1].Value), isNullable));
            }
            var varbinaryMaxMatch = VarBinaryMaxPattern.Match(dataType);
            if (varbinaryMaxMatch.Success)
            {
                return AmicableResult<ColumnDataType>.From(VARBINARY(-1, isNullable));
            }
            var uniqueidentifierMatch = UniqueIdentifierPattern.Match(dataType);
            if (uniqueidentifierMatch.Success)
            {
                return AmicableResult<ColumnDataType>.From(UNIQUEIDENTIFIER(isNullable));
            }
            var xmlMatch = XmlPattern.Match(dataType);
            if (xmlMatch.Success)
            {
                return AmicableResult<ColumnDataType>.From(XML(isNullable));
            }
            // The ArgumentException names the parameter dataType and quotes the text left after
            // the modifiers were stripped, not the caller's original input.
            return AmicableResult<ColumnDataType>.Failure(new ArgumentException("无效的数据类型：" + dataType, nameof(dataType)));
        }

        /// <summary>
        /// Matches IDENTITY with an optional "(seed, increment)" pair of whole numbers; whitespace
        /// is allowed after the comma but not before it, and without a pair only the keyword and
        /// any following whitespace are removed.
        /// </summary>
        private static readonly Regex IdentityPattern = new("IDENTITY\\s*(?:\\(\\s*\\d+\\,\\s*\\d+\\s*\\))?", IgnoreCase | Compiled | Singleline);
        private static readonly Regex NOTNULLPattern = new("NOT\\s+NULL", IgnoreCase | Compiled | Singleline);
        /// <summary>
        /// Unanchored, so it matches the first NULL anywhere in the text; only that first
        /// occurrence is removed.
        /// </summary>
        private static readonly Regex NULLPattern = new("NULL", IgnoreCase | Compiled | Singleline);

        private static readonly Regex BIGINTPattern = new("^BIGINT$", IgnoreCase | Compiled | Singleline);
        private static readonly Regex INTPattern = new("^INT$", IgnoreCase | Compiled | Singleline); // 正则表达式匹配INT
        private static readonly Regex VarcharPattern = new("^VARCHAR\\s*\\(\\s*(\\d+)\\s*\\)$", IgnoreCase | Compiled | Singleline);
        private static readonly Regex VarcharMaxPattern = new("^VARCHAR\\s*\\(\\s*MAX\\s*\\)$", IgnoreCase | Compiled | Singleline);
        private static readonly Regex NVarcharPattern = new("^NVARCHAR\\s*\\(\\s*(\\d+)\\s*\\)$", IgnoreCase | Compiled | Singleline);
        private static readonly Regex NVarcharMaxPattern = new("^NVARCHAR\\s*\\(\\s*MAX\\s*\\)$", IgnoreCase | Compiled | Singleline);
        private static readonly Regex CharPattern = new("^CHAR\\s*\\(\\s*(\\d+)\\s*\\)$", IgnoreCase | Compiled | Singleline);
        private static readonly Regex NCharPattern = new("^NCHAR\\s*\\(\\s*(\\d+)\\s*\\)$", IgnoreCase | Compiled | Singleline);
        private static readonly Regex DATETIMEPattern = new("^DATETIME$", IgnoreCase | Compiled | Singleline);
        private static readonly Regex DATEPattern = new("^DATE$", IgnoreCase | Compiled | Singleline);
        private static readonly Regex FLOATPattern = new("^FLOAT$", IgnoreCase | Compiled | Singleline);
        private static readonly Regex REALPattern = new("^REAL$", IgnoreCase | Compiled | Singleline);
        private static readonly Regex SINGLEPattern = new("^SINGLE$", IgnoreCase | Compiled | Singleline);
        /// <summary>
        /// Whitespace is allowed around the comma, so "DECIMAL(18, 2)" matches as well.
        /// </summary>
        private static readonly Regex DECIMALPattern = new("^DECIMAL\\s*\\(\\s*(\\d+)\\s*\\,\\s*(\\d+)\\s*\\)$", IgnoreCase | Compiled | Singleline);
        private static readonly Regex NUMERICPattern = new("^NUMERIC\\s*\\(\\s*(\\d+)\\s*\\,\\s*(\\d+)\\s*\\)$", IgnoreCase | Compiled | Singleline);
        private static readonly Regex TEXTPattern = new("^TEXT$", IgnoreCase | Compiled | Singleline);
        private static readonly Regex NTEXTPattern = new("^NTEXT$", IgnoreCase | Compiled | Singleline);
        private static readonly Regex BITPattern = new("^BIT$", IgnoreCase | Compiled | Singleline);
        private static readonly Regex IMAGEPattern = new("^IMAGE$", IgnoreCase | Compiled | Singleline);
        private static readonly Regex VarBinaryPattern = new("^VARBINARY\\s*\\(\\s*(\\d+)\\s*\\)$", IgnoreCase | Compiled | Singleline);
        private static readonly Regex VarBinaryMaxPattern = new("^VARBINARY\\s*\\(\\s*MAX\\s*\\)$", IgnoreCase | Compiled | Singleline);
        /// <summary>
        /// Unlike the other type patterns, these two are anchored only at the start, so any text
        /// beginning with UNIQUEIDENTIFIER or XML, such as "XML(schema)", matches.
        /// </summary>
        private static readonly Regex UniqueIdentifierPattern = new("^UNIQUEIDENTIFIER", IgnoreCase | Compiled | Singleline);
        private static readonly Regex XmlPattern = new("^XML", IgnoreCase | Compiled | Singleline);
    }
}
