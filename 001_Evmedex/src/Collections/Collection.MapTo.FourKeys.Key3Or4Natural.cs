/*
 * Builds an auto-mapping collection keyed on four source/target key pairs by forwarding each MapTo
 * overload to AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create. The overloads differ only in
 * how the four key comparers are supplied. A key can get an IComparer, which is passed on as is,
 * or a Func<TK, TK, int>, which is wrapped by Comparer.Create(func). A key can also get nothing,
 * in which case the overload constrains that key type to IComparable and fills its slot with the
 * parameterless Comparer.Create<TK>(). Every overload passes source, the four getter pairs and
 * updater in the order received, then exactly four comparers in key order 1 to 4. No overload
 * checks its arguments, so a null source or getter reaches Create unchanged.
 */
using System;
using System.Collections.Generic;

namespace Evmedex.Collections
{
    public static partial class Collection
    {
        #region Mapトウ
        /// <summary>
        /// Only key 2 uses natural ordering here. TK2 must implement IComparable&lt;TK2&gt; so that
        /// the parameterless Comparer.Create&lt;TK2&gt;() can fill slot two, and a TK2 lacking that
        /// interface cannot use this overload. Keys 1, 3 and 4 all come as delegates.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4) where TK2 : IComparable<TK2>
        {
            // The three delegates are wrapped before Create runs, because C# evaluates arguments
            // first. Create therefore receives comparer objects in the order wrapped comparing1,
            // natural TK2, wrapped comparing3, wrapped comparing4.
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create(comparing3), Comparer.Create(comparing4));
        }

