/*
 * Groups a sequence by two, three or four keys and remembers the order in which groups were first
 * created. Each GroupingCollection passes MapTo several things: the per-key accessors, getters
 * that read the keys back from a group, the comparers, and a callback. The callback receives a
 * source item plus either an existing group or null. On null it starts a new Grouping stamped with
 * a running index, and in both cases it appends the item. Enumeration comes straight from the
 * mapped collection, while ToSequence uses the stamped indexes to lay the groups out in creation
 * order. Groups can only be built through the static Create methods, because the constructors are
 * private.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Collections
{
    public static partial class Collection
    {
        private sealed partial class Grouping<TE, TK1, TK2> : IGrouping<TE, TK1, TK2>
        {
            /// <summary>
            /// Stores the keys and the creation index supplied by GroupingCollection; the group
            /// starts empty and gains items only through Add.
            /// </summary>
            public Grouping(int index, TK1 key1, TK2 key2)
            {
                _Index = index;
                _Key1 = key1;
                _Key2 = key2;
                _List = new List<TE>();
            }

            /// <summary>
            /// The group's position in creation order. ToSequence uses it directly as an array
            /// slot, so it must be unique and lower than the group count.
            /// </summary>
            public int Index => _Index;
            public TK1 Key1 => _Key1;
            public TK2 Key2 => _Key2;

            /// <summary>
            /// Appends in call order, so members enumerate in the order the mapping callback handed
            /// them over.
            /// </summary>
            public void Add(TE item)
            {
                _List.Add(item);
            }

            public int Count => _List.Count;

            public IEnumerator<TE> GetEnumerator()
            {
                // Returns the live List enumerator, so adding to this group while enumerating it
                // makes that enumerator throw.
                return _List.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return _List.GetEnumerator();
            }
        }

        /// <summary>
        /// Wraps a two-key mapped collection of groups, which locates groups by Key1 and Key2 with
        /// the given comparers, and exposes it as a collection of the grouping interface.
        /// </summary>
        private sealed class GroupingCollection<TE, TK1, TK2> : IAutoMapCollection<IGrouping<TE, TK1, TK2>>
        {
            private readonly IAutoMapCollection<TE, TK1, TK2, Grouping<TE, TK1, TK2>> _List;

            private GroupingCollection(IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, IComparer<TK1> comparer1, IComparer<TK2> comparer2)
            {
                // Running counter captured by the callback. It rises by one for each new group, so
                // the first group created gets 0, the next 1, and so on.
                int index = 0;
                _List = source.MapTo<TE, TK1, TK2, Grouping<TE, TK1, TK2>>
                (
                    accessor1, g => g.Key1,
                    accessor2, g => g.Key2,
                    (s, t) =>
                    {
                        // Both keys are read for every item, but they are only used when no group
                        // was passed in for it.
                        TK1 o1 = accessor1(s);
                        TK2 o2 = accessor2(s);

                        // A null t means no group came with this item; a new one takes the current
                        // counter value, while an existing group keeps its original index.
                        t ??= new Grouping<TE, TK1, TK2>(index++, o1, o2);
                        // The group is returned to MapTo whether it is new or existing, with the
                        // item already appended.
                        t.Add(s);
                        return t;
                    },
                    comparer1, comparer2
                );
            }

            /// <summary>
            /// Counts groups, not source items.
            /// </summary>
            public int Count => _List.Count;

            public IEnumerator<IGrouping<TE, TK1, TK2>> GetEnumerator()
            {
                return _List.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return _List.GetEnumerator();
            }

            public IGrouping<TE, TK1, TK2>[] ToSequence()
            {
                // Sized by the group count and filled by Index rather than by enumeration order.
                // If groups were created for (b, y) and then (a, x), the result is [(b, y), (a,
                // x)] even when enumeration yields (a, x) first.
                var array = new Grouping<TE, TK1, TK2>[_List.Count];
                foreach (var item in _List)
                    array[item.Index] = item;
                return array;
            }

            /// <summary>
            /// The only way to build one, since the constructor is private.
            /// </summary>
            public static IAutoMapCollection<IGrouping<TE, TK1, TK2>> Create(IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, IComparer<TK1> comparer1, IComparer<TK2> comparer2)
            {
                return new GroupingCollection<TE, TK1, TK2>(source, accessor1, accessor2, comparer1, comparer2);
            }
        }

        /// <summary>
        /// Three-key group that follows the same rules as the two-key one, with Key3 kept alongside
        /// the others.
        /// </summary>
        private sealed class Grouping<TE, TK1, TK2, TK3> : IGrouping<TE, TK1, TK2, TK3>
        {
            private readonly int _Index;
            private readonly TK1 _Key1;
            private readonly TK2 _Key2;
            private readonly TK3 _Key3;
            private readonly List<TE> _List;

            public Grouping(int index, TK1 key1, TK2 key2, TK3 key3)
            {
                _Index = index;
                _Key1 = key1;
                _Key2 = key2;
                _Key3 = key3;
                _List = new List<TE>();
            }

            public int Index => _Index;
            public TK1 Key1 => _Key1;
            public TK2 Key2 => _Key2;
            public TK3 Key3 => _Key3;

            public void Add(TE item)
            {
                _List.Add(item);
            }

            public int Count => _List.Count;

            public IEnumerator<TE> GetEnumerator()
            {
                return _List.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return _List.GetEnumerator();
            }
        }

        private sealed class GroupingCollection<TE, TK1, TK2, TK3> : IAutoMapCollection<IGrouping<TE, TK1, TK2, TK3>>
        {
            /// <summary>
            /// Mapped collection that locates groups by the three keys read back from each group.
            /// </summary>
            private readonly IAutoMapCollection<TE, TK1, TK2, TK3, Grouping<TE, TK1, TK2, TK3>> _List;

            private GroupingCollection(IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
            {
                // Same creation-order counter as the two-key version; only a null t consumes a new
                // index.
                int index = 0;
                _List = source.MapTo<TE, TK1, TK2, TK3, Grouping<TE, TK1, TK2, TK3>>
                (
                    accessor1, g => g.Key1,
                    accessor2, g => g.Key2,
                    accessor3, g => g.Key3,
                    (s, t) =>
                    {
                        TK1 o1 = accessor1(s);
                        TK2 o2 = accessor2(s);
                        TK3 o3 = accessor3(s);

                        t ??= new Grouping<TE, TK1, TK2, TK3>(index++, o1, o2, o3);
                        t.Add(s);
                        return t;
                    },
                    comparer1, comparer2, comparer3
                );
            }

            public int Count => _List.Count;

            public IEnumerator<IGrouping<TE, TK1, TK2, TK3>> GetEnumerator()
            {
                return _List.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return _List.GetEnumerator();
            }

            public IGrouping<TE, TK1, TK2, TK3>[] ToSequence()
            {
                // Each group goes to the slot named by its Index, so the result follows creation
                // order rather than enumeration order.
                var array = new Grouping<TE, TK1, TK2, TK3>[_List.Count];
                foreach (var item in _List)
                    array[item.Index] = item;
                return array;
            }

            public static IAutoMapCollection<IGrouping<TE, TK1, TK2, TK3>> Create(IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
            {
                return new GroupingCollection<TE, TK1, TK2, TK3>(source, accessor1, accessor2, accessor3, comparer1, comparer2, comparer3);
            }
        }

        /// <summary>
        /// Four-key group; its index and keys are fixed at construction, and only its member list
        /// grows.
        /// </summary>
        private sealed class Grouping<TE, TK1, TK2, TK3, TK4> : IGrouping<TE, TK1, TK2, TK3, TK4>
        {
            private readonly int _Index;
            private readonly TK1 _Key1;
            private readonly TK2 _Key2;
            private readonly TK3 _Key3;
            private readonly TK4 _Key4;
            private readonly List<TE> _List;

            public Grouping(int index, TK1 key1, TK2 key2, TK3 key3, TK4 key4)
            {
                _Index = index;
                _Key1 = key1;
                _Key2 = key2;
                _Key3 = key3;
                _Key4 = key4;
                _List = new List<TE>();
            }

            public int Index => _Index;
            public TK1 Key1 => _Key1;
            public TK2 Key2 => _Key2;
            public TK3 Key3 => _Key3;
            public TK4 Key4 => _Key4;

            public void Add(TE item)
            {
                _List.Add(item);
            }

            public int Count => _List.Count;

            public IEnumerator<TE> GetEnumerator()
            {
                return _List.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return _List.GetEnumerator();
            }
        }

        private sealed class GroupingCollection<TE, TK1, TK2, TK3, TK4> : IAutoMapCollection<IGrouping<TE, TK1, TK2, TK3, TK4>>
        {
            /// <summary>
            /// Mapped collection that locates groups by all four keys read back from each group.
            /// </summary>
            private readonly IAutoMapCollection<TE, TK1, TK2, TK3, TK4, Grouping<TE, TK1, TK2, TK3, TK4>> _List;

            private GroupingCollection(IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
            {
                int index = 0;
                _List = source.MapTo<TE, TK1, TK2, TK3, TK4, Grouping<TE, TK1, TK2, TK3, TK4>>
                (
                    accessor1, g => g.Key1,
                    accessor2, g => g.Key2,
                    accessor3, g => g.Key3,
                    accessor4, g => g.Key4,
                    (s, t) =>
                    {
                        TK1 o1 = accessor1(s);
                        TK2 o2 = accessor2(s);
                        TK3 o3 = accessor3(s);
                        TK4 o4 = accessor4(s);

                        // The same stamping with four keys; all four are read before the null
                        // check, for every item.
                        t ??= new Grouping<TE, TK1, TK2, TK3, TK4>(index++, o1, o2, o3, o4);
                        t.Add(s);
                        return t;
                    },
                    comparer1, comparer2, comparer3, comparer4
                );
            }

            public int Count => _List.Count;

            public IEnumerator<IGrouping<TE, TK1, TK2, TK3, TK4>> GetEnumerator()
            {
                return _List.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
            {
                return _List.GetEnumerator();
            }

            public IGrouping<TE, TK1, TK2, TK3, TK4>[] ToSequence()
            {
                // Groups are placed by their creation index, as in the smaller variants.
                var array = new Grouping<TE, TK1, TK2, TK3, TK4>[_List.Count];
                foreach (var item in _List)
                    array[item.Index] = item;
                return array;
            }

            /// <summary>
            /// Private construction again forces callers through this factory.
            /// </summary>
            public static IAutoMapCollection<IGrouping<TE, TK1, TK2, TK3, TK4>> Create(IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
            {
                return new GroupingCollection<TE, TK1, TK2, TK3, TK4>(source, accessor1, accessor2, accessor3, accessor4, comparer1, comparer2, comparer3, comparer4);
            }
        }
    }
}
