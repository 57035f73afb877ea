/*
 * Extension methods on any IEnumerable<TS> that set up a keyed mapping from source items of type
 * TS to target items of type TE, matched on one, two or three keys. Each overload only assembles
 * arguments and hands them to the AutoMapCollection Create of the same key count, so all matching
 * and updating happens there. The overloads differ only in how each key's comparer is supplied. A
 * key with no comparer argument must implement IComparable of itself and gets
 * Comparer.Create<TK>(); an IComparer<TK> is passed through unchanged; a Func<TK, TK, int> is
 * wrapped by Comparer.Create. Create always receives the getter pairs in key order, then the
 * updater, then one comparer per key in key order, and source is forwarded without being
 * enumerated here.
 */
using System;
using System.Collections.Generic;

namespace Evmedex.Collections
{
	public static partial class Collection
	{
		/// <summary>
		/// With one key and no comparer argument, TK must implement IComparable&lt;TK&gt;, so int
		/// or string keys bind here. TE appears only as a lambda input and as the updater's result,
		/// so untyped lambdas cannot infer it. Callers therefore type the target lambda's
		/// parameter, as in src.MapTo(s =&gt; s.Id, (Target t) =&gt; t.Id, update), or write all
		/// three type arguments.
		/// </summary>
		public static IAutoMapCollection<TS, TK, TE> MapTo<TS, TK, TE>(this IEnumerable<TS> source, Func<TS, TK> sourceKeyGetter, Func<TE, TK> targetKeyGetter, Func<TS, TE, TE> updater) where TK : IComparable<TK> => AutoMapCollection<TS, TK, TE>.Create(source, sourceKeyGetter, targetKeyGetter, updater, Comparer.Create<TK>());
		/// <summary>
		/// The caller's comparer is forwarded unchanged and no IComparable constraint applies, so
		/// keys without a natural order can be used. The key read from a TS and the key read from a
		/// TE go through this one comparer. For example, StringComparer.OrdinalIgnoreCase makes
		/// "ABC" and "abc" compare as equal.
		/// </summary>
		public static IAutoMapCollection<TS, TK, TE> MapTo<TS, TK, TE>(this IEnumerable<TS> source, Func<TS, TK> sourceKeyGetter, Func<TE, TK> targetKeyGetter, Func<TS, TE, TE> updater, IComparer<TK> comparer) => AutoMapCollection<TS, TK, TE>.Create(source, sourceKeyGetter, targetKeyGetter, updater, comparer);
		/// <summary>
		/// The comparison delegate is wrapped by Comparer.Create(comparing), with TK inferred from
		/// the delegate's type. A lambda cannot convert to IComparer&lt;TK&gt;, so a lambda in this
		/// position selects this overload and a comparer object selects the one above.
		/// </summary>
		public static IAutoMapCollection<TS, TK, TE> MapTo<TS, TK, TE>(this IEnumerable<TS> source, Func<TS, TK> sourceKeyGetter, Func<TE, TK> targetKeyGetter, Func<TS, TE, TE> updater, Func<TK, TK, int> comparing) => AutoMapCollection<TS, TK, TE>.Create(source, sourceKeyGetter, targetKeyGetter, updater, Comparer.Create(comparing));




