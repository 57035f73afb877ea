/*
 * Lets a column or expression be appended to a statement fluently: each call passes the
 * alias-requiring source set to the item's Build and returns the same builder for chaining.
 */
using Evmedex.Collections;

namespace Evmedex.Data;

internal static class SQLStatementBuilderExtensions
{
    public static SQLStatementBuilder Append(this SQLStatementBuilder builder, SelectColumn column, IntegerSet aliasReqSources)
    {
        column.Build(builder, aliasReqSources);
        return builder;
    }
    public static SQLStatementBuilder Append(this SQLStatementBuilder builder, SelectExpression expression, IntegerSet aliasReqSources)
    {
        expression.Build(builder, aliasReqSources);
        return builder;
    }
}
