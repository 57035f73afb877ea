/*
 * Maps the BOOL column type to boolean reads and writes, using True or False as the text form in
 * backups and SQL.
 */
using System.Data.Common;
using System.Text;
using Evmedex.IO;

namespace Evmedex.Data.TDengine;

sealed class BoolFieldType : STableFieldType
{
    public BoolFieldType(string type) : base(type, 0, DataAccessor.Boolean) { }
    protected internal override string ReadValue(DbDataReader reader, int index)
    {
        return reader.GetBoolean(index).ToString();
    }

    protected internal override void WriteValue(StringBuilder stringBuilder, DbDataReader reader, int index)
    {
        // Append(bool) writes True or False, the same text that ReadValue returns.
        stringBuilder.Append(reader.GetBoolean(index));
    }
    protected internal override void WriteValue(IBinaryWriter writer, DbDataReader reader, int index)
    {
        writer.Write(reader.GetBoolean(index));
    }
    protected internal override void WriteSQL(StringBuilder stringBuilder, string csv)
    {
        // Empty text becomes NULL. bool.TryParse accepts true or false in any letter case, and the
        // text is passed on as given.
        if (string.IsNullOrEmpty(csv))
        {
            stringBuilder.Append("NULL");
            return;
        }
        if (!bool.TryParse(csv, out _))
            throw new FormatException($"无效的布尔值：{csv}");
        stringBuilder.Append(csv);
    }
}
