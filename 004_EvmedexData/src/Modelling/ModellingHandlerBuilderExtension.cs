/*
 * Registers modelling handlers on a builder: each method creates one handler from its arguments
 * and returns whatever the builder's Add returns, so calls can be chained. The table-set methods
 * first hand the new handler to a caller-supplied action so tag columns can be declared before it
 * is registered.
 */
using System;

namespace Evmedex.Data.Modelling;

/// <summary>
/// <see cref="IModellingHandlerBuilder"/>的扩展方法
/// </summary>
public static class ModellingHandlerBuilderExtension
{
    public static IModellingHandlerBuilder AddIgnoreSchema(this IModellingHandlerBuilder builder, string schemaName)
    {
        // The handler comes from the SchemaModellingHandler.Ignore factory for the given schema
        // name.
        return builder.Add(SchemaModellingHandler.Ignore(schemaName));
    }

    public static IModellingHandlerBuilder AddIgnoreTable(this IModellingHandlerBuilder builder, string schemaName, string tableName)
    {
        return builder.Add(new IgnoreTableModellingHandler(schemaName, tableName));
    }

    public static IModellingHandlerBuilder AddRegexIgnoreTable(this IModellingHandlerBuilder builder, string regexPattern)
    {
        return builder.Add(new RegexIgnoreTableModellingHandler(regexPattern));
    }

    /// <summary>
    /// 添加对匹配正则表达式表的表集建模处理器
    /// </summary>
    /// <param name="builder">建模处理器构建器</param>
    /// <param name="tableId">表集ID</param>
    /// <param name="tableName">表集名</param>
    /// <param name="tableSymbol">表集符号</param>
    /// <param name="tableComment">表集描述</param>
    /// <param name="regexPattern">表名匹配正则表达式</param>
    /// <param name="tagsSetting">标签设置</param>
    /// <returns>建模处理器构建器</returns>
    public static IModellingHandlerBuilder AddRegexTableSet(
        this IModellingHandlerBuilder builder,
        string tableId,
        string tableName,
        string tableSymbol,
        string tableComment,
        string regexPattern,
        Action<IRegexTableSetRuler> tagsSetting)
    {
        var handler = new RegexTableSetModellingHandler(tableId, tableName, tableSymbol, tableComment, regexPattern);
        // The action runs immediately and must not be null; the tags it declares are in place
        // before the handler is added.
        tagsSetting(handler);
        return builder.Add(handler);
    }

    /// <summary>
    /// 添加对匹配指定表查询的表集建模处理器
    /// </summary>
    /// <param name="builder">建模处理器构建器</param>
    /// <param name="tableId">表集ID</param>
    /// <param name="tableName">表集名</param>
    /// <param name="tableSymbol">表集符号</param>
    /// <param name="tableComment">表集描述</param>
    /// <param name="usageTable">提供表信息的查询表</param>
    /// <param name="tagsSetting">标签设置</param>
    /// <param name="tableNameColumnIndex">表名所在列索引</param>
    /// <param name="commentColumnIndex">备注所在列索引</param>
    /// <returns>建模处理器构建器</returns>
    public static IModellingHandlerBuilder AddUsageTableSet(
        this IModellingHandlerBuilder builder,
        string tableId,
        string tableName,
        string tableSymbol,
        string tableComment,
        string usageTable,
        Action<IUsageTableSetRuler> tagsSetting,
        int tableNameColumnIndex,
        int? commentColumnIndex = null
        )
    {
        // A missing comment column index becomes -1, which the handler reads as no comment column,
        // so every subtable comment is then null.
        var handler = new UsageTableSetModellingHandler(tableId, tableName, tableSymbol, tableComment, usageTable, tableNameColumnIndex, commentColumnIndex ?? -1);
        // Tag columns must be declared here, before Initialize runs the query, because the number
        // of tag values read per row is fixed by how many were declared by then.
        tagsSetting(handler);
        return builder.Add(handler);
    }
}
