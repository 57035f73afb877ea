/*
 * Maps the INT column type to 32-bit integer reads and writes, and validates restored text before
 * it is put into SQL.
 */
using System.Data.Common;
using System.Text;
using Evmedex.IO;

namespace Evmedex.Data.TDengine;

sealed class IntFieldType : STableFieldType
{
    public IntFieldType(string type) : base(type, 0, DataAccessor.Integer) { }

    protected internal override string ReadValue(DbDataReader reader, int index)
    {
        return reader.GetInt32(index).ToString();
    }

    protected internal override void WriteValue(StringBuilder stringBuilder, DbDataReader reader, int index)
    {
        stringBuilder.Append(reader.GetInt32(index));
    }
    protected internal override void WriteValue(IBinaryWriter writer, DbDataReader reader, int index)
    {
        writer.Write(reader.GetInt32(index));
    }
    protected internal override void WriteSQL(StringBuilder stringBuilder, string csv)
    {
        if (string.IsNullOrEmpty(csv))
        {
            stringBuilder.Append("NULL");
            return;
        }
        // Empty text becomes NULL. Other text must fit an int, so 2147483647 passes while
        // 2147483648 throws FormatException.
        if (!int.TryParse(csv, out _))
            throw new FormatException($"无效的数值：{csv}");
        stringBuilder.Append(csv);
    }
}
