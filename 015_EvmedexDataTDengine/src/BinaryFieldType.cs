/*
 * Handles BINARY and VARCHAR columns as strings with a declared length. Values are quoted and
 * escaped for SQL and written as strings to binary output. The length is stored with the field
 * description so that Parse can read it back.
 */
using System.Data.Common;
using System.Text;
using Evmedex.IO;

namespace Evmedex.Data.TDengine;

sealed class BinaryFieldType : STableFieldType
{
    public BinaryFieldType(string type, int length) : base(type, length, DataAccessor.String) { }

    /// <summary>
    /// 字段长度。
    /// </summary>
    public int Length => Size!.Value;

    public override string BuildField() => $"{Name}({Length})";

    /// <summary>
    /// A value whose first character is NUL is treated as an empty string; other values pass
    /// through unchanged.
    /// </summary>
    private static string CompressString(string src)
    {
        if (src.Length > 0 && src[0] == '\0')
            return string.Empty;
        return src;
    }
    /// <summary>
    /// Backslashes are doubled before quotes are escaped. In the other order the backslash added
    /// before each quote would be doubled too. For example, a'b becomes a\'b.
    /// </summary>
    private static string EscapeSql(string value)
        => value.Replace("\\", "\\\\").Replace("'", "\\'");
    protected internal override string ReadValue(DbDataReader reader, int index)
    {
        return CompressString(reader.GetString(index));
    }

    protected internal override void WriteTypeInfo(IBinaryWriter writer)
    {
        writer.Write(Length);
    }
    protected internal override void WriteValue(StringBuilder stringBuilder, DbDataReader reader, int index)
    {
        stringBuilder.Append('\'').Append(EscapeSql(CompressString(reader.GetString(index)))).Append('\'');
    }
    protected internal override void WriteValue(IBinaryWriter writer, DbDataReader reader, int index)
    {
        writer.Write(CompressString(reader.GetString(index)));
    }
    protected internal override void WriteSQL(StringBuilder stringBuilder, string csv)
    {
        // Unlike the numeric types, empty text is not turned into NULL here and becomes ''.
        // STableFieldInfo.Write emits NULL for a null value before this method is reached.
        stringBuilder.Append('\'').Append(EscapeSql(csv)).Append('\'');
    }
}
