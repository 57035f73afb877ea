/*
 * Keeps items in a list sorted by three keys in order, locates them by binary search, and inserts
 * missing items at the position that keeps that order. The creating indexer, TryAdd and TryRemove
 * all rely on the same Find. Nest builds a three-level structure: it cuts the input into first-key
 * runs and hands each run to the two-key Nest, which cuts it again by the second key.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Evmedex.Collections
{
    internal sealed class MappedCollection<T, TK1, TK2, TK3> : MappedCollection<T>, IMappedCollection<T, TK1, TK2, TK3>
        where TK1 : System.IComparable<TK1>
        where TK2 : System.IComparable<TK2>
        where TK3 : System.IComparable<TK3>
    {
        private readonly IComparer<TK1> _Comparer1;
        private readonly IComparer<TK2> _Comparer2;
        private readonly IComparer<TK3> _Comparer3;
        private readonly System.Func<T, TK1> _KeyAccessor1;
        private readonly System.Func<T, TK2> _KeyAccessor2;
        private readonly System.Func<T, TK3> _KeyAccessor3;
        private readonly System.Func<TK1, TK2, TK3, T>? _Creator;

        public MappedCollection(IEnumerable<T> list, System.Func<T, TK1> keyAccessor1, System.Func<T, TK2> keyAccessor2, System.Func<T, TK3> keyAccessor3, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, System.Func<TK1, TK2, TK3, T>? creator = default)
            : base(list)
        {
            _Comparer1 = comparer1;
            _Comparer2 = comparer2;
            _Comparer3 = comparer3;
            _KeyAccessor1 = keyAccessor1;
            _KeyAccessor2 = keyAccessor2;
            _KeyAccessor3 = keyAccessor3;
            _Creator = creator;
        }

        /// <summary>
        /// Lexicographic comparison: key2 is consulted only when key1 ties, and key3 only when key2
        /// also ties. So (1, 2, 9) sorts before (1, 3, 0).
        /// </summary>
        private int Compare(int index, TK1 key1, TK2 key2, TK3 key3)
        {
            var diff = _Comparer1.Compare(_KeyAccessor1(_List[index]), key1);
            if (diff == 0)
            {
                diff = _Comparer2.Compare(_KeyAccessor2(_List[index]), key2);
                if (diff == 0)
                    diff = _Comparer3.Compare(_KeyAccessor3(_List[index]), key3);
            }

            return diff;
        }

        /// <summary>
        /// Needs _List ascending under Compare. On a miss, index is l: the first position holding a
        /// greater item, or Count when every item is smaller. With [(1, 1, 1), (2, 2, 2)] and
        /// target (3, 0, 0), both probes are smaller, l reaches 2, and the miss means an append.
        /// </summary>
        private bool Find(TK1 value1, TK2 value2, TK3 value3, out int index)
        {
            int l = 0, r = _List.Count - 1;
            while (l <= r)
            {
                var c    = (l + r) >> 1;
                var diff = Compare(c, value1, value2, value3);
                if (diff == 0)
                {
                    index = c;
                    return true;
                }

                if (diff < 0)
                    l = c + 1;
                else
                    r = c - 1;
            }

            index = l;
            return false;
        }

        protected override bool Find(T item, out int index)
        {
            return Find(_KeyAccessor1(item), _KeyAccessor2(item), _KeyAccessor3(item), out index);
        }

        /// <summary>
        /// Reading a missing triple with a creator inserts the created item; the list stays sorted
        /// only if that item's keys equal the requested ones.
        /// </summary>
        public T this[TK1 key1, TK2 key2, TK3 key3]
        {
            get
            {
                if (Find(key1, key2, key3, out var index))
                    return _List[index];
                if (_Creator is null)
                    return default!;
                var r = _Creator(key1, key2,key3);
                _List.Insert(index, r);
                return r;
            }
        }

        /// <summary>
        /// Calls adding only on a miss; on a hit it returns false together with the stored item.
        /// </summary>
        public bool TryAdd(TK1 key1, TK2 key2, TK3 key3, System.Func<TK1, TK2, TK3, T> adding, [MaybeNullWhen(false)] out T result)
        {
            if (Find(key1, key2, key3, out var index))
            {
                result = _List[index];
                return false;
            }

            result = adding(key1, key2, key3);
            _List.Insert(index, result);
            return true;
        }

        /// <summary>
        /// On a miss, item is default and the list is left unchanged.
        /// </summary>
        public bool TryRemove(TK1 key1, TK2 key2, TK3 key3, [MaybeNullWhen(false)] out T item)
        {
            if (Find(key1, key2, key3, out var index))
            {
                item = _List[index];
                _List.RemoveAt(index);
                return true;
            }

            item = default;
            return false;
        }

        /// <summary>
        /// Splits the input into runs like the two-key Nest, but nests each run again by the second
        /// and third keys. The input must be grouped by key1 and, within each run, by key2.
        /// </summary>
        internal static IMappedCollection<IMappedCollection<IMappedCollection<T, TK3>, TK2>, TK1> Nest(IEnumerable<T> src, System.Func<T, TK1> keyAccessor1, System.Func<T, TK2> keyAccessor2, System.Func<T, TK3> keyAccessor3, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
        {
            var result = new List<IMappedCollection<IMappedCollection<T, TK3>, TK2>>();
            var buffer = new List<T>();
            var prev = default(TK1)!;
            foreach (var item in src)
            {
                var key = keyAccessor1(item);
                if (buffer.Count == 0)
                {
                    prev = key!;
                }
                else if (comparer1.Compare(prev, key) != 0)
                {
                    // The flush happens before the differing item is buffered, so that item starts
                    // the next run.
                    result.Add(MappedCollection<T, TK2, TK3>.Nest(buffer, keyAccessor2, keyAccessor3, comparer2, comparer3));
                    buffer.Clear();
                    prev = key!;
                }

                buffer.Add(item);
            }

            if (buffer.Any())result.Add(MappedCollection<T, TK2, TK3>.Nest(buffer, keyAccessor2, keyAccessor3, comparer2, comparer3));

            // Both levels are non-empty by construction, so First().First() reaches an item of the
            // run and yields its key1.
            var col = new MappedCollection<IMappedCollection<IMappedCollection<T, TK3>, TK2>, TK1>(result, x => keyAccessor1(x.First().First()), comparer1);
            return col;
        }
    }
}
