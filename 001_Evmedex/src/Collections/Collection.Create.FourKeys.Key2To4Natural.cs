/*
 * Builds four-key ordered collections. Each overload hands four things to the OrderedCollection
 * constructor: four key extractors, a factory that rebuilds an element from its four keys, and one
 * comparer per key. The result is returned through the ICollection interface. Every overload takes
 * an explicit ordering for the first key, either as an IComparer or as a comparison delegate, and
 * takes orderings for some mix of the other three. A delegate is wrapped with
 * Comparer.Create(delegate). A key given no ordering gets the parameterless Comparer.Create, and
 * its type is constrained to implement IComparable of itself. The comparers are always passed in
 * key order, so the nth comparer slot goes with evalN.
 */
using System;
using System.Collections.Generic;

namespace Evmedex.Collections
{
    public static partial class Collection
    {
        #region CreateComparer(s)

        /// <summary>
        /// Keys 2 and 3 are left to the parameterless Comparer.Create, which is why TK2 and TK3
        /// carry IComparable constraints. The delegates for keys 1 and 4 are wrapped and placed in
        /// the first and fourth slots. TK1 is never constrained in any overload because key 1
        /// always receives a caller-supplied ordering.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK4, TK4, int> comparing4) where TK2 : IComparable<TK2> where TK3 : IComparable<TK3>
        {
            // Arguments are forwarded with no null checks here. How null extractors, factories or
            // comparers behave is decided by OrderedCollection and Comparer.Create.
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create<TK4>(comparing4)));
        }
        /// <summary>
        /// Keys 2 and 4 fall back to the parameterless Comparer.Create, and keys 1 and 3 take the
        /// given comparers unchanged. Example: with TK2 = int and TK3 = string, an
        /// IComparer&lt;string&gt; as the last argument selects this overload over the one taking
        /// IComparer&lt;TK2&gt;. If both key types were string, the two overloads would fit equally
        /// and the call would not compile.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK3> comparer3) where TK2 : IComparable<TK2> where TK4 : IComparable<TK4>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(), comparer3, Comparer.Create<TK4>()));
        }
        /// <summary>
        /// The slots match the overload above, but key 3's ordering arrives as a delegate and is
        /// wrapped before it reaches the third slot. comparer1 passes through untouched.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK3, TK3, int> comparing3) where TK2 : IComparable<TK2> where TK4 : IComparable<TK4>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>()));
        }
        /// <summary>
        /// This mirrors the overload above: the key 1 delegate is wrapped and the key 3 comparer is
        /// passed as is. Keys 2 and 4 are left to the parameterless Comparer.Create.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, IComparer<TK3> comparer3) where TK2 : IComparable<TK2> where TK4 : IComparable<TK4>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), comparer3, Comparer.Create<TK4>()));
        }
        /// <summary>
        /// Both supplied orderings are delegates, each wrapped with its own key type argument. A
        /// lambda cannot convert to an interface type such as IComparer, so lambdas only ever match
        /// the Func parameters in this family.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3) where TK2 : IComparable<TK2> where TK4 : IComparable<TK4>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>()));
        }
        /// <summary>
        /// Only key 2 is left to its IComparable ordering. The three comparers go into slots 1, 3
        /// and 4 unchanged, so no wrapping happens in this overload.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK3> comparer3, IComparer<TK4> comparer4) where TK2 : IComparable<TK2>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(), comparer3, comparer4));
        }
        /// <summary>
        /// Key 4's delegate is the only one wrapped. The comparers for keys 1 and 3 pass straight
        /// through, and key 2 again takes the parameterless Comparer.Create.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4) where TK2 : IComparable<TK2>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(), comparer3, Comparer.Create<TK4>(comparing4)));
        }
        /// <summary>
        /// The wrapped delegate here belongs to key 3 and is placed between two forwarded
        /// comparers, which keeps the slot order from key 1 to key 4.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4) where TK2 : IComparable<TK2>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3), comparer4));
        }
        /// <summary>
        /// Keys 3 and 4 both arrive as delegates and are wrapped separately, so their parameter
        /// types must be TK3 and TK4 respectively. Key 1's comparer is forwarded.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4) where TK2 : IComparable<TK2>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>(comparing4)));
        }
        /// <summary>
        /// Key 1 is the only wrapped ordering. Keys 3 and 4 are given the same comparer objects the
        /// caller passed in, and key 2 uses the parameterless factory.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, IComparer<TK3> comparer3, IComparer<TK4> comparer4) where TK2 : IComparable<TK2>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), comparer3, comparer4));
        }
        /// <summary>
        /// The delegates for keys 1 and 4 are wrapped and key 3's comparer is forwarded. Key 2 must
        /// be IComparable&lt;TK2&gt; because its slot gets the parameterless Comparer.Create.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4) where TK2 : IComparable<TK2>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), comparer3, Comparer.Create<TK4>(comparing4)));
        }
        /// <summary>
        /// The first two supplied orderings are delegates and the last is an IComparer. The
        /// argument shapes alone therefore decide that key 4 is the one given as a comparer object.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4) where TK2 : IComparable<TK2>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3), comparer4));
        }
        /// <summary>
        /// All three supplied orderings are delegates, each wrapped for its own key. Only key 2 is
        /// left to the parameterless factory.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4) where TK2 : IComparable<TK2>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>(comparing4)));
        }
        /// <summary>
        /// This overload requires IComparable for both keys 3 and 4. The two given comparers fill
        /// slots 1 and 2 unchanged.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2) where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>()));
        }
        /// <summary>
        /// Key 2's delegate is wrapped for slot 2. Slot 1 takes comparer1 as given, and slots 3 and
        /// 4 get the parameterless comparers.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2) where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>()));
        }
        /// <summary>
        /// Key 1 is wrapped and key 2 forwarded, the reverse of the overload above, so the shape of
        /// the first ordering argument chooses between the two.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2) where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>()));
        }
        /// <summary>
        /// Both leading keys come as delegates and are wrapped in key order. Keys 3 and 4 fall to
        /// the parameterless Comparer.Create.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2) where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>()));
        }
        /// <summary>
        /// Only key 3 relies on IComparable&lt;TK3&gt;. The other three comparers, including the
        /// one for key 4, are forwarded without change.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK4> comparer4) where TK3 : IComparable<TK3>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, comparer2, Comparer.Create<TK3>(), comparer4));
        }
        /// <summary>
        /// Wraps the key 4 delegate and forwards the comparers for keys 1 and 2. TK3 is the only
        /// constrained key type.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK4, TK4, int> comparing4) where TK3 : IComparable<TK3>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>(comparing4)));
        }
        /// <summary>
        /// Key 2 is the only wrapped delegate and sits between two forwarded comparers. Key 3 takes
        /// the parameterless Comparer.Create.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK4> comparer4) where TK3 : IComparable<TK3>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(), comparer4));
        }
        /// <summary>
        /// Keys 2 and 4 are wrapped from delegates, key 1 is forwarded, and key 3 keeps its
        /// IComparable ordering.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK4, TK4, int> comparing4) where TK3 : IComparable<TK3>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>(comparing4)));
        }
        /// <summary>
        /// Wraps only the key 1 delegate. The comparers for keys 2 and 4 pass through, and slot 3
        /// gets the parameterless comparer.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK4> comparer4) where TK3 : IComparable<TK3>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), comparer2, Comparer.Create<TK3>(), comparer4));
        }
        /// <summary>
        /// Keys 1 and 4 are wrapped and key 2's comparer is forwarded. Another overload has the
        /// same shape but forwards a key 3 comparer, and the two differ only in the IComparer type
        /// argument, TK2 versus TK3.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK4, TK4, int> comparing4) where TK3 : IComparable<TK3>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>(comparing4)));
        }
        /// <summary>
        /// Keys 1 and 2 are wrapped and key 4's comparer is forwarded. Key 3 is the only key
        /// ordered by the parameterless factory.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK4> comparer4) where TK3 : IComparable<TK3>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(), comparer4));
        }
        /// <summary>
        /// Three delegates are wrapped, one per supplied key, into slots 1, 2 and 4. Slot 3 gets
        /// the parameterless comparer.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK4, TK4, int> comparing4) where TK3 : IComparable<TK3>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>(comparing4)));
        }
        /// <summary>
        /// Only key 4 depends on IComparable&lt;TK4&gt;. The comparers for keys 1 to 3 are passed
        /// straight into the first three slots.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3) where TK4 : IComparable<TK4>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, comparer2, comparer3, Comparer.Create<TK4>()));
        }
        /// <summary>
        /// Key 3's delegate is wrapped and placed after the two forwarded comparers. Key 4 uses the
        /// parameterless Comparer.Create.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3) where TK4 : IComparable<TK4>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, comparer2, Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>()));
        }
        /// <summary>
        /// Key 2 is wrapped from its delegate, keys 1 and 3 keep the caller's comparers, and key 4
        /// is left to its IComparable ordering.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3) where TK4 : IComparable<TK4>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(comparing2), comparer3, Comparer.Create<TK4>()));
        }
        /// <summary>
        /// Wraps the delegates for keys 2 and 3, forwards comparer1, and gives slot 4 the
        /// parameterless comparer.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3) where TK4 : IComparable<TK4>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>()));
        }
        /// <summary>
        /// Wraps only key 1 and forwards the comparers for keys 2 and 3 into their own slots.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK3> comparer3) where TK4 : IComparable<TK4>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), comparer2, comparer3, Comparer.Create<TK4>()));
        }
        /// <summary>
        /// Keys 1 and 3 are wrapped, key 2 is forwarded, and key 4 takes the parameterless factory.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3) where TK4 : IComparable<TK4>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), comparer2, Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>()));
        }
        /// <summary>
        /// Keys 1 and 2 are wrapped and key 3's comparer is forwarded. Key 4 again must implement
        /// IComparable&lt;TK4&gt;.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3) where TK4 : IComparable<TK4>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2), comparer3, Comparer.Create<TK4>()));
        }
        /// <summary>
        /// All three supplied orderings are delegates, wrapped into slots 1 to 3, which leaves TK4
        /// as the only constrained type.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3) where TK4 : IComparable<TK4>
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>()));
        }
        /// <summary>
        /// No key type is constrained because all four comparers are supplied. Every argument is
        /// passed to the constructor as received, with nothing wrapped.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, comparer2, comparer3, comparer4));
        }
        /// <summary>
        /// All four orderings are supplied, so no type constraint applies. Only the key 4 delegate
        /// is wrapped.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, comparer2, comparer3, Comparer.Create<TK4>(comparing4)));
        }
        /// <summary>
        /// Key 3's delegate is wrapped, and the comparers for keys 1, 2 and 4 are forwarded.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, comparer2, Comparer.Create<TK3>(comparing3), comparer4));
        }
        /// <summary>
        /// Keys 3 and 4 are wrapped from delegates, while keys 1 and 2 keep the caller's comparers.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, comparer2, Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>(comparing4)));
        }
        /// <summary>
        /// Only the key 2 delegate is wrapped. The other three slots take comparers exactly as
        /// passed.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(comparing2), comparer3, comparer4));
        }
        /// <summary>
        /// Keys 2 and 4 arrive as delegates and are wrapped, and the comparers for keys 1 and 3 are
        /// forwarded.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(comparing2), comparer3, Comparer.Create<TK4>(comparing4)));
        }
        /// <summary>
        /// Keys 2 and 3 are wrapped and key 4's comparer is forwarded. In every unconstrained
        /// overload here, key 1 is given as an IComparer rather than a delegate.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
        {
            return (new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(comparing3), comparer4));
        }
        #endregion
    }
}
