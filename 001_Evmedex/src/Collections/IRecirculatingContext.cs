/*
 * Callbacks for a unit: logging, preparing, executing, then a post step given elapsed
 * milliseconds.
 */
namespace Evmedex.Collections;
public interface IRecirculatingContext<T>
{
    void Log(string message);

    void Prepare(T unit);

    void Execute(T unit);

    void Post(T unit, long elapsedMilliseconds);
}
