using System.Diagnostics.CodeAnalysis;

namespace Evmedex.Collections;
/// <summary>
/// Read-only collection of T whose members also let items be added, updated and removed.
/// </summary>
public interface IMappedCollection<T> : 
    IReadOnlyCollection<T>
{
    /// <summary>
    /// 항목을 더합니다.
    /// </summary>
    /// <param name="item"></param>
    void Add(T item);

    /// <summary>
    /// 항목을 갱신합니다. 미존재 항목은 추가합니다.
    /// </summary>
    /// <param name="item"></param>
    void AddOrUpdate(T item);

    /// <summary>
    /// 항목을 더합니다.
    /// </summary>
    /// <param name="item"></param>
    /// <returns>이미 존재하는 항목은 False, 미존재하는 항목은 True</returns>
    bool TryAdd(T item);

    /// <summary>
    /// 항목을 제거합니다.
    /// </summary>
    /// <param name="item"></param>
    void Remove(T item);

    /// <summary>
    /// 항목을 제거합니다.
    /// </summary>
    /// <param name="item"></param>
    /// <returns>미존재 항목은 False, 존재한는 항목은 True</returns>
    bool TryRemove(T item);

    /// <summary>
    /// Removes every item from the collection.
    /// </summary>
    void Clear();

}

/// <summary>
/// Mapped collection in which each item is reached by a key of type TK.
/// </summary>
public interface IMappedCollection<T, TK> : 
    IMappedCollection<T>
    where TK : IComparable<TK>
{
    /// <summary>
    /// Returns the item stored under key.
    /// </summary>
    T this[TK key] { get; }

    /// <summary>
    /// 항목을 더합니다.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="adding"></param>
    /// <param name="result"></param>
    /// <returns>이미 존재하는 항목은 False, 미존재한면 True</returns>
    bool TryAdd(TK key, Func<TK, T> adding, out T result);

    /// <summary>
    /// 항목을 제거합니다.
    /// </summary>
    /// <param name="key"></param>
    /// <param name="item"></param>
    /// <returns>미존재한는 항목은 False, 존재하는 항목은 True</returns>
    bool TryRemove(TK key, [NotNullWhen(true)] out T? item);
}

/// <summary>
/// Mapped collection keyed by two comparable keys.
/// </summary>
public interface IMappedCollection<T, TK1, TK2> :
    IMappedCollection<T>
    where TK1 : IComparable<TK1>
    where TK2 : IComparable<TK2>
{
    /// <summary>
    /// Returns the item stored under the pair of keys.
    /// </summary>
    T this[TK1 key1, TK2 key2]
    { get; }

    /// <summary>
    /// Calls adding only when the keys are absent. Returns false when the keys already exist, and
    /// result then holds the existing item.
    /// </summary>
    bool TryAdd(TK1 key1, TK2 key2, Func<TK1, TK2, T> adding, out T result);

    /// <summary>
    /// Returns true and the removed item when the keys existed.
    /// </summary>
    bool TryRemove(TK1 key1, TK2 key2,
        [NotNullWhen(true)] out T item);
}

/// <summary>
/// Mapped collection keyed by three comparable keys.
/// </summary>
public interface IMappedCollection<T, TK1, TK2, TK3> :
    IMappedCollection<T>
    where TK1 : IComparable<TK1>
    where TK2 : IComparable<TK2>
    where TK3 : IComparable<TK3>
{
    T this[TK1 key1, TK2 key2, TK3 key3]
    { get; }

    /// <summary>
    /// Calls adding only when the keys are absent. Returns false when the keys already exist.
    /// </summary>
    bool TryAdd(TK1 key1, TK2 key2, TK3 key3,
        Func<TK1, TK2, TK3, T> adding, out T result);

    /// <summary>
    /// Returns true and the removed item when the keys existed.
    /// </summary>
    bool TryRemove(TK1 key1, TK2 key2, TK3 key3,
        [NotNullWhen(true)] out T item);
}

/// <summary>
/// Mapped collection keyed by four comparable keys.
/// </summary>
public interface IMappedCollection<T, TK1, TK2, TK3, TK4> :
    IMappedCollection<T>
        where TK1 : IComparable<TK1>
        where TK2 : IComparable<TK2>
        where TK3 : IComparable<TK3>
        where TK4 : IComparable<TK4>
{
    T this[TK1 key1, TK2 key2, TK3 key3, TK4 key4]
    { get; }

    /// <summary>
    /// Calls adding only when the keys are absent. Returns false when the keys already exist.
    /// </summary>
    bool TryAdd(TK1 key1, TK2 key2, TK3 key3, TK4 key4,
        Func<TK1, TK2, TK3, TK4, T> adding, out T result);

    /// <summary>
    /// Returns true and the removed item when the keys existed.
    /// </summary>
    bool TryRemove(TK1 key1, TK2 key2, TK3 key3, TK4 key4,
        [NotNullWhen(true)] out T item);
}
