namespace Evmedex.Collections;

/// <summary>
/// 空容器的静态工厂类
/// </summary>
/// <typeparam name="T">类型</typeparam>
#pragma warning disable CA1000 // Do not declare static members on generic types
public static class MappedCollection<T>
#pragma warning restore CA1000 // Do not declare static members on generic types
{
	#region Factory
	/// <summary>
	/// 创建一个只可以容纳一种类型的有序映射容器
	/// </summary>
	/// <typeparam name="TK">排序类型</typeparam>
	/// <param name="keyAccessor">排序关键字访问器</param>
	/// <param name="comparer">可选，排序关键字比较器</param>
	/// <param name="creator">可选，新成员创建器</param>
	/// <returns>容器</returns>
	public static IMappedCollection<T, TK> Empty<TK>(Func<T, TK> keyAccessor, IComparer<TK>? comparer = null, Func<TK, T>? creator = null)
		where TK : IComparable<TK>
		=> new MappedCollectionImpl<T, TK>(keyAccessor, comparer ?? Comparer.Create<TK>(), creator);

	/// <summary>
	/// 创建一个只可以容纳一种类型的2层有序映射容器
	/// </summary>
	/// <typeparam name="TK1">第1个排序类型</typeparam>
	/// <typeparam name="TK2">第2个排序类型</typeparam>
	/// <param name="keyAccessor1">第1个排序关键字访问器</param>
	/// <param name="keyAccessor2">第2个排序关键字访问器</param>
	/// <param name="comparer1">可选，第1个排序关键字比较器</param>
	/// <param name="comparer2">可选，第2个排序关键字比较器</param>
	/// <param name="creator">可选，新成员创建器</param>
	/// <returns>容器</returns>
	public static IMappedCollection<T, TK1, TK2> Empty<TK1, TK2>(Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2
		, IComparer<TK1>? comparer1 = null, IComparer<TK2>? comparer2 = null, Func<TK1, TK2, T>? creator = null)
		where TK1 : IComparable<TK1>
		where TK2 : IComparable<TK2>
		=> new MappedCollectionImpl<T, TK1, TK2>(keyAccessor1, keyAccessor2, comparer1 ?? Comparer.Create<TK1>(), comparer2 ?? Comparer.Create<TK2>(), creator);

	/// <summary>
	/// 创建一个只可以容纳一种类型的3层有序映射容器
	/// </summary>
	/// <typeparam name="TK1">第1个排序类型</typeparam>
	/// <typeparam name="TK2">第2个排序类型</typeparam>
	/// <typeparam name="TK3">第3个排序类型</typeparam>
	/// <param name="keyAccessor1">第1个排序关键字访问器</param>
	/// <param name="keyAccessor2">第2个排序关键字访问器</param>
	/// <param name="keyAccessor3">第3个排序关键字访问器</param>
	/// <param name="comparer1">可选，第1个排序关键字比较器</param>
	/// <param name="comparer2">可选，第2个排序关键字比较器</param>
	/// <param name="comparer3">可选，第3个排序关键字比较器</param>
	/// <param name="creator">可选，新成员创建器</param>
	/// <returns>容器</returns>
	public static IMappedCollection<T, TK1, TK2, TK3> Empty<TK1, TK2, TK3>(Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, Func<T, TK3> keyAccessor3
		, IComparer<TK1>? comparer1 = null, IComparer<TK2>? comparer2 = null, IComparer<TK3>? comparer3 = null, Func<TK1, TK2, TK3, T>? creator = null)
		where TK1 : IComparable<TK1>
		where TK2 : IComparable<TK2>
		where TK3 : IComparable<TK3>
		=> new MappedCollectionImpl<T, TK1, TK2, TK3>(keyAccessor1, keyAccessor2, keyAccessor3, comparer1 ?? Comparer.Create<TK1>(), comparer2 ?? Comparer.Create<TK2>(), comparer3 ?? Comparer.Create<TK3>(), creator);

	/// <summary>
	/// 创建一个只可以容纳一种类型的4层有序映射容器
	/// </summary>
	/// <typeparam name="TK1">第1个排序类型</typeparam>
	/// <typeparam name="TK2">第2个排序类型</typeparam>
	/// <typeparam name="TK3">第3个排序类型</typeparam>
	/// <typeparam name="TK4">第4个排序类型</typeparam>
	/// <param name="keyAccessor1">第1个排序关键字访问器</param>
	/// <param name="keyAccessor2">第2个排序关键字访问器</param>
	/// <param name="keyAccessor3">第3个排序关键字访问器</param>
	/// <param name="keyAccessor4">第4个排序关键字访问器</param>
	/// <param name="comparer1">可选，第1个排序关键字比较器</param>
	/// <param name="comparer2">可选，第2个排序关键字比较器</param>
	/// <param name="comparer3">可选，第3个排序关键字比较器</param>
	/// <param name="comparer4">可选，第4个排序关键字比较器</param>
	/// <param name="creator">可选，新成员创建器</param>
	/// <returns>容器</returns>
	public static IMappedCollection<T, TK1, TK2, TK3, TK4> Empty<TK1, TK2, TK3, TK4>(Func<T, TK1> keyAccessor1, Func<T, TK2> keyAccessor2, Func<T, TK3> keyAccessor3, Func<T, TK4> keyAccessor4
		, IComparer<TK1>? comparer1 = null, IComparer<TK2>? comparer2 = null, IComparer<TK3>? comparer3 = null, IComparer<TK4>? comparer4 = null, Func<TK1, TK2, TK3, TK4, T>? creator = null)
		where TK1 : IComparable<TK1>
		where TK2 : IComparable<TK2>
		where TK3 : IComparable<TK3>
		where TK4 : IComparable<TK4>
		=> new MappedCollectionImpl<T, TK1, TK2, TK3, TK4>(keyAccessor1, keyAccessor2, keyAccessor3, keyAccessor4, comparer1 ?? Comparer.Create<TK1>(), comparer2 ?? Comparer.Create<TK2>(), comparer3 ?? Comparer.Create<TK3>(), comparer4 ?? Comparer.Create<TK4>(), creator);
	#endregion
}
