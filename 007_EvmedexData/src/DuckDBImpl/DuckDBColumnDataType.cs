/*
 * Turns DuckDB column type text into immutable ColumnDataType values and classifies column default
 * expressions. Static factories fix each type's DuckDB name, value accessor, size and scale. Parse
 * runs one anchored, case-insensitive regex over a type description and hands the matched capture
 * group to the matching factory. The overload that takes default text first asks TryTakeSequence
 * whether the default is a nextval call, and uses the answer as the auto-increment flag.
 * ResolveDefault separately maps a default expression to a sequence or literal DefaultValue, using
 * the same nextval pattern as TryTakeSequence.
 */
using Evmedex.Data.Modelling;
using System;
using System.Text.RegularExpressions;

namespace Evmedex.Data.DuckDBImpl
{
    /// <summary>
    /// The constructor is private, so instances come only from the static factories below. To
    /// support a new type, add a factory; if it should also be parsed, add a regex group and a
    /// branch in Parse.
    /// </summary>
    sealed class DuckDBColumnDataType : ColumnDataType
    {
        /// <summary>
        /// A null defaultValue falls back to DefaultValue.Default. No factory here passes one, so
        /// every instance built in this class carries DefaultValue.Default.
        /// </summary>
        private DuckDBColumnDataType(string name,
            DataAccessor accessor, int? size, int? scale,
            bool isNullable, bool isAutoInc = false,
            DefaultValue? defaultValue = null)
        {
            this.Name = name;
            this.Accessor = accessor;
            this.Size = size;
            this.Scale = scale;
            this.IsNullable = isNullable;
            this.IsAutoInc = isAutoInc;
            this.Default = defaultValue ?? DefaultValue.Default;
        }

        /// <summary>
        /// Only the INTEGER and BIGINT factories pass this flag through; every other factory leaves
        /// it false, so Parse drops the auto-increment flag for all other types.
        /// </summary>
        public override bool IsAutoInc { get; }

        public override string Name { get; }
        public override DataAccessor Accessor { get; }
        public override int? Size { get; }
        public override int? Scale { get; }
        public override bool IsNullable { get; }
        public override DefaultValue Default { get; }


        public static ColumnDataType SMALLINT(bool isNullable)
            => new DuckDBColumnDataType("SMALLINT", DataAccessor.Short, 2, 0, isNullable);

        public static ColumnDataType INTEGER(bool isNullable, bool isAutoInc)
            => new DuckDBColumnDataType("INTEGER", DataAccessor.Integer, 4, 0, isNullable, isAutoInc);

        public static ColumnDataType BIGINT(bool isNullable, bool isAutoInc)
            => new DuckDBColumnDataType("BIGINT", DataAccessor.Long, 8, 0, isNullable, isAutoInc);

        /// <summary>
        /// The name embeds the precision and scale, e.g. DECIMAL(10, 2) yields the name
        /// "DECIMAL(10,2)" with Size 10 and Scale 2.
        /// </summary>
        public static ColumnDataType DECIMAL(int size, int scale, bool isNullable)
            => new DuckDBColumnDataType($"DECIMAL({size},{scale})", DataAccessor.Decimal, size, scale, isNullable);

        public static ColumnDataType FLOAT(bool isNullable)
            => new DuckDBColumnDataType("FLOAT", DataAccessor.Single, 4, 0, isNullable);

        public static ColumnDataType DOUBLE(bool isNullable)
            => new DuckDBColumnDataType("DOUBLE", DataAccessor.Double, 8, 0, isNullable);

        public static ColumnDataType TINYINT(bool isNullable)
            => new DuckDBColumnDataType("TINYINT", DataAccessor.SByte, 8, 0, isNullable);

        public static ColumnDataType VARCHAR(bool isNullable)
            => new DuckDBColumnDataType("VARCHAR", DataAccessor.String, 0, 0, isNullable);

        public static ColumnDataType BLOB(bool isNullable)
            => new DuckDBColumnDataType("BLOB", DataAccessor.ByteArray, 0, 0, isNullable);

        public static ColumnDataType TIMESTAMP(bool isNullable)
            => new DuckDBColumnDataType("TIMESTAMP", DataAccessor.DateTime, 8, 0, isNullable);

