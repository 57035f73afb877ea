/*
 * Maps DuckDB column type descriptions to immutable ColumnDataType values, each holding a type
 * name, a DataAccessor, a size, a scale, nullability and an auto-increment flag. Parse tests the
 * description against one anchored, case-insensitive pattern, and the numbered capture group that
 * succeeds picks the static factory that builds the result. The overload that takes a column
 * default first asks TryTakeSequence whether the default is a nextval('...') call, and passes the
 * answer on as the auto-increment flag. Of the parsed types, only INTEGER and BIGINT keep that
 * flag. A description that matches no alias comes back as a failure result, not a thrown
 * exception.
 */
using ColumnDataType = Evmedex.Data.Modelling.ColumnDataType;

using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

namespace Evmedex.Data.DuckDB
{
    /// <summary>
    /// The constructor is private, so instances come only from the static factories below, and
    /// every property is get-only and fixed at construction.
    /// </summary>
    sealed class DuckDBColumnDataType : ColumnDataType
    {
        /// <summary>
        /// isAutoInc defaults to false, so only INTEGER and BIGINT can produce an auto-increment
        /// type.
        /// </summary>
        private DuckDBColumnDataType(string name, DataAccessor accessor, int? size, int? scale, bool isNullable, bool isAutoInc = false)
        {
            this.Name = name;
            this.Accessor = accessor;
            this.Size = size;
            this.Scale = scale;
            this.IsNullable = isNullable;
            this.IsAutoInc = isAutoInc;
        }

        public override bool IsAutoInc { get; }
        public override string Name { get; }

        public override DataAccessor Accessor { get; }

        public override int? Size { get; }

        public override int? Scale { get; }

        public override bool IsNullable { get; }

        /// <summary>
        /// Matches a whole default of the form nextval('name') and captures the name as group 1.
        /// For example "nextval('orders_seq')" yields "orders_seq", while
        /// "nextval('orders_seq'::regclass)" or any surrounding whitespace does not match.
        /// IgnoreCase also lets uppercase letters through the name classes.
        /// </summary>
        static readonly Regex DefaultPattern = new Regex(
            "^nextval\\('([a-z_][0-9_a-z]*)'\\)$",
            RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);
        /// <summary>
        /// Anchored with ^ and $, so the whole description must be one alias. Top-level groups 1 to
        /// 27 line up with the branches in Parse, and groups 5 and 6 are nested inside group 4, so
        /// adding or moving an alternative renumbers later groups and the Parse indices must
        /// follow. Backtracking resolves prefixes: for "int8", group 2 matches "int", then $ fails,
        /// and group 3 matches instead.
        /// </summary>
        static readonly Regex DataTypePattern = new Regex(
            @"^(?:((?:smallint)|(?:int2)|(?:short))|((?:integer)|(?:int4)|(?:int)|(?:signed))|((?:bigint)|(?:int8)|(?:long))|((?:(?:decimal)|(?:numeric))\s*\(\s*(\d+)\s*\,\s*(\d+)\s*\))|((?:real)|(?:float(?:4)?))|((?:double)|(?:float8))|((?:tinyint)|(?:INT1))" +
            @"|((?:text)|(?:string)|(?:varchar)|(?:(?:bp)?char))" +
            @"|((?:bytea)|(?:blob)|(?:var)?binary)" +
            @"|((?:timestamp)|(?:datetime))|((?:TIMESTAMPTZ)|(?:TIMESTAMP\s+WITH\s+TIME\s+ZONE))|(date)|(time)|(interval)" +
            @"|((?:boolean)|(?:bool)|(?:logical))|(bit(?:string)?)|(uuid)|(hugeint)|(json)|(ubigint)|(uhugeint)|(uinteger)|(usmallint)|(utinyint)|(geometry))$",
            RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.Singleline);

        public static ColumnDataType SMALLINT(bool isNullable) => new DuckDBColumnDataType("SMALLINT", DataAccessor.Short, 2, 0, isNullable);
        public static ColumnDataType INTEGER(bool isNullable, bool isAutoInc) => new DuckDBColumnDataType("INTEGER", DataAccessor.Integer, 4, 0, isNullable, isAutoInc);
        public static ColumnDataType BIGINT(bool isNullable, bool isAutoInc) => new DuckDBColumnDataType("BIGINT", DataAccessor.Long, 8, 0, isNullable, isAutoInc);
        /// <summary>
        /// The name embeds both numbers, so (18, 3) gives "DECIMAL(18,3)" with Size 18 and Scale 3.
        /// </summary>
        public static ColumnDataType DECIMAL(int size, int scale, bool isNullable) => new DuckDBColumnDataType($"DECIMAL({size},{scale})", DataAccessor.Decimal, size, scale, isNullable);
        public static ColumnDataType FLOAT(bool isNullable) => new DuckDBColumnDataType("FLOAT", DataAccessor.Single, 4, 0, isNullable);
        public static ColumnDataType DOUBLE(bool isNullable) => new DuckDBColumnDataType("DOUBLE", DataAccessor.Double, 8, 0, isNullable);
        public static ColumnDataType TINYINT(bool isNullable) => new DuckDBColumnDataType("TINYINT", DataAccessor.SByte, 8, 0, isNullable);

