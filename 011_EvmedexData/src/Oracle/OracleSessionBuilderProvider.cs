/*
 * Oracle provider registered under the name "Oracle". It creates the modeler once and caches it,
 * returns a new connection string builder on each access, and wraps each connection string in a
 * session builder.
 */
using Evmedex.Data;
using Evmedex.Data.Modelling;

namespace Evmedex.Data.Oracle;

[ProviderRegistration("Oracle", typeof(IDbSQLSessionBuilderProvider))]
internal sealed class OracleSessionBuilderProvider : SQLSessionBuilderProviderBase, IDbSQLSessionBuilderProvider
{
    private IModeler? _Modeller;

    public OracleSessionBuilderProvider() : base("Oracle", "Oracle") { }

    public IModeler Modeler => _Modeller ??= new OracleModeler(this);

    public IConnectionStringBuilder ConnectionStringBuilder => new OracleConnectionStringBuilder();

    public IDbSQLSessionBuilder Get(string connectionString) => new OracleSessionBuilder(this, connectionString);
}