		/// <summary>
		/// Two-key form with both comparers defaulted, so TK1 and TK2 each need IComparable of
		/// themselves. Matching rows on an int and a string key, with no comparer argument, binds
		/// here.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TE> MapTo<TS, TK1, TK2, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TE, TE> updater) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> => AutoMapCollection<TS, TK1, TK2, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>());
		/// <summary>
		/// Only key 2 gets a caller comparer; key 1 keeps Comparer.Create&lt;TK1&gt;(). When TK1
		/// and TK2 are the same type, one IComparer argument fits both this overload and the
		/// comparer1 one. The call must then be written with comparer2: or comparer1: to choose the
		/// key.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TE> MapTo<TS, TK1, TK2, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TE, TE> updater, IComparer<TK2> comparer2) where TK1 : IComparable<TK1> => AutoMapCollection<TS, TK1, TK2, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, updater, Comparer.Create<TK1>(), comparer2);
		/// <summary>
		/// Key 2's order comes from a delegate wrapped by Comparer.Create&lt;TK2&gt;(comparing2),
		/// while key 1 stays on its default.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TE> MapTo<TS, TK1, TK2, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TE, TE> updater, Func<TK2, TK2, int> comparing2) where TK1 : IComparable<TK1> => AutoMapCollection<TS, TK1, TK2, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(comparing2));
		/// <summary>
		/// The caller's comparer goes to key 1 and key 2 falls back to
		/// Comparer.Create&lt;TK2&gt;(), so only TK2 needs IComparable&lt;TK2&gt;.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TE> MapTo<TS, TK1, TK2, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TE, TE> updater, IComparer<TK1> comparer1) where TK2 : IComparable<TK2> => AutoMapCollection<TS, TK1, TK2, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, updater, comparer1, Comparer.Create<TK2>());
		/// <summary>
		/// Delegate for key 1, default for key 2. With equal key types, a lambda alone fits both
		/// this overload and the comparing2 one, so writing comparing1: or comparing2: picks the
		/// key.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TE> MapTo<TS, TK1, TK2, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1) where TK2 : IComparable<TK2> => AutoMapCollection<TS, TK1, TK2, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, updater, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>());
		/// <summary>
		/// Both comparers come from the caller, so neither key type is constrained. When TK1 and
		/// TK2 are one type, swapping the two arguments still compiles and applies each comparer to
		/// the other key.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TE> MapTo<TS, TK1, TK2, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2) => AutoMapCollection<TS, TK1, TK2, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, updater, comparer1, comparer2);
		/// <summary>
		/// Key 1 uses the given IComparer&lt;TK1&gt; as is, and key 2's delegate is wrapped by
		/// Comparer.Create. The interface-then-delegate order of the last two parameters is all
		/// that separates this overload from the next.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TE> MapTo<TS, TK1, TK2, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2) => AutoMapCollection<TS, TK1, TK2, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, updater, comparer1, Comparer.Create(comparing2));
		/// <summary>
		/// Delegate for key 1 and comparer object for key 2, with no IComparable constraint on
		/// either key.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TE> MapTo<TS, TK1, TK2, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2) => AutoMapCollection<TS, TK1, TK2, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, updater, Comparer.Create(comparing1), comparer2);
		/// <summary>
		/// Each delegate is wrapped separately by Comparer.Create. For instance, comparing1 can be
		/// (a, b) =&gt; b.CompareTo(a), the reverse of int's own comparison, while comparing2 is
		/// string.CompareOrdinal.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TE> MapTo<TS, TK1, TK2, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2) => AutoMapCollection<TS, TK1, TK2, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, updater, Comparer.Create(comparing1), Comparer.Create(comparing2));




