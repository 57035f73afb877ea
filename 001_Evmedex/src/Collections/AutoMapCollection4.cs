/*
 * Keeps one set of TE targets reachable through four independent keys, with one MappingCollection
 * per key built from the same source sequence plus that key's source getter, target getter and
 * comparer. The Create overloads choose which keys get caller comparers, and any key left out
 * falls back to Comparer<TK>.Default. The MapTo extensions instead require IComparable<TK> on keys
 * without an explicit comparer, build those comparers with Comparer.Create<TK>(), and convert
 * comparison delegates with Comparer.Create. Synchronize aligns each collection with a new source,
 * then runs the shared Updater across every ordered pair of collections. Lookups route by key
 * type.
 */
using System;
using System.Collections.Generic;

namespace Evmedex.Collections
{
    /// <summary>
    ///  매핑 컬렉션 묶음
    /// </summary>
    public class AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> : IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
    {
        #region Field & Properties

        /// <summary>
        /// Assigned once in the constructor, one collection per key index; all four start from the
        /// same source instance.
        /// </summary>
        public MappingCollection<TS, TK1, TE> Collection1 { get; }
        public MappingCollection<TS, TK2, TE> Collection2 { get; }
        public MappingCollection<TS, TK3, TE> Collection3 { get; }
        /// <summary>
        /// Collection4 is the only collection given the TK4 comparer, and the only one that answers
        /// TK4 lookups.
        /// </summary>
        public MappingCollection<TS, TK4, TE> Collection4 { get; }
        /// <summary>
        /// Shared by all twelve UpdateContents calls in Synchronize, so it must make sense for
        /// every ordered pairing of the four collections.
        /// </summary>
        public Func<TS, TE, TE> Updater { get; }
        /// <summary>
        /// Only Collection1's TargetCollection is exposed; targets in Collection2 to Collection4
        /// are reached through their own keyed lookups.
        /// </summary>
        public IEnumerable<TE> AllTargets => Collection1.TargetCollection;

        #endregion Field & Properties

        #region Constructors

        /// <summary>
        /// Private: instances are built only through the Create overloads, which settle every
        /// comparer before this runs. comparerN reaches CollectionN and no other collection.
        /// </summary>
        private AutoMapCollection
        (
            IEnumerable<TS> source,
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
            IComparer<TK2> comparer2,
            IComparer<TK3> comparer3,
            IComparer<TK4> comparer4
        ) : base()
        {
            // Each collection gets the shared source with its own getter pair and comparer; with a
            // three-item source, all four are handed that same three-item sequence.
            this.Collection1 = new(source, sourceKeyGetter1, targetKeyGetter1, comparer1);
            this.Collection2 = new(source, sourceKeyGetter2, targetKeyGetter2, comparer2);
            this.Collection3 = new(source, sourceKeyGetter3, targetKeyGetter3, comparer3);
            this.Collection4 = new(source, sourceKeyGetter4, targetKeyGetter4, comparer4);
            // Within this class Updater is only stored here and later read by Synchronize.
            this.Updater = updater;
        }

        #endregion Constructors

        #region Static Initializer

        /// <summary>
        /// With no comparer arguments all four keys use Comparer&lt;TK&gt;.Default, which compares
        /// through IComparable&lt;T&gt; or IComparable. A key type with neither interface makes
        /// comparisons through that default throw.
        /// </summary>
        public static AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> Create
        (
            IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater
        )
        {
            return new
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer<TK1>.Default,
                Comparer<TK2>.Default,
                Comparer<TK3>.Default,
                Comparer<TK4>.Default
            );
        }

