namespace Evmedex.Collections;

/// <summary>
/// Pairs a body of any type with a settable numeric Id.
/// </summary>
public sealed class Identified<T> : IIdentified
{
    /// <summary>
    /// 属性：编号
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// 属性：体
    /// </summary>
    public T Body { get; set; } = default!;
}
