using System.Collections;

namespace Evmedex.Collections;

/// <summary>
/// 命名对象集合类
/// </summary>
/// <typeparam name="T">命名对象类型</typeparam>
public sealed class NamedObjectCollection<T> : IReadOnlyCollection<T>
	where T : INamed
{
	#region Constructor
	/// <summary>
	/// 构造函数
	/// </summary>
	/// <param name="ignoreCase">是否忽略大小写</param>
	public NamedObjectCollection(bool ignoreCase)
	{
		_IgnoreCase = ignoreCase;
		_List = [];
	}

	/// <summary>
	/// 构造函数
	/// </summary>
	/// <param name="objects">成员</param>
	/// <param name="ignoreCase">是否忽略大小写</param>
	internal NamedObjectCollection(IEnumerable<T> objects, bool ignoreCase)
	{
		_IgnoreCase = ignoreCase;
		_List = [.. objects];
	}
	#endregion

	#region Implement
	private readonly bool _IgnoreCase;
	private readonly List<T> _List;

	private bool Find(string name, out int index)
	{
		var low = 0;
		var high = _List.Count - 1;

		while (low <= high)
		{
			var mid = (low + high) >> 1;
			var c = string.Compare(_List[mid].Name, name, _IgnoreCase);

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

	#region IReadOnlyCollection<T>
	/// <summary>
	/// 获取命名元素
	/// </summary>
	/// <param name="name">名称</param>
	/// <returns>命名成员，不存在时返回NULL</returns>
	public T? this[string name]
	{
		get
		{
			if (Find(name, out var index))
				return _List[index];
			else return default;
		}
	}
	#endregion

	#region To be IList<T>
	/// <summary>
	/// 尝试添加命名成员
	/// 不存在时添加成员并返回TRUE，已存在时返回FALSE
	/// </summary>
	/// <param name="item">元素</param>
	/// <returns>是否执行了添加成员的操作</returns>
	public bool TryAdd(T item)
	{
		// Checks the first and last names before searching, so appending in sorted order costs
		// constant time instead of a binary search.
		if (Count == 0)
		{
			_List.Add(item);
			return true;
		}
		else
		{
			// A name before the first entry goes at the front.
			if (string.Compare(_List[0].Name, item.Name, _IgnoreCase) > 0)
			{
				_List.Insert(0, item);
				return true;
			}
			else if (string.Compare(_List[Count - 1].Name, item.Name, _IgnoreCase) < 0)
			{
				_List.Add(item);
				return true;
			}
			else
			{
				// Between the ends, a duplicate name is rejected and a new one goes at its sorted
				// place.
				if (Find(item.Name, out var index))
					return false;
				else
				{
					_List.Insert(index, item);
					return true;
				}
			}
		}
	}

	/// <summary>
	/// 添加或更新成员
	/// 不存在时添加，存在时用新成员更新旧成员
	/// </summary>
	/// <param name="item">成员</param>
	/// <returns>更新后的成员</returns>
	public T AddOrUpdate(T item)
	{
		// Like TryAdd, except an existing name is replaced by the new item.
		if (Count == 0)
			_List.Add(item);
		else if (string.Compare(_List[0].Name, item.Name, _IgnoreCase) > 0)
			_List.Insert(0, item);
		else if (string.Compare(_List[Count - 1].Name, item.Name, _IgnoreCase) < 0)
			_List.Add(item);
		else if (Find(item.Name, out var index))
			_List[index] = item;
		else _List.Insert(index, item);
		return item;
	}

	/// <summary>
	/// 尝试更新命名成员
	/// 当名称存在时，更新成员并返回TRUE，不存在时返回FALSE
	/// </summary>
	/// <param name="item">元素</param>
	/// <returns>是否执行了更新成员的操作</returns>
	public bool TryUpdate(T item)
	{
		if (Find(item.Name, out var index))
		{
			_List[index] = item;
			return true;
		}
		else return false;
	}

	/// <summary>
	/// 获取或添加命名成员
	/// 不存在时新建成员并返回成员，已存在时返回成员
	/// </summary>
	/// <param name="name">成员</param>
	/// <param name="creator">新成员创建器，不能为 NULL</param>
	/// <returns>命名成员</returns>
	public T GetOrAdd(string name, Func<string, T> creator)
	{
		// The creator runs only when the name is missing; its result is inserted at the name's
		// place, so it must carry that name or the order breaks.
		if (Find(name, out var index))
			return _List[index];
		else
		{
			var result = creator(name);
			_List.Insert(index, result);
			return result;
		}
	}

	/// <summary>
	/// 清空集合
	/// </summary>
	public void Clear()
		=> _List.Clear();
	/// <summary>
	/// 判断成员是否存在
	/// </summary>
	/// <param name="item">成员</param>
	/// <returns>是否已存在成员</returns>
	public bool Contains(T item)
	{
		return Find(item.Name, out var _);
	}

	/// <summary>
	/// 复制集合到指定数组
	/// </summary>
	/// <param name="array">数组</param>
	/// <param name="arrayIndex">偏移</param>
	public void CopyTo(T[] array, int arrayIndex)
		=> Array.Copy(_List.ToArray(), 0, array, arrayIndex, Count);

	/// <summary>
	/// 加载数据
	/// 这是批量添加元素的高效方法
	/// </summary>
	/// <param name="objects">元素</param>
	public void Load(IEnumerable<T> objects)
	{
		// Adds objects as given with no sorting, so they must already be sorted by name under the
		// same case rule for Find to work; it throws if the list is not empty.
		if (_List.Count == 0)
			_List.AddRange(objects);
		else throw new Exception("当前列表为非空，不能加载新的成员");
	}

	/// <summary>
	/// 以指定的源序列更新容器
	/// </summary>
	/// <param name="predicator">将要被删除的成员的谓词</param>
	/// <param name="source">源序列，必须是有序的</param>
	/// <param name="handler">更新操作处理器</param>
	public void Update(Func<T, bool> predicator, IEnumerable<T> source, IOperationHandler<T> handler)
	{
		// count marks the end of the part not yet passed; entries at or past it have been handled.
		var count = _List.Count;
		if (count == 0)
		{
			// An empty collection just loads the source, and every source item is reported as
			// inserted.
			Load(source);
			if (handler is not null)
				foreach (var src in source)
					handler.Operate(Operation.Inserted, src);
			return;
		}

		// Walks the source from the end so each insert lands below count and leaves the handled
		// tail alone.
		foreach (var src in source.Reverse())
		{
			var c = Find(src.Name, out var index);
			if (c)
			{
				_List[index] = src;
				handler?.Operate(Operation.Modified, src);
			}
			else
			{
				_List.Insert(index, src);
				handler?.Operate(Operation.Inserted, src);
				// The insert moved the entries above it up by one.
				++count;
			}

			// Entries between this source item and the previous one that the source lacks are
			// removed when the predicate allows.
			while (count > index + 1)
			{
				--count;
				if (predicator(_List[count]))
				{
					handler?.Operate(Operation.Removed, _List[count]);
					_List.RemoveAt(count);
				}
			}

			// Work continues only below this item's place.
			count = index;
		}
		// Removes matching entries before the smallest source item.
		while (count > 0)
		{
			--count;
			if (predicator(_List[count]))
			{
				handler?.Operate(Operation.Removed, _List[count]);
				_List.RemoveAt(count);
			}
		}
	}

	/// <summary>
	/// 元素数量
	/// </summary>
	public int Count => _List.Count;

	/// <summary>
	/// 是否只读
	/// </summary>
	public bool IsReadOnly => false;

	/// <summary>
	/// 移除指定名称的元素
	/// </summary>
	/// <param name="name">元素 名称</param>
	/// <returns>是否成功移除</returns>
	public bool Remove(string name)
	{
		var c = Find(name, out var index);
		if (c) _List.RemoveAt(index);
		return c;
	}

	/// <summary>
	/// 移除指定元素
	/// </summary>
	/// <param name="item">元素</param>
	public bool Remove(T item)
		=> Remove(item.Name);
	#endregion

	#region IEnumerable
	IEnumerator IEnumerable.GetEnumerator()
		=> _List.GetEnumerator();
	/// <summary>
	/// 遍历元素
	/// </summary>
	/// <returns>枚举器</returns>
	public IEnumerator<T> GetEnumerator()
		=> _List.GetEnumerator();
	#endregion
}
