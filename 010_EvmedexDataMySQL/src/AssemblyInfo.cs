// Written for the build: the assembly-level list that UseMySQL() (RegisterProviders) scans.
[assembly: Evmedex.Providers(typeof(Evmedex.Data.MySQL.MySQLSessionBuilderProvider))]
