using System.Data.Common;
using Evmedex.Data;

namespace Evmedex.Tests.KingbaseES;

/// <summary>
/// The PostgreSQL server that test.sh starts (EVMEDEX_POSTGRES), reached through the registered
/// "Kingbase" provider with a connection string of its own form, made by its builder.
/// </summary>
internal static class KingbaseESServer
{
	public static IDbSQLSessionBuilderProvider Provider
		=> DataProviderFactory.Create(c => c.UseKingbaseES()).GetRequiredDbProvider("Kingbase");

	/// <summary>
	/// The server's parts in the form the provider's builder writes (the port after the host).
	/// </summary>
	public static string ConnectionString
	{
		get
		{
			var postgres = new DbConnectionStringBuilder { ConnectionString = Environment.GetEnvironmentVariable("EVMEDEX_POSTGRES")
				?? throw new InvalidOperationException("EVMEDEX_POSTGRES is not set: run the tests through test.sh, which starts PostgreSQL and exports it.") };
			return $"host={postgres["Host"]},{postgres["Port"]};database={postgres["Database"]};user id={postgres["Username"]};password={postgres["Password"]}";
		}
	}

	public static IDbSQLSession Open() => Provider.Get(ConnectionString).Build();

	public static void Run(string sql)
	{
		using var session = Open();
		session.NewExecutor(sql).Execute();
		session.Commit();
	}
}
