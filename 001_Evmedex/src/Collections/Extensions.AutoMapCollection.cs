/*
 * Turns sequences into named collections, sets and recirculators by projecting each item (to a
 * name, a key or a context) and handing the result to the matching constructor or to another
 * NamedFor overload. The name-list overloads create one Named entry for every name an item yields,
 * so one item can appear under several names. The private collection classes keep their elements
 * in a List sorted by one to four keys and find positions by binary search. Lookups, inserts and
 * removals therefore rely on the list staying sorted by the same comparers the search uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Runtime.CompilerServices;
using Evmedex.Collections.Data;

namespace Evmedex.Collections;

/// <summary>
/// 集合拡張メソッドを提供します。
/// </summary>
public static partial class Extensions
{

    /// <summary>
    /// <see cref="INamed"/> を生成します。
    /// </summary>
    public static NamedObjectCollection<Named<TObj>> NamedFor<TObj>(this IEnumerable<TObj> list, Func<TObj, string> nameGetter, bool needSorting, bool ignoreCase)
        => list.Select(o => new Named<TObj>(nameGetter(o), o)).NamedFor(needSorting, ignoreCase);

    /// <summary>
    /// <see cref="INamed"/> を生成します。
    /// </summary>
    public static NamedObjectCollection<Named<TObj>> NamedFor<TObj>(this IEnumerable<TObj> list, Func<TObj, IEnumerable<string>> namesGetter, bool needSorting, bool ignoreCase)
        => list.SelectMany(o => namesGetter(o).Select(s => new Named<TObj>(s, o))).NamedFor(needSorting, ignoreCase);

    /// <summary>
    /// <see cref="INamed"/> を生成します。
    /// </summary>
    public static NamedObjectCollection<Named<TDest>> NamedFor<TSrc, TDest>(this IEnumerable<TSrc> list, Func<TSrc, IEnumerable<string>> namesGetter, Func<TSrc, TDest> mapping, bool needSorting, bool ignoreCase)
        => list.SelectMany(o => namesGetter(o).Select(s => new Named<TDest>(s, mapping(o)))).NamedFor(needSorting, ignoreCase);


    /// <summary>
    /// <see cref="IRecirculator{T}"/> を生成します。
    /// </summary>
    public static IRecirculator<T> CreateRecirculator<T>(this IRecirculatingContext<T> context) => new Recirculator<T>(context);

    /// <summary>
    /// <see cref="IntegerSet"/> を生成します。
    /// </summary>
    public static IntegerSet ToSet<S>(this IEnumerable<S> src, Func<S, int> keyGetter) => new IntegerSet(src.Select(keyGetter));

    /// <summary>
    /// <see cref="LongSet"/> を生成します。
    /// </summary>
    public static LongSet ToSet<S>(this IEnumerable<S> src, Func<S, long> keyGetter) => new LongSet(src.Select(keyGetter));

    /// <summary>
    /// <see cref="StringSet"/> を生成します。
    /// </summary>
    public static StringSet ToSet<S>(this IEnumerable<S> src, Func<S, string> keyGetter, bool ignoreCase = true) => new StringSet(src.Select(keyGetter), ignoreCase);

    /// <summary>
    /// <see cref="DateTimeSet"/> を生成します。
    /// </summary>
    public static DateTimeSet ToSet<S>(this IEnumerable<S> src, Func<S, DateTime> keyGetter) => new DateTimeSet(src.Select(keyGetter));

    /// <summary>
    /// <see cref="Set{T}"/> を生成します。
    /// </summary>
    public static Set<T> ToSet<S, T>(this IEnumerable<S> src, Func<S, T> keyGetter) where T : IComparable<T> => new Set<T>(src.Select(keyGetter));


    /// <summary>
    /// Shared storage for the key-mapped collections. Subclasses choose where each element goes in
    /// _List, normally its sorted position, while _Indices records the order in which elements
    /// arrived so ToSequence can replay that order.
    /// </summary>
    private abstract class AutoMapCollection<TE> : IAutoMapCollection<TE>
    {
        /// <summary>
        /// Elements in the position order chosen by the subclass, which is key order for every
        /// subclass here; enumeration reads this list directly.
        /// </summary>
        private readonly List<TE> _List = new();
        /// <summary>
        /// _Indices[n] is the current _List position of the n-th inserted element. Insert is the
        /// only method that adds, and it grows both lists by one, so their lengths always match.
        /// </summary>
        private readonly List<int> _Indices = new();

        protected void Insert(int index, TE item)
        {
            // Inserting at index moves every element at or after that position one slot to the
            // right, so any recorded position at or after index must grow by one. Example: with
            // _List [B,A] and _Indices [1,0], Insert(1,C) turns _Indices into [2,0] before the new
            // entry is added.
            for (var i = 0; i < _Indices.Count; i++)
            {
                if (_Indices[i] >= index)
                {
                    _Indices[i]++;
                }
            }
            // The new element was inserted last, so its position is appended at the end, giving it
            // the highest insertion rank.
            _Indices.Add(index);
            _List.Insert(index, item);
        }

        /// <summary>
        /// Setting an element replaces it in place and leaves _Indices alone, so a replaced element
        /// keeps its original insertion rank.
        /// </summary>
        protected TE this[int index]
        {
            get => _List[index];
            set => _List[index] = value;
        }

        public int Count => _List.Count;

        /// <summary>
        /// Yields elements in _List order, which is key order and usually differs from the arrival
        /// order that ToSequence returns.
        /// </summary>
        public IEnumerator<TE> GetEnumerator() => _List.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable)_List).GetEnumerator();

        /// <summary>
        /// Rebuilds arrival order by following _Indices. Example: inserting A at 0, then B at 0,
        /// then C at 1 leaves _List [B,C,A] and _Indices [2,0,1], so the result is [A,B,C].
        /// </summary>
        public TE[] ToSequence()
        {
            var result = new TE[Count];
            for (var i = 0; i < _List.Count; i++)
            {
                result[i] = _List[_Indices[i]];
            }
            return result;
        }
    }

    /// <summary>
    /// Maps source objects onto elements that share a single key. A source whose key is already
    /// present goes to the updater together with the stored element; otherwise the updater receives
    /// default and may produce a new element.
    /// </summary>
    private sealed class AutoMapCollection<TS, TK, TE> : AutoMapCollection<TE>, IAutoMapCollection<TS, TK, TE>
    {
        /// <summary>
        /// A source and a stored element match when this key and the target key compare equal under
        /// _Comparer.
        /// </summary>
        private readonly Func<TS, TK> _SourceKeyGetter;
        private readonly Func<TE, TK> _TargetKeyGetter;
        /// <summary>
        /// Receives the source and either the matching element or default. Its return value
        /// replaces or inserts the element; returning null leaves the collection unchanged.
        /// </summary>
        private readonly Func<TS, TE, TE?> _Updater;
        private readonly IComparer<TK> _Comparer;

        private AutoMapCollection(Func<TS, TK> sourceKeyGetter, Func<TE, TK> targetKeyGetter, Func<TS, TE, TE?> updater, IComparer<TK>? comparer = null)
        {
            _SourceKeyGetter = sourceKeyGetter;
            _TargetKeyGetter = targetKeyGetter;
            _Updater = updater;
            _Comparer = comparer;
        }

        /// <summary>
        /// Binary search over _List. It assumes target keys ascend, because a negative comparison
        /// (element below key) moves the search right. Example: keys [10,20,30] and key 25 check 20
        /// (go right), then 30 (go left), and end with index 2.
        /// </summary>
        private bool Find(TK key, out int index)
        {
            int left = 0, right = Count - 1;
            while (left <= right)
            {
                // Halving the sum of the bounds finds the midpoint; both bounds stay inside
                // 0..Count-1 while the loop runs.
                var mid = (left + right) >> 1;
                var cmp = _Comparer.Compare(_TargetKeyGetter(this[mid]), key);
                if (cmp == 0)
                {
                    index = mid;
                    return true;
                }
                if (cmp < 0)
                {
                    left = mid + 1;
                }
                else
                {
                    right = mid - 1;
                }
            }
            // On a miss, left is the first position whose key is greater than the one sought, so
            // inserting there keeps the list sorted; it equals Count when every key is smaller.
            index = left;
            return false;
        }

        /// <summary>
        /// Finds or creates the element for one source and returns whatever the updater produced,
        /// including null when nothing was stored.
        /// </summary>
        public TE? Add(TS source)
        {
            var key = _SourceKeyGetter(source);
            TE? result;
            if (Find(key, out var index))
            {
                // The result is written at the same index without a new search, so the order stays
                // sorted only if the updater returns an element with the same key.
                result = _Updater(source, this[index]);
                if (result is not null)
                {
                    this[index] = result;
                }
            }
            else
            {
                // No element has this key, so the updater is given default and decides whether a
                // new element exists at all.
                result = _Updater(source, default);
                if (result is not null)
                {
                    // The insertion point from Find places the new element so the list stays
                    // sorted, and Insert records its arrival rank.
                    Insert(index, result);
                }
            }
            return result;
        }

        /// <summary>
        /// Adds the sources one at a time in sequence order. A later source with an already seen
        /// key is merged through the updater rather than added twice.
        /// </summary>
        public void AddRange(IEnumerable<TS> sources)
        {
            foreach (var s in sources)
            {
                Add(s);
            }
        }

        /// <summary>
        /// The constructor is private, so this is how instances are built. The sources are added in
        /// order before the collection is returned.
        /// </summary>
        public static IAutoMapCollection<TS, TK, TE> Create(IEnumerable<TS> source, Func<TS, TK> sourceKeyGetter, Func<TE, TK> targetKeyGetter, Func<TS, TE, TE?> updater, IComparer<TK> comparer)
        {
            var result = new AutoMapCollection<TS, TK, TE>(sourceKeyGetter, targetKeyGetter, updater, comparer);
            result.AddRange(source);
            return result;
        }
    }

    /// <summary>
    /// Two-key form of the same mapping. Elements are ordered by the first key, and the second key
    /// breaks ties.
    /// </summary>
    private sealed class AutoMapCollection<TS, TK1, TK2, TE> : AutoMapCollection<TE>, IAutoMapCollection<TS, TK1, TK2, TE>
    {
        private readonly Func<TS, TK1> _SourceKeyGetter1;
        private readonly Func<TE, TK1> _TargetKeyGetter1;
        private readonly Func<TS, TK2> _SourceKeyGetter2;
        private readonly Func<TE, TK2> _TargetKeyGetter2;
        private readonly Func<TS, TE, TE?> _Updater;
        private readonly IComparer<TK1> _Comparer1;
        private readonly IComparer<TK2> _Comparer2;

        private AutoMapCollection(Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TE, TE?> updater, IComparer<TK1>? comparer1, IComparer<TK2>? comparer2)
        {
            _SourceKeyGetter1 = sourceKeyGetter1;
            _TargetKeyGetter1 = targetKeyGetter1;
            _SourceKeyGetter2 = sourceKeyGetter2;
            _TargetKeyGetter2 = targetKeyGetter2;
            _Updater = updater;
            _Comparer1 = comparer1;
            _Comparer2 = comparer2;
        }

        /// <summary>
        /// Orders lexicographically: the second comparer runs only when the first keys tie.
        /// Example: element keys (1,"b") against (1,"a") give 0 on the first key, so the sign comes
        /// from comparing "b" with "a".
        /// </summary>
        private int Compare(int index, TK1 key1, TK2 key2)
        {
            var e = this[index];
            var cmp = _Comparer1.Compare(_TargetKeyGetter1(e), key1);
            if (cmp is 0)
            {
                cmp = _Comparer2.Compare(_TargetKeyGetter2(e), key2);
            }
            return cmp;
        }

        /// <summary>
        /// Same binary search as the single-key form, driven by the composite comparison, so the
        /// list must be sorted by both keys in that order.
        /// </summary>
        private bool Find(TK1 key1, TK2 key2, out int index)
        {
            int left = 0, right = Count - 1;
            while (left <= right)
            {
                var mid = (left + right) >> 1;
                var cmp = Compare(mid, key1, key2);
                if (cmp is 0)
                {
                    index = mid;
                    return true;
                }
                if (cmp < 0)
                {
                    left = mid + 1;
                }
                else
                {
                    right = mid - 1;
                }
            }
            index = left;
            return false;
        }

        /// <summary>
        /// Both source keys are read once before the search. The updater then merges into a match
        /// or creates a new element, as in the single-key form.
        /// </summary>
        public TE? Add(TS source)
        {
            var key1 = _SourceKeyGetter1(source);
            var key2 = _SourceKeyGetter2(source);
            TE? result;
            if (Find(key1, key2, out var index))
            {
                // Stored in place without a new search, so the replacement must keep both keys for
                // the order to hold.
                result = _Updater(source, this[index]);
                if (result != null)
                {
                    this[index] = result;
                }
            }
            else
            {
                result = _Updater(source, default);
                if (result != null)
                {
                    Insert(index, result);
                }
            }
            return result;
        }

        public void AddRange(IEnumerable<TS> sources)
        {
            foreach (var s in sources)
            {
                Add(s);
            }
        }

        /// <summary>
        /// Builds the collection through the private constructor and fills it from source in
        /// sequence order.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TE> Create(IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TE, TE?> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2)
        {
            var result = new AutoMapCollection<TS, TK1, TK2, TE>(sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, updater, comparer1, comparer2);
            result.AddRange(source);
            return result;
        }

    }

    /// <summary>
    /// Three-key form. Elements are ordered by key one, then key two, then key three.
    /// </summary>
    private sealed class AutoMapCollection<TS, TK1, TK2, TK3, TE> : AutoMapCollection<TE>, IAutoMapCollection<TS, TK1, TK2, TK3, TE>
    {
        private readonly Func<TS, TK1> _SourceKeyGetter1;
        private readonly Func<TE, TK1> _TargetKeyGetter1;
        private readonly Func<TS, TK2> _SourceKeyGetter2;
        private readonly Func<TE, TK2> _TargetKeyGetter2;
        private readonly Func<TS, TK3> _SourceKeyGetter3;
        private readonly Func<TE, TK3> _TargetKeyGetter3;
        private readonly Func<TS, TE, TE?> _Updater;
        private readonly IComparer<TK1> _Comparer1;
        private readonly IComparer<TK2> _Comparer2;
        private readonly IComparer<TK3> _Comparer3;

        private AutoMapCollection(Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE?> updater, IComparer<TK1>? comparer1,  IComparer<TK2>? comparer2, IComparer<TK3>? comparer3)
        {
            _SourceKeyGetter1 = sourceKeyGetter1;
            _TargetKeyGetter1 = targetKeyGetter1;
            _SourceKeyGetter2 = sourceKeyGetter2;
            _TargetKeyGetter2 = targetKeyGetter2;
            _SourceKeyGetter3 = sourceKeyGetter3;
            _TargetKeyGetter3 = targetKeyGetter3;
            _Updater = updater;
            _Comparer1 = comparer1;
            _Comparer2 = comparer2;
            _Comparer3 = comparer3;
        }

        /// <summary>
        /// Each later comparer runs only when every earlier key ties, which gives a lexicographic
        /// order over the three keys.
        /// </summary>
        private int Compare(int index, TK1 key1, TK2 key2, TK3 key3)
        {
            var e = this[index];
            var cmp = _Comparer1.Compare(_TargetKeyGetter1(e), key1);
            if (cmp is 0)
            {
                cmp = _Comparer2.Compare(_TargetKeyGetter2(e), key2);
                if (cmp is 0)
                {
                    cmp = _Comparer3.Compare(_TargetKeyGetter3(e), key3);
                }
            }
            return cmp;
        }

        /// <summary>
        /// Binary search over the three-key order. A miss leaves in index the insertion point that
        /// keeps that order.
        /// </summary>
        private bool Find(TK1 key1, TK2 key2, TK3 key3, out int index)
        {
            int left = 0, right = Count - 1;
            while (left <= right)
            {
                var mid = (left + right) >> 1;
                var cmp = Compare(mid, key1, key2, key3);
                if (cmp is 0)
                {
                    index = mid;
                    return true;
                }
                if (cmp < 0)
                {
                    left = mid + 1;
                }
                else
                {
                    right = mid - 1;
                }
            }
            index = left;
            return false;

        }

        /// <summary>
        /// Computes all three source keys up front so that each getter runs once per source, then
        /// merges or inserts as the other forms do.
        /// </summary>
        public TE? Add(TS source)
        {
            var key1 = _SourceKeyGetter1(source);
            var key2 = _SourceKeyGetter2(source);
            var key3 = _SourceKeyGetter3(source);
            TE? result;
            if (Find(key1, key2, key3, out var index))
            {
                result = _Updater(source, this[index]);
                if (result != null)
                {
                    this[index] = result;
                }
            }
            else
            {
                result = _Updater(source, default);
                if (result != null)
                {
                    Insert(index, result);
                }
            }
            return result;
        }

        public void AddRange(IEnumerable<TS> sources)
        {
            foreach (var s in sources)
            {
                Add(s);
            }
        }

        /// <summary>
        /// Builds through the private constructor, then adds the sources in sequence order so
        /// repeated keys merge through the updater.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> Create(IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE?> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
        {
            var result = new AutoMapCollection<TS, TK1, TK2, TK3, TE>(sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, comparer1, comparer2, comparer3);
            result.AddRange(source);
            return result;
        }
    }

    /// <summary>
    /// Four-key form. Elements are ordered lexicographically by keys one to four.
    /// </summary>
    private sealed class AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> : AutoMapCollection<TE>, IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
    {
        private readonly Func<TS, TK1> _SourceKeyGetter1;
        private readonly Func<TE, TK1> _TargetKeyGetter1;
        private readonly Func<TS, TK2> _SourceKeyGetter2;
        private readonly Func<TE, TK2> _TargetKeyGetter2;
        private readonly Func<TS, TK3> _SourceKeyGetter3;
        private readonly Func<TE, TK3> _TargetKeyGetter3;
        private readonly Func<TS, TK4> _SourceKeyGetter4;
        private readonly Func<TE, TK4> _TargetKeyGetter4;
        private readonly Func<TS, TE, TE?> _Updater;
        private readonly IComparer<TK1> _Comparer1;
        private readonly IComparer<TK2> _Comparer2;
        private readonly IComparer<TK3> _Comparer3;
        private readonly IComparer<TK4> _Comparer4;

        private AutoMapCollection(Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE?> updater, IComparer<TK1>? comparer1, IComparer<TK2>? comparer2, IComparer<TK3>? comparer3, IComparer<TK4>? comparer4)
        {
            _SourceKeyGetter1 = sourceKeyGetter1;
            _TargetKeyGetter1 = targetKeyGetter1;
            _SourceKeyGetter2 = sourceKeyGetter2;
            _TargetKeyGetter2 = targetKeyGetter2;
            _SourceKeyGetter3 = sourceKeyGetter3;
            _TargetKeyGetter3 = targetKeyGetter3;
            _SourceKeyGetter4 = sourceKeyGetter4;
            _TargetKeyGetter4 = targetKeyGetter4;
            _Updater = updater;
            _Comparer1 = comparer1;
            _Comparer2 = comparer2;
            _Comparer3 = comparer3;
            _Comparer4 = comparer4;
        }

        /// <summary>
        /// Walks the keys in order and stops at the first comparison that is not zero; key four is
        /// compared only when keys one to three all tie.
        /// </summary>
        private int Compare(int index, TK1 key1, TK2 key2, TK3 key3, TK4 key4)
        {
            var e = this[index];
            var cmp = _Comparer1.Compare(_TargetKeyGetter1(e), key1);
            if (cmp is 0)
            {
                cmp = _Comparer2.Compare(_TargetKeyGetter2(e), key2);
                if (cmp is 0)
                {
                    cmp = _Comparer3.Compare(_TargetKeyGetter3(e), key3);
                    if (cmp is 0)
                    {
                        cmp = _Comparer4.Compare(_TargetKeyGetter4(e), key4);
                    }
                }
            }
            return cmp;
        }

        /// <summary>
        /// Binary search using the four-key comparison. On a miss, index is where an element with
        /// these keys would sort.
        /// </summary>
        private bool Find(TK1 key1, TK2 key2, TK3 key3, TK4 key4, out int index)
        {
            int left = 0, right = Count - 1;
            while (left <= right)
            {
                var mid = (left + right) >> 1;
                var cmp = Compare(mid, key1, key2, key3, key4);
                if (cmp is 0)
                {
                    index = mid;
                    return true;
                }
                if (cmp < 0)
                {
                    left = mid + 1;
                }
                else
                {
                    right = mid - 1;
                }
            }
            index = left;
            return false;
        }

        /// <summary>
        /// Each of the four source keys is read once; the updater then receives the matching
        /// element or default.
        /// </summary>
        public TE? Add(TS source)
        {
            var key1 = _SourceKeyGetter1(source);
            var key2 = _SourceKeyGetter2(source);
            var key3 = _SourceKeyGetter3(source);
            var key4 = _SourceKeyGetter4(source);
            TE? result;
            if (Find(key1, key2, key3, key4, out var index))
            {
                result = _Updater(source, this[index]);
                if (result != null)
                {
                    this[index] = result;
                }
            }
            else
            {
                result = _Updater(source, default);
                if (result != null)
                {
                    Insert(index, result);
                }
            }
            return result;
        }

        public void AddRange(IEnumerable<TS> sources)
        {
            foreach (var s in sources)
            {
                Add(s);
            }
        }

        /// <summary>
        /// Builds the four-key collection through the private constructor and adds every source in
        /// sequence order.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> Create(IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE?> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
        {
            var result = new AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>(sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, comparer2, comparer3, comparer4);
            result.AddRange(source);
            return result;
        }
    }

    /// <summary>
    /// <see cref="ICollection{TE,TK}"/> を追加取得します。
    /// </summary>
    private sealed class OrderedCollection<TE, TK>(Func<TE, TK> evaluation, Func<TK, TE>? creation, IComparer<TK> comparer) : ICollection<TE, TK>
        where TK : notnull
    {
        /// <summary>
        /// _Evaluation extracts the sort key from an element, and _Creation, when present, builds
        /// an element from a missing key. Elements stay sorted by key under _Comparer, with at most
        /// one element per key when they are added through these methods.
        /// </summary>
        private readonly Func<TE, TK> _Evaluation = evaluation;
        private readonly Func<TK, TE>? _Creation = creation;
        private readonly IComparer<TK> _Comparer = comparer;
        private readonly List<TE> _List = [];

        /// <summary>
        /// The sign is element key minus sought key in comparer terms, so a negative result means
        /// the element sorts before the key.
        /// </summary>
        private int Compare(int index, TK v) => _Comparer.Compare(_Evaluation(_List[index]), v);

        /// <summary>
        /// Ascending binary search. On a miss, index is the insertion position that keeps _List
        /// sorted, for example 2 when looking for 25 in keys [10,20,30].
        /// </summary>
        private bool Find(TK pv, out int index)
        {
            int left = 0, right = _List.Count - 1;
            while (left <= right)
            {
                var mid = (left + right) >> 1;
                var cmp = Compare(mid, pv);
                if (cmp == 0)
                {
                    index = mid;
                    return true;
                }

                if (cmp < 0)
                {
                    left = mid + 1;
                }
                else
                {
                    right = mid - 1;
                }
            }
            index = left;
            return false;
        }

        /// <summary>
        /// An element whose key is already present is dropped silently; the stored element is
        /// neither replaced nor duplicated.
        /// </summary>
        public void Add(TE entity)
        {
            if (Find(_Evaluation(entity), out var index) is false)
            {
                _List.Insert(index, entity);
            }
        }

        /// <summary>
        /// Matches by key alone, so it removes whichever stored element has the same key as entity,
        /// even if that is a different object.
        /// </summary>
        public bool Remove(TE entity)
        {
            if (Find(_Evaluation(entity), out var index))
            {
                _List.RemoveAt(index);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get-or-create: returns the stored element, otherwise builds one with _Creation and
        /// inserts it at its sorted position. Without _Creation it returns default and stores
        /// nothing.
        /// </summary>
        public TE? Add(TK key)
        {
            if (Find(key, out var index))
            {
                return _List[index];
            }

            TE? result = default;
            if (_Creation is not null)
            {
                result = _Creation(key);
                _List.Insert(index, result);
            }

            return result;
        }

        /// <summary>
        /// Like Add(TK), except that a created element is stored and reported only when it is not
        /// null; otherwise entity is default and the result is false.
        /// </summary>
        public bool TryGet(TK key, [NotNullWhen(true)] out TE? entity)
        {
            if (Find(key, out var index))
            {
                entity = _List[index];
                return true;
            }

            if (_Creation is not null)
            {
                entity = _Creation(key);
                if (entity is not null)
                {
                    _List.Insert(index, entity);
                    return true;
                }
            }

            entity = default;
            return false;
        }

        /// <summary>
        /// Removes the element with this key, if any, and reports whether one was found.
        /// </summary>
        public bool Remove(TK key)
        {
            if (Find(key, out var index))
            {
                _List.RemoveAt(index);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hands back the removed element so the caller can use it after it leaves the list.
        /// </summary>
        public bool TryRemove(TK key, out TE? entity)
        {
            if (Find(key, out var index))
            {
                entity = _List[index];
                _List.RemoveAt(index);
                return true;
            }
            entity = default;
            return false;
        }


        /// <summary>
        /// A plain lookup that returns default for a missing key and never calls _Creation.
        /// </summary>
        public TE? this[TK v] => Find(v, out var i) ? _List[i] : default;

        public int Count => _List.Count;

        public bool IsReadOnly => false;

        public bool IsEmpty => _List.Count == 0;

        /// <summary>
        /// Tests by key rather than by element equality, so a different element with the same key
        /// counts as contained.
        /// </summary>
        public bool Contains(TE entity) => Find(_Evaluation(entity), out _);

        public void Clear() => _List.Clear();

        /// <summary>
        /// Copies in key order, the order _List keeps.
        /// </summary>
        public void CopyTo(TE[] array, int arrayIndex) => _List.CopyTo(array, arrayIndex);

        public IEnumerator<TE> GetEnumerator() => _List.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable)_List).GetEnumerator();
    }

    /// <summary>
    /// <see cref="ICollection{TE,TK1,TK2}"/> を追加取得します。
    /// </summary>
    private sealed class OrderedCollection<TE, TK1, TK2>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TK1, TK2, TE>? creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2) : ICollection<TE, TK1, TK2>
        where TK1 : notnull
        where TK2 : notnull
    {
        /// <summary>
        /// Two-key form: _Eval1 and _Eval2 read the keys, and elements are sorted by the first key
        /// with the second breaking ties.
        /// </summary>
        private readonly Func<TE, TK1> _Eval1 = eval1;
        private readonly Func<TE, TK2> _Eval2 = eval2;
        private readonly Func<TK1, TK2, TE>? _Creation = creation;
        private readonly IComparer<TK1> _Comparer1 = comparer1;
        private readonly IComparer<TK2> _Comparer2 = comparer2;
        private readonly List<TE> _List = [];

        /// <summary>
        /// The second comparer is consulted only when the first keys are equal, which gives a
        /// lexicographic order.
        /// </summary>
        private int Compare(int index, TK1 v1, TK2 v2)
        {
            var item = _List[index];
            var cmp = _Comparer1.Compare(_Eval1(item), v1);
            if (cmp is 0)
            {
                cmp = _Comparer2.Compare(_Eval2(item), v2);
            }
            return cmp;
        }

        /// <summary>
        /// Binary search over the two-key order. A miss leaves the sorted insertion point in index.
        /// </summary>
        private bool Find(TK1 v1, TK2 v2, out int index)
        {
            int left = 0, right = _List.Count - 1;
            while (left <= right)
            {
                var mid = (left + right) >> 1;
                var cmp = Compare(mid, v1, v2);
                if (cmp == 0)
                {
                    index = mid;
                    return true;
                }

                if (cmp < 0)
                {
                    left = mid + 1;
                }
                else
                {
                    right = mid - 1;
                }
            }
            index = left;
            return false;
        }

        public int Count => _List.Count;

        public bool IsReadOnly => false;

        public bool IsEmpty => _List.Count is 0;

        public TE? this[TK1 key1, TK2 key2] => Find(key1, key2, out var i) ? _List[i] : default;

        /// <summary>
        /// Duplicate key pairs are ignored, so the first element stored for a pair stays.
        /// </summary>
        public void Add(TE entity)
        {
            if (Find(_Eval1(entity), _Eval2(entity), out var index) is false)
            {
                _List.Insert(index, entity);
            }
        }

        /// <summary>
        /// Returns the stored element for the pair, or inserts the result of _Creation at the
        /// sorted position. Without _Creation it returns default and stores nothing.
        /// </summary>
        public TE? Add(TK1 key1, TK2 key2)
        {
            if (Find(key1, key2, out var index))
            {
                return _List[index];
            }
            TE? entity = default;
            if (_Creation is not null)
            {
                entity = _Creation(key1, key2);
                _List.Insert(index, entity);
            }

            return entity;
        }

        public bool Remove(TK1 key1, TK2 key2)
        {
            if (Find(key1, key2, out var index))
            {
                _List.RemoveAt(index);
                return true;
            }
            return false;
        }

        public bool TryRemove(TK1 key1, TK2 key2, out TE? entity)
        {
            if (Find(key1, key2, out var index))
            {
                entity = _List[index];
                _List.RemoveAt(index);
                return true;
            }
            entity = default;
            return false;
        }

        /// <summary>
        /// Found elements return true. Otherwise a non-null element from _Creation is inserted and
        /// returned with true; in every other case the result is default and false.
        /// </summary>
        public bool TryGet(TK1 key1, TK2 key2, out TE? result)
        {
            if (Find(key1, key2, out var index))
            {
                result = _List[index];
                return true;
            }

            if (_Creation is not null)
            {
                result = _Creation(key1, key2);
                if (result is not null)
                {
                    _List.Insert(index, result);
                    return true;
                }
            }

            result = default;
            return false;
        }

        public void Clear() => _List.Clear();

        /// <summary>
        /// Membership is decided by the element's two keys, not by object identity or equality.
        /// </summary>
        public bool Contains(TE item)
        {
            return Find(_Eval1(item), _Eval2(item), out _);
        }

        public void CopyTo(TE[] array, int arrayIndex) => _List.CopyTo(array, arrayIndex);

        /// <summary>
        /// Removes the stored element that has the same two keys as item, which may be a different
        /// object.
        /// </summary>
        public bool Remove(TE item)
        {
            if (Find(_Eval1(item), _Eval2(item), out var index))
            {
                _List.RemoveAt(index);
                return true;
            }
            return false;
        }

        public IEnumerator<TE> GetEnumerator() => _List.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable)_List).GetEnumerator();
    }

    /// <summary>
    /// <see cref="ICollection{TE,TK1,TK2,TK3}"/> を追加取得します。
    /// </summary>
    private sealed partial class OrderedCollection<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE>? creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3) : ICollection<TE, TK1, TK2, TK3>
        where TK1 : notnull
        where TK2 : notnull
        where TK3 : notnull
    {
        /// <summary>
        /// Three-key form. The evaluators read the keys, and the comparers order them
        /// lexicographically, first key first, with the same roles as in the two-key form.
        /// </summary>
        private readonly Func<TE, TK1> _Eval1 = eval1;
        private readonly Func<TE, TK2> _Eval2 = eval2;
        private readonly Func<TE, TK3> _Eval3 = eval3;
        private readonly Func<TK1, TK2, TK3, TE>? _Creation = creation;
        private readonly IComparer<TK1> _Comparer1 = comparer1;
        private readonly IComparer<TK2> _Comparer2 = comparer2;
        private readonly IComparer<TK3> _Comparer3 = comparer3;
        private readonly List<TE> _List = [];
    }
}
