/*
 * Extension overloads of MGroupBy for three and four keys, all reducing to one call of
 * GroupingCollection.Create with one accessor and one IComparer per key, in key order. Each key's
 * ordering comes in one of three forms: an IComparer passed through unchanged, a Func<T, T, int>
 * wrapped by Comparer.Create(func), or nothing, in which case Comparer.Create<T>() is used. The
 * third form appears only where the key type carries an IComparable<T> constraint. The overloads
 * hold no state and do nothing beyond choosing these comparers, so which overload a call binds to
 * decides only how each key's comparer is built.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Evmedex.Collections
{
    public static partial class Collection
    {
        /// <summary>
        /// Key 1 takes a comparison delegate, key 2 a ready IComparer, and key 3 has no argument,
        /// so it needs the IComparable&lt;TK3&gt; constraint. That constraint is what lets
        /// Comparer.Create&lt;TK3&gt;() compile here.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2) where TK3 : IComparable<TK3>
        {
            // Comparers go to Create in the same order as the accessors. When two key types
            // coincide, the compiler cannot catch a swapped pair, so the position alone ties each
            // comparer to its accessor.
            return GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, Comparer.Create(comparing1), comparer2, Comparer.Create<TK3>());
        }
        /// <summary>
        /// Same as the previous overload except key 2 is also a delegate. A lambda such as (a, b)
        /// =&gt; a.Length - b.Length binds here rather than to the IComparer form, because a lambda
        /// converts to Func&lt;TK2, TK2, int&gt; but not to an interface.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2) where TK3 : IComparable<TK3>
        {
            return GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create<TK3>());
        }
        /// <summary>
        /// The only three-key form with no IComparable constraint, because every key's ordering is
        /// supplied by the caller. It suits key types that have no natural ordering of their own.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
        {
            // The comparers are forwarded as given, with no wrapping and no defaulting.
            return GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, comparer1, comparer2, comparer3);
        }
        /// <summary>
        /// Keys 1 and 2 use caller comparers and key 3 a delegate. Comparer.Create(comparing3)
        /// turns the delegate into the IComparer&lt;TK3&gt; that Create expects.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3)
        {
            return GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, comparer1, comparer2, Comparer.Create(comparing3));
        }
        /// <summary>
        /// Only the middle key is a delegate. Overload resolution picks this form by the static
        /// type of each ordering argument, position by position, so the delegate must be in the
        /// key-2 slot.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3)
        {
            return GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, comparer1, Comparer.Create(comparing2), comparer3);
        }
        /// <summary>
        /// Key 1 keeps the caller's IComparer while keys 2 and 3 are wrapped delegates. A call
        /// passing comparer1 plus two lambdas lands here.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3)
        {
            return GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, comparer1, Comparer.Create(comparing2), Comparer.Create(comparing3));
        }
        /// <summary>
        /// The mirror of the previous form: only key 1 arrives as a delegate, and keys 2 and 3 use
        /// caller comparers.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
        {
            return GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, Comparer.Create(comparing1), comparer2, comparer3);
        }
        /// <summary>
        /// Delegates at keys 1 and 3 with an IComparer at key 2. This covers the remaining mixed
        /// case of three explicit orderings.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3)
        {
            return GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, Comparer.Create(comparing1), comparer2, Comparer.Create(comparing3));
        }
        /// <summary>
        /// Keys 1 and 2 are delegates and key 3 an IComparer. Each delegate is wrapped separately,
        /// so keys 1 and 2 get distinct comparer objects.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3)
        {
            return GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, Comparer.Create(comparing1), Comparer.Create(comparing2), comparer3);
        }
        /// <summary>
        /// All three orderings are delegates, for example three lambdas. Every one is wrapped by
        /// Comparer.Create before reaching Create.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3>> MGroupBy<TS, TK1, TK2, TK3>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3)
        {
            return GroupingCollection<TS, TK1, TK2, TK3>.Create(source, accessor1, accessor2, accessor3, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create(comparing3));
        }
        /// <summary>
        /// Four-key form with no ordering arguments, so all four key types must implement
        /// IComparable of themselves. For example, int year, month, day and hour selectors bind
        /// here, with each key compared through Comparer.Create&lt;int&gt;().
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
        {
            // Each Comparer.Create<TKn>() call is evaluated separately for its own key type. Equal
            // key types therefore still get one comparer per position.
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create<TK4>());
        }
        /// <summary>
        /// From here to the overload taking comparer1, key 1 always uses its natural ordering and
        /// only keys 2 to 4 vary. A single trailing IComparer is matched to a key purely by its
        /// type argument, so IComparer&lt;TK4&gt; means key 4 here.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, IComparer<TK4> comparer4) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>(), comparer4);
        }
        /// <summary>
        /// Key 4 is a delegate and the other three are natural. The TK4 constraint is dropped
        /// because the caller supplies that key's ordering.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, Func<TK4, TK4, int> comparing4) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create(comparing4));
        }
        /// <summary>
        /// The lone argument is an IComparer&lt;TK3&gt;, so key 3 is custom and keys 1, 2 and 4
        /// fall back to Comparer.Create&lt;T&gt;(). Only those three types keep the IComparable
        /// constraint.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, IComparer<TK3> comparer3) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK4 : IComparable<TK4>
        {
            // The comparer sits in the third comparer slot, matching accessor3. Moving it would
            // pair key 3's ordering with a different accessor.
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create<TK2>(), comparer3, Comparer.Create<TK4>());
        }
        /// <summary>
        /// Delegate variant of the key-3-only case; Comparer.Create(comparing3) wraps it for
        /// Create.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, Func<TK3, TK3, int> comparing3) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK4 : IComparable<TK4>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create(comparing3), Comparer.Create<TK4>());
        }
        /// <summary>
        /// Keys 3 and 4 both come from the caller, leaving only TK1 and TK2 under the IComparable
        /// constraint.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, IComparer<TK3> comparer3, IComparer<TK4> comparer4) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create<TK2>(), comparer3, comparer4);
        }
        /// <summary>
        /// Key 3 uses an IComparer and key 4 a delegate, with keys 1 and 2 natural.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create<TK2>(), comparer3, Comparer.Create(comparing4));
        }
        /// <summary>
        /// Key 3 uses a delegate and key 4 an IComparer. This reverses the previous overload so any
        /// mix of the two forms on keys 3 and 4 resolves.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create(comparing3), comparer4);
        }
        /// <summary>
        /// Both trailing keys are delegates. Two lambdas after the four accessors bind here when
        /// only keys 3 and 4 need custom ordering.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create(comparing3), Comparer.Create(comparing4));
        }
        /// <summary>
        /// Only key 2 is custom, given as an IComparer&lt;TK2&gt;. Keys 1, 3 and 4 must be
        /// IComparable of themselves.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, IComparer<TK2> comparer2) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>());
        }
        /// <summary>
        /// Delegate form of the key-2-only case.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, Func<TK2, TK2, int> comparing2) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>());
        }
        /// <summary>
        /// Keys 2 and 4 are custom while key 3 stays natural, so the comparer list has a natural
        /// entry between two caller ones.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, IComparer<TK2> comparer2, IComparer<TK4> comparer4) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>(), comparer4);
        }
        /// <summary>
        /// Key 2 uses an IComparer, key 4 a delegate, and key 3 stays natural.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, IComparer<TK2> comparer2, Func<TK4, TK4, int> comparing4) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>(), Comparer.Create(comparing4));
        }
        /// <summary>
        /// Key 2 uses a delegate, key 4 an IComparer, and key 3 stays natural.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, Func<TK2, TK2, int> comparing2, IComparer<TK4> comparer4) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create(comparing2), Comparer.Create<TK3>(), comparer4);
        }
        /// <summary>
        /// Keys 2 and 4 are both delegates. Their wrapped comparers are placed in slots two and
        /// four, and Comparer.Create&lt;TK3&gt;() fills slot three.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, Func<TK2, TK2, int> comparing2, Func<TK4, TK4, int> comparing4) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create(comparing2), Comparer.Create<TK3>(), Comparer.Create(comparing4));
        }
        /// <summary>
        /// Keys 2 and 3 are custom IComparers, so key 4 keeps its natural ordering along with key
        /// 1.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, IComparer<TK2> comparer2, IComparer<TK3> comparer3) where TK1 : IComparable<TK1> where TK4 : IComparable<TK4>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), comparer2, comparer3, Comparer.Create<TK4>());
        }
        /// <summary>
        /// Key 2 uses an IComparer and key 3 a delegate, with key 4 natural.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3) where TK1 : IComparable<TK1> where TK4 : IComparable<TK4>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), comparer2, Comparer.Create(comparing3), Comparer.Create<TK4>());
        }
        /// <summary>
        /// Key 2 uses a delegate and key 3 an IComparer, with key 4 natural.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3) where TK1 : IComparable<TK1> where TK4 : IComparable<TK4>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create(comparing2), comparer3, Comparer.Create<TK4>());
        }
        /// <summary>
        /// Keys 2 and 3 are delegates. Only the outer keys, 1 and 4, are constrained to
        /// IComparable.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3) where TK1 : IComparable<TK1> where TK4 : IComparable<TK4>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create(comparing2), Comparer.Create(comparing3), Comparer.Create<TK4>());
        }
        /// <summary>
        /// Keys 2 to 4 all come from the caller as IComparers, so the sole remaining constraint is
        /// on TK1.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4) where TK1 : IComparable<TK1>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), comparer2, comparer3, comparer4);
        }
        /// <summary>
        /// Like the previous overload, but key 4's ordering is a delegate that gets wrapped.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, IComparer<TK2> comparer2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4) where TK1 : IComparable<TK1>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), comparer2, comparer3, Comparer.Create(comparing4));
        }
        /// <summary>
        /// Key 3 alone is a delegate among the three custom keys.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4) where TK1 : IComparable<TK1>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), comparer2, Comparer.Create(comparing3), comparer4);
        }
        /// <summary>
        /// Key 2 uses an IComparer and keys 3 and 4 use delegates.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4) where TK1 : IComparable<TK1>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), comparer2, Comparer.Create(comparing3), Comparer.Create(comparing4));
        }
        /// <summary>
        /// Key 2 alone is a delegate among the three custom keys.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, IComparer<TK4> comparer4) where TK1 : IComparable<TK1>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create(comparing2), comparer3, comparer4);
        }
        /// <summary>
        /// Delegates on keys 2 and 4 with an IComparer on key 3.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4) where TK1 : IComparable<TK1>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create(comparing2), comparer3, Comparer.Create(comparing4));
        }
        /// <summary>
        /// Delegates on keys 2 and 3 with an IComparer on key 4.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4) where TK1 : IComparable<TK1>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create(comparing2), Comparer.Create(comparing3), comparer4);
        }
        /// <summary>
        /// All three custom keys are delegates. With three lambdas after the four accessors, the
        /// call binds here, and key 1 is still natural.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4) where TK1 : IComparable<TK1>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create(comparing2), Comparer.Create(comparing3), Comparer.Create(comparing4));
        }
        /// <summary>
        /// Only this overload and the next let a four-key caller order key 1, and both leave keys 2
        /// to 4 natural. An IComparer&lt;TK1&gt; is told apart from the single-comparer overloads
        /// above only by its type argument.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, IComparer<TK1> comparer1) where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create<TK4>());
        }
        /// <summary>
        /// Delegate form of the previous overload: key 1 is wrapped by Comparer.Create(comparing1),
        /// and keys 2 to 4 need IComparable of themselves.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source, Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4, Func<TK1, TK1, int> comparing1) where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
        {
            return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create<TK4>());
        }
    }
}
