/*
 * Holds a provider and a connection string, creates a new SqlServerSession from them on every
 * Build call, and reports DatabaseFeatures.All.
 */
namespace Evmedex.Data.MSSqlServer;

internal sealed class SqlServerSessionBuilder(SqlServerSessionBuilderProvider provider, string connectionString) : IDbSQLSessionBuilder
{
	private readonly string _ConnectionString = connectionString;

	public DatabaseFeatures Features => DatabaseFeatures.All;
	public IDbSQLSessionBuilderProvider Provider { get; } = provider;

	public IDbSQLSession Build() => new SqlServerSession(this, _ConnectionString);
}
