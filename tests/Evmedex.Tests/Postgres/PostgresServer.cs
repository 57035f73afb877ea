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

/// <summary>
/// The test classes that use the PostgreSQL server run one at a time: a session reads the catalog
/// when it connects, and a table that another class drops at that moment reads back a null default.
/// </summary>
[CollectionDefinition("PostgreSQL")]
public sealed class PostgreSQLCollection { }