        public static ColumnDataType TIMESTAMPTZ(bool isNullable)
            => new DuckDBColumnDataType("TIMESTAMP WITH TIME ZONE", DataAccessor.DateTime, 8, 0, isNullable);

        public static ColumnDataType DATE(bool isNullable)
            => new DuckDBColumnDataType("DATE", DataAccessor.DateTime, 4, 0, isNullable);

        public static ColumnDataType TIME(bool isNullable)
            => new DuckDBColumnDataType("TIME", DataAccessor.DateTime, 4, 0, isNullable);

        public static ColumnDataType INTERVAL(bool isNullable)
            => new DuckDBColumnDataType("INTERVAL", DataAccessor.TimeSpan, 4, 0, isNullable);

        public static ColumnDataType BOOLEAN(bool isNullable)
            => new DuckDBColumnDataType("BOOLEAN", DataAccessor.Boolean, 2, 0, isNullable);

        public static ColumnDataType BIT(bool isNullable)
            => new DuckDBColumnDataType("BIT", DataAccessor.BooleanArray, 0, 0, isNullable);

        public static ColumnDataType UUID(bool isNullable)
            => new DuckDBColumnDataType("UUID", DataAccessor.Guid, 16, 0, isNullable);

        public static ColumnDataType HUGEINT(bool isNullable)
            => new DuckDBColumnDataType("HUGEINT", DataAccessor.BigInteger, 128, 0, isNullable);

        public static ColumnDataType JSON(bool isNullable)
            => new DuckDBColumnDataType("JSON", DataAccessor.Json, 0, 0, isNullable);

        public static ColumnDataType UBIGINT(bool isNullable)
            => new DuckDBColumnDataType("UBIGINT", DataAccessor.UInt64, 0, 0, isNullable);

        public static ColumnDataType UHUGEINT(bool isNullable)
            => new DuckDBColumnDataType("UHUGEINT", DataAccessor.BigInteger, 0, 0, isNullable);

        public static ColumnDataType UINT(bool isNullable)
            => new DuckDBColumnDataType("UINTEGER", DataAccessor.UInt32, 0, 0, isNullable);

        public static ColumnDataType USMALLINT(bool isNullable)
            => new DuckDBColumnDataType("USMALLINT", DataAccessor.UInt16, 0, 0, isNullable);

        public static ColumnDataType UTINYINT(bool isNullable)
            => new DuckDBColumnDataType("UTINYINT", DataAccessor.Byte, 0, 0, isNullable);

        /// <summary>
        /// Unlike the other factories, this one builds a new GeometryAccessor on each call rather
        /// than using one of the DataAccessor members.
        /// </summary>
        public static ColumnDataType GEOMETRY(bool isNullable)
            => new DuckDBColumnDataType("GEOMETRY", new GeometryAccessor(), 0, 0, isNullable);


        /// <summary>
        /// For types Parse does not recognise. Size and scale are fixed at 0, and auto-increment is
        /// always false.
        /// </summary>
        public static ColumnDataType Custom(string name, DataAccessor accessor, bool isNullable)
            => new DuckDBColumnDataType(name, accessor, 0, 0, isNullable);



        /// <summary>
        /// Matches a whole default of the form nextval('seq_name') and captures the sequence name,
        /// e.g. "NEXTVAL('order_id_seq')" gives "order_id_seq". A schema-qualified or double-quoted
        /// name contains characters outside the class, so it does not match.
        /// </summary>
        private static readonly Regex DefaultSeqPattern = new Regex(@"^nextval\('([a-z_][0-9_a-z]*)'\)$",
            RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.Compiled
        );

        /// <summary>
        /// Matches cast(value AS type), where value is a quoted or bare identifier-like word. Group
        /// 1 keeps the quotes, so "CAST('abc' AS VARCHAR)" gives group 1 "'abc'" and group 2
        /// "VARCHAR". Values with spaces, a leading digit or other punctuation do not match.
        /// </summary>
        private static readonly Regex DefaultExpPattern = new Regex(@"^cast\(((?:'[a-z_][0-9_a-z]*')|(?:[a-z_][0-9_a-z]*))\s+as\s+([a-z_][0-9_a-z]*)\)$",
            RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.Compiled
        );

