// Lets UseSqlServer() (RegisterProviders of this assembly) find the provider.
[assembly: Evmedex.Providers(typeof(Evmedex.Data.SqlServer.SqlServerSessionBuilderProvider))]
