// Written for the build: the provider list that UseTDengine() (RegisterProviders on this assembly)
// reads.
using Evmedex.Data.TDengine;

[assembly: Evmedex.Providers(typeof(TDengineSessionBuilderProvider))]
