/*
 * Builds IComparer instances from three kinds of ordering source: a type's own IComparable<T>, a
 * supplied IComparer, or a comparison delegate. The source can also be applied to keys that
 * accessor delegates read out of an element. Every public Create overload only decides the
 * ordering for each key slot and hands the accessors and orderings to one of the private nested
 * comparer classes, so all comparing behaviour lives in those classes. A single key goes through
 * SingleKeyComparer. Two to four keys go through a MultiKeyComparer, which compares key by key in
 * argument order and stops at the first non-zero result. Null keys sort before non-null keys
 * wherever the default or delegate-based ordering is used, while the elements themselves are
 * handed to the accessors unchecked.
 */
using System;
using System.Collections.Generic;

namespace Evmedex.Collections
{
    /// <summary>
    /// A static holder for factory methods only. Every concrete comparer type is a private nested
    /// class, so callers only ever see the IComparer interface and cannot depend on which class
    /// sits behind it.
    /// </summary>
    public static class Comparer
    {
        /// <summary>
        /// Returns the natural ordering of T, defined by T's own CompareTo, with nulls sorted
        /// first. The same cached instance comes back on every call for a given T, so it costs no
        /// allocation. The multi-key overloads also call this for every key slot they are not given
        /// an explicit ordering for. That is why those overloads need an IComparable constraint on
        /// exactly the key types left to the default.
        /// </summary>
        public static IComparer<T> Create<T>()
             where T : IComparable<T>
        {
            // GenericComparer holds no per-instance state, so one shared object per closed T is
            // enough for every caller.
            return GenericComparer<T>.Default;
        }

        /// <summary>
        /// Turns a comparison delegate into an IComparer by wrapping it in DelegatingComparer. The
        /// wrapper adds null handling in front of the delegate. For example, with a delegate that
        /// compares string lengths, comparing "ab" with null returns 1 and never calls the
        /// delegate, so the delegate may dereference both arguments freely. The delegate is stored
        /// as given and is first invoked only when Compare receives two non-null values.
        /// </summary>
        public static IComparer<T> Create<T>(Func<T, T, int> comparing)
        {
            // Every overload that accepts a Func for some key slot routes it through this method.
            // As a result, each such key gets the same null-first wrapping as a stand-alone
            // delegate comparer.
            return new DelegatingComparer<T>(comparing: comparing);
        }

        /// <summary>
        /// Orders elements by one key using that key's natural ordering. The accessor is invoked
        /// once for each of the two elements on every Compare call. For example, with an accessor
        /// returning an int, elements whose keys are 3 and 7 compare as 3.CompareTo(7), which is
        /// negative, so the first element sorts earlier. A null key sorts before any non-null key
        /// because the default comparer handles nulls.
        /// </summary>
        public static IComparer<TE> Create<TE, TK>(Func<TE, TK> accessor)
            where TK : IComparable<TK>
        {
            // The default key comparer is read straight from the cached field rather than through
            // Create<TK>(). The result is the same shared instance.
            return new SingleKeyComparer<TE, TK>(accessor: accessor, comparer: GenericComparer<TK>.Default);
        }

        /// <summary>
        /// Orders by one key with a caller-supplied comparer. That comparer is used as is, so how
        /// null keys sort, and what happens when the comparer reference itself is null, depends
        /// entirely on what the caller passes.
        /// </summary>
        public static IComparer<TE> Create<TE, TK>(Func<TE, TK> accessor, IComparer<TK> comparer)
        {
            return new SingleKeyComparer<TE, TK>(accessor: accessor, comparer: comparer);
        }

        /// <summary>
        /// Orders by one key with a comparison delegate. Because the delegate is first wrapped by
        /// Create&lt;TK&gt;, a null key sorts first and the delegate only ever sees two non-null
        /// keys.
        /// </summary>
        public static IComparer<TE> Create<TE, TK>(Func<TE, TK> accessor, Func<TK, TK, int> comparing)
        {
            return new SingleKeyComparer<TE, TK>(accessor: accessor, comparer: Create<TK>(comparing: comparing));
        }

        /// <summary>
        /// Two-key overloads start here. Each key slot takes one of three orderings: left out,
        /// meaning natural order with an IComparable constraint on that key type; an IComparer for
        /// that key type; or a Func for that key type. Explicit orderings follow the accessors in
        /// key order, with left-out slots skipped. The key type argument of each comparer or
        /// delegate ties it to its key. Here both keys use natural order, so for keys (2, "b")
        /// against (2, "a") the first keys tie and the result comes from "b".CompareTo("a"), which
        /// is positive.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2)
             where TK1 : IComparable<TK1>
             where TK2 : IComparable<TK2>
        {
            // Two separate default comparers are created, one per key type. They are independent,
            // and each handles nulls for its own key only.
            return new MultiKeyComparer<TE, TK1, TK2>(accessor1: accessor1, accessor2: accessor2, comparer1: Create<TK1>(), comparer2: Create<TK2>());
        }

        /// <summary>
        /// The first key uses natural order and the second uses the supplied comparer. The second
        /// comparer is consulted only when the first keys compare equal.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, IComparer<TK2> comparer2)
             where TK1 : IComparable<TK1>
        {
            // Only TK1 carries an IComparable constraint here, because only the first slot falls
            // back to the default comparer.
            return new MultiKeyComparer<TE, TK1, TK2>(accessor1: accessor1, accessor2: accessor2, comparer1: Create<TK1>(), comparer2: comparer2);
        }

        /// <summary>
        /// The first key uses natural order. The second key's delegate is wrapped by
        /// Create&lt;TK2&gt;, so a null second key sorts first before the delegate would run.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TK2, TK2, int> comparing2)
             where TK1 : IComparable<TK1>
        {
            return new MultiKeyComparer<TE, TK1, TK2>(accessor1: accessor1, accessor2: accessor2, comparer1: Create<TK1>(), comparer2: Create<TK2>(comparing: comparing2));
        }

