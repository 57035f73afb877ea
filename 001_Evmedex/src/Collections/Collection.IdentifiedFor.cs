/*
 * Wraps a sequence into an IdentifiedObjectCollection keyed by a struct id, optionally sorted by
 * that id first. The getter-based overloads pair each object with its id in Identified and then
 * reuse the first method.
 */
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Collections
{
    public static partial class Collection
    {

        public static IdentifiedObjectCollection<T, TK> IdentifiedFor<T, TK>(this IEnumerable<T> list, bool needSorting = false)
            where T : IIdentified<TK>
            where TK : struct, System.IComparable<TK>
        {
            // OrderBy compares ids through TK's IComparable and keeps source order for equal ids.
            // It is deferred, so the constructor receives an unevaluated query.
            if (needSorting)
                return new IdentifiedObjectCollection<T, TK>(list.OrderBy(x => x.Id));
            else
                return new IdentifiedObjectCollection<T, TK>(list);
        }

        public static IdentifiedObjectCollection<Identified<TObj, TK>, TK> IdentifiedFor<TObj, TK>(this IEnumerable<TObj> source, System.Func<TObj, TK> idGetter, bool needSorting)
            where TK : struct, System.IComparable<TK>
        => source.Select(o => new Identified<TObj, TK>(idGetter(o), o)).IdentifiedFor<Identified<TObj, TK>, TK>(needSorting);

        /// <summary>
        /// SelectMany yields one wrapper per id, so an object with ids 2 and 5 appears twice, and
        /// an object whose getter returns an empty sequence is left out.
        /// </summary>
        public static IdentifiedObjectCollection<Identified<TObj, TK>, TK> IdentifiedFor<TObj, TK>(this IEnumerable<TObj> source, System.Func<TObj, IEnumerable<TK>> idsGetter, bool needSorting)
            where TK : struct, System.IComparable<TK>
            => source.SelectMany(o => idsGetter(o).Select(i => new Identified<TObj, TK>(i, o))).IdentifiedFor<Identified<TObj, TK>, TK>(needSorting);

        /// <summary>
        /// The id is read from the source object, but the wrapper holds the result of mapping, so
        /// entries found by id carry TDest values.
        /// </summary>
        public static IdentifiedObjectCollection<Identified<TDest, TK>, TK> IdentifiedFor<TSrc, TDest, TK>(this IEnumerable<TSrc> source, System.Func<TSrc, TK> idGetter, System.Func<TSrc, TDest> mapping, bool needSorting)
            where TK : struct, System.IComparable<TK>
            => source.Select(o => new Identified<TDest, TK>(idGetter(o), mapping(o))).IdentifiedFor<Identified<TDest, TK>, TK>(needSorting);

    }
}
