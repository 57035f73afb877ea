// Class MySQLColumnDataType

namespace Evmedex.Data.MySQL;

using System;
using System.Linq;
using Evmedex.Collections;
using Evmedex.Data;
using Evmedex.Data.Modelling;

internal sealed partial class MySQLColumnDataType : ColumnDataType
{
    /// <summary>
    /// Holds one column's MySQL type: a catalogue entry plus size, scale and auto-increment,
    /// nullable, unsigned, zerofill and unique flags, with the name and accessor read through from
    /// the entry. Declaration text reaches it through Parse. Parse first tries a shortcut for
    /// bigint carrying every serial modifier, then asks each catalogue entry's own regex in name
    /// order. Solve instead builds a value from a type name, a column type string and separate
    /// length, precision, scale and extra fields.
    /// </summary>
    internal MySQLColumnDataType
    (
        MySQLDataType dataType, int? size, int? scale,
        bool isAutoInc, bool isNullable, bool isUnsigned = false, bool isZeroFill = false, bool isUnique = false
    )
    {
        MySQLDataType = dataType; Size = size; Scale = scale;
        IsAutoInc = isAutoInc; IsNullable = isNullable; IsUnsigned = isUnsigned; IsZeroFill = isZeroFill; IsUnique = isUnique;
    }


    public MySQLDataType MySQLDataType { get; }

    public override string Name => MySQLDataType.Name;
    public override DataAccessor Accessor => MySQLDataType.Accessor;
    public override int? Size { get; }
    public override int? Scale { get; }
    public override bool IsAutoInc { get; }
    public override bool IsNullable { get; }
    public bool IsUnsigned { get; }
    public bool IsZeroFill { get; }
    public bool IsUnique { get; }

    /// <summary>
    /// The column's type text that the modeler's CREATE TABLE writes before its own null and
    /// auto-increment clauses, e.g. "varchar(20)" or "int unsigned".
    /// </summary>
    public override string ToString() => Name
        + (MySQLDataType.HasScale ? $"({Size},{Scale})" : MySQLDataType.HasSize ? $"({Size})" : string.Empty)
        + (IsUnsigned ? " unsigned" : string.Empty) + (IsZeroFill ? " zerofill" : string.Empty) + (IsUnique ? " unique" : string.Empty);
}

internal sealed partial class MySQLColumnDataType : ColumnDataType
{
    /// <summary>
    /// Each of the five groups is an alternative inside one repeated group, so a group succeeds if
    /// its word appears anywhere after bigint; Parse requires all five.
    /// </summary>
    private static readonly System.Text.RegularExpressions.Regex SerialPattern = new
    (@"^\s*bigint(?:(\s*auto_increment)|(\s*unsigned)|(\s*zerofill)|(\s*not\s*null)|(\s*unique))+\s*$",
        System.Text.RegularExpressions.RegexOptions.IgnoreCase |
        System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.Singleline);

    /// <summary>
    /// The lazy prefix stops at the first point where only single-space unsigned, zerofill or
    /// unique suffixes remain, so int(10) unsigned zerofill sets groups 1 and 2; any non-empty
    /// string matches.
    /// </summary>
    private static readonly System.Text.RegularExpressions.Regex ColumnTypePattern = new
    (@"^.+?(?:(\sunsigned)|(\szerofill)|(\sunique))*$",
        System.Text.RegularExpressions.RegexOptions.IgnoreCase |
        System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.Singleline);

    /// <summary>
    /// Built by reflection over MySQLDataType's public static fields, sorted by name ignoring case
    /// and keyed by name for Solve's lookup and Parse's loop.
    /// </summary>
    private static readonly Collections.IMappedCollection<MySQLDataType, string> MySQLDataTypes = typeof(MySQLDataType)
        .GetFields(System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
        .Select(f => f.GetValue(null) as MySQLDataType)
        .OrderBy(t => t!.Name, StringComparer.OrdinalIgnoreCase)
        .MapBy(t => t!.Name);



    public static AmicableResult<ColumnDataType> Parse(string description)
    {
        var mSerial = SerialPattern.Match(description);

        if (mSerial.Success)
        {
            bool bSerial = true;

            for (int i = 1; i <= 5; i++)
            {
                // mSerial.Groups[0] is the whole group

                if (!mSerial.Groups[i].Success)
                {
                    bSerial = false;
                    break;
                }
            }

            if (bSerial)
            {
                return AmicableResult<ColumnDataType>.From(new MySQLColumnDataType(MySQLDataType.serial, 0, 0, false, false));
            }
        }

        // The first entry whose regex matches wins; the anchored patterns need whitespace or a
        // parenthesis after the name, so int does not claim integer or bigint.
        foreach (var dataType in MySQLDataTypes)
        {
            var column = dataType.Parse(description);

            if (column is not null)
            {
                return AmicableResult<ColumnDataType>.From(column);
            }
        }

        return AmicableResult<ColumnDataType>.Failure(new NotSupportedException("Invalid data type: " + description));
    }
    /// <summary>
    /// Appends the clauses the patterns expect. For example, (bigint unsigned zerofill unique,
    /// true, false) becomes text carrying all five serial modifiers and so parses as serial.
    /// </summary>
    public static AmicableResult<ColumnDataType> Parse(string description, bool isAutoInc, bool isNullable)
    {
        if (isAutoInc)
        {
            return Parse(description + (isNullable ? " auto_increment" : " auto_increment not null"));
        }
        else
        {
            // The null clause that most patterns need is added either way.
            if (isNullable) return Parse(description + " null");
            else return Parse(description + " not null");
        }
    }


    public static MySQLColumnDataType? Solve(string dataType, string columnType, string extra, bool isNullable, int? max_length, int? scale, int? precision, int? date_precision)
    {
        var mysqlDataType = MySQLDataTypes[dataType];

        if (mysqlDataType is not null)
        {
            // Size prefers max_length, then precision, then date_precision, else 0; for example,
            // decimal with precision 10 and scale 2 gives size 10 and scale 2.
            int nSize = max_length ?? precision ?? date_precision ?? 0;
            bool bAutoInc = false, bUnsigned = false, bZeroFill = false, bUnique = false;

            if (mysqlDataType.HasUnsigned)
            {
                var ms = ColumnTypePattern.Match(columnType);

                if (ms.Success)
                {
                    bUnsigned = ms.Groups[1].Success;
                    bZeroFill = ms.Groups[2].Success;
                    bUnique = ms.Groups[3].Success;
                }

                // This is a case-sensitive equality check, read only for types with the unsigned
                // flag; other types stay not auto-increment.
                bAutoInc = string.Equals(extra, "auto_increment");
            }

            return new(mysqlDataType, nSize, scale ?? 0, bAutoInc, isNullable, bUnsigned, bZeroFill, bUnique);
        }

        return null!;
    }
}
