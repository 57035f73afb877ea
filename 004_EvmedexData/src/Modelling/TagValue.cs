namespace Evmedex.Data.Modelling;

/// <summary>
/// 标签值。
/// </summary>
public sealed class TagValue
{
	/// <summary>
	/// 创建新的标签值。
	/// </summary>
	/// <param name="subtable">所属的子表。</param>
	/// <param name="tag">标签。</param>
	/// <param name="value">值。</param>
	public TagValue(SubtableDefinition subtable, TagDefinition tag, object value)
	{
		Subtable = subtable;
		Tag = tag;
		// The value is not checked against the tag's data type.
		Value = value;
	}

	/// <summary>
	/// 获取所属的子表。
	/// </summary>
	public SubtableDefinition Subtable { get; }

	/// <summary>
	/// 获取标签。
	/// </summary>
	public TagDefinition Tag { get; }

	/// <summary>
	/// 获取值。
	/// </summary>
	public object Value { get; }
}
