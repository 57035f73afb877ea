/*
 * Maps the SMALLINT column type to 16-bit integer reads and writes, and validates restored text
 * before it is put into SQL.
 */
using System.Data.Common;
using System.Text;
using Evmedex.IO;

namespace Evmedex.Data.TDengine;

sealed class SmallIntFieldType : STableFieldType
{
    public SmallIntFieldType(string type) : base(type, 0, DataAccessor.Short) { }
    protected internal override string ReadValue(DbDataReader reader, int index)
    {
        return reader.GetInt16(index).ToString();
    }

    protected internal override void WriteValue(StringBuilder stringBuilder, DbDataReader reader, int index)
    {
        stringBuilder.Append(reader.GetInt16(index));
    }
    protected internal override void WriteValue(IBinaryWriter writer, DbDataReader reader, int index)
    {
        writer.Write(reader.GetInt16(index));
    }
    protected internal override void WriteSQL(StringBuilder stringBuilder, string csv)
    {
        if (string.IsNullOrEmpty(csv))
        {
            stringBuilder.Append("NULL");
            return;
        }
        // Other text must fit a short, so -32768 passes while 40000 throws FormatException. Empty
        // text has already become NULL.
        if (!short.TryParse(csv, out _))
            throw new FormatException($"无效的数值：{csv}");
        stringBuilder.Append(csv);
    }
}
