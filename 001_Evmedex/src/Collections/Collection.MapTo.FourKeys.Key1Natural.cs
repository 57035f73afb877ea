/*
 * Adds MapTo extension overloads that turn a source sequence into an IAutoMapCollection by
 * forwarding every argument to AutoMapCollection.Create. Each source item and target item is read
 * through a pair of key getters per key position, plus an updater that takes a source and a target
 * and returns a target. The three-key overloads take an explicit comparer for every key. The
 * four-key overloads always use natural ordering for the first key and mix natural, IComparer and
 * delegate ordering for the rest. Before calling Create, every comparison delegate is wrapped
 * through Comparer.Create, so Create receives one comparer per key, in key order.
 */
using System;
using System.Collections.Generic;

namespace Evmedex.Collections
{
    public static partial class Collection
    {
        /// <summary>
        /// Three keys with no IComparable constraint, since every key has its own ordering. The
        /// comparer1 object is passed through unchanged. The delegates comparing2 and comparing3
        /// are each wrapped through Comparer.Create, and the three comparers reach Create in key
        /// order 1, 2, 3.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3) => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, comparer1, Comparer.Create(comparing2), Comparer.Create(comparing3));
        /// <summary>
        /// Here key 1 takes a delegate while keys 2 and 3 take IComparer objects. Overload choice
        /// rests on these types: a lambda converts only to a delegate type, so a lambda argument
        /// can bind to a Func parameter but never to an IComparer one.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK3> comparer3) => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create(comparing1), comparer2, comparer3);
        /// <summary>
        /// Keys 1 and 3 are delegates, each wrapped through Comparer.Create, while comparer2 passes
        /// through as given. The getters for each key position return the same TK on both the
        /// source and target side, so one comparer per position serves both sides.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3) => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create(comparing1), comparer2, Comparer.Create(comparing3));
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3) => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create(comparing1), Comparer.Create(comparing2), comparer3);
        /// <summary>
        /// Every key ordering is a delegate. Each one is wrapped separately through
        /// Comparer.Create, so three comparers are created per call. Because no key type is
        /// constrained, none of TK1, TK2 or TK3 needs to implement IComparable.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3) => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create(comparing3));
        /// <summary>
        /// Four keys, all naturally ordered. Each key type must implement IComparable of itself,
        /// and Create receives Comparer.Create&lt;TK&gt;() for every position. For example, with
        /// int, string, DateTime and Guid keys, all four constraints hold and no comparer arguments
        /// are needed.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4> => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create<TK4>());
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK4> comparer4) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>(), comparer4);
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK4, TK4, int> comparing4) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create(comparing4));
        /// <summary>
        /// Key 3 takes a caller comparer and keys 1, 2 and 4 stay natural. The constraint list
        /// therefore skips TK3 and keeps TK4. Create still gets the comparers in positional order:
        /// natural, natural, comparer3, natural.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK3> comparer3) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK4 : IComparable<TK4> => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(), comparer3, Comparer.Create<TK4>());
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK3, TK3, int> comparing3) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK4 : IComparable<TK4> => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create(comparing3), Comparer.Create<TK4>());
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK3> comparer3, IComparer<TK4> comparer4) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(), comparer3, comparer4);
        /// <summary>
        /// Key 3 is an IComparer and key 4 a delegate. The mixed parameter types let a call pass an
        /// existing comparer object and an inline lambda together, with only the lambda wrapped
        /// through Comparer.Create.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(), comparer3, Comparer.Create(comparing4));
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create(comparing3), comparer4);
        /// <summary>
        /// Keys 3 and 4 both take delegates, each wrapped separately. Keys 1 and 2 keep natural
        /// ordering, so a call using lambdas for every key would not fit, because key 1 is never
        /// caller-ordered in the four-key overloads.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create(comparing3), Comparer.Create(comparing4));
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK2> comparer2) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4> => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>());
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK2, TK2, int> comparing2) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4> => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), Comparer.Create(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>());
        /// <summary>
        /// Keys 2 and 4 take IComparer objects and keys 1 and 3 stay natural. Create receives
        /// Comparer.Create&lt;TK1&gt;(), comparer2, Comparer.Create&lt;TK3&gt;() and comparer4,
        /// preserving key order even though the caller's comparers skip position 3.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK2> comparer2, IComparer<TK4> comparer4) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3> => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>(), comparer4);
        /// <summary>
        /// Key 2 is an IComparer and key 4 a delegate, while keys 1 and 3 stay natural. Only
        /// comparing4 is converted, and TK3 keeps its IComparable constraint because its comparer
        /// is built from the type alone.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK2> comparer2, Func<TK4, TK4, int> comparing4) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3> => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>(), Comparer.Create(comparing4));
        /// <summary>
        /// Key 2 is a delegate and key 4 an IComparer. For example, passing a string-length lambda
        /// for key 2 and a comparer object for key 4 lands here, and only the lambda is wrapped
        /// through Comparer.Create.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK2, TK2, int> comparing2, IComparer<TK4> comparer4) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3> => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), Comparer.Create(comparing2), Comparer.Create<TK3>(), comparer4);
        /// <summary>
        /// Keys 2 and 4 are both delegates, and each is wrapped through Comparer.Create into its
        /// own slot. Positions 1 and 3 still use Comparer.Create&lt;TK&gt;(), so those key types
        /// must implement IComparable.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK2, TK2, int> comparing2, Func<TK4, TK4, int> comparing4) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3> => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), Comparer.Create(comparing2), Comparer.Create<TK3>(), Comparer.Create(comparing4));
        /// <summary>
        /// Keys 2 and 3 take IComparer objects and key 4 falls back to natural ordering. The
        /// constraint set is TK1 and TK4, so a key 4 type without IComparable&lt;TK4&gt; cannot use
        /// this overload and needs one with a comparer4 parameter.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK2> comparer2, IComparer<TK3> comparer3) where TK1 : IComparable<TK1> where TK4 : IComparable<TK4> => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), comparer2, comparer3, Comparer.Create<TK4>());
        /// <summary>
        /// Key 2 is an IComparer and key 3 a delegate, with keys 1 and 4 natural. Create gets
        /// natural, comparer2, the wrapped comparing3 and natural, in that order.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3) where TK1 : IComparable<TK1> where TK4 : IComparable<TK4> => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), comparer2, Comparer.Create(comparing3), Comparer.Create<TK4>());
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3) where TK1 : IComparable<TK1> where TK4 : IComparable<TK4> => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), Comparer.Create(comparing2), comparer3, Comparer.Create<TK4>());
        /// <summary>
        /// Keys 2 and 3 are both delegates, each wrapped separately, and key 4 is natural again.
        /// With keys 2 and 3 of the same type, two positional lambdas still resolve here without
        /// ambiguity, because the other two-delegate overloads are typed on different key
        /// positions.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3) where TK1 : IComparable<TK1> where TK4 : IComparable<TK4> => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), Comparer.Create(comparing2), Comparer.Create(comparing3), Comparer.Create<TK4>());
        /// <summary>
        /// Every key but the first takes an IComparer, so TK1 is the only constrained type. A
        /// caller who already holds comparer objects for keys 2 to 4 passes them straight through
        /// to Create, with nothing wrapped.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4) where TK1 : IComparable<TK1> => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), comparer2, comparer3, comparer4);
    }
}
