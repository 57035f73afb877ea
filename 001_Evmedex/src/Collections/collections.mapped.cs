/*
 * Builds key-indexed collections from a sequence and then queries or extends them by one to four
 * keys. MapBy returns a flat collection searched by the combined keys, while NestBy returns a tree
 * of collections with one level per key. Both fall back to Comparer.Create when no comparer is
 * given, and unless sorted is true they reorder the source first, because the collections
 * binary-search their backing list. GetOrAdd, TryGet and For wrap each collection's TryAdd and
 * indexer so callers can pass keys or a source object directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Collections {

    public static class MappedCollectionExtension {

        /// <summary>
        /// Pass sorted as true only when src is already ordered by keyAccessor under the same
        /// comparer; the collection keeps the list in the order given, so its binary search would
        /// otherwise miss items.
        /// </summary>
        public static IMappedCollection<T, TK> MapBy<T, TK>(this IEnumerable<T> src, Func<T, TK> keyAccessor, bool sorted = true, IComparer<TK> comparer = null) where TK : IComparable<TK> {
            var c = comparer ?? Comparer.Create<TK>();
            if (sorted)
                return new MappedCollection<T, TK>(src, keyAccessor, c);
            // This is the standard stable OrderBy with the resolved comparer, so items with equal
            // keys stay in source order.
            return new MappedCollection<T, TK>(src.OrderBy(keyAccessor, c), keyAccessor, c);
        }

        /// <summary>
        /// With several keys, the binary search expects items ordered by the first key, with ties
        /// broken by the second, each under its own comparer; pass sorted as true only for a source
        /// already in that order.
        /// </summary>
        public static IMappedCollection<T, TK1, TK2> MapBy<T, TK1, TK2>(this IEnumerable<T> src, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, bool sorted = true, IComparer<TK1> comparer1 = null, IComparer<TK2> comparer2 = null) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> {
            var c1 = comparer1 ?? Comparer.Create<TK1>();
            var c2 = comparer2 ?? Comparer.Create<TK2>();
            var cmp = Comparer.Create(keyAccessor1, keyAccessor2, c1, c2);
            // With sorted true the source is passed in unchanged, so its order must already agree
            // with c1 and then c2.
            if (sorted)
                return new MappedCollection<T, TK1, TK2>(src, keyAccessor1, keyAccessor2, c1, c2);
            return new MappedCollection<T, TK1, TK2>(src.OrderBy(keyAccessor1, keyAccessor2, c1, c2), keyAccessor1, keyAccessor2, c1, c2);
        }

        /// <summary>
        /// Nest groups consecutive items with equal first keys, so an unsorted source with keys A,
        /// B, A would give two separate A groups; the OrderBy branch prevents that. The result is
        /// keyed by TK1, and each entry is itself a collection keyed by TK2.
        /// </summary>
        public static IMappedCollection<IMappedCollection<T, TK2>, TK1> NestBy<T, TK1, TK2>(this IEnumerable<T> src, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, bool sorted = true, IComparer<TK1> comparer1 = null, IComparer<TK2> comparer2 = null) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> {
            var c1 = comparer1 ?? Comparer.Create<TK1>();
            var c2 = comparer2 ?? Comparer.Create<TK2>();
            var cmp = Comparer.Create(keyAccessor1, keyAccessor2, c1, c2);
            if (sorted)
                return MappedCollection<T, TK1, TK2>.Nest(src, keyAccessor1, keyAccessor2, c1, c2);
            return MappedCollection<T, TK1, TK2>.Nest(src.OrderBy(keyAccessor1, keyAccessor2, c1, c2), keyAccessor1, keyAccessor2, c1, c2);
        }

        public static IMappedCollection<T, TK1, TK2, TK3> MapBy<T, TK1, TK2, TK3>(this IEnumerable<T> src, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, Func<T, TK3> keyAccessor3, bool sorted = true, IComparer<TK1> comparer1 = null, IComparer<TK2> comparer2 = null, IComparer<TK3> comparer3 = null) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> {
            var c1 = comparer1 ?? Comparer.Create<TK1>();
            var c2 = comparer2 ?? Comparer.Create<TK2>();
            var c3 = comparer3 ?? Comparer.Create<TK3>();
            var cmp = Comparer.Create(keyAccessor1, keyAccessor2, keyAccessor3, c1, c2, c3);
            if (sorted)
                return new MappedCollection<T, TK1, TK2, TK3>(src, keyAccessor1, keyAccessor2, keyAccessor3, c1, c2, c3);
            return new MappedCollection<T, TK1, TK2, TK3>(src.OrderBy(keyAccessor1, keyAccessor2, keyAccessor3, c1, c2, c3), keyAccessor1, keyAccessor2, keyAccessor3, c1, c2, c3);
        }

        /// <summary>
        /// Each extra key adds one nesting level: the outer collection is keyed by TK1, its values
        /// by TK2, and the innermost by TK3 holding the items.
        /// </summary>
        public static IMappedCollection<IMappedCollection<IMappedCollection<T, TK3>, TK2>, TK1> NestBy<T, TK1, TK2, TK3>(this IEnumerable<T> src, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, Func<T, TK3> keyAccessor3, bool sorted = true, IComparer<TK1> comparer1 = null, IComparer<TK2> comparer2 = null, IComparer<TK3> comparer3 = null) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> {
            var c1 = comparer1 ?? Comparer.Create<TK1>();
            var c2 = comparer2 ?? Comparer.Create<TK2>();
            var c3 = comparer3 ?? Comparer.Create<TK3>();
            var cmp = Comparer.Create(keyAccessor1, keyAccessor2, keyAccessor3, c1, c2, c3);
            if (sorted)
                return MappedCollection<T, TK1, TK2, TK3>.Nest(src, keyAccessor1, keyAccessor2, keyAccessor3, c1, c2, c3);
            return MappedCollection<T, TK1, TK2, TK3>.Nest(src.OrderBy(keyAccessor1, keyAccessor2, keyAccessor3, c1, c2, c3), keyAccessor1, keyAccessor2, keyAccessor3, c1, c2, c3);
        }

        public static IMappedCollection<T, TK1, TK2, TK3, TK4> MapBy<T, TK1, TK2, TK3, TK4>(this IEnumerable<T> src, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, Func<T, TK3> keyAccessor3, Func<T, TK4> keyAccessor4, bool sorted = true, IComparer<TK1> comparer1 = null, IComparer<TK2> comparer2 = null, IComparer<TK3> comparer3 = null, IComparer<TK4> comparer4 = null) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4> {
            var c1 = comparer1 ?? Comparer.Create<TK1>();
            var c2 = comparer2 ?? Comparer.Create<TK2>();
            var c3 = comparer3 ?? Comparer.Create<TK3>();
            var c4 = comparer4 ?? Comparer.Create<TK4>();
            var cmp = Comparer.Create(keyAccessor1, keyAccessor2, keyAccessor3, keyAccessor4, c1, c2, c3, c4);
            if (sorted)
                return new MappedCollection<T, TK1, TK2, TK3, TK4>(src, keyAccessor1, keyAccessor2, keyAccessor3, keyAccessor4, c1, c2, c3, c4);
            return new MappedCollection<T, TK1, TK2, TK3, TK4>(src.OrderBy(keyAccessor1, keyAccessor2, keyAccessor3, keyAccessor4, c1, c2, c3, c4), keyAccessor1, keyAccessor2, keyAccessor3, keyAccessor4, c1, c2, c3, c4);
        }

        /// <summary>
        /// Built by MappedCollection&lt;T,TK1,TK2,TK3,TK4&gt;.Nest, which splits the source into
        /// runs by TK1 and recurses on each run with the remaining three keys.
        /// </summary>
        public static IMappedCollection<IMappedCollection<IMappedCollection<IMappedCollection<T, TK4>, TK3>, TK2>, TK1> NestBy<T, TK1, TK2, TK3, TK4>(this IEnumerable<T> src, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, Func<T, TK3> keyAccessor3, Func<T, TK4> keyAccessor4, bool sorted = true, IComparer<TK1> comparer1 = null, IComparer<TK2> comparer2 = null, IComparer<TK3> comparer3 = null, IComparer<TK4> comparer4 = null) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4> {
            var c1 = comparer1 ?? Comparer.Create<TK1>();
            var c2 = comparer2 ?? Comparer.Create<TK2>();
            var c3 = comparer3 ?? Comparer.Create<TK3>();
            var c4 = comparer4 ?? Comparer.Create<TK4>();
            var cmp = Comparer.Create(keyAccessor1, keyAccessor2, keyAccessor3, keyAccessor4, c1, c2, c3, c4);
            if (sorted)
                return MappedCollection<T, TK1, TK2, TK3, TK4>.Nest(src, keyAccessor1, keyAccessor2, keyAccessor3, keyAccessor4, c1, c2, c3, c4);
            return MappedCollection<T, TK1, TK2, TK3, TK4>.Nest(src.OrderBy(keyAccessor1, keyAccessor2, keyAccessor3, keyAccessor4, c1, c2, c3, c4), keyAccessor1, keyAccessor2, keyAccessor3, keyAccessor4, c1, c2, c3, c4);
        }

        /// <summary>
        /// Returns the item stored under the key derived from source, creating it with converting
        /// only when the key is absent. The lambda ignores the key TryAdd passes in and reuses the
        /// captured one. The bool from TryAdd is dropped, so the caller cannot tell a found item
        /// from a created one.
        /// </summary>
        public static T GetOrAdd<T, TK, TS>(this IMappedCollection<T, TK> list, TS source, Func<TS, TK> keyAccessor, Func<TS, TK, T> converting) where TK : IComparable<TK> {
            // The key is computed once up front, so keyAccessor runs a single time even when
            // converting is also called.
            var key = keyAccessor(source);
            list.TryAdd(key, k => converting(source, key), out var result);
            return result;
        }

        /// <summary>
        /// Both keys come from source before TryAdd runs, and converting receives them along with
        /// source, so it can build the item without recomputing them.
        /// </summary>
        public static T GetOrAdd<T, TK1, TK2, TS>(this IMappedCollection<T, TK1, TK2> list, TS source, Func<TS, TK1> keyAccessor1, Func<TS, TK2> keyAccessor2, Func<TS, TK1, TK2, T> converting) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> {
            var key1 = keyAccessor1(source);
            var key2 = keyAccessor2(source);
            list.TryAdd(key1, key2, (k1, k2) => converting(source, key1, key2), out var result);
            return result;
        }

        public static T GetOrAdd<T, TK1, TK2, TK3, TS>(this IMappedCollection<T, TK1, TK2, TK3> list, TS source, Func<TS, TK1> keyAccessor1, Func<TS, TK2> keyAccessor2, Func<TS, TK3> keyAccessor3, Func<TS, TK1, TK2, TK3, T> converting) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> {
            var key1 = keyAccessor1(source);
            var key2 = keyAccessor2(source);
            var key3 = keyAccessor3(source);
            list.TryAdd(key1, key2, key3, (k1, k2, k3) => converting(source, key1, key2, key3), out var result);
            return result;
        }

        /// <summary>
        /// Four-key form of the same pattern: the four-key collection's TryAdd inserts a new item
        /// at the binary-search position, keeping the list ordered.
        /// </summary>
        public static T GetOrAdd<T, TK1, TK2, TK3, TK4, TS>(this IMappedCollection<T, TK1, TK2, TK3, TK4> list, TS source, Func<TS, TK1> keyAccessor1, Func<TS, TK2> keyAccessor2, Func<TS, TK3> keyAccessor3, Func<TS, TK4> keyAccessor4, Func<TS, TK1, TK2, TK3, TK4, T> converting) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4> {
            var key1 = keyAccessor1(source);
            var key2 = keyAccessor2(source);
            var key3 = keyAccessor3(source);
            var key4 = keyAccessor4(source);
            list.TryAdd(key1, key2, key3, key4, (k1, k2, k3, k4) => converting(source, key1, key2, key3, key4), out var result);
            return result;
        }

        /// <summary>
        /// The lookup succeeds when the indexer returns a non-null item, so a stored null reads as
        /// missing.
        /// </summary>
        public static bool TryGet<T, TK>(this IMappedCollection<T, TK> list, TK key, out T result) where TK : IComparable<TK> {
            result = list[key];
            return result != null;
        }

        public static bool TryGet<T, TK1, TK2>(this IMappedCollection<T, TK1, TK2> list, TK1 key1, TK2 key2, out T result) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> {
            result = list[key1, key2];
            return result != null;
        }

        public static bool TryGet<T, TK1, TK2, TK3>(this IMappedCollection<T, TK1, TK2, TK3> list, TK1 key1, TK2 key2, TK3 key3, out T result) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> {
            result = list[key1, key2, key3];
            return result != null;
        }

        /// <summary>
        /// When the four-key collection has a creator, its indexer creates and inserts an item on a
        /// miss, so in that case this returns true and the collection grows.
        /// </summary>
        public static bool TryGet<T, TK1, TK2, TK3, TK4>(this IMappedCollection<T, TK1, TK2, TK3, TK4> list, TK1 key1, TK2 key2, TK3 key3, TK4 key4, out T result) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4> {
            result = list[key1, key2, key3, key4];
            return result != null;
        }

        /// <summary>
        /// Dispatches on the indexer result: foundAction gets the item, or notFoundAction gets the
        /// key that missed, and the return value tells which one ran.
        /// </summary>
        public static bool For<T, TK>(this IMappedCollection<T, TK> list, TK key, Action<T> foundAction, Action<TK> notFoundAction) where TK : IComparable<TK> {
            var result = list[key];
            if (result != null) {
                foundAction(result);
                return true;
            }
            // notFoundAction receives the searched key rather than a created item, so it can log
            // the miss or build an item outside the collection.
            notFoundAction(key);
            return false;
        }

        public static bool For<T, TK1, TK2>(this IMappedCollection<T, TK1, TK2> list, TK1 key1, TK2 key2, Action<T> foundAction, Action<TK1, TK2> notFoundAction) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> {
            var result = list[key1, key2];
            if (result != null) {
                foundAction(result);
                return true;
            }
            notFoundAction(key1, key2);
            return false;
        }

        public static bool For<T, TK1, TK2, TK3>(this IMappedCollection<T, TK1, TK2, TK3> list, TK1 key1, TK2 key2, TK3 key3, Action<T> foundAction, Action<TK1, TK2, TK3> notFoundAction) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> {
            var result = list[key1, key2, key3];
            if (result != null) {
                foundAction(result);
                return true;
            }
            notFoundAction(key1, key2, key3);
            return false;
        }

        /// <summary>
        /// Neither action is null-checked here, so both must be supplied even if only one is
        /// expected to run.
        /// </summary>
        public static bool For<T, TK1, TK2, TK3, TK4>(this IMappedCollection<T, TK1, TK2, TK3, TK4> list, TK1 key1, TK2 key2, TK3 key3, TK4 key4, Action<T> foundAction, Action<TK1, TK2, TK3, TK4> notFoundAction) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4> {
            var result = list[key1, key2, key3, key4];
            if (result != null) {
                foundAction(result);
                return true;
            }
            notFoundAction(key1, key2, key3, key4);
            return false;
        }

    }
}
