/*
 * Extends ICollection of TE with adding, getting and removing entries addressed by four keys.
 * TryGet and TryRemove hand back the entity through an out parameter.
 */
namespace Evmedex.Collections;
public interface ICollection<TE, TK1, TK2, TK3, TK4> :
    ICollection<TE>
{
    bool IsEmpty { get; }

    TE Add(TK1 key1, TK2 key2, TK3 key3, TK4 key4);

    bool TryGet(TK1 key1, TK2 key2, TK3 key3, TK4 key4, out TE result);

    bool Remove(TK1 key1, TK2 key2, TK3 key3, TK4 key4);

    bool TryRemove(TK1 key1, TK2 key2, TK3 key3, TK4 key4, out TE entity);

    TE this[TK1 key1, TK2 key2, TK3 key3, TK4 key4] { get; }
}
