// Class MySQLDataType

namespace Evmedex.Data.MySQL;

using System;
using Evmedex.Data.Modelling;

internal sealed partial class MySQLDataType
{
    /// <summary>
    /// Defines the fixed catalogue of MySQL base types as public static instances. Each one gets a
    /// name, a value accessor and seven capability flags, passed to the private constructor in the
    /// order size, scale, auto-increment, unsigned, zerofill, nullable, unique. The constructor
    /// turns those flags into one of the private kind codes declared here and builds a matching
    /// regex. MySQLColumnDataType finds every public static field of this class by reflection, so a
    /// field added here also joins its name lookup and parse loop, while these private constants
    /// stay out of it.
    /// </summary>
    private const int AK_Normal_None = 0;
    private const int AK_Normal_Unsigned = 1;
    private const int AK_Normal_Size = 2;
    private const int AK_Normal_ScaleAndSize = 3;
    /// <summary>
    /// Chosen only when the nullable flag is false; the type then matches its bare name and takes
    /// no clauses.
    /// </summary>
    private const int AK_Collection = 4;


    /// <summary>
    /// int takes the unsigned kind because nullable is true, scale is false and unsigned is true,
    /// so its pattern accepts auto_increment, unsigned, zerofill, null or not null, and unique in
    /// any order.
    /// </summary>
    public static readonly MySQLDataType @int = new MySQLDataType("int", DataAccessor.Integer, false, false, true, true, true, true, true);
    public static readonly MySQLDataType integer = new MySQLDataType("integer", DataAccessor.Integer, false, false, true, true, true, true, true);
    public static readonly MySQLDataType bigint = new MySQLDataType("bigint", DataAccessor.Long, false, false, true, true, true, true, true);
    public static readonly MySQLDataType mediumint = new MySQLDataType("mediumint", DataAccessor.Integer, false, false, true, true, true, true, true);
    public static readonly MySQLDataType smallint = new MySQLDataType("smallint", DataAccessor.Short, false, false, true, true, true, true, true);
    public static readonly MySQLDataType tinyint = new MySQLDataType("tinyint", DataAccessor.Byte, false, false, true, true, true, true, true);
    /// <summary>
    /// The floating types share the unsigned kind with the integers because their unsigned flag is
    /// set, so they parse the same modifier list.
    /// </summary>
    public static readonly MySQLDataType real = new MySQLDataType("real", DataAccessor.Single, false, false, true, true, true, true, false);
    public static readonly MySQLDataType @float = new MySQLDataType("float", DataAccessor.Single, false, false, true, true, true, true, false);
    public static readonly MySQLDataType @double = new MySQLDataType("double", DataAccessor.Double, false, false, true, true, true, true, false);
    /// <summary>
    /// Scale is set, so decimal takes the size-and-scale kind and must be written with two numbers,
    /// e.g. decimal(10,2) not null.
    /// </summary>
    public static readonly MySQLDataType @decimal = new MySQLDataType("decimal", DataAccessor.Decimal, true, true, false, true, true, true, false);
    public static readonly MySQLDataType numeric = new MySQLDataType("numeric", DataAccessor.Decimal, true, true, false, true, true, true, false);
    /// <summary>
    /// serial is the only entry whose nullable flag is false, so it gets the collection kind and
    /// matches just the word serial; MySQLColumnDataType.Parse also maps bigint with all five
    /// serial modifiers to it.
    /// </summary>
    public static readonly MySQLDataType serial = new MySQLDataType("serial", DataAccessor.Long, false, false, false, false, false, false, false);
    /// <summary>
    /// char has size but no scale or unsigned flag, so it takes the size kind and needs a length,
    /// e.g. char(10) null.
    /// </summary>
    public static readonly MySQLDataType @char = new MySQLDataType("char", DataAccessor.String, true, false, false, false, false, true, false);
    public static readonly MySQLDataType varchar = new MySQLDataType("varchar", DataAccessor.String, true, false, false, false, false, true, false);
    /// <summary>
    /// With no size, scale or unsigned flag, text takes the plain kind: the name followed by null
    /// or not null.
    /// </summary>
    public static readonly MySQLDataType text = new MySQLDataType("text", DataAccessor.String, false, false, false, false, false, true, false);
    public static readonly MySQLDataType tinytext = new MySQLDataType("tinytext", DataAccessor.String, false, false, false, false, false, true, false);
    public static readonly MySQLDataType mediumtext = new MySQLDataType("mediumtext", DataAccessor.String, false, false, false, false, false, true, false);
    public static readonly MySQLDataType longtext = new MySQLDataType("longtext", DataAccessor.String, false, false, false, false, false, true, false);
    public static readonly MySQLDataType date = new MySQLDataType("date", DataAccessor.DateTime, false, false, false, false, false, true, false);
    public static readonly MySQLDataType datetime = new MySQLDataType("datetime", DataAccessor.DateTime, false, false, false, false, false, true, false);
    public static readonly MySQLDataType time = new MySQLDataType("time", DataAccessor.DateTime, false, false, false, false, false, true, false);
    public static readonly MySQLDataType timestamp = new MySQLDataType("timestamp", DataAccessor.DateTime, false, false, false, false, false, true, false);
    public static readonly MySQLDataType bit = new MySQLDataType("bit", DataAccessor.Boolean, false, false, false, false, false, true, false);
    public static readonly MySQLDataType binary = new MySQLDataType("binary", DataAccessor.ByteArray, true, false, false, false, false, true, false);
    public static readonly MySQLDataType varbinary = new MySQLDataType("varbinary", DataAccessor.ByteArray, true, false, false, false, false, true, false);
    public static readonly MySQLDataType blob = new MySQLDataType("blob", DataAccessor.ByteArray, false, false, false, false, false, true, false);
    public static readonly MySQLDataType tinyblob = new MySQLDataType("tinyblob", DataAccessor.ByteArray, false, false, false, false, false, true, false);
    public static readonly MySQLDataType mediumblob = new MySQLDataType("mediumblob", DataAccessor.ByteArray, false, false, false, false, false, true, false);
    public static readonly MySQLDataType longblob = new MySQLDataType("longblob", DataAccessor.ByteArray, false, false, false, false, false, true, false);
    /// <summary>
    /// The spatial and json types read through the object accessor and, because their nullable flag
    /// is set, take the plain kind rather than the collection kind.
    /// </summary>
    public static readonly MySQLDataType geometry = new MySQLDataType("geometry", DataAccessor.Object, false, false, false, false, false, true, false);
    public static readonly MySQLDataType geometrycollection = new MySQLDataType("geometrycollection", DataAccessor.Object, false, false, false, false, false, true, false);
    public static readonly MySQLDataType point = new MySQLDataType("point", DataAccessor.Object, false, false, false, false, false, true, false);
    public static readonly MySQLDataType multipoint = new MySQLDataType("multipoint", DataAccessor.Object, false, false, false, false, false, true, false);
    public static readonly MySQLDataType polygon = new MySQLDataType("polygon", DataAccessor.Object, false, false, false, false, false, true, false);
    public static readonly MySQLDataType multipolygon = new MySQLDataType("multipolygon", DataAccessor.Object, false, false, false, false, false, true, false);
    public static readonly MySQLDataType linestring = new MySQLDataType("linestring", DataAccessor.Object, false, false, false, false, false, true, false);
    public static readonly MySQLDataType multilinestring = new MySQLDataType("multilinestring", DataAccessor.Object, false, false, false, false, false, true, false);
    public static readonly MySQLDataType json = new MySQLDataType("json", DataAccessor.Object, false, false, false, false, false, true, false);
}
