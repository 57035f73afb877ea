using Evmedex.Data;

namespace Evmedex.Tests.Postgres;

/// <summary>
/// The PostgreSQL server that test.sh starts, reached through EVMEDEX_POSTGRES and the registered
/// provider.
/// </summary>
internal static class PostgresServer
{
	public static string ConnectionString => Environment.GetEnvironmentVariable("EVMEDEX_POSTGRES")
		?? throw new InvalidOperationException("EVMEDEX_POSTGRES is not set: run the tests through test.sh, which starts PostgreSQL and exports it.");

	public static IDbSQLSessionBuilderProvider Provider
		=> DataProviderFactory.Create(c => c.UsePostgres()).GetRequiredDbProvider("Postgres");

	public static IDbSQLSession Open() => Provider.Get(ConnectionString).Build();
}
