/*
 * Registered under the name Postgres, this provider supplies the modeler, connection-string
 * builder and session builders for PostgreSQL.
 */
using Evmedex.Collections;

namespace Evmedex.Data.Postgres;

[ProviderRegistration("Postgres", typeof(IDbSQLSessionBuilderProvider))]
public sealed class PostgreSQLSessionBuilderProvider : SQLSessionBuilderProviderBase, IDbSQLSessionBuilderProvider, INamed
{
	private Modelling.IModeler? _Modeller;

	public PostgreSQLSessionBuilderProvider() : base("Postgres", "Postgres SQL")
	{
	}

	/// <summary>
	/// The modeler is created on first use and reused after that, while each access to the
	/// connection-string builder or each Get call returns a new object.
	/// </summary>
	public Modelling.IModeler Modeler => _Modeller ??= new PostgreSQLModeler(this);

	public IConnectionStringBuilder ConnectionStringBuilder => new PostgreSQLConnectionStringBuilder();

	public IDbSQLSessionBuilder Get(string connectionString) => new PostgreSQLSessionBuilder(this, connectionString);
}
