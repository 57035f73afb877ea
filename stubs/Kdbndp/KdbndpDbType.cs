// Stand-in for KingbaseES's client Kdbndp (see Kdbndp.csproj): the parameter types the provider
// names, each handed on to an NpgsqlDbType. The provider casts Boolean, Timestamp, Byte, UInt32 and
// UInt64 from their numbers, so those keep them.
using NpgsqlTypes;

namespace KdbndpTypes;

public enum KdbndpDbType
{
    Bigint,
    Double,
    Integer,
    Numeric,
    Real,
    Smallint,
    Varchar,
    Date,
    Time,
    Interval,
    Boolean = 25,
    Byte = 525,
    UInt32 = 530,
    UInt64 = 531,
    Timestamp = 635,
}

internal static class KdbndpDbTypes
{
    /// <summary>
    /// Unsigned values go as the wider signed type (their values are widened by KdbndpParameter).
    /// </summary>
    public static NpgsqlDbType ToNpgsql(this KdbndpDbType type) => type switch
    {
        KdbndpDbType.Bigint or KdbndpDbType.UInt32 => NpgsqlDbType.Bigint,
        KdbndpDbType.Double => NpgsqlDbType.Double,
        KdbndpDbType.Integer => NpgsqlDbType.Integer,
        KdbndpDbType.Numeric or KdbndpDbType.UInt64 => NpgsqlDbType.Numeric,
        KdbndpDbType.Real => NpgsqlDbType.Real,
        KdbndpDbType.Smallint or KdbndpDbType.Byte => NpgsqlDbType.Smallint,
        KdbndpDbType.Varchar => NpgsqlDbType.Varchar,
        KdbndpDbType.Date => NpgsqlDbType.Date,
        KdbndpDbType.Time => NpgsqlDbType.Time,
        KdbndpDbType.Boolean => NpgsqlDbType.Boolean,
        KdbndpDbType.Interval => NpgsqlDbType.Interval,
        KdbndpDbType.Timestamp => NpgsqlDbType.Timestamp,
        _ => throw new ArgumentOutOfRangeException(nameof(type), type, null),
    };
}