        /// <summary>
        /// The fully explicit form forwards all four comparers in order and fills in no default. It
        /// is the only Create overload here that lets key 1 use anything other than
        /// Comparer&lt;TK1&gt;.Default.
        /// </summary>
        public static AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> Create
        (
            IEnumerable<TS> source,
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
            IComparer<TK2> comparer2,
            IComparer<TK3> comparer3,
            IComparer<TK4> comparer4
        )
        {
            return new
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                comparer1,
                comparer2,
                comparer3,
                comparer4
            );
        }

        /// <summary>
        /// Only key 4 is customised. For example, with TK4 as string and comparer4 =
        /// StringComparer.OrdinalIgnoreCase, Collection4 gets a comparer that returns 0 for "A" and
        /// "a". Keys 1 to 3 keep their default comparers.
        /// </summary>
        public static AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> Create
        (
            IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            IComparer<TK4> comparer4
        )
        {
            return new
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer<TK1>.Default,
                Comparer<TK2>.Default,
                Comparer<TK3>.Default,
                comparer4
            );
        }

        /// <summary>
        /// Like the comparer4 form, but the key-4 comparison comes as a delegate that
        /// Comparer.Create converts. For string keys, (a, b) =&gt; a.Length.CompareTo(b.Length)
        /// returns a positive value for ("ab", "c"), so Collection4 ranks by length.
        /// </summary>
        public static AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> Create
        (
            IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            Func<TK4, TK4, int> comparing4
        )
        {
            return new
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer<TK1>.Default,
                Comparer<TK2>.Default,
                Comparer<TK3>.Default,
                Comparer.Create(comparing4)
            );
        }

        /// <summary>
        /// Customises key 3 only; keys 1, 2 and 4 keep the default. The single-comparer overloads
        /// differ only in which key type the extra parameter is typed for. An IComparer&lt;TK3&gt;
        /// argument lands here and an IComparer&lt;TK2&gt; one in the key-2 form. If two of TK2,
        /// TK3 and TK4 are the same type, the argument fits several overloads and the call cannot
        /// be resolved, so the four-comparer form is the way out.
        /// </summary>
        public static AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> Create
        (
            IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            IComparer<TK3> comparer3
        )
        {
            return new
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer<TK1>.Default,
                Comparer<TK2>.Default,
                comparer3,
                Comparer<TK4>.Default
            );
        }

        /// <summary>
        /// Key 3 comes from a delegate. A lambda with untyped parameters converts to the key-2,
        /// key-3 and key-4 delegate overloads alike whenever its body compiles for each key type,
        /// so writing explicit parameter types keeps the call bound here.
        /// </summary>
        public static AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> Create
        (
            IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            Func<TK3, TK3, int> comparing3
        )
        {
            return new
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer<TK1>.Default,
                Comparer<TK2>.Default,
                Comparer.Create(comparing3),
                Comparer<TK4>.Default
            );
        }

        /// <summary>
        /// Keys 3 and 4 take the given comparers in that order, and keys 1 and 2 use the default.
        /// Swapping the two arguments compiles only when TK3 and TK4 are the same type, and then it
        /// silently swaps which collection gets which comparer.
        /// </summary>
        public static AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> Create
        (
            IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            IComparer<TK3> comparer3,
            IComparer<TK4> comparer4
        )
        {
            return new
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer<TK1>.Default,
                Comparer<TK2>.Default,
                comparer3,
                comparer4
            );
        }

        /// <summary>
        /// Mixed form: key 3 is converted from a delegate through Comparer.Create, while key 4
        /// passes its IComparer&lt;TK4&gt; unchanged.
        /// </summary>
        public static AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> Create
        (
            IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            Func<TK3, TK3, int> comparing3,
            IComparer<TK4> comparer4
        )
        {
            return new
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer<TK1>.Default,
                Comparer<TK2>.Default,
                Comparer.Create(comparing3),
                comparer4
            );
        }

        /// <summary>
        /// Keys 3 and 4 both come from delegates. For example, comparing3 = (a, b) =&gt;
        /// b.CompareTo(a) on int keys returns a positive value for (1, 2), so Collection3 gets a
        /// comparer that ranks 2 before 1.
        /// </summary>
        public static AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> Create
        (
            IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            Func<TK3, TK3, int> comparing3,
            Func<TK4, TK4, int> comparing4
        )
        {
            return new
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer<TK1>.Default,
                Comparer<TK2>.Default,
                Comparer.Create(comparing3),
                Comparer.Create(comparing4)
            );
        }

        /// <summary>
        /// Only key 2 gets the caller's comparer; Collection1, Collection3 and Collection4 get
        /// Comparer&lt;TK&gt;.Default for their own key types.
        /// </summary>
        public static AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> Create
        (
            IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            IComparer<TK2> comparer2
        )
        {
            return new
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer<TK1>.Default,
                comparer2,
                Comparer<TK3>.Default,
                Comparer<TK4>.Default
            );
        }

        /// <summary>
        /// Key 2 comes from a delegate that becomes Collection2's IComparer&lt;TK2&gt;, so it
        /// should follow the comparer contract: negative, zero or positive, consistent in both
        /// argument orders.
        /// </summary>
        public static AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> Create
        (
            IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater,
            Func<TK2, TK2, int> comparing2
        )
        {
            return new
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer<TK1>.Default,
                Comparer.Create(comparing2),
                Comparer<TK3>.Default,
                Comparer<TK4>.Default
            );
        }

        /// <summary>
        /// Keys 2 and 4 are customised and keys 1 and 3 use the default; the comparer arguments
        /// follow the key index, key 2 first.
        /// </summary>
        public static AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> Create
        (
            IEnumerable<TS> source,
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
            IComparer<TK4> comparer4
        )
        {
            return new
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer<TK1>.Default,
                comparer2,
                Comparer<TK3>.Default,
                comparer4
            );
        }

        /// <summary>
        /// Key 2 comes as a ready comparer and key 4 is converted from a delegate. For example,
        /// comparing4 = (x, y) =&gt; x.Length.CompareTo(y.Length) on string keys gives 0 for "ab"
        /// and "cd", so those keys compare as equal in Collection4.
        /// </summary>
        public static AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> Create
        (
            IEnumerable<TS> source,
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
            Func<TK4, TK4, int> comparing4
        )
        {
            return new
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer<TK1>.Default,
                comparer2,
                Comparer<TK3>.Default,
                Comparer.Create(comparing4)
            );
        }

        /// <summary>
        /// Key 2 is converted from a delegate and key 4 is passed as an IComparer&lt;TK4&gt;; keys
        /// 1 and 3 fall back to the default comparer.
        /// </summary>
        public static AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> Create
        (
            IEnumerable<TS> source,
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
            IComparer<TK4> comparer4
        )
        {
            return new
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer<TK1>.Default,
                Comparer.Create(comparing2),
                Comparer<TK3>.Default,
                comparer4
            );
        }

        /// <summary>
        /// Keys 2 and 4 both come from delegates, each converted by its own Comparer.Create call;
        /// keys 1 and 3 keep Comparer&lt;TK&gt;.Default.
        /// </summary>
        public static AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> Create
        (
            IEnumerable<TS> source,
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
            Func<TK4, TK4, int> comparing4
        )
        {
            return new
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer<TK1>.Default,
                Comparer.Create(comparing2),
                Comparer<TK3>.Default,
                Comparer.Create(comparing4)
            );
        }

        /// <summary>
        /// Keys 2 and 3 get ready comparers, while keys 1 and 4 use Comparer&lt;TK&gt;.Default.
        /// </summary>
        public static AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> Create
        (
            IEnumerable<TS> source,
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
            IComparer<TK3> comparer3
        )
        {
            return new
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer<TK1>.Default,
                comparer2,
                comparer3,
                Comparer<TK4>.Default
            );
        }

        /// <summary>
        /// Key 2 comes as a comparer and key 3 from a delegate. For decimal keys, comparing3 = (a,
        /// b) =&gt; Math.Abs(a).CompareTo(Math.Abs(b)) returns 0 for -5 and 5, so Collection3
        /// treats them as equal keys.
        /// </summary>
        public static AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> Create
        (
            IEnumerable<TS> source,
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
            Func<TK3, TK3, int> comparing3
        )
        {
            return new
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer<TK1>.Default,
                comparer2,
                Comparer.Create(comparing3),
                Comparer<TK4>.Default
            );
        }

        /// <summary>
        /// Keys 2 and 3 come from delegates, each converted by Comparer.Create, while keys 1 and 4
        /// keep the default comparer.
        /// </summary>
        public static AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> Create
        (
            IEnumerable<TS> source,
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
            Func<TK3, TK3, int> comparing3
        )
        {
            return new
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer<TK1>.Default,
                Comparer.Create(comparing2),
                Comparer.Create(comparing3),
                Comparer<TK4>.Default
            );
        }

        /// <summary>
        /// Keys 2 to 4 are customised and only key 1 falls back to Comparer&lt;TK1&gt;.Default. TK1
        /// still has to implement IComparable&lt;T&gt; or IComparable, or comparisons through that
        /// default throw.
        /// </summary>
        public static AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> Create
        (
            IEnumerable<TS> source,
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
            IComparer<TK4> comparer4
        )
        {
            return new
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer<TK1>.Default,
                comparer2,
                comparer3,
                comparer4
            );
        }

        #endregion Static Initializer

        #region IAutoMapCollection

        #region Synchronize

        /// <summary>
        /// Refreshes in two phases. Every collection is synchronized with the new source, then each
        /// of the four receives UpdateContents from each of the other three through Updater, 4 × 3
        /// = 12 calls.
        /// </summary>
        public void Synchronize(IEnumerable<TS> source)
        {
            // No UpdateContents call runs until all four collections have synchronized with this
            // source, so every cross-update is given partners aligned with the same input.
            Collection1.Synchronize(source);
            Collection2.Synchronize(source);
            Collection3.Synchronize(source);
            Collection4.Synchronize(source);

            // Receiver Collection1 takes Collection2, 3 and 4 in turn. The same block repeats for
            // receivers 2, 3 and 4, skipping the receiver itself, so no collection is passed to
            // its own UpdateContents.
            Collection1.UpdateContents
            (
                Collection2,
                Updater
            );
            Collection1.UpdateContents
            (
                Collection3,
                Updater
            );
            Collection1.UpdateContents
            (
                Collection4,
                Updater
            );
            // Collection2 is now the receiver. Collection1 was a receiver above and is an argument
            // here, so both directions of the 1–2 pair run, Collection1's direction first.
            Collection2.UpdateContents
            (
                Collection1,
                Updater
            );
            Collection2.UpdateContents
            (
                Collection3,
                Updater
            );
            Collection2.UpdateContents
            (
                Collection4,
                Updater
            );
            // Receiver Collection3 with partners 1, 2 and 4, in the same ascending partner order
            // as the other blocks.
            Collection3.UpdateContents
            (
                Collection1,
                Updater
            );
            Collection3.UpdateContents
            (
                Collection2,
                Updater
            );
            Collection3.UpdateContents
            (
                Collection4,
                Updater
            );
            // Receiver Collection4 closes the sequence with partners 1, 2 and 3. The call count
            // grows as n × (n − 1), so a fifth key would need 20 calls and a new call in every
            // existing block.
            Collection4.UpdateContents
            (
                Collection1,
                Updater
            );
            Collection4.UpdateContents
            (
                Collection2,
                Updater
            );
            Collection4.UpdateContents
            (
                Collection3,
                Updater
            );
        }

        #endregion Synchronize
        #region Get Targets

        /// <summary>
        /// 매핑 키로 하나 조회 시
        /// </summary>
        public TE GetTarget(TK1 key) => Collection1.GetTarget(key);

        /// <summary>
        /// The argument's static type picks the collection, so a TK2 key is looked up only in
        /// Collection2.
        /// </summary>
        public TE GetTarget(TK2 key) => Collection2.GetTarget(key);

        /// <summary>
        /// TK3 keys go only to Collection3; a target found this way is not checked against the
        /// other three collections here.
        /// </summary>
        public TE GetTarget(TK3 key) => Collection3.GetTarget(key);

        /// <summary>
        /// TK4 keys are answered by Collection4 alone, under whatever comparer it was built with.
        /// </summary>
        public TE GetTarget(TK4 key) => Collection4.GetTarget(key);
        /// <summary>
        /// 여러개를 조회할 때
        /// </summary>
        public IEnumerable<TE> GetTargets(TK1 firstKey, TK1 lastKey) => Collection1.GetTargets(firstKey, lastKey);

        /// <summary>
        /// Both TK2 bounds pass in the given order to Collection2.GetTargets; this layer neither
        /// sorts nor validates them.
        /// </summary>
        public IEnumerable<TE> GetTargets(TK2 firstKey, TK2 lastKey) => Collection2.GetTargets(firstKey, lastKey);

        /// <summary>
        /// Range lookups by TK3 go to Collection3 and use its comparer.
        /// </summary>
        public IEnumerable<TE> GetTargets(TK3 firstKey, TK3 lastKey) => Collection3.GetTargets(firstKey, lastKey);

        /// <summary>
        /// Range lookups by TK4 go to Collection4 and use its comparer.
        /// </summary>
        public IEnumerable<TE> GetTargets(TK4 firstKey, TK4 lastKey) => Collection4.GetTargets(firstKey, lastKey);
        #endregion Get Targets
        #endregion IAutoMapCollection
    }

    public static partial class Extensions
    {
        #region K1
        /// <summary>
        /// Extension entry point on the source sequence. With no comparer arguments, all four key
        /// types must implement IComparable&lt;TK&gt;, and each gets Comparer.Create&lt;TK&gt;()
        /// rather than Comparer&lt;TK&gt;.Default. The result is returned as IAutoMapCollection,
        /// not the concrete class.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>
        (
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TK4> sourceKeyGetter4,
            Func<TE, TK4> targetKeyGetter4,
            Func<TS, TE, TE> updater
        )
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
            where TK3 : IComparable<TK3>
            where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                Comparer.Create<TK2>(),
                Comparer.Create<TK3>(),
                Comparer.Create<TK4>()
            );
        }

        /// <summary>
        /// Key 4 takes comparer4 as given, so only TK1 to TK3 carry the IComparable constraint; TK4
        /// may be any type the supplied comparer handles.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>
        (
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
            IComparer<TK4> comparer4
        )
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
            where TK3 : IComparable<TK3>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                Comparer.Create<TK2>(),
                Comparer.Create<TK3>(),
                comparer4
            );
        }

        /// <summary>
        /// Same constraints as the comparer4 form, with comparing4 converted by Comparer.Create.
        /// For DateTime keys, (a, b) =&gt; a.Date.CompareTo(b.Date) gives 0 for two times on the
        /// same day.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>
        (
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
            Func<TK4, TK4, int> comparing4
        )
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
            where TK3 : IComparable<TK3>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                Comparer.Create<TK2>(),
                Comparer.Create<TK3>(),
                Comparer.Create(comparing4)
            );
        }

        /// <summary>
        /// Key 3 comes as an IComparer&lt;TK3&gt;, which frees TK3 from the IComparable constraint;
        /// TK1, TK2 and TK4 still need it.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>
        (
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
            IComparer<TK3> comparer3
        )
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
            where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                Comparer.Create<TK2>(),
                comparer3,
                Comparer.Create<TK4>()
            );
        }

        /// <summary>
        /// Key 3 comes from a delegate, so TK3 is unconstrained; the remaining three keys get
        /// Comparer.Create&lt;TK&gt;().
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>
        (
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
            Func<TK3, TK3, int> comparing3
        )
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
            where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                Comparer.Create<TK2>(),
                Comparer.Create(comparing3),
                Comparer.Create<TK4>()
            );
        }

        /// <summary>
        /// Keys 3 and 4 come with their own comparers, so only TK1 and TK2 must implement
        /// IComparable&lt;TK&gt;.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>
        (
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
            IComparer<TK3> comparer3,
            IComparer<TK4> comparer4
        )
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                Comparer.Create<TK2>(),
                comparer3,
                comparer4
            );
        }

        /// <summary>
        /// comparer3 passes through and comparing4 is converted; TK1 and TK2 get
        /// Comparer.Create&lt;TK&gt;() and carry the constraint.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>
        (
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
            IComparer<TK3> comparer3,
            Func<TK4, TK4, int> comparing4
        )
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                Comparer.Create<TK2>(),
                comparer3,
                Comparer.Create(comparing4)
            );
        }

        /// <summary>
        /// comparing3 is converted by Comparer.Create and comparer4 passes through unchanged; only
        /// keys 1 and 2 are constrained.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>
        (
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
            Func<TK3, TK3, int> comparing3,
            IComparer<TK4> comparer4
        )
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                Comparer.Create<TK2>(),
                Comparer.Create(comparing3),
                comparer4
            );
        }

        /// <summary>
        /// Keys 3 and 4 both come from delegates. For example, comparing3 = (a, b) =&gt;
        /// string.Compare(a, b, StringComparison.OrdinalIgnoreCase) gives 0 for "Key" and "KEY".
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>
        (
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
            Func<TK3, TK3, int> comparing3,
            Func<TK4, TK4, int> comparing4
        )
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                Comparer.Create<TK2>(),
                Comparer.Create(comparing3),
                Comparer.Create(comparing4)
            );
        }

        #endregion K1

        #region K2
        /// <summary>
        /// Key 2 is supplied as a comparer, so TK2 is the only key type not required to implement
        /// IComparable&lt;TK&gt;.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>
        (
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
            IComparer<TK2> comparer2
        )
            where TK1 : IComparable<TK1>
            where TK3 : IComparable<TK3>
            where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                comparer2,
                Comparer.Create<TK3>(),
                Comparer.Create<TK4>()
            );
        }

        /// <summary>
        /// Key 2 comes from a delegate; keys 1, 3 and 4 must be IComparable and get
        /// Comparer.Create&lt;TK&gt;().
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>
        (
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
            Func<TK2, TK2, int> comparing2
        )
            where TK1 : IComparable<TK1>
            where TK3 : IComparable<TK3>
            where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                Comparer.Create(comparing2),
                Comparer.Create<TK3>(),
                Comparer.Create<TK4>()
            );
        }

        /// <summary>
        /// Keys 2 and 4 come with explicit comparers, and TK1 and TK3 are the constrained,
        /// self-comparing keys.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>
        (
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
            IComparer<TK4> comparer4
        )
            where TK1 : IComparable<TK1>
            where TK3 : IComparable<TK3>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                comparer2,
                Comparer.Create<TK3>(),
                comparer4
            );
        }

        /// <summary>
        /// comparer2 passes through and comparing4 is converted; for int keys, (a, b) =&gt; (a %
        /// 10).CompareTo(b % 10) gives 0 for 13 and 23 in Collection4.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>
        (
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
            Func<TK4, TK4, int> comparing4
        )
            where TK1 : IComparable<TK1>
            where TK3 : IComparable<TK3>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                comparer2,
                Comparer.Create<TK3>(),
                Comparer.Create(comparing4)
            );
        }

        /// <summary>
        /// comparing2 is converted and comparer4 passes through; keys 1 and 3 use
        /// Comparer.Create&lt;TK&gt;() under their IComparable constraint.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>
        (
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
            IComparer<TK4> comparer4
        )
            where TK1 : IComparable<TK1>
            where TK3 : IComparable<TK3>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                Comparer.Create(comparing2),
                Comparer.Create<TK3>(),
                comparer4
            );
        }

        /// <summary>
        /// Keys 2 and 4 both come from delegates; for int keys, comparing2 = (a, b) =&gt;
        /// b.CompareTo(a) returns a positive value for (1, 2), so Collection2 ranks 2 first.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>
        (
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
            Func<TK4, TK4, int> comparing4
        )
            where TK1 : IComparable<TK1>
            where TK3 : IComparable<TK3>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                Comparer.Create(comparing2),
                Comparer.Create<TK3>(),
                Comparer.Create(comparing4)
            );
        }

        /// <summary>
        /// Keys 2 and 3 come with comparers, leaving TK1 and TK4 constrained to
        /// IComparable&lt;TK&gt;.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>
        (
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
            IComparer<TK3> comparer3
        )
            where TK1 : IComparable<TK1>
            where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                comparer2,
                comparer3,
                Comparer.Create<TK4>()
            );
        }

        /// <summary>
        /// comparer2 passes through and comparing3 is converted; keys 1 and 4 get
        /// Comparer.Create&lt;TK&gt;().
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>
        (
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
            Func<TK3, TK3, int> comparing3
        )
            where TK1 : IComparable<TK1>
            where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                comparer2,
                Comparer.Create(comparing3),
                Comparer.Create<TK4>()
            );
        }

        /// <summary>
        /// comparing2 is converted and comparer3 passes through; as in every MapTo, argument
        /// position decides which collection gets which comparer.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>
        (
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
            IComparer<TK3> comparer3
        )
            where TK1 : IComparable<TK1>
            where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                Comparer.Create(comparing2),
                comparer3,
                Comparer.Create<TK4>()
            );
        }

        /// <summary>
        /// Keys 2 and 3 both come from delegates, each converted by its own Comparer.Create call;
        /// TK1 and TK4 stay constrained.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>
        (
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
            Func<TK3, TK3, int> comparing3
        )
            where TK1 : IComparable<TK1>
            where TK4 : IComparable<TK4>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                Comparer.Create(comparing2),
                Comparer.Create(comparing3),
                Comparer.Create<TK4>()
            );
        }

        /// <summary>
        /// Keys 2 to 4 come with comparers, so only TK1 must implement IComparable&lt;TK1&gt;; this
        /// is the closest MapTo form to the four-comparer Create.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>
        (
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
            IComparer<TK4> comparer4
        )
            where TK1 : IComparable<TK1>
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                sourceKeyGetter4,
                targetKeyGetter4,
                updater,
                Comparer.Create<TK1>(),
                comparer2,
                comparer3,
                comparer4
            );
        }

        #endregion K2

        #region K3
        #endregion K3
        #region K4
        #endregion K4
    }
}
