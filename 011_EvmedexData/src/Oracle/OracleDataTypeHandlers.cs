/*
 * Parses Oracle column type descriptions with one anchored, case-insensitive regex per family of
 * type names, and renders parsed columns back as text. OracleDataTypeParser holds one shared
 * instance of each family. OracleDataType pairs each type name with one of these instances, calls
 * TryParse on the full description and later calls ToString on the resulting OracleColumnDataType.
 * TryParse either builds a column from the matched groups, passing on the caller's dataType and
 * isNullable, and returns true, or sets the column to null and returns false. Every ToString ends
 * in " NULL" or " NOT NULL" according to IsNullable. Absent precisions are left unset in most
 * families but are -1 for TIMESTAMP and the INTERVAL types.
 */
using Evmedex.Data;
using Evmedex.Data.Modelling;
using System.Text.RegularExpressions;

namespace Evmedex.Data.Oracle
{

    /// <summary>
    /// Each static field is a single instance shared by every OracleDataType entry that names it,
    /// so a parser keeps no data between calls apart from its compiled regex.
    /// </summary>
    internal abstract class OracleDataTypeParser
    {
        /// <summary>
        /// varchar2 类型的处理程序
        /// </summary>
        public static readonly OracleDataTypeParser VarChar2TypeParser = new VarChar2TypeParser();

        /// <summary>
        /// 具有长度的处理方案
        /// </summary>
        public static readonly OracleDataTypeParser WithSizeParser = new WithSizeParser();

        /// <summary>
        /// 数值类型的处理程序
        /// </summary>
        public static readonly OracleDataTypeParser NumberParser = new NumberParser();

        /// <summary>
        /// 字符类型的处理程序
        /// </summary>
        public static readonly OracleDataTypeParser CharParser = new CharParser();

        /// <summary>
        /// 可选长度的处理方案
        /// </summary>
        public static readonly OracleDataTypeParser OptionalSizeParser = new OptionalSizeParser();

        /// <summary>
        /// 时间戳类型的处理程序
        /// </summary>
        public static readonly OracleDataTypeParser TimestampParser = new TimestampParser();

        /// <summary>
        /// YM 类型的处理程序
        /// </summary>
        public static readonly OracleDataTypeParser YMIntervalParser = new YMIntervalParser();

        /// <summary>
        /// DS 类型的处理程序
        /// </summary>
        public static readonly OracleDataTypeParser DSIntervalParser = new DSIntervalParser();

        /// <summary>
        /// 带有定义字 两个字 的解析器
        /// </summary>
        public static readonly OracleDataTypeParser DoubleWordsParser = new DoubleWordsParser();

        /// <summary>
        /// Parser for type names that take no size or options, such as DATE, BLOB or INTEGER.
        /// </summary>
        public static readonly OracleDataTypeParser GeneralParser = new GeneralParser();

        /// <summary>
        /// Renders a column that this parser produced. The result ends with NULL or NOT NULL, taken
        /// from IsNullable.
        /// </summary>
        public abstract string ToString(OracleColumnDataType columnDataType);

        /// <summary>
        /// Returns true only when the regex matches the entire content. On a mismatch
        /// columnDataType is set to null. dataType and isNullable are passed unchanged into the new
        /// column.
        /// </summary>
        public abstract bool TryParse(OracleDataType dataType, string content, bool isNullable, out OracleColumnDataType columnDataType);
    }

    /// <summary>
    /// 处理 VARCHAR2 类型
    /// </summary>
    internal sealed class VarChar2TypeParser : OracleDataTypeParser
    {
        /// <summary>
        /// Requires a size and allows a BYTE or CHAR qualifier before the closing parenthesis, so
        /// "VARCHAR2(20 CHAR)" matches but a bare "VARCHAR2" does not.
        /// </summary>
        private readonly Regex _Regex = new Regex("^VARCHAR2\\s*\\(\\s*(\\d+)(?:\\s*(?:(BYTE)|(CHAR))?)\\s*\\)\\s*$", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public override string ToString(OracleColumnDataType columnDataType)
        {
            // E.g. a column with size 20 and Special CHAR that is not nullable renders as the name
            // followed by " (20 CHAR) NOT NULL". With no qualifier, the parentheses hold only the
            // size.
            return $"{columnDataType!.Name} ({columnDataType.Size}{(string.IsNullOrEmpty(columnDataType.Special) ? string.Empty : $" {columnDataType.Special}")}){(columnDataType.IsNullable ? string.Empty : " NOT")} NULL";
        }

        public override bool TryParse(OracleDataType dataType, string content, bool isNullable, out OracleColumnDataType? columnDataType)
        {
            var _Match = _Regex.Match(content);

            if (_Match.Success)
            {
                // A size with more digits than an int can hold makes int.Parse throw an
                // OverflowException instead of the method returning false.
                var _Size = int.Parse(_Match.Groups[1].Value);
                string? _IdentifierType = default;
                // Groups 2 and 3 are BYTE and CHAR, and at most one of them can match. The text
                // keeps the case it was written in, e.g. "byte".
                for (int i = 2; i < _Match.Groups.Count; ++i)
                {
                    if (_Match.Groups[i].Success)
                    {
                        _IdentifierType = _Match.Groups[i].Value;
                        break;
                    }
                }

                // The qualifier becomes Special, and the scale stays unset.
                columnDataType = new OracleColumnDataType(dataType, _Size, default, isNullable, _IdentifierType);
                return true;
            }

            columnDataType = default;
            return false;
        }
    }

