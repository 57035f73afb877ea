/*
 * GetSession simply calls Build. The Build overloads let a callback fill an
 * InternalConnectionInfoBuilder over the builder's Parts; the second overload also passes the
 * caller's state as an extra argument.
 */
using System;

namespace Evmedex.Data;

public static partial class Extensions
{
	public static IDbSQLSession GetSession(this IDbSQLSessionBuilder builder)
		 => builder.Build();

	public static IConnectionInfo Build(this IConnectionStringBuilder builder, Action<IConnectionInfoBuilder> action)
	{
		var infoBuilder = new InternalConnectionInfoBuilder(builder.Parts);
		action(infoBuilder);
		return infoBuilder.Build();
	}

	public static IConnectionInfo Build<T>(this IConnectionStringBuilder builder, T state, Action<IConnectionInfoBuilder, T> action)
	{
		var infoBuilder = new InternalConnectionInfoBuilder(builder.Parts);
		action(infoBuilder, state);
		return infoBuilder.Build();
	}
}
