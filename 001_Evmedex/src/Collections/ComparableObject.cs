/*
 * Pairs a body value with a key array whose sorted contents alone decide how two pairs compare;
 * MapBy wraps each source item this way and passes the results on to MapBy, keyed on Key.
 */
namespace Evmedex.Collections;

public static class ComparableObject
{
    public static ComparableObject<TK, T> Create<TK, T>(T body, params TK[] key) where TK : IComparable<TK> => new(body, key);

    public static IMappedCollection<ComparableObject<TK, T>, ComparableArray<TK>>
        MapBy<TS, TK, T>(this IEnumerable<TS> source, Func<TS, TK[]> keyGetter, Func<TS, T> bodyGetter)
        where TK : IComparable<TK>
        => source.Select(x => new ComparableObject<TK, T>(bodyGetter(x), keyGetter(x))).MapBy(x=>x.Key);

}

public sealed class ComparableObject<TK, T>(T body, params TK[] key) : IComparable<ComparableObject<TK, T>>
    where TK : IComparable<TK>
{
    public ComparableArray<TK> Key { get; } = new(key);

    public T Body { get; } = body;

    /// <summary>
    /// A null other gives 1, because ComparableArray.CompareTo ranks null lowest.
    /// </summary>
    public int CompareTo(ComparableObject<TK, T>? other) => Key.CompareTo(other?.Key);
}
