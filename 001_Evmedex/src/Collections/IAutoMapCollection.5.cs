/*
 * Same contract with four key type parameters: Add gives a TE, AddRange takes many.
 */
namespace Evmedex.Collections;
public interface IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> :
    IAutoMapCollection<TE>
{
    TE Add(TS source);
    void AddRange(IEnumerable<TS> sources);
}
