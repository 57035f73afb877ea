/*
 * Sorted-list collections keyed by one, two or three keys taken from each item through accessor
 * delegates and ordered lexicographically by the matching comparers. The abstract base owns the
 * list and implements add, update and remove on top of a Find that each keyed subclass supplies as
 * a binary search returning either the match or the insertion slot. The keyed subclasses add
 * key-based indexers, TryAdd and TryRemove, a Create factory that bulk-loads through ImportSafely
 * with a duplicate check, and, for two and three keys, Nest, which splits items into nested
 * collections one key level at a time.
 */
using System.Diagnostics.CodeAnalysis;

namespace Evmedex.Collections {
    /// <summary>
    /// Thrown by Add and ImportSafely when two items would share the same key.
    /// </summary>
    public class DuplicationException : Exception {
        public DuplicationException() : base() { }
    }

    internal abstract class MappedCollectionImpl<T> : IReadOnlyCollection<T> {
        protected readonly List<T> _List = [];

        protected MappedCollectionImpl() { }

        protected abstract bool Find(T item, out int index);

        /// <summary>
        /// Replaces the contents with list, keeping a claimed sort order when it holds and sorting
        /// otherwise, and throws DuplicationException on any equal neighbours. The old contents are
        /// cleared first, so a throw leaves the list holding the imported input rather than the
        /// previous items.
        /// </summary>
        protected void ImportSafely(IEnumerable<T> list, bool sorted, IComparer<T> comparer) {
            _List.Clear();
            _List.AddRange(list);
            if (_List.Count <= 1)
                return;
            if (sorted) {
                // Verifies the sorted claim: an equal pair throws at once, while the first
                // descending pair stops the check and falls back to sorting. Example: keys 1,3,2
                // break at 3>2 and are sorted to 1,2,3.
                for (int i = 0; i < _List.Count - 1; ++i) {
                    int ret = comparer.Compare(_List[i], _List[i + 1]);
                    if (ret == 0)
                        throw new DuplicationException();
                    if (ret > 0) {
                        sorted = false; break;
                    }
                }
            }
            if (!sorted) {
                _List.Sort(comparer);
                // After sorting, equal keys are always adjacent, so one pass over neighbours finds
                // any duplicate.
                for (int i = 0; i < _List.Count - 1; ++i) {
                    if (comparer.Compare(_List[i], _List[i + 1]) == 0)
                        throw new DuplicationException();
                }
            }
        }

        public int Count => _List.Count;

        /// <summary>
        /// Unlike AddOrUpdate and TryAdd, an existing key is an error here.
        /// </summary>
        public void Add(T item) {
            var contained = Find(item, out int index);
            if (contained)
                throw new DuplicationException();
            _List.Insert(index, item);
        }

        public void AddOrUpdate(T item) {
            var contained = Find(item, out int index);
            if (contained)
                _List[index] = item;
            else
                _List.Insert(index, item);
        }

        public bool TryAdd(T item) {
            var contained = Find(item, out int index);
            if (contained)
                return false;
            _List.Insert(index, item);
            return true;
        }

        public void Clear() {
            _List.Clear();
        }

        public IEnumerator<T> GetEnumerator() {
            return _List.GetEnumerator();
        }

        /// <summary>
        /// Does nothing when the key is absent; TryRemove reports that case instead.
        /// </summary>
        public void Remove(T item) {
            if (Find(item, out int index))
                _List.RemoveAt(index);
        }

        public bool TryRemove(T item) {
            if (Find(item, out int index)) {
                _List.RemoveAt(index);
                return true;
            }
            return false;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return _List.GetEnumerator();
        }
    }

    /// <summary>
    /// Single-key form: items are ordered by _Comparer applied to the key that _KeyAccessor
    /// extracts.
    /// </summary>
    internal sealed class MappedCollectionImpl<T, TK>(Func<T, TK> keyAccessor, IComparer<TK> comparer, Func<TK, T>? creator = null) : MappedCollectionImpl<T>, IMappedCollection<T, TK> where TK : IComparable<TK> {
        private readonly IComparer<TK> _Comparer = comparer;
        private readonly Func<T, TK> _KeyAccessor = keyAccessor;
        private readonly Func<TK, T>? _Creator = creator;

        /// <summary>
        /// Negative when the item at index sorts before key, which tells Find to move right.
        /// </summary>
        private int Compare(int index, TK key) {
            TK k = _KeyAccessor(_List[index]);
            return _Comparer.Compare(k, key);
        }

