/*
 * Extension methods that turn sequences into grouped, keyed, named, converted or sorted results by
 * passing the work to other collection types. The MGroupBy overloads and most OrderBy overloads
 * differ only in whether each key's ordering is given as an IComparer or as a comparison delegate.
 * Each delegate is wrapped by Comparer.Create, so every overload ends in one call that receives
 * one comparer per key, in key order. ToMap and NamedFor first project each element into a
 * key/value pair or a Named wrapper, then hand the sequence to a map or NamedObjectCollection
 * constructor; NamedFor can also sort by name using a culture-sensitive comparer picked by
 * ignoreCase. GetRequired, Get and GetFirst run a converter eagerly over the source and differ
 * only in how they treat null results.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using Evmedex.Collections;

namespace Evmedex.Collections
{
    public static partial class Collection
    {
        /// <summary>
        /// Groups by four keys with the first three orderings given as comparers and the fourth as
        /// a delegate. Only the fourth is wrapped by Comparer.Create, so GroupingCollection.Create
        /// receives four comparers in key order. This file holds 15 MGroupBy overloads, one for
        /// each mix of comparer and delegate that includes at least one delegate; each forwards the
        /// same way.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(
            this IEnumerable<TS> source,
            Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
            IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
            => GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, comparer1, comparer2, comparer3, Comparer.Create(comparing4));

        /// <summary>
        /// Third key's ordering comes as a delegate and the others as comparers, so only comparing3
        /// is wrapped; the wrapped comparer stays in the third comparer slot of Create.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(
            this IEnumerable<TS> source,
            Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
            IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
            => GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, comparer1, comparer2, Comparer.Create(comparing3), comparer4);

        /// <summary>
        /// Keys three and four come as delegates and both are wrapped, while comparer1 and
        /// comparer2 pass through unchanged.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(
            this IEnumerable<TS> source,
            Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
            IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
            => GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, comparer1, comparer2, Comparer.Create(comparing3), Comparer.Create(comparing4));

        /// <summary>
        /// Only the second key uses a delegate. Argument position alone decides which key a
        /// comparer applies to, so comparing2 must compare values produced by accessor2.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(
            this IEnumerable<TS> source,
            Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
            IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
            => GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create(comparing2), comparer3, comparer4);

        /// <summary>
        /// Keys two and four are delegates. Each wrapped comparer stays in its own slot, so key
        /// three's comparer3 sits between them unchanged.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(
            this IEnumerable<TS> source,
            Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
            IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
            => GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create(comparing2), comparer3, Comparer.Create(comparing4));

        /// <summary>
        /// Keys two and three are delegates and are wrapped; comparer1 and comparer4 are forwarded
        /// as given.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(
            this IEnumerable<TS> source,
            Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
            IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
            => GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create(comparing2), Comparer.Create(comparing3), comparer4);

        /// <summary>
        /// Every key except the first is given as a delegate, so three Comparer.Create calls are
        /// made before the single Create call on GroupingCollection.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(
            this IEnumerable<TS> source,
            Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
            IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
            => GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create(comparing2), Comparer.Create(comparing3), Comparer.Create(comparing4));

        /// <summary>
        /// First key ordered by a delegate and the rest by comparers; this begins the eight
        /// overloads whose first ordering is a delegate.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(
            this IEnumerable<TS> source,
            Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
            Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
            => GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), comparer2, comparer3, comparer4);

        /// <summary>
        /// Keys one and four are delegates and are wrapped; the middle two comparers pass straight
        /// through.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(
            this IEnumerable<TS> source,
            Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
            Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
            => GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), comparer2, comparer3, Comparer.Create(comparing4));

        /// <summary>
        /// Keys one and three are delegates and key two's comparer is left as given, keeping the
        /// slots interleaved in key order.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(
            this IEnumerable<TS> source,
            Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
            Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
            => GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), comparer2, Comparer.Create(comparing3), comparer4);

        /// <summary>
        /// Only key two keeps a caller-supplied comparer; the other three delegates are each
        /// wrapped before forwarding.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(
            this IEnumerable<TS> source,
            Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
            Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
            => GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), comparer2, Comparer.Create(comparing3), Comparer.Create(comparing4));

        /// <summary>
        /// Keys one and two are delegates and keys three and four are comparers, so Create receives
        /// two wrapped and two caller-supplied comparers.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(
            this IEnumerable<TS> source,
            Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
            Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
            => GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create(comparing2), comparer3, comparer4);

        /// <summary>
        /// Only key three keeps a caller-supplied comparer; comparing1, comparing2 and comparing4
        /// are wrapped.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(
            this IEnumerable<TS> source,
            Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
            Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
            => GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create(comparing2), comparer3, Comparer.Create(comparing4));

        /// <summary>
        /// Only key four keeps a caller-supplied comparer; the first three orderings are delegates
        /// and are wrapped.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(
            this IEnumerable<TS> source,
            Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
            Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
            => GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create(comparing3), comparer4);

        /// <summary>
        /// All four orderings are delegates, so every comparer passed to GroupingCollection.Create
        /// comes from Comparer.Create.
        /// </summary>
        public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(
            this IEnumerable<TS> source,
            Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
            Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
            => GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source, accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create(comparing3), Comparer.Create(comparing4));

        /// <summary>
        /// コレクションを<see cref="IntegerMap{T}"/>に変換する。
        /// </summary>
        /// <typeparam name="S"></typeparam>
        /// <typeparam name="T"></typeparam>
        /// <param name="src"></param>
        /// <param name="keyGetter"></param>
        /// <param name="valueGetter"></param>
        /// <returns></returns>
        public static IntegerMap<T> ToMap<S, T>(this IEnumerable<S> src, Func<S, int> keyGetter, Func<S, T> valueGetter)
            => new IntegerMap<T>(src.Select(k => new KeyValuePair<int, T>(keyGetter(k), valueGetter(k))));

        /// <summary>
        /// コレクションを<see cref="StringMap{T}"/>に変換する。
        /// </summary>
        /// <typeparam name="S"></typeparam>
        /// <typeparam name="T"></typeparam>
        /// <param name="src"></param>
        /// <param name="keyGetter"></param>
        /// <param name="valueGetter"></param>
        /// <param name="ignoreCase">キーの文字列を大文字小文字を無視して比較する場合は<see langword="true"/>。省略時は<see langword="true"/>(既定)。</param>
        /// <returns></returns>
        public static StringMap<T> ToMap<S, T>(this IEnumerable<S> src, Func<S, string> keyGetter, Func<S, T> valueGetter, bool ignoreCase = true)
            => new StringMap<T>(src.Select(k => new KeyValuePair<string, T>(keyGetter(k), valueGetter(k))), ignoreCase: ignoreCase);
        /// <summary>
        /// <see cref="INamed"/>抽象を実装したデータ列を<see cref="NamedObjectCollection{T}"/>に変換する。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="needSorting"></param>
        /// <param name="ignoreCase"></param>
        /// <returns></returns>
        public static NamedObjectCollection<T> NamedFor<T>(this IEnumerable<T> list, bool needSorting, bool ignoreCase)
            where T : INamed
            => new NamedObjectCollection<T>(
                needSorting ?
                    list.OrderBy(x => x.Name, ignoreCase ? StringComparer.CurrentCultureIgnoreCase : StringComparer.CurrentCulture) :
                    list,
                ignoreCase: ignoreCase);
        /// <summary>
        /// データ列を<see cref="NamedObjectCollection{T}"/>に変換する。
        /// </summary>
        /// <typeparam name="TObj"></typeparam>
        /// <param name="list"></param>
        /// <param name="nameGetter"></param>
        /// <param name="needSorting"></param>
        /// <param name="ignoreCase"></param>
        /// <returns></returns>
        public static NamedObjectCollection<Named<TObj>> NamedFor<TObj>(this IEnumerable<TObj> list, Func<TObj, string> nameGetter, bool needSorting, bool ignoreCase)
            => NamedFor(list.Select(o => new Named<TObj>(nameGetter(o), o)), needSorting, ignoreCase);
        /// <summary>
        /// 複数の名称を持つデータ列を<see cref="NamedObjectCollection{T}"/>に変換する。
        /// </summary>
        /// <typeparam name="TObj"></typeparam>
        /// <param name="list"></param>
        /// <param name="namesGetter"></param>
        /// <param name="needSorting"></param>
        /// <param name="ignoreCase"></param>
        /// <returns></returns>
        public static NamedObjectCollection<Named<TObj>> NamedFor<TObj>(this IEnumerable<TObj> list, Func<TObj, IEnumerable<string>> namesGetter, bool needSorting, bool ignoreCase)
            => NamedFor(list.SelectMany(o => namesGetter(o).Select(s => new Named<TObj>(s, o))), needSorting, ignoreCase);
        /// <summary>
        /// 元と異なる型の要素値と複数の名称を持つデータ列を
        /// <see cref="NamedObjectCollection{T}"/>に変換する。
        /// </summary>
        /// <typeparam name="TSrc"></typeparam>
        /// <typeparam name="TDest"></typeparam>
        /// <param name="list"></param>
        /// <param name="namesGetter"></param>
        /// <param name="mapping"></param>
        /// <param name="needSorting"></param>
        /// <param name="ignoreCase"></param>
        /// <returns></returns>
        public static NamedObjectCollection<Named<TDest>> NamedFor<TSrc, TDest>(this IEnumerable<TSrc> list, Func<TSrc, IEnumerable<string>> namesGetter, Func<TSrc, TDest> mapping, bool needSorting, bool ignoreCase)
            => NamedFor(list.SelectMany(o => namesGetter(o).Select(s => new Named<TDest>(s, mapping(o)))), needSorting, ignoreCase);

        /// <summary>
        /// <see cref="IEnumerable{TS}"/>を<see cref="T}[]"/>に変換する。
        /// </summary>
        /// <typeparam name="TS"></typeparam>
        /// <typeparam name="T"></typeparam>
        /// <param name="src"></param>
        /// <param name="converter"></param>
        /// <returns></returns>
        public static T[] GetRequired<TS, T>(this IEnumerable<TS> src, Func<TS, T> converter)
        {
            // Results are collected in a list first because the source length is not known in
            // advance; the list is copied to an exact-size array at the end.
            var nl = new List<T>();
            // The source is enumerated once and completely, so a lazy source runs here and not
            // when the result is used.
            foreach (var item in src)
            {
                // The converter runs once per element, in source order, and any exception it
                // throws propagates with no partial result returned.
                var v = converter(item);
                // Debug.Assert is compiled only into builds that define DEBUG, so in other builds
                // a null result is not checked and is still added to the array.
                Debug.Assert(v != null);
                // Unlike Get, every converted value is kept, so the output length always equals
                // the number of source elements.
                nl.Add(v);
            }
            // An empty source gives an empty array, never null.
            return nl.ToArray();
        }
        /// <summary>
        /// <see cref="IEnumerable{TS}"/>を<see cref="T}[]"/>に変換する。<paramref name="converter"/>が<see langword="null"/>を返す場合は無視される。
        /// </summary>
        /// <typeparam name="TS"></typeparam>
        /// <typeparam name="T"></typeparam>
        /// <param name="src"></param>
        /// <param name="converter"></param>
        /// <returns></returns>
        public static T[] Get<TS, T>(this IEnumerable<TS> src, Func<TS, T> converter)
        {
            // Same collecting pattern as GetRequired, but null results are filtered, so the array
            // can be shorter than the source.
            var nl = new List<T>();
            foreach (var item in src)
            {
                // The converter is called for every element, even after earlier nulls.
                var v = converter(item);
                // For an unconstrained T, the null test is false only for null references or empty
                // Nullable values. With T as int, a result of 0 is kept, so nothing is dropped for
                // non-nullable value types.
                if (v != null) nl.Add(v);
            }
            // If every conversion gives null, or the source is empty, the result is an empty
            // array.
            return nl.ToArray();
        }
        /// <summary>
        /// <see cref="IEnumerable{TS}"/>を<see cref="T}[]"/>に変換する。
        /// </summary>
        /// <typeparam name="TC"></typeparam>
        /// <typeparam name="TS"></typeparam>
        /// <typeparam name="T"></typeparam>
        /// <param name="src"></param>
        /// <param name="context"></param>
        /// <param name="converter"></param>
        /// <returns></returns>
        public static T[] GetRequired<TC, TS, T>(this IEnumerable<TS> src, TC context, Func<TC, TS, T> converter)
        {
            // Context-carrying form of GetRequired; passing context as an argument lets the caller
            // use a converter that captures nothing.
            var nl = new List<T>();
            // One full eager pass over the source, in order.
            foreach (var item in src)
            {
                // The same context instance is passed with every element, so any changes the
                // converter makes to it are seen by later elements.
                var v = converter(context, item);
                // Checked only in DEBUG builds; elsewhere null results are added to the output.
                Debug.Assert(v != null);
                // Every value is added, so the array length matches the element count.
                nl.Add(v);
            }
            // Copies the list to an exact-size array; an empty source gives an empty array.
            return nl.ToArray();
        }
        /// <summary>
        /// <see cref="IEnumerable{TS}"/>を<see cref="T}[]"/>に変換する。<paramref name="converter"/>が<see langword="null"/>を返す場合は無視される。
        /// </summary>
        /// <typeparam name="TC"></typeparam>
        /// <typeparam name="TS"></typeparam>
        /// <typeparam name="T"></typeparam>
        /// <param name="src"></param>
        /// <param name="context"></param>
        /// <param name="converter"></param>
        /// <returns></returns>
        public static T[] Get<TC, TS, T>(this IEnumerable<TS> src, TC context, Func<TC, TS, T> converter)
        {
            // Context-carrying form of Get; nulls returned by the converter are dropped.
            var nl = new List<T>();
            // Enumerates the whole source eagerly, once.
            foreach (var item in src)
            {
                // The converter receives the shared context first and the element second, for
                // every element.
                var v = converter(context, item);
                // Same null rule as Get: non-nullable value-type results are never filtered.
                if (v != null) nl.Add(v);
            }
            // Returns an empty array when nothing non-null was produced.
            return nl.ToArray();
        }
        /// <summary>
        /// <see cref="IEnumerable{TS}"/>を<see cref="T}[]"/>に変換する。最初に見つかった非<see langword="null"/>を返し終了する。
        /// </summary>
        /// <typeparam name="TC"></typeparam>
        /// <typeparam name="TS"></typeparam>
        /// <typeparam name="T"></typeparam>
        /// <param name="src"></param>
        /// <param name="context"></param>
        /// <param name="converter"></param>
        /// <returns></returns>
        public static T GetFirst<TC, TS, T>(this IEnumerable<TS> src, TC context, Func<TC, TS, T> converter)
        {
            // Stops enumerating at the first non-null conversion, so later elements are never
            // converted. For example, with results null, "a", "b", the converter runs twice and
            // "a" is returned.
            foreach (var item in src)
            {
                // The converter runs lazily, one element at a time, with the shared context.
                var v = converter(context, item);
                // For a non-nullable value type T, the first element's result is never null, so it
                // is returned at once.
                if (v != null) return v;
            }
            // Reached only when the source is empty or every conversion was null, and gives
            // default(T): null for reference types, zero-like for value types.
            return default;
        }
        /// <summary>
        /// <see cref="IEnumerable{TE}"/>をキーによってソートする。
        /// </summary>
        /// <typeparam name="TE"></typeparam>
        /// <typeparam name="TK"></typeparam>
        /// <param name="source"></param>
        /// <param name="accessor"></param>
        /// <param name="comparing"></param>
        /// <returns></returns>
        public static IEnumerable<TE> OrderBy<TE, TK>(this IEnumerable<TE> source, Func<TE, TK> accessor, Func<TK, TK, int> comparing)
            => source.OrderBy(accessor, Comparer.Create(comparing));

        /// <summary>
        /// Two-key sort using the natural ordering of both keys; the IComparable constraints are
        /// what allow the parameterless Comparer.Create calls. The sort key is the element itself,
        /// and the combined comparer built from both accessors decides the order.
        /// </summary>
        public static IEnumerable<TE> OrderBy<TE, TK1, TK2>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2)
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
            => source.OrderBy(x => x, Comparer.Create(
                    accessor1, accessor2,
                    Comparer.Create<TK1>(),
                    Comparer.Create<TK2>()
                ));

        /// <summary>
        /// First key uses its natural ordering and the second uses the given comparer, so only TK1
        /// needs to be IComparable.
        /// </summary>
        public static IEnumerable<TE> OrderBy<TE, TK1, TK2>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, IComparer<TK2> comparer2)
            where TK1 : IComparable<TK1>
            => source.OrderBy(x => x, Comparer.Create(
                    accessor1, accessor2,
                    Comparer.Create<TK1>(),
                    comparer2
                ));
        /// <summary>
        /// Same as the comparer form for the second key, but the delegate is first wrapped with
        /// Comparer.Create&lt;TK2&gt;.
        /// </summary>
        public static IEnumerable<TE> OrderBy<TE, TK1, TK2>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TK2, TK2, int> comparing2)
            where TK1 : IComparable<TK1>
            => source.OrderBy(x => x, Comparer.Create(
                    accessor1, accessor2,
                    Comparer.Create<TK1>(),
                    Comparer.Create<TK2>(comparing2)
                ));

        /// <summary>
        /// First key ordered by the given comparer and second by its natural ordering, so the
        /// constraint moves to TK2.
        /// </summary>
        public static IEnumerable<TE> OrderBy<TE, TK1, TK2>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, IComparer<TK1> comparer1)
            where TK2 : IComparable<TK2>
            => source.OrderBy(x => x, Comparer.Create(
                    accessor1, accessor2,
                    comparer1,
                    Comparer.Create<TK2>()
                ));
        /// <summary>
        /// First key ordered by a wrapped delegate and second by its natural ordering; TK1 needs no
        /// constraint here.
        /// </summary>
        public static IEnumerable<TE> OrderBy<TE, TK1, TK2>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TK1, TK1, int> comparing1)
            where TK2 : IComparable<TK2>
            => source.OrderBy(x => x, Comparer.Create(
                    accessor1, accessor2,
                    Comparer.Create<TK1>(comparing1),
                    Comparer.Create<TK2>()
                ));
        /// <summary>
        /// Both orderings are supplied by the caller, so neither key type is constrained.
        /// </summary>
        public static IEnumerable<TE> OrderBy<TE, TK1, TK2>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, IComparer<TK1> comparer1, IComparer<TK2> comparer2)
            => source.OrderBy(x => x, Comparer.Create(
                    accessor1, accessor2,
                    comparer1,
                    comparer2
                ));
        /// <summary>
        /// Caller comparer for the first key and a wrapped delegate for the second.
        /// </summary>
        public static IEnumerable<TE> OrderBy<TE, TK1, TK2>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2)
            => source.OrderBy(x => x, Comparer.Create(
                    accessor1, accessor2,
                    comparer1,
                    Comparer.Create<TK2>(comparing2)
                ));
        /// <summary>
        /// Wrapped delegate for the first key and caller comparer for the second.
        /// </summary>
        public static IEnumerable<TE> OrderBy<TE, TK1, TK2>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2)
            => source.OrderBy(x => x, Comparer.Create(
                    accessor1, accessor2,
                    Comparer.Create<TK1>(comparing1),
                    comparer2
                ));
        /// <summary>
        /// Both keys ordered by delegates, each wrapped separately before the combined comparer is
        /// built.
        /// </summary>
        public static IEnumerable<TE> OrderBy<TE, TK1, TK2>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2)
            => source.OrderBy(x => x, Comparer.Create(
                    accessor1, accessor2,
                    Comparer.Create<TK1>(comparing1),
                    Comparer.Create<TK2>(comparing2)
                ));

        /// <summary>
        /// Three-key sort using natural ordering throughout, so all three key types must implement
        /// IComparable of themselves.
        /// </summary>
        public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3)
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
            where TK3 : IComparable<TK3>
            => source.OrderBy(x => x, Comparer.Create(
                    accessor1, accessor2, accessor3,
                    Comparer.Create<TK1>(),
                    Comparer.Create<TK2>(),
                    Comparer.Create<TK3>()
                ));
        /// <summary>
        /// Natural ordering for the first two keys and the given comparer for the third.
        /// </summary>
        public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK3> comparer3)
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
            => source.OrderBy(x => x, Comparer.Create(
                    accessor1, accessor2, accessor3,
                    Comparer.Create<TK1>(),
                    Comparer.Create<TK2>(),
                    comparer3
                ));
        /// <summary>
        /// Natural ordering for the first two keys; the third key's delegate is wrapped with
        /// Comparer.Create&lt;TK3&gt;.
        /// </summary>
        public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK3, TK3, int> comparing3)
            where TK1 : IComparable<TK1>
            where TK2 : IComparable<TK2>
            => source.OrderBy(x => x, Comparer.Create(
                    accessor1, accessor2, accessor3,
                    Comparer.Create<TK1>(),
                    Comparer.Create<TK2>(),
                    Comparer.Create<TK3>(comparing3)
                ));
        /// <summary>
        /// Natural ordering for keys one and three and the given comparer for key two, so the
        /// constraints fall on TK1 and TK3.
        /// </summary>
        public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK2> comparer2)
            where TK1 : IComparable<TK1>
            where TK3 : IComparable<TK3>
            => source.OrderBy(x => x, Comparer.Create(
                    accessor1, accessor2, accessor3,
                    Comparer.Create<TK1>(),
                    comparer2,
                    Comparer.Create<TK3>()
                ));
        /// <summary>
        /// Keys one and three use natural ordering; key two's delegate is wrapped.
        /// </summary>
        public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK2, TK2, int> comparing2)
            where TK1 : IComparable<TK1>
            where TK3 : IComparable<TK3>
            => source.OrderBy(x => x, Comparer.Create(
                    accessor1, accessor2, accessor3,
                    Comparer.Create<TK1>(),
                    Comparer.Create<TK2>(comparing2),
                    Comparer.Create<TK3>()
                ));
        /// <summary>
        /// Only the first key uses natural ordering; keys two and three use the caller's comparers.
        /// </summary>
        public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
            where TK1 : IComparable<TK1>
            => source.OrderBy(x => x, Comparer.Create(
                    accessor1, accessor2, accessor3,
                    Comparer.Create<TK1>(),
                    comparer2, comparer3
                ));
        /// <summary>
        /// First key natural, second by the given comparer, third by a wrapped delegate.
        /// </summary>
        public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3)
            where TK1 : IComparable<TK1>
            => source.OrderBy(x => x, Comparer.Create(
                    accessor1, accessor2, accessor3,
                    Comparer.Create<TK1>(),
                    comparer2,
                    Comparer.Create<TK3>(comparing3)
                ));
        /// <summary>
        /// First key natural, second by a wrapped delegate, third by the given comparer.
        /// </summary>
        public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3)
            where TK1 : IComparable<TK1>
            => source.OrderBy(x => x, Comparer.Create(
                    accessor1, accessor2, accessor3,
                    Comparer.Create<TK1>(),
                    Comparer.Create<TK2>(comparing2),
                    comparer3
                ));
        /// <summary>
        /// First key natural; both remaining orderings come from delegates, each wrapped before the
        /// combined comparer is built.
        /// </summary>
        public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3)
            where TK1 : IComparable<TK1>
            => source.OrderBy(x => x, Comparer.Create(
                    accessor1, accessor2, accessor3,
                    Comparer.Create<TK1>(),
                    Comparer.Create<TK2>(comparing2),
                    Comparer.Create<TK3>(comparing3)
                ));

        /// <summary>
        /// Caller comparer for the first key and natural ordering for keys two and three, so TK2
        /// and TK3 carry the IComparable constraints.
        /// </summary>
        public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK1> comparer1)
            where TK2 : IComparable<TK2>
            where TK3 : IComparable<TK3>
            => source.OrderBy(x => x, Comparer.Create(
                    accessor1, accessor2, accessor3,
                    comparer1,
                    Comparer.Create<TK2>(),
                    Comparer.Create<TK3>()
                ));
    }
}