    /// <summary>
    /// 处理 NVARCHAR2 | RAW 类型
    /// </summary>
    internal sealed class WithSizeParser : OracleDataTypeParser
    {
        /// <summary>
        /// Groups 1 to 5 only tell the alternatives apart. The size is always group 6 and is
        /// required, so "RAW" on its own fails.
        /// </summary>
        private readonly Regex _Regex = new Regex("^(?:(NVARCHAR2)|(RAW)|(VARCHAR)|(N?CHAR(?:ACTER)?\\s+VARYING)|(NATIONAL\\s+CHAR(?:ACTER)?\\s+VARYING))\\s*\\(\\s*(\\d+)\\s*\\)\\s*$", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public override string ToString(OracleColumnDataType columnDataType)
        {
            // Always prints the size, e.g. " (100)", because parsing requires one.
            return $"{columnDataType!.Name} ({columnDataType.Size}){(columnDataType.IsNullable ? string.Empty : " NOT")} NULL";
        }

        public override bool TryParse(OracleDataType dataType, string content, bool isNullable, out OracleColumnDataType? columnDataType)
        {
            var _Match = _Regex.Match(content);
            if (_Match.Success)
            {
                // Scale and Special stay unset for these types.
                columnDataType = new OracleColumnDataType(dataType, int.Parse(_Match.Groups[6].Value), default, isNullable, default);
                return true;
            }

            columnDataType = default;
            return false;
        }
    }

    /// <summary>
    /// 处理 NUMBER 类型
    /// </summary>
    internal sealed class NumberParser : OracleDataTypeParser
    {
        /// <summary>
        /// Precision and scale are both optional. "NUMBER" gives neither, "DECIMAL(10)" gives a
        /// precision of 10, and "NUMERIC(10, 2)" gives a precision of 10 and a scale of 2.
        /// </summary>
        private readonly Regex _Regex = new Regex("^(?:(NUMBER)|(NUMERIC)|(DECIMAL))(?:\\s*\\(\\s*(\\d+)\\s*(?:\\,\\s*(\\d+))*\\s*\\)\\s*)*$", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public override string ToString(OracleColumnDataType columnDataType)
        {
            // A missing precision leaves the parentheses out and a missing scale leaves out its
            // part, so a bare NUMBER comes back as "NUMBER NULL" and NUMBER(10) as "NUMBER (10) NULL".
            if (columnDataType.Size is null)
            {
                return $"{columnDataType!.Name}{(columnDataType.IsNullable ? string.Empty : " NOT")} NULL";
            }

            // The scale follows a comma with no space, so "(10, 2)" parsed from text renders as
            // "(10,2)".
            return $"{columnDataType!.Name} ({columnDataType.Size}{(columnDataType.Scale is null ? string.Empty : $",{columnDataType.Scale}")}){(columnDataType.IsNullable ? string.Empty : " NOT")} NULL";
        }

        public override bool TryParse(OracleDataType dataType, string content, bool isNullable, out OracleColumnDataType? columnDataType)
        {
            var _Match = _Regex.Match(content);
            if (_Match.Success)
            {
                // Group 4 is the precision and group 5 is the scale. A group that did not match
                // yields null, not 0.
                int? _Precision = _Match.Groups[4].Success ? int.Parse(_Match.Groups[4].Value) : default(int?);
                int? _Scale = _Match.Groups[5].Success ? int.Parse(_Match.Groups[5].Value) : default(int?);

                columnDataType = new OracleColumnDataType(dataType, _Precision, _Scale, isNullable, default);
                return true;
            }

            columnDataType = default;
            return false;
        }
    }

