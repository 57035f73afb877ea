using System.Diagnostics.CodeAnalysis;
using System.Numerics;

namespace Evmedex.Data.Modelling;

/// <summary>
/// 表示列数据类型的基类。
/// </summary>
public abstract class ColumnDataType : DataType
{
	/// <summary>
	/// 获取一个值，指示类型是否是自增字段。
	/// </summary>
	public abstract bool IsAutoInc { get; }

	/// <summary>
	/// 指定的默认约束。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.ColumnDataType"/> 中的实例 <see cref="DefaultValue"/>。</value>
	public virtual DefaultValue Default => DefaultValue.Default;
}
