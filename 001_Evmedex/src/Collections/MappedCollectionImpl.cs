/*
 * Orders items by four keys read from each item, compared lexicographically, in one list searched
 * by binary search. A miss gives the insertion point that the indexer and TryAdd use to keep that
 * order. The indexer can insert a created item for a missing key set, and returns default when no
 * creator was given. Nest groups items by first key and hands each group to the three-key Nest,
 * giving collections nested four deep.
 */
using System.Diagnostics.CodeAnalysis;
namespace Evmedex.Collections;

internal sealed class MappedCollectionImpl<T, TK1, TK2, TK3, TK4> : MappedCollectionImpl<T>, IMappedCollection<T, TK1, TK2, TK3, TK4>
	where TK1 : IComparable<TK1>
	where TK2 : IComparable<TK2>
	where TK3 : IComparable<TK3>
	where TK4 : IComparable<TK4>
{
	#region Constructor
	internal MappedCollectionImpl(Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, Func<T, TK3> keyAccessor3, Func<T, TK4> keyAccessor4
		, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4, Func<TK1, TK2, TK3, TK4, T>? creator = null)
	{
		_Comparer1 = comparer1;
		_Comparer2 = comparer2;
		_Comparer3 = comparer3;
		_Comparer4 = comparer4;
		_KeyAccessor1 = keyAccessor1;
		_KeyAccessor2 = keyAccessor2;
		_KeyAccessor3 = keyAccessor3;
		_KeyAccessor4 = keyAccessor4;
		_Creator = creator;
	}
	#endregion

	#region Implement 'MappedCollectionImpl[T]'
	private readonly IComparer<TK1> _Comparer1;
	private readonly IComparer<TK2> _Comparer2;
	private readonly IComparer<TK3> _Comparer3;
	private readonly IComparer<TK4> _Comparer4;

	/// <summary>
	/// Each later key is compared only when all earlier keys tie, so the fourth key matters only
	/// for elements matching on the first three. A negative sign means the element sorts before the
	/// searched keys.
	/// </summary>
	private int Compare(int index, TK1 key1, TK2 key2, TK3 key3, TK4 key4)
	{
		var c = _Comparer1.Compare(_KeyAccessor1(_List[index]), key1);
		if (c == 0)
		{
			c = _Comparer2.Compare(_KeyAccessor2(_List[index]), key2);
			if (c == 0)
			{
				c = _Comparer3.Compare(_KeyAccessor3(_List[index]), key3);
				if (c == 0) c = _Comparer4.Compare(_KeyAccessor4(_List[index]), key4);
			}
		}

		return c;
	}

	/// <summary>
	/// On a miss, index is where the key set belongs. For example, with (1,1,1,1),(1,1,1,3) and a
	/// search for (1,1,1,2): mid 0 is smaller on the fourth key, so low becomes 1; mid 1 is
	/// greater, so high becomes 0, and the result is 1.
	/// </summary>
	private bool Find(TK1 value1, TK2 value2, TK3 value3, TK4 value4, out int index)
	{
		var low = 0;
		var high = _List.Count - 1;

		while (low <= high)
		{
			var mid = (low + high) >> 1;
			var c = Compare(mid, value1, value2, value3, value4);

			if (c == 0)
			{
				index = mid;
				return true;
			}
			else if (c < 0)
				low = mid + 1;
			else
				high = mid - 1;
		}

		index = low;
		return false;
	}

	/// <summary>
	/// Lets the base class locate an item by reading all four keys from it.
	/// </summary>
	protected override bool Find(T item, out int index)
		=> Find(_KeyAccessor1(item), _KeyAccessor2(item), _KeyAccessor3(item), _KeyAccessor4(item), out index);
	#endregion

	#region Implement 'IMappedCollection<T,TK1,TK2,TK3,TK4>'
	private readonly Func<T, TK1> _KeyAccessor1;
	private readonly Func<T, TK2> _KeyAccessor2;
	private readonly Func<T, TK3> _KeyAccessor3;
	private readonly Func<T, TK4> _KeyAccessor4;
	private readonly Func<TK1, TK2, TK3, TK4, T>? _Creator;

	public T this[TK1 key1, TK2 key2, TK3 key3, TK4 key4]
	{
		get
		{
			// A missing key set is filled by the creator and inserted at the search's insertion
			// point, so this getter can add items; without a creator, it returns default.
			if (Find(key1, key2, key3, key4, out var index))
				return _List[index];
			else if (_Creator is not null)
			{
				var item = _Creator(key1, key2, key3, key4);
				_List.Insert(index, item);
				return item;
			}
			else return default;
		}
	}

	public bool TryAdd(TK1 key1, TK2 key2, TK3 key3, TK4 key4, Func<TK1, TK2, TK3, TK4, T> adding, out T result)
	{
		if (Find(key1, key2, key3, key4, out var index))
		{
			result = _List[index];
			return false;
		}
		else
		{
			// The adding delegate runs only when the key set is absent, and its result is inserted
			// where Find placed the miss to keep the order.
			result = adding(key1, key2, key3, key4);
			_List.Insert(index, result);
			return true;
		}
	}

	public bool TryRemove(TK1 key1, TK2 key2, TK3 key3, TK4 key4, [NotNullWhen(true)] out T? item)
	{
		// On a hit, the found item is handed back and removed. On a miss, item is default and the
		// list is untouched.
		if (Find(key1, key2, key3, key4, out var index))
		{
			item = _List[index];
			_List.RemoveAt(index);
			return true;
		}
		else
		{
			item = default;
			return false;
		}
	}

	/// <summary>
	/// Gives the base import a comparer built from the four accessors and comparers, in the order
	/// Compare uses.
	/// </summary>
	public void ImportSafely(IEnumerable<T> list, bool sorted)
		=> ImportSafely(list, sorted, Comparer.Create<T, TK1, TK2, TK3, TK4>(_KeyAccessor1, _KeyAccessor2, _KeyAccessor3, _KeyAccessor4, _Comparer1, _Comparer2, _Comparer3, _Comparer4));
	#endregion

	#region Factory
	public static IMappedCollection<T, TK1, TK2, TK3, TK4> Create(IEnumerable<T> list, bool sorted
		, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, Func<T, TK3> keyAccessor3, Func<T, TK4> keyAccessor4
		, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4, Func<TK1, TK2, TK3, TK4, T>? creator = null)
	{
		var result = new MappedCollectionImpl<T, TK1, TK2, TK3, TK4>(keyAccessor1, keyAccessor2, keyAccessor3, keyAccessor4, comparer1, comparer2, comparer3, comparer4, creator);
		result.ImportSafely(list, sorted);
		return result;
	}

	/// <summary>
	/// Groups consecutive items with equal first keys and builds one three-level collection per
	/// group through the three-key Nest. src needs to be ordered by the first key for each key to
	/// form a single group.
	/// </summary>
	internal static IMappedCollection<IMappedCollection<IMappedCollection<IMappedCollection<T, TK4>, TK3>, TK2>, TK1> Nest(IEnumerable<T> src
		, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, Func<T, TK3> keyAccessor3, Func<T, TK4> keyAccessor4
		, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, IComparer<TK4> comparer4)
	{
		var cols = new List<IMappedCollection<IMappedCollection<IMappedCollection<T, TK4>, TK3>, TK2>>();
		var list = new List<T>();
		var key1 = default(TK1)!;
		foreach (var item in src)
		{
			var k1 = keyAccessor1(item);
			if (list.Count == 0) key1 = k1;
			else if (comparer1.Compare(key1, k1) != 0)
			{
				// The three-key Nest reads the whole list before returning, so clearing it
				// afterwards leaves the group already built intact.
				cols.Add(MappedCollectionImpl<T, TK2, TK3, TK4>.Nest(list, keyAccessor2, keyAccessor3, keyAccessor4, comparer2, comparer3, comparer4));
				list.Clear();
				key1 = k1;
			}
			list.Add(item);
		}
		if (list.Any()) cols.Add(MappedCollectionImpl<T, TK2, TK3, TK4>.Nest(list, keyAccessor2, keyAccessor3, keyAccessor4, comparer2, comparer3, comparer4));
		// Every nested level holds at least one item, so the outer key is read from the first item
		// found by descending through the first inner collections.
		return MappedCollectionImpl<IMappedCollection<IMappedCollection<IMappedCollection<T, TK4>, TK3>, TK2>, TK1>.Create(cols, false, x =>
			keyAccessor1(x.First().First().First()), comparer1);
	}
	#endregion
}
