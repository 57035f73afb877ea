/*
 * Registers the KingbaseES backend under "Kingbase" and creates its connection string builders,
 * modelers and session builders, a new object on every access or Get call. The explicit interface
 * members pass through the base class's field registry, description and name.
 */
using System.Runtime.CompilerServices;
using Evmedex.Data.Modelling;

namespace Evmedex.Data.KingbaseES;

[ProviderRegistration("Kingbase", typeof(IDbSQLSessionBuilderProvider))]
internal sealed class KingbaseESSessionBuilderProvider() : SQLSessionBuilderProviderBase("Kingbase", "KindbaseES"), IDbSQLSessionBuilderProvider
{
    public IConnectionStringBuilder ConnectionStringBuilder => new KingbaseESConnectionStringBuilder();
    public IModeler Modeler => new KingbaseESModeler(this);

    public IDbSQLSessionBuilder Get(string connectionString) => new KingbaseESSessionBuilder(this, connectionString);

    IFieldInfoRegistry ISQLSessionBuilderProvider.FieldInfoRegistry => base.FieldInfoRegistry;

    string ISessionBuilderProvider<IDbSQLSession, IDbSQLSessionBuilder, IDbSQLSessionBuilderProvider>.Description => base.Description!;

    string Evmedex.INamed.Name => base.Name!;
}
