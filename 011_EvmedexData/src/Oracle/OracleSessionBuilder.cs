/*
 * Holds a provider and a connection string and produces a new, not yet connected OracleSession on
 * each Build. It reports no optional database features.
 */
using Evmedex.Data;

namespace Evmedex.Data.Oracle;

internal sealed class OracleSessionBuilder : IDbSQLSessionBuilder
{
    private readonly string _ConnectionString;

    public OracleSessionBuilder(OracleSessionBuilderProvider provider, string connectionString)
    {
        Provider = provider;
        _ConnectionString = connectionString;
    }

    public DatabaseFeatures Features => DatabaseFeatures.None;

    public IDbSQLSessionBuilderProvider Provider { get; }

    public IDbSQLSession Build() => new OracleSession(this, _ConnectionString);
}
