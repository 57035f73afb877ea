/*
 * Maps short columns via GetInt16 and parses text with short.TryParse; text outside -32768..32767,
 * such as "40000", gives null and false.
 */
using System.Data.Common;

namespace Evmedex.Data;

internal sealed class ShortAccessor : DataAccessor
{
    public override Type Map => typeof(short);

    public override string Symbol => "short";

    public override object? Read(DbDataReader reader, int index)
        => reader.GetInt16(index);
    public override bool TryParseValue(string? strValue, out object? value)
    {
        if(short.TryParse(strValue, out var r)) {
            value = r;
            return true;
        }
        value = null;
        return false;
    }
}
