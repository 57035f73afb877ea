/*
 * Maps Guid columns via GetGuid and parses text with Guid.TryParse, which accepts the common Guid
 * string formats; unparseable text gives null and false.
 */
using System.Data.Common;

namespace Evmedex.Data;

internal sealed class GuidAccessor : DataAccessor
{
    public override Type Map => typeof(Guid);

    public override string Symbol => "Guid";

    public override object? Read(DbDataReader reader, int index)
        => reader.GetGuid(index);
    public override bool TryParseValue(string? strValue, out object? value)
    {
        if(Guid.TryParse(strValue, out var g)) {
            value = g;
            return true;
        }
        value = null;
        return false;
    }
}
