// Written for the build: the provider list that UseTDengine() (RegisterProviders on this assembly)
// reads, and the test project that reaches the driver's binders and the command-text resolver.
using System.Runtime.CompilerServices;
using Evmedex.Data.TDengine;

[assembly: Evmedex.Providers(typeof(TDengineSessionBuilderProvider))]
[assembly: InternalsVisibleTo("Evmedex.Tests")]
