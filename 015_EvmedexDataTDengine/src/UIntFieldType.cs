/*
 * Maps the INT UNSIGNED column type to uint reads and writes, and validates restored text before
 * it is put into SQL.
 */
using System.Data.Common;
using System.Text;
using Evmedex.IO;

namespace Evmedex.Data.TDengine;

sealed class UIntFieldType : STableFieldType
{
    public UIntFieldType(string type) : base(type, 0, DataAccessor.UInt32) { }
    protected internal override string ReadValue(DbDataReader reader, int index)
    {
        // The unboxing cast needs the reader to return a boxed uint. A boxed value of any other
        // type throws InvalidCastException.
        return ((uint)reader.GetValue(index)).ToString();
    }

    protected internal override void WriteValue(StringBuilder stringBuilder, DbDataReader reader, int index)
    {
        stringBuilder.Append((uint)reader.GetValue(index));
    }
    protected internal override void WriteValue(IBinaryWriter writer, DbDataReader reader, int index)
    {
        writer.Write((uint)reader.GetValue(index));
    }
    protected internal override void WriteSQL(StringBuilder stringBuilder, string csv)
    {
        if (string.IsNullOrEmpty(csv))
        {
            stringBuilder.Append("NULL");
            return;
        }
        // Other text must fit a uint, so 4294967295 passes while 4294967296 or -1 throws
        // FormatException.
        if (!uint.TryParse(csv, out _))
            throw new FormatException($"无效的数值：{csv}");
        stringBuilder.Append(csv);
    }
}
