/*
 * Names a provider type for this assembly and adds UseOracle, which registers the executing
 * assembly's providers with a configurator.
 */
[assembly: Evmedex.Providers(typeof(Evmedex.Data.Oracle.OracleSessionBuilderProvider))]

namespace Evmedex.Data
{
    public static class ProvidersConfiguratorExtension
    {
        public static IProvidersConfigurator UseOracle(this IProvidersConfigurator configurator)
        {
            return configurator.RegisterProviders(System.Reflection.Assembly.GetExecutingAssembly(), default);
        }
    }
}