		/// <summary>
		/// Three-key form with every comparer defaulted, so all three key types need IComparable of
		/// themselves. Create receives three getter pairs, then the updater, then comparers for
		/// keys 1, 2 and 3.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>());
		/// <summary>
		/// Caller comparer for key 3 only; keys 1 and 2 use Comparer.Create&lt;TK1&gt;() and
		/// Comparer.Create&lt;TK2&gt;().
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, IComparer<TK3> comparer3) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(), comparer3);
		/// <summary>
		/// Key 3 is ordered by a delegate wrapped with Comparer.Create&lt;TK3&gt;(comparing3), and
		/// the first two keys keep their defaults.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, Func<TK3, TK3, int> comparing3) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3));

		/// <summary>
		/// Caller comparer for the middle key only. With three keys of one type, a single IComparer
		/// argument fits this overload, the key-1 one and the key-3 one. The parameter name must
		/// then say which key it is for.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, IComparer<TK2> comparer2) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3> => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>());
		/// <summary>
		/// Delegate for key 2 between two defaulted keys, so the constraints sit on TK1 and TK3
		/// only.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, Func<TK2, TK2, int> comparing2) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3> => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>());
		/// <summary>
		/// Keys 2 and 3 take caller comparers, forwarded in that order, and key 1 defaults.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, IComparer<TK2> comparer2, IComparer<TK3> comparer3) where TK1 : IComparable<TK1> => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(), comparer2, comparer3);
		/// <summary>
		/// Key 2 uses a comparer object and key 3 a wrapped delegate; only TK1 is constrained.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3) where TK1 : IComparable<TK1> => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>(comparing3));
		/// <summary>
		/// Key 2 uses a wrapped delegate and key 3 a comparer object, the reverse of the overload
		/// above.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3) where TK1 : IComparable<TK1> => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(comparing2), comparer3);
		/// <summary>
		/// Keys 2 and 3 both use delegates, each wrapped by its own
		/// Comparer.Create&lt;TK&gt;(comparing) call.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3) where TK1 : IComparable<TK1> => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(comparing3));
		/// <summary>
		/// Caller comparer for key 1 while keys 2 and 3 use their defaults. TK1 may therefore be a
		/// type that is ordered only through the given comparer.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, IComparer<TK1> comparer1) where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>());
		/// <summary>
		/// Key 1's delegate is wrapped by Comparer.Create&lt;TK1&gt;(comparing1), and keys 2 and 3
		/// default.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1) where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>());
		/// <summary>
		/// Keys 1 and 3 come from the caller with key 2 defaulted in the middle. Create receives
		/// comparer1, Comparer.Create&lt;TK2&gt;() and comparer3, in that order.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK3> comparer3) where TK2 : IComparable<TK2> => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, comparer1, Comparer.Create<TK2>(), comparer3);
		/// <summary>
		/// Traced through: comparer1 reaches Create unchanged, key 2 gets
		/// Comparer.Create&lt;TK2&gt;(), and comparing3 is wrapped by Comparer.Create&lt;TK3&gt;
		/// before the call.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, Func<TK3, TK3, int> comparing3) where TK2 : IComparable<TK2> => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3));
		/// <summary>
		/// Key 1 uses a wrapped delegate, key 3 a comparer object, and key 2 its default.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, IComparer<TK3> comparer3) where TK2 : IComparable<TK2> => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), comparer3);
		/// <summary>
		/// Keys 1 and 3 use wrapped delegates and key 2 its default, so only TK2 is constrained.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3) where TK2 : IComparable<TK2> => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3));
		/// <summary>
		/// Keys 1 and 2 use caller comparers and key 3 defaults, so only TK3 needs
		/// IComparable&lt;TK3&gt;.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2) where TK3 : IComparable<TK3> => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, comparer1, comparer2, Comparer.Create<TK3>());
		/// <summary>
		/// Key 1 uses a comparer object and key 2 a wrapped delegate, while key 3 defaults.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2) where TK3 : IComparable<TK3> => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, comparer1, Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>());
		/// <summary>
		/// Key 1 uses a wrapped delegate and key 2 a comparer object, while key 3 defaults.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2) where TK3 : IComparable<TK3> => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(comparing1), comparer2, Comparer.Create<TK3>());
		/// <summary>
		/// Keys 1 and 2 both use wrapped delegates, and key 3 keeps Comparer.Create&lt;TK3&gt;().
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2) where TK3 : IComparable<TK3> => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>());
		/// <summary>
		/// All three comparers come from the caller and reach Create unchanged, so no key type is
		/// constrained.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3) => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, comparer1, comparer2, comparer3);
		/// <summary>
		/// Keys 1 and 2 use comparer objects, and key 3's delegate is wrapped by
		/// Comparer.Create&lt;TK3&gt;(comparing3).
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3) => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, comparer1, comparer2, Comparer.Create<TK3>(comparing3));
		/// <summary>
		/// Keys 1 and 3 use comparer objects, and only the middle delegate is wrapped, by
		/// Comparer.Create&lt;TK2&gt;(comparing2), before the call.
		/// </summary>
		public static IAutoMapCollection<TS, TK1, TK2, TK3, TE> MapTo<TS, TK1, TK2, TK3, TE>(this IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3) => AutoMapCollection<TS, TK1, TK2, TK3, TE>.Create(source, sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, sourceKeyGetter3, targetKeyGetter3, updater, comparer1, Comparer.Create<TK2>(comparing2), comparer3);
	}
}
