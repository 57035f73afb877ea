/*
 * Stores TIMESTAMP values as whole milliseconds after the fixed reference point ZeroTimePoint, in
 * backup text, SQL and binary output. It also turns such numbers or date text back into DateTime
 * values.
 */
using System.Data.Common;
using System.Globalization;
using System.Text;
using Evmedex.IO;

namespace Evmedex.Data.TDengine;

sealed class TimestampFieldType : STableFieldType
{
    private static readonly DateTime ZeroTimePoint = new DateTime(1970, 1, 1, 8, 0, 0);

    public TimestampFieldType(string type) : base(type, 0, DataAccessor.DateTime) { }

    protected internal override string ReadValue(DbDataReader reader, int index)
    {
        // The cast truncates toward zero: a value 1500.7 ms after ZeroTimePoint becomes 1500, and
        // values before it give negative numbers.
        return ((long)(reader.GetDateTime(index).Subtract(ZeroTimePoint).TotalMilliseconds)).ToString();
    }

    protected internal override void WriteValue(StringBuilder stringBuilder, DbDataReader reader, int index)
    {
        stringBuilder.Append((long)reader.GetDateTime(index).Subtract(ZeroTimePoint).TotalMilliseconds);
    }

    protected internal override void WriteValue(IBinaryWriter writer, DbDataReader reader, int index)
    {
        writer.Write((long)reader.GetDateTime(index).Subtract(ZeroTimePoint).TotalMilliseconds);
    }

    protected internal override void WriteSQL(StringBuilder stringBuilder, string csv)
    {
        if (string.IsNullOrEmpty(csv))
        {
            stringBuilder.Append("NULL");
            return;
        }
        // Restored text must already be a millisecond count; date text throws FormatException
        // here, although TryParseValue accepts it.
        if (!long.TryParse(csv, out _))
            throw new FormatException($"无效的数值：{csv}");
        stringBuilder.Append(csv);
    }

    /// <summary>
    /// Tries four readings in order: empty text as null, a whole number as milliseconds after
    /// ZeroTimePoint, the exact yyyy-MM-dd HH:mm:ss.fff form, then any date text the current
    /// culture accepts. A plain number such as 12345 is therefore read as milliseconds.
    /// </summary>
    public override bool TryParseValue(string value, out object? result)
    {
        if (string.IsNullOrEmpty(value))
        {
            result = null;
            return true;
        }
        if (long.TryParse(value, out var lv))
        {
            result = ZeroTimePoint.AddMilliseconds(lv);
            return true;
        }

        if (DateTime.TryParseExact(value, "yyyy-MM-dd HH:mm:ss.fff", null, DateTimeStyles.None, out var dt))
        {
            result = dt;
            return true;
        }
        if (DateTime.TryParse(value, out dt))
        {
            result = dt;
            return true;
        }
        result = null;
        return false;
    }
}
