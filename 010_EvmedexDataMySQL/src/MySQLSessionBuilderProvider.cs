/*
 * Registered as the "MySQL" IDbSQLSessionBuilderProvider, it hands out a session builder for each
 * connection string. It keeps one MySQLConnectionStringBuilder for composing and parsing those
 * strings, and creates its modeler on first access, reusing it afterwards.
 */
using Evmedex.Data.Modelling;


namespace Evmedex.Data.MySQL
{
    [ProviderRegistration("MySQL", typeof(IDbSQLSessionBuilderProvider))]
    internal sealed class MySQLSessionBuilderProvider : SQLSessionBuilderProviderBase, IDbSQLSessionBuilderProvider
    {
        public IConnectionStringBuilder ConnectionStringBuilder { get; } = new MySQLConnectionStringBuilder();

        public MySQLSessionBuilderProvider() : base("MySQL", "MySQL")
        {
        }

        private IModeler _Modeller;
        public IModeler Modeler => _Modeller ?? (_Modeller = new MySQLModeler(this));

        public IDbSQLSessionBuilder Get(string connectionString)
        {
            return new MySQLSessionBuilder(this, connectionString);
        }
    }
}
