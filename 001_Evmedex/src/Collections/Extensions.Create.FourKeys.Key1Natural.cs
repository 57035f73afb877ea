/*
 * Builds keyed ordered collections. Every Create overload passes its key selectors, its creation
 * delegate and one comparer per key to a new OrderedCollection, and returns that collection as the
 * matching ICollection interface. The first group builds four-key collections and the second
 * builds three-key ones. For each key the caller passes an IComparer, passes a Func<T, T, int>
 * that Comparer.Create wraps, or passes nothing. A key given nothing gets the parameterless
 * Comparer.Create, so its type must be IComparable. No overload keeps state or checks its
 * arguments; the constructor and the comparers do all the work.
 */
using System;
using System.Collections.Generic;
using Evmedex.Collections.Basics;

namespace Evmedex.Collections;

public static partial class Extensions
{

    #region typed ICollection

    #region five params

    /// <summary>
    /// All four keys get the parameterless Comparer.Create, which is why all four key types must be
    /// IComparable. eval1 to eval4 pull the keys out of an element, and creation goes the other
    /// way, building an element from four key values in the same order.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation)
        where TK1 : IComparable<TK1> where TK2 : IComparable<TK2>
        where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
    {
        // Named arguments tie each selector and comparer to its constructor parameter by name, not
        // by position. A call that swaps two arguments of the same type therefore still lands on
        // the right parameter. If a constructor parameter is renamed, this call stops compiling
        // instead of silently passing the wrong value.
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: Comparer.Create<TK2>(),
            comparer3: Comparer.Create<TK3>(),
            comparer4: Comparer.Create<TK4>()
        );
    }
    /// <summary>
    /// The caller supplies key 4's IComparer, so TK4 has no IComparable constraint and can be any
    /// type. Keys 1 to 3 keep the parameterless Comparer.Create. The overloads at 64, 161 and 452
    /// share this exact shape, and only type inference on the comparer's type argument and the
    /// where clauses separate them.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK4> comparer4)
        where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: Comparer.Create<TK2>(),
            comparer3: Comparer.Create<TK3>(),
            comparer4: comparer4
        );
    }
    /// <summary>
    /// Choose this overload with a lambda or method group for key 4. A lambda cannot convert to
    /// IComparer&lt;TK4&gt;, so it binds here and not to the overload at 32.
    /// Comparer.Create&lt;TK4&gt; wraps the delegate. For example, (a, b) =&gt; a.Length - b.Length
    /// passed as comparing4 gives -1 for ("ab", "abc").
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK4, TK4, int> comparing4)
        where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: Comparer.Create<TK2>(),
            comparer3: Comparer.Create<TK3>(),
            comparer4: Comparer.Create<TK4>(comparing4)
        );
    }
    /// <summary>
    /// Key 3 uses the supplied IComparer&lt;TK3&gt;, so TK3 drops its constraint while TK1, TK2 and
    /// TK4 must stay IComparable. Of the same-shaped single-comparer overloads, this one binds only
    /// when inference places the comparer on key 3.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK3> comparer3)
        where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK4 : IComparable<TK4>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: Comparer.Create<TK2>(),
            comparer3: comparer3,
            comparer4: Comparer.Create<TK4>()
        );
    }
    /// <summary>
    /// This is the delegate form of the key-3 overload. Comparer.Create&lt;TK3&gt; wraps
    /// comparing3, and the other three keys use the parameterless Comparer.Create. Passing a lambda
    /// such as (x, y) =&gt; y.CompareTo(x) picks this method over the one at 64.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK3, TK3, int> comparing3)
        where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK4 : IComparable<TK4>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: Comparer.Create<TK2>(),
            comparer3: Comparer.Create<TK3>(comparing3),
            comparer4: Comparer.Create<TK4>()
        );
    }
    /// <summary>
    /// Keys 3 and 4 both come with IComparer instances, and only TK1 and TK2 need IComparable. The
    /// arguments must arrive in key order: the comparer for key 3 first, then the one for key 4.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
        where TK1 : IComparable<TK1> where TK2 : IComparable<TK2>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: Comparer.Create<TK2>(),
            comparer3: comparer3,
            comparer4: comparer4
        );
    }
    /// <summary>
    /// Key 3 takes an IComparer as-is, while key 4's delegate goes through
    /// Comparer.Create&lt;TK4&gt;. Mixing the two kinds is allowed because each key position
    /// independently accepts an interface or a delegate.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
        where TK1 : IComparable<TK1> where TK2 : IComparable<TK2>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: Comparer.Create<TK2>(),
            comparer3: comparer3,
            comparer4: Comparer.Create<TK4>(comparing4)
        );
    }
    /// <summary>
    /// This mirrors the overload at 112. Key 3 takes a delegate wrapped by
    /// Comparer.Create&lt;TK3&gt;, and key 4 takes an IComparer unchanged. Keys 1 and 2 fall back
    /// to the parameterless Comparer.Create and so keep their IComparable constraint.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
        where TK1 : IComparable<TK1> where TK2 : IComparable<TK2>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: Comparer.Create<TK2>(),
            comparer3: Comparer.Create<TK3>(comparing3),
            comparer4: comparer4
        );
    }
    /// <summary>
    /// Both trailing arguments are delegates, so two lambdas for keys 3 and 4 resolve here. Each
    /// delegate is wrapped by its own Comparer.Create call, and only TK1 and TK2 must be
    /// IComparable.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
        where TK1 : IComparable<TK1> where TK2 : IComparable<TK2>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: Comparer.Create<TK2>(),
            comparer3: Comparer.Create<TK3>(comparing3),
            comparer4: Comparer.Create<TK4>(comparing4)
        );
    }

    /// <summary>
    /// Key 2 takes the supplied IComparer&lt;TK2&gt;, and keys 1, 3 and 4 use the parameterless
    /// Comparer.Create. This group of overloads, ending at 435, always builds key 1's comparer
    /// itself and varies only how keys 2 to 4 are ordered.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK2> comparer2)
        where TK1 : IComparable<TK1> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: comparer2,
            comparer3: Comparer.Create<TK3>(),
            comparer4: Comparer.Create<TK4>()
        );
    }
    /// <summary>
    /// Key 2 orders by the delegate comparing2, which Comparer.Create&lt;TK2&gt; wraps. TK2 may
    /// therefore be a type that does not implement IComparable&lt;TK2&gt;, while the other three
    /// key types still must.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK2, TK2, int> comparing2)
        where TK1 : IComparable<TK1> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: Comparer.Create<TK2>(comparing2),
            comparer3: Comparer.Create<TK3>(),
            comparer4: Comparer.Create<TK4>()
        );
    }
    /// <summary>
    /// Keys 2 and 4 get caller comparers and key 3 is left to the parameterless Comparer.Create.
    /// That is why the where clauses name only TK1 and TK3.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK2> comparer2, IComparer<TK4> comparer4)
        where TK1 : IComparable<TK1> where TK3 : IComparable<TK3>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: comparer2,
            comparer3: Comparer.Create<TK3>(),
            comparer4: comparer4
        );
    }
    /// <summary>
    /// Key 2 takes an IComparer and key 4 a delegate wrapped by Comparer.Create&lt;TK4&gt;. Keys 1
    /// and 3 need IComparable because their comparers are built with no arguments.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK2> comparer2, Func<TK4, TK4, int> comparing4)
        where TK1 : IComparable<TK1> where TK3 : IComparable<TK3>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: comparer2,
            comparer3: Comparer.Create<TK3>(),
            comparer4: Comparer.Create<TK4>(comparing4)
        );
    }
    /// <summary>
    /// Key 2's delegate is wrapped and key 4's IComparer is passed through unchanged. Keys 1 and 3
    /// are the ones left to the parameterless Comparer.Create.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK2, TK2, int> comparing2, IComparer<TK4> comparer4)
        where TK1 : IComparable<TK1> where TK3 : IComparable<TK3>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: Comparer.Create<TK2>(comparing2),
            comparer3: Comparer.Create<TK3>(),
            comparer4: comparer4
        );
    }
    /// <summary>
    /// Two delegates, for keys 2 and 4, are each wrapped by Comparer.Create. For example, (a, b)
    /// =&gt; b - a for key 2 returns 2 for (3, 5), and that value reaches the wrapper unchanged.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK2, TK2, int> comparing2, Func<TK4, TK4, int> comparing4)
        where TK1 : IComparable<TK1> where TK3 : IComparable<TK3>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: Comparer.Create<TK2>(comparing2),
            comparer3: Comparer.Create<TK3>(),
            comparer4: Comparer.Create<TK4>(comparing4)
        );
    }

    /// <summary>
    /// Keys 2 and 3 get caller IComparers, while keys 1 and 4 keep the parameterless
    /// Comparer.Create. Only TK1 and TK4 therefore carry where clauses.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
        where TK1 : IComparable<TK1> where TK4 : IComparable<TK4>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: comparer2,
            comparer3: comparer3,
            comparer4: Comparer.Create<TK4>()
        );
    }
    /// <summary>
    /// Key 2 takes an IComparer and key 3 a delegate. The order of the trailing arguments fixes
    /// which key each one orders, so swapping them picks a different overload or fails to bind.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3)
        where TK1 : IComparable<TK1> where TK4 : IComparable<TK4>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: comparer2,
            comparer3: Comparer.Create<TK3>(comparing3),
            comparer4: Comparer.Create<TK4>()
        );
    }
    /// <summary>
    /// Key 2 is ordered by a wrapped delegate and key 3 by an IComparer passed straight through.
    /// Keys 1 and 4 need IComparable because their comparers are built with no arguments.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3)
        where TK1 : IComparable<TK1> where TK4 : IComparable<TK4>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: Comparer.Create<TK2>(comparing2),
            comparer3: comparer3,
            comparer4: Comparer.Create<TK4>()
        );
    }
    /// <summary>
    /// Two lambdas for keys 2 and 3 bind here. Each is wrapped by its own Comparer.Create call, and
    /// keys 1 and 4 are left to the parameterless form.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3)
        where TK1 : IComparable<TK1> where TK4 : IComparable<TK4>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: Comparer.Create<TK2>(comparing2),
            comparer3: Comparer.Create<TK3>(comparing3),
            comparer4: Comparer.Create<TK4>()
        );
    }
    /// <summary>
    /// Only key 1 is left to the parameterless Comparer.Create, so TK1 is the only constrained
    /// type. The three IComparer arguments for keys 2, 3 and 4 go to the constructor unchanged and
    /// unchecked, so a null one reaches the constructor as it is.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
        where TK1 : IComparable<TK1>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: comparer2,
            comparer3: comparer3,
            comparer4: comparer4
        );
    }
    /// <summary>
    /// Keys 2 and 3 take IComparers and key 4 takes a delegate wrapped by
    /// Comparer.Create&lt;TK4&gt;. Key 1 still needs IComparable.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK2> comparer2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
        where TK1 : IComparable<TK1>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: comparer2,
            comparer3: comparer3,
            comparer4: Comparer.Create<TK4>(comparing4)
        );
    }
    /// <summary>
    /// The last three arguments are IComparer, then delegate, then IComparer, ordering keys 2, 3
    /// and 4 in turn. Only comparing3 is wrapped, and key 1 uses the parameterless Comparer.Create.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
        where TK1 : IComparable<TK1>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: comparer2,
            comparer3: Comparer.Create<TK3>(comparing3),
            comparer4: comparer4
        );
    }
    /// <summary>
    /// Key 2 takes an IComparer, and the delegates for keys 3 and 4 are each wrapped. TK1 is the
    /// only constrained key type.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
        where TK1 : IComparable<TK1>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: comparer2,
            comparer3: Comparer.Create<TK3>(comparing3),
            comparer4: Comparer.Create<TK4>(comparing4)
        );
    }

    /// <summary>
    /// Key 2 orders by a wrapped delegate, while keys 3 and 4 take IComparers unchanged. This is
    /// the first of the four overloads whose key-2 argument is a delegate and whose keys 3 and 4
    /// take every mix of comparer and delegate.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
        where TK1 : IComparable<TK1>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: Comparer.Create<TK2>(comparing2),
            comparer3: comparer3,
            comparer4: comparer4
        );
    }
    /// <summary>
    /// The trailing arguments are delegate, IComparer, then delegate, for keys 2, 3 and 4.
    /// Comparer.Create wraps the two delegates, and key 1 keeps the parameterless comparer.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
        where TK1 : IComparable<TK1>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: Comparer.Create<TK2>(comparing2),
            comparer3: comparer3,
            comparer4: Comparer.Create<TK4>(comparing4)
        );
    }
    /// <summary>
    /// Keys 2 and 3 take delegates, each wrapped by Comparer.Create, and key 4 takes an IComparer.
    /// Key 1 must still be IComparable.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
        where TK1 : IComparable<TK1>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: Comparer.Create<TK2>(comparing2),
            comparer3: Comparer.Create<TK3>(comparing3),
            comparer4: comparer4
        );
    }
    /// <summary>
    /// Keys 2, 3 and 4 all take delegates, so three lambdas after creation bind here. Each is
    /// wrapped separately by Comparer.Create, and key 1 alone uses the parameterless form.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
        where TK1 : IComparable<TK1>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(),
            comparer2: Comparer.Create<TK2>(comparing2),
            comparer3: Comparer.Create<TK3>(comparing3),
            comparer4: Comparer.Create<TK4>(comparing4)
        );
    }

    /// <summary>
    /// This flips the earlier pattern: key 1 takes the caller's IComparer&lt;TK1&gt;, while keys 2,
    /// 3 and 4 use the parameterless Comparer.Create and must be IComparable. TK1 itself carries no
    /// constraint here.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1)
        where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: comparer1,
            comparer2: Comparer.Create<TK2>(),
            comparer3: Comparer.Create<TK3>(),
            comparer4: Comparer.Create<TK4>()
        );
    }
    /// <summary>
    /// Key 1 orders by a delegate that Comparer.Create&lt;TK1&gt; wraps, and the other three keys
    /// use the parameterless form. A lambda in the sixth position reaches this method only if
    /// inference matches it to key 1 instead of keys 2, 3 or 4.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1)
        where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: Comparer.Create<TK1>(comparing1),
            comparer2: Comparer.Create<TK2>(),
            comparer3: Comparer.Create<TK3>(),
            comparer4: Comparer.Create<TK4>()
        );
    }
    /// <summary>
    /// Keys 1 and 4 get caller IComparers, and keys 2 and 3 get the parameterless comparers and
    /// carry the where clauses.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK4> comparer4)
        where TK2 : IComparable<TK2> where TK3 : IComparable<TK3>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: comparer1,
            comparer2: Comparer.Create<TK2>(),
            comparer3: Comparer.Create<TK3>(),
            comparer4: comparer4
        );
    }
    /// <summary>
    /// Key 1 takes an IComparer and key 4 a delegate wrapped by Comparer.Create&lt;TK4&gt;. Keys 2
    /// and 3 must be IComparable.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK4, TK4, int> comparing4)
        where TK2 : IComparable<TK2> where TK3 : IComparable<TK3>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3, TK4>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            eval4: eval4,
            creation: creation,
            comparer1: comparer1,
            comparer2: Comparer.Create<TK2>(),
            comparer3: Comparer.Create<TK3>(),
            comparer4: Comparer.Create<TK4>(comparing4)
        );
    }


    #endregion
    #region four params


    /// <summary>
    /// From here on, the methods build three-key collections: three selectors, a three-argument
    /// creation delegate and three comparers. In this one, keys 1 and 3 take delegates, each
    /// wrapped by Comparer.Create, and only key 2 uses the parameterless form, so TK2 is the only
    /// constrained type.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3) where TK2 : IComparable<TK2>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            creation: creation,
            comparer1: Comparer.Create<TK1>(comparing1),
            comparer2: Comparer.Create<TK2>(),
            comparer3: Comparer.Create<TK3>(comparing3)
        );
    }

    /// <summary>
    /// Key 1 takes a wrapped delegate, key 2 an IComparer passed through, and key 3 the
    /// parameterless Comparer.Create. The constraint is therefore on TK3.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2) where TK3 : IComparable<TK3>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            creation: creation,
            comparer1: Comparer.Create<TK1>(comparing1),
            comparer2: comparer2,
            comparer3: Comparer.Create<TK3>()
        );
    }
    /// <summary>
    /// Keys 1 and 2 take delegates wrapped by Comparer.Create, and key 3 uses the parameterless
    /// form. For example, (a, b) =&gt; a.CompareTo(b) as comparing1 returns a negative number for
    /// (1, 2).
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2) where TK3 : IComparable<TK3>
    {
        return new OrderedCollection<TE, TK1, TK2, TK3>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            creation: creation,
            comparer1: Comparer.Create<TK1>(comparing1),
            comparer2: Comparer.Create<TK2>(comparing2),
            comparer3: Comparer.Create<TK3>()
        );
    }
    /// <summary>
    /// Every key has a caller-supplied IComparer, so no key type needs IComparable and there is no
    /// where clause. The three comparers reach the constructor exactly as given.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
    {
        return new OrderedCollection<TE, TK1, TK2, TK3>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            creation: creation,
            comparer1: comparer1,
            comparer2: comparer2,
            comparer3: comparer3
        );
    }
    /// <summary>
    /// Keys 1 and 2 take IComparers, and key 3 takes a delegate wrapped by
    /// Comparer.Create&lt;TK3&gt;. With no parameterless comparer built, there are no constraints.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3)
    {
        return new OrderedCollection<TE, TK1, TK2, TK3>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            creation: creation,
            comparer1: comparer1,
            comparer2: comparer2,
            comparer3: Comparer.Create<TK3>(comparing3)
        );
    }
    /// <summary>
    /// The comparers for keys 1 and 3 pass through, and key 2's delegate is wrapped. All three
    /// orders come from the caller, so the key types are unconstrained.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3)
    {
        return new OrderedCollection<TE, TK1, TK2, TK3>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            creation: creation,
            comparer1: comparer1,
            comparer2: Comparer.Create<TK2>(comparing2),
            comparer3: comparer3
        );
    }
    /// <summary>
    /// Key 1 takes an IComparer, and keys 2 and 3 take delegates, each wrapped by its own
    /// Comparer.Create call. No where clause is needed.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3)
    {
        return new OrderedCollection<TE, TK1, TK2, TK3>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            creation: creation,
            comparer1: comparer1,
            comparer2: Comparer.Create<TK2>(comparing2),
            comparer3: Comparer.Create<TK3>(comparing3)
        );
    }

    /// <summary>
    /// Key 1 takes a delegate wrapped by Comparer.Create&lt;TK1&gt;, and keys 2 and 3 take
    /// IComparers unchanged. The key types carry no constraint.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
    {
        return new OrderedCollection<TE, TK1, TK2, TK3>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            creation: creation,
            comparer1: Comparer.Create<TK1>(comparing1),
            comparer2: comparer2,
            comparer3: comparer3
        );
    }
    /// <summary>
    /// The pattern is delegate, IComparer, then delegate for keys 1, 2 and 3. Comparer.Create wraps
    /// the first and third, and the middle one passes through.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3)
    {
        return new OrderedCollection<TE, TK1, TK2, TK3>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            creation: creation,
            comparer1: Comparer.Create<TK1>(comparing1),
            comparer2: comparer2,
            comparer3: Comparer.Create<TK3>(comparing3)
        );
    }
    /// <summary>
    /// Keys 1 and 2 take wrapped delegates, and key 3 takes an IComparer as-is. Because every
    /// comparer comes from the caller, no IComparable constraint applies.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3)
    {
        return new OrderedCollection<TE, TK1, TK2, TK3>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            creation: creation,
            comparer1: Comparer.Create<TK1>(comparing1),
            comparer2: Comparer.Create<TK2>(comparing2),
            comparer3: comparer3
        );
    }
    /// <summary>
    /// All three keys take delegates, so three lambdas after creation resolve here. Each one is
    /// wrapped by Comparer.Create before the three-key OrderedCollection is built.
    /// </summary>
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3)
    {
        return new OrderedCollection<TE, TK1, TK2, TK3>
        (
            eval1: eval1,
            eval2: eval2,
            eval3: eval3,
            creation: creation,
            comparer1: Comparer.Create<TK1>(comparing1),
            comparer2: Comparer.Create<TK2>(comparing2),
            comparer3: Comparer.Create<TK3>(comparing3)
        );
    }

    #endregion
    #endregion
}
