using Evmedex.Collections;

namespace Evmedex.Data;

// SQLStatementBuilder 类的扩展方法
internal static class SQLStatementBuilderExtensions
{
    /// <summary>
    /// 添加一个列标识到 SQL 语句构建器中，可以按需添加源的别名
    /// </summary>
    /// <param name="builder">SQL 语句构建器</param>
    /// <param name="aliasReqSources">产生别名的源标识表</param>
    public static SQLStatementBuilder Append(this SQLStatementBuilder builder, SelectColumn column, IntegerSet aliasReqSources)
    {
        // Only columns whose source ID is in the set are written with their source alias.
        column.Build(builder, aliasReqSources);
        return builder;
    }
    /// <summary>
    /// 添加一个表达式到 SQL 语句构建器中
    /// </summary>
    /// <param name="builder">SQL 语句构建器</param>
    /// <param name="aliasReqSources">产生别名的源标识表</param>
    public static SQLStatementBuilder Append(this SQLStatementBuilder builder, SelectExpression expression, IntegerSet aliasReqSources)
    {
        // The ID set is passed down so nested columns use the same alias decisions as the
        // surrounding clause.
        expression.Build(builder, aliasReqSources);
        return builder;
    }
}