    /// <summary>
    /// 处理 CHAR 类型
    /// </summary>
    internal sealed class CharParser : OracleDataTypeParser
    {
        /// <summary>
        /// Unlike VARCHAR2, the size is optional, so a bare "CHAR" matches. With a size, a BYTE or
        /// CHAR qualifier may follow, e.g. "CHAR(10 BYTE)".
        /// </summary>
        private readonly Regex _Regex = new Regex("^CHAR(?:\\s*\\(\\s*(\\d+)(?:\\s*(?:(BYTE)|(CHAR))?)\\s*\\)\\s*)*$", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public override string ToString(OracleColumnDataType columnDataType)
        {
            // A missing size (or 0) prints the bare name.
            if (columnDataType.Size is null or 0)
            {
                return $"{columnDataType!.Name}{(columnDataType.IsNullable ? string.Empty : " NOT")} NULL";
            }
            else
            {
                // E.g. a nullable column with size 10 and Special BYTE renders as the name
                // followed by " (10 BYTE) NULL".
                return $"{columnDataType!.Name} ({columnDataType.Size}{(string.IsNullOrEmpty(columnDataType.Special) ? string.Empty : $" {columnDataType.Special}")}){(columnDataType.IsNullable ? string.Empty : " NOT")} NULL";
            }
        }

        public override bool TryParse(OracleDataType dataType, string content, bool isNullable, out OracleColumnDataType? columnDataType)
        {
            var _Match = _Regex.Match(content);
            if (_Match.Success)
            {
                // Group 1 is the size. The qualifier groups can only match inside the same
                // parentheses, so they are read only when a size exists.
                if (_Match.Groups[1].Success)
                {
                    var _Size = int.Parse(_Match.Groups[1].Value);
                    string? _IdentifierType = default;
                    if (_Match.Groups[2].Success)
                    {
                        _IdentifierType = _Match.Groups[2].Value;
                    }
                    else if (_Match.Groups[3].Success)
                    {
                        _IdentifierType = _Match.Groups[3].Value;
                    }

                    columnDataType = new(dataType, _Size, default, isNullable, _IdentifierType);
                }
                else
                {
                    // A bare CHAR leaves size, scale and Special unset, and ToString then prints
                    // the name alone.
                    columnDataType = new(dataType, default, default, isNullable, default);
                }

                return true;
            }

            columnDataType = default;
            return false;
        }
    }

    /// <summary>
    /// 处理 NCHAR | FLOAT | UROWID 类型
    /// </summary>
    internal sealed class OptionalSizeParser : OracleDataTypeParser
    {
        /// <summary>
        /// The size is optional, so "FLOAT" and "FLOAT(10)" both match. No qualifier is allowed.
        /// </summary>
        private readonly Regex _Regex = new Regex("^(?:(NCHAR)|(FLOAT)|(UROWID))\\s*(?:\\(\\s*(\\d+)\\s*\\)\\s*)*$", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public override string ToString(OracleColumnDataType columnDataType)
        {
            // A null or zero size prints the bare name. Any other size goes in parentheses, e.g. "
            // (10)".
            if (columnDataType.Size is null or 0)
            {
                return $"{columnDataType!.Name}{(columnDataType.IsNullable ? string.Empty : " NOT")} NULL";
            }

            return $"{columnDataType!.Name} ({columnDataType.Size}){(columnDataType.IsNullable ? string.Empty : " NOT")} NULL";
        }

        public override bool TryParse(OracleDataType dataType, string content, bool isNullable, out OracleColumnDataType? columnDataType)
        {
            var _Match = _Regex.Match(content);
            if (_Match.Success)
            {
                // Group 4 holds a size only when parentheses were given.
                if (_Match.Groups[4].Success)
                {
                    columnDataType = new(dataType, int.Parse(_Match.Groups[4].Value), default, isNullable, default);
                }
                else
                {
                    columnDataType = new(dataType, default, default, isNullable, default);
                }

                return true;
            }

            columnDataType = default;
            return false;
        }
    }

