using System.Data.Common;
using System.Globalization;
using System.Text;
using Evmedex.IO;

namespace Evmedex.Data.TDengine;

sealed class FloatFieldType : STableFieldType
{
    public FloatFieldType(string type) : base(type, 0, DataAccessor.Single) { }
    protected internal override string ReadValue(DbDataReader reader, int index)
    {
        // ToString uses the invariant culture, so the text always has a decimal point.
        return reader.GetFloat(index).ToString(CultureInfo.InvariantCulture);
    }

    protected internal override void WriteValue(StringBuilder stringBuilder, DbDataReader reader, int index)
    {
        stringBuilder.Append(reader.GetFloat(index).ToString(CultureInfo.InvariantCulture));
    }
    protected internal override void WriteValue(IBinaryWriter writer, DbDataReader reader, int index)
    {
        writer.Write(reader.GetFloat(index));
    }
    protected internal override void WriteSQL(StringBuilder stringBuilder, string csv)
    {
        if (string.IsNullOrEmpty(csv))
        {
            stringBuilder.Append("NULL");
            return;
        }
        // Parsed with the invariant culture, so the text must match the separator used when it was
        // written.
        if (!float.TryParse(csv, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out _))
            throw new FormatException($"无效的数值：{csv}");
        stringBuilder.Append(csv);
    }
}
