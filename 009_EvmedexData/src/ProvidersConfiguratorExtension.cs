/*
 * Adds UseMSSql to provider configurators, registering the providers found in this code's
 * assembly.
 */
using System.Reflection;

namespace Evmedex.Data;

public static class ProvidersConfiguratorExtension
{
    extension(IProvidersConfigurator configurator)
    {
        public IProvidersConfigurator UseMSSql() => configurator.RegisterProviders(Assembly.GetExecutingAssembly());
    }
}
