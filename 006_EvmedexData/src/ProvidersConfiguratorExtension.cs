using System.Reflection;

using Evmedex;

namespace Evmedex.Data;

public static class ProvidersConfiguratorExtension
{
    /// <summary>
    /// Registers every provider found in this assembly, which is the one holding the DB2 types.
    /// </summary>
    public static IProvidersConfigurator UseDB2(this IProvidersConfigurator configurator)
    {
        return configurator.RegisterProviders(Assembly.GetExecutingAssembly());
    }
}
