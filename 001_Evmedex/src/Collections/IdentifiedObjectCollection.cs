/*
 * Keeps items in a list sorted ascending by Id, with unique Ids, so every lookup is a binary
 * search through Find. Find yields either the match or the insertion slot, and the add, update,
 * remove and indexer paths reuse that index so the order survives. Update merges a sorted batch,
 * reporting each insert, change and removal to an optional handler. Load and the internal
 * constructor copy items as given, so callers must already supply them sorted and unique.
 */
namespace Evmedex.Collections {
    public sealed class IdentifiedObjectCollection<T, TK> : IReadOnlyCollection<T> where T : IIdentified<TK> where TK : struct, IComparable<TK> {
        private readonly List<T> _List;

        public IdentifiedObjectCollection() {
            _List = [];
        }

        internal IdentifiedObjectCollection(IEnumerable<T>? source) {
            if (source != null) {
                _List = source.ToList();
            } else
                _List = [];
        }

        /// <summary>
        /// Binary search: on a hit index is the match, on a miss it is left, the slot where id
        /// belongs. Example: Ids 10,20,30 and id 25 narrow to left=2, so 25 would go before 30.
        /// </summary>
        private bool Find(TK id, out int index) {
            int left = 0, right = _List.Count - 1;
            while (left <= right) {
                int middle = (left + right) >> 1;
                int comparer = _List[middle].Id.CompareTo(id);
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

        public T? this[TK id] {
            get {
                if (Find(id, out int index))
                    return _List[index];
                return default;
            }
        }

        public void AddOrUpdate(T item) {
            if (_List.Count == 0) {
                _List.Add(item); return;
            }
            // Checks against both ends let items arriving in ascending or descending order skip
            // the binary search.
            if (item.Id.CompareTo(_List[0].Id) < 0) {
                _List.Insert(0, item); return;
            }
            if (item.Id.CompareTo(_List[^1].Id) > 0) {
                _List.Add(item); return;
            }
            bool isContained = Find(item.Id, out int index);
            if (isContained)
                _List[index] = item;
            else
                _List.Insert(index, item);
        }

        public bool TryUpdate(T item) {
            bool isContained = Find(item.Id, out int index);
            if (isContained) {
                _List[index] = item;
                return true;
            } else return false;
        }

        /// <summary>
        /// On a miss the creator's item is inserted at id's slot without its own Id being checked,
        /// so it must return an item whose Id equals id.
        /// </summary>
        public T GetOrAdd(TK id, Func<TK, T> creator) {
            bool isContained = Find(id, out int index);
            if (isContained)
                return _List[index];
            T item = creator(id);
            _List.Insert(index, item);
            return item;
        }

        public T GetAt(int index) {
            return _List[index];
        }

        public void Clear() {
            _List.Clear();
        }

        public bool Contains(TK id) {
            return Find(id, out _);
        }

        public bool Contains(T item) {
            return Find(item.Id, out _);
        }

        public void CopyTo(T[] array, int arrayIndex) {
            Array.Copy(_List.ToArray(), 0, array, arrayIndex, Count);
        }

        /// <summary>
        /// Refuses to merge into existing items; the incoming items are neither sorted nor checked
        /// for duplicates.
        /// </summary>
        public void Load(IEnumerable<T> source) {
            if (_List.Count == 0) {
                _List.AddRange(source);
                return;
            }
            throw new Exception("当前列表为非空，不能加载新的成员");
        }

        /// <summary>
        /// Upserts a source sorted ascending by Id and removes existing items absent from it for
        /// which predicator returns true. It walks source from its largest Id down, with index
        /// marking the lowest position not yet swept. Example: list 1,2,3,5, source 2,4, predicator
        /// always true: 4 is inserted and 5 removed, 2 is modified and 3 removed, then the final
        /// loop removes 1, leaving 2,4.
        /// </summary>
        public void Update(Func<T, bool> predicator, IEnumerable<T> source, IOperationHandler<T> handler) {
            var index = _List.Count;
            if (index == 0) {
                Load(source);
                // Source is enumerated a second time here, after Load has already read it.
                if (handler != null) {
                    foreach (var item in source)
                        handler.Operate(Operation.Inserted, item);
                }
                return;
            }
            foreach (var update in source.Reverse()) {
                var contained = Find(update.Id, out var offset);
                if (contained) {
                    _List[offset] = update;
                    handler?.Operate(Operation.Modified, update);
                } else {
                    _List.Insert(offset, update);
                    handler?.Operate(Operation.Inserted, update);
                    // The insert moved the leftovers above it up by one.
                    index++;
                }
                // Sweeps the existing items strictly between this update and the one handled
                // before it; none of them appear in source.
                while (index > offset + 1) {
                    index--;
                    if (predicator(_List[index])) {
                        handler?.Operate(Operation.Removed, _List[index]);
                        _List.RemoveAt(index);
                    }
                }
                index = offset;
            }
            // Items below the smallest update were never reached by the sweep above.
            while (index > 0) {
                index--;
                if (predicator(_List[index])) {
                    handler?.Operate(Operation.Removed, _List[index]);
                    _List.RemoveAt(index);
                }
            }
        }

        public int Count => _List.Count;
        public bool IsReadOnly => false;

        public bool Remove(TK id) {
            var contained = Find(id, out var index);
            if (contained) {
                _List.RemoveAt(index); return true;
            }

            return false;
        }

        public bool Remove(T item) {
            return Remove(item.Id);
        }

        public void RemoveAt(int index) {
            _List.RemoveAt(index);
        }

        public IEnumerator<T> GetEnumerator() {
            return _List.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
            return _List.GetEnumerator();
        }
    }
}
