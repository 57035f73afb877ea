/*
 * Maps the SMALLINT UNSIGNED column type to ushort reads and writes, and validates restored text
 * before it is put into SQL.
 */
using System.Data.Common;
using System.Text;
using Evmedex.IO;

namespace Evmedex.Data.TDengine;

sealed class UInt16FieldType : STableFieldType
{
    public UInt16FieldType(string type) : base(type, 0, DataAccessor.UInt16) { }
    protected internal override string ReadValue(DbDataReader reader, int index)
    {
        // The unboxing cast needs the reader to return a boxed ushort. A boxed value of any other
        // type throws InvalidCastException.
        return ((ushort)reader.GetValue(index)).ToString();
    }

    protected internal override void WriteValue(StringBuilder stringBuilder, DbDataReader reader, int index)
    {
        stringBuilder.Append((ushort)reader.GetValue(index));
    }
    protected internal override void WriteValue(IBinaryWriter writer, DbDataReader reader, int index)
    {
        writer.Write((ushort)reader.GetValue(index));
    }
    protected internal override void WriteSQL(StringBuilder stringBuilder, string csv)
    {
        if (string.IsNullOrEmpty(csv))
        {
            stringBuilder.Append("NULL");
            return;
        }
        // Other text must fit a ushort, so 65535 passes while -1 or 65536 throws FormatException.
        if (!ushort.TryParse(csv, out _))
            throw new FormatException($"无效的数值：{csv}");
        stringBuilder.Append(csv);
    }
}