        /// <summary>
        /// Binary search returning the match, or on a miss the slot left where key belongs, so
        /// inserting there keeps the order.
        /// </summary>
        private bool Find(TK value, out int index) {
            int left = 0, right = _List.Count - 1;
            while (left <= right) {
                int middle = (left + right) >> 1;
                var comparer = Compare(middle, value);
                if (comparer == 0) {
                    index = middle;
                    return true;
                }
                if (comparer < 0)
                    left = middle + 1;
                else
                    right = middle - 1;
            }
            index = left;
            return false;
        }

        protected override bool Find(T item, out int index) {
            return Find(_KeyAccessor(item), out index);
        }

        /// <summary>
        /// A miss with a creator set inserts the created item, so reading the indexer can grow the
        /// collection; without a creator it returns default.
        /// </summary>
        public T this[TK key] {
            get {
                if (Find(key, out int index))
                    return _List[index];
                // The created item goes in at key's slot without its own key being checked, so the
                // creator must return an item whose key equals key.
                if (_Creator != null) {
                    T ret = _Creator(key);
                    _List.Insert(index, ret);
                    return ret;
                }
                return default!;
            }
        }

        /// <summary>
        /// Returns false with the existing item in result when key is present; otherwise adding's
        /// item is inserted at key's slot, under the same rule that its key must equal key.
        /// </summary>
        public bool TryAdd(TK key, Func<TK, T> adding, out T result) {
            bool contained = Find(key, out int index);
            if (contained) {
                result = _List[index];
                return false;
            }

            result = adding(key);
            _List.Insert(index, result);
            return true;
        }

        public bool TryRemove(TK key, [NotNullWhen(true)] out T? item) {
            if (Find(key, out int index)) {
                item = _List[index];
                _List.RemoveAt(index);
                return true;
            }
            item = default;
            return false;
        }

        /// <summary>
        /// The comparer from Comparer.Create must order items the same way Find does, or lookups on
        /// imported items can miss.
        /// </summary>
        public void ImportSafely(IEnumerable<T> list, bool sorted) {
            ImportSafely(list, sorted, Comparer.Create(_KeyAccessor, _Comparer));
        }

        /// <summary>
        /// Builds and fills a collection in one step; the creator is kept for later indexer misses.
        /// </summary>
        public static IMappedCollection<T, TK> Create(IEnumerable<T> list, bool sorted, Func<T, TK> keyAccessor, IComparer<TK> comparer, Func<TK, T>? creator = null) {
            MappedCollectionImpl<T, TK> ret = new(keyAccessor, comparer, creator);
            ret.ImportSafely(list, sorted);
            return ret;
        }
    }

    internal sealed class MappedCollectionImpl<T, TK1, TK2>(Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK1, TK2, T>? creator = null) : MappedCollectionImpl<T>, IMappedCollection<T, TK1, TK2> where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> {
        private readonly IComparer<TK1> _Comparer1 = comparer1;
        private readonly IComparer<TK2> _Comparer2 = comparer2;
        private readonly Func<T, TK1> _KeyAccessor1 = keyAccessor1;
        private readonly Func<T, TK2> _KeyAccessor2 = keyAccessor2;
        private readonly Func<TK1, TK2, T>? _Creator = creator;

        /// <summary>
        /// Lexicographic: the second key decides only when the first keys are equal. Example:
        /// (1,"b") against (1,"a") gives 0 on key1, then positive on key2, so the item sorts after.
        /// </summary>
        private int Compare(int index, TK1 key1, TK2 key2) {
            int ret = _Comparer1.Compare(_KeyAccessor1(_List[index]), key1);
            return ret == 0 ? _Comparer2.Compare(_KeyAccessor2(_List[index]), key2) : ret;
        }

        private bool Find(TK1 value1, TK2 value2, out int index) {
            int left = 0, right = _List.Count - 1;
            while (left <= right) {
                int middle = (left + right) >> 1;
                var comparer = Compare(middle, value1, value2);
                if (comparer == 0) {
                    index = middle;
                    return true;
                }
                if (comparer < 0)
                    left = middle + 1;
                else
                    right = middle - 1;
            }
            index = left;
            return false;
        }

        protected override bool Find(T item, out int index) {
            return Find(_KeyAccessor1(item), _KeyAccessor2(item), out index);
        }

