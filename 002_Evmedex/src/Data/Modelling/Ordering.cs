namespace Evmedex.Data.Modelling;

/// <summary>
/// 顺序
/// </summary>
public enum Ordering
{
    /// <summary>
    /// 升序
    /// </summary>
    Ascent,

    /// <summary>
    /// 降序
    /// </summary>
    Descent,
}
