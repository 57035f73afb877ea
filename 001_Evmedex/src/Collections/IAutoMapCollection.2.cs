/*
 * Adds TS sources one at a time, each Add returning a TE entry, or in bulk.
 */
namespace Evmedex.Collections;
public interface IAutoMapCollection<TS, TK, TE> :
    IAutoMapCollection<TE>
{
    TE Add(TS source);
    void AddRange(IEnumerable<TS> sources);
}
