/*
 * Registered as "SqlServer", this factory creates a session builder for each connection string and
 * a new connection string builder on every access. The modeler is built on first access and then
 * reused.
 */
using Evmedex.Data.Modelling;

namespace Evmedex.Data.SqlServer;

// Sql Server会话工厂
[ProviderRegistration("SqlServer", typeof(IDbSQLSessionBuilderProvider))]
internal sealed class SqlServerSessionBuilderProvider : SQLSessionBuilderProviderBase, IDbSQLSessionBuilderProvider
{
    private IModeler? _Modeller;

    public SqlServerSessionBuilderProvider() : base("SqlServer", "Microsoft SQL Server")
    {
    }

    public IModeler Modeler => _Modeller ??= new SqlServerModeler(this);

    public IConnectionStringBuilder ConnectionStringBuilder => new SqlServerConnectionStringBuilder();

    public IDbSQLSessionBuilder Get(string connectionString)
    {
        return new SqlServerSessionBuilder(this, connectionString);
    }
}
