using Evmedex.Data;

namespace Evmedex.Tests.MySQL;

/// <summary>
/// The MariaDB server that test.sh starts; its connection string comes from EVMEDEX_MYSQL.
/// </summary>
internal static class MySQLServer
{
    public static string ConnectionString => Environment.GetEnvironmentVariable("EVMEDEX_MYSQL")
        ?? throw new InvalidOperationException("EVMEDEX_MYSQL is not set: run `bash test.sh`, which starts MariaDB and exports it.");

    public static IDbSQLSessionBuilderProvider Provider
        => DataProviderFactory.Create(c => c.UseMySQL()).GetRequiredDbProvider("MySQL");

    public static IDbSQLSession Open() => Provider.Get(ConnectionString).Build();
}
