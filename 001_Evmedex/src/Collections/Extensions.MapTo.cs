/*
 * Adds MapTo extension overloads on IEnumerable<TS>. Each one builds an IAutoMapCollection from a
 * source sequence, four pairs of key getters and an updater. Each getter pair reads the same key,
 * once from a source item and once from a target item, and the updater takes a source item and a
 * target and returns a target. The overloads differ only in how the four key orderings are
 * supplied: as an IComparer, as a Func comparison wrapped by Comparer.Create, or through the
 * parameterless Comparer.Create for a key whose type is constrained to IComparable of itself.
 * Every overload forwards straight to AutoMapCollection.Create with one fixed argument order, so
 * these methods hold no state and add no logic of their own.
 */
using System;
using System.Collections.Generic;

namespace Evmedex.Collections;

public static partial class Extensions
{
  /// <summary>
  /// Key 1 has no comparer parameter and gets the parameterless Comparer.Create, which is why TK1
  /// carries the IComparable&lt;TK1&gt; constraint. Keys 2 and 3 take ready IComparers and key 4 a
  /// comparison delegate. TE appears only as a lambda parameter type and as the updater's result,
  /// so implicitly typed lambdas give the compiler nothing to infer it from; callers name the type
  /// arguments or pass typed delegates.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      Func<TK4, TK4, int>? comparing4)
      where TK1 : IComparable<TK1>
  {
    // Arguments go in a fixed order: source, the four getter pairs, the updater, then the
    // comparers for keys 1 to 4. Swapping two comparer arguments would order one key with another
    // key's comparer. comparing4 is declared nullable and is not checked here, so how a null is
    // handled is left to Comparer.Create.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), comparer2, comparer3, Comparer.Create(comparing4));
  }

