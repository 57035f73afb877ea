/*
 * Maps the DOUBLE column type to double reads and writes, using the invariant culture for every
 * text form so a backup taken under one culture restores the same way under another.
 */
using System.Data.Common;
using System.Globalization;
using System.Text;
using Evmedex.IO;

namespace Evmedex.Data.TDengine;

sealed class DoubleFieldType : STableFieldType
{
    public DoubleFieldType(string type) : base(type, 0, DataAccessor.Double) { }
    protected internal override string ReadValue(DbDataReader reader, int index)
    {
        // Invariant formatting; 1.5 is always written as "1.5".
        return reader.GetDouble(index).ToString(CultureInfo.InvariantCulture);
    }

    protected internal override void WriteValue(StringBuilder stringBuilder, DbDataReader reader, int index)
    {
        stringBuilder.Append(reader.GetDouble(index).ToString(CultureInfo.InvariantCulture));
    }

    protected internal override void WriteValue(IBinaryWriter writer, DbDataReader reader, int index)
    {
        // Binary output stores the raw double, so this path never rounds a value through text.
        writer.Write(reader.GetDouble(index));
    }
    protected internal override void WriteSQL(StringBuilder stringBuilder, string csv)
    {
        if (string.IsNullOrEmpty(csv))
        {
            stringBuilder.Append("NULL");
            return;
        }
        // Invariant parse, matching the text written above; empty text is NULL.
        if (!double.TryParse(csv, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _))
            throw new FormatException($"无效的数值：{csv}");
        // The checked text is appended as it is, not a reformatted number, so the SQL keeps the
        // exact digits from the backup.
        stringBuilder.Append(csv);
    }
}
