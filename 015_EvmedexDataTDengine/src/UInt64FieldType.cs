/*
 * Maps the BIGINT UNSIGNED column type to ulong reads and writes, and validates restored text
 * before it is put into SQL.
 */
using System.Data.Common;
using System.Text;
using Evmedex.IO;

namespace Evmedex.Data.TDengine;

sealed class UInt64FieldType : STableFieldType
{
    public UInt64FieldType(string type) : base(type, 0, DataAccessor.UInt64) { }
    protected internal override string ReadValue(DbDataReader reader, int index)
    {
        // The unboxing cast needs the reader to return a boxed ulong. A boxed value of any other
        // type throws InvalidCastException.
        return ((ulong)reader.GetValue(index)).ToString();
    }

    protected internal override void WriteValue(StringBuilder stringBuilder, DbDataReader reader, int index)
    {
        stringBuilder.Append((ulong)reader.GetValue(index));
    }
    protected internal override void WriteValue(IBinaryWriter writer, DbDataReader reader, int index)
    {
        writer.Write((ulong)reader.GetValue(index));
    }
    protected internal override void WriteSQL(StringBuilder stringBuilder, string csv)
    {
        if (string.IsNullOrEmpty(csv))
        {
            stringBuilder.Append("NULL");
            return;
        }
        // Other text must fit a ulong, so 18446744073709551615 passes while -1 throws
        // FormatException.
        if (!ulong.TryParse(csv, out _))
            throw new FormatException($"无效的数值：{csv}");
        stringBuilder.Append(csv);
    }
}
