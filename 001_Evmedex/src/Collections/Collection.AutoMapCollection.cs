/*
 * Helpers for ordering sequences by four keys, taking the Cartesian product of a sequence of
 * sequences, and projecting keys into set types, plus private collections that map source records
 * onto target items kept sorted by one, two or three keys. The OrderBy overloads differ only in
 * whether each key's ordering is given as an IComparer or a comparison delegate. Each delegate is
 * wrapped by Comparer.Create, and the combined comparer is handed to Enumerable.OrderBy. In the
 * mapping collections, Add derives keys from a source and binary-searches the sorted list, then
 * the updater either refreshes the matching item or builds a new one that is inserted at the
 * search position. The shared base class tracks where each inserted item currently sits, so
 * ToSequence can return items in first-insertion order rather than key order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Collections {
	public static partial class Collection {
		/// <summary>
		/// Every OrderBy overload sorts whole elements: the identity key selector x =&gt; x is
		/// paired with one comparer that Comparer.Create builds from all four accessors and
		/// orderings. Here the fourth key gets Comparer.Create&lt;TK4&gt;() with no argument, which
		/// is why TK4 must implement IComparable&lt;TK4&gt;. As with Enumerable.OrderBy, nothing is
		/// sorted until the result is enumerated.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3) where TK4 : IComparable<TK4>
			=> source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create(comparing2), comparer3, Comparer.Create<TK4>()));

		/// <summary>
		/// Same as the overload above, but the third key's ordering is a comparison delegate
		/// wrapped by Comparer.Create instead of an IComparer.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3) where TK4 : IComparable<TK4>
			=> source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create(comparing3), Comparer.Create<TK4>()));

		/// <summary>
		/// All four orderings are IComparer instances and pass through unwrapped. The other
		/// four-ordering overloads cover every mix of IComparer and delegate across the four
		/// positions, and each wraps its delegates with Comparer.Create before building the
		/// combined comparer.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
			=> source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, comparer2, comparer3, comparer4));

		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
			=> source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, comparer2, comparer3, Comparer.Create(comparing4)));
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
			=> source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, comparer2, Comparer.Create(comparing3), comparer4));
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
			=> source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, comparer2, Comparer.Create(comparing3), Comparer.Create(comparing4)));

		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
			=> source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create(comparing2), comparer3, comparer4));
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
			=> source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create(comparing2), comparer3, Comparer.Create(comparing4)));
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
			=> source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create(comparing2), Comparer.Create(comparing3), comparer4));
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, IComparer<TK1> comparer1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
			=> source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, comparer1, Comparer.Create(comparing2), Comparer.Create(comparing3), Comparer.Create(comparing4)));

		/// <summary>
		/// From here the first key's ordering is a delegate, and the same pattern repeats over
		/// positions two to four.
		/// </summary>
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
			=> source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), comparer2, comparer3, comparer4));
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
			=> source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), comparer2, comparer3, Comparer.Create(comparing4)));
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
			=> source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), comparer2, Comparer.Create(comparing3), comparer4));
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, IComparer<TK2> comparer2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
			=> source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), comparer2, Comparer.Create(comparing3), Comparer.Create(comparing4)));

		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
			=> source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create(comparing2), comparer3, comparer4));
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, IComparer<TK3> comparer3, Func<TK4, TK4, int> comparing4)
			=> source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create(comparing2), comparer3, Comparer.Create(comparing4)));
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, IComparer<TK4> comparer4)
			=> source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create(comparing3), comparer4));
		public static IEnumerable<TE> OrderBy<TE, TK1, TK2, TK3, TK4>(this IEnumerable<TE> source, Func<TE, TK1> accessor1, Func<TE, TK2> accessor2, Func<TE, TK3> accessor3, Func<TE, TK4> accessor4, Func<TK1, TK1, int> comparing1, Func<TK2, TK2, int> comparing2, Func<TK3, TK3, int> comparing3, Func<TK4, TK4, int> comparing4)
			=> source.OrderBy(x => x, Comparer.Create(accessor1, accessor2, accessor3, accessor4, Comparer.Create(comparing1), Comparer.Create(comparing2), Comparer.Create(comparing3), Comparer.Create(comparing4)));

		/// <summary>
		/// Wraps one value in a lazy single-element sequence; Permute seeds each combination with
		/// one element of the first input this way.
		/// </summary>
		private static IEnumerable<T> MakeEnumerable<T>(T obj) { yield return obj; }
		/// <summary>
		/// Lazily yields all of src and then obj. src is re-enumerated every time the result is, so
		/// Permute can extend each prefix without building arrays.
		/// </summary>
		private static IEnumerable<T> Append<T>(this IEnumerable<T> src, T obj) {
			foreach(T x in src) yield return x;
			yield return obj;
		}
		/// <summary>
		/// Extends the running product by one dimension. On the first call collector is null, so
		/// every element of src becomes its own one-element combination. On later calls every
		/// existing combination is paired with every element of src, with the earlier combinations
		/// varying slowest. Example: collector {[1],[2]} and src {3,4} give
		/// {[1,3],[1,4],[2,3],[2,4]}. Nothing is evaluated here; collector becomes a deferred query
		/// that captures src.
		/// </summary>
		private static void Permute<TM>(IEnumerable<TM> src, ref IEnumerable<IEnumerable<TM>> collector) {
			if(collector == null) collector = src.Select(x => MakeEnumerable(x));
			else collector = collector.SelectMany(l => src.Select(x => l.Append(x)));
		}
		/// <summary>
		/// Produces the Cartesian product of the inner sequences, taking one element from each in
		/// order. TM cannot be inferred from the arguments, so callers name both type parameters.
		/// An empty outer sequence leaves temp null and yields an empty result. An empty inner
		/// sequence makes SelectMany produce no combinations, so the result is empty too.
		/// </summary>
		public static IEnumerable<TM[]> Permute<T, TM>(this IEnumerable<T> src) where T : IEnumerable<TM> {
			IEnumerable<IEnumerable<TM>> temp = null;
			foreach(T e in src) Permute(e, ref temp);
			// The query is still deferred: when the result is read, each inner sequence is
			// enumerated once per prefix, and ToArray materializes each combination as it is
			// produced.
			return temp?.Select(x => x.ToArray()) ?? Enumerable.Empty<TM[]>();
		}

		/// <summary>
		/// Each ToSet overload projects src through keyGetter and passes the resulting key sequence
		/// to the matching set constructor.
		/// </summary>
		public static IntegerSet ToSet<S>(this IEnumerable<S> src, Func<S, int> keyGetter)			=> new IntegerSet(src.Select(keyGetter));
		public static LongSet ToSet<S>(this IEnumerable<S> src, Func<S, long> keyGetter)			=> new LongSet(src.Select(keyGetter));
		/// <summary>
		/// ignoreCase defaults to true and is forwarded unchanged to StringSet.
		/// </summary>
		public static StringSet ToSet<S>(this IEnumerable<S> src, Func<S, string> keyGetter, bool ignoreCase = true)	=> new StringSet(src.Select(keyGetter), ignoreCase);
		public static DateTimeSet ToSet<S>(this IEnumerable<S> src, Func<S, DateTime> keyGetter)	=> new DateTimeSet(src.Select(keyGetter));
		/// <summary>
		/// General overload for any key type implementing IComparable&lt;T&gt;; it builds a
		/// Set&lt;T&gt; from the projected keys.
		/// </summary>
		public static Set<T> ToSet<S, T>(this IEnumerable<S> src, Func<S, T> keyGetter) where T : IComparable<T> => new Set<T>(src.Select(keyGetter));

		/// <summary>
		/// Storage shared by the keyed mapping collections. _List holds the items in the key order
		/// that the subclasses' Find and Insert maintain, and _Indices records insertion order.
		/// </summary>
		private abstract class AutoMapCollection<TE> : IAutoMapCollection<TE> {
			private readonly List<TE> _List = new List<TE>();
			/// <summary>
			/// _Indices[k] is the current position in _List of the k-th item inserted. Each Insert
			/// adds one entry to both lists, so they always have the same length.
			/// </summary>
			private readonly List<int> _Indices = new List<int>();
			/// <summary>
			/// Inserting at index pushes every item at or after index one slot right in _List.
			/// Every recorded position &gt;= index is therefore bumped before the new position is
			/// appended. Example: list [A] with indices [0]; inserting B at 0 gives list [B,A] and
			/// indices [1,0]. The loop makes each insert linear in Count.
			/// </summary>
			protected void Insert(int index, TE item) {
				for(int i = 0; i < this._Indices.Count; i++) if(this._Indices[i] >= index) this._Indices[i]++;
				this._Indices.Add(index);
				this._List.Insert(index, item);
			}

			/// <summary>
			/// The setter replaces an item in place without touching _Indices, so an updated item
			/// keeps its insertion slot. The replacement needs the same key, because Find relies on
			/// _List staying sorted.
			/// </summary>
			protected TE this[int index] {
				get => this._List[index];
				set => this._List[index] = value;
			}

			public int Count => _List.Count;

			/// <summary>
			/// Enumeration walks _List directly, so it yields items in key order, not insertion
			/// order.
			/// </summary>
			public IEnumerator<TE> GetEnumerator() => _List.GetEnumerator();

			IEnumerator IEnumerable.GetEnumerator() => ((IEnumerable)_List).GetEnumerator();

			/// <summary>
			/// Returns a new array in insertion order by reading each recorded position. Continuing
			/// the example above, indices [1,0] over [B,A] give [A,B].
			/// </summary>
			public TE[] ToSequence() {
				TE[] result = new TE[this.Count];
				for(int i = 0; i < this._List.Count; i++) result[i] = this._List[this._Indices[i]];
				return result;
			}
		}

		/// <summary>
		/// Maps source records onto target items sorted by a single key. A source and a target
		/// match when _Comparer reports their keys equal, and a match is updated rather than
		/// duplicated, so Add keeps at most one target per key.
		/// </summary>
		private sealed class AutoMapCollection<TS, TK, TE> : AutoMapCollection<TE>, IAutoMapCollection<TS, TK, TE> {
			private readonly Func<TS, TK> _SourceKeyGetter;
			private readonly Func<TE, TK> _TargetKeyGetter;
			private readonly Func<TS, TE, TE> _Updater;
			private readonly IComparer<TK> _Comparer;

			/// <summary>
			/// comparer is stored as given and Find calls it directly, so it must be non-null once
			/// the collection holds an item.
			/// </summary>
			private AutoMapCollection(Func<TS, TK> sourceKeyGetter, Func<TE, TK> targetKeyGetter, Func<TS, TE, TE> updater, IComparer<TK> comparer = null) {
				this._SourceKeyGetter = sourceKeyGetter;
				this._TargetKeyGetter = targetKeyGetter;
				this._Updater = updater;
				this._Comparer = comparer;
			}

			/// <summary>
			/// Binary search over target keys in ascending comparer order. On a hit, index is the
			/// matching position. On a miss, index is begin, the first position whose key sorts
			/// after key, which is where Insert keeps the list sorted. Example: keys [10,20,30]
			/// searching 25: pos 1 (20&lt;25) sets begin 2, pos 2 (30&gt;25) sets end 1, the loop
			/// ends, and index is 2.
			/// </summary>
			private bool Find(TK key, out int index) {
				int begin = 0;
				int end = this.Count - 1;
				while(begin <= end) {
					int pos = (begin + end) >> 1;
					// The stored key is the left operand, so a negative result means the item
					// sorts before key and the search moves right.
					int cmp = this._Comparer.Compare(this._TargetKeyGetter(this[pos]), key);
					if(cmp == 0) {
						index = pos;
						return true;
					}
					else if(cmp < 0) begin = pos + 1;
					else end = pos - 1;
				}
				index = begin;
				return false;
			}
			/// <summary>
			/// The updater decides what happens to a source. Given the matched item, it returns the
			/// refreshed target; given default, it returns a new target. A null result leaves the
			/// collection unchanged, keeping the existing item or inserting nothing, and null is
			/// returned to the caller. Sources with duplicate keys therefore fold into one target
			/// through repeated updater calls.
			/// </summary>
			public TE Add(TS source) {
				TK key = this._SourceKeyGetter(source);
				if(this.Find(key, out int index)) {
					TE updated = this._Updater(source, this[index]);
					if(updated != null) this[index] = updated;
					return updated;
				}
				else {
					// index from the failed search is the sorted insertion point for the new
					// target.
					TE target = this._Updater(source, default);
					if(target != null) this.Insert(index, target);
					return target;
				}
			}

			/// <summary>
			/// Sources are added one at a time, each with a fresh search. Their order affects only
			/// the insertion order seen by ToSequence and the sequence of updater calls.
			/// </summary>
			public void AddRange(IEnumerable<TS> sources) {
				foreach(TS source in sources) this.Add(source);
			}

			/// <summary>
			/// The constructor is private, so this is the way to obtain an instance; the initial
			/// sources are added before the collection is returned.
			/// </summary>
			public static IAutoMapCollection<TS, TK, TE> Create(IEnumerable<TS> source, Func<TS, TK> sourceKeyGetter, Func<TE, TK> targetKeyGetter, Func<TS, TE, TE> updater, IComparer<TK> comparer) {
				AutoMapCollection<TS, TK, TE> collection = new AutoMapCollection<TS, TK, TE>(sourceKeyGetter, targetKeyGetter, updater, comparer);
				collection.AddRange(source);
				return collection;
			}
		}

		/// <summary>
		/// Two-key variant: targets are ordered by the first key with ties broken by the second,
		/// and a match needs both keys equal.
		/// </summary>
		private sealed class AutoMapCollection<TS, TK1, TK2, TE> : AutoMapCollection<TE>, IAutoMapCollection<TS, TK1, TK2, TE> {
			private readonly Func<TS, TK1> _SourceKeyGetter1;
			private readonly Func<TE, TK1> _TargetKeyGetter1;
			private readonly Func<TS, TK2> _SourceKeyGetter2;
			private readonly Func<TE, TK2> _TargetKeyGetter2;
			private readonly Func<TS, TE, TE> _Updater;
			private readonly IComparer<TK1> _Comparer1;
			private readonly IComparer<TK2> _Comparer2;

			private AutoMapCollection(Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2) {
				this._SourceKeyGetter1 = sourceKeyGetter1;
				this._TargetKeyGetter1 = targetKeyGetter1;
				this._SourceKeyGetter2 = sourceKeyGetter2;
				this._TargetKeyGetter2 = targetKeyGetter2;
				this._Updater = updater;
				this._Comparer1 = comparer1;
				this._Comparer2 = comparer2;
			}

			/// <summary>
			/// Compares the item at index lexicographically against the key pair, reading the
			/// second key only when the first compares equal. Example: item (A,5) against (A,7)
			/// returns the second comparer's negative result, so the item sorts first.
			/// </summary>
			private int Compare(int index, TK1 key1, TK2 key2) {
				TE item = this[index];
				int cmp1 = this._Comparer1.Compare(this._TargetKeyGetter1(item), key1);
				if(cmp1 == 0) {
					int cmp2 = this._Comparer2.Compare(this._TargetKeyGetter2(item), key2);
					return cmp2;
				}
				else return cmp1;
			}

			/// <summary>
			/// Same binary search as the single-key variant, with Compare supplying the ordering; a
			/// miss returns the insertion point that keeps pair order.
			/// </summary>
			private bool Find(TK1 key1, TK2 key2, out int index) {
				int begin = 0;
				int end = this.Count - 1;
				while(begin <= end) {
					int pos = (begin + end) >> 1;
					int cmp = this.Compare(pos, key1, key2);
					if(cmp == 0) {
						index = pos;
						return true;
					}
					else if(cmp < 0) begin = pos + 1;
					else end = pos - 1;
				}
				index = begin;
				return false;
			}
			/// <summary>
			/// Reads both keys from the source, then follows the single-key Add: the updater
			/// refreshes the match or supplies a new item, and a null result changes nothing.
			/// </summary>
			public TE Add(TS source) {
				TK1 key1 = this._SourceKeyGetter1(source);
				TK2 key2 = this._SourceKeyGetter2(source);
				if(this.Find(key1, key2, out int index)) {
					TE updated = this._Updater(source, this[index]);
					if(updated != null) this[index] = updated;
					return updated;
				}
				else {
					TE target = this._Updater(source, default);
					if(target != null) this.Insert(index, target);
					return target;
				}
			}

			public void AddRange(IEnumerable<TS> sources) {
				foreach(TS source in sources) this.Add(source);
			}

			/// <summary>
			/// comparer1 and comparer2 are called by Compare without null checks.
			/// </summary>
			public static IAutoMapCollection<TS, TK1, TK2, TE> Create(IEnumerable<TS> source, Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2) {
				AutoMapCollection<TS, TK1, TK2, TE> collection = new AutoMapCollection<TS, TK1, TK2, TE>(sourceKeyGetter1, targetKeyGetter1, sourceKeyGetter2, targetKeyGetter2, updater, comparer1, comparer2);
				collection.AddRange(source);
				return collection;
			}
		}

		private sealed partial class AutoMapCollection<TS, TK1, TK2, TK3, TE> : AutoMapCollection<TE>, IAutoMapCollection<TS, TK1, TK2, TK3, TE> {
			/// <summary>
			/// Three-key variant ordered by key1, then key2, then key3. The fields mirror the
			/// two-key class, with a third getter pair and comparer.
			/// </summary>
			private readonly Func<TS, TK1> _SourceKeyGetter1;
			private readonly Func<TE, TK1> _TargetKeyGetter1;
			private readonly Func<TS, TK2> _SourceKeyGetter2;
			private readonly Func<TE, TK2> _TargetKeyGetter2;
			private readonly Func<TS, TK3> _SourceKeyGetter3;
			private readonly Func<TE, TK3> _TargetKeyGetter3;
			private readonly Func<TS, TE, TE> _Updater;
			private readonly IComparer<TK1> _Comparer1;
			private readonly IComparer<TK2> _Comparer2;
			private readonly IComparer<TK3> _Comparer3;

			private AutoMapCollection(Func<TS, TK1> sourceKeyGetter1, Func<TE, TK1> targetKeyGetter1, Func<TS, TK2> sourceKeyGetter2, Func<TE, TK2> targetKeyGetter2, Func<TS, TK3> sourceKeyGetter3, Func<TE, TK3> targetKeyGetter3, Func<TS, TE, TE> updater, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3) {
				this._SourceKeyGetter1 = sourceKeyGetter1;
				this._TargetKeyGetter1 = targetKeyGetter1;
				this._SourceKeyGetter2 = sourceKeyGetter2;
				this._TargetKeyGetter2 = targetKeyGetter2;
				this._SourceKeyGetter3 = sourceKeyGetter3;
				this._TargetKeyGetter3 = targetKeyGetter3;
				this._Updater = updater;
				this._Comparer1 = comparer1;
				this._Comparer2 = comparer2;
				this._Comparer3 = comparer3;
			}

			/// <summary>
			/// Returns the result of the first comparer that reports a difference; key3 decides
			/// only when key1 and key2 both compare equal.
			/// </summary>
			private int Compare(int index, TK1 key1, TK2 key2, TK3 key3) {
				TE item = this[index];
				int cmp1 = this._Comparer1.Compare(this._TargetKeyGetter1(item), key1);
				if(cmp1 == 0) {
					int cmp2 = this._Comparer2.Compare(this._TargetKeyGetter2(item), key2);
					if(cmp2 == 0) {
						int cmp3 = this._Comparer3.Compare(this._TargetKeyGetter3(item), key3);
						return cmp3;
					}
					else return cmp2;
				}
				else return cmp1;
			}

			/// <summary>
			/// Same search as the other variants; on a miss, begin is the insertion point for the
			/// key triple.
			/// </summary>
			private bool Find(TK1 key1, TK2 key2, TK3 key3, out int index) {
				int begin = 0;
				int end = this.Count - 1;
				while(begin <= end) {
					int pos = (begin + end) >> 1;
					int cmp = this.Compare(pos, key1, key2, key3);
					if(cmp == 0) {
						index = pos;
						return true;
					}
					else if(cmp < 0) begin = pos + 1;
					else end = pos - 1;
				}
				index = begin;
				return false;
			}
			/// <summary>
			/// Reads all three keys up front, then updates the match in place or inserts the
			/// updater's new item at the search position; a null result changes nothing.
			/// </summary>
			public TE Add(TS source) {
				TK1 key1 = this._SourceKeyGetter1(source);
				TK2 key2 = this._SourceKeyGetter2(source);
				TK3 key3 = this._SourceKeyGetter3(source);
				if(this.Find(key1, key2, key3, out int index)) {
					TE updated = this._Updater(source, this[index]);
					if(updated != null) this[index] = updated;
					return updated;
				}
				else {
					TE target = this._Updater(source, default);
					if(target != null) this.Insert(index, target);
					return target;
				}
			}

			/// <summary>
			/// Adds sources in order, and each Add searches the list as it stands after the
			/// previous one.
			/// </summary>
			public void AddRange(IEnumerable<TS> sources) {
				foreach(TS source in sources) this.Add(source);
			}
		}
	}
}
