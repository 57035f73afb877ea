/*
 * Exposes an Id whose type is a value type comparable with itself.
 */
namespace Evmedex.Collections;
public interface IIdentified<T>
    where T : struct, IComparable<T>
{
    T Id { get; }
}
