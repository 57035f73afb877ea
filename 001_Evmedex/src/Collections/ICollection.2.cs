/*
 * Extends ICollection of TE with adding, getting and removing entries addressed by a pair of keys.
 */
namespace Evmedex.Collections;
public interface ICollection<TE, TK1, TK2> :
    ICollection<TE>
{
    bool IsEmpty { get; }
    TE Add(TK1 key1, TK2 key2);

    bool TryGet(TK1 key1, TK2 key2, out TE result);

    bool Remove(TK1 key1, TK2 key2);

    bool TryRemove(TK1 key1, TK2 key2, out TE entity);

    TE this[TK1 key1, TK2 key2]
    { get; }
}
