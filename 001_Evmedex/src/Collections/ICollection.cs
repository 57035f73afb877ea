/*
 * Extends ICollection of TE with adding, getting and removing entries by a single key.
 */
namespace Evmedex.Collections;
public interface ICollection<TE, TK> :
    ICollection<TE>
{
    bool IsEmpty { get; }

    TE Add(TK key);

    bool TryGet(TK key, out TE entity);

    bool Remove(TK key);

    bool TryRemove(TK key, out TE entity);

    TE this[TK key] { get; }
}