        public static ColumnDataType VARCHAR(bool isNullable) => new DuckDBColumnDataType("VARCHAR", DataAccessor.String, 0, 0, isNullable);

        public static ColumnDataType BLOB(bool isNullable) => new DuckDBColumnDataType("BLOB", DataAccessor.ByteArray, 0, 0, isNullable);

        public static ColumnDataType TIMESTAMP(bool isNullable) => new DuckDBColumnDataType("TIMESTAMP", DataAccessor.DateTime, 8, 0, isNullable);
        /// <summary>
        /// Always uses the long spelling, even when the description was the short TIMESTAMPTZ
        /// alias.
        /// </summary>
        public static ColumnDataType TIMESTAMPTZ(bool isNullable) => new DuckDBColumnDataType("TIMESTAMP WITH TIME ZONE", DataAccessor.DateTime, 8, 0, isNullable);
        public static ColumnDataType DATE(bool isNullable) => new DuckDBColumnDataType("DATE", DataAccessor.DateTime, 4, 0, isNullable);
        public static ColumnDataType TIME(bool isNullable) => new DuckDBColumnDataType("TIME", DataAccessor.DateTime, 4, 0, isNullable);

        public static ColumnDataType INTERVAL(bool isNullable) => new DuckDBColumnDataType("INTERVAL", DataAccessor.TimeSpan, 4, 0, isNullable);
        public static ColumnDataType BOOLEAN(bool isNullable) => new DuckDBColumnDataType("BOOLEAN", DataAccessor.Boolean, 2, 0, isNullable);
        public static ColumnDataType BIT(bool isNullable) => new DuckDBColumnDataType("BIT", DataAccessor.BooleanArray, 0, 0, isNullable);

        public static ColumnDataType UUID(bool isNullable) => new DuckDBColumnDataType("UUID", DataAccessor.Guid, 16, 0, isNullable);
        public static ColumnDataType HUGEINT(bool isNullable) => new DuckDBColumnDataType("HUGEINT", DataAccessor.BigInteger, 128, 0, isNullable);
        public static ColumnDataType JSON(bool isNullable) => new DuckDBColumnDataType("JSON", DataAccessor.Json, 0, 0, isNullable);
        public static ColumnDataType UBIGINT(bool isNullable) => new DuckDBColumnDataType("UBIGINT", DataAccessor.UInt64, 0, 0, isNullable);
        public static ColumnDataType UHUGEINT(bool isNullable) => new DuckDBColumnDataType("UHUGEINT", DataAccessor.BigInteger, 0, 0, isNullable);
        public static ColumnDataType UINT(bool isNullable) => new DuckDBColumnDataType("UINTEGER", DataAccessor.UInt32, 0, 0, isNullable);
        public static ColumnDataType USMALLINT(bool isNullable) => new DuckDBColumnDataType("USMALLINT", DataAccessor.UInt16, 0, 0, isNullable);
        public static ColumnDataType UTINYINT(bool isNullable) => new DuckDBColumnDataType("UTINYINT", DataAccessor.Byte, 0, 0, isNullable);

        /// <summary>
        /// Each call builds a new GeometryAccessor rather than sharing one.
        /// </summary>
        public static ColumnDataType GEOMETRY(bool isNullable) => new DuckDBColumnDataType("GEOMETRY", new GeometryAccessor(), 0, 0, isNullable);

        /// <summary>
        /// Size and scale are 0, and the type is never auto-increment.
        /// </summary>
        public static ColumnDataType Custom(string name, DataAccessor accessor, bool isNullable) => new DuckDBColumnDataType(name, accessor, 0, 0, isNullable);

