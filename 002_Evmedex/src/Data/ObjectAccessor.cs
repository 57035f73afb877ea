/*
 * Passes provider values through unchanged from GetValue, so database NULL arrives as
 * DBNull.Value; text is never parsed, and parsing always reports false.
 */
using System.Data.Common;

namespace Evmedex.Data;

internal sealed class ObjectAccessor: DataAccessor
{
    public override Type Map => typeof(object);

    public override string Symbol => "object";

    public override object? Read(DbDataReader reader, int index)
        => reader.GetValue(index);
    

    public override bool TryParseValue(string? strValue, out object? value)
    {
        value = null;
        return false;
    }
}
