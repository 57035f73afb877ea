/*
 * Extension overloads that sort a sequence by three or four keys. Each key is read from an element
 * by its own accessor and compared by a supplied IComparer, by a supplied comparison delegate, or
 * by Comparer.Create<T>() when no comparer or delegate is given for that key. Every overload wraps
 * any delegates with Comparer.Create, then passes the accessors and one comparer per key, in the
 * same key order, to a Comparer.Create overload that returns one comparer over whole elements. The
 * sequence is then ordered with an identity key selector, so that comparer receives the elements
 * themselves. The generic constraints require IComparable<T> only for key types that fall back to
 * Comparer.Create<T>().
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Collections
{
	public static partial class Collection
	{
		/// <summary>
		/// Key 1 uses the caller's delegate, and keys 2 and 3 use defaults, so only TK2 and TK3 are
		/// constrained. The accessor list and the comparer list are positional: the first comparer
		/// must serve accessor1's key. If the positions were swapped and the types still matched,
		/// the call would compile but compare each key with the wrong rule.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK1, TK1, int> comparing1) where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>()));
		/// <summary>
		/// For keys of types string, int and DateTime, passing StringComparer.OrdinalIgnoreCase as
		/// comparer1 builds Comparer.Create(accessor1, accessor2, accessor3,
		/// StringComparer.OrdinalIgnoreCase, Comparer.Create&lt;int&gt;(), comparer3). In that
		/// call, int is the one key type that needs the IComparable constraint.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK1> comparer1, IComparer<TK3> comparer3) where TK2 : IComparable<TK2> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, comparer1, Comparer.Create<TK2>(), comparer3));
		/// <summary>
		/// This is the same shape as the overload above, except that key 3 is given as a delegate.
		/// Comparer.Create(comparing3) turns the delegate into the IComparer&lt;TK3&gt; that the
		/// composite builder expects.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK1> comparer1, Func<TK3, TK3, int> comparing3) where TK2 : IComparable<TK2> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3)));
		/// <summary>
		/// Key 1 is a delegate and key 3 is a ready comparer. The explicit type argument on
		/// Comparer.Create&lt;TK2&gt;() is required, because no argument exists from which TK2
		/// could be inferred.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK1, TK1, int> comparing1, IComparer<TK3> comparer3) where TK2 : IComparable<TK2> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, Comparer.Create(comparing1), Comparer.Create<TK2>(), comparer3));
		/// <summary>
		/// Both outer keys are delegates and only the middle key falls back to its natural
		/// ordering. This is the only reason TK2 carries the IComparable constraint here.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3) where TK2 : IComparable<TK2> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3)));
		/// <summary>
		/// Keys 1 and 2 take supplied comparers, and key 3 takes Comparer.Create&lt;TK3&gt;(). TK3
		/// therefore needs the IComparable constraint and the first two key types need none.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK1> comparer1, IComparer<TK2> comparer2) where TK3 : IComparable<TK3> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, comparer1, comparer2, Comparer.Create<TK3>()));
		/// <summary>
		/// comparing2 is wrapped as Comparer.Create&lt;TK2&gt;(comparing2). Here the explicit type
		/// argument fixes the wrapper to the second key's type rather than relying on inference
		/// from the delegate.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2) where TK3 : IComparable<TK3> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, comparer1, Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>()));
		/// <summary>
		/// Key 1 is a delegate and key 2 is a comparer object. Key 3's default comparer is built
		/// fresh on each call of this method.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2) where TK3 : IComparable<TK3> => source.OrderBy(x => x,  Comparer.Create(accessor1, accessor2, accessor3, Comparer.Create(comparing1), comparer2, Comparer.Create<TK3>()));
		/// <summary>
		/// Both leading keys arrive as delegates and are each wrapped separately. Only the last key
		/// falls back to the default comparer.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2) where TK3 : IComparable<TK3> => source.OrderBy(x => x,  Comparer.Create(accessor1, accessor2, accessor3, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create<TK3>()));
		/// <summary>
		/// All three keys carry caller-supplied comparers, so no constraint is placed on any key
		/// type. Every IComparer is forwarded unchanged, in key order, to the composite builder.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3) => source.OrderBy(x => x,  Comparer.Create(accessor1, accessor2, accessor3, comparer1, comparer2, comparer3));
		/// <summary>
		/// Keys 1 and 2 are comparer objects and key 3 is a delegate. None of the key types need to
		/// implement IComparable.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3) => source.OrderBy(x => x,  Comparer.Create(accessor1, accessor2, accessor3, comparer1, comparer2, Comparer.Create(comparing3)));
		/// <summary>
		/// Only the middle key is given as a delegate, and it is the only value wrapped before the
		/// composite is built.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3) => source.OrderBy(x => x,  Comparer.Create(accessor1, accessor2, accessor3, comparer1, Comparer.Create(comparing2), comparer3));
		/// <summary>
		/// Key 1 is a comparer object, and keys 2 and 3 are delegates, each wrapped by its own
		/// Comparer.Create call.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3) => source.OrderBy(x => x,  Comparer.Create(accessor1, accessor2, accessor3, comparer1, Comparer.Create(comparing2), Comparer.Create(comparing3)));
		/// <summary>
		/// Only key 1 is given as a delegate; keys 2 and 3 pass through as supplied comparers.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK3> comparer3) => source.OrderBy(x => x,  Comparer.Create(accessor1, accessor2, accessor3, Comparer.Create(comparing1), comparer2, comparer3));
		/// <summary>
		/// The delegates for keys 1 and 3 are wrapped, and the comparer for key 2 is forwarded as
		/// is. The three comparers keep the accessor order 1, 2, 3.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3) => source.OrderBy(x => x,  Comparer.Create(accessor1, accessor2, accessor3, Comparer.Create(comparing1), comparer2, Comparer.Create(comparing3)));
		/// <summary>
		/// The delegates for keys 1 and 2 are wrapped and key 3's comparer is forwarded. Like every
		/// three-key overload without constraints, this one never builds a default comparer.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3) => source.OrderBy(x => x,  Comparer.Create(accessor1, accessor2, accessor3, Comparer.Create(comparing1), Comparer.Create(comparing2), comparer3));
		/// <summary>
		/// Every key is given as a delegate, so all three are wrapped through Comparer.Create. This
		/// overload accepts any key types.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3) => source.OrderBy(x => x,  Comparer.Create(accessor1, accessor2, accessor3, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create(comparing3)));
		/// <summary>
		/// This is the first four-key overload and uses defaults for all four keys. Every key type
		/// must therefore implement IComparable of itself, and the four-accessor Comparer.Create
		/// receives four default comparers.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create<TK4>()));
		/// <summary>
		/// Keys 1 to 3 use defaults and key 4 uses the supplied comparer. The single comparer
		/// parameter lands in the fourth comparer slot, matching accessor4.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK4> comparer4) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>(), comparer4));
		/// <summary>
		/// This matches the previous overload, but key 4's rule arrives as a delegate and is
		/// wrapped before being placed in the fourth slot.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK4, TK4, int> comparing4) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create(comparing4)));
		/// <summary>
		/// The single comparer applies to key 3, not key 4. It goes into the third slot, while key
		/// 4 falls back to Comparer.Create&lt;TK4&gt;(), which is why TK4 is constrained here.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK3> comparer3) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK4 : IComparable<TK4> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create<TK2>(), comparer3, Comparer.Create<TK4>()));
		/// <summary>
		/// Key 3 is a delegate. Keys 1, 2 and 4 use defaults, which matches the three constraints
		/// on TK1, TK2 and TK4.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK3, TK3, int> comparing3) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> where TK4 : IComparable<TK4> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create(comparing3), Comparer.Create<TK4>()));
		/// <summary>
		/// Keys 3 and 4 both take supplied comparers and keys 1 and 2 use defaults. Only TK1 and
		/// TK2 need IComparable.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK3> comparer3, IComparer<TK4> comparer4) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create<TK2>(), comparer3, comparer4));
		/// <summary>
		/// Key 3 is a comparer object and key 4 is a delegate; the delegate alone is wrapped.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create<TK2>(), comparer3, Comparer.Create(comparing4)));
		/// <summary>
		/// Key 3 is a delegate and key 4 is a comparer object. The leading two keys keep their
		/// default comparers.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create(comparing3), comparer4));
		/// <summary>
		/// Both trailing keys are delegates, each wrapped separately, and both leading keys use
		/// defaults.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4) where TK1 : IComparable<TK1> where TK2 : IComparable<TK2> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create<TK2>(), Comparer.Create(comparing3), Comparer.Create(comparing4)));
		/// <summary>
		/// The single comparer serves key 2, and keys 1, 3 and 4 use defaults. Because this
		/// method's shape matches overloads 28, 30 and 47, the position the comparer lands in
		/// follows from the key type named in its parameter, IComparer&lt;TK2&gt;.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK2> comparer2) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4> => source.OrderBy(x => x,  Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>()));
		/// <summary>
		/// Key 2 is a delegate and every other key falls back to Comparer.Create&lt;T&gt;(). All
		/// three remaining key types are therefore constrained.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK2, TK2, int> comparing2) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>()));
		/// <summary>
		/// Keys 2 and 4 take supplied comparers, while keys 1 and 3 use defaults. The constraints
		/// are placed on those two key types accordingly.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK2> comparer2, IComparer<TK4> comparer4) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>(), comparer4));
		/// <summary>
		/// Key 2 is a comparer object and key 4 is a delegate. Key 3 sits between them with its
		/// default comparer, keeping all four slots in accessor order.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK2> comparer2, Func<TK4, TK4, int> comparing4) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), comparer2, Comparer.Create<TK3>(), Comparer.Create(comparing4)));
		/// <summary>
		/// Key 2 is a delegate and key 4 is a comparer object, with defaults for keys 1 and 3.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK2, TK2, int> comparing2, IComparer<TK4> comparer4) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create(comparing2), Comparer.Create<TK3>(), comparer4));
		/// <summary>
		/// Both the second and fourth keys are delegates and are wrapped. Keys 1 and 3 use their
		/// natural comparison.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK2, TK2, int> comparing2, Func<TK4, TK4, int> comparing4) where TK1 : IComparable<TK1> where TK3 : IComparable<TK3> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create(comparing2), Comparer.Create<TK3>(), Comparer.Create(comparing4)));
		/// <summary>
		/// Keys 2 and 3 take supplied comparers, leaving keys 1 and 4 on defaults and constrained.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK2> comparer2, IComparer<TK3> comparer3) where TK1 : IComparable<TK1> where TK4 : IComparable<TK4> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), comparer2, comparer3, Comparer.Create<TK4>()));
		/// <summary>
		/// Key 2 is a comparer object and key 3 is a delegate. Key 4 falls back to its default
		/// comparer.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3) where TK1 : IComparable<TK1> where TK4 : IComparable<TK4> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), comparer2, Comparer.Create(comparing3), Comparer.Create<TK4>()));
		/// <summary>
		/// Key 2 is a delegate and key 3 is a comparer object. The defaults for keys 1 and 4 mirror
		/// the constraints on TK1 and TK4.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3) where TK1 : IComparable<TK1> where TK4 : IComparable<TK4> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create(comparing2), comparer3, Comparer.Create<TK4>()));
		/// <summary>
		/// Both middle keys are delegates, while the first and last keys keep their natural
		/// comparison.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3) where TK1 : IComparable<TK1> where TK4 : IComparable<TK4> => source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), Comparer.Create(comparing2), Comparer.Create(comparing3), Comparer.Create<TK4>()));
		/// <summary>
		/// Only key 1 uses a default comparer, so TK1 is the single constrained key type. The
		/// supplied comparers for keys 2 to 4 are forwarded unchanged.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4) where TK1 : IComparable<TK1> => source.OrderBy(x => x,  Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create<TK1>(), comparer2, comparer3, comparer4));
		/// <summary>
		/// This is the reverse of the previous overload: key 1 takes the supplied comparer, and
		/// keys 2 to 4 use defaults. TK2, TK3 and TK4 must therefore implement IComparable while
		/// TK1 need not.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1) where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> where TK4 : IComparable<TK4> => source.OrderBy(x => x,  Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create<TK4>()));
	}
}