    /// <summary>
    /// 处理 Timestamp 类型
    /// </summary>
    internal sealed class TimestampParser : OracleDataTypeParser
    {
        /// <summary>
        /// The precision takes a single digit, with or without whitespace around it, so both
        /// "TIMESTAMP(6)" and "TIMESTAMP ( 6 )" match.
        /// </summary>
        private readonly Regex _Regex = new Regex("^TIMESTAMP(?:\\s*\\(\\s*(\\d)\\s*\\))?(?:\\s+(WITH\\s+(?:LOCAL\\s+)?TIME\\s+ZONE))?\\s*$", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

        /// <summary>
        /// A Scale below zero, which TryParse sets when no precision was written, leaves out the
        /// parentheses. Special, the time zone clause, follows either the name or the precision in
        /// parentheses. E.g. precision 6 with WITH TIME ZONE renders as the name followed by " (6)
        /// WITH TIME ZONE NULL".
        /// </summary>
        public override string ToString(OracleColumnDataType columnDataType)
        {

            if (columnDataType.Scale < 0)
            {
                if (string.IsNullOrEmpty(columnDataType.Special))
                {
                    return $"{columnDataType!.Name}{(columnDataType.IsNullable ? string.Empty : " NOT")} NULL";
                }
                else
                {
                    return $"{columnDataType!.Name} {columnDataType.Special}{(columnDataType.IsNullable ? string.Empty : " NOT")} NULL";
                }
            }
            else
            {
                if (string.IsNullOrEmpty(columnDataType.Special))
                {
                    return $"{columnDataType!.Name} ({columnDataType.Scale}){(columnDataType.IsNullable ? string.Empty : " NOT")} NULL";
                }
                else
                {
                    return $"{columnDataType!.Name} ({columnDataType.Scale}) {columnDataType.Special}{(columnDataType.IsNullable ? string.Empty : " NOT")} NULL";
                }
            }
        }

        public override bool TryParse(OracleDataType dataType, string content, bool isNullable, out OracleColumnDataType? columnDataType)
        {
            Match _Match = _Regex.Match(content);
            if (_Match.Success)
            {
                // -1 marks an absent precision, which ToString tests with Scale < 0. The precision
                // goes into Scale, while Size stays unset.
                int _Scale = -1;
                string? _Special = default;

                if (_Match.Groups[1].Success)
                {
                    _Scale = int.Parse(_Match.Groups[1].Value);
                }

                if (_Match.Groups[2].Success)
                {
                    // The clause is kept exactly as written, including its inner spacing and case.
                    _Special = _Match.Groups[2].Value;
                }

                columnDataType = new(dataType, default, _Scale, isNullable, _Special);
                return true;
            }

            columnDataType = default;
            return false;
        }
    }

    /// <summary>
    /// 处理 INTERVAL YEAR 类型
    /// </summary>
    internal sealed class YMIntervalParser : OracleDataTypeParser
    {
        /// <summary>
        /// The year precision is optional and may have any number of digits. TO MONTH is required,
        /// so "INTERVAL YEAR(2)" on its own fails.
        /// </summary>
        private readonly Regex _Regex = new Regex("^INTERVAL\\s+YEAR(?:\\s*\\(\\s*(\\d+)\\s*\\))?\\s*TO\\s+MONTH\\s*$", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public override string ToString(OracleColumnDataType columnDataType)
        {
            // Size is -1 when TryParse found no precision, and the parentheses are then left out.
            // E.g. size 2 renders as the name followed by " (2) TO MONTH NULL".
            if (columnDataType.Size < 0)
            {
                return $"{columnDataType!.Name} TO MONTH{(columnDataType.IsNullable ? string.Empty : " NOT")} NULL";
            }

            return $"{columnDataType!.Name} ({columnDataType.Size}) TO MONTH{(columnDataType.IsNullable ? string.Empty : " NOT")} NULL";
        }

        public override bool TryParse(OracleDataType dataType, string content, bool isNullable, out OracleColumnDataType? columnDataType)
        {
            var _Match = _Regex.Match(content);
            if (_Match.Success)
            {
                if (_Match.Groups[1].Success)
                {
                    columnDataType = new OracleColumnDataType(dataType, int.Parse(_Match.Groups[1].Value), default, isNullable, default);
                }
                else
                {
                    // -1 is the absent-precision marker that ToString checks, so a written
                    // precision of 0 is still printed.
                    columnDataType = new OracleColumnDataType(dataType, - 1, default, isNullable, default);
                }

                return true;
            }

            columnDataType = default;
            return false;
        }
    }

