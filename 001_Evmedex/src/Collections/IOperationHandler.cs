/*
 * Receives an Operation kind together with the target it applies to.
 */
namespace Evmedex.Collections;
public interface IOperationHandler<T>
{
    void Operate(Operation operation, T target);
}
