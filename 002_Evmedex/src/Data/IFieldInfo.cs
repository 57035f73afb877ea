/*
 * Field metadata: a registry maps a CLR type to a builder that creates a named IFieldInfo with its
 * data type and accessor.
 */
namespace Evmedex.Data;

public interface IFieldInfo : INamed
{
    FieldDataType DataType { get; }
    DataAccessor Accessor { get; }
}

public interface IFieldInfoBuilder
{
    IFieldInfo Build(string name);
}

public interface IFieldInfoRegistry
{
    void Register(Type fieldType, IFieldInfoBuilder fieldInfoType);
    IFieldInfoBuilder? GetFieldInfoBuilder(Type fieldType);
}
