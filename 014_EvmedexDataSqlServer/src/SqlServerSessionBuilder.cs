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
    /// Capabilities this provider reports to callers for SQL generation.
    /// </summary>
    public DatabaseFeatures Features =>
        DatabaseFeatures.ScalarFunction |
        DatabaseFeatures.TableValuedFunction |
        DatabaseFeatures.DefaultConstraint |
        DatabaseFeatures.PagingSkipTake;

    public IDbSQLSessionBuilderProvider Provider { get; }

    public IDbSQLSession Build()
    {
        return new SqlServerSession(this, _ConnectionString);
    }

    public override string ToString()
    {
        // The output includes the full connection string, password included.
        return "Sql Server=" + _ConnectionString;
    }
}
