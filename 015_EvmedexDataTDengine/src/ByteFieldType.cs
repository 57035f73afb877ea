/*
 * Maps the TINYINT UNSIGNED column type to byte reads and writes, and validates restored text
 * before it goes into SQL.
 */
using System.Data.Common;
using System.Text;
using Evmedex.IO;

namespace Evmedex.Data.TDengine;

sealed class ByteFieldType : STableFieldType
{
    public ByteFieldType(string name) : base(name, 0, DataAccessor.Byte) { }
    protected internal override string ReadValue(DbDataReader reader, int index)
    {
        return reader.GetByte(index).ToString();
    }

    protected internal override void WriteValue(StringBuilder stringBuilder, DbDataReader reader, int index)
    {
        stringBuilder.Append(reader.GetByte(index));
    }
    protected internal override void WriteValue(IBinaryWriter writer, DbDataReader reader, int index)
    {
        writer.Write(reader.GetByte(index));
    }
    protected internal override void WriteSQL(StringBuilder stringBuilder, string csv)
    {
        if (string.IsNullOrEmpty(csv))
        {
            stringBuilder.Append("NULL");
            return;
        }
        // Other text must fit a byte, so 255 passes while 256 or -1 throws FormatException. Empty
        // text has already become NULL.
        if (!byte.TryParse(csv, out _))
            throw new FormatException($"无效的数值：{csv}");
        stringBuilder.Append(csv);
    }
}
