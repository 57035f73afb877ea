/*
 * Adds UseKingbaseES, which registers the providers found in the assembly containing this code
 * with the configurator.
 */
using System.Reflection;

namespace Evmedex.Data;

public static class ProvidersConfiguratorExtension
{
    public static IProvidersConfigurator UseKingbaseES(this IProvidersConfigurator configurator)
        => configurator.RegisterProviders(Assembly.GetExecutingAssembly(), null);
}
