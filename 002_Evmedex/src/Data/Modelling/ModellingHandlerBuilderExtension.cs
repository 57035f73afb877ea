using System;

namespace Evmedex.Data.Modelling
{
    /// <summary>
    /// <see cref="IModellingHandlerBuilder"/> 的扩展方法类。
    /// </summary>
    public static class ModellingHandlerBuilderExtension
    {
        /// <summary>
        /// 注册忽略指定模式的建模处理器。
        /// </summary>
        /// <param name="builder">建模处理构建器。</param>
        /// <param name="schemaName">需要被忽略的模式名称。</param>
        /// <returns>返回建模处理构建器。</returns>
        public static IModellingHandlerBuilder AddIgnoreSchema(this IModellingHandlerBuilder builder, string schemaName)
        {
            // Skips every schema with this name, case-insensitively, together with all of its
            // tables.
            return builder.Add(SchemaModellingHandler.Ignore(schemaName));
        }

        /// <summary>
        /// 注册忽略指定表的建模处理器。
        /// </summary>
        /// <param name="builder">建模处理构建器。</param>
        /// <param name="schemaName">需要被忽略的模式名称。</param>
        /// <param name="tableName">需要被忽略的表名称。</param>
        /// <returns>返回建模处理构建器。</returns>
        public static IModellingHandlerBuilder AddIgnoreTable(this IModellingHandlerBuilder builder, string schemaName, string tableName)
        {
            // Skips exactly one table, matched by both its schema and table name,
            // case-insensitively.
            return builder.Add(new IgnoreTableModellingHandler(schemaName, tableName));
        }

        /// <summary>
        /// 注册使用匹配忽略指定表的建模处理器。
        /// </summary>
        /// <param name="builder">建模处理构建器。</param>
        /// <param name="regexPattern">使用正则表达式匹配需要被忽略的表。</param>
        /// <returns>返回建模处理构建器。</returns>
        public static IModellingHandlerBuilder AddRegexIgnoreTable(this IModellingHandlerBuilder builder, string regexPattern)
        {
            // Skips every table whose "schema.table" text matches the pattern anywhere.
            return builder.Add(new RegexIgnoreTableModellingHandler(regexPattern));
        }

        /// <summary>
        /// 注册使用正则匹配<see cref="TableSetDefinition"/>表集定义的建模处理器。
        /// </summary>
        /// <param name="builder">建模处理构建器。</param>
        /// <param name="tableId">表消息依赖ID。</param>
        /// <param name="tableName">表消息名称。</param>
        /// <param name="tableSymbol">表消息符号。</param>
        /// <param name="tableComment">表消息注释。</param>
        /// <param name="regexPattern">使用正则表达式匹配生成表集中标签值的正则表达式。</param>
        /// <param name="tagsSetting">标签值设置。</param>
        /// <returns>返回建模处理构建器。</returns>
        public static IModellingHandlerBuilder AddRegexTableSet(this IModellingHandlerBuilder builder, string tableId, string tableName, string tableSymbol, string tableComment, string regexPattern, Action<IRegexTableSetRuler> tagsSetting)
        {
            // The tag rules are configured before registration, so the handler is complete before
            // Build takes its snapshot.
            RegexTableSetModellingHandler regexTableSetModellingHandler = new RegexTableSetModellingHandler(tableId, tableName, tableSymbol, tableComment, regexPattern);
            tagsSetting(regexTableSetModellingHandler);
            return builder.Add(regexTableSetModellingHandler);
        }

        /// <summary>
        /// 注册使用匹配<see cref="TableSetDefinition"/>虚拟表的建模处理器。
        /// </summary>
        /// <param name="builder">建模处理构建器。</param>
        /// <param name="tableId">表依赖ID。</param>
        /// <param name="tableName">表名称。</param>
        /// <param name="tableSymbol">表符号。</param>
        /// <param name="tableComment">表注释。</param>
        /// <param name="usageTable">使用目标SQL语句创建表集的标签配置与子表集（支持<see cref="SchemaDefinition.Name"/>，一个表集中的所有子表均使用第一个捕获的架构名）。</param>
        /// <param name="tagsSetting">标签值设置。</param>
        /// <param name="tableNameColumnIndex">子表名称列索引。</param>
        /// <param name="commentColumnIndex">子表注释列索引（可选）。</param>
        /// <returns>返回建模处理构建器。</returns>
        public static IModellingHandlerBuilder AddUsageTableSet(this IModellingHandlerBuilder builder, string tableId, string tableName, string tableSymbol, string tableComment, string usageTable, Action<IUsageTableSetRuler> tagsSetting, int tableNameColumnIndex, int? commentColumnIndex = null)
        {
            // A null comment column index becomes -1, which means no comment is read.
            UsageTableSetModellingHandler usageTableSetModellingHandler = new UsageTableSetModellingHandler(tableId, tableName, tableSymbol, tableComment, usageTable, tableNameColumnIndex, commentColumnIndex ?? -1);
            // The tag columns must be added here, because Initialize reads them while running the
            // query.
            tagsSetting(usageTableSetModellingHandler);
            return builder.Add(usageTableSetModellingHandler);
        }

    }
}
