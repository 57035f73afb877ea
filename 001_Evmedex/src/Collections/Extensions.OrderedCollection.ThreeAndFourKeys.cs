/*
 * Keeps entities in one list sorted by a tuple of three or four keys, each key read from the
 * entity by its own delegate and ordered by its own comparer. Every lookup, insert and removal
 * runs the binary search in Find, which compares keys lexicographically through Compare and yields
 * either the match or the insertion point. A key tuple is held at most once, and enumeration
 * returns entities in key order.
 */
using System.Collections;

namespace Evmedex.Collections;

public static partial class Extensions
{
    private sealed partial class OrderedCollection<TE, TK1, TK2, TK3> : ICollection<TE, TK1, TK2, TK3>
    {
        /// <summary>
        /// Returns the sign of the stored entity's keys against the given ones. The first key
        /// decides, and later keys break ties only when all earlier ones are equal, so (1, 9, 9)
        /// sorts before (2, 0, 0).
        /// </summary>
        private int Compare(int index, TK1 v1, TK2 v2, TK3 v3)
        {
            var i = _List[index];
            var k = _Comparer1.Compare(_Eval1(i), v1);
            if (k != 0)
                return k;
            k = _Comparer2.Compare(_Eval2(i), v2);
            if (k != 0)
                return k;
            return _Comparer3.Compare(_Eval3(i), v3);
        }

        /// <summary>
        /// Binary search over the sorted list. On a miss, l ends at the first element greater than
        /// the keys, which is the insertion point that keeps order: searching first key 4 in [1, 3,
        /// 5] goes i=1 (3&lt;4, l=2), then i=2 (5&gt;4, u=1), giving index 2.
        /// </summary>
        private bool Find(TK1 v1, TK2 v2, TK3 v3, out int index)
        {
            var l = 0;
            var u = _List.Count - 1;
            while (l <= u)
            {
                var i = (l + u) >> 1;
                var k = Compare(i, v1, v2, v3);
                if (k == 0)
                {
                    index = i;
                    return true;
                }

                // A negative result means the element at i sorts before the keys, so a match can
                // lie only to its right.
                if (k < 0)
                {
                    l = i + 1;
                    continue;
                }

                u = i - 1;
            }

            index = l;
            return false;
        }

        public int Count => _List.Count;

        public bool IsReadOnly => false;
        
        public bool IsEmpty => _List.Count == 0;

        /// <summary>
        /// Read-only lookup that returns default when the tuple is absent; unlike TryGet, it never
        /// creates an entity.
        /// </summary>
        public TE? this[TK1 key1, TK2 key2, TK3 key3]
        {
            get => Find(key1, key2, key3, out var index) ? _List[index] : default;
        }

        /// <summary>
        /// Keys are taken from the entity itself. An entity whose key tuple is already present is
        /// dropped and does not replace the stored one.
        /// </summary>
        public void Add(TE entity)
        {
            if (!Find(_Eval1(entity), _Eval2(entity), _Eval3(entity), out var index))
                _List.Insert(index, entity);
        }

        /// <summary>
        /// Returns the stored entity for the tuple, or builds one with _Creation and inserts it at
        /// the searched position. That position comes from the passed keys, so the created entity
        /// must evaluate to those same keys or the list stops being sorted.
        /// </summary>
        public TE? Add(TK1 key1, TK2 key2, TK3 key3)
        {
            if (Find(key1, key2, key3, out var index))
                return _List[index];
            TE? e = default;
            if (_Creation != null)
            {
                e = _Creation(key1, key2, key3);
                _List.Insert(index, e);
            }

            return e;
        }