        /// <summary>
        /// The explicit comparer belongs to the first key, as its IComparer&lt;TK1&gt; type shows.
        /// The constraint therefore moves to TK2, the slot that now uses the default.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, IComparer<TK1> comparer1)
             where TK2 : IComparable<TK2>
        {
            // The supplied first-key comparer decides the order on its own whenever it returns
            // non-zero. The default second-key comparer only breaks ties.
            return new MultiKeyComparer<TE, TK1, TK2>(accessor1: accessor1, accessor2: accessor2, comparer1: comparer1, comparer2: Create<TK2>());
        }

        /// <summary>
        /// The first key is ordered by a wrapped delegate and the second by natural order. A null
        /// first key therefore sorts before any element whose first key is non-null, whatever their
        /// second keys are.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TK1, TK1, int> comparing1)
             where TK2 : IComparable<TK2>
        {
            // The delegate wrapping for the first key happens here, once, when the comparer is
            // built. It is not repeated on each Compare call.
            return new MultiKeyComparer<TE, TK1, TK2>(accessor1: accessor1, accessor2: accessor2, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>());
        }

        /// <summary>
        /// Both orderings are explicit, so neither key type needs any constraint. This is the most
        /// general two-key form, and every other two-key overload builds the same MultiKeyComparer
        /// with some slots filled by defaults or wrapped delegates.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, IComparer<TK1> comparer1, IComparer<TK2> comparer2)
        {
            return new MultiKeyComparer<TE, TK1, TK2>(accessor1: accessor1, accessor2: accessor2, comparer1: comparer1, comparer2: comparer2);
        }

        /// <summary>
        /// The first key uses the given comparer as is. The second key's delegate gains null-first
        /// handling through Create&lt;TK2&gt;.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2)
        {
            return new MultiKeyComparer<TE, TK1, TK2>(accessor1: accessor1, accessor2: accessor2, comparer1: comparer1, comparer2: Create<TK2>(comparing: comparing2));
        }

        /// <summary>
        /// The first key's delegate is wrapped with null-first handling. The second key's comparer
        /// is passed through unchanged.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2)
        {
            return new MultiKeyComparer<TE, TK1, TK2>(accessor1: accessor1, accessor2: accessor2, comparer1: Create<TK1>(comparing: comparing1), comparer2: comparer2);
        }

        /// <summary>
        /// Both keys use delegates, and each is wrapped separately. A null in either key is
        /// therefore handled at that key's step, and only that key's delegate is skipped.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2)
        {
            return new MultiKeyComparer<TE, TK1, TK2>(accessor1: accessor1, accessor2: accessor2, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(comparing: comparing2));
        }

        /// <summary>
        /// Three-key overloads start here and follow the same slot rules as the two-key ones, with
        /// one more slot. For example, with all natural orderings and keys (1, 5, "x") against (1,
        /// 5, "a"), the first two comparisons return 0 and the third returns "x".CompareTo("a"),
        /// which is positive. Against (1, 4, "z") the second step already returns positive, and the
        /// third accessor is never invoked.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3)
             where TK1 : IComparable<TK1>
             where TK2 : IComparable<TK2>
             where TK3 : IComparable<TK3>
        {
            // One default comparer is fetched for each key type. When two key types are the same,
            // both calls return the same cached instance, which is harmless because it holds no
            // per-call state.
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: Create<TK1>(), comparer2: Create<TK2>(), comparer3: Create<TK3>());
        }