        /// <summary>
        /// The description is matched as given, with no trimming. A leading or trailing space, or a
        /// length suffix as in "VARCHAR(255)", matches nothing and ends in the
        /// NotImplementedException failure. isAutoInc only reaches the INTEGER and BIGINT factories
        /// and is dropped for every other type.
        /// </summary>
        public static AmicableResult<ColumnDataType> Parse(string description, bool isAutoInc, bool isNullable)
        {
            var matched = DataTypePattern.Match(description);
            if(matched.Success)
            {
                var groups = matched.Groups;
                // The branches are tested in group order, and the first successful group decides
                // the type. For example, "numeric( 10 , 2 )" succeeds on group 4 with groups 5 and
                // 6 holding "10" and "2", which gives DECIMAL(10,2). Because those groups are \d+,
                // int.Parse can only fail on a number too large for int, and it then throws
                // instead of returning a failure.
                if(groups[1].Success)
                    return AmicableResult<ColumnDataType>.From(SMALLINT(isNullable));
                else if(groups[2].Success)
                    return AmicableResult<ColumnDataType>.From(INTEGER(isNullable, isAutoInc));
                else if(groups[3].Success)
                    return AmicableResult<ColumnDataType>.From(BIGINT(isNullable, isAutoInc));
                else if(groups[4].Success)
                    return AmicableResult<ColumnDataType>.From(DECIMAL(int.Parse(groups[5].Value), int.Parse(groups[6].Value), isNullable));
                else if(groups[7].Success)
                    return AmicableResult<ColumnDataType>.From(FLOAT(isNullable));
                else if(groups[8].Success)
                    return AmicableResult<ColumnDataType>.From(DOUBLE(isNullable));
                else if(groups[9].Success)
                    return AmicableResult<ColumnDataType>.From(TINYINT(isNullable));
                else if(groups[10].Success)
                    return AmicableResult<ColumnDataType>.From(VARCHAR(isNullable));
                else if(groups[11].Success)
                    return AmicableResult<ColumnDataType>.From(BLOB(isNullable));
                else if(groups[12].Success)
                    return AmicableResult<ColumnDataType>.From(TIMESTAMP(isNullable));
                else if(groups[13].Success)
                    return AmicableResult<ColumnDataType>.From(TIMESTAMPTZ(isNullable));
                else if(groups[14].Success)
                    return AmicableResult<ColumnDataType>.From(DATE(isNullable));
                else if(groups[15].Success)
                    return AmicableResult<ColumnDataType>.From(TIME(isNullable));
                else if(groups[16].Success)
                    return AmicableResult<ColumnDataType>.From(INTERVAL(isNullable));
                else if(groups[17].Success)
                    return AmicableResult<ColumnDataType>.From(BOOLEAN(isNullable));
                else if(groups[18].Success)
                    return AmicableResult<ColumnDataType>.From(BIT(isNullable));
                else if(groups[19].Success)
                    return AmicableResult<ColumnDataType>.From(UUID(isNullable));
                else if(groups[20].Success)
                    return AmicableResult<ColumnDataType>.From(HUGEINT(isNullable));
                else if(groups[21].Success)
                    return AmicableResult<ColumnDataType>.From(JSON(isNullable));
                else if(groups[22].Success)
                    return AmicableResult<ColumnDataType>.From(UBIGINT(isNullable));
                else if(groups[23].Success)
                    return AmicableResult<ColumnDataType>.From(UHUGEINT(isNullable));
                else if(groups[24].Success)
                    return AmicableResult<ColumnDataType>.From(UINT(isNullable));
                else if(groups[25].Success)
                    return AmicableResult<ColumnDataType>.From(USMALLINT(isNullable));
                else if(groups[26].Success)
                    return AmicableResult<ColumnDataType>.From(UTINYINT(isNullable));
                else if(groups[27].Success)
                    return AmicableResult<ColumnDataType>.From(GEOMETRY(isNullable));
                else
                    return AmicableResult<ColumnDataType>.Failure(new NotSupportedException());
            }
            else
                return AmicableResult<ColumnDataType>.Failure(new NotImplementedException($"data type {description} not implementated"));
        }

        /// <summary>
        /// A null or empty default returns false without running the regex. On a match, seqName
        /// receives the captured sequence name. Any other input sets it to null and returns false,
        /// which keeps the NotNullWhen(true) contract.
        /// </summary>
        public static bool TryTakeSequence(string? @default, [NotNullWhen(true)] out string? seqName)
        {
            if(!string.IsNullOrEmpty(@default))
            {
                var matched = DefaultPattern.Match(@default);
                if(matched.Success)
                {
                    seqName = matched.Groups[1].Value;
                    return true;
                }
            }
            seqName = null;
            return false;
        }
        public static AmicableResult<ColumnDataType> Parse(string description, string? @default, bool isNullable)
        {
            // Only whether a sequence default exists matters here, so the sequence name itself is
            // discarded.
            var isAuto = TryTakeSequence(@default, out _);

            return Parse(description, isAuto, isNullable);
        }
    }
}
