/*
 * UseMySQL passes the executing assembly to the configurator's RegisterProviders and returns that
 * call's result.
 */
namespace Evmedex.Data;

using System.Reflection;

public static class ProvidersConfiguratorExtension
{
    public static IProvidersConfigurator UseMySQL(this IProvidersConfigurator configurator)
    {
        return configurator.RegisterProviders(Assembly.GetExecutingAssembly());
    }
}
