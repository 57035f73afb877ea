/*
 * Counts occurrences by one, two or three keys. Each Accumulator keeps a list of items sorted by
 * key; for composite keys the order compares Key1, then Key2, then Key3. A private binary search
 * returns either the matching item's index or the position where a new item belongs. Increment
 * raises an existing count or inserts a new item with count 1 at that position, which keeps the
 * list sorted. The indexer reads a count and gives 0 for an unseen key without adding it.
 * Enumeration yields items in ascending key order, and each new key costs an O(n) list insert.
 */
using System;
using System.Collections;
using System.Collections.Generic;
 
namespace Evmedex.Computations;

public sealed class AccumulatorItem<K>
		where	K: IComparable<K>
{
	internal AccumulatorItem( K key )
	{
		Key = key;
	}

	/// <summary>
	/// The key is set only by the constructor, so an item cannot move out of its sorted place after
	/// insertion.
	/// </summary>
	public K Key {  get; private set; }
	/// <summary>
	/// Callers may change a count while enumerating, because this does not touch the list's order.
	/// </summary>
	public int Value { get; set; }
}

public sealed class Accumulator<K>: IEnumerable<AccumulatorItem<K>>
		where K: IComparable<K>
{
	private readonly List<AccumulatorItem<K>> _List = new();

	/// <summary>
	/// Binary search over the sorted list. For keys [2,5,9] and a search for 7: mid=1 (5&lt;7) sets
	/// begin to 2; mid=2 (9&gt;7) sets end to 1; the loop ends and index is 2, the insert position
	/// before 9. An empty list returns false with index 0.
	/// </summary>
	private bool Find( K key, out int index )
	{
		int beginIndex = 0;
		int endIndex = _List.Count - 1;
		while( beginIndex <= endIndex )
		{
			int middleIndex = (beginIndex + endIndex) >> 1;
			int compare = _List[ middleIndex ].Key.CompareTo( key );
			if( compare == 0 )
			{
				index = middleIndex;
				return true;
			}
			else if( compare < 0 )
			{
				beginIndex = middleIndex + 1;
			}
			else
			{
				endIndex = middleIndex - 1;
			}
		}
		index = beginIndex;
		return false;
	}

	public void Increment( K key )
	{
		if( Find( key, out int index ) )
		{
			var item = _List[ index ];
			// Only the item's property changes and the list is not modified, so an enumeration
			// already running is not invalidated. Inserting a new key during enumeration does
			// invalidate it.
			_List[ index ].Value++;
		}
		else
		{
			_List.Insert( index, new AccumulatorItem<K>( key ) { Value = 1 } );
		}
	}
	public int this[ K key ]
	{
		get
		{
			// A read never inserts, so asking for a missing key leaves the list unchanged.
			return Find( key, out int index ) ? _List[ index ].Value : 0;
		}
	}

	/// <summary>
	/// Returns the list's own enumerator, which throws InvalidOperationException if Increment
	/// inserts a new key mid-loop.
	/// </summary>
	public IEnumerator<AccumulatorItem<K>> GetEnumerator() => _List.GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => _List.GetEnumerator();
}

public sealed class AccumulatorItem<K1, K2>
		where	K1: IComparable<K1>
		where	K2: IComparable<K2>
{
	internal AccumulatorItem( K1 key1, K2 key2 )
	{
		Key1 = key1;
		Key2 = key2;
	}

	public K1 Key1 { get; private set; }
	public K2 Key2 { get; private set; }
	public int Value { get; set; }
}

