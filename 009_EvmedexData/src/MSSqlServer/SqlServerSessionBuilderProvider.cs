/*
 * Registered under "MSSql". Creates a session builder for each connection string and a new
 * connection string builder on each access. Creates one modeler lazily on first access and reuses
 * it afterwards.
 */
using Evmedex.Data.Modelling;

namespace Evmedex.Data.MSSqlServer;

[ProviderRegistration("MSSql", typeof(IDbSQLSessionBuilderProvider))]
internal sealed class SqlServerSessionBuilderProvider() : SQLSessionBuilderProviderBase("MSSql", "Microsoft SQL Server"), IDbSQLSessionBuilderProvider
{
	private IModeler? _Modeller;

	public IModeler Modeler => _Modeller ??= new SqlServerModeler(this);
	public IConnectionStringBuilder ConnectionStringBuilder => new SqlServerConnectionStringBuilder();

	public IDbSQLSessionBuilder Get(string connectionString) => new SqlServerSessionBuilder(this, connectionString);
}
