namespace Evmedex.IO;

/// <summary>
/// 可写接口
/// </summary>
public interface IWriteable
{
    /// <summary>
    /// 写入数据
    /// </summary>
    void WriteTo(IBinaryWriter writer);

    /// <summary>
    /// 异步写入数据
    /// </summary>
    /// <returns>操作任务</returns>
    Task WriteToAsync(IBinaryWriter writer);
}
