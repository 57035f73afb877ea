/*
 * Maps Oracle column type text to column data types and back. A static table pairs each type name
 * with a value accessor, some flags and a shared parser from OracleDataTypeParser. Parse tries
 * every entry, asking its parser to match the whole text and its name to start it, and wraps the
 * first hit in a successful result or else a failure. ToString sends an already parsed column back
 * through the entry's parser, so reading and rendering one family of types stay in one place.
 */
using Evmedex.Collections;
using Evmedex.Data;
using Evmedex.Data.Modelling;
using System.Text.RegularExpressions;

namespace Evmedex.Data.Oracle
{
    /// <summary>
    /// Instances are immutable and are built only by the static table, because the constructor is
    /// private. Several entries can share one parser instance; GeneralParser alone serves INTEGER,
    /// INT, DATE, BLOB and others.
    /// </summary>
    internal sealed class OracleDataType
    {
        /// <summary>
        /// Lookup of the known types, keyed by Name through MapBy. Parse walks it entry by entry,
        /// so a description is tested against each type in turn rather than looked up by its name.
        /// </summary>
        private static readonly IMappedCollection<OracleDataType, string> OracleDataTypes;

        /// <summary>
        /// Runs once, before the type is first used, so the table exists before any Parse or
        /// ToString call.
        /// </summary>
        static OracleDataType()
        {
            // Each entry's parser must accept its own name; Parse takes the entry whose parser
            // accepts the text and whose name the text starts with.
            OracleDataTypes = new OracleDataType[]
            {
                new OracleDataType("INTEGER", DataAccessor.Integer, hasSize: default, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.GeneralParser),
                new OracleDataType("INT", DataAccessor.Integer, hasSize: default, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.GeneralParser),
                new OracleDataType("NUMBER", DataAccessor.Decimal, hasSize: true, hasScale: true, hasNullable: true, hasSpecial: default, OracleDataTypeParser.NumberParser),
                new OracleDataType("NUMERIC", DataAccessor.Decimal, hasSize: true, hasScale: true, hasNullable: true, hasSpecial: default, OracleDataTypeParser.NumberParser),
                new OracleDataType("DECIMAL", DataAccessor.Decimal, hasSize: true, hasScale: true, hasNullable: true, hasSpecial: default, OracleDataTypeParser.NumberParser),
                new OracleDataType("VARCHAR2", DataAccessor.String, hasSize: true, hasScale: true, hasNullable: true, hasSpecial: default, OracleDataTypeParser.VarChar2TypeParser),
                new OracleDataType("CHAR", DataAccessor.String, hasSize: true, hasScale: true, hasNullable: true, hasSpecial: default, OracleDataTypeParser.CharParser),
                new OracleDataType("NVARCHAR2", DataAccessor.String, hasSize: true, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.WithSizeParser),
                new OracleDataType("RAW", DataAccessor.ByteArray, hasSize: true, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.WithSizeParser),
                new OracleDataType("VARCHAR", DataAccessor.String, hasSize: true, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.WithSizeParser),
                new OracleDataType("CHAR VARYING", DataAccessor.String, hasSize: true, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.WithSizeParser),
                new OracleDataType("NCHAR VARYING", DataAccessor.String, hasSize: true, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.WithSizeParser),
                new OracleDataType("NATIONAL CHAR VARYING", DataAccessor.String, hasSize: true, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.WithSizeParser),
                new OracleDataType("NATIONAL CHARACTER VARYING", DataAccessor.String, hasSize: true, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.WithSizeParser),
                new OracleDataType("NCHAR", DataAccessor.String, hasSize: true, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.OptionalSizeParser),
                new OracleDataType("FLOAT", DataAccessor.Double, hasSize: true, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.OptionalSizeParser),
                new OracleDataType("UROWID", DataAccessor.Long, hasSize: true, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.OptionalSizeParser),
                new OracleDataType("LONG RAW", DataAccessor.ByteArray, hasSize: true, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.DoubleWordsParser),
                new OracleDataType("DOUBLE PRECISION", DataAccessor.Double, hasSize: default, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.DoubleWordsParser),
                new OracleDataType("BINARY_FLOAT", DataAccessor.Single, hasSize: default, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.GeneralParser),
                new OracleDataType("BINARY_DOUBLE", DataAccessor.Double, hasSize: default, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.GeneralParser),
                new OracleDataType("LONG", DataAccessor.ByteArray, hasSize: default, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.GeneralParser),
                new OracleDataType("DATE", DataAccessor.DateTime, hasSize: default, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.GeneralParser),
                new OracleDataType("BLOB", DataAccessor.ByteArray, hasSize: default, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.GeneralParser),
                new OracleDataType("CLOB", DataAccessor.String, hasSize: default, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.GeneralParser),
                new OracleDataType("NCLOB", DataAccessor.String, hasSize: default, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.GeneralParser),
                new OracleDataType("BFILE", DataAccessor.ByteArray, hasSize: default, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.GeneralParser),
                new OracleDataType("ROWID", DataAccessor.Long, hasSize: default, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.GeneralParser),
                new OracleDataType("REAL", DataAccessor.Single, hasSize: default, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.GeneralParser),
                new OracleDataType("SMALLINT", DataAccessor.Short, hasSize: default, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.GeneralParser),
                new OracleDataType("TIMESTAMP", DataAccessor.DateTime, hasSize: default, hasScale: true, hasNullable: true, hasSpecial: true, OracleDataTypeParser.TimestampParser),
                new OracleDataType("INTERVAL YEAR", DataAccessor.TimeSpan, hasSize: true, hasScale: default, hasNullable: true, hasSpecial: default, OracleDataTypeParser.YMIntervalParser),
                new OracleDataType("INTERVAL DAY", DataAccessor.TimeSpan, hasSize: true, hasScale: true, hasNullable: true, hasSpecial: default, OracleDataTypeParser.DSIntervalParser),
            }.MapBy(dt => dt.Name);
        }

