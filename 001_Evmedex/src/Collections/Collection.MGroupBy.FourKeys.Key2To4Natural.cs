/*
 * Overloads of the MGroupBy extension that group a sequence by four keys, each read by its own
 * accessor and paired with its own comparer. Every overload makes one call to
 * GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create, passing source and the four accessors
 * unchanged and four comparers in key order. The overloads differ only in how each comparer is
 * supplied: as an IComparer, as a Func<T, T, int> adapted through Comparer.Create<T>(func), or,
 * for a key type constrained to IComparable, through the no-argument Comparer.Create<T>(). Key 1
 * always comes from the caller, and the regions differ in which of keys 2 to 4 use the no-argument
 * form. None of these methods enumerate source or check their arguments.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Collections {
	public static partial class Collection {
		
		#region GroupBy (4-keys)


		#region Ta


		/// <summary>
		/// Keys 2 and 3 use the no-argument comparer, which is why TK2 and TK3 must implement
		/// IComparable, and the caller gives comparers for keys 1 and 4. For example, when grouping
		/// by (customer, year, month, region) with int year and month, a caller passes only a
		/// customer comparer and a region comparer. The second comparer is typed on TK4, and that
		/// is what separates this overload from the IComparer&lt;TK3&gt; one in the next region.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			IComparer<TK1> comparer1, IComparer<TK4> comparer4)
			where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> {
			// The comparers must follow key order 1, 2, 3, 4. When two key types are the same, the
			// compiler cannot catch a swapped pair, and a comparer would then be paired with the
			// wrong key.
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>(), comparer4);
		}


		/// <summary>
		/// This matches the previous overload except that key 4's comparison arrives as a
		/// Func&lt;TK4, TK4, int&gt;. A lambda argument binds here because a lambda cannot convert
		/// to IComparer&lt;TK4&gt;.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			IComparer<TK1> comparer1, Func<TK4, TK4, int> comparing4)
			where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> {
			// Only comparing4 is adapted by Comparer.Create, and comparer1 reaches Create as
			// given.
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create<TK4>(comparing4));
		}


		/// <summary>
		/// Key 1 is given as a delegate and key 4 as an IComparer, the mirror image of the first
		/// overload.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			Func<TK1, TK1, int> comparing1, IComparer<TK4> comparer4)
			where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(), comparer4);
		}


		/// <summary>
		/// Both caller-supplied comparisons are delegates, and each is adapted by Comparer.Create
		/// before GroupingCollection.Create is called.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			Func<TK1, TK1, int> comparing1, Func<TK4, TK4, int> comparing4)
			where TK2 : IComparable<TK2> where TK3 : IComparable<TK3> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				Comparer.Create<TK1>(comparing1),
				Comparer.Create<TK2>(), Comparer.Create<TK3>(), Comparer.Create<TK4>(comparing4));
		}


		#endregion

		#region T3 c


		/// <summary>
		/// Keys 2 and 4 use the no-argument comparer here, so TK2 and TK4 carry the IComparable
		/// constraint, and the caller supplies comparers for keys 1 and 3.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			IComparer<TK1> comparer1, IComparer<TK3> comparer3)
			where TK2 : IComparable<TK2> where TK4 : IComparable<TK4> {
			// comparer3 goes in the third slot, between the no-argument comparers built for TK2
			// and TK4.
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				comparer1, Comparer.Create<TK2>(), comparer3, Comparer.Create<TK4>());
		}


		/// <summary>
		/// Key 3 is given as a delegate and adapted by Comparer.Create&lt;TK3&gt;(comparing3),
		/// while key 1 stays an IComparer.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			IComparer<TK1> comparer1, Func<TK3, TK3, int> comparing3)
			where TK2 : IComparable<TK2> where TK4 : IComparable<TK4> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>());
		}


		/// <summary>
		/// Key 1 is given as a delegate and key 3 as an IComparer.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			Func<TK1, TK1, int> comparing1, IComparer<TK3> comparer3)
			where TK2 : IComparable<TK2> where TK4 : IComparable<TK4> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), comparer3, Comparer.Create<TK4>());
		}


		/// <summary>
		/// Keys 1 and 3 are both delegates, and keys 2 and 4 use the no-argument form.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3)
			where TK2 : IComparable<TK2> where TK4 : IComparable<TK4> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				Comparer.Create<TK1>(comparing1),
				Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>());
		}


		#endregion

		#region T2 Tb


		/// <summary>
		/// Only key 2 uses the no-argument comparer, so TK2 is the only constrained type. Keys 1, 3
		/// and 4 each take either an IComparer or a delegate, which gives the eight combinations in
		/// this region.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			IComparer<TK1> comparer1, IComparer<TK3> comparer3, IComparer<TK4> comparer4) where TK2 : IComparable<TK2> {
			// comparer1, comparer3 and comparer4 pass through unchanged, and only the TK2 slot is
			// built here.
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				comparer1, Comparer.Create<TK2>(), comparer3, comparer4);
		}


		/// <summary>
		/// Key 4 is given as a delegate, and keys 1 and 3 as IComparer instances.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			IComparer<TK1> comparer1, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4) where TK2 : IComparable<TK2> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				comparer1, Comparer.Create<TK2>(), comparer3, Comparer.Create<TK4>(comparing4));
		}


		/// <summary>
		/// Key 3 is given as a delegate, between IComparer arguments for keys 1 and 4.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			IComparer<TK1> comparer1, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4) where TK2 : IComparable<TK2> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3), comparer4);
		}


		/// <summary>
		/// Keys 3 and 4 are given as delegates, and key 1 as an IComparer.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			IComparer<TK1> comparer1, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4) where TK2 : IComparable<TK2> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				comparer1, Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>(comparing4));
		}


		/// <summary>
		/// Key 1 is given as a delegate, and keys 3 and 4 as IComparer instances.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			Func<TK1, TK1, int> comparing1, IComparer<TK3> comparer3, IComparer<TK4> comparer4) where TK2 : IComparable<TK2> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), comparer3, comparer4);
		}


		/// <summary>
		/// Keys 1 and 4 are given as delegates, and key 3 as an IComparer.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			Func<TK1, TK1, int> comparing1, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4) where TK2 : IComparable<TK2> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), comparer3, Comparer.Create<TK4>(comparing4));
		}


		/// <summary>
		/// Keys 1 and 3 are given as delegates, and key 4 as an IComparer.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4) where TK2 : IComparable<TK2> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3), comparer4);
		}


		/// <summary>
		/// All three caller-supplied comparisons are delegates, so all four slots are filled by
		/// Comparer.Create calls before GroupingCollection.Create runs.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			Func<TK1, TK1, int> comparing1, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4) where TK2 : IComparable<TK2> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(), Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>(comparing4));
		}

		#endregion

		#region Tc Td


		/// <summary>
		/// Keys 3 and 4 use the no-argument comparer, and the caller supplies the two leading keys.
		/// TK1 and TK2 carry no constraint here, so any key type works for them as long as a
		/// comparer is given.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			IComparer<TK1> comparer1, IComparer<TK2> comparer2)
			where TK3 : IComparable<TK3> where TK4 : IComparable<TK4> {
			// Slots three and four are built through the no-argument form that the IComparable
			// constraints on TK3 and TK4 allow.
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				comparer1, comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>());
		}


		/// <summary>
		/// Key 2 is given as a delegate and adapted by Comparer.Create&lt;TK2&gt;(comparing2).
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2)
			where TK3 : IComparable<TK3> where TK4 : IComparable<TK4> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				comparer1, Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>());
		}


		/// <summary>
		/// Key 1 is given as a delegate and key 2 as an IComparer.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2)
			where TK3 : IComparable<TK3> where TK4 : IComparable<TK4> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				Comparer.Create<TK1>(comparing1), comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>());
		}


		/// <summary>
		/// Keys 1 and 2 are both delegates, so every slot comes from a Comparer.Create call.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2)
			where TK3 : IComparable<TK3> where TK4 : IComparable<TK4> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>());
		}


		#endregion

		#region Tc T2


		/// <summary>
		/// Only key 3 uses the no-argument comparer. Keys 1, 2 and 4 are supplied by the caller, in
		/// eight IComparer or delegate combinations across this region.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK4> comparer4) where TK3 : IComparable<TK3> {
			// Key 3's comparer comes from Comparer.Create<TK3>(), and the other three pass through
			// as given.
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				comparer1, comparer2, Comparer.Create<TK3>(), comparer4);
		}


		/// <summary>
		/// Key 4 is given as a delegate, and keys 1 and 2 as IComparer instances.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK4, TK4, int> comparing4) where TK3 : IComparable<TK3> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				comparer1, comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>(comparing4));
		}


		/// <summary>
		/// Key 2 is given as a delegate, and keys 1 and 4 as IComparer instances.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK4> comparer4) where TK3 : IComparable<TK3> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				comparer1, Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(), comparer4);
		}


		/// <summary>
		/// Keys 2 and 4 are given as delegates, and key 1 as an IComparer.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK4, TK4, int> comparing4) where TK3 : IComparable<TK3> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				comparer1, Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>(comparing4));
		}


		/// <summary>
		/// Key 1 is given as a delegate, and keys 2 and 4 as IComparer instances.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK4> comparer4) where TK3 : IComparable<TK3> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				Comparer.Create<TK1>(comparing1), comparer2, Comparer.Create<TK3>(), comparer4);
		}


		/// <summary>
		/// Keys 1 and 4 are given as delegates, and key 2 as an IComparer.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK4, TK4, int> comparing4) where TK3 : IComparable<TK3> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				Comparer.Create<TK1>(comparing1), comparer2, Comparer.Create<TK3>(), Comparer.Create<TK4>(comparing4));
		}


		/// <summary>
		/// Keys 1 and 2 are given as delegates, and key 4 as an IComparer.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK4> comparer4) where TK3 : IComparable<TK3> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(), comparer4);
		}


		/// <summary>
		/// Keys 1, 2 and 4 are all delegates, and only TK3 relies on its IComparable constraint.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK4, TK4, int> comparing4) where TK3 : IComparable<TK3> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(), Comparer.Create<TK4>(comparing4));
		}


		#endregion

		#region T3 T2


		/// <summary>
		/// Only key 4 uses the no-argument comparer. The three leading keys are supplied by the
		/// caller, in eight combinations across this region.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3) where TK4 : IComparable<TK4> {
			// The last slot is the only one built here, and the first three pass through
			// unchanged.
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				comparer1, comparer2, comparer3, Comparer.Create<TK4>());
		}


		/// <summary>
		/// Key 3 is given as a delegate, and keys 1 and 2 as IComparer instances.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3) where TK4 : IComparable<TK4> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				comparer1, comparer2, Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>());
		}


		/// <summary>
		/// Key 2 is given as a delegate, between IComparer arguments for keys 1 and 3.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3) where TK4 : IComparable<TK4> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				comparer1, Comparer.Create<TK2>(comparing2), comparer3, Comparer.Create<TK4>());
		}


		/// <summary>
		/// Keys 2 and 3 are given as delegates, and key 1 as an IComparer.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3) where TK4 : IComparable<TK4> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				comparer1, Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>());
		}


		/// <summary>
		/// Key 1 is given as a delegate, and keys 2 and 3 as IComparer instances.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK3> comparer3) where TK4 : IComparable<TK4> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				Comparer.Create<TK1>(comparing1), comparer2, comparer3, Comparer.Create<TK4>());
		}


		/// <summary>
		/// Keys 1 and 3 are given as delegates, and key 2 as an IComparer.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3) where TK4 : IComparable<TK4> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				Comparer.Create<TK1>(comparing1), comparer2, Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>());
		}


		/// <summary>
		/// Keys 1 and 2 are given as delegates, and key 3 as an IComparer.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3) where TK4 : IComparable<TK4> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2), comparer3, Comparer.Create<TK4>());
		}


		/// <summary>
		/// Keys 1, 2 and 3 are all delegates, and key 4 is handled through its IComparable
		/// constraint.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3) where TK4 : IComparable<TK4> {
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				Comparer.Create<TK1>(comparing1), Comparer.Create<TK2>(comparing2), Comparer.Create<TK3>(comparing3), Comparer.Create<TK4>());
		}


		#endregion

		#region Tc T3


		/// <summary>
		/// This is the only overload here without a type constraint, because the caller passes all
		/// four comparers as IComparer instances. Every other overload in this file reaches the
		/// same Create call after filling some of the slots itself.
		/// </summary>
		public static IAutoMapCollection<IGrouping<TS, TK1, TK2, TK3, TK4>> MGroupBy<TS, TK1, TK2, TK3, TK4>(this IEnumerable<TS> source,
			Func<TS, TK1> accessor1, Func<TS, TK2> accessor2, Func<TS, TK3> accessor3, Func<TS, TK4> accessor4,
			IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4) {
			// Nothing is adapted here, so this call shows the exact argument order Create expects:
			// source, the four accessors, then the four comparers in key order.
			return GroupingCollection<TS, TK1, TK2, TK3, TK4>.Create(source,
				accessor1, accessor2, accessor3, accessor4,
				comparer1, comparer2, comparer3, comparer4);
		}


		#endregion
		#endregion

	}
}
