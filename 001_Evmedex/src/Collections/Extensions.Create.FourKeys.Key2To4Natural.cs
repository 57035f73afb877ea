/*
 * Builds ordered collections of elements that carry four keys. Each overload takes four functions
 * that read keys one to four from an element, plus a function that builds an element from four
 * keys, and one ordering choice per key. It returns a new OrderedCollection typed as the matching
 * five-parameter ICollection. An ordering is one of three kinds: an IComparer forwarded unchanged,
 * a two-argument int delegate wrapped by Comparer.Create, or, for a key type constrained to
 * IComparable of itself, Comparer.Create of that type with no argument. Orderings always reach the
 * constructor in key order after the five functions, and no call keeps state or checks its
 * arguments.
 */
using System;
using System.Collections.Generic;

namespace Evmedex.Collections {
	public static partial class Extensions {
		/// <summary>
		/// Key one is ordered by a delegate, keys two and three by Comparer.Create of their own
		/// types, and key four by the IComparer given. A lambda has no conversion to an interface
		/// type, so passing (a, b) =&gt; ... as the first ordering argument binds only to overloads
		/// whose first ordering parameter is the Func form, such as this one.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, IComparer<TK4> comparer4) where TK2 : IComparable<TK2> where TK3 : IComparable<TK3>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(), comparer4);
		/// <summary>
		/// Both keys one and four take delegates, and each delegate goes through its own
		/// Comparer.Create call before reaching its position. Keys two and three need no argument
		/// because of the where clauses.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK4, TK4, int> comparing4) where TK2 : IComparable<TK2> where TK3 : IComparable<TK3>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create(comparing4));
		/// <summary>
		/// The where clauses here move to TK2 and TK4, so TK3 may be any type. The key types
		/// inferred from eval1 to eval4 decide the binding. Example: with string, int, DateTime and
		/// int keys, an IComparer&lt;string&gt; and an IComparer&lt;DateTime&gt; fit this overload,
		/// because the second ordering parameter is typed for key three. The overload that puts the
		/// second comparer on key two would need an IComparer&lt;int&gt;.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK3> comparer3) where TK2 : IComparable<TK2> where TK4 : IComparable<TK4>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(), comparer3, Comparer.Create<TK4>());
		/// <summary>
		/// Key one's IComparer passes through untouched, and only key three's delegate is wrapped.
		/// Keys two and four get Comparer.Create of their types.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK3, TK3, int> comparing3) where TK2 : IComparable<TK2> where TK4 : IComparable<TK4>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(), Comparer.Create(comparing3), Comparer.Create<TK4>());
		/// <summary>
		/// Trace with int keys two and four: comparing1 becomes Comparer.Create(comparing1) in slot
		/// one, slot two gets Comparer.Create&lt;int&gt;(), comparer3 fills slot three as given,
		/// and slot four gets Comparer.Create&lt;int&gt;().
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, IComparer<TK3> comparer3) where TK2 : IComparable<TK2> where TK4 : IComparable<TK4>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), Comparer.Create<TK2>(), comparer3, Comparer.Create<TK4>());
		/// <summary>
		/// Both orderings are delegates for keys one and three, and each is wrapped by its own
		/// Comparer.Create. Keys two and four fall back to their IComparable types.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3) where TK2 : IComparable<TK2> where TK4 : IComparable<TK4>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create(comparing3), Comparer.Create<TK4>());
		/// <summary>
		/// Only TK2 is constrained in this group, so the caller orders keys one, three and four,
		/// and those three types need not implement anything. Here all three are IComparer
		/// instances forwarded as given, and only slot two is built.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK3> comparer3, IComparer<TK4> comparer4) where TK2 : IComparable<TK2>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(), comparer3, comparer4);
		/// <summary>
		/// Keys one and three keep the comparers given, and key four's delegate is wrapped. The
		/// third ordering argument therefore chooses between this overload and the one above.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4) where TK2 : IComparable<TK2>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(), comparer3, Comparer.Create(comparing4));
		/// <summary>
		/// Key three alone is a delegate. Slots one and four receive the passed IComparer objects,
		/// and slot two is built from TK2.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4) where TK2 : IComparable<TK2>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(), Comparer.Create(comparing3), comparer4);
		/// <summary>
		/// Key one's comparer is forwarded, while the delegates for keys three and four are wrapped
		/// separately in that order.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4) where TK2 : IComparable<TK2>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create<TK2>(), Comparer.Create(comparing3), Comparer.Create(comparing4));
		/// <summary>
		/// Only key one comes as a delegate. The comparers for keys three and four pass straight
		/// through to slots three and four.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, IComparer<TK3> comparer3, IComparer<TK4> comparer4) where TK2 : IComparable<TK2>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), Comparer.Create<TK2>(), comparer3, comparer4);
		/// <summary>
		/// Delegates for keys one and four are wrapped, and key three's IComparer is forwarded.
		/// Slot two is again built from TK2 with no argument.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4) where TK2 : IComparable<TK2>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), Comparer.Create<TK2>(), comparer3, Comparer.Create(comparing4));
		/// <summary>
		/// Keys one and three are delegates wrapped by Comparer.Create. Key four's IComparer is
		/// forwarded, so three ordering arguments fill three of the four slots.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4) where TK2 : IComparable<TK2>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create(comparing3), comparer4);
		/// <summary>
		/// Every caller-supplied ordering in this overload is a delegate, for keys one, three and
		/// four. Only key two relies on its type's own comparison.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4) where TK2 : IComparable<TK2>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), Comparer.Create<TK2>(), Comparer.Create(comparing3), Comparer.Create(comparing4));
		/// <summary>
		/// From here the where clauses cover TK3 and TK4, so the second ordering argument fills key
		/// two rather than key three. Two comparers passed for string and int keys bind here only
		/// if eval2 yields an int.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2) where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>());
		/// <summary>
		/// Key one's comparer is forwarded and key two's delegate is wrapped. Slots three and four
		/// are built from their IComparable types.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2) where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>());
		/// <summary>
		/// Key one's delegate is wrapped, key two's comparer passes through, and keys three and
		/// four use Comparer.Create of their types.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2) where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>());
		/// <summary>
		/// Two delegates cover keys one and two. With the two constrained keys, every slot ends up
		/// built by some Comparer.Create call.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2) where TK3 : IComparable<TK3> where TK4 : IComparable<TK4>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>());
		/// <summary>
		/// Only TK3 is constrained here, so keys one, two and four must each be given an ordering.
		/// All three are IComparer objects forwarded unchanged into slots one, two and four.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK4> comparer4) where TK3 : IComparable<TK3>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, comparer2, Comparer.Create<TK3>(), comparer4);
		/// <summary>
		/// Slots one and two get the comparers as given, and slot four gets
		/// Comparer.Create(comparing4). Slot three stays on TK3's natural order.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK4, TK4, int> comparing4) where TK3 : IComparable<TK3>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, comparer2, Comparer.Create<TK3>(), Comparer.Create(comparing4));
		/// <summary>
		/// Key two is the only delegate in this overload, and it is wrapped before slot two. The
		/// comparers for keys one and four are forwarded.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK4> comparer4) where TK3 : IComparable<TK3>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create(comparing2), Comparer.Create<TK3>(), comparer4);
		/// <summary>
		/// Key one's comparer is forwarded, and the delegates for keys two and four are each
		/// wrapped. Key three needs no argument.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK4, TK4, int> comparing4) where TK3 : IComparable<TK3>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create(comparing2), Comparer.Create<TK3>(), Comparer.Create(comparing4));
		/// <summary>
		/// Key one's delegate is wrapped, while the comparers for keys two and four pass through.
		/// Slot three is built from TK3.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK4> comparer4) where TK3 : IComparable<TK3>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), comparer2, Comparer.Create<TK3>(), comparer4);
		/// <summary>
		/// Keys one and four come as delegates and key two as an IComparer. The positions in the
		/// argument list match slots one, two and four in order.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK4, TK4, int> comparing4) where TK3 : IComparable<TK3>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), comparer2, Comparer.Create<TK3>(), Comparer.Create(comparing4));
		/// <summary>
		/// Delegates for keys one and two are wrapped, and key four's comparer is forwarded
		/// unchanged.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK4> comparer4) where TK3 : IComparable<TK3>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create<TK3>(), comparer4);
		/// <summary>
		/// All three orderings in this overload are delegates, for keys one, two and four. Only key
		/// three uses the comparer built from its type.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK4, TK4, int> comparing4) where TK3 : IComparable<TK3>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create<TK3>(), Comparer.Create(comparing4));
		/// <summary>
		/// Only TK4 is constrained in this group, so the three ordering arguments map to keys one,
		/// two and three, and slot four is built from TK4. Here all three are IComparer instances
		/// passed through as given.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3) where TK4 : IComparable<TK4>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, comparer2, comparer3, Comparer.Create<TK4>());
		/// <summary>
		/// Keys one and two keep their comparers, and key three's delegate is wrapped. The last
		/// argument's form decides between this overload and the one above.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3) where TK4 : IComparable<TK4>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, comparer2, Comparer.Create(comparing3), Comparer.Create<TK4>());
		/// <summary>
		/// Key two alone is a delegate. Keys one and three are forwarded, and key four falls back
		/// to TK4.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3) where TK4 : IComparable<TK4>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create(comparing2), comparer3, Comparer.Create<TK4>());
		/// <summary>
		/// Key one's comparer is forwarded, and the delegates for keys two and three are wrapped
		/// separately.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3) where TK4 : IComparable<TK4>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create(comparing2), Comparer.Create(comparing3), Comparer.Create<TK4>());
		/// <summary>
		/// Key one's delegate is wrapped, and the comparers for keys two and three pass through to
		/// their slots.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK3> comparer3) where TK4 : IComparable<TK4>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), comparer2, comparer3, Comparer.Create<TK4>());
		/// <summary>
		/// Delegates for keys one and three are wrapped, and key two's comparer is forwarded. Slot
		/// four is built from TK4.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3) where TK4 : IComparable<TK4>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), comparer2, Comparer.Create(comparing3), Comparer.Create<TK4>());
		/// <summary>
		/// Keys one and two take delegates and key three takes an IComparer. No argument is checked
		/// before it is forwarded.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3) where TK4 : IComparable<TK4>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), Comparer.Create(comparing2), comparer3, Comparer.Create<TK4>());
		/// <summary>
		/// Three delegates order keys one to three, each wrapped by its own Comparer.Create call.
		/// Key four uses its IComparable type.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3) where TK4 : IComparable<TK4>
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create(comparing3), Comparer.Create<TK4>());
		/// <summary>
		/// With no where clause, any four key types are accepted, because every slot gets a
		/// caller-supplied comparer. The four objects go to the constructor exactly as passed, with
		/// no wrapping.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, comparer2, comparer3, comparer4);
		/// <summary>
		/// Keys one to three are forwarded as given, and only key four's delegate passes through
		/// Comparer.Create.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, comparer2, comparer3, Comparer.Create(comparing4));
		/// <summary>
		/// Key three's delegate is wrapped, while the comparers for keys one, two and four reach
		/// their slots unchanged.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, comparer2, Comparer.Create(comparing3), comparer4);
		/// <summary>
		/// The first two orderings are forwarded, and the delegates for keys three and four are
		/// wrapped in that order.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, comparer2, Comparer.Create(comparing3), Comparer.Create(comparing4));
		/// <summary>
		/// Key two's delegate is the only one wrapped. The IComparer arguments for keys one, three
		/// and four are forwarded as given, and slot order still runs from key one to key four.
		/// </summary>
		public static ICollection<TE, TK1, TK2, TK3, TK4> Create<TE, TK1, TK2, TK3, TK4>(Func<TE, TK1> eval1, Func<TE, TK2> eval2, Func<TE, TK3> eval3, Func<TE, TK4> eval4, Func<TK1, TK2, TK3, TK4, TE> creation, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
			=> new OrderedCollection<TE, TK1, TK2, TK3, TK4>(eval1, eval2, eval3, eval4, creation, comparer1, Comparer.Create(comparing2), comparer3, comparer4);
	}
}
