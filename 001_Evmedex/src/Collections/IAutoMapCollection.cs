/*
 * A read-only collection of T that can also hand out its entries as an array.
 */
namespace Evmedex.Collections;
public interface IAutoMapCollection<T> :
    IReadOnlyCollection<T>
{
    T[] ToSequence();
}
