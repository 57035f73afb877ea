/*
 * Keeps one subtable's tag values sorted by their tag's Name, compared ordinally ignoring case, so
 * each tag holds at most one value here. Add places a new value with a binary search and
 * overwrites the value of a tag that is already present. Apart from Count, items are reached only
 * by enumeration.
 */
namespace Evmedex.Data.Modelling;

/// <summary>
/// 标签值集合。
/// </summary>
public sealed class TagValueCollection : IReadOnlyCollection<TagValue>
{
	/// <summary>
	/// 创建新的标签值集合。
	/// </summary>
	/// <param name="subtable">所属的子表。</param>
	public TagValueCollection(SubtableDefinition subtable)
	{
		Subtable = subtable;
		_List = [];
	}

	readonly List<TagValue> _List;

	/// <summary>
	/// Binary search on Tag.Name. On a miss, index is the slot that keeps the order, for example 0
	/// for a name that sorts before every entry.
	/// </summary>
	bool Find(string name, out int index)
	{
		int a = 0, b = _List.Count - 1;
		while (a <= b)
		{
			int i = (a + b) >> 1;
			int cmpb = string.Compare(_List[i].Tag.Name, name, StringComparison.OrdinalIgnoreCase);
			if (cmpb == 0)
			{
				index = i;
				return true;
			}
			else if (cmpb < 0)
			{
				a = i + 1;
			}
			else
			{
				b = i - 1;
			}
		}
		index = a;
		return false;
	}

	/// <summary>
	/// 将指定的实例添加到集合中。
	/// </summary>
	/// <param name="tagValue">要添加的实例。</param>
	public void Add(TagValue tagValue)
	{
		if (_List.Count == 0)
		{
			_List.Add(tagValue);
			return;
		}

		// A tag whose name matches in any case overwrites the old value at its position.
		if (Find(tagValue.Tag.Name, out int index))
		{
			_List[index] = tagValue;
			return;
		}

		_List.Insert(index, tagValue);
	}

	/// <summary>
	/// 新建一个实例并添加到集合中。
	/// </summary>
	/// <param name="tag">标签。</param>
	/// <param name="value">值。</param>
	/// <returns>已添加到集合的实例。</returns>
	public TagValue Add(TagDefinition tag, object value)
	{
		TagValue c = new(Subtable, tag, value);
		Add(c);
		return c;
	}

	/// <summary>
	/// 获取所属的子表。
	/// </summary>
	public SubtableDefinition Subtable { get; }

	/// <inheritdoc/>
	public int Count => _List.Count;

	/// <inheritdoc/>
	public IEnumerator<TagValue> GetEnumerator() => _List.GetEnumerator();

	System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => ((System.Collections.IEnumerable)_List).GetEnumerator();
}
