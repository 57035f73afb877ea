/*
 * Maps ulong columns by unboxing GetValue, so only a boxed ulong is accepted. Negative text, or
 * text above 18446744073709551615, gives null and false.
 */
using System.Data.Common;

namespace Evmedex.Data;

internal sealed class UInt64Accessor : DataAccessor
{
    public override Type Map => typeof(ulong);

    public override string Symbol => "ulong";

    public override object? Read(DbDataReader reader, int index)
        => (ulong) reader.GetValue(index);
    public override bool TryParseValue(string? strValue, out object? value)
    {
        if(ulong.TryParse(strValue, out var r)) {
            value = r;
            return true;
        }
        value = null;
        return false;
    }
}
