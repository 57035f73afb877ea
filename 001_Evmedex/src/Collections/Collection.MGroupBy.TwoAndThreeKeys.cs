/*
 * Offers MGroupBy overloads that pass a source, two or three key accessors and one IComparer per
 * key to GroupingCollection.Create. The result is returned as an IAutoMapCollection of IGrouping
 * values. For each key the caller may give nothing, an IComparer or a comparison delegate. With
 * nothing, the key type must implement IComparable and Comparer.Create<TK>() supplies the
 * ordering, while a delegate is wrapped by Comparer.Create. The where clauses constrain only the
 * keys that get no explicit ordering. The comparers reach Create in key order whatever their
 * position in the parameter list.
 */
using System;
using System.Collections.Generic;

namespace Evmedex.Collections
{
    public static partial class Collection
    {
        /// <summary>
        /// Both keys use their default ordering, so both key types must implement IComparable.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2>> MGroupBy<TS, TK1, TK2>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2)
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
            => GroupingCollection<TS, TK1, TK2>.Create(source, accessor1, accessor2, Comparer.Create<TK1>(), Comparer.Create<TK2>());
        /// <summary>
        /// The comparer is typed IComparer&lt;TK2&gt;, so it orders the second key, and the first
        /// key falls back to its IComparable default.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2>> MGroupBy<TS, TK1, TK2>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, IComparer<TK2> comparer2)
            where TK1 : IComparable<TK1>
            => GroupingCollection<TS, TK1, TK2>.Create(source, accessor1, accessor2, Comparer.Create<TK1>(), comparer2);
        /// <summary>
        /// Works like the comparer2 overload, except that the second key's ordering is a delegate
        /// wrapped through Comparer.Create.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2>> MGroupBy<TS, TK1, TK2>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TK2, TK2, int> comparing2)
            where TK1 : IComparable<TK1>
            => GroupingCollection<TS, TK1, TK2>.Create(source, accessor1, accessor2, Comparer.Create<TK1>(), Comparer.Create(comparing2));
        /// <summary>
        /// The first key has a custom comparer and the second keeps its default ordering, so TK2 is
        /// the only constrained key.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2>> MGroupBy<TS, TK1, TK2>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, IComparer<TK1> comparer1)
            where TK2 : IComparable<TK2>
            => GroupingCollection<TS, TK1, TK2>.Create(source, accessor1, accessor2, comparer1, Comparer.Create<TK2>());
        /// <summary>
        /// The first key is ordered by a delegate, and the second keeps its default ordering.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2>> MGroupBy<TS, TK1, TK2>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TK1, TK1, int> comparing1)
            where TK2 : IComparable<TK2>
            => GroupingCollection<TS, TK1, TK2>.Create(source, accessor1, accessor2, Comparer.Create(comparing1), Comparer.Create<TK2>());
        /// <summary>
        /// Both orderings are supplied as comparers, so neither key type needs an IComparable
        /// constraint.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2>> MGroupBy<TS, TK1, TK2>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, IComparer<TK1> comparer1, IComparer<TK2> comparer2)
            => GroupingCollection<TS, TK1, TK2>.Create(source, accessor1, accessor2, comparer1, comparer2);
        /// <summary>
        /// The first key is ordered by a comparer and the second by a delegate, and neither key
        /// type is constrained.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2>> MGroupBy<TS, TK1, TK2>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2)
            => GroupingCollection<TS, TK1, TK2>.Create(source, accessor1, accessor2, comparer1, Comparer.Create(comparing2));
        /// <summary>
        /// The first key is ordered by a delegate and the second by a comparer.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2>> MGroupBy<TS, TK1, TK2>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2)
            => GroupingCollection<TS, TK1, TK2>.Create(source, accessor1, accessor2, Comparer.Create(comparing1), comparer2);
        /// <summary>
        /// Both keys are ordered by delegates, and each is wrapped once by Comparer.Create.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2>> MGroupBy<TS, TK1, TK2>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2)
            => GroupingCollection<TS, TK1, TK2>.Create(source, accessor1, accessor2, Comparer.Create(comparing1), Comparer.Create(comparing2));

