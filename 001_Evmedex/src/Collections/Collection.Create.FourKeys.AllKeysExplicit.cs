/*
 * Offers overloads that build a four-key OrderedCollection from four key extractors, a factory
 * that rebuilds an element from its four keys, and one ordering per key. Each ordering may be an
 * IComparer or a comparison delegate. Delegates are converted through Comparer.Create, and
 * comparers pass through unchanged, so every overload ends in the same constructor call with the
 * arguments kept in key order. The caller picks an overload only by the argument types in each
 * slot, for example a lambda in one slot and a comparer object in another.
 */
using System;
using System.Collections.Generic;

namespace Evmedex.Collections
{
    public static partial class Collection
    {
        /// <summary>
        /// Only the first key takes a ready IComparer, and the other three orderings are lambdas,
        /// each wrapped by Comparer.Create. A lambda cannot convert to IComparer, so a call with a
        /// comparer object followed by three lambdas resolves to this overload.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(
             Func<TE, TK1> eval1,
             Func<TE, TK2> eval2,
             Func<TE, TK3> eval3,
             Func<TE, TK4> eval4,
             Func<TK1, TK2, TK3, TK4, TE> creation,
             IComparer<TK1> comparer1,
             Func<TK2, TK2, int> comparing2,
             Func<TK3, TK3, int> comparing3,
             Func<TK4, TK4, int> comparing4)
             => new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create(comparing2), Comparer.Create(comparing3), Comparer.Create(comparing4));

        /// <summary>
        /// The first key is ordered by a delegate and the remaining three by comparer objects,
        /// which reach the constructor exactly as given.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(
            Func<TE, TK1> eval1,
            Func<TE, TK2> eval2,
            Func<TE, TK3> eval3,
            Func<TE, TK4> eval4,
            Func<TK1, TK2, TK3, TK4, TE> creation,
            Func<TK1, TK1, int> comparing1,
            IComparer<TK2> comparer2,
            IComparer<TK3> comparer3,
            IComparer<TK4> comparer4)
            => new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), comparer2, comparer3, comparer4);

        /// <summary>
        /// Delegates are used for the first and fourth keys and comparer objects for the second and
        /// third, so only the two delegates are wrapped.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(
            Func<TE, TK1> eval1,
            Func<TE, TK2> eval2,
            Func<TE, TK3> eval3,
            Func<TE, TK4> eval4,
            Func<TK1, TK2, TK3, TK4, TE> creation,
            Func<TK1, TK1, int> comparing1,
            IComparer<TK2> comparer2,
            IComparer<TK3> comparer3,
            Func<TK4, TK4, int> comparing4)
            => new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), comparer2, comparer3, Comparer.Create(comparing4));

        /// <summary>
        /// Delegates are used for the first and third keys and comparer objects for the second and
        /// fourth.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(
            Func<TE, TK1> eval1,
            Func<TE, TK2> eval2,
            Func<TE, TK3> eval3,
            Func<TE, TK4> eval4,
            Func<TK1, TK2, TK3, TK4, TE> creation,
            Func<TK1, TK1, int> comparing1,
            IComparer<TK2> comparer2,
            Func<TK3, TK3, int> comparing3,
            IComparer<TK4> comparer4)
            => new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), comparer2, Comparer.Create(comparing3), comparer4);

        /// <summary>
        /// Only the second key comes with a comparer object, and keys one, three and four are
        /// ordered by delegates wrapped through Comparer.Create.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(
            Func<TE, TK1> eval1,
            Func<TE, TK2> eval2,
            Func<TE, TK3> eval3,
            Func<TE, TK4> eval4,
            Func<TK1, TK2, TK3, TK4, TE> creation,
            Func<TK1, TK1, int> comparing1,
            IComparer<TK2> comparer2,
            Func<TK3, TK3, int> comparing3,
            Func<TK4, TK4, int> comparing4)
            => new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), comparer2, Comparer.Create(comparing3), Comparer.Create(comparing4));

        /// <summary>
        /// Delegates are used for the first two keys and comparer objects for the last two.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(
            Func<TE, TK1> eval1,
            Func<TE, TK2> eval2,
            Func<TE, TK3> eval3,
            Func<TE, TK4> eval4,
            Func<TK1, TK2, TK3, TK4, TE> creation,
            Func<TK1, TK1, int> comparing1,
            Func<TK2, TK2, int> comparing2,
            IComparer<TK3> comparer3,
            IComparer<TK4> comparer4)
            => new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), Comparer.Create(comparing2), comparer3, comparer4);

        /// <summary>
        /// Only the third key has a comparer object, and the other three are delegates.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(
            Func<TE, TK1> eval1,
            Func<TE, TK2> eval2,
            Func<TE, TK3> eval3,
            Func<TE, TK4> eval4,
            Func<TK1, TK2, TK3, TK4, TE> creation,
            Func<TK1, TK1, int> comparing1,
            Func<TK2, TK2, int> comparing2,
            IComparer<TK3> comparer3,
            Func<TK4, TK4, int> comparing4)
            => new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), Comparer.Create(comparing2), comparer3, Comparer.Create(comparing4));

        /// <summary>
        /// Only the fourth key has a comparer object, and the first three keys are ordered by
        /// delegates.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(
            Func<TE, TK1> eval1,
            Func<TE, TK2> eval2,
            Func<TE, TK3> eval3,
            Func<TE, TK4> eval4,
            Func<TK1, TK2, TK3, TK4, TE> creation,
            Func<TK1, TK1, int> comparing1,
            Func<TK2, TK2, int> comparing2,
            Func<TK3, TK3, int> comparing3,
            IComparer<TK4> comparer4)
            => new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create(comparing3), comparer4);

        /// <summary>
        /// All four orderings are delegates, so Comparer.Create runs four times, once per key,
        /// before the constructor is called. A call site with four lambdas matches this overload.
        /// </summary>
        public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(
            Func<TE, TK1> eval1,
            Func<TE, TK2> eval2,
            Func<TE, TK3> eval3,
            Func<TE, TK4> eval4,
            Func<TK1, TK2, TK3, TK4, TE> creation,
            Func<TK1, TK1, int> comparing1,
            Func<TK2, TK2, int> comparing2,
            Func<TK3, TK3, int> comparing3,
            Func<TK4, TK4, int> comparing4)
            => new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create(comparing3), Comparer.Create(comparing4));
    }
}