        /// <summary>
        /// Same read-and-create behaviour as the single-key indexer, with the creator given both
        /// keys.
        /// </summary>
        public T this[TK1 key1, TK2 key2] {
            get {
                if (Find(key1, key2, out int index))
                    return _List[index];
                if (_Creator != null) {
                    T ret = _Creator(key1, key2);
                    _List.Insert(index, ret);
                    return ret;
                }
                return default!;
            }
        }

        public bool TryAdd(TK1 key1, TK2 key2, Func<TK1, TK2, T> adding, out T result) {
            bool contained = Find(key1, key2, out int index);
            if (contained) {
                result = _List[index];
                return false;
            }

            result = adding(key1, key2);
            _List.Insert(index, result);
            return true;
        }

        public bool TryRemove(TK1 key1, TK2 key2, [NotNullWhen(true)] out T? item) {
            if (Find(key1, key2, out var index)) {
                item = _List[index];
                _List.RemoveAt(index);
                return true;
            }
            item = default;
            return false;
        }

        public void ImportSafely(IEnumerable<T> list, bool sorted) {
            ImportSafely(list, sorted, Comparer.Create(_KeyAccessor1, _KeyAccessor2, _Comparer1, _Comparer2));
        }

        public static IMappedCollection<T, TK1, TK2> Create(IEnumerable<T> list, bool sorted, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK1, TK2, T>? creator = null) {
            MappedCollectionImpl<T, TK1, TK2> ret = new(keyAccessor1, keyAccessor2, comparer1, comparer2, creator);
            ret.ImportSafely(list, sorted);
            return ret;
        }

        /// <summary>
        /// Splits src into runs of consecutive items with equal first key; each run becomes an
        /// inner collection keyed by the second key, and the outer collection is keyed by the first
        /// key of each run's first item. Runs are cut only where neighbours differ, so src must
        /// group equal first keys together: a key that reappears later forms a second run with the
        /// same outer key, and the outer Create throws DuplicationException.
        /// </summary>
        internal static IMappedCollection<IMappedCollection<T, TK2>, TK1> Nest(IEnumerable<T> src, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, IComparer<TK1> comparer1, IComparer<TK2> comparer2) {
            List<IMappedCollection<T, TK2>> collections = [];
            List<T> temps = [];
            // Only read after the first item sets it, so its default never takes part in a
            // comparison.
            TK1 temp = default!;
            foreach (var item in src) {
                var key = keyAccessor1(item);
                // The first item of a run records its key; a differing key flushes the finished
                // run.
                if (temps.Count == 0)
                    temp = key;
                else if (comparer1.Compare(temp, key) != 0) {
                    // Runs are passed as unsorted, so each is sorted by its second key and
                    // duplicates within a run throw.
                    collections.Add(MappedCollectionImpl<T, TK2>.Create(temps, false, keyAccessor2, comparer2));
                    // Clearing is safe because ImportSafely copies the items into the new
                    // collection's own list.
                    temps.Clear();
                    temp = key;
                }
                temps.Add(item);
            }
            // Flushes the final run; an empty src yields an empty outer collection.
            if (temps.Any()) {
                collections.Add(MappedCollectionImpl<T, TK2>.Create(temps, false, keyAccessor2, comparer2));
            }
            // Every run holds at least one item, so First() always finds the outer key; the outer
            // list is sorted by it.
            return MappedCollectionImpl<IMappedCollection<T, TK2>, TK1>.Create(collections, false, x => keyAccessor1(x.First()), comparer1);
        }
    }

    internal sealed class MappedCollectionImpl<T, TK1, TK2, TK3>(Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, Func<T, TK3> keyAccessor3, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, Func<TK1, TK2, TK3, T>? creator = null) : MappedCollectionImpl<T>, IMappedCollection<T, TK1, TK2, TK3> where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> {
        private readonly IComparer<TK1> _Comparer1 = comparer1;
        private readonly IComparer<TK2> _Comparer2 = comparer2;
        private readonly IComparer<TK3> _Comparer3 = comparer3;
        private readonly Func<T, TK1> _KeyAccessor1 = keyAccessor1;
        private readonly Func<T, TK2> _KeyAccessor2 = keyAccessor2;
        private readonly Func<T, TK3> _KeyAccessor3 = keyAccessor3;
        private readonly Func<TK1, TK2, TK3, T>? _Creator = creator;

