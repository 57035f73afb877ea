using System.Data.Common;
using System.Text;
using Evmedex.IO;

namespace Evmedex.Data.TDengine;

sealed class NCharFieldType : STableFieldType
{
    public NCharFieldType(string type, int length) : base(type, length, DataAccessor.String) { }

    /// <summary>
    /// 字段长度。
    /// </summary>
    public int Length => Size!.Value;

    public override string BuildField() => $"{Name}({Length})";

    /// <summary>
    /// A value that begins with a NUL character is read as empty.
    /// </summary>
    private static string CompressString(string src)
    {
        if (src.Length > 0 && src[0] == '\0')
            return string.Empty;
        return src;
    }
    /// <summary>
    /// Backslashes first, then quotes, so each quote's added escape is not doubled again.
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
    /// <summary>
    /// Empty text becomes '' rather than NULL.
    /// </summary>
    protected internal override void WriteSQL(StringBuilder stringBuilder, string csv)
    {
        stringBuilder.Append('\'').Append(EscapeSql(csv)).Append('\'');
    }
}
