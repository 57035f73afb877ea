/*
 * Keeps items in a list sorted by two keys, first key and then second, and finds them by binary
 * search over that list. The indexer, TryAdd and TryRemove all go through Find. On a hit Find
 * gives the matching position; on a miss it gives the position where the pair belongs, so inserts
 * keep the order. Nest instead splits an input already arranged in first-key runs into one inner
 * single-key collection per run.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace Evmedex.Collections
{
    internal sealed class MappedCollection<T, TK1, TK2> : MappedCollection<T>, IMappedCollection<T, TK1, TK2>
        where TK1 : System.IComparable<TK1>
        where TK2 : System.IComparable<TK2>
    {
        private readonly IComparer<TK1> _Comparer1;
        private readonly IComparer<TK2> _Comparer2;
        private readonly System.Func<T, TK1> _KeyAccessor1;
        private readonly System.Func<T, TK2> _KeyAccessor2;
        private readonly System.Func<TK1, TK2, T>? _Creator;

        public MappedCollection(IEnumerable<T> list, System.Func<T, TK1> keyAccessor1, System.Func<T, TK2> keyAccessor2, IComparer<TK1> comparer1, IComparer<TK2> comparer2, System.Func<TK1, TK2, T>? creator = default)
            : base(list)
        {
            _Comparer1 = comparer1;
            _Comparer2 = comparer2;
            _KeyAccessor1 = keyAccessor1;
            _KeyAccessor2 = keyAccessor2;
            _Creator = creator;
        }

        /// <summary>
        /// Compares the stored item at index with the pair lexicographically: the second key
        /// decides only when the first keys tie. So (1, c) sorts after (1, a) and before (2, a).
        /// </summary>
        private int Compare(int index, TK1 key1, TK2 key2)
        {
            var diff = _Comparer1.Compare(_KeyAccessor1(_List[index]), key1);
            if (diff == 0)
                return _Comparer2.Compare(_KeyAccessor2(_List[index]), key2);
            return diff;
        }

        /// <summary>
        /// Binary search that assumes _List is ascending under Compare. On a miss, l ends as the
        /// insertion point. Searching (1, b) in [(1, a), (1, c), (2, b)] checks index 1 (greater,
        /// so r = 0), then index 0 (smaller, so l = 1), and returns false with index 1.
        /// </summary>
        private bool Find(TK1 value1, TK2 value2, out int index)
        {
            int l = 0, r = _List.Count - 1;
            while (l <= r)
            {
                var c    = (l + r) >> 1;
                var diff = Compare(c, value1, value2);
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

        protected override bool Find(T item, out int index) => Find(_KeyAccessor1(item), _KeyAccessor2(item), out index);

        /// <summary>
        /// With a creator, a miss inserts the created item at the found position, so a read can
        /// grow the list; the order holds only if that item carries key1 and key2. Without a
        /// creator, a miss returns default and changes nothing.
        /// </summary>
        public T this[TK1 key1, TK2 key2]
        {
            get
            {
                if (Find(key1, key2, out var index))
                    return _List[index];
                if (_Creator is null)
                    return default!;
                var r = _Creator(key1, key2);
                _List.Insert(index, r);
                return r;
            }
        }

        /// <summary>
        /// When the pair is already present, this returns false with the stored item, and adding is
        /// not called.
        /// </summary>
        public bool TryAdd(TK1 key1, TK2 key2, System.Func<TK1, TK2, T> adding, [MaybeNullWhen(false)] out T result)
        {
            if (Find(key1, key2, out var index))
            {
                result = _List[index];
                return false;
            }

            result = adding(key1, key2);
            _List.Insert(index, result);
            return true;
        }

        public bool TryRemove(TK1 key1, TK2 key2, [MaybeNullWhen(false)] out T item)
        {
            if (Find(key1, key2, out var index))
            {
                item = _List[index];
                _List.RemoveAt(index);
                return true;
            }

            item = default;
            return false;
        }

        /// <summary>
        /// Collects consecutive items with an equal first key, as judged by comparer1, into inner
        /// collections keyed by the second key. The input must arrive grouped by the first key:
        /// keys 1, 1, 2 give two inner collections, while 1, 2, 1 give three, two of them for key
        /// 1.
        /// </summary>
        internal static IMappedCollection<IMappedCollection<T, TK2>, TK1> Nest(IEnumerable<T> src, System.Func<T, TK1> keyAccessor1, System.Func<T, TK2> keyAccessor2, IComparer<TK1> comparer1, IComparer<TK2> comparer2)
        {
            var result = new List<IMappedCollection<T, TK2>>();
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
                    result.Add(new MappedCollection<T, TK2>(buffer, keyAccessor2, comparer2));
                    buffer.Clear();
                    prev = key!;
                }

                buffer.Add(item);
            }

            // Flushes the final run; an empty source leaves result empty and yields an empty outer
            // collection.
            if (buffer.Any())result.Add(new MappedCollection<T, TK2>(buffer, keyAccessor2, comparer2));

            // Every inner collection holds at least one item, so First() is defined on it and
            // supplies the outer key.
            var col = new MappedCollection<IMappedCollection<T, TK2>, TK1>(result, x => keyAccessor1(x.First()), comparer1);
            return col;
        }
    }
}