  /// <summary>
  /// Same shape as the previous overload with the forms of keys 3 and 4 swapped: key 3 is ordered
  /// by a delegate and key 4 by an IComparer. A call passing an IComparer, then a lambda, then an
  /// IComparer after the updater binds here, because only the third comparer slot is a Func.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      Func<TK3, TK3, int>? comparing3,
      IComparer<TK4> comparer4)
      where TK1 : IComparable<TK1>
  {
    // Only comparing3 is converted through Comparer.Create; comparer2 and comparer4 reach
    // AutoMapCollection.Create as they were given.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), comparer2, Comparer.Create(comparing3), comparer4);
  }

  /// <summary>
  /// Key 2 takes an IComparer and keys 3 and 4 both take delegates, while key 1 again uses the
  /// parameterless Comparer.Create.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      Func<TK3, TK3, int>? comparing3,
      Func<TK4, TK4, int>? comparing4)
      where TK1 : IComparable<TK1>
  {
    // C# evaluates these arguments left to right, so the Comparer.Create calls for keys 1, 3 and 4
    // run in that order before AutoMapCollection.Create is entered.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), comparer2, Comparer.Create(comparing3), Comparer.Create(comparing4));
  }

  /// <summary>
  /// Key 2 is the delegate here and keys 3 and 4 take IComparers. Within this group the type of
  /// each comparer slot alone picks the overload. A lambda or method group converts only to a Func
  /// slot, and an object implementing IComparer fits only an IComparer slot.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      Func<TK2, TK2, int>? comparing2,
      IComparer<TK3> comparer3,
      IComparer<TK4> comparer4)
      where TK1 : IComparable<TK1>
  {
    // Only key 2 is converted; the IComparers for keys 3 and 4 are handed on unchanged.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), Comparer.Create(comparing2), comparer3, comparer4);
  }

  /// <summary>
  /// Keys 2 and 4 are given as delegates and key 3 as an IComparer. The nullable delegate
  /// parameters accept null at compile time without a warning.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      Func<TK2, TK2, int>? comparing2,
      IComparer<TK3> comparer3,
      Func<TK4, TK4, int>? comparing4)
      where TK1 : IComparable<TK1>
  {
    // comparer3 passes through untouched, while comparing2 and comparing4 are each wrapped by
    // their own Comparer.Create call.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), Comparer.Create(comparing2), comparer3, Comparer.Create(comparing4));
  }

  /// <summary>
  /// Keys 2 and 3 are delegates and key 4 is an IComparer, the last of the mixed forms for keys 2
  /// to 4 with a defaulted key 1.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      Func<TK2, TK2, int>? comparing2,
      Func<TK3, TK3, int>? comparing3,
      IComparer<TK4> comparer4)
      where TK1 : IComparable<TK1>
  {
    // The wrapped comparers for keys 2 and 3 and the given comparer4 go to the second, third and
    // fourth comparer slots, in that order.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), Comparer.Create(comparing2), Comparer.Create(comparing3), comparer4);
  }

  /// <summary>
  /// Every ordering except key 1's is supplied as a delegate. This form lets a caller write all
  /// three comparisons inline as lambdas, while key 1 still needs a self-comparable type.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      Func<TK2, TK2, int>? comparing2,
      Func<TK3, TK3, int>? comparing3,
      Func<TK4, TK4, int>? comparing4)
      where TK1 : IComparable<TK1>
  {
    // Four comparers are built here, one default and three wrapped delegates. None of the three
    // delegates is checked for null before being passed to Comparer.Create.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create<TK1>(), Comparer.Create(comparing2), Comparer.Create(comparing3), Comparer.Create(comparing4));
  }

  /// <summary>
  /// From here the constraints are reversed: key 1 always has an explicit ordering, and every key
  /// without a comparer parameter must be self-comparable. In this overload keys 2, 3 and 4 all use
  /// the default, so only comparer1 is supplied.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      IComparer<TK1> comparer1)
      where TK2 : IComparable<TK2>
      where TK3 : IComparable<TK3>
      where TK4 : IComparable<TK4>
  {
    // Keys 2, 3 and 4 each take the parameterless Comparer.Create, the same default that key 1
    // uses in the earlier overloads.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create<TK4>());
  }

  /// <summary>
  /// Matches the previous overload except that key 1 is a delegate. Both have the same parameter
  /// count and differ only in the last parameter's type, so a lambda selects this one and an
  /// IComparer selects the other.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      Func<TK1, TK1, int>? comparing1)
      where TK2 : IComparable<TK2>
      where TK3 : IComparable<TK3>
      where TK4 : IComparable<TK4>
  {
    // comparing1 is wrapped by Comparer.Create with no null check here, and keys 2 to 4 use the
    // parameterless default.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create<TK4>());
  }

  /// <summary>
  /// Keys 1 and 4 are explicit and keys 2 and 3 use the default. For this overload to apply, the
  /// second comparer argument must compare TK4, the type produced by the fourth getter pair.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      IComparer<TK1> comparer1,
      IComparer<TK4> comparer4)
      where TK2 : IComparable<TK2>
      where TK3 : IComparable<TK3>
  {
    // comparer1 and comparer4 go to the first and fourth comparer slots, and the two defaults fill
    // the second and third.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>(), comparer4);
  }

  /// <summary>
  /// As above, with key 4 given as a delegate. For example, an IComparer&lt;string&gt; for key 1
  /// and a lambda for key 4, with int keys 2 and 3, binds here: the lambda rules out the IComparer
  /// slot, and int meets both IComparable constraints.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      IComparer<TK1> comparer1,
      Func<TK4, TK4, int>? comparing4)
      where TK2 : IComparable<TK2>
      where TK3 : IComparable<TK3>
  {
    // Key 4 is the only converted delegate. Key 1's comparer is used exactly as passed.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create(comparing4));
  }

  /// <summary>
  /// Key 1 is a delegate and key 4 an IComparer, with keys 2 and 3 defaulted.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      Func<TK1, TK1, int>? comparing1,
      IComparer<TK4> comparer4)
      where TK2 : IComparable<TK2>
      where TK3 : IComparable<TK3>
  {
    // comparing1 is wrapped and comparer4 is passed through, so only key 1 goes through the
    // delegate conversion.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(), comparer4);
  }

  /// <summary>
  /// Both explicit keys are delegates, keys 1 and 4, with keys 2 and 3 still required to be
  /// self-comparable.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      Func<TK1, TK1, int>? comparing1,
      Func<TK4, TK4, int>? comparing4)
      where TK2 : IComparable<TK2>
      where TK3 : IComparable<TK3>
  {
    // Keys 1 and 4 are each converted by their own Comparer.Create call, and both delegates may be
    // null as far as this method is concerned.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create(comparing4));
  }

  /// <summary>
  /// Keys 1 and 3 are explicit and keys 2 and 4 use the default. Unlike the overloads just above,
  /// the second comparer here orders key 3, not key 4.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      IComparer<TK1> comparer1,
      IComparer<TK3> comparer3)
      where TK2 : IComparable<TK2>
      where TK4 : IComparable<TK4>
  {
    // The default comparers sit in the second and fourth slots, around comparer3 in the third.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, Comparer.Create<TK2>(), comparer3, Comparer.Create<TK4>());
  }

  /// <summary>
  /// As above, with key 3 supplied as a delegate instead of an IComparer.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      IComparer<TK1> comparer1,
      Func<TK3, TK3, int>? comparing3)
      where TK2 : IComparable<TK2>
      where TK4 : IComparable<TK4>
  {
    // comparing3 is wrapped while comparer1 passes through unchanged.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, Comparer.Create<TK2>(), Comparer.Create(comparing3), Comparer.Create<TK4>());
  }

  /// <summary>
  /// Key 1 is a delegate and key 3 an IComparer, with keys 2 and 4 constrained to be
  /// self-comparable.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      Func<TK1, TK1, int>? comparing1,
      IComparer<TK3> comparer3)
      where TK2 : IComparable<TK2>
      where TK4 : IComparable<TK4>
  {
    // Only comparing1 is converted; comparer3 reaches the third slot as given.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create(comparing1), Comparer.Create<TK2>(), comparer3, Comparer.Create<TK4>());
  }

  /// <summary>
  /// Keys 1 and 3 are both delegates, so this form takes two inline comparisons and defaults the
  /// other two keys.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      Func<TK1, TK1, int>? comparing1,
      Func<TK3, TK3, int>? comparing3)
      where TK2 : IComparable<TK2>
      where TK4 : IComparable<TK4>
  {
    // Two delegates are wrapped and two defaults are created, giving the four comparers in key
    // order.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create(comparing3), Comparer.Create<TK4>());
  }

  /// <summary>
  /// Only key 2 uses the default, so TK2 alone carries the IComparable constraint. Keys 1, 3 and 4
  /// each need an explicit ordering, and here all three are IComparers.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      IComparer<TK1> comparer1,
      IComparer<TK3> comparer3,
      IComparer<TK4> comparer4)
      where TK2 : IComparable<TK2>
  {
    // Three comparers pass through unchanged, and only key 2's comparer is built here.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, Comparer.Create<TK2>(), comparer3, comparer4);
  }

  /// <summary>
  /// As above, with key 4 given as a delegate.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      IComparer<TK1> comparer1,
      IComparer<TK3> comparer3,
      Func<TK4, TK4, int>? comparing4)
      where TK2 : IComparable<TK2>
  {
    // comparing4 is the one conversion; keys 1 and 3 keep the comparers the caller passed.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, Comparer.Create<TK2>(), comparer3, Comparer.Create(comparing4));
  }

  /// <summary>
  /// Key 3 is the delegate, while keys 1 and 4 take IComparers.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      IComparer<TK1> comparer1,
      Func<TK3, TK3, int>? comparing3,
      IComparer<TK4> comparer4)
      where TK2 : IComparable<TK2>
  {
    // comparer1 and comparer4 pass through, comparing3 is wrapped, and key 2 uses the default.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, Comparer.Create<TK2>(), Comparer.Create(comparing3), comparer4);
  }

  /// <summary>
  /// Key 1 is an IComparer and keys 3 and 4 are delegates.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      IComparer<TK1> comparer1,
      Func<TK3, TK3, int>? comparing3,
      Func<TK4, TK4, int>? comparing4)
      where TK2 : IComparable<TK2>
  {
    // Two Comparer.Create conversions here, for keys 3 and 4, beside the default for key 2.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, comparer1, Comparer.Create<TK2>(), Comparer.Create(comparing3), Comparer.Create(comparing4));
  }

  /// <summary>
  /// Key 1 is a delegate and keys 3 and 4 are IComparers, with key 2 still the only defaulted key.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      Func<TK1, TK1, int>? comparing1,
      IComparer<TK3> comparer3,
      IComparer<TK4> comparer4)
      where TK2 : IComparable<TK2>
  {
    // comparing1 is wrapped, and the IComparers for keys 3 and 4 go on unchanged.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create(comparing1), Comparer.Create<TK2>(), comparer3, comparer4);
  }

  /// <summary>
  /// Keys 1 and 4 are delegates and key 3 is an IComparer.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      Func<TK1, TK1, int>? comparing1,
      IComparer<TK3> comparer3,
      Func<TK4, TK4, int>? comparing4)
      where TK2 : IComparable<TK2>
  {
    // Keys 1 and 4 each go through Comparer.Create, and comparer3 fills the third slot as given.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create(comparing1), Comparer.Create<TK2>(), comparer3, Comparer.Create(comparing4));
  }

  /// <summary>
  /// Keys 1 and 3 are delegates and key 4 an IComparer, with key 2 defaulted because TK2 is
  /// self-comparable.
  /// </summary>
  public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> MapTo<TS, TK1, TK2, TK3, TK4, TE>(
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
      Func<TK1, TK1, int>? comparing1,
      Func<TK3, TK3, int>? comparing3,
      IComparer<TK4> comparer4)
      where TK2 : IComparable<TK2>
  {
    // Arguments keep the same fixed order as in every other overload: the first comparer orders
    // key 1 and the fourth orders key 4.
    return AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, sourceKeyGetter4, targetKeyGetter4, updater, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create(comparing3), comparer4);
  }
}
