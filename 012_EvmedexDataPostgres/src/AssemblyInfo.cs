// Written for the build: the provider list that UsePostgres() (RegisterProviders on this assembly)
// reads.
using Evmedex.Data.Postgres;

[assembly: Evmedex.Providers(typeof(PostgreSQLSessionBuilderProvider))]
