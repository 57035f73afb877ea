using System;
using System.Collections;
using System.Collections.Generic;

namespace Evmedex.Collections
{
  public static partial class Collection
  {
    #region MapTo (AutoMapCollection)
    // 3 - IComparer, Func, IComparer, IComparer
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> 
      MapTo<TS, TK1, TK2, TK3, TK4, TE>(
        this IEnumerable<TS> source, 
        Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
        Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
        Func<TS, TE, TE> updater, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, 
        IComparer<TK3> comparer3, IComparer<TK4> comparer4) =>
      AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
        source, 
        sourceKeyGetter1, targetKeyGetter1,
        sourceKeyGetter2, targetKeyGetter2,
        sourceKeyGetter3, targetKeyGetter3,
        sourceKeyGetter4, targetKeyGetter4,
        updater, comparer1, Comparer.Create(comparing2), comparer3, comparer4);

    // 4 - IComparer, Func, IComparer, Func
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> 
      MapTo<TS, TK1, TK2, TK3, TK4, TE>(
        this IEnumerable<TS> source, 
        Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, 
        Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, 
        Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, 
        Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
        Func<TS, TE, TE> updater, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, 
        IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4) =>
      AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
        source, 
        sourceKeyGetter1, targetKeyGetter1,
        sourceKeyGetter2, targetKeyGetter2,
        sourceKeyGetter3, targetKeyGetter3,
        sourceKeyGetter4, targetKeyGetter4,
        updater, comparer1, Comparer.Create(comparing2), 
        comparer3, Comparer.Create(comparing4));

    // 6 - IComparer, IComparer, Func, Func
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> 
      MapTo<TS, TK1, TK2, TK3, TK4, TE>(
        this IEnumerable<TS> source, 
        Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
        Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
        Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, 
        Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4) =>
      AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
        source, 
        sourceKeyGetter1, targetKeyGetter1,
        sourceKeyGetter2, targetKeyGetter2,
        sourceKeyGetter3, targetKeyGetter3,
        sourceKeyGetter4, targetKeyGetter4,
        updater, comparer1, comparer2, 
        Comparer.Create(comparing3), Comparer.Create(comparing4));

    // 7 - IComparer, Func, Func, IComparer
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> 
      MapTo<TS, TK1, TK2, TK3, TK4, TE>(
        this IEnumerable<TS> source, 
        Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
        Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
        Func<TS, TE, TE> updater, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, 
        Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4) =>
      AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
        source, 
        sourceKeyGetter1, targetKeyGetter1,
        sourceKeyGetter2, targetKeyGetter2,
        sourceKeyGetter3, targetKeyGetter3,
        sourceKeyGetter4, targetKeyGetter4,
        updater, comparer1, Comparer.Create(comparing2), 
        Comparer.Create(comparing3), comparer4);

    // 8 - IComparer, Func, Func, Func
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> 
      MapTo<TS, TK1, TK2, TK3, TK4, TE>(
        this IEnumerable<TS> source, 
        Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
        Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
        Func<TS, TE, TE> updater, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, 
        Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4) =>
      AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
        source, 
        sourceKeyGetter1, targetKeyGetter1,
        sourceKeyGetter2, targetKeyGetter2,
        sourceKeyGetter3, targetKeyGetter3,
        sourceKeyGetter4, targetKeyGetter4,
        updater, comparer1, Comparer.Create(comparing2), 
        Comparer.Create(comparing3), Comparer.Create(comparing4));

    // 9 - Func, IComparer, IComparer, IComparer
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> 
      MapTo<TS, TK1, TK2, TK3, TK4, TE>(
        this IEnumerable<TS> source, 
        Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
        Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
        Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, 
        IComparer<TK3> comparer3, IComparer<TK4> comparer4) =>
      AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
        source, 
        sourceKeyGetter1, targetKeyGetter1,
        sourceKeyGetter2, targetKeyGetter2,
        sourceKeyGetter3, targetKeyGetter3,
        sourceKeyGetter4, targetKeyGetter4,
        updater, Comparer.Create(comparing1), comparer2, comparer3, comparer4);

    // 10 - Func, IComparer, IComparer, Func
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> 
      MapTo<TS, TK1, TK2, TK3, TK4, TE>(
        this IEnumerable<TS> source, 
        Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
        Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
        Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, 
        IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4) =>
      AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
        source, 
        sourceKeyGetter1, targetKeyGetter1,
        sourceKeyGetter2, targetKeyGetter2,
        sourceKeyGetter3, targetKeyGetter3,
        sourceKeyGetter4, targetKeyGetter4,
        updater, Comparer.Create(comparing1), comparer2, 
        comparer3, Comparer.Create(comparing4));

    // 11 - Func, IComparer, Func, IComparer
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> 
      MapTo<TS, TK1, TK2, TK3, TK4, TE>(
        this IEnumerable<TS> source, 
        Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
        Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
        Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, 
        Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4) =>
      AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
        source, 
        sourceKeyGetter1, targetKeyGetter1,
        sourceKeyGetter2, targetKeyGetter2,
        sourceKeyGetter3, targetKeyGetter3,
        sourceKeyGetter4, targetKeyGetter4,
        updater, Comparer.Create(comparing1), comparer2, 
        Comparer.Create(comparing3), comparer4);

    // 12 - Func, IComparer, Func, Func
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> 
      MapTo<TS, TK1, TK2, TK3, TK4, TE>(
        this IEnumerable<TS> source, 
        Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
        Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
        Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, 
        Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4) =>
      AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
        source, 
        sourceKeyGetter1, targetKeyGetter1,
        sourceKeyGetter2, targetKeyGetter2,
        sourceKeyGetter3, targetKeyGetter3,
        sourceKeyGetter4, targetKeyGetter4,
        updater, Comparer.Create(comparing1), comparer2, 
        Comparer.Create(comparing3), Comparer.Create(comparing4));

    // 13 - Func, Func, IComparer, IComparer
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> 
      MapTo<TS, TK1, TK2, TK3, TK4, TE>(
        this IEnumerable<TS> source, 
        Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
        Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
        Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, 
        Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, IComparer<TK4> comparer4) =>
      AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
        source, 
        sourceKeyGetter1, targetKeyGetter1,
        sourceKeyGetter2, targetKeyGetter2,
        sourceKeyGetter3, targetKeyGetter3,
        sourceKeyGetter4, targetKeyGetter4,
        updater, Comparer.Create(comparing1), Comparer.Create(comparing2), 
        comparer3, comparer4);

    // 14 - Func, Func, IComparer, Func
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> 
      MapTo<TS, TK1, TK2, TK3, TK4, TE>(
        this IEnumerable<TS> source, 
        Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
        Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
        Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, 
        Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4) =>
      AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
        source, 
        sourceKeyGetter1, targetKeyGetter1,
        sourceKeyGetter2, targetKeyGetter2,
        sourceKeyGetter3, targetKeyGetter3,
        sourceKeyGetter4, targetKeyGetter4,
        updater, Comparer.Create(comparing1), Comparer.Create(comparing2), 
        comparer3, Comparer.Create(comparing4));

    // 15 - Func, Func, Func, IComparer
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> 
      MapTo<TS, TK1, TK2, TK3, TK4, TE>(
        this IEnumerable<TS> source, 
        Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
        Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
        Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, 
        Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4) =>
      AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
        source, 
        sourceKeyGetter1, targetKeyGetter1,
        sourceKeyGetter2, targetKeyGetter2,
        sourceKeyGetter3, targetKeyGetter3,
        sourceKeyGetter4, targetKeyGetter4,
        updater, Comparer.Create(comparing1), Comparer.Create(comparing2), 
        Comparer.Create(comparing3), comparer4);

    // 16 - Func, Func, Func, Func
    public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE> 
      MapTo<TS, TK1, TK2, TK3, TK4, TE>(
        this IEnumerable<TS> source, 
        Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
        Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
        Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
        Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
        Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, 
        Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4) =>
      AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
        source, 
        sourceKeyGetter1, targetKeyGetter1,
        sourceKeyGetter2, targetKeyGetter2,
        sourceKeyGetter3, targetKeyGetter3,
        sourceKeyGetter4, targetKeyGetter4,
        updater, Comparer.Create(comparing1), Comparer.Create(comparing2), 
        Comparer.Create(comparing3), Comparer.Create(comparing4));
    #endregion

    #region Create (OrderedCollection)
    // 1 Comparable
    public static ICollection<TE, TK> Create<TE, TK>(
      Func<TE, TK> eval, Func<TK, TE> creation)
      where TK : IComparable<TK> =>
      new OrderedCollection<TE, TK>(
        eval, creation, Comparer.Create<TK>());

    // 1 IComparer
    public static ICollection<TE, TK> Create<TE, TK>(
      Func<TE, TK> eval, Func<TK, TE> creation,
      IComparer<TK> comparer) =>
      new OrderedCollection<TE, TK>(eval, creation, comparer);

    // 1 Func
    public static ICollection<TE, TK> Create<TE, TK>(
      Func<TE, TK> eval, Func<TK, TE> creation,
      Func<TK, TK, int> comparing) =>
      new OrderedCollection<TE, TK>(eval, creation, Comparer.Create<TK>(comparing));

    // 2 Comparable
    public static ICollection<TE, TK1, TK2> Create<TE, TK1, TK2>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TK1, TK2, TE> creation)
      where TK1 : IComparable<TK1> 
      where TK2 : IComparable<TK2> =>
      new OrderedCollection<TE, TK1, TK2>(
        eval1, eval2, creation,
        Comparer.Create<TK1>(), Comparer.Create<TK2>());

    // 2 IComparer, Comparable
    public static ICollection<TE, TK1, TK2> Create<TE, TK1, TK2>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TK1, TK2, TE> creation, IComparer<TK2> comparer2)
      where TK1 : IComparable<TK1> =>
      new OrderedCollection<TE, TK1, TK2>(
        eval1, eval2, creation,
        Comparer.Create<TK1>(), comparer2);

    // 2 Func, Comparable
    public static ICollection<TE, TK1, TK2> Create<TE, TK1, TK2>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TK1, TK2, TE> creation,
      Func<TK2, TK2, int> comparing2)
      where TK1 : IComparable<TK1> =>
      new OrderedCollection<TE, TK1, TK2>(
        eval1, eval2, creation, 
        Comparer.Create<TK1>(), Comparer.Create(comparing2));

    // 2 Comparable, IComparer
    public static ICollection<TE, TK1, TK2> Create<TE, TK1, TK2>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TK1, TK2, TE> creation, 
      IComparer<TK1> comparer1)
      where TK2 : IComparable<TK2> =>
      new OrderedCollection<TE, TK1, TK2>(
        eval1, eval2, creation, comparer1, Comparer.Create<TK2>());

    // 2 Comparable, Func
    public static ICollection<TE, TK1, TK2> Create<TE, TK1, TK2>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TK1, TK2, TE> creation, 
      Func<TK1, TK1, int> comparing1)
      where TK2 : IComparable<TK2> =>
      new OrderedCollection<TE, TK1, TK2>(
        eval1, eval2, creation, Comparer.Create(comparing1), Comparer.Create<TK2>());

    // 2 - IComparer
    public static ICollection<TE, TK1, TK2> Create<TE, TK1, TK2>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TK1, TK2, TE> creation,
      IComparer<TK1> comparer1, IComparer<TK2> comparer2) =>
      new OrderedCollection<TE, TK1, TK2>(eval1, eval2, creation, comparer1, comparer2);

    // 2 - IComparer, Func
    public static ICollection<TE, TK1, TK2> Create<TE, TK1, TK2>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TK1, TK2, TE> creation,
      IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2) =>
      new OrderedCollection<TE, TK1, TK2>(
        eval1, eval2, creation, comparer1, Comparer.Create(comparing2));

    // 2 - Func, IComparer
    public static ICollection<TE, TK1, TK2> Create<TE, TK1, TK2>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TK1, TK2, TE> creation,
      Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2) =>
      new OrderedCollection<TE, TK1, TK2>(
        eval1, eval2, creation, Comparer.Create(comparing1), comparer2);

    // 2 - Func
    public static ICollection<TE, TK1, TK2> Create<TE, TK1, TK2>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TK1, TK2, TE> creation,
      Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2) =>
      new OrderedCollection<TE, TK1, TK2>(
        eval1, eval2, creation, 
        Comparer.Create(comparing1), Comparer.Create(comparing2));

    // 3 Comparable
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, 
      Func<TK1, TK2, TK3, TE> creation)
      where TK1 : IComparable<TK1> 
      where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> =>
      new OrderedCollection<TE, TK1, TK2, TK3>(
        eval1, eval2, eval3, creation,
        Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>());

    // 3 Comparable, IComparer
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3,
      Func<TK1, TK2, TK3, TE> creation, 
      IComparer<TK3> comparer3)
      where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> =>
      new OrderedCollection<TE, TK1, TK2, TK3>(
        eval1, eval2, eval3, creation,
        Comparer.Create<TK1>(), Comparer.Create<TK2>(), comparer3);

    // 3 Comparable, Func
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, 
      Func<TK1, TK2, TK3, TE> creation,
      Func<TK3, TK3, int> comparing3)
      where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> =>
      new OrderedCollection<TE, TK1, TK2, TK3>(
        eval1, eval2, eval3, creation,
        Comparer.Create<TK1>(), 
        Comparer.Create<TK2>(), 
        Comparer.Create(comparing3));

    // 3 Comparable, IComparer
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, 
      Func<TK1, TK2, TK3, TE> creation,
      IComparer<TK2> comparer2)
      where TK1 : IComparable<TK1> where TK3 : IComparable<TK3> =>
      new OrderedCollection<TE, TK1, TK2, TK3>(
        eval1, eval2, eval3, creation,
        Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>());

    // 3 Comparable, Func
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3,
      Func<TK1, TK2, TK3, TE> creation,
      Func<TK2, TK2, int> comparing2)
      where TK1 : IComparable<TK1> where TK3 : IComparable<TK3> =>
      new OrderedCollection<TE, TK1, TK2, TK3>(
        eval1, eval2, eval3, creation,
        Comparer.Create<TK1>(), 
        Comparer.Create(comparing2), 
        Comparer.Create<TK3>());

    // 3 Comparable, IComparer, IComparer
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3,
      Func<TK1, TK2, TK3, TE> creation,
      IComparer<TK2> comparer2, IComparer<TK3> comparer3)
      where TK1 : IComparable<TK1> =>
      new OrderedCollection<TE, TK1, TK2, TK3>(
        eval1, eval2, eval3, creation,
        Comparer.Create<TK1>(), comparer2, comparer3);

    // 3 Comparable, Func, IComparer
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, 
      Func<TK1, TK2, TK3, TE> creation,
      Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3)
      where TK1 : IComparable<TK1> =>
      new OrderedCollection<TE, TK1, TK2, TK3>(
        eval1, eval2, eval3, creation,
        Comparer.Create<TK1>(), Comparer.Create(comparing2), comparer3);

    // 3 Comparable, IComparer, Func
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, 
      Func<TK1, TK2, TK3, TE> creation,
      IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3)
      where TK1 : IComparable<TK1> =>
      new OrderedCollection<TE, TK1, TK2, TK3>(
        eval1, eval2, eval3, creation,
        Comparer.Create<TK1>(), comparer2, Comparer.Create(comparing3));

    // 3 Comparable, Func, Func
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, 
      Func<TK1, TK2, TK3, TE> creation,
      Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3)
      where TK1 : IComparable<TK1> =>
      new OrderedCollection<TE, TK1, TK2, TK3>(
        eval1, eval2, eval3, creation,
        Comparer.Create<TK1>(), 
        Comparer.Create(comparing2), 
        Comparer.Create(comparing3));

    // 3 IComparer, Comparable, Comparable
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, 
      Func<TK1, TK2, TK3, TE> creation,
      IComparer<TK1> comparer1)
      where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> =>
      new OrderedCollection<TE, TK1, TK2, TK3>(
        eval1, eval2, eval3, creation,
        comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>());

    // 3 Func, Comparable, Comparable
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3,
      Func<TK1, TK2, TK3, TE> creation,
      Func<TK1, TK1, int> comparing1)
      where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> =>
      new OrderedCollection<TE, TK1, TK2, TK3>(
        eval1, eval2, eval3, creation,
        Comparer.Create(comparing1), 
        Comparer.Create<TK2>(), Comparer.Create<TK3>());

    // 3 IComparer, Comparable, IComparer
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3,
      Func<TK1, TK2, TK3, TE> creation,
      IComparer<TK1> comparer1, IComparer<TK3> comparer3)
      where TK2 : IComparable<TK2> =>
      new OrderedCollection<TE, TK1, TK2, TK3>(
        eval1, eval2, eval3, creation,
        comparer1, Comparer.Create<TK2>(), comparer3);

    // 3 Func, Comparable, IComparer
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, 
      Func<TK1, TK2, TK3, TE> creation,
      Func<TK1, TK1, int> comparing1, IComparer<TK3> comparer3)
      where TK2 : IComparable<TK2> =>
      new OrderedCollection<TE, TK1, TK2, TK3>(
        eval1, eval2, eval3, creation,
        Comparer.Create(comparing1), Comparer.Create<TK2>(), comparer3);

    // 3 IComparer, Comparable, Func
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, 
      Func<TK1, TK2, TK3, TE> creation,
      IComparer<TK1> comparer1, Func<TK3, TK3, int> comparing3)
      where TK2 : IComparable<TK2> =>
      new OrderedCollection<TE, TK1, TK2, TK3>(
        eval1, eval2, eval3, creation,
        comparer1, Comparer.Create<TK2>(), Comparer.Create(comparing3));

    // 3 Func, Comparable, Func
    public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(
      Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, 
      Func<TK1, TK2, TK3, TE> creation,
      Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3)
      where TK2 : IComparable<TK2> =>
      new OrderedCollection<TE, TK1, TK2, TK3>(
        eval1, eval2, eval3, creation,
        Comparer.Create(comparing1), 
        Comparer.Create<TK2>(), Comparer.Create(comparing3));
    #endregion
  }
}
