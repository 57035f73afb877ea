/*
 * Maps TimeSpan columns by unboxing GetValue, which must already hold a TimeSpan. Text such as
 * "1.02:03:04" parses to one day, two hours, three minutes and four seconds.
 */
using System.Data.Common;

namespace Evmedex.Data;

internal sealed class TimeSpanDataAccessor : DataAccessor
{
    public override Type Map => typeof(TimeSpan);

    public override string Symbol => "TimeSpan";

    public override object? Read(DbDataReader reader, int index)
        => (TimeSpan) reader.GetValue(index);
    public override bool TryParseValue(string? strValue, out object? value)
    {
        if(TimeSpan.TryParse(strValue, out var ts)) {
            value = ts;
            return true;
        }
        value = null;
        return false;
    }
}
