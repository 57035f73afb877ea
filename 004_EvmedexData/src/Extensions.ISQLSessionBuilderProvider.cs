/*
 * Checks connection information against the provider's connection string layout, then asks the
 * provider for a session builder. The two overloads do the same for IDbSQLSessionBuilderProvider
 * and ILocalSQLSessionBuilderProvider.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Data;

public static partial class Extensions
{
	public static IDbSQLSessionBuilder Get(this IDbSQLSessionBuilderProvider sessionBuilderProvider, IConnectionInfo conectionInfo)
	{
		// Every Required part is checked with CheckKey, and all missing keys are gathered first. A
		// single InvalidOperationException then lists them comma-joined, such as A,B, before any
		// connection string is built.
		var ps = sessionBuilderProvider.ConnectionStringBuilder.Parts.Where(p => p.Redundancy == ConnectionInfoPartRedundancy.Required);
		var l = new List<string>();
		foreach (var p in ps)
		{
			if (!conectionInfo.CheckKey(p.Layout))
			{
				l.Add(p.Layout.Key);
			}
		}
		if (l.Count > 0)
		{
			throw new InvalidOperationException(@"连接信息缺省必要的字段：" + string.Join(",", l));
		}
		var connectionSring = sessionBuilderProvider.ConnectionStringBuilder.Build(conectionInfo);
		return sessionBuilderProvider.Get(connectionSring);
	}

	public static ILocalSQLSessionBuilder Get(this ILocalSQLSessionBuilderProvider sessionBuilderProvider, IConnectionInfo conectionInfo)
	{
		var ps = sessionBuilderProvider.ConnectionStringBuilder.Parts.Where(p => p.Redundancy == ConnectionInfoPartRedundancy.Required);
		var l = new List<string>();
		foreach (var p in ps)
		{
			if (!conectionInfo.CheckKey(p.Layout))
			{
				l.Add(p.Layout.Key);
			}
		}
		if (l.Count > 0)
		{
			throw new InvalidOperationException(@"连接信息缺省必要的字段：" + string.Join(",", l));
		}
		var connectionSring = sessionBuilderProvider.ConnectionStringBuilder.Build(conectionInfo);
		return sessionBuilderProvider.Get(connectionSring);
	}
}
