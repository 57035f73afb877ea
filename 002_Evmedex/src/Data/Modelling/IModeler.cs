using System.Text;

namespace Evmedex.Data.Modelling;

/// <summary>
/// 建模解析器
/// </summary>
public interface IModeler
{
    /// <summary>
    /// 获取建模解析器的服务提供者
    /// </summary>
    INamed Provider { get; }

    /// <summary>
    /// 建模解析
    /// </summary>
    /// <param name="description">数据类型描述</param>
    /// <param name="isAutoInc">是否自增</param>
    /// <param name="isNullable">是否可空</param>
    /// <returns>解析结果</returns>
    AmicableResult<ColumnDataType> ResolveDataType(string description, bool isAutoInc, bool isNullable);

    /// <summary>
    /// 建模解析脚本
    /// </summary>
    /// <param name="database">库定义</param>
    /// <param name="scriptBuilder">脚本构建器</param>
    void BuildScript(DatabaseDefinition database, StringBuilder scriptBuilder);

    /// <summary>
    /// 获取解析库定义
    /// </summary>
    /// <param name="session">数据库会话对象</param>
    /// <param name="handler">自定义业务处理程序</param>
    /// <returns>库定义</returns>
    DatabaseDefinition GetDatabaseInfo(ISQLSession session, IModellingHandler handler);
}
