namespace Evmedex.Data.Modelling;

/// <summary>
/// 数据默认值的基本类。
/// </summary>
public abstract class DefaultValue
{
	/// <summary>
	/// 获取默认值的类型。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.DefaultValue"/> 中的实例 <see cref="DefaultValueKind"/>，表示当前数据默认值所属的类型。</value>
	public abstract DefaultValueKind Kind { get; }

	/// <summary>
	/// 获取默认值。
	/// </summary>
	/// <value>表示当前数据默认值的值。</value>
	/// <remarks>
	/// 只有当<see cref="Kind"/>为<see cref="DefaultValueKind.Literal"/>时才有值
	/// </remarks>
	public abstract object? Value { get; }

	/// <summary>
	/// 构建数据库的约束字符串，包括使用的序列、函数或使用的类型。
	/// </summary>
	/// <returns>构建得到的数据库约束字符串。</returns>
	public virtual string? BuildConstraint() => default;

	/// <summary>
	/// 默认的数据默认值实例。
	/// </summary>
	public static readonly DefaultValue Default = new NoneDefaultValue();
}

/// <summary>
/// 无默认值
/// </summary>
sealed class NoneDefaultValue : DefaultValue
{
	/// <inheritdoc/>
	public override DefaultValueKind Kind => DefaultValueKind.None;

	/// <inheritdoc/>
	public override object? Value => default;
}

/// <summary>
/// 分类自增列类型。
/// </summary>
public class SequenceDefaultValue : DefaultValue
{
	/// <summary>
	/// 创建新的分类自增列类型。
	/// </summary>
	/// <param name="seqName">使用的序列名称。</param>
	public SequenceDefaultValue(string seqName)
	{
		SequenceName = seqName;
	}

	/// <inheritdoc/>
	public override DefaultValueKind Kind => DefaultValueKind.Sequence;

	/// <inheritdoc/>
	public override object? Value => default;

	/// <summary>
	/// 获取使用的序列名称。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.SequenceDefaultValue"/> 中的实例 <see cref="String"/>，表示使用的序列名称。</value>
	public string SequenceName { get; }

	/// <inheritdoc/>
	public override string BuildConstraint() => "nextval('" + SequenceName + "')";
}

/// <summary>
/// 分类表达式类型。
/// </summary>
public class CastExpressionDefaultValue : DefaultValue
{
	/// <summary>
	/// 创建新的分离表达式类型实例。
	/// </summary>
	/// <param name="source">源。</param>
	/// <param name="castType">类型。</param>
	public CastExpressionDefaultValue(LiteralDefaultValue source, DataType castType)
	{
		Source = source;
		CastType = castType;
	}

	/// <inheritdoc/>
	public override DefaultValueKind Kind => DefaultValueKind.Expresion;

	/// <inheritdoc/>
	public override object? Value => DefaultValue.Default.Value;

	/// <summary>
	/// 获取数据源。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.CastExpressionDefaultValue"/> 中的实例 <see cref="LiteralDefaultValue"/>，表示源数据集及其引用格式。</value>
	public LiteralDefaultValue Source { get; }

	/// <summary>
	/// 获取类型转换。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.CastExpressionDefaultValue"/> 中的实例 <see cref="DataType"/>，表示转换的目标类型。</value>
	public DataType CastType { get; }

	/// <inheritdoc/>
	public override string BuildConstraint() => $"CAST({Source.Value} AS {CastType.Name})";
}

/// <summary>
/// 表示默认函数类型。
/// </summary>
public class FunctionDefaultValue : DefaultValue
{
	/// <summary>
	/// 创建新的默认函数类型实例。
	/// </summary>
	/// <param name="functionName">使用的函数名称。</param>
	public FunctionDefaultValue(string functionName)
	{
		FunctionName = functionName;
	}

	/// <inheritdoc/>
	public override DefaultValueKind Kind => DefaultValueKind.Function;

	/// <inheritdoc/>
	public override object? Value => default;

	/// <summary>
	/// 获取使用的函数名称。
	/// </summary>
	/// <value>位于架构 <see cref="Evmedex.Data.Modelling.FunctionDefaultValue"/> 中的实例 <see cref="String"/>，表示使用的函数名称。</value>
	/// <remarks>
	/// 字符串不包括左右圆括号。
	/// </remarks>
	public string FunctionName { get; }

	/// <inheritdoc/>
	public override string BuildConstraint() => FunctionName + "()";
}

/// <summary>
/// 字面默认类型。
/// </summary>
public class LiteralDefaultValue : DefaultValue
{
	/// <summary>
	/// 创建新的字面默认类型。
	/// </summary>
	/// <param name="value">包含的值。</param>
	public LiteralDefaultValue(object value)
	{
		Value = value;
	}

	/// <inheritdoc/>
	public override DefaultValueKind Kind => DefaultValueKind.Literal;

	/// <inheritdoc/>
	public override object Value { get; }
}
