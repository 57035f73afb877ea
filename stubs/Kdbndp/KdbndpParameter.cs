// Stand-in for KingbaseES's client Kdbndp (see Kdbndp.csproj): a parameter, an NpgsqlParameter
// typed through KdbndpDbType or SqlDbType.
using System.Data;
using KdbndpTypes;
using Npgsql;

namespace Kdbndp;

public sealed class KdbndpParameter : NpgsqlParameter
{
    /// <summary>
    /// A parameter given no value sends NULL, as the provider's null parameters expect.
    /// </summary>
    public KdbndpParameter()
    {
        Value = DBNull.Value;
    }

    public KdbndpParameter(string parameterName, object? value) : base(parameterName, value)
    {
    }

    public KdbndpParameter(string parameterName, KdbndpDbType parameterType) : base(parameterName, parameterType.ToNpgsql())
    {
    }

    public KdbndpParameter(string parameterName, SqlDbType parameterType) : base(parameterName, parameterType switch
    {
        SqlDbType.UniqueIdentifier => DbType.Guid,
        _ => throw new ArgumentOutOfRangeException(nameof(parameterType), parameterType, null),
    })
    {
    }

    /// <summary>
    /// PostgreSQL has no unsigned integers: uint goes as a long and ulong as a decimal.
    /// </summary>
    public override object? Value
    {
        get => base.Value;
        set => base.Value = value switch
        {
            uint u => (long)u,
            ulong u => (decimal)u,
            _ => value,
        };
    }
}
