/*
 * Maps ushort columns by unboxing GetValue, so only a boxed ushort is accepted. Text outside
 * 0..65535, including any negative number, gives null and false.
 */
using System.Data.Common;

namespace Evmedex.Data;

internal sealed class UInt16Accessor : DataAccessor
{
    public override Type Map => typeof(ushort);

    public override string Symbol =>"ushort";

    public override object? Read(DbDataReader reader, int index)
        => (ushort) reader.GetValue(index);
    public override bool TryParseValue(string? strValue, out object? value)
    {
        if(ushort.TryParse(strValue, out var r)) {
            value = r;
            return true;
        }
        value = null;
        return false;
    }
}
