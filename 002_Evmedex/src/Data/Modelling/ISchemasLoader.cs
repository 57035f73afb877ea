using System.Collections.Frozen;

namespace Evmedex.Data.Modelling;

/// <summary>
/// 库架构加载器
/// </summary>
public interface ISchemasLoader
{
    /// <summary>
    /// 加载库信息
    /// </summary>
    /// <param name="session">会话</param>
    /// <returns>库信息</returns>
    DatabaseInfo LoadDatabaseInfo(ISQLSession session);

    /// <summary>
    /// 枚举架构信息
    /// </summary>
    /// <param name="session">会话</param>
    /// <returns>架构信息</returns>
    IEnumerable<SchemaInfo> LoadSchemaInfos(ISQLSession session);

    /// <summary>
    /// 加载架构信息
    /// </summary>
    /// <param name="session">会话</param>
    /// <param name="schemaName">架构名称</param>
    /// <returns>架构信息</returns>
    SchemaInfo LoadSchemaInfo(ISQLSession session, string schemaName);

    /// <summary>
    /// 枚举表信息
    /// </summary>
    /// <param name="session">会话</param>
    /// <returns>表信息</returns>
    IEnumerable<TableInfo> LoadTableInfos(ISQLSession session);

    /// <summary>
    /// 枚举表信息
    /// </summary>
    /// <param name="session">会话</param>
    /// <param name="schemaName">架构名称</param>
    /// <returns>表信息</returns>
    IEnumerable<TableInfo> LoadTableInfos(ISQLSession session, string schemaName);

    /// <summary>
    /// 加载表信息
    /// </summary>
    /// <param name="session">会话</param>
    /// <param name="schemaName">架构名称</param>
    /// <param name="tableName">表名称</param>
    /// <returns>表信息</returns>
    TableInfo LoadTableInfo(ISQLSession session, string schemaName, string tableName);

    /// <summary>
    /// 枚举视图信息
    /// </summary>
    /// <param name="session">会话</param>
    /// <returns>视图信息</returns>
    IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session);

    /// <summary>
    /// 枚举视图信息
    /// </summary>
    /// <param name="session">会话</param>
    /// <param name="schemaName">架构名称</param>
    /// <returns>视图信息</returns>
    IEnumerable<ViewInfo> LoadViewInfos(ISQLSession session, string schemaName);

    /// <summary>
    /// 加载视图信息
    /// </summary>
    /// <param name="session">会话</param>
    /// <param name="schemaName">架构名称</param>
    /// <param name="viewName">视图名称</param>
    /// <returns>视图信息</returns>
    ViewInfo LoadViewInfo(ISQLSession session, string schemaName, string viewName);

    /// <summary>
    /// 枚举表字段信息
    /// </summary>
    /// <param name="session">会话</param>
    /// <returns>表字段信息</returns>
    IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session);

    /// <summary>
    /// 枚举表字段信息
    /// </summary>
    /// <param name="session">会话</param>
    /// <param name="schemaName">架构名称</param>
    /// <param name="tableName">表名称</param>
    /// <returns>表字段信息</returns>
    IEnumerable<TableColumnInfo> LoadTableColumnInfos(ISQLSession session, string schemaName, string tableName);

    /// <summary>
    /// 枚举表字段信息
    /// </summary>
    /// <param name="session">会话</param>
    /// <param name="schemaName">架构名称</param>
    /// <param name="viewName">视图名称</param>
    /// <returns>视图字段信息</returns>
    IEnumerable<TableColumnInfo> LoadViewColumnInfos(ISQLSession session, string schemaName, string viewName);

    /// <summary>
    /// 枚举表主键信息
    /// </summary>
    /// <param name="session">会话</param>
    /// <returns>表主键信息</returns>
    IEnumerable<TablePKeyInfo> LoadTablePKeyInfos(ISQLSession session);

    /// <summary>
    /// 枚举表主键信息
    /// </summary>
    /// <param name="session">会话</param>
    /// <param name="schemaName">架构名称</param>
    /// <param name="tableName">表名称</param>
    /// <returns>表主键信息</returns>
    TablePKeyInfo LoadTablePKeyInfo(ISQLSession session, string schemaName, string tableName);

    /// <summary>
    /// 枚举表外键信息
    /// </summary>
    /// <param name="session">会话</param>
    /// <returns>表外键信息</returns>
    IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session);

    /// <summary>
    /// 枚举表外键信息
    /// </summary>
    /// <param name="session">会话</param>
    /// <param name="schemaName">架构名称</param>
    /// <param name="tableName">表名称</param>
    /// <returns>表外键信息</returns>
    IEnumerable<TableFKeyInfo> LoadTableFKeyInfos(ISQLSession session, string schemaName, string tableName);
}