        /// <summary>
        /// This is the first of four overloads where keys 3 and 4 both fall back to natural
        /// ordering, so TK3 and TK4 must implement IComparable of themselves. The four differ only
        /// in whether keys 1 and 2 arrive as IComparer objects or as delegates. Here both are ready
        /// comparers and pass through unchanged.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2) where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
        {
            // The slot order is comparer1, comparer2, natural TK3, natural TK4. If TK3 and TK4 are
            // the same type, swapping the last two would still compile, so keep the order tied to
            // the key numbers.
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>());
        }

        /// <summary>
        /// Key 1 comes as an IComparer and key 2 as a delegate. For example, with TK2 = string,
        /// comparing2 could be (a, b) =&gt; string.CompareOrdinal(a, b), and Comparer.Create wraps
        /// it.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2) where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, Comparer.Create(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>());
        }

        /// <summary>
        /// This mirrors the previous overload, with key 1 as a delegate and key 2 as an IComparer.
        /// A lambda converts to Func&lt;TK1, TK1, int&gt; but not to IComparer&lt;TK1&gt;, so a
        /// lambda for key 1 rules out the overloads that take comparer1.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2) where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create(comparing1), comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>());
        }

        /// <summary>
        /// Keys 1 and 2 both arrive as delegates, and each is wrapped separately. A call such as
        /// MapTo(..., updater, (a, b) =&gt; a.CompareTo(b), (a, b) =&gt; a.CompareTo(b)) with
        /// comparable TK3 and TK4 resolves here.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2) where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>());
        }

        /// <summary>
        /// This starts eight overloads where only key 3 uses natural ordering. TK3 must implement
        /// IComparable&lt;TK3&gt;, and keys 1, 2 and 4 each arrive as either an IComparer or a
        /// delegate, giving all 2×2×2 combinations. Here all three are IComparer objects.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK4> comparer4) where TK3 : IComparable<TK3>
        {
            // Comparer.Create<TK3>() is placed in slot three, between comparer2 and comparer4, not
            // at the end. Create matches comparers to keys by position.
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, comparer2, Comparer.Create<TK3>(), comparer4);
        }

        /// <summary>
        /// This is the same as the overload above except that key 4 is a delegate, wrapped by
        /// Comparer.Create before it reaches slot four.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK4, TK4, int> comparing4) where TK3 : IComparable<TK3>
        {
            // Slot four receives the wrapped comparing4, and slot three still receives the natural
            // TK3 comparer.
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, comparer2, Comparer.Create<TK3>(), Comparer.Create(comparing4));
        }

        /// <summary>
        /// Key 1 is an IComparer, key 2 is a delegate wrapped for slot two, key 3 is natural and
        /// key 4 is an IComparer.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK4> comparer4) where TK3 : IComparable<TK3>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, Comparer.Create(comparing2), Comparer.Create<TK3>(), comparer4);
        }

        /// <summary>
        /// Key 1 is an IComparer, while keys 2 and 4 are delegates. Each delegate gets its own
        /// Comparer.Create call, so the two wrapped comparers are built independently.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK4, TK4, int> comparing4) where TK3 : IComparable<TK3>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, Comparer.Create(comparing2), Comparer.Create<TK3>(), Comparer.Create(comparing4));
        }

        /// <summary>
        /// Key 1 is a delegate, keys 2 and 4 are IComparer objects, and key 3 uses natural
        /// ordering.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK4> comparer4) where TK3 : IComparable<TK3>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create(comparing1), comparer2, Comparer.Create<TK3>(), comparer4);
        }

        /// <summary>
        /// Keys 1 and 4 are delegates around an IComparer for key 2, with key 3 natural.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK4, TK4, int> comparing4) where TK3 : IComparable<TK3>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create(comparing1), comparer2, Comparer.Create<TK3>(), Comparer.Create(comparing4));
        }

        /// <summary>
        /// Keys 1 and 2 are delegates, key 4 is an IComparer and key 3 uses natural ordering.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK4> comparer4) where TK3 : IComparable<TK3>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create<TK3>(), comparer4);
        }

        /// <summary>
        /// This is the last of the key-3-natural group. Keys 1, 2 and 4 are all delegates, so three
        /// Comparer.Create wrappers and one natural comparer are built per call.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK4, TK4, int> comparing4) where TK3 : IComparable<TK3>
        {
            // Slot order is wrapped comparing1, wrapped comparing2, natural TK3, wrapped
            // comparing4.
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create<TK3>(), Comparer.Create(comparing4));
        }

        /// <summary>
        /// This starts eight overloads where only key 4 uses natural ordering. TK4 must implement
        /// IComparable&lt;TK4&gt;, and keys 1 to 3 each come as an IComparer or a delegate. Here
        /// all three are IComparer objects.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3) where TK4 : IComparable<TK4>
        {
            // The natural TK4 comparer goes last, in slot four, after the three supplied
            // comparers.
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, comparer2, comparer3, Comparer.Create<TK4>());
        }

        /// <summary>
        /// Keys 1 and 2 are IComparer objects, key 3 is a delegate wrapped for slot three, and key
        /// 4 is natural.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3) where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, comparer2, Comparer.Create(comparing3), Comparer.Create<TK4>());
        }

        /// <summary>
        /// Key 2 is the only delegate. Keys 1 and 3 pass through as given, and key 4 uses natural
        /// ordering.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3) where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, Comparer.Create(comparing2), comparer3, Comparer.Create<TK4>());
        }

        /// <summary>
        /// Key 1 is an IComparer, keys 2 and 3 are delegates, and key 4 is natural.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3) where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, Comparer.Create(comparing2), Comparer.Create(comparing3), Comparer.Create<TK4>());
        }

        /// <summary>
        /// Key 1 is a delegate, keys 2 and 3 are IComparer objects, and key 4 uses natural
        /// ordering.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK3> comparer3) where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create(comparing1), comparer2, comparer3, Comparer.Create<TK4>());
        }

        /// <summary>
        /// Keys 1 and 3 are delegates, key 2 is an IComparer, and key 4 is natural.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3) where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create(comparing1), comparer2, Comparer.Create(comparing3), Comparer.Create<TK4>());
        }

        /// <summary>
        /// Keys 1 and 2 are delegates, key 3 is an IComparer, and key 4 is natural.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3) where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create(comparing1), Comparer.Create(comparing2), comparer3, Comparer.Create<TK4>());
        }

        /// <summary>
        /// All three supplied keys are delegates, so with int keys a call like MapTo(..., updater,
        /// (a, b) =&gt; a.CompareTo(b), (a, b) =&gt; b.CompareTo(a), (a, b) =&gt; a.CompareTo(b))
        /// lands here. Key 2 then sorts in reverse while keys 1 and 3 sort ascending.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3) where TK4 : IComparable<TK4>
        {
            // Four comparers are built here: three wrapped delegates plus the natural TK4
            // comparer, in key order.
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create(comparing3), Comparer.Create<TK4>());
        }

        /// <summary>
        /// This overload has no type constraints because all four comparers are supplied. They are
        /// passed straight through, which is the same four-comparer shape every other overload here
        /// builds before calling Create.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
        {
            // Nothing is wrapped or defaulted, so each comparer object reaches Create exactly as
            // the caller passed it.
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, comparer2, comparer3, comparer4);
        }

        /// <summary>
        /// This differs from the previous overload only in key 4's parameter type. A literal null
        /// in that position fits both, so the call is ambiguous at compile time. A typed variable,
        /// even one holding null, picks one overload.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
        {
            // Only comparing4 is wrapped, and the other three comparers pass through unchanged.
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, comparer2, comparer3, Comparer.Create(comparing4));
        }

        /// <summary>
        /// Key 3 is a delegate and keys 1, 2 and 4 are IComparer objects, with no constraints on
        /// any key type.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
        {
            // The wrapped comparing3 sits in slot three, between comparer2 and comparer4, matching
            // key 3's position in the getter pairs.
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, comparer2, Comparer.Create(comparing3), comparer4);
        }

        #endregion
    }
}
