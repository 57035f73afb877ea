/*
 * Provides factory extension methods that build key-ordered collections from key-extraction
 * delegates and one comparer per key. MapTo passes a source sequence, four pairs of key getters
 * (one reads a source item, the other a target element), an updater and four comparers straight to
 * AutoMapCollection.Create. The Create overloads build an OrderedCollection from one to three key
 * extractors, a creation delegate that builds an element from its keys, and the comparers. The
 * overloads differ only in how each comparer arrives: an IComparer passed through, a Func<T,T,int>
 * wrapped by Comparer.Create, or Comparer.Create<T>() with no argument for key types constrained
 * to IComparable<T>. None of the methods keeps state, and only ToOrderedList adds items itself.
 */
using System;
using System.Collections.Generic;

namespace Evmedex.Collections
{
    public static partial class Extensions
    {
		/// <summary>
		/// Keys 1 and 2 are taken as IComparer objects and passed on unchanged. Keys 3 and 4 are
		/// comparison delegates, which Comparer.Create wraps into comparers before the factory
		/// call. Each delegate should follow the IComparer.Compare sign rule: negative, zero or
		/// positive. For example, comparing3 = (a, b) =&gt; a.CompareTo(b) on int keys gives -1 for
		/// (2, 5). The updater takes a source item and a target element and returns the TE to use.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
			MapTo<TS, TK1, TK2, TK3, TK4, TE>(
				this IEnumerable<TS> source,
				Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
				Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
				Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
				Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
				Func<TS, TE, TE> updater,
				IComparer<TK1> comparer1,
				IComparer<TK2> comparer2,
				Func<TK3, TK3, int> comparing3,
				Func<TK4, TK4, int> comparing4
			)
			=> AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
				source,
				sourceKeyGetter1, targetKeyGetter1,
				sourceKeyGetter2, targetKeyGetter2,
				sourceKeyGetter3, targetKeyGetter3,
				sourceKeyGetter4, targetKeyGetter4,
				updater,
				comparer1,
				comparer2,
				Comparer.Create(comparing3),
				Comparer.Create(comparing4)
			);
		/// <summary>
		/// Only key 2 is given as a delegate and wrapped with Comparer.Create. Keys 1, 3 and 4 pass
		/// their IComparer through. The key getter pairs and the updater go to
		/// AutoMapCollection.Create in the same order as in every MapTo overload.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
			MapTo<TS, TK1, TK2, TK3, TK4, TE>(
				this IEnumerable<TS> source,
				Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
				Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
				Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
				Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
				Func<TS, TE, TE> updater,
				IComparer<TK1> comparer1,
				Func<TK2, TK2, int> comparing2,
				IComparer<TK3> comparer3,
				IComparer<TK4> comparer4
			)
			=> AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
				source,
				sourceKeyGetter1, targetKeyGetter1,
				sourceKeyGetter2, targetKeyGetter2,
				sourceKeyGetter3, targetKeyGetter3,
				sourceKeyGetter4, targetKeyGetter4,
				updater,
				comparer1,
				Comparer.Create(comparing2),
				comparer3,
				comparer4
			);
		/// <summary>
		/// Keys 2 and 4 are delegates wrapped by Comparer.Create. Keys 1 and 3 are IComparer
		/// objects passed as is. The comparer order always matches key order 1 to 4, so swapping
		/// two comparison arguments changes which key each one sorts.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
			MapTo<TS, TK1, TK2, TK3, TK4, TE>(
				this IEnumerable<TS> source,
				Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
				Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
				Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
				Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
				Func<TS, TE, TE> updater,
				IComparer<TK1> comparer1,
				Func<TK2, TK2, int> comparing2,
				IComparer<TK3> comparer3,
				Func<TK4, TK4, int> comparing4
			)
			=> AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
				source,
				sourceKeyGetter1, targetKeyGetter1,
				sourceKeyGetter2, targetKeyGetter2,
				sourceKeyGetter3, targetKeyGetter3,
				sourceKeyGetter4, targetKeyGetter4,
				updater,
				comparer1,
				Comparer.Create(comparing2),
				comparer3,
				Comparer.Create(comparing4)
			);
		/// <summary>
		/// Keys 2 and 3 arrive as delegates and are wrapped. Keys 1 and 4 keep the comparers the
		/// caller supplied.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
			MapTo<TS, TK1, TK2, TK3, TK4, TE>(
				this IEnumerable<TS> source,
				Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
				Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
				Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
				Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
				Func<TS, TE, TE> updater,
				IComparer<TK1> comparer1,
				Func<TK2, TK2, int> comparing2,
				Func<TK3, TK3, int> comparing3,
				IComparer<TK4> comparer4
			)
			=> AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
				source,
				sourceKeyGetter1, targetKeyGetter1,
				sourceKeyGetter2, targetKeyGetter2,
				sourceKeyGetter3, targetKeyGetter3,
				sourceKeyGetter4, targetKeyGetter4,
				updater,
				comparer1,
				Comparer.Create(comparing2),
				Comparer.Create(comparing3),
				comparer4
			);
		/// <summary>
		/// Only key 1 uses a caller-built IComparer. Keys 2, 3 and 4 are comparison delegates, each
		/// wrapped by its own Comparer.Create call.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
			MapTo<TS, TK1, TK2, TK3, TK4, TE>(
				this IEnumerable<TS> source,
				Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
				Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
				Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
				Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
				Func<TS, TE, TE> updater,
				IComparer<TK1> comparer1,
				Func<TK2, TK2, int> comparing2,
				Func<TK3, TK3, int> comparing3,
				Func<TK4, TK4, int> comparing4
			)
			=> AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
				source,
				sourceKeyGetter1, targetKeyGetter1,
				sourceKeyGetter2, targetKeyGetter2,
				sourceKeyGetter3, targetKeyGetter3,
				sourceKeyGetter4, targetKeyGetter4,
				updater,
				comparer1,
				Comparer.Create(comparing2),
				Comparer.Create(comparing3),
				Comparer.Create(comparing4)
			);
		/// <summary>
		/// Key 1 is a delegate wrapped by Comparer.Create. Keys 2, 3 and 4 use the IComparer
		/// objects given. This mirrors the overload at the top of the list, where only key 1 was an
		/// IComparer.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
			MapTo<TS, TK1, TK2, TK3, TK4, TE>(
				this IEnumerable<TS> source,
				Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
				Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
				Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
				Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
				Func<TS, TE, TE> updater,
				Func<TK1, TK1, int> comparing1,
				IComparer<TK2> comparer2,
				IComparer<TK3> comparer3,
				IComparer<TK4> comparer4
			)
			=> AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
				source,
				sourceKeyGetter1, targetKeyGetter1,
				sourceKeyGetter2, targetKeyGetter2,
				sourceKeyGetter3, targetKeyGetter3,
				sourceKeyGetter4, targetKeyGetter4,
				updater,
				Comparer.Create(comparing1),
				comparer2,
				comparer3,
				comparer4
			);
		/// <summary>
		/// Keys 1 and 4 are delegates and get wrapped. Keys 2 and 3 pass their IComparer through
		/// unchanged.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
			MapTo<TS, TK1, TK2, TK3, TK4, TE>(
				this IEnumerable<TS> source,
				Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
				Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
				Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
				Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
				Func<TS, TE, TE> updater,
				Func<TK1, TK1, int> comparing1,
				IComparer<TK2> comparer2,
				IComparer<TK3> comparer3,
				Func<TK4, TK4, int> comparing4
			)
			=> AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
				source,
				sourceKeyGetter1, targetKeyGetter1,
				sourceKeyGetter2, targetKeyGetter2,
				sourceKeyGetter3, targetKeyGetter3,
				sourceKeyGetter4, targetKeyGetter4,
				updater,
				Comparer.Create(comparing1),
				comparer2,
				comparer3,
				Comparer.Create(comparing4)
			);
		/// <summary>
		/// Keys 1 and 3 are delegates wrapped into comparers. Keys 2 and 4 are IComparer objects.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
			MapTo<TS, TK1, TK2, TK3, TK4, TE>(
				this IEnumerable<TS> source,
				Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
				Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
				Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
				Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
				Func<TS, TE, TE> updater,
				Func<TK1, TK1, int> comparing1,
				IComparer<TK2> comparer2,
				Func<TK3, TK3, int> comparing3,
				IComparer<TK4> comparer4
			)
			=> AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
				source,
				sourceKeyGetter1, targetKeyGetter1,
				sourceKeyGetter2, targetKeyGetter2,
				sourceKeyGetter3, targetKeyGetter3,
				sourceKeyGetter4, targetKeyGetter4,
				updater,
				Comparer.Create(comparing1),
				comparer2,
				Comparer.Create(comparing3),
				comparer4
			);
		/// <summary>
		/// Only key 2 keeps a supplied IComparer. Keys 1, 3 and 4 are delegates, each wrapped by
		/// Comparer.Create.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
			MapTo<TS, TK1, TK2, TK3, TK4, TE>(
				this IEnumerable<TS> source,
				Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
				Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
				Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
				Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
				Func<TS, TE, TE> updater,
				Func<TK1, TK1, int> comparing1,
				IComparer<TK2> comparer2,
				Func<TK3, TK3, int> comparing3,
				Func<TK4, TK4, int> comparing4
			)
			=> AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
				source,
				sourceKeyGetter1, targetKeyGetter1,
				sourceKeyGetter2, targetKeyGetter2,
				sourceKeyGetter3, targetKeyGetter3,
				sourceKeyGetter4, targetKeyGetter4,
				updater,
				Comparer.Create(comparing1),
				comparer2,
				Comparer.Create(comparing3),
				Comparer.Create(comparing4)
			);
		/// <summary>
		/// Keys 1 and 2 are delegates and are wrapped. Keys 3 and 4 are passed as the given
		/// IComparer objects.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
			MapTo<TS, TK1, TK2, TK3, TK4, TE>(
				this IEnumerable<TS> source,
				Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
				Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
				Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
				Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
				Func<TS, TE, TE> updater,
				Func<TK1, TK1, int> comparing1,
				Func<TK2, TK2, int> comparing2,
				IComparer<TK3> comparer3,
				IComparer<TK4> comparer4
			)
			=> AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
				source,
				sourceKeyGetter1, targetKeyGetter1,
				sourceKeyGetter2, targetKeyGetter2,
				sourceKeyGetter3, targetKeyGetter3,
				sourceKeyGetter4, targetKeyGetter4,
				updater,
				Comparer.Create(comparing1),
				Comparer.Create(comparing2),
				comparer3,
				comparer4
			);
		/// <summary>
		/// Key 3 is the only IComparer passed through. Keys 1, 2 and 4 are delegates converted by
		/// Comparer.Create.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
			MapTo<TS, TK1, TK2, TK3, TK4, TE>(
				this IEnumerable<TS> source,
				Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
				Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
				Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
				Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
				Func<TS, TE, TE> updater,
				Func<TK1, TK1, int> comparing1,
				Func<TK2, TK2, int> comparing2,
				IComparer<TK3> comparer3,
				Func<TK4, TK4, int> comparing4
			)
			=> AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
				source,
				sourceKeyGetter1, targetKeyGetter1,
				sourceKeyGetter2, targetKeyGetter2,
				sourceKeyGetter3, targetKeyGetter3,
				sourceKeyGetter4, targetKeyGetter4,
				updater,
				Comparer.Create(comparing1),
				Comparer.Create(comparing2),
				comparer3,
				Comparer.Create(comparing4)
			);
		/// <summary>
		/// Key 4 keeps its IComparer. Keys 1 to 3 are comparison delegates and are wrapped before
		/// the factory call.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
			MapTo<TS, TK1, TK2, TK3, TK4, TE>(
				this IEnumerable<TS> source,
				Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
				Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
				Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
				Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
				Func<TS, TE, TE> updater,
				Func<TK1, TK1, int> comparing1,
				Func<TK2, TK2, int> comparing2,
				Func<TK3, TK3, int> comparing3,
				IComparer<TK4> comparer4
			)
			=> AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
				source,
				sourceKeyGetter1, targetKeyGetter1,
				sourceKeyGetter2, targetKeyGetter2,
				sourceKeyGetter3, targetKeyGetter3,
				sourceKeyGetter4, targetKeyGetter4,
				updater,
				Comparer.Create(comparing1),
				Comparer.Create(comparing2),
				Comparer.Create(comparing3),
				comparer4
			);
		/// <summary>
		/// All four keys are given as comparison delegates, and each is wrapped separately by
		/// Comparer.Create. For example, a lambda such as (x, y) =&gt; string.CompareOrdinal(x, y)
		/// can be passed for string keys without building an IComparer class.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>
			MapTo<TS, TK1, TK2, TK3, TK4, TE>(
				this IEnumerable<TS> source,
				Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1,
				Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2,
				Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3,
				Func<TS, TK4> sourceKeyGetter4, Func<TE, TK4> targetKeyGetter4,
				Func<TS, TE, TE> updater,
				Func<TK1, TK1, int> comparing1,
				Func<TK2, TK2, int> comparing2,
				Func<TK3, TK3, int> comparing3,
				Func<TK4, TK4, int> comparing4
			)
			=> AutoMapCollection<TS, TK1, TK2, TK3, TK4, TE>.Create(
				source,
				sourceKeyGetter1, targetKeyGetter1,
				sourceKeyGetter2, targetKeyGetter2,
				sourceKeyGetter3, targetKeyGetter3,
				sourceKeyGetter4, targetKeyGetter4,
				updater,
				Comparer.Create(comparing1),
				Comparer.Create(comparing2),
				Comparer.Create(comparing3),
				Comparer.Create(comparing4)
			);

		/// <summary>
		/// Builds an empty single-key collection. Here eval reads the key from an element and
		/// creation builds an element from a key. The comparer comes from the argument-less
		/// Comparer.Create&lt;TK&gt;(), which is only offered here because TK is constrained to
		/// IComparable&lt;TK&gt;.
		/// </summary>
		public static ICollection<TE, TK> Create<TE, TK>(Func<TE, TK> eval, Func<TK, TE> creation) where TK : IComparable<TK>
			=> new OrderedCollection<TE, TK>(eval, creation, Comparer.Create<TK>());

		/// <summary>
		/// Uses the caller's IComparer for the key, so TK needs no IComparable constraint. This is
		/// the overload for types with no natural order or when a different order is wanted.
		/// </summary>
		public static ICollection<TE, TK> Create<TE, TK>(Func<TE, TK> eval, Func<TK, TE> creation, IComparer<TK> comparer)
			=> new OrderedCollection<TE, TK>(eval, creation, comparer);

		/// <summary>
		/// Takes the key order as a delegate and wraps it with Comparer.Create. It follows the
		/// usual sign rule: (3, 7) should give a negative value, and equal keys should give zero.
		/// </summary>
		public static ICollection<TE, TK> Create<TE, TK>(Func<TE, TK> eval, Func<TK, TE> creation, Func<TK, TK, Int32> comparing)
			=> new OrderedCollection<TE, TK>(eval, creation, Comparer.Create(comparing));

		/// <summary>
		/// Copies a sequence into a new single-key collection ordered by eval. An empty sequence
		/// yields an empty collection, and a null sequence makes the foreach throw
		/// NullReferenceException.
		/// </summary>
		public static ICollection<TE, TK> ToOrderedList<TE, TK>(this IEnumerable<TE> list, Func<TE, TK> eval) where TK : IComparable<TK>
		{
			// The null-forgiving null! passes no creation delegate, so this collection is built
			// from eval and the default comparer only.
			ICollection<TE, TK> result = Create(eval, null!);
			// Items are added one at a time in enumeration order. What decides their position is
			// the collection's Add with the key eval returns, not the order they arrive in.
			foreach (TE item in list)
				result.Add(item);
			// The collection is returned already filled. Later Add calls on it go through the same
			// eval and comparer.
			return result;
		}

		/// <summary>
		/// Two-key version in which creation builds an element from both keys. Both comparers come
		/// from Comparer.Create&lt;T&gt;() with no argument, so both key types must be IComparable.
		/// </summary>
		public static ICollection<TE, TK1, TK2> Create<TE, TK1, TK2>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TK1, TK2, TE> creation)
			where TK1 : IComparable<TK1> where TK2 : IComparable<TK2>
			=> new OrderedCollection<TE, TK1, TK2>(eval1, eval2, creation, Comparer.Create<TK1>(), Comparer.Create<TK2>());

		/// <summary>
		/// Key 1 uses its natural comparer and key 2 uses the one supplied. If TK1 and TK2 are the
		/// same type, a lone comparer argument also fits the comparer1 overload below. In that
		/// case, name the argument (comparer2:) to pick this one.
		/// </summary>
		public static ICollection<TE, TK1, TK2> Create<TE, TK1, TK2>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TK1, TK2, TE> creation, IComparer<TK2> comparer2)
			where TK1 : IComparable<TK1>
			=> new OrderedCollection<TE, TK1, TK2>(eval1, eval2, creation, Comparer.Create<TK1>(), comparer2);

		/// <summary>
		/// Key 1 uses its natural comparer, while key 2 is ordered by the comparison delegate,
		/// wrapped with Comparer.Create.
		/// </summary>
		public static ICollection<TE, TK1, TK2> Create<TE, TK1, TK2>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TK1, TK2, TE> creation, Func<TK2, TK2, Int32> comparing2)
			where TK1 : IComparable<TK1>
			=> new OrderedCollection<TE, TK1, TK2>(eval1, eval2, creation, Comparer.Create<TK1>(), Comparer.Create(comparing2));

		/// <summary>
		/// Key 1 is ordered by the supplied comparer and key 2 by its natural comparer, which
		/// requires TK2 to be IComparable.
		/// </summary>
		public static ICollection<TE, TK1, TK2> Create<TE, TK1, TK2>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TK1, TK2, TE> creation, IComparer<TK1> comparer1)
			where TK2 : IComparable<TK2>
			=> new OrderedCollection<TE, TK1, TK2>(eval1, eval2, creation, comparer1, Comparer.Create<TK2>());

		/// <summary>
		/// Key 1 is ordered by a wrapped comparison delegate and key 2 by its natural comparer.
		/// </summary>
		public static ICollection<TE, TK1, TK2> Create<TE, TK1, TK2>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TK1, TK2, TE> creation, Func<TK1, TK1, Int32> comparing1)
			where TK2 : IComparable<TK2>
			=> new OrderedCollection<TE, TK1, TK2>(eval1, eval2, creation, Comparer.Create(comparing1), Comparer.Create<TK2>());

		/// <summary>
		/// Both comparers are supplied, so neither key type needs an IComparable constraint. The
		/// two IComparer objects go to OrderedCollection unchanged.
		/// </summary>
		public static ICollection<TE, TK1, TK2> Create<TE, TK1, TK2>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TK1, TK2, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2)
			=> new OrderedCollection<TE, TK1, TK2>(eval1, eval2, creation, comparer1, comparer2);

		/// <summary>
		/// Key 1 uses the given IComparer. Key 2's delegate is wrapped with Comparer.Create, and
		/// neither key type is constrained.
		/// </summary>
		public static ICollection<TE, TK1, TK2> Create<TE, TK1, TK2>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TK1, TK2, TE> creation, IComparer<TK1> comparer1, Func<TK2, TK2, Int32> comparing2)
			=> new OrderedCollection<TE, TK1, TK2>(eval1, eval2, creation, comparer1, Comparer.Create(comparing2));

		/// <summary>
		/// Key 1's delegate is wrapped and key 2 uses the given IComparer, with no constraints on
		/// either key type.
		/// </summary>
		public static ICollection<TE, TK1, TK2> Create<TE, TK1, TK2>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TK1, TK2, TE> creation, Func<TK1, TK1, Int32> comparing1, IComparer<TK2> comparer2)
			=> new OrderedCollection<TE, TK1, TK2>(eval1, eval2, creation, Comparer.Create(comparing1), comparer2);

		/// <summary>
		/// Both keys are ordered by comparison delegates, each wrapped by its own Comparer.Create
		/// call. This is the overload that needs no comparer classes and no IComparable key types.
		/// </summary>
		public static ICollection<TE, TK1, TK2> Create<TE, TK1, TK2>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TK1, TK2, TE> creation, Func<TK1, TK1, Int32> comparing1, Func<TK2, TK2, Int32> comparing2)
			=> new OrderedCollection<TE, TK1, TK2>(eval1, eval2, creation, Comparer.Create(comparing1), Comparer.Create(comparing2));

		/// <summary>
		/// Three-key version in which creation builds an element from all three keys. Every key
		/// uses Comparer.Create&lt;T&gt;() with no argument, so all three key types must be
		/// IComparable.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation)
			where TK1 : IComparable<TK1>
			where TK2 : IComparable<TK2>
			where TK3 : IComparable<TK3>
			=> new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>());

		/// <summary>
		/// Keys 1 and 2 use natural comparers and key 3 uses the supplied IComparer. That is why
		/// only TK1 and TK2 carry the IComparable constraint.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, IComparer<TK3> comparer3)
			where TK1 : IComparable<TK1>
			where TK2 : IComparable<TK2>
			=> new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, Comparer.Create<TK1>(), Comparer.Create<TK2>(), comparer3);

		/// <summary>
		/// Keys 1 and 2 use natural comparers, and key 3 is ordered by a comparison delegate
		/// wrapped with Comparer.Create.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, Func<TK3, TK3, Int32> comparing3)
			where TK1 : IComparable<TK1>
			where TK2 : IComparable<TK2>
			=> new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create(comparing3));

		/// <summary>
		/// Key 2 takes the supplied IComparer, while keys 1 and 3 fall back to their natural
		/// comparers.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, IComparer<TK2> comparer2)
			where TK1 : IComparable<TK1>
			where TK3 : IComparable<TK3>
			=> new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>());

		/// <summary>
		/// Key 2's order comes from a wrapped delegate, while keys 1 and 3 use natural comparers.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, Func<TK2, TK2, Int32> comparing2)
			where TK1 : IComparable<TK1>
			where TK3 : IComparable<TK3>
			=> new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, Comparer.Create<TK1>(), Comparer.Create(comparing2), Comparer.Create<TK3>());

		/// <summary>
		/// Only key 1 relies on its natural comparer. Keys 2 and 3 use the IComparer objects passed
		/// in.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
			where TK1 : IComparable<TK1>
			=> new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, Comparer.Create<TK1>(), comparer2, comparer3);

		/// <summary>
		/// Key 1 is natural, key 2 comes from a wrapped delegate, and key 3 uses the given
		/// IComparer.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, Func<TK2, TK2, Int32> comparing2, IComparer<TK3> comparer3)
			where TK1 : IComparable<TK1>
			=> new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, Comparer.Create<TK1>(), Comparer.Create(comparing2), comparer3);

		/// <summary>
		/// Key 1 is natural, key 2 uses the given IComparer, and key 3 comes from a wrapped
		/// delegate.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, IComparer<TK2> comparer2, Func<TK3, TK3, Int32> comparing3)
			where TK1 : IComparable<TK1>
			=> new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, Comparer.Create<TK1>(), comparer2, Comparer.Create(comparing3));

		/// <summary>
		/// Key 1 is natural, and keys 2 and 3 are both comparison delegates, each wrapped
		/// separately.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, Func<TK2, TK2, Int32> comparing2, Func<TK3, TK3, Int32> comparing3)
			where TK1 : IComparable<TK1>
			=> new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, Comparer.Create<TK1>(), Comparer.Create(comparing2), Comparer.Create(comparing3));

		/// <summary>
		/// Key 1 takes the supplied IComparer, while keys 2 and 3 use natural comparers and so must
		/// be IComparable.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, IComparer<TK1> comparer1)
			where TK2 : IComparable<TK2>
			where TK3 : IComparable<TK3>
			=> new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>());

		/// <summary>
		/// Key 1's comparison delegate is wrapped by Comparer.Create. Keys 2 and 3 use their
		/// natural comparers.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, Func<TK1, TK1, Int32> comparing1)
			where TK2 : IComparable<TK2>
			where TK3 : IComparable<TK3>
			=> new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>());

		/// <summary>
		/// Keys 1 and 3 use the supplied IComparer objects. Only key 2 falls back to its natural
		/// comparer, so only TK2 is constrained.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, IComparer<TK1> comparer1, IComparer<TK3> comparer3)
			where TK2 : IComparable<TK2>
			=> new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, comparer1, Comparer.Create<TK2>(), comparer3);

		/// <summary>
		/// Key 1 comes from a wrapped delegate, key 2 is natural, and key 3 uses the given
		/// IComparer.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, Func<TK1, TK1, Int32> comparing1, IComparer<TK3> comparer3)
			where TK2 : IComparable<TK2>
			=> new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, Comparer.Create(comparing1), Comparer.Create<TK2>(), comparer3);

		/// <summary>
		/// Key 1 uses the given IComparer, key 2 is natural, and key 3's comparison delegate is
		/// wrapped by Comparer.Create.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3> Create<TE, TK1, TK2, TK3>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TK1, TK2, TK3, TE> creation, IComparer<TK1> comparer1, Func<TK3, TK3, Int32> comparing3)
			where TK2 : IComparable<TK2>
			=> new OrderedCollection<TE, TK1, TK2, TK3>(eval1, eval2, eval3, creation, comparer1, Comparer.Create<TK2>(), Comparer.Create(comparing3));
	}
}
