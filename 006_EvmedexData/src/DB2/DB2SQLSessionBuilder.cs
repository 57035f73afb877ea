/*
 * Holds a provider and a connection string and hands out DB2 sessions; each Build call creates a
 * new, separate DB2Session over that same string, which opens its connection only when first used.
 */
namespace Evmedex.Data.DB2 {

    /// <summary>
    /// DB2数据源连接的构造器。
    /// </summary>
    internal sealed class DB2SQLSessionBuilder : IDbSQLSessionBuilder {

        private readonly string _ConnectionString;

        public DB2SQLSessionBuilder(DB2SessionBuilderProvider provider, string connectionString) {
            Provider = provider;
            _ConnectionString = connectionString;
        }

        public DatabaseFeatures Features => DatabaseFeatures.Bulkcopy;

        public IDbSQLSessionBuilderProvider Provider { get; }

        public IDbSQLSession Build() {
            return new DB2Session(this, _ConnectionString);
        }

    }

}
