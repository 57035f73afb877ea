/*
 * Sorts a sequence by four keys that four accessor functions read from each element. Each overload
 * lets the caller give custom orderings for some keys and uses a default comparer for the rest.
 * Every overload passes the four accessors and four per-key comparers to Comparer.Create, which
 * builds one composite comparer. It then hands that comparer to the two-argument OrderBy with the
 * identity selector x => x, so the whole element, not a single key, reaches the comparer. A custom
 * ordering is either an IComparer<T> passed through as given or a Func<T, T, int> wrapped by
 * Comparer.Create(func), and the first key always gets one of these. A key with neither gets
 * Comparer.Create<T>(), which is why its type carries an IComparable<T> constraint.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Collections
{
    public static partial class Collection
    {
    /// <summary>
    /// Only the first key has a custom ordering here, given as a comparison delegate, and keys two
    /// to four each need IComparable of their own type. The delegate is wrapped into the key-1
    /// comparer, so it should follow the CompareTo sign rule: negative, zero or positive.
    /// </summary>
    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1)
            where TK2 : IComparable<TK2>
            where TK3 : IComparable<TK3>
            where TK4 : IComparable<TK4> {
            // The comparer slots are positional: the fifth to eighth arguments of Comparer.Create
            // line up with accessor1 to accessor4. If two are swapped and the key types differ,
            // the build fails. If the key types are the same, the wrong ordering is paired
            // silently. With the System.Linq OrderBy, nothing is sorted on return; the sort runs
            // each time the result is enumerated.
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create<TK4>()));
        }

    /// <summary>
    /// Keys one and four take caller orderings here and keys two and three take the default. Two
    /// custom keys, each given as IComparer or Func, make four overloads; this one and the next
    /// three cover those combinations.
    /// </summary>
    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK4> comparer4)
            where TK2 : IComparable<TK2>
            where TK3 : IComparable<TK3> {
            // The IComparer arguments go into the composite unchanged, without wrapping, so any
            // state they hold is used as is.
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>(), comparer4));
        }

    /// <summary>
    /// The key-4 ordering is a delegate here, so it goes through Comparer.Create(comparing4) while
    /// comparer1 is passed directly.
    /// </summary>
    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK4, TK4, int> comparing4)
            where TK2 : IComparable<TK2>
            where TK3 : IComparable<TK3> {
            // Only the delegate is wrapped, and it stays in the eighth slot so it still belongs to
            // accessor4.
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create(comparing4)));
        }

    /// <summary>
    /// This mirrors the previous overload: the first key is the delegate and the fourth is the
    /// comparer object.
    /// </summary>
    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK4> comparer4)
            where TK2 : IComparable<TK2>
            where TK3 : IComparable<TK3> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(), comparer4));
        }

    /// <summary>
    /// Both custom orderings are delegates here, so both are wrapped, and TK2 and TK3 keep their
    /// IComparable&lt;T&gt; defaults.
    /// </summary>
    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK4, TK4, int> comparing4)
            where TK2 : IComparable<TK2>
            where TK3 : IComparable<TK3> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create(comparing4)));
        }

    /// <summary>
    /// Keys one and three take caller orderings here, and four overloads cover the IComparer and
    /// Func combinations. If TK3 and TK4 are the same type, this overload and the one for keys one
    /// and four can both match a call, and the compiler then reports it as ambiguous. Naming the
    /// argument, comparer3: versus comparer4:, selects one.
    /// </summary>
    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK3> comparer3)
            where TK2 : IComparable<TK2>
            where TK4 : IComparable<TK4> {
            // comparer3 fills the seventh slot, and default comparers fill slots six and eight.
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create<TK2>(), comparer3, Comparer.Create<TK4>()));
        }

    /// <summary>
    /// The delegate for key three is wrapped, and the other defaults stay as in the previous
    /// overload.
    /// </summary>
    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK3, TK3, int> comparing3)
            where TK2 : IComparable<TK2>
            where TK4 : IComparable<TK4> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create<TK2>(), Comparer.Create(comparing3), Comparer.Create<TK4>()));
        }

    /// <summary>
    /// The first-key delegate is wrapped and comparer3 is passed straight through.
    /// </summary>
    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK3> comparer3)
            where TK2 : IComparable<TK2>
            where TK4 : IComparable<TK4> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create<TK2>(), comparer3, Comparer.Create<TK4>()));
        }

    /// <summary>
    /// Both delegates are wrapped, each staying in its own key's slot.
    /// </summary>
    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3)
            where TK2 : IComparable<TK2>
            where TK4 : IComparable<TK4> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create(comparing3), Comparer.Create<TK4>()));
        }

    /// <summary>
    /// Keys one, three and four take caller orderings here, and only TK2 needs
    /// IComparable&lt;TK2&gt;. Three custom keys, each an IComparer or a Func, make eight
    /// overloads, from here through the one ending this run.
    /// </summary>
    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
            where TK2 : IComparable<TK2> {
            // With every custom ordering given as an IComparer, Comparer.Create<TK2>() is the only
            // comparer built.
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create<TK2>(), comparer3, comparer4));
        }

    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
            where TK2 : IComparable<TK2> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create<TK2>(), comparer3, Comparer.Create(comparing4)));
        }

    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
            where TK2 : IComparable<TK2> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create<TK2>(), Comparer.Create(comparing3), comparer4));
        }

    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
            where TK2 : IComparable<TK2> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create<TK2>(), Comparer.Create(comparing3), Comparer.Create(comparing4)));
        }

    /// <summary>
    /// From here on in this run the first key is a delegate, and the order of IComparer and Func
    /// for keys three and four runs as in the four overloads above.
    /// </summary>
    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
            where TK2 : IComparable<TK2> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create<TK2>(), comparer3, comparer4));
        }

    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
            where TK2 : IComparable<TK2> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create<TK2>(), comparer3, Comparer.Create(comparing4)));
        }

    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
            where TK2 : IComparable<TK2> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create(comparing3), comparer4));
        }

    /// <summary>
    /// All three custom orderings are delegates here, so three wrapped comparers are created
    /// together with the TK2 default.
    /// </summary>
    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
            where TK2 : IComparable<TK2> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create(comparing3), Comparer.Create(comparing4)));
        }

    /// <summary>
    /// Keys one and two take caller orderings here, and keys three and four use IComparable
    /// defaults. The same same-type ambiguity applies: for example, if TK2 and TK3 are both int, a
    /// bare IComparer&lt;int&gt; can match this overload and the key-three one.
    /// </summary>
    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2)
            where TK3 : IComparable<TK3>
            where TK4 : IComparable<TK4> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>()));
        }

    /// <summary>
    /// Example: keys string, int, DateTime and Guid with StringComparer.Ordinal and (int a, int b)
    /// =&gt; b.CompareTo(a). The typed lambda fits only Func&lt;TK2, TK2, int&gt;, so this overload
    /// is chosen and the int key sorts from high to low.
    /// </summary>
    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2)
            where TK3 : IComparable<TK3>
            where TK4 : IComparable<TK4> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>()));
        }

    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2)
            where TK3 : IComparable<TK3>
            where TK4 : IComparable<TK4> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>()));
        }

    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2)
            where TK3 : IComparable<TK3>
            where TK4 : IComparable<TK4> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>()));
        }

    /// <summary>
    /// Keys one, two and four take caller orderings here, and only TK3 falls back to
    /// Comparer.Create&lt;TK3&gt;(). These eight overloads cover the IComparer and Func
    /// combinations.
    /// </summary>
    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK4> comparer4)
            where TK3 : IComparable<TK3> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, comparer2, Comparer.Create<TK3>(), comparer4));
        }

    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK4, TK4, int> comparing4)
            where TK3 : IComparable<TK3> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, comparer2, Comparer.Create<TK3>(), Comparer.Create(comparing4)));
        }

    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK4> comparer4)
            where TK3 : IComparable<TK3> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create(comparing2), Comparer.Create<TK3>(), comparer4));
        }

    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK4, TK4, int> comparing4)
            where TK3 : IComparable<TK3> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create(comparing2), Comparer.Create<TK3>(), Comparer.Create(comparing4)));
        }

    /// <summary>
    /// With a first-key delegate, the three slots hold the wrapped delegate, comparer2 and the TK3
    /// default before comparer4.
    /// </summary>
    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK4> comparer4)
            where TK3 : IComparable<TK3> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), comparer2, Comparer.Create<TK3>(), comparer4));
        }

    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK4, TK4, int> comparing4)
            where TK3 : IComparable<TK3> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), comparer2, Comparer.Create<TK3>(), Comparer.Create(comparing4)));
        }

    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK4> comparer4)
            where TK3 : IComparable<TK3> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create<TK3>(), comparer4));
        }

    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK4, TK4, int> comparing4)
            where TK3 : IComparable<TK3> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create<TK3>(), Comparer.Create(comparing4)));
        }

    /// <summary>
    /// Keys one, two and three take caller orderings here, and only TK4 needs
    /// IComparable&lt;TK4&gt;. The overloads that follow vary whether each custom ordering is an
    /// IComparer or a Func.
    /// </summary>
    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
            where TK4 : IComparable<TK4> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, comparer2, comparer3, Comparer.Create<TK4>()));
        }

    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3)
            where TK4 : IComparable<TK4> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, comparer2, Comparer.Create(comparing3), Comparer.Create<TK4>()));
        }

    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3)
            where TK4 : IComparable<TK4> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create(comparing2), comparer3, Comparer.Create<TK4>()));
        }

    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3)
            where TK4 : IComparable<TK4> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create(comparing2), Comparer.Create(comparing3), Comparer.Create<TK4>()));
        }

    /// <summary>
    /// The first-key delegate is wrapped, while comparer2 and comparer3 pass through and TK4 gets
    /// its default.
    /// </summary>
    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
            where TK4 : IComparable<TK4> {
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), comparer2, comparer3, Comparer.Create<TK4>()));
        }

    public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3)
            where TK4 : IComparable<TK4> {
            // In this last combination, keys one and three are wrapped delegates, key two is a
            // comparer object and key four is the default.
            return source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), comparer2, Comparer.Create(comparing3), Comparer.Create<TK4>()));
        }
    }
}
