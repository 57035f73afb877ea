/*
 * Orders items by three keys read from each item, compared lexicographically, in one list searched
 * by binary search. A miss gives the insertion point that the indexer and TryAdd use to keep that
 * order. The indexer can create and insert a missing item through the optional creator, and
 * otherwise returns default. Nest groups items by first key and hands each group to the two-key
 * Nest, giving collections nested three deep.
 */
using System.Diagnostics.CodeAnalysis;

namespace Evmedex.Collections;

internal sealed class MappedCollectionImpl<T, TK1, TK2, TK3> : MappedCollectionImpl<T>, IMappedCollection<T, TK1, TK2, TK3>
	where TK1 : IComparable<TK1>
	where TK2 : IComparable<TK2>
	where TK3 : IComparable<TK3>
{
	#region Constructor
	internal MappedCollectionImpl(Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, Func<T, TK3> keyAccessor3, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, Func<TK1, TK2, TK3, T>? creator = null)
	{
		_Comparer1 = comparer1;
		_Comparer2 = comparer2;
		_Comparer3 = comparer3;
		_KeyAccessor1 = keyAccessor1;
		_KeyAccessor2 = keyAccessor2;
		_KeyAccessor3 = keyAccessor3;
		_Creator = creator;
	}
	#endregion

	#region Implement 'MappedCollectionImpl[T]'
	private readonly IComparer<TK1> _Comparer1;
	private readonly IComparer<TK2> _Comparer2;
	private readonly IComparer<TK3> _Comparer3;

	/// <summary>
	/// Each later key is read and compared only when all earlier keys tie. The sign tells Find
	/// whether the element lies below or above the searched triple.
	/// </summary>
	private int Compare(int index, TK1 key1, TK2 key2, TK3 key3)
	{
		var c = _Comparer1.Compare(_KeyAccessor1(_List[index]), key1);
		if (c == 0)
		{
			c = _Comparer2.Compare(_KeyAccessor2(_List[index]), key2);
			if (c == 0) c = _Comparer3.Compare(_KeyAccessor3(_List[index]), key3);
		}

		return c;
	}

	/// <summary>
	/// A miss leaves index at the insertion point. For example, with (1,1,1),(1,2,0) and a search
	/// for (1,1,5): mid 0 is smaller on the third key, so low becomes 1; mid 1 is greater on the
	/// second key, so high becomes 0, and the triple belongs at 1.
	/// </summary>
	private bool Find(TK1 value1, TK2 value2, TK3 value3, out int index)
	{
		var low = 0;
		var high = _List.Count - 1;

		while (low <= high)
		{
			var mid = (low + high) >> 1;
			var c = Compare(mid, value1, value2, value3);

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
	/// Lets the base class locate an item by reading all three keys from it.
	/// </summary>
	protected override bool Find(T item, out int index)
		=> Find(_KeyAccessor1(item), _KeyAccessor2(item), _KeyAccessor3(item), out index);
	#endregion

	#region Implement 'IMappedCollection<T,TK1,TK2,TK3>'
	private readonly Func<T, TK1> _KeyAccessor1;
	private readonly Func<T, TK2> _KeyAccessor2;
	private readonly Func<T, TK3> _KeyAccessor3;
	private readonly Func<TK1, TK2, TK3, T>? _Creator;

	public T this[TK1 key1, TK2 key2, TK3 key3]
	{
		get
		{
			// Looking up a missing triple inserts a created item when a creator exists, so reads
			// through this indexer can change Count.
			if (Find(key1, key2, key3, out var index))
				return _List[index];
			else if (_Creator is not null)
			{
				var item = _Creator(key1, key2, key3);
				_List.Insert(index, item);
				return item;
			}
			else return default;
		}
	}

	public bool TryAdd(TK1 key1, TK2 key2, TK3 key3, Func<TK1, TK2, TK3, T> adding, out T result)
	{
		if (Find(key1, key2, key3, out var index))
		{
			result = _List[index];
			return false;
		}
		else
		{
			// The adding delegate is called only when the triple is absent. On a hit, result is
			// the existing item and false is returned.
			result = adding(key1, key2, key3);
			_List.Insert(index, result);
			return true;
		}
	}

	public bool TryRemove(TK1 key1, TK2 key2, TK3 key3, [NotNullWhen(true)] out T? item)
	{
		if (Find(key1, key2, key3, out var index))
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
	/// Gives the base import a comparer built from the three accessors and comparers, in the order
	/// Compare uses.
	/// </summary>
	public void ImportSafely(IEnumerable<T> list, bool sorted)
		=> ImportSafely(list, sorted, Comparer.Create<T, TK1, TK2, TK3>(_KeyAccessor1, _KeyAccessor2, _KeyAccessor3, _Comparer1, _Comparer2, _Comparer3));
	#endregion

	#region Factory
	public static IMappedCollection<T, TK1, TK2, TK3> Create(IEnumerable<T> list, bool sorted
		, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, Func<T, TK3> keyAccessor3
		, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3, Func<TK1, TK2, TK3, T>? creator = null)
	{
		var result = new MappedCollectionImpl<T, TK1, TK2, TK3>(keyAccessor1, keyAccessor2, keyAccessor3, comparer1, comparer2, comparer3, creator);
		result.ImportSafely(list, sorted);
		return result;
	}

	/// <summary>
	/// Groups consecutive items with equal first keys, so src needs to be ordered by the first key
	/// to give one group per key. Each group is grouped again by the second and third keys through
	/// the two-key Nest.
	/// </summary>
	internal static IMappedCollection<IMappedCollection<IMappedCollection<T, TK3>, TK2>, TK1> Nest(IEnumerable<T> src
		, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, Func<T, TK3> keyAccessor3
		, IComparer<TK1> comparer1, IComparer<TK2> comparer2, IComparer<TK3> comparer3)
	{
		var cols = new List<IMappedCollection<IMappedCollection<T, TK3>, TK2>>();
		var list = new List<T>();
		var key1 = default(TK1)!;
		foreach (var item in src)
		{
			var k1 = keyAccessor1(item);
			if (list.Count == 0) key1 = k1;
			else if (comparer1.Compare(key1, k1) != 0)
			{
				// The two-key Nest reads the whole list before returning, so clearing the list
				// afterwards does not affect the group just built.
				cols.Add(MappedCollectionImpl<T, TK2, TK3>.Nest(list, keyAccessor2, keyAccessor3, comparer2, comparer3));
				list.Clear();
				key1 = k1;
			}
			list.Add(item);
		}
		if (list.Any()) cols.Add(MappedCollectionImpl<T, TK2, TK3>.Nest(list, keyAccessor2, keyAccessor3, comparer2, comparer3));
		// Every group and subgroup is non-empty, so the first key is read from the first item of
		// the first inner collection.
		return MappedCollectionImpl<IMappedCollection<IMappedCollection<T, TK3>, TK2>, TK1>.Create(cols, true, x =>
			keyAccessor1(x.First().First()), comparer1);
	}
	#endregion
}
