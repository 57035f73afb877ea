/*
 * Describes one Oracle column's type by pairing an OracleDataType with size, scale, nullability
 * and an optional extra string. Name and accessor come from that type, auto-increment is always
 * false, and the type itself renders the text.
 */
namespace Evmedex.Data.Oracle;

using Evmedex.Data.Modelling;

internal sealed class OracleColumnDataType(
    OracleDataType oracleDataType,
    int? size,
    int? scale,
    bool isNullable,
    string? special = null
) : ColumnDataType
{
    public OracleDataType OracleDataType { get; } = oracleDataType;
    public override string Name => OracleDataType.Name;
    public override DataAccessor Accessor => OracleDataType.Accessor;
    public override int? Size { get; } = size;
    public override int? Scale { get; } = scale;
    public override bool IsAutoInc => false;
    public override bool IsNullable { get; } = isNullable;
    public string? Special { get; } = special;

    public override string ToString()
    {
        // The type receives this instance, so its rendering can draw on this column's Size, Scale
        // and Special values.
        return OracleDataType.ToString(this);
    }
}
