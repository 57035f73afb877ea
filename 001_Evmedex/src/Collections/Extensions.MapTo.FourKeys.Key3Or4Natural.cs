/*
 * Builds an auto-map collection from a source sequence by matching four keys, each read from the
 * source items and from the target items by separate getters. Every overload here forwards
 * straight to AutoMapCollection.Create with the same getters and updater, in the same order. They
 * differ only in how each key's comparer is supplied. A comparer is passed as is, a comparison
 * delegate is wrapped with Comparer.Create, and a key left out is handled by the parameterless
 * Comparer.Create. That last form is used only for keys that the where clause constrains to
 * IComparable of themselves. The comparer arguments always end up in key order 1, 2, 3, 4.
 */
namespace Evmedex.Collections;
public static partial class Extensions
{
    /// <summary>
    /// Here key 2 is the one left to its own ordering, through the IComparable constraint on TK2,
    /// while keys 1, 3 and 4 take comparison delegates. For example, with int keys and (a, b) =&gt;
    /// b - a for key 1, Create gets that delegate wrapped, a parameterless comparer for key 2, and
    /// the wrapped delegates for keys 3 and 4. None of the arguments is checked here, and source is
    /// not enumerated by this method.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
        where TK2 : IComparable<TK2>
        => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>(comparing4));
    /// <summary>
    /// With only two trailing comparers, keys 3 and 4 both fall back to the parameterless
    /// Comparer.Create, so TK3 and TK4 must each be IComparable of themselves. Keys 1 and 2 take
    /// IComparer instances, which reach Create unchanged. For example,
    /// StringComparer.OrdinalIgnoreCase for a string key 1 is passed on as is.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2)
        where TK3 : IComparable<TK3>
        where TK4 : IComparable<TK4>
        => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>());
    /// <summary>
    /// This is the same two-comparer shape as the overload above, but key 2 is given as a
    /// comparison delegate. Passing a lambda as the last argument selects this overload over the
    /// IComparer one. Keys 3 and 4 still use their natural ordering.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2)
        where TK3 : IComparable<TK3>
        where TK4 : IComparable<TK4>
        => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>());
    /// <summary>
    /// Key 1 is given as a delegate and key 2 as an IComparer. Only the delegate is wrapped with
    /// Comparer.Create before the call, and comparer2 is forwarded untouched.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2)
        where TK3 : IComparable<TK3>
        where TK4 : IComparable<TK4>
        => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(comparing1), comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>());
    /// <summary>
    /// Both explicit keys are given as delegates, and each is wrapped with Comparer.Create of its
    /// own key type. Keys 3 and 4 use their natural ordering, as in the other two-comparer
    /// overloads.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2)
        where TK3 : IComparable<TK3>
        where TK4 : IComparable<TK4>
        => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>());
    /// <summary>
    /// With three trailing comparers, the type of the third one decides whether it serves key 3 or
    /// key 4. Here it is an IComparer of TK4, so key 3 is the one left to the parameterless
    /// Comparer.Create under its IComparable constraint. All three given comparers pass through
    /// unchanged.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK4> comparer4)
        where TK3 : IComparable<TK3>
        => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, comparer2, Comparer.Create<TK3>(), comparer4);
    /// <summary>
    /// Key 3 uses natural ordering. Keys 1 and 2 take IComparer instances, and key 4 takes a
    /// delegate that is wrapped before Create is called. For example, (a, b) =&gt; a.Length -
    /// b.Length for a string key 4 becomes a length-based comparer for that key only.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK4, TK4, int> comparing4)
        where TK3 : IComparable<TK3>
        => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>(comparing4));
    /// <summary>
    /// Key 3 uses natural ordering, and key 1 keeps its IComparer. The delegates for keys 2 and 4
    /// are each wrapped with Comparer.Create of their key type, so the four comparers still reach
    /// Create in key order.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK4, TK4, int> comparing4)
        where TK3 : IComparable<TK3>
        => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>(comparing4));
    /// <summary>
    /// Key 3 uses natural ordering. Only key 1 arrives as a delegate and is wrapped, while
    /// comparer2 and comparer4 are forwarded as given.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK4> comparer4)
        where TK3 : IComparable<TK3>
        => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(comparing1), comparer2, Comparer.Create<TK3>(), comparer4);
    /// <summary>
    /// Key 3 uses natural ordering. Key 2 is the only delegate here, and its wrapped comparer takes
    /// the second comparer slot of Create.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK4> comparer4)
        where TK3 : IComparable<TK3>
        => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(), comparer4);
    /// <summary>
    /// Key 3 uses natural ordering, keys 1 and 2 are delegates, and key 4 is an IComparer. Because
    /// the argument order follows key order, a delegate meant for key 4 would not fit this overload
    /// and would select the one below.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK4> comparer4)
        where TK3 : IComparable<TK3>
        => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(), comparer4);
    /// <summary>
    /// All three explicit keys are delegates, each wrapped separately, and key 3 uses natural
    /// ordering. This overload is chosen when every comparer argument is a lambda and the third
    /// lambda compares TK4 values.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK4, TK4, int> comparing4)
        where TK3 : IComparable<TK3>
        => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>(comparing4));
    /// <summary>
    /// This family mirrors the one above, with key 4 left to its natural ordering through the
    /// IComparable constraint on TK4. Here keys 1 to 3 take IComparer instances that pass through
    /// unchanged.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
        where TK4 : IComparable<TK4>
        => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, comparer2, comparer3, Comparer.Create<TK4>());
    /// <summary>
    /// Key 4 uses natural ordering. Key 3 comes as a delegate and is wrapped, so a call whose third
    /// comparer argument is a lambda over TK3 values lands here.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3)
        where TK4 : IComparable<TK4>
        => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, comparer2, Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>());
    /// <summary>
    /// Key 4 uses natural ordering. Keys 1 and 3 keep their IComparer instances, and only the key 2
    /// delegate is wrapped.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3)
        where TK4 : IComparable<TK4>
        => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, Comparer.Create<TK2>(comparing2), comparer3, Comparer.Create<TK4>());
    /// <summary>
    /// Key 4 uses natural ordering, and key 1 keeps its IComparer. The delegates for keys 2 and 3
    /// are each wrapped with Comparer.Create of their own key type.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3)
        where TK4 : IComparable<TK4>
        => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>());
    /// <summary>
    /// Key 4 uses natural ordering. Only key 1 is a delegate, and comparer2 and comparer3 are
    /// forwarded as given.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
        where TK4 : IComparable<TK4>
        => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(comparing1), comparer2, comparer3, Comparer.Create<TK4>());
    /// <summary>
    /// Key 3 uses natural ordering here, not key 4, even though this overload sits among the key 4
    /// ones. Key 1 and key 4 are delegates that get wrapped, and comparer2 is passed unchanged.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK4, TK4, int> comparing4)
        where TK3 : IComparable<TK3>
        => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(comparing1), comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>(comparing4));
    /// <summary>
    /// Key 4 uses natural ordering. Keys 1 and 3 are delegates, each wrapped separately, and key 2
    /// keeps its IComparer.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3)
        where TK4 : IComparable<TK4>
        => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(comparing1), comparer2, Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>());
    /// <summary>
    /// Key 4 uses natural ordering. Keys 1 and 2 are delegates, and comparer3 takes the third slot
    /// of Create unchanged.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3)
        where TK4 : IComparable<TK4>
        => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2), comparer3, Comparer.Create<TK4>());
    /// <summary>
    /// Key 4 uses natural ordering, and keys 1 to 3 are all delegates. For example, three int
    /// lambdas followed by a TK4 that is IComparable of itself resolve here, because the third
    /// lambda compares TK3 values.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3)
        where TK4 : IComparable<TK4>
        => AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>());
    /// <summary>
    /// Every key's comparer comes from the caller, so this overload and the two below carry no
    /// where constraints, and any key type can be used. All four IComparer instances are forwarded
    /// as given, in key order.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4) =>
                                       AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, comparer2, comparer3, comparer4);
    /// <summary>
    /// All four keys are explicit, and only key 4 is given as a delegate, which is wrapped with
    /// Comparer.Create before the call.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4) =>
                                       AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, comparer2, comparer3, Comparer.Create<TK4>(comparing4));
    /// <summary>
    /// All four keys are explicit, and only key 3 is given as a delegate. It is wrapped and placed
    /// third, and comparer4 stays last, unchanged.
    /// </summary>
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
                                       MapTo<TS, TK1, TK2, TK3, TK4, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4) =>
                                       AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, comparer2, Comparer.Create<TK3>(comparing3), comparer4);
}
