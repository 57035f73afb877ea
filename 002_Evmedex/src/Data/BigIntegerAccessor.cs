/*
 * Maps BigInteger columns: reading unboxes the provider's value, so it must already be a boxed
 * BigInteger, and text that fails to parse gives null with false.
 */
using System.Data.Common;
using System.Numerics;

namespace Evmedex.Data;

internal sealed class BigIntegerAccessor : DataAccessor
{
    public override Type Map => typeof(BigInteger);

    public override object? Read(DbDataReader reader, int index)
            => (BigInteger) reader.GetValue(index);

    public override bool TryParseValue(string? strValue, out object? value)
    {
        if(BigInteger.TryParse(strValue, out var r)) {
            value = r;
            return true;
        }
        value = null;
        return false;
    }
}
