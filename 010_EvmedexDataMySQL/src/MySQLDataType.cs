// Class MySQLDataType

namespace Evmedex.Data.MySQL;

using System.Text.RegularExpressions;
using Evmedex.Data.Modelling;

internal sealed partial class MySQLDataType
{
    /// <summary>
    /// Describes one MySQL base type and the grammar of its declaration text. The constructor
    /// derives a kind code from the capability flags, checking nullable first, then scale, unsigned
    /// and size. It also builds an anchored, case-insensitive regex for that kind. Parse reads the
    /// regex groups according to the kind into a MySQLColumnDataType, or returns null when nothing
    /// matches. ToString(column) writes a column back in a shape that the same regex accepts.
    /// </summary>
    private MySQLDataType
    (
        string name, DataAccessor accessor,
        bool hasSize, bool hasScale, bool hasAutoInc, bool hasUnsigned, bool hasZeroFill, bool hasNullable, bool hasUnique
    )
    {
        Name = name;
        Accessor = accessor;
        HasSize = hasSize;
        HasScale = hasScale;
        HasAutoInc = hasAutoInc;
        HasUnsigned = hasUnsigned;
        HasZeroFill = hasZeroFill;
        HasNullable = hasNullable;
        HasUnique = hasUnique;

        // Kind
        string strPattern;
        if (!hasNullable)
        {
            Kind = AK_Collection;
            strPattern = string.Format(@"^\s*{0}\s*$", name);
        }
        else
        {
            // For example, decimal(10,2) unsigned not null gives group 1 as 10, group 2 as 2,
            // group 3 unsigned and group 5 not null; at least one modifier is required.
            if (hasScale)
            {
                Kind = AK_Normal_ScaleAndSize;
                strPattern = string.Format
                (@"^\s*{0}\s*\(\s*(\d+)\s*\,\s*(\d+)\s*\)(?:\s+(?:(unsigned)|(zerofill)|(not\s+null)|(null)))+\s*$", name);
            }
            else
            {
                // Among nullable types without scale, unsigned is checked before size. The groups
                // are 1 auto_increment, 2 unsigned, 3 zerofill, 4 not null, 5 null and 6 unique,
                // and a bare name with no modifier does not match.
                if (hasUnsigned)
                {
                    Kind = AK_Normal_Unsigned;
                    strPattern = string.Format
                        (@"^\s*{0}(?:\s+(?:(auto_increment)|(unsigned)|(zerofill)|(not\s+null)|(null)|(unique)))+\s*$", name);
                }
                else if (hasSize)
                {
                    // For example, varchar(20) not null gives group 1 as 20 and sets group 2.
                    Kind = AK_Normal_Size;
                    strPattern = string.Format
                        (@"^\s*{0}\s*\(\s*(\d+)\s*\)(?:\s+(?:(not\s+null)|(null)))+\s*$", name);
                }
                else
                {
                    // Accepts only the name plus one or more null or not null clauses, e.g. text
                    // null.
                    Kind = AK_Normal_None;
                    strPattern = string.Format
                        (@"^\s*{0}(?:\s+(?:(not\s+null)|(null)))+\s*$", name);
                }
            }
        }

        // Regex
        Regex = new Regex(strPattern, RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
    }

    public string Name { get; }
    public DataAccessor Accessor { get; }

    public bool HasSize { get; }
    public bool HasScale { get; }
    public bool HasAutoInc { get; }
    public bool HasUnsigned { get; }
    public bool HasZeroFill { get; }
    public bool HasNullable { get; }
    public bool HasUnique { get; }

    /// <summary>
    /// Holds one of the private AK_ constants; Parse and ToString switch on it.
    /// </summary>
    public int Kind { get; }
    public Regex Regex { get; }
}

internal sealed partial class MySQLDataType
{
    public MySQLColumnDataType? Parse(string strDataType)
    {
        switch (Kind)
        {
            case AK_Normal_None:
                {
                    var mResult = Regex.Match(strDataType);

                    if (mResult.Success)
                    {
                        // Size and scale are 0; the column is nullable unless a not null clause
                        // appeared, even if a null clause also appeared.
                        return new
                        (
                            this, 0, 0, false,
                            !mResult.Groups[1].Success
                        );
                    }

                    break;
                }
            case AK_Normal_Unsigned:
                {
                    var mResult = Regex.Match(strDataType);

                    if (mResult.Success)
                    {
                        // Groups map to constructor arguments as 1 auto-increment, 4 not null
                        // inverted into nullable, 2 unsigned, 3 zerofill and 6 unique; group 5
                        // (null) is not read.
                        return new
                        (
                            this, 0, 0,
                            mResult.Groups[1].Success, !mResult.Groups[4].Success,
                            mResult.Groups[2].Success, mResult.Groups[3].Success,
                            mResult.Groups[6].Success
                        );
                    }

                    break;
                }
            case AK_Normal_Size:
                {
                    var mResult = Regex.Match(strDataType);

                    if (mResult.Success)
                    {
                        return new
                        (
                            this, int.Parse(mResult.Groups[1].Value), 0, false,
                            !mResult.Groups[2].Success
                        );
                    }

                    break;
                }
            case AK_Normal_ScaleAndSize:
                {
                    var mResult = Regex.Match(strDataType);

                    if (mResult.Success)
                    {
                        // The null group 6 is not read; nullability comes from group 5, and
                        // unsigned and zerofill come from groups 3 and 4.
                        return new
                        (
                            this, int.Parse(mResult.Groups[1].Value), int.Parse(mResult.Groups[2].Value), false,
                            !mResult.Groups[5].Success,
                            mResult.Groups[3].Success, mResult.Groups[4].Success
                        );
                    }

                    break;
                }
            case AK_Collection:
                {
                    var mResult = Regex.Match(strDataType);

                    if(mResult.Success)
                    {
                        // Collection types come out not nullable and without size or flags.
                        return new(this, 0, 0, false, false);
                    }

                    break;
                }
        }

        return null;
    }

    public string? ToString(MySQLColumnDataType columnDataType)
    {
        switch (Kind)
        {
            case AK_Normal_None:
                // A nullable column yields two spaces before NULL, e.g. text  NULL, which the
                // pattern's whitespace run still accepts.
                return Name + " " + (columnDataType.IsNullable ? string.Empty : "NOT") + " NULL";
            case AK_Normal_Unsigned:
                {
                    var sb = new System.Text.StringBuilder(Name);

                    if (columnDataType.IsAutoInc) sb.Append(" auto_increment");
                    if (columnDataType.IsUnsigned) sb.Append(" unsigned");
                    if (columnDataType.IsZeroFill) sb.Append(" zerofill");
                    // not is written only for non-nullable columns, and null is written in every
                    // case, so the text carries the clause the pattern needs.
                    if (!columnDataType.IsNullable) sb.Append(" not");
                    sb.Append(" null");
                    if (columnDataType.IsUnique) sb.Append(" unique");

                    return sb.ToString();
                }
            case AK_Normal_Size:
                // Writes text such as varchar (20) NOT NULL; the size pattern allows the space
                // before the parenthesis.
                return $"{Name} ({columnDataType.Size}) {(columnDataType.IsNullable ? string.Empty : "NOT")} NULL";
            case AK_Normal_ScaleAndSize:
                return $"{Name} ({columnDataType.Size},{columnDataType.Scale}){(columnDataType.IsUnsigned ? " unsigned" : string.Empty)}{(columnDataType.IsZeroFill ? " zerofill" : string.Empty)} {(columnDataType.IsNullable ? string.Empty : "NOT")} NULL";
            case AK_Collection:
                return Name;
        }

        return null;
    }
}
