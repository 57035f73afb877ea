/*
 * Orders items by two keys read from each item, first key then second, in one list searched by
 * binary search. A miss gives the insertion point, which the indexer and TryAdd use to keep that
 * order. The indexer inserts an item built by the optional creator when a key pair is missing.
 * Nest groups items by first key into a collection of single-key collections.
 */
using System.Diagnostics.CodeAnalysis;

namespace Evmedex.Collections;

internal sealed class MappedCollectionImpl<T, TK1, TK2> : MappedCollectionImpl<T>, IMappedCollection<T, TK1, TK2>
	where TK1 : IComparable<TK1>
	where TK2 : IComparable<TK2>
{
	#region Constructor
	internal MappedCollectionImpl(Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK1, TK2, T>? creator = null)
	{
		_Comparer1 = comparer1;
		_Comparer2 = comparer2;
		_KeyAccessor1 = keyAccessor1;
		_KeyAccessor2 = keyAccessor2;
		_Creator = creator;
	}
	#endregion

	#region Implement 'MappedCollectionImpl[T]'
	private readonly IComparer<TK1> _Comparer1;
	private readonly IComparer<TK2> _Comparer2;

	/// <summary>
	/// Returns the sign of the element's keys against the searched pair, comparing the second keys
	/// only when the first keys tie. A negative result moves Find to the upper half.
	/// </summary>
	private int Compare(int index, TK1 key1, TK2 key2)
	{
		var c = _Comparer1.Compare(_KeyAccessor1(_List[index]), key1);
		if (c == 0) c = _Comparer2.Compare(_KeyAccessor2(_List[index]), key2);
		return c;
	}

	/// <summary>
	/// On a miss, index is the insertion point. For example, with (1,a),(1,c),(2,b) and a search
	/// for (1,b): mid 1 is greater, so high becomes 0; mid 0 is smaller, so low becomes 1, and
	/// (1,b) belongs at position 1.
	/// </summary>
	private bool Find(TK1 value1, TK2 value2, out int index)
	{
		var low = 0;
		var high = _List.Count - 1;

		while (low <= high)
		{
			var mid = (low + high) >> 1;
			var c = Compare(mid, value1, value2);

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

	protected override bool Find(T item, out int index)
		=> Find(_KeyAccessor1(item), _KeyAccessor2(item), out index);
	#endregion

	#region Implement 'IMappedCollection<T,TK1,TK2>'
	private readonly Func<T, TK1> _KeyAccessor1;
	private readonly Func<T, TK2> _KeyAccessor2;
	private readonly Func<TK1, TK2, T>? _Creator;

	public T this[TK1 key1, TK2 key2]
	{
		get
		{
			// A read can grow the collection: a missing pair is created and inserted in key order
			// when a creator exists, and default is returned otherwise.
			if (Find(key1, key2, out var index))
				return _List[index];
			else if (_Creator is not null)
			{
				var item = _Creator(key1, key2);
				_List.Insert(index, item);
				return item;
			}
			else return default;
		}
	}

	public bool TryAdd(TK1 key1, TK2 key2, Func<TK1, TK2, T> adding, out T result)
	{
		if (Find(key1, key2, out var index))
		{
			result = _List[index];
			return false;
		}
		else
		{
			result = adding(key1, key2);
			_List.Insert(index, result);
			return true;
		}
	}

	public bool TryRemove(TK1 key1, TK2 key2, [NotNullWhen(true)] out T? item)
	{
		if (Find(key1, key2, out var index))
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
	/// Gives the base import a comparer built from both accessors and comparers, in the same
	/// first-then-second order Find uses.
	/// </summary>
	public void ImportSafely(IEnumerable<T> list, bool sorted)
		=> ImportSafely(list, sorted, Comparer.Create<T, TK1, TK2>(_KeyAccessor1, _KeyAccessor2, _Comparer1, _Comparer2));

	#endregion

	#region Factory
	public static IMappedCollection<T, TK1, TK2> Create(IEnumerable<T> list, bool sorted
		, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, IComparer<TK1> comparer1, IComparer<TK2> comparer2, Func<TK1, TK2, T>? creator = null)
	{
		var result = new MappedCollectionImpl<T, TK1, TK2>(keyAccessor1, keyAccessor2, comparer1, comparer2, creator);
		result.ImportSafely(list, sorted);
		return result;
	}

	/// <summary>
	/// Only consecutive items with equal first keys share a group, so src needs to be ordered by
	/// the first key for each key to land in a single inner collection.
	/// </summary>
	internal static IMappedCollection<IMappedCollection<T, TK2>, TK1> Nest(IEnumerable<T> src
		, Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2
		, IComparer<TK1> comparer1, IComparer<TK2> comparer2)
	{
		var cols = new List<IMappedCollection<T, TK2>>();
		var list = new List<T>();
		var key1 = default(TK1)!;
		foreach (var item in src)
		{
			var k1 = keyAccessor1(item);
			if (list.Count == 0) key1 = k1;
			else if (comparer1.Compare(key1, k1) != 0)
			{
				cols.Add(MappedCollectionImpl<T, TK2>.Create([.. list], false, keyAccessor2, comparer2));
				list.Clear();
				key1 = k1;
			}
			list.Add(item);
		}
		if (list.Any()) cols.Add(MappedCollectionImpl<T, TK2>.Create([.. list], false, keyAccessor2, comparer2));
		// Every group holds at least one item, so the outer key is read from its first item.
		return MappedCollectionImpl<IMappedCollection<T, TK2>, TK1>.Create(cols, false, x =>
			keyAccessor1(x.First()), comparer1);
	}
	#endregion
}
