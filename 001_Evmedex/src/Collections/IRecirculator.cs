/*
 * Accepts units through Push; Wait takes a millisecond timeout and returns a bool.
 */
namespace Evmedex.Collections;
public interface IRecirculator<T>
{
    void Push(T unit);

    bool Wait(int millisecondsTimeout);
}
