/*
 * Registers DB2 under the name DB2 as an IDbSQLSessionBuilderProvider and serves as its entry
 * point: Get wraps a connection string in a new DB2SQLSessionBuilder, ConnectionStringBuilder
 * returns a fresh DB2ConnectionStringBuilder on each access, and Modeler creates one DB2Modeler on
 * first use and reuses it.
 */
using Evmedex.Collections;
using Evmedex.Data.Modelling;
using IBM.Data.Db2;

namespace Evmedex.Data.DB2 {

    [ProviderRegistration("DB2", typeof(IDbSQLSessionBuilderProvider))]
    internal sealed class DB2SessionBuilderProvider : SQLSessionBuilderProviderBase, IDbSQLSessionBuilderProvider, INamed {

        private IModeler _Modeller;

        public DB2SessionBuilderProvider() : base("DB2", "IBM DB2") {
        }

        /// <inheritdoc/>
        public IModeler Modeler => _Modeller ?? (_Modeller = new DB2Modeler(this));

        /// <inheritdoc/>
        public IConnectionStringBuilder ConnectionStringBuilder => new DB2ConnectionStringBuilder();

        /// <inheritdoc/>
        public IDbSQLSessionBuilder Get(string connectionString) => new DB2SQLSessionBuilder(this, connectionString);

        #region 显式实现

        /// <summary>
        /// These explicit members forward to the base class's FieldInfoRegistry, Description and
        /// Name.
        /// </summary>
        IFieldInfoRegistry ISQLSessionBuilderProvider.FieldInfoRegistry => FieldInfoRegistry;
        string ISessionBuilderProvider<IDbSQLSession, IDbSQLSessionBuilder, IDbSQLSessionBuilderProvider>.Description => Description;

        string INamed.Name => Name;

        #endregion
    }

}
