/*
 * Binds a provider to one connection string and makes sessions from it. Each Build call returns a
 * new MySQLSession that has not connected yet; its connection opens on first use, so building a
 * session performs no I/O.
 */
namespace Evmedex.Data.MySQL
{

    internal sealed class MySQLSessionBuilder : IDbSQLSessionBuilder
    {
        private readonly string _ConnectionString;

        public MySQLSessionBuilder(MySQLSessionBuilderProvider provider, string connectionString)
        {
            Provider = provider;
            _ConnectionString = connectionString;
        }

        /// <summary>
        /// The session bulk-loads (InsertBulkBy); its Purge, Backup and merger throw NotSupportedException.
        /// </summary>
        public DatabaseFeatures Features => DatabaseFeatures.Bulkcopy;

        public IDbSQLSessionBuilderProvider Provider { get; }

        public IDbSQLSession Build()
        {
            return new MySQLSession(this, _ConnectionString);
        }
    }
}
