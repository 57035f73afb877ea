using Evmedex.Collections;
using Evmedex.Data.Modelling;

namespace Evmedex.Data.SQLite
{
    [Evmedex.ProviderRegistration("SQLite", typeof(ILocalSQLSessionBuilderProvider))]
    internal sealed class SQLiteSessionBuilderProvider : SQLSessionBuilderProviderBase, ILocalSQLSessionBuilderProvider
    {
        public SQLiteSessionBuilderProvider()
            : base("SQLite", "SQLite")
        {
            // The modeler receives this provider. It is created in the constructor body, after the
            // base constructor has run.
            Modeler = new SQLiteModeler(this);
            ConnectionStringBuilder = new SQLiteConnectionStringBuilder();
        }

        public IModeler Modeler { get; }

        public IConnectionStringBuilder ConnectionStringBuilder { get; }

        /// <summary>
        /// These explicit interface members forward to the base class members of the same name.
        /// </summary>
        IFieldInfoRegistry ISQLSessionBuilderProvider.FieldInfoRegistry => FieldInfoRegistry;

        string ISessionBuilderProvider<ILocalSQLSession, ILocalSQLSessionBuilder, ILocalSQLSessionBuilderProvider>.Description => Description;

        string INamed.Name => Name;

        /// <summary>
        /// Get takes this provider's own connection string ("Path=...;Readonly=...", as
        /// SQLiteConnectionStringBuilder.Build writes it) and treats its path as GetBuilder does.
        /// </summary>
        public ILocalSQLSessionBuilder Get(string connectionString)
        {
            var info = ConnectionStringBuilder.Parse(connectionString);
            return GetBuilder(info.Path(), info.ReadOnly() ?? false);
        }

        public ILocalSQLSessionBuilder GetBuilder(string path) => GetBuilder(path, false);

        private SQLiteSessionBuilder GetBuilder(string? path, bool readOnly)
        {
            // A null or empty path is replaced with the ":memory:" data source, and any other path
            // is passed through unchanged.
            var options = new SQLiteSessionOptions(string.IsNullOrEmpty(path) ? ":memory:" : path, readOnly);
            return new SQLiteSessionBuilder(this, options);
        }
    }
}
