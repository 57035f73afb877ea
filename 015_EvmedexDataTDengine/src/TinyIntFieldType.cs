/*
 * Maps the TINYINT column type to signed byte reads and writes, and validates restored text before
 * it is put into SQL.
 */
using System.Data.Common;
using System.Text;
using Evmedex.IO;

namespace Evmedex.Data.TDengine;

sealed class TinyIntFieldType : STableFieldType
{
    public TinyIntFieldType(string type) : base(type, 0, DataAccessor.SByte) { }
    protected internal override string ReadValue(DbDataReader reader, int index)
    {
        // The unboxing cast needs the reader to return a boxed sbyte. A boxed value of any other
        // type throws InvalidCastException.
        return ((sbyte)reader.GetValue(index)).ToString();
    }

    protected internal override void WriteValue(StringBuilder stringBuilder, DbDataReader reader, int index)
    {
        stringBuilder.Append((sbyte)reader.GetValue(index));
    }
    protected internal override void WriteValue(IBinaryWriter writer, DbDataReader reader, int index)
    {
        writer.Write((sbyte)reader.GetValue(index));
    }
    protected internal override void WriteSQL(StringBuilder stringBuilder, string csv)
    {
        if (string.IsNullOrEmpty(csv))
        {
            stringBuilder.Append("NULL");
            return;
        }
        // Other text must fit an sbyte, so -128 passes while 200 throws FormatException.
        if (!sbyte.TryParse(csv, out _))
            throw new FormatException($"无效的数值：{csv}");
        stringBuilder.Append(csv);
    }
}
