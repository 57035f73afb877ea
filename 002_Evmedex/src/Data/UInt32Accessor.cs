/*
 * Maps uint columns by unboxing GetValue, so only a boxed uint succeeds. Text outside
 * 0..4294967295, such as "-1", gives null and false.
 */
using System.Data.Common;

namespace Evmedex.Data;

internal sealed class UInt32Accessor : DataAccessor
{
    public override Type Map => typeof(uint);

    public override string Symbol => "uint";

    public override object? Read(DbDataReader reader, int index)
        => (uint) reader.GetValue(index);
    public override bool TryParseValue(string? strValue, out object? value)
    {
        if(uint.TryParse(strValue, out var r)) {
            value = r;
            return true;
        }
        value = null;
        return false;
    }
}
