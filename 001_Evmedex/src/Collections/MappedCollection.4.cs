/*
 * Keeps items in a list sorted by a single key and finds them through a binary-search Find shared
 * by the indexer and the add and remove methods. A miss reports where the key belongs, so inserts
 * keep the list ascending.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Evmedex.Collections
{
    internal sealed class MappedCollection<T, TK> : MappedCollection<T>, IMappedCollection<T, TK>
        where TK : System.IComparable<TK>
    {
        private readonly IComparer<TK> _Comparer;
        private readonly System.Func<T, TK> _KeyAccessor;
        private readonly System.Func<TK, T>? _Creator;

        public MappedCollection(IEnumerable<T> list, System.Func<T, TK> keyAccessor, IComparer<TK> comparer, System.Func<TK, T>? creator = default)
            : base(list)
        {
            _Comparer = comparer;
            _KeyAccessor = keyAccessor;
            _Creator = creator;
        }

        /// <summary>
        /// Reads the stored item's key and compares it with the target; a negative result means the
        /// stored item sorts before the target.
        /// </summary>
        private int Compare(int index, TK key)
        {
            var k = _KeyAccessor(_List[index]);
            return _Comparer.Compare(k, key);
        }

        /// <summary>
        /// Example: with keys [2, 5, 8] and target 6, index 1 holds 5, which is less than 6, so l =
        /// 2. Index 2 holds 8, which is greater, so r = 1. The search returns false with index 2,
        /// where 6 belongs.
        /// </summary>
        private bool Find(TK value, out int index)
        {
            int l = 0, r = _List.Count - 1;
            while (l <= r)
            {
                var c    = (l + r) >> 1;
                var diff = Compare(c, value);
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

        /// <summary>
        /// An item is located by its key alone, so two items with equal keys occupy the same
        /// position.
        /// </summary>
        protected override bool Find(T item, out int index) => Find(_KeyAccessor(item), out index);

        /// <summary>
        /// With a creator, a miss inserts the created item at the found slot, so a read can grow
        /// the list; without one it returns default.
        /// </summary>
        public T this[TK key]
        {
            get
            {
                if (Find(key, out var index))
                    return _List[index];
                if (_Creator is null)
                    return default!;
                var r = _Creator(key);
                _List.Insert(index, r);
                return r;
            }
        }

        public bool TryAdd(TK key, System.Func<TK, T> adding, [MaybeNullWhen(false)] out T result)
        {
            if (Find(key, out var index))
            {
                result = _List[index];
                return false;
            }

            result = adding(key);
            _List.Insert(index, result);
            return true;
        }

        /// <summary>
        /// Removal shifts later items down by one slot, which keeps the remaining list sorted.
        /// </summary>
        public bool TryRemove(TK key, [MaybeNullWhen(false)] out T item)
        {
            if (Find(key, out var index))
            {
                item = _List[index];
                _List.RemoveAt(index);
                return true;
            }

            item = default;
            return false;
        }
    }
}
