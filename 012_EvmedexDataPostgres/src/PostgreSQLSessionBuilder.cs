/*
 * Holds one connection string and hands out new PostgreSQL sessions for it, advertising bulk copy,
 * JSON, array and purge support.
 */
namespace Evmedex.Data.Postgres;

internal sealed class PostgreSQLSessionBuilder(PostgreSQLSessionBuilderProvider provider, string connectionString) : IDbSQLSessionBuilder
{
	private readonly string _ConnectionString = connectionString;

	public DatabaseFeatures Features => DatabaseFeatures.Bulkcopy | DatabaseFeatures.Json | DatabaseFeatures.Array | DatabaseFeatures.Purge;

	public IDbSQLSessionBuilderProvider Provider { get; } = provider;

	/// <summary>
	/// Each call creates a fresh session over the same connection string.
	/// </summary>
	public IDbSQLSession Build() => new PostgreSQLSession(this, _ConnectionString);
}
