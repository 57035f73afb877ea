/*
 * Registers this provider under the ProviderRegistration key and creates its parts on demand. Each
 * read of ConnectionStringBuilder or Modeler makes a new instance, and Get wraps a connection
 * string in a session builder whose sessions later read the field registry from here.
 */
using Evmedex.Collections;
using Evmedex.Data;
using Evmedex.Data.Modelling;

namespace Evmedex.Data.Dameng
{
    [ProviderRegistration("Dameng", typeof(IDbSQLSessionBuilderProvider))]
    internal sealed class DamengSessionBuilderProvider : SQLSessionBuilderProviderBase, IDbSQLSessionBuilderProvider
    {
        public DamengSessionBuilderProvider()
            : base("Dameng", "Wuhan Dameng")
        { }

        public IConnectionStringBuilder  ConnectionStringBuilder => new DamengConnectionStringBuilder();
        public IModeler                  Modeler                 => new DamengModeler(this);



        public IDbSQLSessionBuilder Get(string connectionString)
            => new DamengSessionBuilder(this, connectionString);

        /// <summary>
        /// These explicit interface members forward to the base class's FieldInfoRegistry,
        /// Description and Name.
        /// </summary>
        IFieldInfoRegistry ISQLSessionBuilderProvider.FieldInfoRegistry => FieldInfoRegistry;
        string ISessionBuilderProvider<IDbSQLSession, IDbSQLSessionBuilder, IDbSQLSessionBuilderProvider>.Description => Description;
        string INamed.Name => Name;
    }
}
