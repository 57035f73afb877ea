/*
 * Lets one UsePostgres call register every provider defined in this assembly on the configurator.
 */
using Evmedex.Data.Postgres;
using System.Reflection;

namespace Evmedex.Data;
public static class Extensions
{
    public static IProvidersConfigurator UsePostgres(this IProvidersConfigurator configurator)
    {
        return configurator.RegisterProviders(Assembly.GetExecutingAssembly());
    }
}