        /// <summary>
        /// Stores the values as given. The static table sets HasNullable on every entry and
        /// HasSpecial only on TIMESTAMP.
        /// </summary>
        private OracleDataType(string name, DataAccessor accessor, bool hasSize, bool hasScale, bool hasNullable, bool hasSpecial, OracleDataTypeParser parser)
        {
            Name = name;
            Accessor = accessor;
            HasSize = hasSize;
            HasScale = hasScale;
            HasNullable = hasNullable;
            HasSpecial = hasSpecial;
            Parser = parser;
        }

        public string Name { get; }

        /// <summary>
        /// Value accessor for the column's data, e.g. Decimal for NUMBER and TimeSpan for both
        /// INTERVAL entries.
        /// </summary>
        public DataAccessor Accessor { get; }

        public bool HasSize { get; }

        /// <summary>
        /// TIMESTAMP sets this flag, which fits TimestampParser storing its precision in Scale
        /// rather than Size.
        /// </summary>
        public bool HasScale { get; }

        public bool HasNullable { get; }

        public bool HasSpecial { get; }

        /// <summary>
        /// The parser that both reads and renders this type. The same instance can serve many
        /// entries.
        /// </summary>
        public OracleDataTypeParser Parser { get; }

        /// <summary>
        /// Renders through the entry's parser. E.g. a NUMBER column with size 10 and scale 2
        /// becomes its name followed by "(10,2) NULL", or "NOT NULL" when it is not nullable.
        /// </summary>
        public string ToString(OracleColumnDataType columnDataType)
        {
            return Parser.ToString(columnDataType);
        }

        /// <summary>
        /// Stops at the first entry whose parser accepts the whole description and whose name
        /// starts it as a whole word, compared case-insensitively. isNullable is only passed on to
        /// the column. E.g. for "INTEGER" the INT entry's parser accepts the text, but the
        /// word-boundary test after INT fails because E follows, so only the INTEGER entry can win.
        /// A null description makes Regex.Match throw instead of returning a failure.
        /// </summary>
        public static AmicableResult<ColumnDataType> Parse(string description, bool isNullable)
        {
            foreach (var _OracleDataType in OracleDataTypes)
            {
                var _Parser = _OracleDataType.Parser;
                // A parser serves a family of names, so the entry's own name must start the text,
                // e.g. "DATE" is not taken by the INTEGER entry, whose parser also accepts DATE.
                if (_Parser.TryParse(_OracleDataType, description, isNullable, out var _ColumnDataType)
                    && Regex.IsMatch(description, $"^{Regex.Escape(_OracleDataType.Name)}\\b", RegexOptions.IgnoreCase))
                {
                    // The parser's column becomes the successful result, and no later entry is
                    // tried.
                    return AmicableResult<ColumnDataType>.From(_ColumnDataType);
                }
            }

            // Reached when no entry accepts the text, empty text included. The
            // NotSupportedException is carried inside the failed result, not thrown, and its
            // message contains the description.
            return AmicableResult<ColumnDataType>.Failure(new NotSupportedException($"不支持的类型描述：{description}"));
        }
    }
}
