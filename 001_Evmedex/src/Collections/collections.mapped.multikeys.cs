/*
 * Holds items in one list ordered by four keys, first to fourth, and finds them by binary search
 * on that combined order. Compare defines the order, and Find uses it to return either the match
 * or the insertion point. The indexer, TryAdd and TryRemove use that point to read, insert or
 * delete while keeping the list sorted. Nest builds a tree instead, splitting the source into runs
 * by the first key and recursing with the remaining three keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Collections {

    sealed class MappedCollection<T, TK1, TK2, TK3, TK4> : MappedCollection<T>, IMappedCollection<T, TK1, TK2, TK3, TK4> where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4> {
        readonly IComparer<TK1> _Comparer1;
        readonly IComparer<TK2> _Comparer2;
        readonly IComparer<TK3> _Comparer3;
        readonly IComparer<TK4> _Comparer4;
        readonly Func<T, TK1> _KeyAccessor1;
        readonly Func<T, TK2> _KeyAccessor2;
        readonly Func<T, TK3> _KeyAccessor3;
        readonly Func<T, TK4> _KeyAccessor4;
        /// <summary>
        /// Optional factory the indexer uses to create and insert an item for absent keys; when it
        /// is null, the indexer only reads.
        /// </summary>
        readonly Func<TK1, TK2, TK3, TK4, T> _Creator;

        public MappedCollection(IEnumerable<T> list, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, Func<T, TK3> keyAccessor3, Func<T, TK4> keyAccessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4, Func<TK1, TK2, TK3, TK4, T> creator = null) :
            base(list) {
            _Comparer1 = comparer1;
            _Comparer2 = comparer2;
            _Comparer3 = comparer3;
            _Comparer4 = comparer4;
            _KeyAccessor1 = keyAccessor1;
            _KeyAccessor2 = keyAccessor2;
            _KeyAccessor3 = keyAccessor3;
            _KeyAccessor4 = keyAccessor4;
            _Creator = creator;
        }

        /// <summary>
        /// Compares the item at index with the keys lexicographically: the second key is consulted
        /// only when the first ties, and so on, giving a negative result when the stored item sorts
        /// before the keys.
        /// </summary>
        int Compare(int index, TK1 key1, TK2 key2, TK3 key3, TK4 key4) {
            var diff = _Comparer1.Compare(_KeyAccessor1(_List[index]), key1);
            if (diff == 0) {
                diff = _Comparer2.Compare(_KeyAccessor2(_List[index]), key2);
                if (diff == 0) {
                    diff = _Comparer3.Compare(_KeyAccessor3(_List[index]), key3);
                    if (diff == 0) {
                        diff = _Comparer4.Compare(_KeyAccessor4(_List[index]), key4);
                    }
                }
            }
            return diff;
        }

        bool Find(TK1 value1, TK2 value2, TK3 value3, TK4 value4, out int index) {
            var min = 0;
            var max = _List.Count - 1;
            while (min <= max) {
                var mid = (min + max) >> 1;
                var result = Compare(mid, value1, value2, value3, value4);
                if (result == 0) {
                    index = mid;
                    return true;
                }
                if (result < 0)
                    min = mid + 1;
                else
                    max = mid - 1;
            }
            // On a miss, min is where the keys belong, so Insert at this index keeps the order;
            // with an empty list it is 0.
            index = min;
            return false;
        }

        /// <summary>
        /// Lets the base class locate an item by extracting its four keys and searching on them.
        /// </summary>
        protected override bool Find(T item, out int index) => Find(_KeyAccessor1(item), _KeyAccessor2(item), _KeyAccessor3(item), _KeyAccessor4(item), out index);

        public T this[TK1 key1, TK2 key2, TK3 key3, TK4 key4] {
            get {
                if (Find(key1, key2, key3, key4, out var index))
                    return _List[index];
                // A miss with a creator makes the getter change the list, so reading an absent key
                // adds that key.
                if (_Creator is object) {
                    var item = _Creator(key1, key2, key3, key4);
                    _List.Insert(index, item);
                    return item;
                }
                return default;
            }
        }

        public bool TryAdd(TK1 key1, TK2 key2, TK3 key3, TK4 key4, Func<TK1, TK2, TK3, TK4, T> adding, out T result) {
            if (Find(key1, key2, key3, key4, out var index)) {
                result = _List[index];
                // The existing item wins: adding is not called, and false tells the caller nothing
                // was inserted.
                return false;
            }
            result = adding(key1, key2, key3, key4);
            _List.Insert(index, result);
            return true;
        }

        public bool TryRemove(TK1 key1, TK2 key2, TK3 key3, TK4 key4, out T item) {
            if (Find(key1, key2, key3, key4, out var index)) {
                item = _List[index];
                _List.RemoveAt(index);
                return true;
            }
            item = default;
            return false;
        }

        internal static IMappedCollection<IMappedCollection<IMappedCollection<IMappedCollection<T, TK4>, TK3>, TK2>, TK1> Nest(IEnumerable<T> src, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, Func<T, TK3> keyAccessor3, Func<T, TK4> keyAccessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4) {
            var list = new List<IMappedCollection<IMappedCollection<IMappedCollection<T, TK4>, TK3>, TK2>>();
            var buf = new List<T>();
            var key = default(TK1);
            foreach (var item in src) {
                var itemKey = keyAccessor1(item);
                // The first item of each run fixes the run's key, and a new run starts only when
                // the next key differs under comparer1, so runs follow source order.
                if (buf.Count == 0) {
                    key = itemKey;
                }
                else {
                    if (comparer1.Compare(key, itemKey) != 0) {
                        list.Add(MappedCollection<T, TK2, TK3, TK4>.Nest(buf, keyAccessor2, keyAccessor3, keyAccessor4, comparer2, comparer3, comparer4));
                        buf.Clear();
                        key = itemKey;
                    }

                }
                buf.Add(item);
            }
            // Flushes the final run, which the loop leaves in buf; an empty source yields an empty
            // outer collection.
            if (buf.Any()) {
                list.Add(MappedCollection<T, TK2, TK3, TK4>.Nest(buf, keyAccessor2, keyAccessor3, keyAccessor4, comparer2, comparer3, comparer4));
            }
            // Each group holds at least one item, so a group's key is the first key of its first
            // leaf item, reached through three First calls.
            var result = new MappedCollection<IMappedCollection<IMappedCollection<IMappedCollection<T, TK4>, TK3>, TK2>, TK1>(list, x => keyAccessor1(x.First().First().First()), comparer1);
            return result;
        }
    }
}
