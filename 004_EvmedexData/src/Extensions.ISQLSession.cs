/*
 * Creates executors on a session, either from an SQLStatementBuilder or from a callback that fills
 * a new builder, passing the optional body through. It also reads the last row id as a nullable
 * int.
 */
using System;

namespace Evmedex.Data;

public static partial class Extensions
{
	public static IExecutor NewExecutor(this ISQLSession session, SQLStatementBuilder statementBuilder, string? body = null)
		=> statementBuilder.CreateExecutor(session, body);

	public static IExecutor NewExecutor(this ISQLSession session, Action<SQLStatementBuilder> action, string? body = null)
		=> SQLStatementBuilder.Create(action)
			.CreateExecutor(session, body);

	public static int? GetLastRowId32(this IDbSQLSession session, string table)
		=> (int?)session.GetLastRowId(table);
}
