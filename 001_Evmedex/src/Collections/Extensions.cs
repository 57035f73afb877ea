/*
 * Offers MapTo extension methods on any IEnumerable<TS>. Each one forwards the source, paired
 * source and target key getters, and an updater to AutoMapCollection.Create, for one, two or three
 * keys. The overloads differ only in how each key's comparer is supplied: an IComparer passed on
 * as is, a Func<TK, TK, int> wrapped by Comparer.Create, or nothing. When nothing is given, the
 * key type must implement IComparable and the parameterless Comparer.Create supplies the comparer.
 * Position ties things together: the nth source getter, target getter and comparer all belong to
 * the nth key type. The methods keep no state and add no checks, so null handling and the
 * behaviour of the result are decided by AutoMapCollection.
 */
using Evmedex.Collections;

namespace Evmedex.Collections;

public static partial class Extensions
{
    /// <summary>
    /// Single-key form for a TK constrained to IComparable&lt;TK&gt;, whose comparer comes from
    /// Comparer.Create&lt;TK&gt;(). TE appears only as a delegate input and as the updater's
    /// result, so the source never fixes it. Callers must state it, through explicit type arguments
    /// or explicitly typed lambda parameters such as (Row r) =&gt; r.Id; otherwise type inference
    /// fails.
    /// </summary>
    public static IAutoMapCollection<TS, TK, TE> MapTo<TS, TK, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK> sourceKeyGetter,
        Func<TE, TK> targetKeyGetter,
        Func<TS, TE, TE> updater
    ) where TK : IComparable<TK>
    {
        // The source is handed on without being enumerated here, so a deferred query runs only
        // when and if AutoMapCollection enumerates it.
        return AutoMapCollection<TS, TK, TE>.Create(source, sourceKeyGetter, targetKeyGetter, updater, Comparer.Create<TK>());
    }
    /// <summary>
    /// Single-key form for any TK, with the caller's comparer passed on untouched, so keys need not
    /// implement IComparable. For example, string keys with StringComparer.OrdinalIgnoreCase make
    /// "A" and "a" compare as equal.
    /// </summary>
    public static IAutoMapCollection<TS, TK, TE> MapTo<TS, TK, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK> sourceKeyGetter,
        Func<TE, TK> targetKeyGetter,
        Func<TS, TE, TE> updater,
        IComparer<TK> comparer
    )
    {
        return AutoMapCollection<TS, TK, TE>.Create(source, sourceKeyGetter, targetKeyGetter, updater, comparer);
    }
    /// <summary>
    /// Single-key form taking the ordering as a delegate. A lambda argument binds here and not to
    /// the IComparer overload, because lambdas convert to delegate types but not to interfaces. For
    /// example, (a, b) =&gt; b.CompareTo(a) returns a positive value for a = 1, b = 2, reversing
    /// the natural order.
    /// </summary>
    public static IAutoMapCollection<TS, TK, TE> MapTo<TS, TK, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK> sourceKeyGetter,
        Func<TE, TK> targetKeyGetter,
        Func<TS, TE, TE> updater,
        Func<TK, TK, int> comparing
    )
    {
        return AutoMapCollection<TS, TK, TE>.Create(source, sourceKeyGetter, targetKeyGetter, updater, Comparer.Create<TK>(comparing));
    }
    /// <summary>
    /// Two-key form where both key types are IComparable, so each comparer comes from the
    /// parameterless Comparer.Create. Getter pairs must line up: sourceKeyGetter1 and
    /// targetKeyGetter1 both yield TK1, and the second pair yields TK2.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TE> MapTo<TS, TK1, TK2, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TE, TE> updater
    ) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2>
    {
        return AutoMapCollection<TS, TK1, TK2, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>());
    }
    /// <summary>
    /// TK1 uses the parameterless Comparer.Create and TK2 uses the given comparer2. If TK1 and TK2
    /// are the same type, say both int, a call with one trailing comparer fits both this overload
    /// and the comparer1 overload below. In that case the argument must be named (comparer2: c) to
    /// pick this one.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TE> MapTo<TS, TK1, TK2, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TE, TE> updater,
        IComparer<TK2> comparer2
    ) where TK1 : IComparable<TK1>
    {
        return AutoMapCollection<TS, TK1, TK2, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, updater, Comparer.Create<TK1>(), comparer2);
    }
    /// <summary>
    /// TK1 uses the parameterless Comparer.Create and TK2 uses a delegate wrapped by
    /// Comparer.Create. When both key types are equal, a lambda fits this overload and the
    /// comparing1 overload alike, so name the argument comparing2 to choose it.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TE> MapTo<TS, TK1, TK2, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TE, TE> updater,
        Func<TK2, TK2, int> comparing2
    ) where TK1 : IComparable<TK1>
    {
        return AutoMapCollection<TS, TK1, TK2, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(comparing2));
    }
    /// <summary>
    /// Mirror of the comparer2 form. Here TK1 takes the caller's comparer1 and TK2, constrained to
    /// IComparable, gets the parameterless Comparer.Create. Writing comparer1: c resolves the clash
    /// when both key types are the same.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TE> MapTo<TS, TK1, TK2, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TE, TE> updater,
        IComparer<TK1> comparer1
    ) where TK2 : IComparable<TK2>
    {
        return AutoMapCollection<TS, TK1, TK2, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, updater, comparer1, Comparer.Create<TK2>());
    }
    /// <summary>
    /// TK1's ordering comes from a delegate wrapped by Comparer.Create, and TK2 falls back to the
    /// parameterless Comparer.Create under its IComparable constraint. Naming comparing1 picks this
    /// over the comparing2 form when TK1 equals TK2.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TE> MapTo<TS, TK1, TK2, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TE, TE> updater,
        Func<TK1, TK1, int> comparing1
    ) where TK2 : IComparable<TK2>
    {
        return AutoMapCollection<TS, TK1, TK2, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, updater, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>());
    }
    /// <summary>
    /// Two-key form with no constraints, since both comparers come from the caller and pass through
    /// unchanged. This fits key types that lack IComparable or need a non-default order on both
    /// keys.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TE> MapTo<TS, TK1, TK2, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TE, TE> updater,
        IComparer<TK1> comparer1,
        IComparer<TK2> comparer2
    )
    {
        return AutoMapCollection<TS, TK1, TK2, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, updater, comparer1, comparer2);
    }
    /// <summary>
    /// The first key takes an IComparer and the second a delegate, and their positions are fixed.
    /// Passing a lambda first and a comparer object second instead resolves to the overload below.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TE> MapTo<TS, TK1, TK2, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TE, TE> updater,
        IComparer<TK1> comparer1,
        Func<TK2, TK2, int> comparing2
    )
    {
        return AutoMapCollection<TS, TK1, TK2, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, updater, comparer1, Comparer.Create<TK2>(comparing2));
    }
    /// <summary>
    /// The first key's lambda is wrapped by Comparer.Create, while the second key's IComparer is
    /// forwarded as given. No constraint applies to either key type.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TE> MapTo<TS, TK1, TK2, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TE, TE> updater,
        Func<TK1, TK1, int> comparing1,
        IComparer<TK2> comparer2
    )
    {
        return AutoMapCollection<TS, TK1, TK2, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, updater, Comparer.Create<TK1>(comparing1), comparer2);
    }
    /// <summary>
    /// Both orderings are delegates and each is wrapped by Comparer.Create separately. For example,
    /// (a, b) =&gt; a.Length - b.Length as comparing1 orders "ab" before "abc" because 2 - 3 = -1.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TE> MapTo<TS, TK1, TK2, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TE, TE> updater,
        Func<TK1, TK1, int> comparing1,
        Func<TK2, TK2, int> comparing2
    )
    {
        return AutoMapCollection<TS, TK1, TK2, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, updater, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2));
    }
    /// <summary>
    /// Three-key form with every key type IComparable. The three comparers come from the
    /// parameterless Comparer.Create, one per key in order. As with the single-key form, TE must be
    /// stated by the caller because no argument fixes it by inference.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3,
        Func<TE, TK3> targetKeyGetter3,
        Func<TS, TE, TE> updater
    ) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3>
    {
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>());
    }
    /// <summary>
    /// Only the third key gets a caller comparer. If the key types coincide, for example three
    /// strings, the overloads taking just comparer1, comparer2 or comparer3 all fit a single
    /// trailing IComparer. The argument name then decides, as in comparer3: StringComparer.Ordinal.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3,
        Func<TE, TK3> targetKeyGetter3,
        Func<TS, TE, TE> updater,
        IComparer<TK3> comparer3
    ) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2>
    {
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(), comparer3);
    }
    /// <summary>
    /// Only the third key's ordering is a delegate. When key types coincide, naming it comparing3
    /// keeps it from matching the comparing1 or comparing2 overloads of the same length.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3,
        Func<TE, TK3> targetKeyGetter3,
        Func<TS, TE, TE> updater,
        Func<TK3, TK3, int> comparing3
    ) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2>
    {
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3));
    }
    /// <summary>
    /// Keys one and three fall back to the parameterless Comparer.Create, and key two uses the
    /// caller's comparer2. The constraint list excludes TK2, so TK2 may be a type without
    /// IComparable.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3,
        Func<TE, TK3> targetKeyGetter3,
        Func<TS, TE, TE> updater,
        IComparer<TK2> comparer2
    ) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3>
    {
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>());
    }
    /// <summary>
    /// The middle key's delegate is wrapped by Comparer.Create, and the outer keys use the
    /// parameterless form under their IComparable constraints.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3,
        Func<TE, TK3> targetKeyGetter3,
        Func<TS, TE, TE> updater,
        Func<TK2, TK2, int> comparing2
    ) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3>
    {
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>());
    }
    /// <summary>
    /// Keys two and three take IComparer objects forwarded as is, and only TK1 must be IComparable.
    /// With identical key types, the two-comparer overloads of this size clash, so name both
    /// arguments.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3,
        Func<TE, TK3> targetKeyGetter3,
        Func<TS, TE, TE> updater,
        IComparer<TK2> comparer2,
        IComparer<TK3> comparer3
    ) where TK1 : IComparable<TK1>
    {
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(), comparer2, comparer3);
    }
    /// <summary>
    /// Key two takes an IComparer and key three a delegate, in that fixed order. Key one relies on
    /// the parameterless Comparer.Create.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3,
        Func<TE, TK3> targetKeyGetter3,
        Func<TS, TE, TE> updater,
        IComparer<TK2> comparer2,
        Func<TK3, TK3, int> comparing3
    ) where TK1 : IComparable<TK1>
    {
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>(comparing3));
    }
    /// <summary>
    /// Key two's delegate is wrapped while key three's comparer is passed through. TK1 still needs
    /// IComparable for its parameterless comparer.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3,
        Func<TE, TK3> targetKeyGetter3,
        Func<TS, TE, TE> updater,
        Func<TK2, TK2, int> comparing2,
        IComparer<TK3> comparer3
    ) where TK1 : IComparable<TK1>
    {
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(comparing2), comparer3);
    }
    /// <summary>
    /// Keys two and three each get their own Comparer.Create wrapping of a delegate, and key one
    /// uses the parameterless Comparer.Create. For example, comparing3 = (a, b) =&gt; b - a on int
    /// returns -1 for a = 3, b = 2, placing 3 first.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3,
        Func<TE, TK3> targetKeyGetter3,
        Func<TS, TE, TE> updater,
        Func<TK2, TK2, int> comparing2,
        Func<TK3, TK3, int> comparing3
    ) where TK1 : IComparable<TK1>
    {
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(comparing3));
    }
    /// <summary>
    /// Only the first key takes a caller comparer, and TK2 and TK3 must implement IComparable. When
    /// all three key types match, write comparer1: c so the call is not taken as comparer2 or
    /// comparer3.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3,
        Func<TE, TK3> targetKeyGetter3,
        Func<TS, TE, TE> updater,
        IComparer<TK1> comparer1
    ) where TK2 : IComparable<TK2> where TK3 : IComparable<TK3>
    {
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>());
    }
    /// <summary>
    /// Keys one and three take caller comparers, and the middle key uses the parameterless
    /// Comparer.Create under its IComparable constraint.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3,
        Func<TE, TK3> targetKeyGetter3,
        Func<TS, TE, TE> updater,
        IComparer<TK1> comparer1,
        IComparer<TK3> comparer3
    ) where TK2 : IComparable<TK2>
    {
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, comparer1, Comparer.Create<TK2>(), comparer3);
    }
    /// <summary>
    /// Key one's IComparer passes through, key three's delegate is wrapped, and key two relies on
    /// the parameterless Comparer.Create.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3,
        Func<TE, TK3> targetKeyGetter3,
        Func<TS, TE, TE> updater,
        IComparer<TK1> comparer1,
        Func<TK3, TK3, int> comparing3
    ) where TK2 : IComparable<TK2>
    {
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3));
    }
    /// <summary>
    /// Only the first key's ordering is a delegate, wrapped by Comparer.Create. With same-typed
    /// keys a lambda fits all three single-delegate overloads, so name it comparing1.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3,
        Func<TE, TK3> targetKeyGetter3,
        Func<TS, TE, TE> updater,
        Func<TK1, TK1, int> comparing1
    ) where TK2 : IComparable<TK2> where TK3 : IComparable<TK3>
    {
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>());
    }
    /// <summary>
    /// Key one's delegate is wrapped and key three's IComparer is forwarded. Key two uses the
    /// parameterless Comparer.Create, which is why only TK2 is constrained.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3,
        Func<TE, TK3> targetKeyGetter3,
        Func<TS, TE, TE> updater,
        Func<TK1, TK1, int> comparing1,
        IComparer<TK3> comparer3
    ) where TK2 : IComparable<TK2>
    {
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), comparer3);
    }
    /// <summary>
    /// Keys one and three both supply delegates, each wrapped on its own. Key two keeps the
    /// parameterless Comparer.Create.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3,
        Func<TE, TK3> targetKeyGetter3,
        Func<TS, TE, TE> updater,
        Func<TK1, TK1, int> comparing1,
        Func<TK3, TK3, int> comparing3
    ) where TK2 : IComparable<TK2>
    {
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3));
    }
    /// <summary>
    /// Keys one and two take caller comparers unchanged. Only TK3 must be IComparable, so the third
    /// key gets the parameterless Comparer.Create.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3,
        Func<TE, TK3> targetKeyGetter3,
        Func<TS, TE, TE> updater,
        IComparer<TK1> comparer1,
        IComparer<TK2> comparer2
    ) where TK3 : IComparable<TK3>
    {
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, comparer1, comparer2, Comparer.Create<TK3>());
    }
    /// <summary>
    /// Key one's IComparer passes through and key two's lambda is wrapped. Key three uses the
    /// parameterless Comparer.Create.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3,
        Func<TE, TK3> targetKeyGetter3,
        Func<TS, TE, TE> updater,
        IComparer<TK1> comparer1,
        Func<TK2, TK2, int> comparing2
    ) where TK3 : IComparable<TK3>
    {
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, comparer1, Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>());
    }
    /// <summary>
    /// Key one's delegate is wrapped and key two's comparer forwarded, in that order. Key three
    /// falls back to the parameterless Comparer.Create.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3,
        Func<TE, TK3> targetKeyGetter3,
        Func<TS, TE, TE> updater,
        Func<TK1, TK1, int> comparing1,
        IComparer<TK2> comparer2
    ) where TK3 : IComparable<TK3>
    {
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(comparing1), comparer2, Comparer.Create<TK3>());
    }
    /// <summary>
    /// The first two keys are ordered by delegates, each turned into a comparer by Comparer.Create,
    /// while the IComparable third key uses the parameterless form.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3,
        Func<TE, TK3> targetKeyGetter3,
        Func<TS, TE, TE> updater,
        Func<TK1, TK1, int> comparing1,
        Func<TK2, TK2, int> comparing2
    ) where TK3 : IComparable<TK3>
    {
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>());
    }
    /// <summary>
    /// Fully explicit three-key form with no constraints. All three comparers are handed on exactly
    /// as received, so the caller controls every key's order.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
        this IEnumerable<TS> source,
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
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, comparer1, comparer2, comparer3);
    }
    /// <summary>
    /// Keys one and two take IComparer objects, and key three's delegate is wrapped by
    /// Comparer.Create. No key type needs IComparable.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
        this IEnumerable<TS> source,
        Func<TS, TK1> sourceKeyGetter1,
        Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2,
        Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3,
        Func<TE, TK3> targetKeyGetter3,
        Func<TS, TE, TE> updater,
        IComparer<TK1> comparer1,
        IComparer<TK2> comparer2,
        Func<TK3, TK3, int> comparing3
    )
    {
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, comparer1, comparer2, Comparer.Create<TK3>(comparing3));
    }
    /// <summary>
    /// Keys one and three take IComparer objects, and the middle key's lambda is wrapped by
    /// Comparer.Create. Argument order must follow key order, because the comparer types alone do
    /// not tie a comparer to a key when key types match.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(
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
        IComparer<TK3> comparer3
    )
    {
        return AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, comparer1, Comparer.Create<TK2>(comparing2), comparer3);
    }
}
