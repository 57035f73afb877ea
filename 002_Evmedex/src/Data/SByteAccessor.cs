/*
 * Maps sbyte columns by unboxing GetValue, so the provider must return a boxed sbyte or the cast
 * throws InvalidCastException. Text outside -128..127 gives null and false.
 */
using System.Data.Common;

namespace Evmedex.Data;

internal sealed class SByteAccessor : DataAccessor
{
    public override Type Map => typeof(sbyte);

    public override string Symbol => "sbyte";

    public override object? Read(DbDataReader reader, int index)
        => (sbyte) reader.GetValue(index);

    public override bool TryParseValue(string? strValue, out object? value)
    {
        if (sbyte.TryParse(strValue, out var r)) {
            value = r;
            return true;
        }
        value = null;
        return false;
    }
}
