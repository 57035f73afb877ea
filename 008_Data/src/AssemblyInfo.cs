// Written for the build: the provider list that UseKingbaseES() (RegisterProviders on this
// assembly) reads.
using Evmedex.Data.KingbaseES;

[assembly: Evmedex.Providers(typeof(KingbaseESSessionBuilderProvider))]
