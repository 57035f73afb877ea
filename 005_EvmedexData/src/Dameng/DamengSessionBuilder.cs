using Evmedex.Collections;
using Evmedex.Data.Modelling;

namespace Evmedex.Data.Dameng
{
    /// <summary>
    /// Holds the connection string and provider. Each Build call returns a separate session with
    /// its own connection.
    /// </summary>
    internal sealed class DamengSessionBuilder : IDbSQLSessionBuilder
    {
        private readonly DamengSessionBuilderProvider _Provider;
        private readonly string                       _ConnectionString;

        public DamengSessionBuilder(DamengSessionBuilderProvider provider, string connectionString)
        {
            _Provider         = provider;
            _ConnectionString = connectionString;
        }

        public IDbSQLSessionBuilderProvider Provider => _Provider;
        public string ConnectionString => _ConnectionString;
        /// <summary>
        /// Advertises bulk copy, which the session implements with InsertBulkBy; merge, backup and
        /// purge it does not implement.
        /// </summary>
        public DatabaseFeatures Features => DatabaseFeatures.Bulkcopy;

        public IDbSQLSession Build()
        {
            return new DamengSession(this);
        }
    }
}
