using System.Diagnostics.CodeAnalysis;

namespace Evmedex.Collections;

public static partial class Extensions
{
    #region Custom Create Methods

    /// <summary>
    /// Each of these overloads accepts, for each key position, either an IComparer or a comparison
    /// delegate. Delegates are wrapped with Comparer.Create, and the keys and comparers are passed
    /// on in positions 1 to 4 without reordering.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(
        Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation,
        IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4
    ) => new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(comparing2), comparer3, Comparer.Create<TK4>(comparing4));

    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(
        Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation,
        IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4
    ) => new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(comparing3), comparer4);

    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(
        Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation,
        IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4
    ) => new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>(comparing4));

    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(
        Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation,
        Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4
    ) => new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), comparer2, comparer3, comparer4);

    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(
        Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation,
        Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4
    ) => new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), comparer2, comparer3, Comparer.Create<TK4>(comparing4));

    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(
        Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation,
        Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4
    ) => new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), comparer2, Comparer.Create<TK3>(comparing3), comparer4);

    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(
        Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation,
        Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4
    ) => new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), comparer2, Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>(comparing4));

    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(
        Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation,
        Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, IComparer<TK4> comparer4
    ) => new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2), comparer3, comparer4);

    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(
        Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation,
        Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4
    ) => new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2), comparer3, Comparer.Create<TK4>(comparing4));

    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(
        Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation,
        Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4
    ) => new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(comparing3), comparer4);

    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(
        Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation,
        Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4
    ) => new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>(comparing4));

    #endregion

    #region Collection Converters

    /// <summary>
    /// Converts each element of the source to the required type.
    /// </summary>
    /// <typeparam name="TS">Source type</typeparam>
    /// <typeparam name="T">Target type</typeparam>
    /// <param name="src"></param>
    /// <param name="converter"></param>
    /// <returns>array of T</returns>
    public static T[] GetRequired<TS, T>(this IEnumerable<TS> src, Func<TS, T> converter)
    {
        List<T> result = [];
        foreach (TS s in src)
        {
            T? val = converter(s);

            // give it back
            result.Add(val);
        }
        return result.ToArray();
    }

    /// <summary>
    /// Converts each element of the source to the required type. If any conversion returns null, the value will be skipped.
    /// </summary>
    /// <typeparam name="TS">Source type</typeparam>
    /// <typeparam name="T">Target type</typeparam>
    /// <param name="src"></param>
    /// <param name="converter"></param>
    /// <returns>array of T</returns>
    public static T[] Get<TS, T>(this IEnumerable<TS> src, Func<TS, T?> converter)
    {
        List<T> result = [];

        foreach (TS s in src)
        {
            // try to get stuff
            T? val = converter(s);

            // if conversion works, add it
            if (val != null) result.Add(val);
        }
        return result.ToArray();
    }

    /// <summary>
    /// Converts each element of the source to the required type with context.
    /// </summary>
    /// <typeparam name="TC">Context type</typeparam>
    /// <typeparam name="TS">Source type</typeparam>
    /// <typeparam name="T">Target type</typeparam>
    /// <param name="src"></param>
    /// <param name="context"></param>
    /// <param name="converter"></param>
    /// <returns>array of T</returns>
    public static T[] GetRequired<TC, TS, T>(this IEnumerable<TS> src, TC context, Func<TC, TS, T> converter)
    {
        List<T> result = [];
        foreach (TS s in src)
        {
            T? val = converter(context, s);

            // give it back
            result.Add(val);
        }
        return result.ToArray();
    }

    /// <summary>
    /// Converts each element of the source to the required type with context. If any conversion returns null, the value will be skipped.
    /// </summary>
    /// <typeparam name="TC">Context type</typeparam>
    /// <typeparam name="TS">Source type</typeparam>
    /// <typeparam name="T">Target type</typeparam>
    /// <param name="src"></param>
    /// <param name="context"></param>
    /// <param name="converter"></param>
    /// <returns>array of T</returns>
    public static T[] Get<TC, TS, T>(this IEnumerable<TS> src, TC context, Func<TC, TS, T?> converter)
    {
        List<T> result = [];

        foreach (TS s in src)
        {
            // try to get stuff
            T? val = converter(context, s);

            // if conversion works, add it
            if (val != null) result.Add(val);
        }
        return result.ToArray();
    }

    /// <summary>
    /// Finds the first non-null value from converting all items of enumerable. Returns null, if nothing found.
    /// </summary>
    /// <typeparam name="TC"></typeparam>
    /// <typeparam name="TS"></typeparam>
    /// <typeparam name="T"></typeparam>
    /// <param name="src"></param>
    /// <param name="context"></param>
    /// <param name="converter"></param>
    /// <returns></returns>
    public static T? GetFirst<TC, TS, T>(this IEnumerable<TS> src, TC context, Func<TC, TS, T?> converter)
    {
        foreach (TS s in src)
        {
            // try to get stuff
            T? val = converter(context, s);

            // if conversion works, return it
            if (val != null) return val;
        }
        // No match, or an empty source, gives default.
        return default;
    }

    #endregion

    #region Dimensional Permutation

    private static IEnumerable<T> MakeEnumerable<T>(T obj)
        => [obj];

    /// <summary>
    /// Lazy append that leaves src untouched. Every extended combination replays its prefix chain
    /// when read.
    /// </summary>
    private static IEnumerable<T> Append<T>(this IEnumerable<T> src, T obj)
    {
        foreach (T s in src) yield return s;
        yield return obj;
    }

    /// <summary>
    /// Adds one dimension to the combinations built so far. A null collector means no dimension has
    /// been seen yet, so each item starts its own one-element combination. This is how the first
    /// dimension is told apart from an empty result.
    /// </summary>
    private static void Permute<TM>(IEnumerable<TM> src, ref IEnumerable<IEnumerable<TM>>? collector)
    {
        // Everything here is deferred, and src is captured per call. Each inner sequence is
        // enumerated again for every combination in the previous dimension and on every
        // enumeration of the result, so inner sequences should give the same items each time they
        // are read.
        if (collector == null) collector = src.Select((x) => MakeEnumerable(x));
        else collector = collector.SelectMany((l) => src.Select((x) => l.Append(x)));
    }

    /// <summary>
    /// Forms every combination that takes one item from each inner sequence, in outer order, with
    /// earlier dimensions varying slowest. For example, [[1,2],[3,4]] gives [1,3], [1,4], [2,3],
    /// [2,4]. An empty outer sequence gives no combinations, and so does any empty inner sequence.
    /// </summary>
    public static IEnumerable<TM[]> Permute<T, TM>(this IEnumerable<T> src) where T : IEnumerable<TM>
    {
        IEnumerable<IEnumerable<TM>>? result = null;
        foreach (T val in src) Permute(val, ref result);
        // A null result means the outer sequence had no items, and this returns an empty sequence
        // rather than null. Arrays are built only when the result is enumerated, and each
        // enumeration builds new ones.
        return result?.Select((x) => x.ToArray()) ?? [];
    }

    #endregion

    #region IdentifiedObjectCollection

    // From T
    public static IdentifiedObjectCollection<T, TK> IdentifiedFor<T, TK>(this IEnumerable<T> list, bool needSorting = false)
        where T : IIdentified<TK>
        where TK : struct, IComparable<TK>
    {
        // OrderBy is a stable sort, so items with equal Ids keep their original relative order.
        if (needSorting) return new IdentifiedObjectCollection<T, TK>(list.OrderBy((x) => x.Id));
        else return new IdentifiedObjectCollection<T, TK>(list);
    }

    // From TObj with given ID
    public static IdentifiedObjectCollection<Identified<TObj, TK>, TK> IdentifiedFor<TObj, TK>(this IEnumerable<TObj> source, Func<TObj, TK> idGetter, bool needSorting)
        where TK : struct, IComparable<TK>
        => source.Select((o) => new Identified<TObj, TK>(idGetter(o), o)).IdentifiedFor<Identified<TObj, TK>, TK>(needSorting);

    // From TObj with given IDs (multiple per object)
    public static IdentifiedObjectCollection<Identified<TObj, TK>, TK> IdentifiedFor<TObj, TK>(this IEnumerable<TObj> source, Func<TObj, IEnumerable<TK>> idsGetter, bool needSorting)
        where TK : struct, IComparable<TK>
        => source.SelectMany((o) => idsGetter(o).Select((i) => new Identified<TObj, TK>(i, o))).IdentifiedFor<Identified<TObj, TK>, TK>(needSorting);

    // From TSrc with given ID
    public static IdentifiedObjectCollection<Identified<TDest, TK>, TK> IdentifiedFor<TSrc, TDest, TK>(this IEnumerable<TSrc> source, Func<TSrc, TK> idGetter, Func<TSrc, TDest> mapping, bool needSorting)
        where TK : struct, IComparable<TK>
        => source.Select((o) => new Identified<TDest, TK>(idGetter(o), mapping(o))).IdentifiedFor<Identified<TDest, TK>, TK>(needSorting);

    #endregion

    #region MappedCollection

    #region MapBy / MapAll

    /// <summary>
    /// Joins the whole list in a <see cref="MappedCollectionImpl{T, TK}"/>, setting a new overflow list.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TK"></typeparam>
    /// <param name="src"></param>
    /// <param name="keyAccessor"></param>
    public static IMappedCollection<T, TK> MapBy<T, TK>(this IEnumerable<T> src, Func<T, TK> keyAccessor, bool sorted = true, IComparer<TK>? comparer = null)
        where TK : IComparable<TK>
        => MappedCollectionImpl<T, TK>.Create(src, sorted, keyAccessor, comparer ?? Comparer.Create<TK>(), null);

    /// <summary>
    /// Joins the whole list in a <see cref="MappedCollectionImpl{T, TK1, TK2}"/>, setting a new overflow list.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TK1"></typeparam>
    /// <typeparam name="TK2"></typeparam>
    /// <param name="src"></param>
    /// <param name="keyAccessor1"></param>
    /// <param name="keyAccessor2"></param>
    public static IMappedCollection<T, TK1, TK2> MapBy<T, TK1, TK2>(this IEnumerable<T> src, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, bool sorted = true, IComparer<TK1>? comparer1 = null, IComparer<TK2>? comparer2 = null)
        where TK1 : IComparable<TK1>
        where TK2 : IComparable<TK2>
    {
        // Null comparers are replaced with Comparer.Create for each key type before the import.
        var collection = new MappedCollectionImpl<T, TK1, TK2>(keyAccessor1, keyAccessor2, comparer1 ?? Comparer.Create<TK1>(), comparer2 ?? Comparer.Create<TK2>(), null);
        collection.ImportSafely(src, sorted);
        return collection;
    }

    /// <summary>
    /// Ensures a <see cref="MappedCollectionImpl{T, TK1, TK2}"/> in a <see cref="MappedCollectionImpl{T, TK1, TK2}"/>, setting a new overflow list.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TK1"></typeparam>
    /// <typeparam name="TK2"></typeparam>
    /// <param name="src"></param>
    /// <param name="keyAccessor1"></param>
    /// <param name="keyAccessor2"></param>
    public static IMappedCollection<IMappedCollection<T, TK2>, TK1> NestBy<T, TK1, TK2>(this IEnumerable<T> src, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, bool sorted = true, IComparer<TK1>? comparer1 = null, IComparer<TK2>? comparer2 = null)
        where TK1 : IComparable<TK1>
        where TK2 : IComparable<TK2>
    {
        var c1 = comparer1 ?? Comparer.Create<TK1>();
        var c2 = comparer2 ?? Comparer.Create<TK2>();
        // With sorted set to true, src is passed through unchanged, so the caller must already
        // have it ordered by key1 and then key2 under the same comparers. Otherwise it is ordered
        // here first, using the comparers that Nest is also given, so both agree on the order.
        return sorted ? MappedCollectionImpl<T, TK1, TK2>.Nest(src, keyAccessor1, keyAccessor2, c1, c2) : MappedCollectionImpl<T, TK1, TK2>.Nest(src.OrderBy(keyAccessor1, c1).ThenBy(keyAccessor2, c2), keyAccessor1, keyAccessor2, c1, c2);
    }

    /// <summary>
    /// Joins the whole list in a <see cref="MappedCollectionImpl{T, TK1, TK2, TK3}"/>, setting a new overflow list.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TK1"></typeparam>
    /// <typeparam name="TK2"></typeparam>
    /// <typeparam name="TK3"></typeparam>
    /// <param name="src"></param>
    /// <param name="keyAccessor1"></param>
    /// <param name="keyAccessor2"></param>
    /// <param name="keyAccessor3"></param>
    public static IMappedCollection<T, TK1, TK2, TK3> MapBy<T, TK1, TK2, TK3>(this IEnumerable<T> src, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, Func<T, TK3> keyAccessor3, bool sorted = true, IComparer<TK1>? comparer1 = null, IComparer<TK2>? comparer2 = null, IComparer<TK3>? comparer3 = null)
        where TK1 : IComparable<TK1>
        where TK2 : IComparable<TK2>
        where TK3 : IComparable<TK3>
        => MappedCollectionImpl<T, TK1, TK2, TK3>.Create(src, sorted, keyAccessor1, keyAccessor2, keyAccessor3, comparer1 ?? Comparer.Create<TK1>(), comparer2 ?? Comparer.Create<TK2>(), comparer3 ?? Comparer.Create<TK3>(), null);

    /// <summary>
    /// Ensures a <see cref="MappedCollectionImpl{T, TK1, TK2, TK3}"/> in a <see cref="MappedCollectionImpl{T, TK1, TK2, TK3}"/>, setting a new overflow list.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TK1"></typeparam>
    /// <typeparam name="TK2"></typeparam>
    /// <typeparam name="TK3"></typeparam>
    /// <param name="src"></param>
    /// <param name="keyAccessor1"></param>
    /// <param name="keyAccessor2"></param>
    /// <param name="keyAccessor3"></param>
    public static IMappedCollection<IMappedCollection<IMappedCollection<T, TK3>, TK2>, TK1> NestBy<T, TK1, TK2, TK3>(this IEnumerable<T> src, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, Func<T, TK3> keyAccessor3, bool sorted = true, IComparer<TK1>? comparer1 = null, IComparer<TK2>? comparer2 = null, IComparer<TK3>? comparer3 = null)
        where TK1 : IComparable<TK1>
        where TK2 : IComparable<TK2>
        where TK3 : IComparable<TK3>
    {
        var c1 = comparer1 ?? Comparer.Create<TK1>();
        var c2 = comparer2 ?? Comparer.Create<TK2>();
        var c3 = comparer3 ?? Comparer.Create<TK3>();
        // Same rule as the two-key form: sorted means the input is already in key1, key2, key3
        // order under c1, c2 and c3. Otherwise it is ordered here with those same comparers.
        return sorted ? MappedCollectionImpl<T, TK1, TK2, TK3>.Nest(src, keyAccessor1, keyAccessor2, keyAccessor3, c1, c2, c3) : MappedCollectionImpl<T, TK1, TK2, TK3>.Nest(src.OrderBy(keyAccessor1, c1).ThenBy(keyAccessor2, c2).ThenBy(keyAccessor3, c3), keyAccessor1, keyAccessor2, keyAccessor3, c1, c2, c3);
    }

    /// <summary>
    /// Joins the whole list in a <see cref="MappedCollectionImpl{T, TK1, TK2, TK3, TK4}"/>, setting a new overflow list.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TK1"></typeparam>
    /// <typeparam name="TK2"></typeparam>
    /// <typeparam name="TK3"></typeparam>
    /// <typeparam name="TK4"></typeparam>
    /// <param name="src"></param>
    /// <param name="keyAccessor1"></param>
    /// <param name="keyAccessor2"></param>
    /// <param name="keyAccessor3"></param>
    /// <param name="keyAccessor4"></param>
    public static IMappedCollection<T, TK1, TK2, TK3, TK4> MapBy<T, TK1, TK2, TK3, TK4>(this IEnumerable<T> src, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, Func<T, TK3> keyAccessor3, Func<T, TK4> keyAccessor4, bool sorted = true, IComparer<TK1>? comparer1 = null, IComparer<TK2>? comparer2 = null, IComparer<TK3>? comparer3 = null, IComparer<TK4>? comparer4 = null)
        where TK1 : IComparable<TK1>
        where TK2 : IComparable<TK2>
        where TK3 : IComparable<TK3>
        where TK4 : IComparable<TK4>
        => MappedCollectionImpl<T, TK1, TK2, TK3, TK4>.Create(src, sorted, keyAccessor1, keyAccessor2, keyAccessor3, keyAccessor4, comparer1 ?? Comparer.Create<TK1>(), comparer2 ?? Comparer.Create<TK2>(), comparer3 ?? Comparer.Create<TK3>(), comparer4 ?? Comparer.Create<TK4>(), null);

    /// <summary>
    /// Ensures a <see cref="MappedCollectionImpl{T, TK1, TK2, TK3, TK4}"/> in a <see cref="MappedCollectionImpl{T, TK1, TK2, TK3, TK4}"/>, setting a new overflow list.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TK1"></typeparam>
    /// <typeparam name="TK2"></typeparam>
    /// <typeparam name="TK3"></typeparam>
    /// <typeparam name="TK4"></typeparam>
    /// <param name="src"></param>
    /// <param name="keyAccessor1"></param>
    /// <param name="keyAccessor2"></param>
    /// <param name="keyAccessor3"></param>
    /// <param name="keyAccessor4"></param>
    public static IMappedCollection<IMappedCollection<IMappedCollection<IMappedCollection<T, TK4>, TK3>, TK2>, TK1> NestBy<T, TK1, TK2, TK3, TK4>(this IEnumerable<T> src, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, Func<T, TK3> keyAccessor3, Func<T, TK4> keyAccessor4, bool sorted = true, IComparer<TK1>? comparer1 = null, IComparer<TK2>? comparer2 = null, IComparer<TK3>? comparer3 = null, IComparer<TK4>? comparer4 = null)
        where TK1 : IComparable<TK1>
        where TK2 : IComparable<TK2>
        where TK3 : IComparable<TK3>
        where TK4 : IComparable<TK4>
    {
        var c1 = comparer1 ?? Comparer.Create<TK1>();
        var c2 = comparer2 ?? Comparer.Create<TK2>();
        var c3 = comparer3 ?? Comparer.Create<TK3>();
        var c4 = comparer4 ?? Comparer.Create<TK4>();
        // Same rule for four keys. The OrderBy and ThenBy chain must use the same comparers and
        // key order that Nest receives.
        return sorted ? MappedCollectionImpl<T, TK1, TK2, TK3, TK4>.Nest(src, keyAccessor1, keyAccessor2, keyAccessor3, keyAccessor4, c1, c2, c3, c4) : MappedCollectionImpl<T, TK1, TK2, TK3, TK4>.Nest(src.OrderBy(keyAccessor1, c1).ThenBy(keyAccessor2, c2).ThenBy(keyAccessor3, c3).ThenBy(keyAccessor4, c4), keyAccessor1, keyAccessor2, keyAccessor3, keyAccessor4, c1, c2, c3, c4);
    }

    #endregion

    #region TryGet

    /// <summary>
    /// Tries to get the value from the list.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TK"></typeparam>
    /// <param name="list"></param>
    /// <param name="key"></param>
    /// <param name="result"></param>
    /// <returns></returns>
    public static bool TryGet<T, TK>(this IMappedCollection<T, TK> list, TK key, [NotNullWhen(true)] out T? result)
        where TK : IComparable<TK>
    {
        // A null from the indexer counts as not found. A stored null therefore cannot be told
        // apart from a missing key.
        result = list[key];
        return result != null;
    }

    /// <summary>
    /// Tries to get the value from the list.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TK"></typeparam>
    /// <param name="list"></param>
    /// <param name="key"></param>
    /// <param name="result"></param>
    /// <returns></returns>
    public static bool TryGet<T, TK1, TK2>(this IMappedCollection<T, TK1, TK2> list, TK1? key1, TK2? key2, [NotNullWhen(true)] out T? result)
        where TK1 : IComparable<TK1>
        where TK2 : IComparable<TK2>
    {
        // A null from the indexer means not found, which is reported as false.
        result = list[key1, key2];
        return result != null;
    }

    /// <summary>
    /// Tries to get the value from the list.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TK"></typeparam>
    /// <param name="list"></param>
    /// <param name="key"></param>
    /// <param name="result"></param>
    /// <returns></returns>
    public static bool TryGet<T, TK1, TK2, TK3>(this IMappedCollection<T, TK1, TK2, TK3> list, TK1? key1, TK2? key2, TK3? key3, [NotNullWhen(true)] out T? result)
        where TK1 : IComparable<TK1>
        where TK2 : IComparable<TK2>
        where TK3 : IComparable<TK3>
    {
        // A null from the indexer means not found, which is reported as false.
        result = list[key1, key2, key3];
        return result != null;
    }

    /// <summary>
    /// Tries to get the value from the list.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TK"></typeparam>
    /// <param name="list"></param>
    /// <param name="key"></param>
    /// <param name="result"></param>
    /// <returns></returns>
    public static bool TryGet<T, TK1, TK2, TK3, TK4>(this IMappedCollection<T, TK1, TK2, TK3, TK4> list, TK1? key1, TK2? key2, TK3? key3, TK4? key4, [NotNullWhen(true)] out T? result)
        where TK1 : IComparable<TK1>
        where TK2 : IComparable<TK2>
        where TK3 : IComparable<TK3>
        where TK4 : IComparable<TK4>
    {
        // A null from the indexer means not found, which is reported as false.
        result = list[key1, key2, key3, key4];
        return result != null;
    }

    #endregion

    #region For

    /// <summary>
    /// Executes the first action if the object is found, else the second.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TK"></typeparam>
    /// <param name="list"></param>
    /// <param name="key"></param>
    /// <param name="foundAction"></param>
    /// <param name="notFoundAction"></param>
    /// <returns></returns>
    public static bool For<T, TK>(this IMappedCollection<T, TK> list, TK key, Action<T> foundAction, Action<TK> notFoundAction)
        where TK : IComparable<TK>
    {
        // Exactly one of the two actions runs. The not-found action gets back the key that was
        // looked up.
        T? result = list[key];
        if (result != null)
        {
            foundAction(result);
            return true;
        }
        notFoundAction(key);
        return false;
    }

    /// <summary>
    /// Executes the first action if the object is found, else the second.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TK"></typeparam>
    /// <param name="list"></param>
    /// <param name="key"></param>
    /// <param name="foundAction"></param>
    /// <param name="notFoundAction"></param>
    /// <returns></returns>
    public static bool For<T, TK1, TK2>(this IMappedCollection<T, TK1, TK2> list, TK1? key1, TK2? key2, Action<T> foundAction, Action<TK1, TK2> notFoundAction)
        where TK1 : IComparable<TK1>
        where TK2 : IComparable<TK2>
    {
        // Exactly one action runs. On a miss the original keys are handed to notFoundAction.
        T? result = list[key1, key2];
        if (result != null)
        {
            foundAction(result);
            return true;
        }
        notFoundAction(key1, key2);
        return false;
    }

    /// <summary>
    /// Executes the first action if the object is found, else the second.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TK"></typeparam>
    /// <param name="list"></param>
    /// <param name="key"></param>
    /// <param name="foundAction"></param>
    /// <param name="notFoundAction"></param>
    /// <returns></returns>
    public static bool For<T, TK1, TK2, TK3>(this IMappedCollection<T, TK1, TK2, TK3> list, TK1? key1, TK2? key2, TK3? key3, Action<T> foundAction, Action<TK1, TK2, TK3> notFoundAction)
        where TK1 : IComparable<TK1>
        where TK2 : IComparable<TK2>
        where TK3 : IComparable<TK3>
    {
        // Exactly one action runs. On a miss the original keys are handed to notFoundAction.
        T? result = list[key1, key2, key3];
        if (result != null)
        {
            foundAction(result);
            return true;
        }
        notFoundAction(key1, key2, key3);
        return false;
    }

    /// <summary>
    /// Executes the first action if the object is found, else the second.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TK"></typeparam>
    /// <param name="list"></param>
    /// <param name="key"></param>
    /// <param name="foundAction"></param>
    /// <param name="notFoundAction"></param>
    /// <returns></returns>
    public static bool For<T, TK1, TK2, TK3, TK4>(this IMappedCollection<T, TK1, TK2, TK3, TK4> list, TK1? key1, TK2? key2, TK3? key3, TK4? key4, Action<T> foundAction, Action<TK1, TK2, TK3, TK4> notFoundAction)
        where TK1 : IComparable<TK1>
        where TK2 : IComparable<TK2>
        where TK3 : IComparable<TK3>
        where TK4 : IComparable<TK4>
    {
        // Exactly one action runs. On a miss the original keys are handed to notFoundAction.
        T? result = list[key1, key2, key3, key4];
        if (result != null)
        {
            foundAction(result);
            return true;
        }
        notFoundAction(key1, key2, key3, key4);
        return false;
    }

    #region GetOrAdd

    /// <summary>
    /// Gets the value for the given key or adds a new object by the given converter.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TK"></typeparam>
    /// <param name="list"></param>
    /// <param name="key"></param>
    /// <param name="converting"></param>
    /// <returns></returns>
    public static T GetOrAdd<T, TK, TS>(this IMappedCollection<T, TK> list, TS source, Func<TS, TK> keyAccessor, Func<TS, TK, T> converting)
        where TK : IComparable<TK>
    {
        // Each key accessor is called exactly once, and the factory uses that captured key instead
        // of its own argument.
        TK key = keyAccessor(source);
        // The bool from TryAdd is ignored. Whatever TryAdd puts in add is returned, whether the
        // entry was already there or was just created.
        list.TryAdd(key, (k) => converting(source, key), out T add);
        return add;
    }

    /// <summary>
    /// Gets the value for the given key or adds a new object by the given converter.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TK"></typeparam>
    /// <param name="list"></param>
    /// <param name="key"></param>
    /// <param name="converting"></param>
    /// <returns></returns>
    public static T GetOrAdd<T, TK1, TK2, TS>(this IMappedCollection<T, TK1, TK2> list, TS source, Func<TS, TK1> keyAccessor1, Func<TS, TK2> keyAccessor2, Func<TS, TK1, TK2, T> converting)
        where TK1 : IComparable<TK1>
        where TK2 : IComparable<TK2>
    {
        // The keys are computed once and reused by the factory, so the accessors run once per call
        // even if an entry is added.
        TK1 key1 = keyAccessor1(source);
        TK2 key2 = keyAccessor2(source);
        list.TryAdd(key1, key2, (k1, k2) => converting(source, key1, key2), out T add);
        return add;
    }

    /// <summary>
    /// Gets the value for the given key or adds a new object by the given converter.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TK"></typeparam>
    /// <param name="list"></param>
    /// <param name="key"></param>
    /// <param name="converting"></param>
    /// <returns></returns>
    public static T GetOrAdd<T, TK1, TK2, TK3, TS>(this IMappedCollection<T, TK1, TK2, TK3> list, TS source, Func<TS, TK1> keyAccessor1, Func<TS, TK2> keyAccessor2, Func<TS, TK3> keyAccessor3, Func<TS, TK1, TK2, TK3, T> converting)
        where TK1 : IComparable<TK1>
        where TK2 : IComparable<TK2>
        where TK3 : IComparable<TK3>
    {
        // Same pattern with three keys computed up front and captured by the factory.
        TK1 key1 = keyAccessor1(source);
        TK2 key2 = keyAccessor2(source);
        TK3 key3 = keyAccessor3(source);
        list.TryAdd(key1, key2, key3, (k1, k2, k3) => converting(source, key1, key2, key3), out T add);
        return add;
    }

    /// <summary>
    /// Gets the value for the given key or adds a new object by the given converter.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <typeparam name="TK"></typeparam>
    /// <param name="list"></param>
    /// <param name="key"></param>
    /// <param name="converting"></param>
    /// <returns></returns>
    public static T GetOrAdd<T, TK1, TK2, TK3, TK4, TS>(this IMappedCollection<T, TK1, TK2, TK3, TK4> list, TS source, Func<TS, TK1> keyAccessor1, Func<TS, TK2> keyAccessor2, Func<TS, TK3> keyAccessor3, Func<TS, TK4> keyAccessor4, Func<TS, TK1, TK2, TK3, TK4, T> converting)
        where TK1 : IComparable<TK1>
        where TK2 : IComparable<TK2>
        where TK3 : IComparable<TK3>
        where TK4 : IComparable<TK4>
    {
        // Same pattern with four keys computed up front and captured by the factory.
        TK1 key1 = keyAccessor1(source);
        TK2 key2 = keyAccessor2(source);
        TK3 key3 = keyAccessor3(source);
        TK4 key4 = keyAccessor4(source);
        list.TryAdd(key1, key2, key3, key4, (k1, k2, k3, k4) => converting(source, key1, key2, key3, key4), out T add);
        return add;
    }

    #endregion

    #endregion

    #endregion

    #region NamedObjectCollection

    /// <summary>
    /// Sorting uses the same ignoreCase choice that is passed to the collection, so the sort order
    /// matches the way names are compared there.
    /// </summary>
    public static NamedObjectCollection<T> NamedFor<T>(this IEnumerable<T> list, bool needSorting, bool ignoreCase)
        where T : INamed => new(needSorting ? list.OrderBy((x) => x.Name, ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal) : list, ignoreCase);

    #endregion
}