        /// <summary>
        /// Matches a call with no arguments, such as "current_date()", and captures the function
        /// name.
        /// </summary>
        private static readonly Regex DefaultFuncPattern = new Regex(@"^(([a-z_][0-9_a-z]*))\(\s*\)$",
            RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.Compiled
        );

        /// <summary>
        /// Accepts either a single-quoted word or a bare word as the whole input.
        /// </summary>
        private static readonly Regex DefaultLiteralPattern = new Regex(@"^(?:('[a-z_][0-9_a-z]*')||([a-z_][0-9_a-z]*))$",
            RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.Compiled
        );

        /// <summary>
        /// Each top-level alternative is its own capturing group, numbered 1 to 27 by its opening
        /// parenthesis; the decimal group 4 also nests the precision and scale digits as groups 5
        /// and 6. Parse relies on these numbers, so inserting a group shifts every later branch.
        /// The ^ and $ anchors force backtracking past a prefix: "timestamp with time zone" first
        /// enters group 12, fails at $, and ends in group 13.
        /// </summary>
        private static readonly Regex DataTypePattern = new Regex(@"^(?:((?:smallint)|(?:int2)|(?:short))|((?:integer)|(?:int4)|(?:int)|(?:signed))|((?:bigint)|(?:int8)|(?:long))|((?:(?:decimal)|(?:numeric))\s*\(\s*(\d+)\s*\,\s*(\d+)\s*\))|((?:real)|(?:float(?:4)?))|((?:double)|(?:float8))|((?:tinyint)|(?:INT1))|((?:text)|(?:string)|(?:varchar)|(?:(?:bp)?char))|((?:bytea)|(?:blob)|(?:var)?binary)|((?:timestamp)|(?:datetime))|((?:TIMESTAMPTZ)|(?:TIMESTAMP\s+WITH\s+TIME\s+ZONE))|(date)|(time)|(interval)|((?:boolean)|(?:bool)|(?:logical))|(bit(?:string)?)|(uuid)|(hugeint)|(json)|(ubigint)|(uhugeint)|(uinteger)|(usmallint)|(utinyint)|(geometry))$",
            RegexOptions.Singleline | RegexOptions.IgnoreCase | RegexOptions.Compiled
        );

