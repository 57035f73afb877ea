/*
 * Keeps distinct integers in a list held in ascending order, so one binary search (Find) serves
 * lookup, insertion and removal. On a miss, Find gives the slot where the value belongs, and Add
 * and TryAdd insert there. The |, & and - operators build new sets and leave their operands
 * unchanged. CompareTo orders sets by count and then element by element, and Equals and
 * GetHashCode treat sets holding the same values as equal.
 */
namespace Evmedex.Collections;

/// <summary>
/// 整数集类，元素不可重叠
/// </summary>
public sealed class IntegerSet
	: IEnumerable<int>, IComparable<IntegerSet>
{
	#region Constructor
	/// <summary>
	/// 构造函数
	/// </summary>
	public IntegerSet()
		=> _List = [];

	/// <summary>
	/// 构造函数，使用种子值初始化容器
	/// </summary>
	/// <param name="src">种子值</param>
	public IntegerSet(IEnumerable<int> src)
		=> _List = [.. src.Distinct().OrderBy(i => i)];

	/// <summary>
	/// Copies the backing list, so a set returned by an operator never shares storage with an
	/// operand.
	/// </summary>
	private IntegerSet(IntegerSet src)
		=> _List = [.. src._List];
	#endregion

	#region ObjectCollection
	private readonly List<int> _List;

	/// <summary>
	/// Binary search over the ascending list. On a hit, index is the element's position; on a miss,
	/// it is the insertion point. For example, for [2,5,9] and 6: mid 1 (5&lt;6) sets low to 2,
	/// then mid 2 (9&gt;6) sets high to 1. The loop ends with index 2, and Insert gives [2,5,6,9].
	/// </summary>
	private bool Find(int item, out int index)
	{
		var low = 0;
		var high = _List.Count - 1;

		while (low <= high)
		{
			var mid = (low + high) >> 1;
			var c = _List[mid].CompareTo(item);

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
	#endregion

	#region To be an ICollection<int> or IList<int>
	/// <summary>
	/// 添加元素
	/// </summary>
	/// <param name="item">元素</param>
	public void Add(int item)
	{
		// Inserting at the slot Find reports keeps the list ascending, and a value already present
		// is ignored, so duplicates never enter.
		if (!Find(item, out var index))
			_List.Insert(index, item);
	}

	/// <summary>
	/// 添加元素序列
	/// </summary>
	/// <param name="items">元素序列</param>
	public void Add(IEnumerable<int> items)
	{
		foreach (var item in items)
			Add(item);
	}

	/// <summary>
	/// 移除元素
	/// </summary>
	/// <param name="item">元素</param>
	public void Remove(int item)
	{
		if (Find(item, out var index))
			_List.RemoveAt(index);
	}

	/// <summary>
	/// 判断元素是否存在
	/// </summary>
	/// <param name="item">元素</param>
	/// <returns>是否已存在元素</returns>
	public bool Contains(int item)
		=> Find(item, out var _);

	/// <summary>
	/// 以值取下标
	/// </summary>
	/// <param name="item">值</param>
	/// <returns>下标</returns>
	public int IndexOf(int item)
	{
		if (Find(item, out var index))
			return index;
		else return -1;
	}

	/// <summary>
	/// 尝试添加元素，不存在时添加元素并返回true，存在时返回false
	/// </summary>
	/// <param name="item">元素</param>
	/// <returns>是否添加了元素</returns>
	public bool TryAdd(int item)
	{
		if (!Find(item, out var index))
		{
			_List.Insert(index, item);
			return true;
		}
		else return false;
	}

	/// <summary>
	/// 清空集合
	/// </summary>
	public void Clear()
		=> _List.Clear();

	/// <summary>
	/// 元素数量
	/// </summary>
	public int Count => _List.Count;

	/// <summary>
	/// 是否为空容器
	/// </summary>
	public bool IsEmpty => _List.Count == 0;

	/// <summary>
	/// 转换为字符串
	/// </summary>
	/// <returns>以逗号分隔的元素</returns>
	public override string ToString()
		=> string.Join(",", _List);
	#endregion

	#region To be an IEnumerable
	/// <summary>
	/// 枚举
	/// </summary>
	/// <returns>枚举器</returns>
	public IEnumerator<int> GetEnumerator()
		=> _List.GetEnumerator();

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		=> _List.GetEnumerator();
	#endregion

	#region To be an IComparable, that means it can be used in IMappedCollection<T>
	/// <summary>
	/// 与另一个集合对象进行比较
	/// </summary>
	/// <param name="other">另一个集合</param>
	/// <returns>比较结果</returns>
	public int CompareTo(IntegerSet? other)
	{
		if (other is null)
			return 1;
		else
		{
			// Sets of different size are ordered by size alone, so {9} sorts before {1,2}. Only
			// equal sizes go on to compare elements pairwise in ascending order.
			var result = _List.Count.CompareTo(other.Count);
			if (result == 0)
			{
				for (var i = 0; i < _List.Count; ++i)
				{
					result = _List[i].CompareTo(other._List[i]);
					if (result != 0)
						return result;
				}
			}
			return result;
		}
	}
	#endregion

	#region For Operators
	/// <summary>
	/// 与另一个对象进行比较
	/// </summary>
	/// <param name="obj">另一个对象</param>
	/// <returns>判断结果</returns>
	public override bool Equals(object? obj)
	{
		if (obj is null)
			return false;
		else
		{
			if (obj is not IntegerSet that)
				return false;
			else if (this.Count != that.Count)
				return false;
			else
			{
				for (var i = 0; i < this.Count; ++i)
					if (this._List[i] != that._List[i])
						return false;
				return true;
			}
		}
	}

	/// <summary>
	/// 哈希码
	/// </summary>
	/// <returns>哈希码</returns>
	public override int GetHashCode()
	{
		// XOR over the elements does not depend on their order, so two sets that Equals accepts
		// always produce the same code.
		var code = typeof(IntegerSet).GetHashCode();
		foreach (var item in this._List)
			code ^= item.GetHashCode();
		return code;
	}

	/// <summary>
	/// 集合求并
	/// </summary>
	/// <param name="set1">集合1</param>
	/// <param name="set2">集合2</param>
	/// <returns>结果集</returns>
	public static IntegerSet operator |(IntegerSet set1, IntegerSet set2)
	{
		// When one operand is empty, the result is just a copy of the other.
		if (set1.Count == 0) return new IntegerSet(set2);
		else if (set2.Count == 0) return new IntegerSet(set1);
		else if (set1.Count > set2.Count)
		{
			// Starting from a copy of the larger set means only the smaller set's elements go
			// through the per-item Add.
			var result = new IntegerSet(set1);
			result.Add(set2);
			return result;
		}
		else
		{
			var result = new IntegerSet(set2);
			result.Add(set1);
			return result;
		}
	}

	/// <summary>
	/// 集合求交
	/// </summary>
	/// <param name="set1">集合1</param>
	/// <param name="set2">集合2</param>
	/// <returns>结果集</returns>
	public static IntegerSet operator &(IntegerSet set1, IntegerSet set2)
	{
		if (set1.Count == 0 || set2.Count == 0) return new IntegerSet();
		else
		{
			var result = new IntegerSet();
			// Walks the smaller set in ascending order and probes the larger one. Appending
			// straight to the result's list stays sorted because the walk is ascending and has no
			// duplicates.
			if (set1.Count > set2.Count)
			{
				foreach (var i in set2)
					if (set1.Contains(i)) result._List.Add(i);
			}
			else
			{
				foreach (var i in set1)
					if (set2.Contains(i)) result._List.Add(i);
			}
			return result;
		}
	}

	/// <summary>
	/// 集合求差
	/// </summary>
	/// <param name="set1">集合1</param>
	/// <param name="set2">集合2</param>
	/// <returns>结果集</returns>
	public static IntegerSet operator -(IntegerSet set1, IntegerSet set2)
	{
		if (set1.Count == 0) return new IntegerSet();
		else if (set2.Count == 0) return new IntegerSet(set1);
		else
		{
			var result = new IntegerSet();
			// Walks set1 in ascending order, so appending each value that set2 lacks keeps the
			// result sorted without a search.
			foreach (var i in set1)
				if (!set2.Contains(i)) result._List.Add(i);
			return result;
		}
	}
	#endregion
}