        /// <summary>
        /// Lexicographic over three keys: each later comparer decides only on a tie of all earlier
        /// ones.
        /// </summary>
        private int Compare(int index, TK1 key1, TK2 key2, TK3 key3) {
            int ret = _Comparer1.Compare(_KeyAccessor1(_List[index]), key1);
            if (ret == 0) {
                ret = _Comparer2.Compare(_KeyAccessor2(_List[index]), key2);
                if (ret == 0)
                    ret = _Comparer3.Compare(_KeyAccessor3(_List[index]), key3);
            }
            return ret;
        }

        private bool Find(TK1 value1, TK2 value2, TK3 value3, out int index) {
            int left = 0, right = _List.Count - 1;
            while (left <= right) {
                int middle = (left + right) >> 1;
                var comparer = Compare(middle, value1, value2, value3);
                if (comparer == 0) {
                    index = middle;
                    return true;
                }
                if (comparer < 0)
                    left = middle + 1;
                else
                    right = middle - 1;
            }
            index = left;
            return false;
        }

        protected override bool Find(T item, out int index) {
            return Find(_KeyAccessor1(item), _KeyAccessor2(item), _KeyAccessor3(item), out index);
        }

        /// <summary>
        /// As in the other indexers, a miss with a creator inserts the created item.
        /// </summary>
        public T this[TK1 key1, TK2 key2, TK3 key3] {
            get {
                if (Find(key1, key2, key3, out int index))
                    return _List[index];
                if (_Creator != null) {
                    T ret = _Creator(key1, key2, key3);
                    _List.Insert(index, ret);
                    return ret;
                }
                return default!;
            }
        }

        public bool TryAdd(TK1 key1, TK2 key2, TK3 key3, Func<TK1, TK2, TK3, T> adding, out T result) {
            bool contained = Find(key1, key2, key3, out int index);
            if (contained) {
                result = _List[index];
                return false;
            }

            result = adding(key1, key2, key3);
            _List.Insert(index, result);
            return true;
        }

        public bool TryRemove(TK1 key1, TK2 key2, TK3 key3, [NotNullWhen(true)] out T? item) {
            if (Find(key1, key2, key3, out var index)) {
                item = _List[index];
                _List.RemoveAt(index);
                return true;
            }
            item = default;
            return false;
        }

        public void ImportSafely(IEnumerable<T> list, bool sorted) {
            ImportSafely(list, sorted, Comparer.Create(_KeyAccessor1, _KeyAccessor2, _KeyAccessor3, _Comparer1, _Comparer2, _Comparer3));
        }

        public static IMappedCollection<T, TK1, TK2, TK3> Create(IEnumerable<T> list, bool sorted, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, Func<T, TK3> keyAccessor3, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, Func<TK1, TK2, TK3, T>? creator = null) {
            MappedCollectionImpl<T, TK1, TK2, TK3> ret = new(keyAccessor1, keyAccessor2, keyAccessor3, comparer1, comparer2, comparer3, creator);
            ret.ImportSafely(list, sorted);
            return ret;
        }

        /// <summary>
        /// Same grouping as the two-key Nest, one level higher: runs of equal first key are handed
        /// to the two-key Nest, which splits them again by the second key, giving a three-level
        /// collection.
        /// </summary>
        internal static IMappedCollection<IMappedCollection<IMappedCollection<T, TK3>, TK2>, TK1> Nest(IEnumerable<T> src, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, Func<T, TK3> keyAccessor3, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3) {
            List<IMappedCollection<IMappedCollection<T, TK3>, TK2>> collections = [];
            List<T> temps = [];
            TK1 temp = default!;
            foreach (var item in src) {
                var key = keyAccessor1(item);
                if (temps.Count == 0)
                    temp = key;
                else if (comparer1.Compare(temp, key) != 0) {
                    collections.Add(MappedCollectionImpl<T, TK2, TK3>.Nest(temps, keyAccessor2, keyAccessor3, comparer2, comparer3));
                    temps.Clear();
                    temp = key;
                }
                temps.Add(item);
            }
            if (temps.Any()) {
                collections.Add(MappedCollectionImpl<T, TK2, TK3>.Nest(temps, keyAccessor2, keyAccessor3, comparer2, comparer3));
            }
            // Each middle collection's first inner collection's first item supplies the outer key;
            // all of these are non-empty, so the chained First() calls cannot fail.
            return MappedCollectionImpl<IMappedCollection<IMappedCollection<T, TK3>, TK2>, TK1>.Create(collections, false, x => keyAccessor1(x.First().First()), comparer1);
        }
    }
}
