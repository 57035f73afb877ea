/*
 * UseDB2 passes this assembly, whose Providers attribute names the DB2 session builder provider,
 * to RegisterProviders and returns that call's result.
 */
using System.Reflection;

using Evmedex;

[assembly: Providers(typeof(Evmedex.Data.DB2.DB2SessionBuilderProvider))]

namespace Evmedex.Data;

public static class ProvidersConfiguratorExtension
{
    public static IProvidersConfigurator UseDB2(this IProvidersConfigurator configurator)
    {
        return configurator.RegisterProviders(Assembly.GetExecutingAssembly());
    }
}
