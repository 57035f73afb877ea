/*
 * Groups values under one, two or three keys, using the same sorted-list and binary-search scheme
 * as the accumulators. Add finds the group for the keys, or inserts a new one at its sorted
 * position, and then appends the value. Values inside a group keep their insertion order, and
 * duplicates are kept. The indexer returns a group's values, or an empty array for unknown keys
 * without creating a group. Enumeration yields groups in ascending key order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
 
namespace Evmedex.Computations;

public sealed class GroupItem<K, T>
		where	K: IComparable<K>
{
	private readonly List<T> _List;

	internal GroupItem( K key )
	{
		Key = key;
		_List = new();
	}

	public K Key {  get; private set; }
	/// <summary>
	/// This is a live view of the stored list: values added later appear in enumerations started
	/// afterwards. Adding to the group while enumerating this view throws
	/// InvalidOperationException.
	/// </summary>
	public IEnumerable<T> List => _List;

	public void Add( T value )
	{
		_List.Add( value );
	}
}

public sealed class Group<K, T>: IEnumerable<GroupItem<K, T>>
		where K: IComparable<K>
{
	private readonly List<GroupItem<K, T>> _List = new();

	/// <summary>
	/// On a hit, index is the group's position; on a miss, it is where a group with this key must
	/// be inserted to keep the list sorted. An empty list gives false and 0.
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

	public void Add( K key, T value )
	{
		GroupItem<K, T> item;
		if( Find( key, out int index ) )
		{
			item = _List[ index ];
		}
		else
		{
			// The group is inserted before the value is added, so once Add returns, every stored
			// group holds at least one value.
			item = new( key );
			_List.Insert( index, item );
		}
		item.Add( value );
	}
	public IEnumerable<T> this[ K key ]
	{
		get
		{
			// Unknown keys give an empty sequence, never null, and do not create a group.
			return Find( key, out int index ) ? _List[ index ].List : Array.Empty<T>();
		}
	}

	public IEnumerator<GroupItem<K, T>> GetEnumerator() => _List.GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => _List.GetEnumerator();
}


public sealed class GroupItem<K1, K2, T>
		where	K1: IComparable<K1>
		where	K2: IComparable<K2>
{
	private readonly List<T> _List;

	internal GroupItem( K1 key1, K2 key2 )
	{
		Key1 = key1;
		Key2 = key2;
		_List = new();
	}

	public K1 Key1 { get; private set; }
	public K2 Key2 { get; private set; }
	public IEnumerable<T> List => _List;

	public void Add( T value )
	{
		_List.Add( value );
	}
}

public sealed class Group<K1, K2, T>: IEnumerable<GroupItem<K1, K2, T>>
		where K1: IComparable<K1>
		where K2: IComparable<K2>
{
	private readonly List<GroupItem<K1, K2, T>> _List = new();

	/// <summary>
	/// Compares Key1 first and uses Key2 only on a tie; a negative result means the stored group
	/// sorts before the keys being searched.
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
	/// The index from a miss is the insert position that keeps the two-key order.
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

	public void Add( K1 key1, K2 key2, T value )
	{
		GroupItem<K1, K2, T> item;
		if( Find( key1, key2, out int index ) )
		{
			item = _List[ index ];
		}
		else
		{
			item = new( key1, key2 );
			_List.Insert( index, item );
		}
		item.Add( value );
	}
	public IEnumerable<T> this[ K1 key1, K2 key2 ]
	{
		get
		{
			return Find( key1, key2, out int index ) ? _List[ index ].List : Array.Empty<T>();
		}
	}

	public IEnumerator<GroupItem<K1, K2, T>> GetEnumerator() => _List.GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => _List.GetEnumerator();
}

public sealed class GroupItem<K1, K2, K3, T>
		where	K1: IComparable<K1>
		where	K2: IComparable<K2>
		where	K3: IComparable<K3>
{
	private readonly List<T> _List;

	internal GroupItem( K1 key1, K2 key2, K3 key3 )
	{
		Key1 = key1;
		Key2 = key2;
		Key3 = key3;
		_List = new();
	}

	public K1 Key1 { get; private set; }
	public K2 Key2 { get; private set; }
	public K3 Key3 { get; private set; }
	public IEnumerable<T> List => _List;

	public void Add( T value )
	{
		_List.Add( value );
	}
}

public sealed class Group<K1, K2, K3, T>: IEnumerable<GroupItem<K1, K2, K3, T>>
		where K1: IComparable<K1>
		where K2: IComparable<K2>
		where K3: IComparable<K3>
{
	private readonly List<GroupItem<K1, K2, K3, T>> _List = new();

	/// <summary>
	/// Key2 decides only when Key1 ties, and Key3 only when both tie.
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

	/// <summary>
	/// Finds or inserts the group in three-key order, then appends the value, so repeated Adds with
	/// equal keys collect values in call order.
	/// </summary>
	public void Add( K1 key1, K2 key2, K3 key3, T value )
	{
		GroupItem<K1, K2, K3, T> item;
		if( Find( key1, key2, key3, out int index ) )
		{
			item = _List[ index ];
		}
		else
		{
			item = new( key1, key2, key3 );
			_List.Insert( index, item );
		}
		item.Add( value );
	}
	public IEnumerable<T> this[ K1 key1, K2 key2, K3 key3 ]
	{
		get
		{
			return Find( key1, key2, key3, out int index ) ? _List[ index ].List : Array.Empty<T>();
		}
	}

	public IEnumerator<GroupItem<K1, K2, K3, T>> GetEnumerator() => _List.GetEnumerator();
	IEnumerator IEnumerable.GetEnumerator() => _List.GetEnumerator();
}
