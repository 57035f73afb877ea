/*
 * Pairs one connection string with the provider that created it and hands out sessions. Each Build
 * call returns a new SqlServerSession that refers back to this builder, so sessions do not share a
 * connection or a transaction. ToString prefixes the stored string with "Sql Server=".
 */
namespace Evmedex.Data.SqlServer;

internal sealed class SqlServerSessionBuilder : IDbSQLSessionBuilder
{
    private readonly string _ConnectionString;

    public SqlServerSessionBuilder(SqlServerSessionBuilderProvider provider, string connectionString)
    {
        Provider = provider;
        _ConnectionString = connectionString;
    }

    /// <summary>
    /// What the session implements: bulk copy, MERGE (SqlServerSessionExtension.Merge), xml columns,
    /// backup/restore.
    /// </summary>
    public DatabaseFeatures Features =>
        DatabaseFeatures.Bulkcopy |
        DatabaseFeatures.Merge |
        DatabaseFeatures.Xml |
        DatabaseFeatures.Backup;

    public IDbSQLSessionBuilderProvider Provider { get; }

    public IDbSQLSession Build()
    {
        return new SqlServerSession(this, _ConnectionString);
    }

    public override string ToString()
    {
        return "Sql Server=" + _ConnectionString;
    }
}
