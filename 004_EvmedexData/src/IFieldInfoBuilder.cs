/*
 * Creates an IFieldInfo from a field name supplied by the caller.
 */
namespace Evmedex.Data;

public interface IFieldInfoBuilder
{
    IFieldInfo Build(string name);
}
