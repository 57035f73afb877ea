/*
 * Maps the BIGINT column type to 64-bit integer reads and writes for backup text, SQL and binary
 * output, and checks restored text before it goes into SQL.
 */
using System.Data.Common;
using System.Text;
using Evmedex.IO;

namespace Evmedex.Data.TDengine;

sealed class BigIntFieldType : STableFieldType
{
    /// <summary>
    /// Size is passed as 0, so it is 0 rather than null. No override of WriteTypeInfo exists here,
    /// so no type info is written.
    /// </summary>
    public BigIntFieldType(string type) : base(type, 0, DataAccessor.Long) { }
    protected internal override string ReadValue(DbDataReader reader, int index)
    {
        return reader.GetInt64(index).ToString();
    }

    protected internal override void WriteValue(StringBuilder stringBuilder, DbDataReader reader, int index)
    {
        stringBuilder.Append(reader.GetInt64(index));
    }
    protected internal override void WriteValue(IBinaryWriter writer, DbDataReader reader, int index)
    {
        writer.Write(reader.GetInt64(index));
    }
    protected internal override void WriteSQL(StringBuilder stringBuilder, string csv)
    {
        // Empty text restores as NULL. Other text must parse as a long and is appended unchanged,
        // so 123 stays 123 and 12.5 throws FormatException.
        if (string.IsNullOrEmpty(csv))
        {
            stringBuilder.Append("NULL");
            return;
        }
        if (!long.TryParse(csv, out _))
            throw new FormatException($"无效的数值：{csv}");
        stringBuilder.Append(csv);
    }
}
