namespace Evmedex.Data.Modelling;

/// <summary>
/// 数据类型的基本类。
/// </summary>
public abstract class DataType
{
	/// <summary>
	/// 获取名称。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.DataType"/> 中的实例 <see cref="String"/>，表示当前数据类型的名称。</value>
	public abstract string Name { get; }

	/// <summary>
	/// 获取一个值，标识数据类型的存取器。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.DataType"/> 中的实例 <see cref="DataAccessor"/>。</value>
	public abstract DataAccessor Accessor { get; }

	/// <summary>
	/// 获取可变长度类型的长度。
	/// </summary>
	/// <value>
	/// <para>位于架构 <see cref="Evmedex.Data.Modelling.DataType"/> 中的实例 <see cref="Nullable"/> 装箱的 <see cref="Int32"/>。</para>
	/// <para>指定可变长度类型的长度，如果为非空值，则返回指定的长度。</para>
	/// <para>如果不需要指定长度，或无法指定长度，则返回空值。</para>
	/// </value>
	public abstract int? Size { get; }

	/// <summary>
	/// 获取可变精度类型的小数位数。
	/// </summary>
	public abstract int? Scale { get; }

	/// <summary>
	/// 获取一个值，指示类型是否可以为空。
	/// </summary>
	public abstract bool IsNullable { get; }

	/// <summary>
	/// 尝试将字符串解析为对应的值
	/// </summary>
	/// <param name="value">要解析的字符串</param>
	/// <param name="result">解析成功时的结果值</param>
	/// <returns>解析成功返回 <see langword="true"/>，失败返回 <see langword="false"/></returns>
	public virtual bool TryParseValue(string value, out object? result) => Accessor.TryParseValue(value, out result);

	/// <summary>
	/// 将值转换为字符串表示
	/// </summary>
	/// <param name="value">要转换的值</param>
	/// <returns>值的字符串表示</returns>
	public virtual string ToString(object value) => value.ToString()!;
}