    /// <summary>
    /// 处理 INTERVAL DAY 类型
    /// </summary>
    internal sealed class DSIntervalParser : OracleDataTypeParser
    {
        /// <summary>
        /// Day precision and fractional-second precision each take a single optional digit, e.g.
        /// "INTERVAL DAY(2) TO SECOND(6)" or plain "INTERVAL DAY TO SECOND".
        /// </summary>
        private readonly Regex _Regex = new Regex("^INTERVAL\\s+DAY(?:\\s*\\(\\s*(\\d)\\s*\\))?\\s*TO\\s+SECOND(?:\\s*\\(\\s*(\\d)\\s*\\))?\\s*$", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public override string ToString(OracleColumnDataType columnDataType)
        {
            // Size holds the day precision and Scale the seconds precision, each -1 when absent.
            // E.g. size 2 and scale 6 render as the name followed by " (2) TO SECOND (6) NULL",
            // and -1 for both gives " TO SECOND NULL".
            if (columnDataType.Scale < 0)
            {
                if (columnDataType.Size < 0)
                {
                    return $"{columnDataType.Name} TO SECOND{(columnDataType.IsNullable ? string.Empty : " NOT")} NULL";
                }
                else
                {
                    return $"{columnDataType.Name} ({columnDataType.Size}) TO SECOND{(columnDataType.IsNullable ? string.Empty : " NOT")} NULL";
                }
            }
            else
            {
                if (columnDataType.Size < 0)
                {
                    return $"{columnDataType.Name} TO SECOND ({columnDataType.Scale}){(columnDataType.IsNullable ? string.Empty : " NOT")} NULL";
                }
                else
                {
                    return $"{columnDataType.Name} ({columnDataType.Size}) TO SECOND ({columnDataType.Scale}){(columnDataType.IsNullable ? string.Empty : " NOT")} NULL";
                }
            }
        }

        public override bool TryParse(OracleDataType dataType, string content, bool isNullable, out OracleColumnDataType? columnDataType)
        {
            var _Match = _Regex.Match(content);
            if (_Match.Success)
            {
                // Both start at -1, so an omitted precision reaches ToString as the absent marker
                // rather than as 0.
                int _Size = -1, _Scale = -1;
                if (_Match.Groups[1].Success)
                {
                    _Size = int.Parse(_Match.Groups[1].Value);
                }

                if (_Match.Groups[2].Success)
                {
                    _Scale = int.Parse(_Match.Groups[2].Value);
                }

                columnDataType = new OracleColumnDataType(dataType, _Size, _Scale, isNullable, default);
                return true;
            }

            columnDataType = default;
            return false;
        }
    }

    /// <summary>
    /// 处理 两个单词的处理方案
    /// </summary>
    internal sealed class DoubleWordsParser : OracleDataTypeParser
    {
        /// <summary>
        /// Accepts only the two words, with any whitespace between them and nothing after, so no
        /// size or options can be given.
        /// </summary>
        private readonly Regex _Regex = new Regex("^(?:(LONG\\s+RAW)|(DOUBLE\\s+PRECISION))\\s*$", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public override string ToString(OracleColumnDataType columnDataType)
        {
            // Prints only the name and the nullability.
            return $"{columnDataType.Name}{(columnDataType.IsNullable ? string.Empty : " NOT")} NULL";
        }

        public override bool TryParse(OracleDataType dataType, string content, bool isNullable, out OracleColumnDataType? columnDataType)
        {
            var _Match = _Regex.Match(content);
            if (_Match.Success)
            {
                columnDataType = new OracleColumnDataType(dataType, default, default, isNullable, default);
                return true;
            }

            columnDataType = default;
            return false;
        }
    }

    /// <summary>
    /// 处理一般类型
    /// </summary>
    internal sealed class GeneralParser : OracleDataTypeParser
    {
        /// <summary>
        /// One alternation covers every type without options. INT(EGER)? accepts both INT and
        /// INTEGER, and OracleDataType.Parse tells those two apart by their names.
        /// </summary>
        private readonly Regex _Regex = new Regex("^(?:(BINARY_FLOAT)|(BINARY_DOUBLE)|(LONG)|(DATE)|(BLOB)|(CLOB)|(NCLOB)|(BFILE)|(ROWID)|(REAL)|(INT(?:EGER)?)|(SMALLINT))\\s*$", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public override string ToString(OracleColumnDataType columnDataType)
        {
            return $"{columnDataType.Name}{(columnDataType.IsNullable ? string.Empty : " NOT")} NULL";
        }

        public override bool TryParse(OracleDataType dataType, string content, bool isNullable, out OracleColumnDataType? columnDataType)
        {
            var _Match = _Regex.Match(content);
            if (_Match.Success)
            {
                // Size, scale and Special stay unset, which fits ToString printing only the name.
                columnDataType = new OracleColumnDataType(dataType, default, default, isNullable, default);
                return true;
            }

            columnDataType = default;
            return false;
        }
    }
}
