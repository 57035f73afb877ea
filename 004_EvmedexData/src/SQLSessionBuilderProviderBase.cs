namespace Evmedex.Data;

/// <summary>
/// 表示 SQL 会话构建器提供者。
/// </summary>
public abstract class SQLSessionBuilderProviderBase {
    /// <summary>
    /// 初始化 <see cref="SQLSessionBuilderProviderBase"/> 类的新实例。
    /// </summary>
    /// <param name="name">名称。</param>
    /// <param name="description">描述文本。</param>
    protected SQLSessionBuilderProviderBase(string name, string description) {
        Name = name;
        Description = description;
    }

    /// <summary>
    /// 获取名称。
    /// </summary>
    public string Name { get; }

    /// <summary>
    /// 获取描述文本。
    /// </summary>
    public string Description { get; }

    /// <summary>
    /// 获取字段描述项注册表。
    /// </summary>
    public IFieldInfoRegistry FieldInfoRegistry { get; } = new FieldInfoRegistry();
}