public sealed class Accumulator<K1, K2>: IEnumerable<AccumulatorItem<K1, K2>>
		where K1: IComparable<K1>
		where K2: IComparable<K2>
{
	private readonly List<AccumulatorItem<K1, K2>> _List = new();

	/// <summary>
	/// Compares the stored item with the search keys, checking Key2 only when Key1 ties. A positive
	/// result means the item sorts after the keys. For example, item (1, "b") against keys (1, "a")
	/// gives a positive result.
	/// </summary>
	private int Compare( int index, K1 key1, K2 key2 )
	{
		var item = _List[ index ];
		int compare = item.Key1.CompareTo( key1 );
		if( 0 == compare )
			compare = item.Key2.CompareTo( key2 );
		return compare;
	}

	/// <summary>
	/// Uses the same search as the single-key version but with the composite order; on a miss,
	/// index is the insert position that keeps the list sorted.
	/// </summary>
	private bool Find( K1 key1, K2 key2, out int index )
	{
		int beginIndex = 0;
		int endIndex = _List.Count - 1;
		while( beginIndex <= endIndex )
		{
			int middleIndex = (beginIndex + endIndex) >> 1;
			int compare = Compare( middleIndex, key1, key2 );
			if( compare == 0 )
			{
				index = middleIndex;
				return true;
			}
			else if( compare < 0 )
			{
				beginIndex = middleIndex + 1;
			}
			else
			{
				endIndex = middleIndex - 1;
			}
		}
		index = beginIndex;
		return false;
	}

	public void Increment( K1 key1, K2 key2 )
	{
		if( Find( key1, key2, out int index ) )
		{
			var item = _List[ index ];
			_List[ index ].Value++;
		}
		else
		{
			_List.Insert( index, new AccumulatorItem<K1, K2>( key1, key2 ) { Value = 1 } );
		}
	}
	public int this[ K1 key1, K2 key2 ]
	{
		get
		{
			return Find( key1, key2, out int index ) ? _List[ index ].Value : 0;
		}
	}

	public IEnumerator<AccumulatorItem<K1, K2>> GetEnumerator() => _List.GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => _List.GetEnumerator();
}

public sealed class AccumulatorItem<K1, K2, K3>
		where	K1: IComparable<K1>
		where	K2: IComparable<K2>
		where	K3: IComparable<K3>
{
	internal AccumulatorItem( K1 key1, K2 key2, K3 key3 )
	{
		Key1 = key1;
		Key2 = key2;
		Key3 = key3;
	}

	public K1 Key1 { get; private set; }
	public K2 Key2 { get; private set; }
	public K3 Key3 { get; private set; }
	public int Value { get; set; }
}

public sealed class Accumulator<K1, K2, K3>: IEnumerable<AccumulatorItem<K1, K2, K3>>
		where K1: IComparable<K1>
		where K2: IComparable<K2>
		where K3: IComparable<K3>
{
	private readonly List<AccumulatorItem<K1, K2, K3>> _List = new();

	/// <summary>
	/// The order is lexicographic: Key2 decides only on a Key1 tie, and Key3 only on ties of both.
	/// </summary>
	private int Compare( int index, K1 key1, K2 key2, K3 key3 )
	{
		var item = _List[ index ];
		int compare = item.Key1.CompareTo( key1 );
		if( 0 == compare )
		{
			compare = item.Key2.CompareTo( key2 );
			if( 0 == compare )
				compare = item.Key3.CompareTo( key3 );
		}
		return compare;
	}

	/// <summary>
	/// On a miss, index is the position where a new item keeps the three-key order.
	/// </summary>
	private bool Find( K1 key1, K2 key2, K3 key3, out int index )
	{
		int beginIndex = 0;
		int endIndex = _List.Count - 1;
		while( beginIndex <= endIndex )
		{
			int middleIndex = (beginIndex + endIndex) >> 1;
			int compare = Compare( middleIndex, key1, key2, key3 );
			if( compare == 0 )
			{
				index = middleIndex;
				return true;
			}
			else if( compare < 0 )
			{
				beginIndex = middleIndex + 1;
			}
			else
			{
				endIndex = middleIndex - 1;
			}
		}
		index = beginIndex;
		return false;
	}

	public void Increment( K1 key1, K2 key2, K3 key3 )
	{
		if( Find( key1, key2, key3, out int index ) )
		{
			var item = _List[ index ];
			_List[ index ].Value++;
		}
		else
		{
			_List.Insert( index, new AccumulatorItem<K1, K2, K3>( key1, key2, key3 ) { Value = 1 } );
		}
	}
	public int this[ K1 key1, K2 key2, K3 key3 ]
	{
		get
		{
			return Find( key1, key2, key3, out int index ) ? _List[ index ].Value : 0;
		}
	}

	public IEnumerator<AccumulatorItem<K1, K2, K3>> GetEnumerator() => _List.GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => _List.GetEnumerator();
}
