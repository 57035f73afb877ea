namespace Evmedex.Collections;

/// <summary>
/// 命名对象类
/// </summary>
/// <typeparam name="T">主体类型</typeparam>
public sealed class Named<T>(string name, T body)
	: INamed
{
	/// <summary>
	/// 对象名称
	/// </summary>
	public string Name { get; } = name;

	/// <summary>
	/// 对象主体
	/// </summary>
	public T Body { get; } = body;
}

/// <summary>
/// 命名对象类
/// </summary>
/// <typeparam name="T1">主体1类型</typeparam>
/// <typeparam name="T2">主体2类型</typeparam>
public class Named<T1, T2>(string name, T1 body1, T2 body2)
	: INamed
{
	/// <summary>
	/// 对象名称
	/// </summary>
	public string Name { get; } = name;

	/// <summary>
	/// 对象主体1
	/// </summary>
	public T1 Body1 { get; } = body1;

	/// <summary>
	/// 对象主体2
	/// </summary>
	public T2 Body2 { get; } = body2;
}

/// <summary>
/// 命名对象类
/// </summary>
/// <typeparam name="T1">主体1类型</typeparam>
/// <typeparam name="T2">主体2类型</typeparam>
/// <typeparam name="T3">主体3类型</typeparam>
public class Named<T1, T2, T3>(string name, T1 body1, T2 body2, T3 body3)
	: Named<T1, T2>(name, body1, body2)
{
	/// <summary>
	/// 对象主体3
	/// </summary>
	public T3 Body3 { get; } = body3;
}

/// <summary>
/// 命名对象类
/// </summary>
/// <typeparam name="T1">主体1类型</typeparam>
/// <typeparam name="T2">主体2类型</typeparam>
/// <typeparam name="T3">主体3类型</typeparam>
/// <typeparam name="T4">主体4类型</typeparam>
public sealed class Named<T1, T2, T3, T4>(string name, T1 body1, T2 body2, T3 body3, T4 body4)
	: Named<T1, T2, T3>(name, body1, body2, body3)
{
	/// <summary>
	/// 对象主体4
	/// </summary>
	public T4 Body4 { get; } = body4;
}
