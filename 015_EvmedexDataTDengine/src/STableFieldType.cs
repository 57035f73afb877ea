/*
 * Describes super table column types and converts column values between a data reader, backup
 * text, SQL literals and a binary stream. Parse chooses a concrete type class from a type name,
 * and each subclass supplies the reads and writes for its values. STableFieldInfo pairs a column
 * name with its type and handles NULL before any subclass is called. It writes or reads the column
 * description in a fixed order: name, type, then any type info.
 */
using System.Data.Common;
using System.Text;
using Evmedex.Data.Modelling;
using Evmedex.IO;
namespace Evmedex.Data.TDengine;

abstract class STableFieldType : ColumnDataType
{
    protected internal abstract string ReadValue(DbDataReader reader, int index);

    protected internal abstract void WriteValue(StringBuilder stringBuilder, DbDataReader reader, int index);

    protected internal abstract void WriteValue(IBinaryWriter writer, DbDataReader reader, int index);

    protected STableFieldType(string type, int? size, DataAccessor accessor)
    {
        // Name keeps the type text as the caller gave it, for example nchar, not the upper-case
        // form used to choose the class.
        Name = type;
        Size = size;
        Accessor = accessor;
    }

    public override string Name { get; }

    public override int? Size { get; }

    public override int? Scale => null;

    public override DataAccessor Accessor { get; }

    public override bool IsAutoInc => false;

    public override bool IsNullable => true;

    /// <summary>
    /// 创建字段创建语句的片断。
    /// </summary>
    public virtual string BuildField() => Name;

    /// <summary>
    /// Writes nothing by default. Only the sized string types add their length, and Parse reads a
    /// length back only for those types, so both sides stay in step.
    /// </summary>
    protected internal virtual void WriteTypeInfo(IBinaryWriter writer)
    {

    }

    /// <summary>
    /// Used by subclasses without an override, where the text goes into SQL with no check or
    /// quoting.
    /// </summary>
    protected internal virtual void WriteSQL(StringBuilder stringBuilder, string csv)
    {
        stringBuilder.Append(csv);
    }

    /// <summary>
    /// 解析类型。
    /// </summary>
    /// <typeparam name="T">用于获取类型信息的自定义上下文类型。</typeparam>
    /// <param name="context">用于获取类型信息的自定义上下文实例。</param>
    /// <param name="typing">用于获取类型字符串的操作委托。</param>
    /// <param name="sizing">用于获取字段宽度的操作委托。</param>
    public static STableFieldType Parse<T>(T context, Func<T, string> typing, Func<T, int> sizing)
    {
        string ftype = typing(context);
        // Matching ignores case, so bigint unsigned selects UInt64FieldType. sizing is called only
        // for BINARY, VARCHAR and NCHAR. Any other unlisted name throws NotSupportedException.
        switch (ftype.ToUpper())
        {
            case "TIMESTAMP":
                return new TimestampFieldType(ftype);
            case "INT":
                return new IntFieldType(ftype) ;
            case "INT UNSIGNED":
                return new UIntFieldType(ftype);
            case "BIGINT":
                return new BigIntFieldType(ftype);
            case "BIGINT UNSIGNED":
                return new UInt64FieldType(ftype);
            case "FLOAT":
                return new FloatFieldType(ftype);
            case "DOUBLE":
                return new DoubleFieldType(ftype);
            case "BINARY":
            case "VARCHAR":
                return new BinaryFieldType(ftype, sizing(context));
            case "SMALLINT":
                return new SmallIntFieldType(ftype);
            case "SMALLINT UNSIGNED":
                return new UInt16FieldType(ftype);
            case "TINYINT":
                return new TinyIntFieldType(ftype);
            case "TINYINT UNSIGNED":
                return new ByteFieldType(ftype);
            case "BOOL":
                return new BoolFieldType(ftype);
            case "NCHAR":
                return new NCharFieldType(ftype, sizing(context));
            case "JSON":
                return new JsonFieldType(ftype);
            default:
                throw new NotSupportedException($"不支持的类型：{ftype}");
        }
    }
}

/// <summary>
/// 数据类型信息。
/// </summary>
class STableFieldInfo
{
    public STableFieldInfo(string name, STableFieldType fieldType)
    {
        Name = name;
        FieldType = fieldType;
    }

    /// <summary>
    /// 获取字段名。
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// 获取字段类型。
    /// </summary>
    public STableFieldType FieldType { get; }

    public string Type => FieldType.Name;

    /// <summary>
    /// 创建字段创建语句的片断。
    /// </summary>
    public string BuildField() => FieldType.BuildField();

    /// <summary>
    /// 向流写入一个值。
    /// </summary>
    public void Write(StringBuilder stringBuilder, DbDataReader reader, int index)
    {
        if (reader.IsDBNull(index))
        {
            stringBuilder.Append("NULL");
            return;
        }
        FieldType.WriteValue(stringBuilder, reader, index);
    }

    /// <summary>
    /// 向流写入一个值，数据块格式。
    /// </summary>
    public void WriteBlock(StringBuilder stringBuilder, DbDataReader reader, int index)
    {
        // Block form writes nothing for a DB NULL and leaves an empty cell. On restore, the
        // numeric and timestamp types turn empty text into NULL, while the string types turn it
        // into ''.
        if (!reader.IsDBNull(index))
            stringBuilder.Append(FieldType.ReadValue(reader, index));
    }

    /// <summary>
    /// 向流写入一个值，二进制格式。
    /// </summary>
    public void Write(IBinaryWriter writer, DbDataReader reader, int index)
    {
        if (reader.IsDBNull(index))
        {
            writer.WriteNull();
            return;
        }
        FieldType.WriteValue(writer, reader, index);
    }

    /// <summary>
    /// 向流写入一个值的描述信息。
    /// </summary>
    public void Write(IBinaryWriter writer)
    {
        // This order must match Read(IBinaryReader): name, type text, then the type's extra info.
        writer.Write(Name);
        writer.Write(Type);
        FieldType.WriteTypeInfo(writer);
    }

    /// <summary>
    /// 向 SQL 字符串写入一个值的生成语句。
    /// </summary>
    public void Write(StringBuilder stringBuilder, string? csv)
    {
        // A null csv means no value and becomes NULL. An empty string is left for the field type
        // to decide.
        if (csv is null)
        {
            stringBuilder.Append("NULL");
            return;
        }

        FieldType.WriteSQL(stringBuilder, csv);
    }

    /// <summary>
    /// 从读取流读入一个值的描述。
    /// </summary>
    public static STableFieldInfo Read(IBinaryReader reader)
    {
        // Arguments are evaluated left to right, so the name is read before the type. The length
        // is read only when Parse calls sizing.
        return new(reader.ReadString(), STableFieldType.Parse(reader, r => r.ReadString(), r => r.ReadInt32()));
    }

    /// <summary>
    /// 从读取流读入一个值。
    /// </summary>
    public static STableFieldInfo Read(DbDataReader reader)
    {
        // Expects the name in column 0, the type in column 1 and the length in column 2. Column 2
        // is read only for sized types.
        return new(reader.GetString(0), STableFieldType.Parse(reader, r => r.GetString(1), r => r.GetInt32(2)));
    }
}
