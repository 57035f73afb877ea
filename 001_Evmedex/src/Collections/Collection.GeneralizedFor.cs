/*
 * Builds an IGeneralCollection that holds two lookups over one source: one keyed by a struct
 * identifier and one keyed by name strings. The overloads differ in where ids and names come from.
 * They come either from the element's own IIdentified or INamed members or from getters that
 * return one value or a sequence per element, and that choice decides which wrapper class is
 * built. Each SortOptions flag is tested on its own bit. For example, SortOptions.Name |
 * SortOptions.IgnoreCase leaves the id lookup in source order and sorts the name lookup without
 * regard to case.
 */
using System.Collections.Generic;

namespace Evmedex.Collections
{
    public static partial class Collection
    {
        /// <summary>
        /// Builds both lookups from the same source: by identifier through IIdentified and by name
        /// through INamed. SortOptions.Id sorts the id view, SortOptions.Name sorts the name view and
        /// SortOptions.IgnoreCase makes the name view ignore case.
        /// </summary>
        public static IGeneralCollection<T, TK> GeneralizedFor<T, TK>(this IEnumerable<T> source, SortOptions sortOptions)
            where T : IIdentified<TK>, INamed
            where TK : struct, System.IComparable<TK> =>
            new GeneralIdentifiedAndNamedCollection<T, TK>(
                source.IdentifiedFor<T, TK>((sortOptions & SortOptions.Id) > 0),
                source.NamedFor((sortOptions & SortOptions.Name) > 0, (sortOptions & SortOptions.IgnoreCase) > 0));

        /// <summary>
        /// Ids come from IIdentified and names from codeGetter, one string per element, and both
        /// lookups are handed to GeneralIdentifiedCollection.
        /// </summary>
        public static IGeneralCollection<T, TK> GeneralizedFor<T, TK>(this IEnumerable<T> source, System.Func<T, string> codeGetter, SortOptions sortOptions)
            where T : IIdentified<TK>
            where TK : struct, System.IComparable<TK> =>
            new GeneralIdentifiedCollection<T, TK>(
                source.IdentifiedFor<T, TK>((sortOptions & SortOptions.Id) > 0),
                source.NamedFor(codeGetter, (sortOptions & SortOptions.Name) > 0, (sortOptions & SortOptions.IgnoreCase) > 0));

        /// <summary>
        /// Works like the codeGetter overload, except that names come from codesGetter, which
        /// returns a sequence of strings for each element.
        /// </summary>
        public static IGeneralCollection<T, TK> GeneralizedFor<T, TK>(this IEnumerable<T> source, System.Func<T, IEnumerable<string>> codesGetter, SortOptions sortOptions)
            where T : IIdentified<TK>
            where TK : struct, System.IComparable<TK> =>
            new GeneralIdentifiedCollection<T, TK>(
                source.IdentifiedFor<T, TK>((sortOptions & SortOptions.Id) > 0),
                source.NamedFor(codesGetter, (sortOptions & SortOptions.Name) > 0, (sortOptions & SortOptions.IgnoreCase) > 0));

        /// <summary>
        /// T supplies names through INamed, while ids come from idGetter. IdentifiedFor pairs each
        /// element with its id in an Identified wrapper, and the two lookups go to
        /// GeneralNamedCollection.
        /// </summary>
        public static IGeneralCollection<T, TK> GeneralizedFor<T, TK>(this IEnumerable<T> source, System.Func<T, TK> idGetter, SortOptions sortOptions)
            where T : INamed
            where TK : struct, System.IComparable<TK> =>
            new GeneralNamedCollection<T, TK>(
                source.IdentifiedFor(idGetter, (sortOptions & SortOptions.Id) > 0),
                source.NamedFor((sortOptions & SortOptions.Name) > 0, (sortOptions & SortOptions.IgnoreCase) > 0));

        /// <summary>
        /// Ids come from idsGetter, and IdentifiedFor emits one Identified wrapper per returned id.
        /// An element with ids 4 and 9 therefore appears under both, and one whose getter yields no
        /// ids is absent from the id lookup.
        /// </summary>
        public static IGeneralCollection<T, TK> GeneralizedFor<T, TK>(this IEnumerable<T> source, System.Func<T, IEnumerable<TK>> idsGetter, SortOptions sortOptions)
        where T : INamed
        where TK : struct, System.IComparable<TK> =>
        new GeneralNamedCollection<T, TK>(
            source.IdentifiedFor(idsGetter, (sortOptions & SortOptions.Id) > 0),
            source.NamedFor((sortOptions & SortOptions.Name) > 0, (sortOptions & SortOptions.IgnoreCase) > 0));

        /// <summary>
        /// T has no interface constraint here, so both ids and names come from getters.
        /// AnyGeneralCollection also receives the source itself along with the two lookups.
        /// </summary>
        public static IGeneralCollection<T, TK> GeneralizedFor<T, TK>(this IEnumerable<T> source, System.Func<T, TK> idGetter, System.Func<T, string> codeGetter, SortOptions sortOptions)
            where TK : struct, System.IComparable<TK> =>
            new AnyGeneralCollection<T, TK>(source,
                source.IdentifiedFor(idGetter, (sortOptions & SortOptions.Id) > 0),
                source.NamedFor(codeGetter, (sortOptions & SortOptions.Name) > 0, (sortOptions & SortOptions.IgnoreCase) > 0));

        /// <summary>
        /// Each element gives a single id and a sequence of names.
        /// </summary>
        public static IGeneralCollection<T, TK> GeneralizedFor<T, TK>(this IEnumerable<T> source, System.Func<T, TK> idGetter, System.Func<T, IEnumerable<string>> codesGetter, SortOptions sortOptions)
            where TK : struct, System.IComparable<TK> =>
            new AnyGeneralCollection<T, TK>(source,
                source.IdentifiedFor(idGetter, (sortOptions & SortOptions.Id) > 0),
                source.NamedFor(codesGetter, (sortOptions & SortOptions.Name) > 0, (sortOptions & SortOptions.IgnoreCase) > 0));

        /// <summary>
        /// Each element gives several ids and one name, and each id becomes its own Identified
        /// entry in the id lookup.
        /// </summary>
        public static IGeneralCollection<T, TK> GeneralizedFor<T, TK>(this IEnumerable<T> source, System.Func<T, IEnumerable<TK>> idsGetter, System.Func<T, string> codeGetter, SortOptions sortOptions)
        where TK : struct, System.IComparable<TK> =>
        new AnyGeneralCollection<T, TK>(source,
            source.IdentifiedFor(idsGetter, (sortOptions & SortOptions.Id) > 0),
            source.NamedFor(codeGetter, (sortOptions & SortOptions.Name) > 0, (sortOptions & SortOptions.IgnoreCase) > 0));

        /// <summary>
        /// Both ids and names are sequences per element, and the source is again passed to
        /// AnyGeneralCollection next to both lookups.
        /// </summary>
        public static IGeneralCollection<T, TK> GeneralizedFor<T, TK>(this IEnumerable<T> source, System.Func<T, IEnumerable<TK>> idsGetter, System.Func<T, IEnumerable<string>> codesGetter, SortOptions sortOptions)
        where TK : struct, System.IComparable<TK> =>
        new AnyGeneralCollection<T, TK>(source,
            source.IdentifiedFor(idsGetter, (sortOptions & SortOptions.Id) > 0),
            source.NamedFor(codesGetter, (sortOptions & SortOptions.Name) > 0, (sortOptions & SortOptions.IgnoreCase) > 0));

    }
}
