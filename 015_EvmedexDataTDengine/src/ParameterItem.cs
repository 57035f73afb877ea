namespace Evmedex.Data.TDengine;

/// <summary>
/// 自定义参数项
/// </summary>
internal sealed class ParameterItem
{
    /// <summary>
    /// Index is the position of the parameter, Name its placeholder name, and Kind defaults to a
    /// plain value.
    /// </summary>
    public ParameterItem(int index, string name, ParameterKind kind = ParameterKind.Value)
    {
        Index = index;
        Name = name;
        Kind = kind;
    }

    /// <summary>
    /// 当前参数索引
    /// </summary>
    public int Index { get; }

    /// <summary>
    /// 参数名
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// 参数类型
    /// </summary>
    /// <remarks>内置参数请不要使用Query</remarks>
    public ParameterKind Kind { get; }
}