        /// <summary>
        /// Returns a Failure rather than throwing for unknown descriptions. The isAutoInc flag only
        /// reaches the INTEGER and BIGINT branches.
        /// </summary>
        public static AmicableResult<ColumnDataType> Parse(string description, bool isAutoInc, bool isNullable)
        {
            // Regex.Match throws ArgumentNullException for a null description, so callers must
            // pass text.
            var match = DataTypePattern.Match(description);
            if (match.Success)
            {
                var groups = match.Groups;
                // Only one top-level alternative can succeed in a completed match, so the order of
                // these checks does not choose between alternatives.
                if (groups[1].Success)
                    return AmicableResult<ColumnDataType>.From(SMALLINT(isNullable));

                if (groups[2].Success)
                    return AmicableResult<ColumnDataType>.From(INTEGER(isNullable, isAutoInc));

                if (groups[3].Success)
                    return AmicableResult<ColumnDataType>.From(BIGINT(isNullable, isAutoInc));

                // Groups 5 and 6 are pure digit runs, so int.Parse fails only when a value exceeds
                // the int range; it then throws OverflowException instead of returning a Failure.
                // Example: "numeric( 10 , 2 )" becomes DECIMAL(10,2).
                if (groups[4].Success)
                    return AmicableResult<ColumnDataType>.From(DECIMAL(int.Parse(groups[5].Value), int.Parse(groups[6].Value), isNullable));

                if (groups[7].Success)
                    return AmicableResult<ColumnDataType>.From(FLOAT(isNullable));

                if (groups[8].Success)
                    return AmicableResult<ColumnDataType>.From(DOUBLE(isNullable));

                if (groups[9].Success)
                    return AmicableResult<ColumnDataType>.From(TINYINT(isNullable));

                if (groups[10].Success)
                    return AmicableResult<ColumnDataType>.From(VARCHAR(isNullable));

                if (groups[11].Success)
                    return AmicableResult<ColumnDataType>.From(BLOB(isNullable));

                if (groups[12].Success)
                    return AmicableResult<ColumnDataType>.From(TIMESTAMP(isNullable));

                if (groups[13].Success)
                    return AmicableResult<ColumnDataType>.From(TIMESTAMPTZ(isNullable));

                if (groups[14].Success)
                    return AmicableResult<ColumnDataType>.From(DATE(isNullable));

                if (groups[15].Success)
                    return AmicableResult<ColumnDataType>.From(TIME(isNullable));

                if (groups[16].Success)
                    return AmicableResult<ColumnDataType>.From(INTERVAL(isNullable));

                if (groups[17].Success)
                    return AmicableResult<ColumnDataType>.From(BOOLEAN(isNullable));

                if (groups[18].Success)
                    return AmicableResult<ColumnDataType>.From(BIT(isNullable));

                if (groups[19].Success)
                    return AmicableResult<ColumnDataType>.From(UUID(isNullable));

                if (groups[20].Success)
                    return AmicableResult<ColumnDataType>.From(HUGEINT(isNullable));

                if (groups[21].Success)
                    return AmicableResult<ColumnDataType>.From(JSON(isNullable));

                if (groups[22].Success)
                    return AmicableResult<ColumnDataType>.From(UBIGINT(isNullable));

                if (groups[23].Success)
                    return AmicableResult<ColumnDataType>.From(UHUGEINT(isNullable));

                if (groups[24].Success)
                    return AmicableResult<ColumnDataType>.From(UINT(isNullable));

                if (groups[25].Success)
                    return AmicableResult<ColumnDataType>.From(USMALLINT(isNullable));

                if (groups[26].Success)
                    return AmicableResult<ColumnDataType>.From(UTINYINT(isNullable));

                if (groups[27].Success)
                    return AmicableResult<ColumnDataType>.From(GEOMETRY(isNullable));

                // Reached only if the pattern matches with none of the checked groups set.
                return AmicableResult<ColumnDataType>.Failure(new NotSupportedException());
            }
            else
            {
                // Text that matches no alternative, including a type with extra words or modifiers
                // such as "varchar(20)", ends here with the description in the message.
                return AmicableResult<ColumnDataType>.Failure(new NotImplementedException($"data type {description} not implementated"));
            }
        }

        /// <summary>
        /// A nextval call yields a SequenceDefaultValue and true. A cast whose operand is a single
        /// word yields a LiteralDefaultValue.
        /// </summary>
        public static bool ResolveDefault(string? @default, out DefaultValue? defaultValue)
        {
            // Null or empty text skips all matching.
            if (!string.IsNullOrEmpty(@default))
            {
                var match = DefaultSeqPattern.Match(@default);
                if (match.Success)
                {
                    defaultValue = new SequenceDefaultValue(match.Groups[1].Value);
                    return true;
                }

                var match2 = DefaultExpPattern.Match(@default);
                if (match2.Success)
                {
                    var match3 = DefaultLiteralPattern.Match(match2.Groups[1].Value);
                    if (match3.Success)
                    {
                        // For "CAST('abc' AS VARCHAR)" the operand "'abc'" matches whole, so the
                        // stored literal text keeps its quotes.
                        defaultValue = new LiteralDefaultValue(match3.Value);
                        return false;
                    }
                }
            }
            // Every path except the sequence and literal branches ends here, so callers receive null and false.
            defaultValue = default;
            return false;
        }

        /// <summary>
        /// Runs the same nextval test as ResolveDefault's first step but returns the bare sequence
        /// name. NotNullWhen(true) tells the compiler that seqName is set whenever the result is
        /// true.
        /// </summary>
        public static bool TryTakeSequence(string? @default, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out string? seqName)
        {
            if (!string.IsNullOrEmpty(@default))
            {
                var match = DefaultSeqPattern.Match(@default);
                if (match.Success)
                {
                    seqName = match.Groups[1].Value;
                    return true;
                }
            }

            seqName = null;
            return false;
        }

        public static AmicableResult<ColumnDataType> Parse(string description, string? @default, bool isNullable)
        {
            // A default like "nextval('id_seq')" sets isAutoInc to true, which takes effect only
            // if the description parses as an integer or bigint type. The sequence name itself is
            // discarded.
            var isAutoInc = TryTakeSequence(@default, out var seqName);
            return Parse(description, isAutoInc, isNullable);
        }
    }
}
