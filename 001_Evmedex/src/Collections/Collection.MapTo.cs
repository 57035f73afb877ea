/*
 * Builds an IAutoMapCollection from a source sequence by forwarding four pairs of key selectors
 * and an updater to AutoMapCollection.Create, together with one comparer per key level. Each pair
 * has one getter that reads the key from a source item and one that reads it from a target item.
 * The overloads differ only in how each comparer is supplied. A ready IComparer is passed through,
 * a Func<T, T, int> is wrapped by Comparer.Create<T>(func), and an omitted comparer is replaced by
 * the parameterless Comparer.Create<T>(), where a where clause requires that key type to implement
 * IComparable<T>. None of the overloads does anything beyond this forwarding.
 */
using System;
using System.Collections.Generic;

namespace Evmedex.Collections
{
    public static partial class Collection
    {
        /// <summary>
        /// In this overload only key one falls back to the parameterless comparer, which is why TK1
        /// alone carries the IComparable constraint. Keys two and three take IComparer objects, and
        /// key four takes a comparison delegate. A lambda can bind only to a Func parameter, never
        /// to IComparer&lt;T&gt;, so the kind of each comparer argument decides which overload the
        /// compiler picks. For example, passing an IComparer for key two, an IComparer for key
        /// three and a lambda for key four resolves here.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            IComparer<TK2> comparer2,
            IComparer<TK3> comparer3,
            Func<TK4, TK4, int> comparing4)
            where TK1 : IComparable<TK1>
        {
            // The selectors and the updater reach Create unchanged and in the same pairing: for
            // each level the source getter comes first, then the target getter. Create always
            // receives the comparers in key order one to four, even though each overload's own
            // parameter list leaves out the defaulted keys. So the Nth comparer parameter of an
            // overload is not always the comparer for key N.
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                comparer2,
                comparer3,
                Comparer.Create<TK4>(comparing4));
        }

        /// <summary>
        /// This overload follows the same pattern, with key one defaulting. Key three arrives as a
        /// delegate and key four as an IComparer. comparing3 is wrapped by
        /// Comparer.Create&lt;TK3&gt;, so Create gets a comparer in the third position just as it
        /// does when an IComparer is passed. A caller who writes a lambda for key three and passes
        /// an existing comparer instance for key four lands here.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            IComparer<TK2> comparer2,
            Func<TK3, TK3, int> comparing3,
            IComparer<TK4> comparer4)
           where TK1 : IComparable<TK1>
        {
            // For example, with TK1 as int, Create receives Comparer.Create<int>(), comparer2,
            // Comparer.Create<TK3>(comparing3) and comparer4, in that order.
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                comparer2,
                Comparer.Create<TK3>(comparing3),
                comparer4);
        }

        /// <summary>
        /// Key one defaults here, key two is an IComparer, and keys three and four are both
        /// delegates, each wrapped separately by Comparer.Create. The two delegates are
        /// independent, so giving the same lambda type for both does not merge them.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            IComparer<TK2> comparer2,
            Func<TK3, TK3, int> comparing3,
            Func<TK4, TK4, int> comparing4)
           where TK1 : IComparable<TK1>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                comparer2,
                Comparer.Create<TK3>(comparing3),
                Comparer.Create<TK4>(comparing4));
        }

        /// <summary>
        /// Key two is now the delegate and keys three and four are IComparer objects, while key one
        /// still defaults through its IComparable constraint. Only comparing2 goes through
        /// Comparer.Create with an argument.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            Func<TK2, TK2, int> comparing2,
            IComparer<TK3> comparer3,
            IComparer<TK4> comparer4)
           where TK1 : IComparable<TK1>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                Comparer.Create<TK2>(comparing2),
                comparer3,
                comparer4);
        }

        /// <summary>
        /// Here key one defaults, key three is an IComparer, and keys two and four are delegates.
        /// Each delegate is wrapped at its own key position, so Create sees the comparers in order
        /// one, two, three, four regardless of which were wrapped.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            Func<TK2, TK2, int> comparing2,
            IComparer<TK3> comparer3,
            Func<TK4, TK4, int> comparing4)
           where TK1 : IComparable<TK1>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                Comparer.Create<TK2>(comparing2),
                comparer3,
                Comparer.Create<TK4>(comparing4));
        }

        /// <summary>
        /// Key one defaults, keys two and three are delegates and key four is an IComparer. Passing
        /// two lambdas followed by a comparer object selects this overload.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            Func<TK2, TK2, int> comparing2,
            Func<TK3, TK3, int> comparing3,
            IComparer<TK4> comparer4)
           where TK1 : IComparable<TK1>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                Comparer.Create<TK2>(comparing2),
                Comparer.Create<TK3>(comparing3),
                comparer4);
        }

        /// <summary>
        /// Every comparer in this overload except key one's arrives as a delegate, so three
        /// separate Comparer.Create calls with arguments and one parameterless call feed Create.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            Func<TK2, TK2, int> comparing2,
            Func<TK3, TK3, int> comparing3,
            Func<TK4, TK4, int> comparing4)
           where TK1 : IComparable<TK1>
        {
            // For example, with TK1 as string and three lambdas, the arguments become
            // Comparer.Create<string>(), then the wrapped comparing2, comparing3 and comparing4.
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                Comparer.Create<TK2>(comparing2),
                Comparer.Create<TK3>(comparing3),
                Comparer.Create<TK4>(comparing4));
        }

        /// <summary>
        /// The constraints here are reversed from the overloads above: key one is the only comparer
        /// the caller supplies, and keys two, three and four must each implement IComparable. The
        /// parameterless Comparer.Create is then called for each of those three key types.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            IComparer<TK1> comparer1)
           where TK2 : IComparable<TK2>
           where TK3 : IComparable<TK3>
           where TK4 : IComparable<TK4>
        {
            // comparer1 is passed as is, and the other three positions are filled by the
            // parameterless Comparer.Create for TK2, TK3 and TK4.
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                comparer1,
                Comparer.Create<TK2>(),
                Comparer.Create<TK3>(),
                Comparer.Create<TK4>());
        }

        /// <summary>
        /// This overload matches the previous one except that key one arrives as a comparison
        /// delegate and is wrapped by Comparer.Create&lt;TK1&gt;(comparing1). Keys two to four
        /// still take their comparers from the parameterless Create under their IComparable
        /// constraints.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            Func<TK1, TK1, int> comparing1)
           where TK2 : IComparable<TK2>
           where TK3 : IComparable<TK3>
           where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(comparing1),
                Comparer.Create<TK2>(),
                Comparer.Create<TK3>(),
                Comparer.Create<TK4>());
        }

        /// <summary>
        /// Keys one and four are supplied here, and keys two and three default under their
        /// IComparable constraints. The second comparer argument therefore applies to key four, not
        /// key two. When TK3 and TK4 are the same type, this signature and the one taking comparer3
        /// have identical parameter types, so a positional call cannot choose between them; naming
        /// the argument comparer4 or comparer3 selects one.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            IComparer<TK1> comparer1,
            IComparer<TK4> comparer4)
           where TK2 : IComparable<TK2>
           where TK3 : IComparable<TK3>
        {
            // Trace: Create receives comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>() and
            // comparer4, so the caller's second argument ends up in the fourth comparer slot.
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                comparer1,
                Comparer.Create<TK2>(),
                Comparer.Create<TK3>(),
                comparer4);
        }

        /// <summary>
        /// Key one is an IComparer and key four is a delegate, with keys two and three defaulting.
        /// If TK3 equals TK4, this overload shares its parameter types with the overload that takes
        /// comparing3 in the same position, and a named argument is needed to tell them apart.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            IComparer<TK1> comparer1,
            Func<TK4, TK4, int> comparing4)
           where TK2 : IComparable<TK2>
           where TK3 : IComparable<TK3>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                comparer1,
                Comparer.Create<TK2>(),
                Comparer.Create<TK3>(),
                Comparer.Create<TK4>(comparing4));
        }

        /// <summary>
        /// Key one arrives as a delegate, key four as an IComparer, and keys two and three default.
        /// The same ambiguity with the key-three form arises when TK3 and TK4 are one type.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            Func<TK1, TK1, int> comparing1,
            IComparer<TK4> comparer4)
           where TK2 : IComparable<TK2>
           where TK3 : IComparable<TK3>
        {
            // Only comparing1 is wrapped with an argument here. Keys two and three use the
            // parameterless Create, and comparer4 passes through in the last position.
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(comparing1),
                Comparer.Create<TK2>(),
                Comparer.Create<TK3>(),
                comparer4);
        }

        /// <summary>
        /// Both supplied comparers are delegates here, for keys one and four, and each is wrapped
        /// by its own Comparer.Create call. Keys two and three rely on IComparable through the
        /// parameterless Create.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            Func<TK1, TK1, int> comparing1,
            Func<TK4, TK4, int> comparing4)
           where TK2 : IComparable<TK2>
           where TK3 : IComparable<TK3>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(comparing1),
                Comparer.Create<TK2>(),
                Comparer.Create<TK3>(),
                Comparer.Create<TK4>(comparing4));
        }

        /// <summary>
        /// This group supplies keys one and three, while keys two and four default under
        /// IComparable constraints. The second comparer argument therefore goes to key three. This
        /// overload is the counterpart of the one taking comparer1 and comparer4, and the two
        /// become ambiguous when TK3 and TK4 are the same type.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            IComparer<TK1> comparer1,
            IComparer<TK3> comparer3)
           where TK2 : IComparable<TK2>
           where TK4 : IComparable<TK4>
        {
            // Create receives comparer1, Comparer.Create<TK2>(), comparer3 and
            // Comparer.Create<TK4>(), so the two defaulted keys sit in the second and fourth
            // slots.
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                comparer1,
                Comparer.Create<TK2>(),
                comparer3,
                Comparer.Create<TK4>());
        }

        /// <summary>
        /// Key one is an IComparer and key three is a delegate wrapped by
        /// Comparer.Create&lt;TK3&gt;(comparing3). Keys two and four default.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            IComparer<TK1> comparer1,
            Func<TK3, TK3, int> comparing3)
           where TK2 : IComparable<TK2>
           where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                comparer1,
                Comparer.Create<TK2>(),
                Comparer.Create<TK3>(comparing3),
                Comparer.Create<TK4>());
        }

        /// <summary>
        /// Key one is a delegate and key three an IComparer, with keys two and four built by the
        /// parameterless Create under their IComparable constraints.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            Func<TK1, TK1, int> comparing1,
            IComparer<TK3> comparer3)
           where TK2 : IComparable<TK2>
           where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(comparing1),
                Comparer.Create<TK2>(),
                comparer3,
                Comparer.Create<TK4>());
        }

        /// <summary>
        /// Both comparers are delegates here, for keys one and three, and each is wrapped at its
        /// own position before Create is called. Keys two and four fall back to the parameterless
        /// Create.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            Func<TK1, TK1, int> comparing1,
            Func<TK3, TK3, int> comparing3)
           where TK2 : IComparable<TK2>
           where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(comparing1),
                Comparer.Create<TK2>(),
                Comparer.Create<TK3>(comparing3),
                Comparer.Create<TK4>());
        }

        /// <summary>
        /// In this last group only key two defaults, so TK2 alone must implement IComparable. The
        /// three comparer parameters belong to keys one, three and four in that order, and all
        /// three are IComparer objects that pass straight through.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            IComparer<TK1> comparer1,
            IComparer<TK3> comparer3,
            IComparer<TK4> comparer4)
           where TK2 : IComparable<TK2>
        {
            // Create receives comparer1, Comparer.Create<TK2>(), comparer3 and comparer4; the
            // parameterless call is the only comparer built inside this overload.
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                comparer1,
                Comparer.Create<TK2>(),
                comparer3,
                comparer4);
        }

        /// <summary>
        /// Keys one and three are IComparer objects, key four is a delegate, and key two defaults.
        /// This signature has the same parameter shape as the overload in which key one defaults
        /// and keys two, three and four take IComparer, IComparer and a delegate. When TK1 and TK2
        /// are the same type, a positional call matches both, and naming comparer1 or comparer2
        /// resolves it.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            IComparer<TK1> comparer1,
            IComparer<TK3> comparer3,
            Func<TK4, TK4, int> comparing4)
           where TK2 : IComparable<TK2>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                comparer1,
                Comparer.Create<TK2>(),
                comparer3,
                Comparer.Create<TK4>(comparing4));
        }

        /// <summary>
        /// Key one is an IComparer, key three a delegate and key four an IComparer, with key two
        /// defaulting. This shape matches the key-one-defaulting overload that has the same
        /// argument kinds whenever TK1 and TK2 share a type.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            IComparer<TK1> comparer1,
            Func<TK3, TK3, int> comparing3,
            IComparer<TK4> comparer4)
           where TK2 : IComparable<TK2>
        {
            // For example, with TK2 as int, Create receives comparer1, Comparer.Create<int>(), the
            // wrapped comparing3 and comparer4.
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                comparer1,
                Comparer.Create<TK2>(),
                Comparer.Create<TK3>(comparing3),
                comparer4);
        }

        /// <summary>
        /// Key one is an IComparer, and keys three and four are delegates that are wrapped
        /// separately. Key two relies on its IComparable constraint.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            IComparer<TK1> comparer1,
            Func<TK3, TK3, int> comparing3,
            Func<TK4, TK4, int> comparing4)
           where TK2 : IComparable<TK2>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                comparer1,
                Comparer.Create<TK2>(),
                Comparer.Create<TK3>(comparing3),
                Comparer.Create<TK4>(comparing4));
        }

        /// <summary>
        /// Key one is supplied as a delegate here, and keys three and four as IComparer objects.
        /// Only comparing1 and the default for key two are produced by Comparer.Create.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            Func<TK1, TK1, int> comparing1,
            IComparer<TK3> comparer3,
            IComparer<TK4> comparer4)
           where TK2 : IComparable<TK2>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(comparing1),
                Comparer.Create<TK2>(),
                comparer3,
                comparer4);
        }

        /// <summary>
        /// Keys one and four are delegates, key three is an IComparer, and key two defaults. Each
        /// delegate is wrapped at its own key position before the call.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            Func<TK1, TK1, int> comparing1,
            IComparer<TK3> comparer3,
            Func<TK4, TK4, int> comparing4)
           where TK2 : IComparable<TK2>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(comparing1),
                Comparer.Create<TK2>(),
                comparer3,
                Comparer.Create<TK4>(comparing4));
        }

        /// <summary>
        /// Keys one and three are delegates and key four is an IComparer, with key two defaulting
        /// under its IComparable constraint. Like the other overloads in this group, this one
        /// shares its parameter shape with a key-one-defaulting overload when TK1 and TK2 are the
        /// same type.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            Func<TK1, TK1, int> comparing1,
            Func<TK3, TK3, int> comparing3,
            IComparer<TK4> comparer4)
           where TK2 : IComparable<TK2>
        {
            // Trace: Create receives Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(),
            // Comparer.Create<TK3>(comparing3) and comparer4, in key order.
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
                source,
                sourceKeyGetter1, targetKeyGetter1,
                sourceKeyGetter2, targetKeyGetter2,
                sourceKeyGetter3, targetKeyGetter3,
                sourceKeyGetter4, targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(comparing1),
                Comparer.Create<TK2>(),
                Comparer.Create<TK3>(comparing3),
                comparer4);
        }
    }
}