        public bool Remove(TK1 key1, TK2 key2, TK3 key3)
        {
            if (Find(key1, key2, key3, out var index))
            {
                _List.RemoveAt(index);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes the matching entity and hands it back; on a miss, entity is default and nothing
        /// changes.
        /// </summary>
        public bool TryRemove(TK1 key1, TK2 key2, TK3 key3, out TE? entity)
        {
            if (Find(key1, key2, key3, out var index))
            {
                entity = _List[index];
                _List.RemoveAt(index);
                return true;
            }

            entity = default;
            return false;
        }

        /// <summary>
        /// Works like the key-based Add but reports success. It returns false only when the tuple
        /// is absent and the created or default result is null, and then the list is unchanged.
        /// </summary>
        public bool TryGet(TK1 key1, TK2 key2, TK3 key3, out TE result)
        {
            if (Find(key1, key2, key3, out var index))
            {
                result = _List[index];
                return true;
            }

            result = _Creation != null ? _Creation(key1, key2, key3) : default!;
            if (result == null)
                return false;
            _List.Insert(index, result);
            return true;

        }

        public void Clear() => _List.Clear();

        /// <summary>
        /// Membership is by key tuple, not by reference, so another entity with equal keys counts
        /// as contained.
        /// </summary>
        public bool Contains(TE item) => Find(_Eval1(item), _Eval2(item), _Eval3(item), out _);

        public void CopyTo(TE[] array, int arrayIndex) => _List.CopyTo(array, arrayIndex);

        /// <summary>
        /// Removes whichever stored entity has the same key tuple as item, which need not be item
        /// itself.
        /// </summary>
        public bool Remove(TE item)
        {
            if (Find(_Eval1(item), _Eval2(item), _Eval3(item), out var index))
            {
                _List.RemoveAt(index);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Enumerates the underlying list, so entities come out in ascending key order; changing
        /// the collection during enumeration makes List's enumerator throw.
        /// </summary>
        public IEnumerator<TE> GetEnumerator() => _List.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _List.GetEnumerator();


    }

    /// <summary>
    /// Follows the same scheme as the three-key class, with a fourth key that only breaks ties left
    /// by the first three.
    /// </summary>
    private sealed class OrderedCollection<TE, TK1, TK2, TK3, TK4> : ICollection<TE, TK1, TK2, TK3, TK4>
    {
        private readonly Func<TE, TK1> _Eval1;
        private readonly Func<TE, TK2> _Eval2;
        private readonly Func<TE, TK3> _Eval3;
        private readonly Func<TE, TK4> _Eval4;
        private readonly Func<TK1, TK2, TK3, TK4, TE> _Creation;
        private readonly IComparer<TK1> _Comparer1;
        private readonly IComparer<TK2> _Comparer2;
        private readonly IComparer<TK3> _Comparer3;
        private readonly IComparer<TK4> _Comparer4;
        /// <summary>
        /// Holds the entities sorted by (key1, key2, key3, key4) under the four comparers, and
        /// every insert uses Find's insertion point to keep that order. Keys of stored entities
        /// must not change, or the binary search stops finding them.
        /// </summary>
        private readonly List<TE> _List = [];

        private int Compare(int index, TK1 v1, TK2 v2, TK3 v3, TK4 v4)
        {
            var i = _List[index];
            var k = _Comparer1.Compare(_Eval1(i), v1);
            if (k != 0)
                return k;
            k = _Comparer2.Compare(_Eval2(i), v2);
            if (k != 0)
                return k;
            k = _Comparer3.Compare(_Eval3(i), v3);
            if (k != 0)
                return k;
            return _Comparer4.Compare(_Eval4(i), v4);
        }

        private bool Find(TK1 v1, TK2 v2, TK3 v3, TK4 v4, out int index)
        {
            var l = 0;
            var u = _List.Count - 1;
            while (l <= u)
            {
                var i = (l + u) >> 1;
                var k = Compare(i, v1, v2, v3, v4);
                if (k == 0)
                {
                    index = i;
                    return true;
                }

                if (k < 0)
                {
                    l = i + 1;
                    continue;
                }

                u = i - 1;
            }

            index = l;
            return false;
        }

        public int Count => _List.Count;

        public bool IsReadOnly => false;

        public bool IsEmpty => _List.Count == 0;

        public TE? this[TK1 key1, TK2 key2, TK3 key3, TK4 key4]
        {
            get => Find(key1, key2, key3, key4, out var index) ? _List[index] : default;
        }

        /// <summary>
        /// Stores the delegates and comparers as given. No argument is checked here, so a null
        /// evaluator or comparer fails only once a comparison runs.
        /// </summary>
        public OrderedCollection(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4,
            Func<TK1, TK2, TK3, TK4, TE> creation,
            IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
        {
            _Eval1 = eval1;
            _Eval2 = eval2;
            _Eval3 = eval3;
            _Eval4 = eval4;
            _Creation = creation;
            _Comparer1 = comparer1;
            _Comparer2 = comparer2;
            _Comparer3 = comparer3;
            _Comparer4 = comparer4;
        }

        public void Add(TE entity)
        {
            if (!Find(_Eval1(entity), _Eval2(entity), _Eval3(entity), _Eval4(entity), out var index))
                _List.Insert(index, entity);
        }

        public TE? Add(TK1 key1, TK2 key2, TK3 key3, TK4 key4)
        {
            if (Find(key1, key2, key3, key4, out var index))
                return _List[index];
            TE? e = default;
            // With no _Creation, the list is left unchanged and default is returned.
            if (_Creation != null)
            {
                e = _Creation(key1, key2, key3, key4);
                _List.Insert(index, e);
            }

            return e;
        }

        public bool Remove(TK1 key1, TK2 key2, TK3 key3, TK4 key4)
        {
            if (Find(key1, key2, key3, key4, out var index))
            {
                _List.RemoveAt(index);
                return true;
            }

            return false;
        }

        public bool TryRemove(TK1 key1, TK2 key2, TK3 key3, TK4 key4, out TE? entity)
        {
            if (Find(key1, key2, key3, key4, out var index))
            {
                entity = _List[index];
                _List.RemoveAt(index);
                return true;
            }

            entity = default;
            return false;
        }

        public bool TryGet(TK1 key1, TK2 key2, TK3 key3, TK4 key4, out TE result)
        {
            if (Find(key1, key2, key3, key4, out var index))
            {
                result = _List[index];
                return true;
            }

            result = _Creation != null ? _Creation(key1, key2, key3, key4) : default!;
            if (result == null)
                return false;
            _List.Insert(index, result);
            return true;

        }

        public void Clear() => _List.Clear();

        public bool Contains(TE item) => Find(_Eval1(item), _Eval2(item), _Eval3(item), _Eval4(item), out _);

        public void CopyTo(TE[] array, int arrayIndex) => _List.CopyTo(array, arrayIndex);

        public bool Remove(TE item)
        {
            if (Find(_Eval1(item), _Eval2(item), _Eval3(item), _Eval4(item), out var index))
            {
                _List.RemoveAt(index);
                return true;
            }

            return false;
        }

        public IEnumerator<TE> GetEnumerator() => _List.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _List.GetEnumerator();


    }
}