        /// <summary>
        /// Natural order applies to the first two keys. The third key's comparer is reached only
        /// when both earlier keys tie.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK3> comparer3)
             where TK1 : IComparable<TK1>
             where TK2 : IComparable<TK2>
        {
            // Only TK1 and TK2 are constrained, since the third slot is covered by the supplied
            // comparer.
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: Create<TK1>(), comparer2: Create<TK2>(), comparer3: comparer3);
        }

        /// <summary>
        /// The third key's delegate is wrapped for null-first handling. The first two keys use
        /// natural order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK3, TK3, int> comparing3)
             where TK1 : IComparable<TK1>
             where TK2 : IComparable<TK2>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: Create<TK1>(), comparer2: Create<TK2>(), comparer3: Create<TK3>(comparing: comparing3));
        }

        /// <summary>
        /// This is the form with an explicit second key only. Its comparer is typed
        /// IComparer&lt;TK2&gt;, which is what places it in the middle slot even though it is the
        /// only ordering argument.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK2> comparer2)
             where TK1 : IComparable<TK1>
             where TK3 : IComparable<TK3>
        {
            // The constraints sit on TK1 and TK3, the two slots that fall back to the default
            // comparer.
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: Create<TK1>(), comparer2: comparer2, comparer3: Create<TK3>());
        }

        /// <summary>
        /// The second key is ordered by a wrapped delegate. The first and third keys use natural
        /// order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK2, TK2, int> comparing2)
             where TK1 : IComparable<TK1>
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: Create<TK1>(), comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>());
        }

        /// <summary>
        /// The second and third keys take explicit comparers, in key order, after the accessors.
        /// Only the first key needs IComparable.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
             where TK1 : IComparable<TK1>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: Create<TK1>(), comparer2: comparer2, comparer3: comparer3);
        }

        /// <summary>
        /// The second key uses the given comparer. The third key uses a wrapped delegate.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3)
             where TK1 : IComparable<TK1>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: Create<TK1>(), comparer2: comparer2, comparer3: Create<TK3>(comparing: comparing3));
        }

        /// <summary>
        /// The second key uses a wrapped delegate. The third key uses the given comparer.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3)
             where TK1 : IComparable<TK1>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: Create<TK1>(), comparer2: Create<TK2>(comparing: comparing2), comparer3: comparer3);
        }

        /// <summary>
        /// Both trailing keys use delegates, each wrapped separately. The first key keeps natural
        /// order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3)
             where TK1 : IComparable<TK1>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: Create<TK1>(), comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>(comparing: comparing3));
        }

        /// <summary>
        /// Overloads from here on give the first key an explicit ordering. Key one then no longer
        /// needs to be IComparable, while TK2 and TK3 still do wherever they are left to the
        /// default.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK1> comparer1)
             where TK2 : IComparable<TK2>
             where TK3 : IComparable<TK3>
        {
            // The supplied first-key comparer is the primary sort. Natural order on keys two and
            // three only breaks its ties.
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: comparer1, comparer2: Create<TK2>(), comparer3: Create<TK3>());
        }

        /// <summary>
        /// The first key's delegate is wrapped through Create&lt;TK1&gt;. A null first key
        /// therefore sorts before all non-null first keys, and the later keys never get consulted
        /// for that pair.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK1, TK1, int> comparing1)
             where TK2 : IComparable<TK2>
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(), comparer3: Create<TK3>());
        }

        /// <summary>
        /// The first and third keys are explicit, and the middle key falls back to natural order
        /// under the TK2 constraint.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK1> comparer1, IComparer<TK3> comparer3)
             where TK2 : IComparable<TK2>
        {
            // This passes comparer1 and comparer3 straight through and puts the default in the
            // middle slot.
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: comparer1, comparer2: Create<TK2>(), comparer3: comparer3);
        }

        /// <summary>
        /// The first key uses the given comparer, the middle key natural order, and the third key a
        /// wrapped delegate.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK1> comparer1, Func<TK3, TK3, int> comparing3)
             where TK2 : IComparable<TK2>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: comparer1, comparer2: Create<TK2>(), comparer3: Create<TK3>(comparing: comparing3));
        }

        /// <summary>
        /// The first key uses a wrapped delegate, the middle key natural order, and the third key
        /// the given comparer.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK1, TK1, int> comparing1, IComparer<TK3> comparer3)
             where TK2 : IComparable<TK2>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(), comparer3: comparer3);
        }

        /// <summary>
        /// The outer keys use wrapped delegates and the middle key uses natural order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3)
             where TK2 : IComparable<TK2>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(), comparer3: Create<TK3>(comparing: comparing3));
        }

        /// <summary>
        /// The first two keys are explicit and the last one falls back to natural order, so only
        /// TK3 is constrained.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK1> comparer1, IComparer<TK2> comparer2)
             where TK3 : IComparable<TK3>
        {
            // The default third-key comparer is the final tie-breaker. It runs only when both
            // supplied comparers return 0.
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: comparer1, comparer2: comparer2, comparer3: Create<TK3>());
        }

        /// <summary>
        /// The first key uses the given comparer, the second a wrapped delegate, and the third
        /// natural order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2)
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: comparer1, comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>());
        }

        /// <summary>
        /// The first key uses a wrapped delegate, the second the given comparer, and the third
        /// natural order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2)
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: Create<TK1>(comparing: comparing1), comparer2: comparer2, comparer3: Create<TK3>());
        }

        /// <summary>
        /// The first two keys use wrapped delegates, and the third uses natural order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2)
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>());
        }

        /// <summary>
        /// All three orderings are explicit, so no key type is constrained. The comparers reach the
        /// MultiKeyComparer unchanged, and any null handling comes from them alone.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: comparer1, comparer2: comparer2, comparer3: comparer3);
        }

        /// <summary>
        /// The first two comparers are passed through unchanged. The third key's delegate is
        /// wrapped.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: comparer1, comparer2: comparer2, comparer3: Create<TK3>(comparing: comparing3));
        }

        /// <summary>
        /// The second key's delegate is wrapped, and it sits between two comparers that are passed
        /// through unchanged.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: comparer1, comparer2: Create<TK2>(comparing: comparing2), comparer3: comparer3);
        }

        /// <summary>
        /// One explicit comparer leads, followed by two wrapped delegates for keys two and three.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: comparer1, comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>(comparing: comparing3));
        }

        /// <summary>
        /// The first key's delegate is wrapped. Keys two and three use the supplied comparers.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: Create<TK1>(comparing: comparing1), comparer2: comparer2, comparer3: comparer3);
        }

        /// <summary>
        /// The first and third keys use wrapped delegates. The second key uses the supplied
        /// comparer.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: Create<TK1>(comparing: comparing1), comparer2: comparer2, comparer3: Create<TK3>(comparing: comparing3));
        }

        /// <summary>
        /// The first two keys use wrapped delegates. The third uses the supplied comparer.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(comparing: comparing2), comparer3: comparer3);
        }

        /// <summary>
        /// All three keys use delegates, and each is wrapped into its own DelegatingComparer. A
        /// null key is therefore handled at whichever step it appears, without calling that step's
        /// delegate.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>(comparing: comparing3));
        }

        /// <summary>
        /// Four-key overloads start here, with the same slot rules as before. With all natural
        /// orderings and keys (1, 1, 1, 9) against (1, 1, 1, 2), three zero results lead to
        /// 9.CompareTo(2), which is positive. Against (0, 9, 9, 9) the first step already returns
        /// positive, and accessors two to four are never invoked.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4)
             where TK1 : IComparable<TK1>
             where TK2 : IComparable<TK2>
             where TK3 : IComparable<TK3>
             where TK4 : IComparable<TK4>
        {
            // Four default comparers are used, one per key type, each fetched from its own cached
            // GenericComparer.
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: Create<TK2>(), comparer3: Create<TK3>(), comparer4: Create<TK4>());
        }

        /// <summary>
        /// The fourth key is explicit and the first three use natural order, so only TK1 through
        /// TK3 are constrained.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK4> comparer4)
             where TK1 : IComparable<TK1>
             where TK2 : IComparable<TK2>
             where TK3 : IComparable<TK3>
        {
            // The supplied fourth comparer is consulted only when keys one to three all tie.
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: Create<TK2>(), comparer3: Create<TK3>(), comparer4: comparer4);
        }

        /// <summary>
        /// The fourth key's delegate is wrapped through Create&lt;TK4&gt;, so a null fourth key
        /// sorts first.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK4, TK4, int> comparing4)
             where TK1 : IComparable<TK1>
             where TK2 : IComparable<TK2>
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: Create<TK2>(), comparer3: Create<TK3>(), comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// The comparer type IComparer&lt;TK3&gt; assigns this single explicit ordering to the
        /// third slot. TK4 keeps natural order and its constraint.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK3> comparer3)
             where TK1 : IComparable<TK1>
             where TK2 : IComparable<TK2>
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: Create<TK2>(), comparer3: comparer3, comparer4: Create<TK4>());
        }

        /// <summary>
        /// The third key's delegate is wrapped, and the other three keys use natural order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK3, TK3, int> comparing3)
             where TK1 : IComparable<TK1>
             where TK2 : IComparable<TK2>
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: Create<TK2>(), comparer3: Create<TK3>(comparing: comparing3), comparer4: Create<TK4>());
        }

        /// <summary>
        /// Keys three and four are explicit and keys one and two use natural order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
             where TK1 : IComparable<TK1>
             where TK2 : IComparable<TK2>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: Create<TK2>(), comparer3: comparer3, comparer4: comparer4);
        }

        /// <summary>
        /// Key three uses the given comparer and key four a wrapped delegate. The first two keys
        /// use natural order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
             where TK1 : IComparable<TK1>
             where TK2 : IComparable<TK2>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: Create<TK2>(), comparer3: comparer3, comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// Key three uses a wrapped delegate and key four the given comparer.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
             where TK1 : IComparable<TK1>
             where TK2 : IComparable<TK2>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: Create<TK2>(), comparer3: Create<TK3>(comparing: comparing3), comparer4: comparer4);
        }

        /// <summary>
        /// Keys three and four use delegates, each wrapped separately.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
             where TK1 : IComparable<TK1>
             where TK2 : IComparable<TK2>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: Create<TK2>(), comparer3: Create<TK3>(comparing: comparing3), comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// The middle keys come next: here only the second key is explicit. Keys one, three and
        /// four keep their natural order and constraints.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK2> comparer2)
             where TK1 : IComparable<TK1>
             where TK3 : IComparable<TK3>
             where TK4 : IComparable<TK4>
        {
            // The supplied comparer2 is placed between default comparers on either side of it.
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: comparer2, comparer3: Create<TK3>(), comparer4: Create<TK4>());
        }

        /// <summary>
        /// The second key's delegate is wrapped, and all other keys use natural order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK2, TK2, int> comparing2)
             where TK1 : IComparable<TK1>
             where TK3 : IComparable<TK3>
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>(), comparer4: Create<TK4>());
        }

        /// <summary>
        /// Keys two and four are explicit. Keys one and three are constrained because they fall
        /// back to the default.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK2> comparer2, IComparer<TK4> comparer4)
             where TK1 : IComparable<TK1>
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: comparer2, comparer3: Create<TK3>(), comparer4: comparer4);
        }

        /// <summary>
        /// Key two uses the given comparer and key four a wrapped delegate.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK2> comparer2, Func<TK4, TK4, int> comparing4)
             where TK1 : IComparable<TK1>
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: comparer2, comparer3: Create<TK3>(), comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// Key two uses a wrapped delegate and key four the given comparer.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK2, TK2, int> comparing2, IComparer<TK4> comparer4)
             where TK1 : IComparable<TK1>
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>(), comparer4: comparer4);
        }

        /// <summary>
        /// Keys two and four use separately wrapped delegates. Keys one and three use natural
        /// order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK2, TK2, int> comparing2, Func<TK4, TK4, int> comparing4)
             where TK1 : IComparable<TK1>
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>(), comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// Keys two and three are explicit. Keys one and four keep natural order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
             where TK1 : IComparable<TK1>
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: comparer2, comparer3: comparer3, comparer4: Create<TK4>());
        }

        /// <summary>
        /// Key two uses the given comparer and key three a wrapped delegate.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3)
             where TK1 : IComparable<TK1>
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: comparer2, comparer3: Create<TK3>(comparing: comparing3), comparer4: Create<TK4>());
        }

        /// <summary>
        /// Key two uses a wrapped delegate and key three the given comparer.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3)
             where TK1 : IComparable<TK1>
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: Create<TK2>(comparing: comparing2), comparer3: comparer3, comparer4: Create<TK4>());
        }

        /// <summary>
        /// Keys two and three use wrapped delegates. Keys one and four use natural order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3)
             where TK1 : IComparable<TK1>
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>(comparing: comparing3), comparer4: Create<TK4>());
        }

        /// <summary>
        /// Only the first key uses natural order, so TK1 is the only constrained type. Keys two to
        /// four are all explicit.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
             where TK1 : IComparable<TK1>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: comparer2, comparer3: comparer3, comparer4: comparer4);
        }

        /// <summary>
        /// Keys two and three use the given comparers, and key four a wrapped delegate.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK2> comparer2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
             where TK1 : IComparable<TK1>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: comparer2, comparer3: comparer3, comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// The third key's delegate is wrapped between two supplied comparers.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
             where TK1 : IComparable<TK1>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: comparer2, comparer3: Create<TK3>(comparing: comparing3), comparer4: comparer4);
        }

        /// <summary>
        /// One comparer for key two is followed by wrapped delegates for keys three and four.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
             where TK1 : IComparable<TK1>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: comparer2, comparer3: Create<TK3>(comparing: comparing3), comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// A wrapped delegate for key two is followed by supplied comparers for keys three and
        /// four.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
             where TK1 : IComparable<TK1>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: Create<TK2>(comparing: comparing2), comparer3: comparer3, comparer4: comparer4);
        }

        /// <summary>
        /// Keys two and four use wrapped delegates around the supplied third-key comparer.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
             where TK1 : IComparable<TK1>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: Create<TK2>(comparing: comparing2), comparer3: comparer3, comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// Keys two and three use wrapped delegates and key four the supplied comparer.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
             where TK1 : IComparable<TK1>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>(comparing: comparing3), comparer4: comparer4);
        }

        /// <summary>
        /// Keys two, three and four all use delegates, each wrapped on its own. Only the first key
        /// uses natural order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
             where TK1 : IComparable<TK1>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(), comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>(comparing: comparing3), comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// From here the first key always has an explicit ordering. This group leaves keys two to
        /// four at least partly to natural order, and its where clauses list exactly those
        /// defaulted key types.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1)
             where TK2 : IComparable<TK2>
             where TK3 : IComparable<TK3>
             where TK4 : IComparable<TK4>
        {
            // The supplied first-key comparer is the primary sort. Natural order on keys two,
            // three and four breaks its ties in that order.
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: Create<TK2>(), comparer3: Create<TK3>(), comparer4: Create<TK4>());
        }

        /// <summary>
        /// The first key's delegate is wrapped with null-first handling, and the rest use natural
        /// order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1)
             where TK2 : IComparable<TK2>
             where TK3 : IComparable<TK3>
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(), comparer3: Create<TK3>(), comparer4: Create<TK4>());
        }

        /// <summary>
        /// Keys one and four are explicit. Keys two and three take natural order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK4> comparer4)
             where TK2 : IComparable<TK2>
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: Create<TK2>(), comparer3: Create<TK3>(), comparer4: comparer4);
        }

        /// <summary>
        /// Key one uses the given comparer and key four a wrapped delegate.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK4, TK4, int> comparing4)
             where TK2 : IComparable<TK2>
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: Create<TK2>(), comparer3: Create<TK3>(), comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// Key one uses a wrapped delegate and key four the given comparer.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK4> comparer4)
             where TK2 : IComparable<TK2>
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(), comparer3: Create<TK3>(), comparer4: comparer4);
        }

        /// <summary>
        /// The outer keys use wrapped delegates and the middle two use natural order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK4, TK4, int> comparing4)
             where TK2 : IComparable<TK2>
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(), comparer3: Create<TK3>(), comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// Keys one and three are explicit. Keys two and four use the default and are constrained.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK3> comparer3)
             where TK2 : IComparable<TK2>
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: Create<TK2>(), comparer3: comparer3, comparer4: Create<TK4>());
        }

        /// <summary>
        /// Key one uses the given comparer, key three a wrapped delegate, and the others natural
        /// order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK3, TK3, int> comparing3)
             where TK2 : IComparable<TK2>
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: Create<TK2>(), comparer3: Create<TK3>(comparing: comparing3), comparer4: Create<TK4>());
        }

        /// <summary>
        /// Key one uses a wrapped delegate, key three the given comparer, and the others natural
        /// order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK3> comparer3)
             where TK2 : IComparable<TK2>
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(), comparer3: comparer3, comparer4: Create<TK4>());
        }

        /// <summary>
        /// Keys one and three use wrapped delegates, and keys two and four use natural order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3)
             where TK2 : IComparable<TK2>
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(), comparer3: Create<TK3>(comparing: comparing3), comparer4: Create<TK4>());
        }

        /// <summary>
        /// Only the second key falls back to natural order. All other keys are explicit, so TK2 is
        /// the only constrained type.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
             where TK2 : IComparable<TK2>
        {
            // The default comparer fills just the second slot, and the three supplied comparers
            // pass through unchanged.
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: Create<TK2>(), comparer3: comparer3, comparer4: comparer4);
        }

        /// <summary>
        /// Comparers for keys one and three are supplied, and key four uses a wrapped delegate.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
             where TK2 : IComparable<TK2>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: Create<TK2>(), comparer3: comparer3, comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// Key three's delegate is wrapped, and it sits between supplied comparers for keys one and
        /// four.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
             where TK2 : IComparable<TK2>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: Create<TK2>(), comparer3: Create<TK3>(comparing: comparing3), comparer4: comparer4);
        }

        /// <summary>
        /// One supplied comparer for key one is followed by wrapped delegates for keys three and
        /// four.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
             where TK2 : IComparable<TK2>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: Create<TK2>(), comparer3: Create<TK3>(comparing: comparing3), comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// A wrapped delegate for key one is followed by supplied comparers for keys three and
        /// four.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
             where TK2 : IComparable<TK2>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(), comparer3: comparer3, comparer4: comparer4);
        }

        /// <summary>
        /// Keys one and four use wrapped delegates, and key three uses the supplied comparer.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
             where TK2 : IComparable<TK2>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(), comparer3: comparer3, comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// Keys one and three use wrapped delegates, and key four uses the supplied comparer.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
             where TK2 : IComparable<TK2>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(), comparer3: Create<TK3>(comparing: comparing3), comparer4: comparer4);
        }

        /// <summary>
        /// Keys one, three and four use wrapped delegates, and key two uses natural order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
             where TK2 : IComparable<TK2>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(), comparer3: Create<TK3>(comparing: comparing3), comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// The first two keys are explicit and keys three and four use natural order, so only TK3
        /// and TK4 are constrained.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2)
             where TK3 : IComparable<TK3>
             where TK4 : IComparable<TK4>
        {
            // Default comparers for keys three and four only break ties left by the two supplied
            // orderings.
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: comparer2, comparer3: Create<TK3>(), comparer4: Create<TK4>());
        }

        /// <summary>
        /// Key one uses the given comparer and key two a wrapped delegate. The rest use natural
        /// order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2)
             where TK3 : IComparable<TK3>
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>(), comparer4: Create<TK4>());
        }

        /// <summary>
        /// Key one uses a wrapped delegate and key two the given comparer. The rest use natural
        /// order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2)
             where TK3 : IComparable<TK3>
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: comparer2, comparer3: Create<TK3>(), comparer4: Create<TK4>());
        }

        /// <summary>
        /// The first two keys use wrapped delegates, and the last two use natural order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2)
             where TK3 : IComparable<TK3>
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>(), comparer4: Create<TK4>());
        }

        /// <summary>
        /// Only the third key uses natural order. The other three orderings are supplied as
        /// comparers.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK4> comparer4)
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: comparer2, comparer3: Create<TK3>(), comparer4: comparer4);
        }

        /// <summary>
        /// Keys one and two use given comparers and key four a wrapped delegate. Key three is
        /// default.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK4, TK4, int> comparing4)
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: comparer2, comparer3: Create<TK3>(), comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// Key two uses a wrapped delegate between supplied comparers for keys one and four. Key
        /// three is default.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK4> comparer4)
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>(), comparer4: comparer4);
        }

        /// <summary>
        /// Key one uses the given comparer, and keys two and four use wrapped delegates. Key three
        /// is default.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK4, TK4, int> comparing4)
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>(), comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// Key one uses a wrapped delegate, and keys two and four use supplied comparers. Key three
        /// is default.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK4> comparer4)
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: comparer2, comparer3: Create<TK3>(), comparer4: comparer4);
        }

        /// <summary>
        /// Keys one and four use wrapped delegates and key two the supplied comparer. Key three is
        /// default.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK4, TK4, int> comparing4)
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: comparer2, comparer3: Create<TK3>(), comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// Keys one and two use wrapped delegates and key four the supplied comparer. Key three is
        /// default.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK4> comparer4)
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>(), comparer4: comparer4);
        }

        /// <summary>
        /// Keys one, two and four use wrapped delegates, and key three uses natural order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK4, TK4, int> comparing4)
             where TK3 : IComparable<TK3>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>(), comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// Only the fourth key uses natural order, so TK4 is the only constrained type. The default
        /// then acts as the last tie-breaker.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
             where TK4 : IComparable<TK4>
        {
            // The three supplied comparers run in order, and the default fourth-key comparer runs
            // only after all three return 0.
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: comparer2, comparer3: comparer3, comparer4: Create<TK4>());
        }

        /// <summary>
        /// Keys one and two use given comparers and key three a wrapped delegate. Key four is
        /// default.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3)
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: comparer2, comparer3: Create<TK3>(comparing: comparing3), comparer4: Create<TK4>());
        }

        /// <summary>
        /// Key two uses a wrapped delegate between supplied comparers for keys one and three.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3)
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: Create<TK2>(comparing: comparing2), comparer3: comparer3, comparer4: Create<TK4>());
        }

        /// <summary>
        /// One supplied comparer for key one is followed by wrapped delegates for keys two and
        /// three.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3)
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>(comparing: comparing3), comparer4: Create<TK4>());
        }

        /// <summary>
        /// A wrapped delegate for key one is followed by supplied comparers for keys two and three.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: comparer2, comparer3: comparer3, comparer4: Create<TK4>());
        }

        /// <summary>
        /// Keys one and three use wrapped delegates and key two the supplied comparer.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3)
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: comparer2, comparer3: Create<TK3>(comparing: comparing3), comparer4: Create<TK4>());
        }

        /// <summary>
        /// Keys one and two use wrapped delegates and key three the supplied comparer.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3)
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(comparing: comparing2), comparer3: comparer3, comparer4: Create<TK4>());
        }

        /// <summary>
        /// Keys one to three use wrapped delegates, and key four uses natural order.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3)
             where TK4 : IComparable<TK4>
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>(comparing: comparing3), comparer4: Create<TK4>());
        }

        /// <summary>
        /// Every ordering is explicit, so no key type carries a constraint. This is the most
        /// general four-key form, and all four comparers reach the MultiKeyComparer unchanged.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: comparer2, comparer3: comparer3, comparer4: comparer4);
        }

        /// <summary>
        /// Three supplied comparers are followed by a wrapped delegate for the fourth key.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: comparer2, comparer3: comparer3, comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// Key three's delegate is wrapped, and the other three orderings are supplied comparers.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: comparer2, comparer3: Create<TK3>(comparing: comparing3), comparer4: comparer4);
        }

        /// <summary>
        /// Comparers for keys one and two are followed by wrapped delegates for keys three and
        /// four.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: comparer2, comparer3: Create<TK3>(comparing: comparing3), comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// Key two's delegate is wrapped, and keys one, three and four use supplied comparers.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: Create<TK2>(comparing: comparing2), comparer3: comparer3, comparer4: comparer4);
        }

        /// <summary>
        /// Keys two and four use wrapped delegates. Keys one and three use supplied comparers.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: Create<TK2>(comparing: comparing2), comparer3: comparer3, comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// Keys two and three use wrapped delegates. Keys one and four use supplied comparers.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>(comparing: comparing3), comparer4: comparer4);
        }

        /// <summary>
        /// Only key one uses a supplied comparer, and keys two to four use wrapped delegates.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: comparer1, comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>(comparing: comparing3), comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// Key one's delegate is wrapped, and keys two to four use supplied comparers.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: comparer2, comparer3: comparer3, comparer4: comparer4);
        }

        /// <summary>
        /// Keys one and four use wrapped delegates. Keys two and three use supplied comparers.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: comparer2, comparer3: comparer3, comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// Keys one and three use wrapped delegates. Keys two and four use supplied comparers.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: comparer2, comparer3: Create<TK3>(comparing: comparing3), comparer4: comparer4);
        }

        /// <summary>
        /// Only key two uses a supplied comparer, and keys one, three and four use wrapped
        /// delegates.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: comparer2, comparer3: Create<TK3>(comparing: comparing3), comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// Keys one and two use wrapped delegates. Keys three and four use supplied comparers.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(comparing: comparing2), comparer3: comparer3, comparer4: comparer4);
        }

        /// <summary>
        /// Only key three uses a supplied comparer, and the others use wrapped delegates.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(comparing: comparing2), comparer3: comparer3, comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// Only key four uses a supplied comparer, and keys one to three use wrapped delegates.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>(comparing: comparing3), comparer4: comparer4);
        }

        /// <summary>
        /// All four keys use delegates, and each is wrapped into its own DelegatingComparer, so
        /// each key gets its own null-first check before its delegate runs.
        /// </summary>
        public static IComparer<TE> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
        {
            return new MultiKeyComparer<TE, TK1, TK2, TK3, TK4>(accessor1: accessor1, accessor2: accessor2, accessor3: accessor3, accessor4: accessor4, comparer1: Create<TK1>(comparing: comparing1), comparer2: Create<TK2>(comparing: comparing2), comparer3: Create<TK3>(comparing: comparing3), comparer4: Create<TK4>(comparing: comparing4));
        }

        /// <summary>
        /// Provides natural ordering through T's CompareTo, with nulls placed first. The
        /// IComparable&lt;T&gt; constraint rules out Nullable value types as T. For value types the
        /// null tests below therefore never match, and every call reaches CompareTo.
        /// </summary>
        private sealed class GenericComparer<T> : IComparer<T>
             where T : IComparable<T>
        {
            /// <summary>
            /// This is initialized once per closed T when the type is first used, and is then
            /// shared by Create&lt;T&gt;() and SingleKeyComparer's default path.
            /// </summary>
            public static readonly IComparer<T> Default = new GenericComparer<T>();

            /// <summary>
            /// Handles nulls before calling CompareTo, so CompareTo is never invoked on a null
            /// receiver. For example, null against null gives 0, null against "a" gives -1, and "a"
            /// against null gives 1.
            /// </summary>
            public int Compare(T x, T y)
            {
                if (x == null)
                {
                    // Two nulls count as equal, which keeps the ordering consistent when both
                    // elements or both keys are missing.
                    if (y == null)
                    {
                        return 0;
                    }

                    // A null left operand sorts before any non-null right operand.
                    return -1;
                }

                if (y == null)
                {
                    // A null right operand puts the non-null left operand after it, mirroring the
                    // case above so that swapping the arguments flips the sign.
                    return 1;
                }

                // CompareTo's result is passed on unchanged, so its magnitude may be any value.
                // Callers and the multi-key comparers look only at zero versus non-zero, or at the
                // sign.
                return x.CompareTo(y);
            }
        }

        /// <summary>
        /// Adapts a comparison delegate to IComparer and applies the same null-first rule as the
        /// default comparer before the delegate runs.
        /// </summary>
        private sealed class DelegatingComparer<T> : IComparer<T>
        {
            /// <summary>
            /// AggressiveInlining is only a hint to the JIT and does not change what the
            /// constructor does.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            public DelegatingComparer(Func<T, T, int> comparing)
            {
                _Comparing = comparing;
            }

            /// <summary>
            /// The delegate is held for the comparer's whole lifetime. Because it is never
            /// replaced, any state it captures stays shared across all Compare calls.
            /// </summary>
            private readonly Func<T, T, int> _Comparing;

            /// <summary>
            /// Two nulls give 0 and one null sorts first, exactly as in GenericComparer. Only two
            /// non-null values reach the delegate, so it needs no null checks of its own.
            /// </summary>
            public int Compare(T x, T y)
            {
                if (x == null)
                {
                    if (y == null)
                    {
                        return 0;
                    }

                    return -1;
                }

                if (y == null)
                {
                    return 1;
                }

                // The delegate's return value is passed on as is. It is expected to be negative,
                // zero or positive, and callers use only its sign or whether it is zero.
                return _Comparing.Invoke(arg1: x, arg2: y);
            }
        }

        /// <summary>
        /// Compares two elements by a single key read through an accessor. It adds no null handling
        /// of its own, so null keys are left to the key comparer and null elements go to the
        /// accessor unchecked.
        /// </summary>
        private sealed class SingleKeyComparer<TE, TK> : IComparer<TE>
        {
            /// <summary>
            /// This is a JIT inlining hint only. The constructor just stores its two arguments.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            public SingleKeyComparer(Func<TE, TK> accessor, IComparer<TK> comparer)
            {
                _Accessor = accessor;
                _Comparer = comparer;
            }

            /// <summary>
            /// The accessor runs on every Compare call, twice per call, so any cost or side effect
            /// it has is repeated on every comparison a sort makes.
            /// </summary>
            private readonly Func<TE, TK> _Accessor;
            /// <summary>
            /// This is either a shared default, a DelegatingComparer, or a caller's own comparer,
            /// depending on which Create overload built this instance.
            /// </summary>
            private readonly IComparer<TK> _Comparer;

            public int Compare(TE x, TE y)
            {
                // Keys are read from x and then from y, and the key comparer's result is returned
                // unchanged. For example, keys 10 and 4 give 10.CompareTo(4), which is positive
                // under the default ordering.
                return _Comparer.Compare(x: _Accessor.Invoke(x), y: _Accessor.Invoke(y));
            }
        }

        /// <summary>
        /// Orders elements lexicographically by two keys: the second key is consulted only when the
        /// first keys are equal. It applies no null handling of its own, leaving null keys to each
        /// key comparer.
        /// </summary>
        private sealed class MultiKeyComparer<TE, TK1, TK2> : IComparer<TE>
        {
            /// <summary>
            /// This is a JIT hint only. The four arguments are stored without checks.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            public MultiKeyComparer(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, IComparer<TK1> comparer1, IComparer<TK2> comparer2)
            {
                _Accessor1 = accessor1;
                _Accessor2 = accessor2;

                _Comparer1 = comparer1;
                _Comparer2 = comparer2;
            }

            /// <summary>
            /// Accessors and comparers are paired by position. _Accessor1 feeds _Comparer1 and
            /// _Accessor2 feeds _Comparer2, and the constructor's argument order fixes this
            /// pairing.
            /// </summary>
            private readonly Func<TE, TK1> _Accessor1;
            private readonly Func<TE, TK2> _Accessor2;

            private readonly IComparer<TK1> _Comparer1;
            private readonly IComparer<TK2> _Comparer2;

            public int Compare(TE x, TE y)
            {
                // The first key decides the result whenever its comparer returns non-zero. In that
                // case the second accessor is never invoked.
                int result = _Comparer1.Compare(x: _Accessor1.Invoke(x), y: _Accessor1.Invoke(y));
                // Any non-zero value counts as decided. Only an exact 0 lets the second key break
                // the tie.
                if (result == 0)
                {
                    // For example, first keys 2 and 2 tie, and second keys "b" and "a" then give a
                    // positive result, so x sorts after y.
                    result = _Comparer2.Compare(x: _Accessor2.Invoke(x), y: _Accessor2.Invoke(y));
                }

                // The result is 0 only when both keys compare equal, which makes the two elements
                // equivalent for sorting.
                return result;
            }
        }

        /// <summary>
        /// Extends the two-key comparison to three keys, nesting each later comparison under a zero
        /// result from the one before.
        /// </summary>
        private sealed class MultiKeyComparer<TE, TK1, TK2, TK3> : IComparer<TE>
        {
            /// <summary>
            /// This is a JIT hint only. The arguments are stored in the order that defines key
            /// priority.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            public MultiKeyComparer(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
            {
                _Accessor1 = accessor1;
                _Accessor2 = accessor2;
                _Accessor3 = accessor3;

                _Comparer1 = comparer1;
                _Comparer2 = comparer2;
                _Comparer3 = comparer3;
            }

            /// <summary>
            /// The accessor numbers give the priority order. Key 1 is compared first and key 3
            /// last.
            /// </summary>
            private readonly Func<TE, TK1> _Accessor1;
            private readonly Func<TE, TK2> _Accessor2;
            private readonly Func<TE, TK3> _Accessor3;

            private readonly IComparer<TK1> _Comparer1;
            private readonly IComparer<TK2> _Comparer2;
            private readonly IComparer<TK3> _Comparer3;

            public int Compare(TE x, TE y)
            {
                // The first key is always compared, and a non-zero result skips both later
                // accessors entirely.
                int result = _Comparer1.Compare(x: _Accessor1.Invoke(x), y: _Accessor1.Invoke(y));
                if (result == 0)
                {
                    result = _Comparer2.Compare(x: _Accessor2.Invoke(x), y: _Accessor2.Invoke(y));
                    // The check is nested inside the first tie, so the third key is reached only
                    // when keys one and two both return 0.
                    if (result == 0)
                    {
                        // For example, keys (1, 5, "x") against (1, 5, "a") reach this step and
                        // return "x".CompareTo("a"), which is positive.
                        result = _Comparer3.Compare(x: _Accessor3.Invoke(x), y: _Accessor3.Invoke(y));
                    }
                }

                // This returns the first non-zero result in key order, or 0 when all three keys
                // tie.
                return result;
            }
        }

        /// <summary>
        /// Extends the same lexicographic scheme to four keys, each consulted only when every
        /// earlier key compares equal.
        /// </summary>
        private sealed class MultiKeyComparer<TE, TK1, TK2, TK3, TK4> : IComparer<TE>
        {
            /// <summary>
            /// This is a JIT hint only. Accessors and comparers are stored by position so that each
            /// key keeps its own ordering.
            /// </summary>
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.AggressiveInlining)]
            public MultiKeyComparer(Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
            {
                _Accessor1 = accessor1;
                _Accessor2 = accessor2;
                _Accessor3 = accessor3;
                _Accessor4 = accessor4;

                _Comparer1 = comparer1;
                _Comparer2 = comparer2;
                _Comparer3 = comparer3;
                _Comparer4 = comparer4;
            }

            /// <summary>
            /// These are read in ascending order during Compare, and each reads its key from both
            /// elements.
            /// </summary>
            private readonly Func<TE, TK1> _Accessor1;
            private readonly Func<TE, TK2> _Accessor2;
            private readonly Func<TE, TK3> _Accessor3;
            private readonly Func<TE, TK4> _Accessor4;

            /// <summary>
            /// Each comparer is paired with the accessor of the same number. A comparer for the
            /// wrong key cannot be passed, because the key types must match.
            /// </summary>
            private readonly IComparer<TK1> _Comparer1;
            private readonly IComparer<TK2> _Comparer2;
            private readonly IComparer<TK3> _Comparer3;
            private readonly IComparer<TK4> _Comparer4;

            public int Compare(TE x, TE y)
            {
                // A non-zero result from the first key returns straight away without invoking
                // accessors two to four.
                int result = _Comparer1.Compare(x: _Accessor1.Invoke(x), y: _Accessor1.Invoke(y));
                if (result == 0)
                {
                    result = _Comparer2.Compare(x: _Accessor2.Invoke(x), y: _Accessor2.Invoke(y));
                    // This is reached only when the first two keys tie, which happens for example
                    // when keys (1, 1, ...) are compared against (1, 1, ...).
                    if (result == 0)
                    {
                        result = _Comparer3.Compare(x: _Accessor3.Invoke(x), y: _Accessor3.Invoke(y));
                        // The fourth key serves only as the final tie-breaker after three equal
                        // keys.
                        if (result == 0)
                        {
                            // For example, keys (1, 1, 1, 9) against (1, 1, 1, 2) reach this step
                            // and return 9.CompareTo(2), which is positive.
                            result = _Comparer4.Compare(x: _Accessor4.Invoke(x), y: _Accessor4.Invoke(y));
                        }
                    }
                }

                // Zero means every key compared equal. Otherwise the value is the sign-bearing
                // result of the first key that differed.
                return result;
            }
        }
    }
}
