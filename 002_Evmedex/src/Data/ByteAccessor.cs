/*
 * Maps byte columns via GetByte and parses text with byte.TryParse, so out-of-range text such as
 * "256" gives null and false.
 */
using System.Data.Common;

namespace Evmedex.Data;

internal sealed class ByteAccessor: DataAccessor
{
    public override Type Map => typeof(byte);

    public override string Symbol => "byte";

    public override object? Read(DbDataReader reader, int index)
        => reader.GetByte(index);
    public override bool TryParseValue(string? strValue, out object? value)
    {
        if(byte.TryParse(strValue, out var r)) {
            value = r;
            return true;
        }
        value = null;
        return false;
    }
}
