/*
 * Keeps one set of TE targets reachable through three independent keys, each key read from a
 * source item by one getter and from a target by another. Construction builds three
 * MappingCollection instances from the same source sequence, one per key, each with its own
 * comparer. The Extensions overloads let a caller give each comparer either as an IComparer or as
 * a comparison delegate, and they all end in the same Create call. Synchronize first brings every
 * collection in line with a new source, then passes each collection the other two through the one
 * shared Updater. Lookups pick the collection from the static type of the key argument.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Evmedex.Collections
{
    /// <summary>
    ///  매핑 컬렉션 묶음
    /// </summary>
    public class AutoMapCollection<TS, TK1, TK2, TK3, TE> : IAutoMapCollection<TS, TK1, TK2, TK3, TE>
    {
        #region Field & Properties

        /// <summary>
        /// Set once in the constructor and never replaced; Collection1 to Collection3 each serve
        /// one key index and were all built from the same source instance.
        /// </summary>
        public MappingCollection<TS, TK1, TE> Collection1 { get; }
        public MappingCollection<TS, TK2, TE> Collection2 { get; }
        public MappingCollection<TS, TK3, TE> Collection3 { get; }
        /// <summary>
        /// One function serves every cross-collection UpdateContents call in Synchronize, so it
        /// must take a source item and a target and return a TE for all six pairings of the three
        /// collections.
        /// </summary>
        public Func<TS, TE, TE> Updater { get; }
        /// <summary>
        /// Only Collection1's TargetCollection is exposed here; what Collection2 and Collection3
        /// hold is reached through the TK2 and TK3 lookups.
        /// </summary>
        public IEnumerable<TE> AllTargets => Collection1.TargetCollection;

        #endregion Field & Properties

        #region Constructors

        /// <summary>
        /// Private, so instances come only from the Create overloads; each comparer goes unchanged
        /// to the collection with the same index, e.g. comparer2 reaches only Collection2.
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
            Func<TS, TE, TE> updater,
            IComparer<TK1> comparer1,
            IComparer<TK2> comparer2,
            IComparer<TK3> comparer3
        ) : base()
        {
            // The same source instance is handed to all three collections, each paired with the
            // source getter, target getter and comparer of one key.
            this.Collection1 = new(source, sourceKeyGetter1, targetKeyGetter1, comparer1);
            this.Collection2 = new(source, sourceKeyGetter2, targetKeyGetter2, comparer2);
            this.Collection3 = new(source, sourceKeyGetter3, targetKeyGetter3, comparer3);
            this.Updater = updater;
        }

        #endregion Constructors

        #region Static Initializer

        /// <summary>
        /// With no comparer arguments every key uses Comparer&lt;TK&gt;.Default, which compares
        /// through IComparable&lt;T&gt; or IComparable; a key type that implements neither makes
        /// the default comparer throw once it is asked to compare.
        /// </summary>
        public static AutoMapCollection<TS, TK1, TK2, TK3, TE> Create
        (
            IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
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
                updater,
                Comparer<TK1>.Default,
                Comparer<TK2>.Default,
                Comparer<TK3>.Default
            );
        }

        /// <summary>
        /// Forwards every argument unchanged; the MapTo extension overloads arrive here after
        /// turning any comparison delegates into comparers.
        /// </summary>
        public static AutoMapCollection<TS, TK1, TK2, TK3, TE> Create
        (
            IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TE, TE> updater,
            IComparer<TK1> comparer1,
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
                updater,
                comparer1,
                comparer2,
                comparer3
            );
        }

        #endregion Static Initializer

        #region IAutoMapCollection

        #region Synchronize

        /// <summary>
        /// Refreshes from a new source in two phases: each collection synchronizes on its own, then
        /// every ordered pair of collections runs UpdateContents with Updater, 3 × 2 = 6 calls for
        /// three collections.
        /// </summary>
        public void Synchronize(IEnumerable<TS> source)
        {
            // All three Synchronize calls finish before any UpdateContents runs, so every
            // cross-update is given a partner that has already been synchronized with this same
            // source.
            Collection1.Synchronize(source);
            Collection2.Synchronize(source);
            Collection3.Synchronize(source);

            // The calls are grouped by receiver in the order 1, 2, 3, and no collection is ever
            // passed to its own UpdateContents. Both directions of each pair run, e.g. Collection1
            // with Collection2 here and Collection2 with Collection1 further down.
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
        }

        #endregion Synchronize
        #region Get Targets

        /// <summary>
        /// 매핑 키로 하나 조회 시
        /// </summary>
        public TE GetTarget(TK1 key) => Collection1.GetTarget(key);

        /// <summary>
        /// A TK2 argument is looked up only in Collection2, under the comparer that collection was
        /// built with.
        /// </summary>
        public TE GetTarget(TK2 key) => Collection2.GetTarget(key);

        public TE GetTarget(TK3 key) => Collection3.GetTarget(key);
        /// <summary>
        /// 여러개를 조회할 때
        /// </summary>
        public IEnumerable<TE> GetTargets(TK1 firstKey, TK1 lastKey) => Collection1.GetTargets(firstKey, lastKey);

        /// <summary>
        /// The two TK2 bounds are passed in the same order to Collection2.GetTargets; nothing here
        /// checks firstKey against lastKey.
        /// </summary>
        public IEnumerable<TE> GetTargets(TK2 firstKey, TK2 lastKey) => Collection2.GetTargets(firstKey, lastKey);

        public IEnumerable<TE> GetTargets(TK3 firstKey, TK3 lastKey) => Collection3.GetTargets(firstKey, lastKey);
        #endregion Get Targets
        #endregion IAutoMapCollection
    }

    public static partial class Extensions
    {
        
        #region K1
        #region 2개
        /// <summary>
        /// Each MapTo overload takes, per key, either a ready IComparer or a Func&lt;TK, TK,
        /// int&gt;. Delegates are converted by Comparer.Create into the IComparer the collection
        /// receives. Here key 1 keeps its comparer, and keys 2 and 3 are converted.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>
        (
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TE, TE> updater,
            IComparer<TK1> comparer1,
            Func<TK2, TK2, int> comparing2,
            Func<TK3, TK3, int> comparing3
        )
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                updater,
                comparer1,
                Comparer.Create(comparing2),
                Comparer.Create(comparing3)
            );
        }
        /// <summary>
        /// Key 1 comes as a delegate. For example, (a, b) =&gt; b.CompareTo(a) on int keys returns
        /// a positive value for (1, 2), so Collection1 gets a comparer that reverses natural order.
        /// Keys 2 and 3 pass through as given.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>
        (
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TE, TE> updater,
            Func<TK1, TK1, int> comparing1,
            IComparer<TK2> comparer2,
            IComparer<TK3> comparer3
        )
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                updater,
                Comparer.Create(comparing1),
                comparer2,
                comparer3
            );
        }
        /// <summary>
        /// Keys 1 and 3 are converted from delegates and comparer2 passes straight through; the
        /// argument position alone decides which key each comparer belongs to.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>
        (
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TE, TE> updater,
            Func<TK1, TK1, int> comparing1,
            IComparer<TK2> comparer2,
            Func<TK3, TK3, int> comparing3
        )
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                updater,
                Comparer.Create(comparing1),
                comparer2,
                Comparer.Create(comparing3)
            );
        }
        /// <summary>
        /// Only comparer3 is used as given; comparing1 and comparing2 are each wrapped by their own
        /// Comparer.Create call.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>
        (
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TE, TE> updater,
            Func<TK1, TK1, int> comparing1,
            Func<TK2, TK2, int> comparing2,
            IComparer<TK3> comparer3
        )
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                updater,
                Comparer.Create(comparing1),
                Comparer.Create(comparing2),
                comparer3
            );
        }
        #endregion 2개
        #region 1개
        /// <summary>
        /// All three keys come as delegates, so every comparer the three collections receive is
        /// produced by Comparer.Create.
        /// </summary>
        public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>
        (
            this IEnumerable<TS> source,
            Func<TS, TK1> sourceKeyGetter1,
            Func<TE, TK1> targetKeyGetter1,
            Func<TS, TK2> sourceKeyGetter2,
            Func<TE, TK2> targetKeyGetter2,
            Func<TS, TK3> sourceKeyGetter3,
            Func<TE, TK3> targetKeyGetter3,
            Func<TS, TE, TE> updater,
            Func<TK1, TK1, int> comparing1,
            Func<TK2, TK2, int> comparing2,
            Func<TK3, TK3, int> comparing3
        )
        {
            return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create
            (
                source,
                sourceKeyGetter1,
                targetKeyGetter1,
                sourceKeyGetter2,
                targetKeyGetter2,
                sourceKeyGetter3,
                targetKeyGetter3,
                updater,
                Comparer.Create(comparing1),
                Comparer.Create(comparing2),
                Comparer.Create(comparing3)
            );
        }
        #endregion 1개
        #endregion K1
    }
}
