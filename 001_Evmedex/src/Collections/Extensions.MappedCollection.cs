using System.Diagnostics.CodeAnalysis;

namespace Evmedex.Collections;

public static partial class Extensions
{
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
}
