namespace Evmedex;

/// <summary>
/// 自命名
/// </summary>
public interface ISelfNaming<T> where T : ISelfNaming<T>
{
    /// <summary>
    /// Static abstract, so the name is read through the type parameter without an instance.
    /// </summary>
    static abstract string Name { get; }
}