        /// <summary>
        /// All three keys use default ordering, so all three key types must implement IComparable.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3)
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
            where TK3 : IComparable<TK3>
            => GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>());
        /// <summary>
        /// Only the third key gets a comparer, and the first two use their defaults.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, IComparer<TK3> comparer3)
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
            => GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, Comparer.Create<TK1>(), Comparer.Create<TK2>(), comparer3);
        /// <summary>
        /// The third key is ordered by a delegate, and the first two keep their defaults.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TK3, TK3, int> comparing3)
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
            => GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create(comparing3));
        /// <summary>
        /// Only the middle key has a comparer, which is passed in the second slot of Create between
        /// the two defaults.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, IComparer<TK2> comparer2)
            where TK1 : IComparable<TK1>
            where TK3 : IComparable<TK3>
            => GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>());
        /// <summary>
        /// Only the middle key has an ordering given, as a delegate, and the first and third keys
        /// keep their defaults.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TK2, TK2, int> comparing2)
            where TK1 : IComparable<TK1>
            where TK3 : IComparable<TK3>
            => GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, Comparer.Create<TK1>(), Comparer.Create(comparing2), Comparer.Create<TK3>());
        /// <summary>
        /// The second and third keys have comparers, so only the first key needs IComparable.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
            where TK1 : IComparable<TK1>
            => GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, Comparer.Create<TK1>(), comparer2, comparer3);
        /// <summary>
        /// The second key is ordered by a comparer, the third by a delegate and the first by
        /// default.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3)
            where TK1 : IComparable<TK1>
            => GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, Comparer.Create<TK1>(), comparer2, Comparer.Create(comparing3));
        /// <summary>
        /// The second key is ordered by a delegate, the third by a comparer and the first by
        /// default.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3)
            where TK1 : IComparable<TK1>
            => GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, Comparer.Create<TK1>(), Comparer.Create(comparing2), comparer3);
        /// <summary>
        /// The second and third keys are ordered by delegates, and the first key keeps its default
        /// ordering.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3)
            where TK1 : IComparable<TK1>
            => GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, Comparer.Create<TK1>(), Comparer.Create(comparing2), Comparer.Create(comparing3));

        /// <summary>
        /// In this overload and every one below it, the first key's ordering is given explicitly.
        /// Here comparer1 alone leaves keys two and three on their defaults.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, IComparer<TK1> comparer1)
            where TK2 : IComparable<TK2>
            where TK3 : IComparable<TK3>
            => GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>());
        /// <summary>
        /// The first key is ordered by a delegate, and the other two keep their defaults.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TK1, TK1, int> comparing1)
            where TK2 : IComparable<TK2>
            where TK3 : IComparable<TK3>
            => GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>());
        /// <summary>
        /// The first and third keys have comparers, and the second sits between them in Create with
        /// its default ordering, which is why only TK2 is constrained.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, IComparer<TK1> comparer1, IComparer<TK3> comparer3)
            where TK2 : IComparable<TK2>
            => GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, comparer1, Comparer.Create<TK2>(), comparer3);
        /// <summary>
        /// The first key is ordered by a comparer, the third by a delegate and the second by
        /// default.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, IComparer<TK1> comparer1, Func<TK3, TK3, int> comparing3)
            where TK2 : IComparable<TK2>
            => GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, comparer1, Comparer.Create<TK2>(), Comparer.Create(comparing3));
        /// <summary>
        /// The first key is ordered by a delegate, the third by a comparer and the second by
        /// default.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TK1, TK1, int> comparing1, IComparer<TK3> comparer3)
            where TK2 : IComparable<TK2>
            => GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, Comparer.Create(comparing1), Comparer.Create<TK2>(), comparer3);
        /// <summary>
        /// The first and third keys are ordered by delegates, and the second keeps its default.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3)
            where TK2 : IComparable<TK2>
            => GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create(comparing3));
        /// <summary>
        /// The first two keys have comparers, so only the third relies on IComparable.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, IComparer<TK1> comparer1, IComparer<TK2> comparer2)
            where TK3 : IComparable<TK3>
            => GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, comparer1, comparer2, Comparer.Create<TK3>());
        /// <summary>
        /// The first key is ordered by a comparer, the second by a delegate and the third by its
        /// IComparable default.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2)
            where TK3 : IComparable<TK3>
            => GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, comparer1, Comparer.Create(comparing2), Comparer.Create<TK3>());
    }
}
