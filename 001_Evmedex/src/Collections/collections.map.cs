/*
 * Keeps integer-keyed values in a list sorted ascending by key and answers lookups by binary
 * search over that list. Every constructor and Load sort their input once. After that, the indexer
 * setter inserts at the position Find reports, so the order holds without re-sorting, and the
 * enumerator yields pairs in key order.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Evmedex.Collections {

    public sealed class IntegerMap<T> : IReadOnlyCollection<KeyValuePair<int,T>> {
        readonly List<KeyValuePair<int, T>> _List;
        internal IntegerMap(IEnumerable<KeyValuePair<int,T>> list) {
            // OrderBy is a stable sort, so entries sharing a key keep their source order;
            // duplicate keys are not merged.
            _List = new List<KeyValuePair<int, T>>(list.OrderBy(kv => kv.Key));
        }

        public IntegerMap() {
            _List = new List<KeyValuePair<int, T>>();
        }

        public IntegerMap(IEnumerable<T> src, Func<T,int> keyGetter){
            _List = src.Select(t => new KeyValuePair<int,T>(keyGetter(t),t)).OrderBy(kv => kv.Key).ToList();
        }

        public void Load<S>(IEnumerable<S> src, Func<S,int> keyGetter, Func<S,T> valueGetter) {
            // Only an empty map may be loaded, because AddRange appends and would break the sort
            // order against existing entries.
            if(_List.Count == 0){
                _List.AddRange(src.Select(s => new KeyValuePair<int,T>(keyGetter(s),valueGetter(s))).OrderBy(kv => kv.Key));
            }else{
                throw new ArgumentException("Load方法仅适用于当前项列表为空映射表");
            }
        }

        bool Find(int key, out int index) {
            int min = 0, max = _List.Count - 1;
            while(min <= max) {
                int mid = (min + max) >> 1;
                int result = _List[mid].Key.CompareTo(key);
                if(result == 0) {
                    index = mid;
                    return true;
                }
                if(result < 0)
                    min = mid + 1;
                else
                    max = mid - 1;
            }
            // On a miss, min is the insertion point: for keys 2,5,9 and key 6, mid 1 (5<6) sets
            // min to 2, then mid 2 (9>6) sets max to 1, so index is 2.
            index = min;
            return false;
        }

        public int Count => _List.Count;

        public IEnumerable<int> Keys => _List.Select(kv => kv.Key);

        public IEnumerable<T> Values => _List.Select(kv => kv.Value);

        public bool Contains(int key) => Find(key, out var index);

        public T this[int key] {
            get => Find(key, out int index) ? _List[index].Value : default;
            set {
                // A null value deletes the key instead of storing it; a null for a missing key
                // changes nothing.
                if(value is object)
                { 
                    if(Find(key, out int index))
                        _List[index] = new KeyValuePair<int, T>(key, value);
                    else
                        _List.Insert(index, new KeyValuePair<int, T>(key, value));
                }
                else {
                    if(Find(key,out int index)) {
                        _List.RemoveAt(index);
                    }
                }
            }
        }

        public void Clear() {
            _List.Clear();
        }

        public IEnumerator<KeyValuePair<int,T>> GetEnumerator() => _List.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => _List.GetEnumerator();

    }

}
