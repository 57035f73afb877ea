/*
 * Registers the providers found in this assembly with the configurator and returns whatever
 * RegisterProviders returns.
 */
namespace Evmedex.Data
{
    public static class Extensions
    {
        public static IProvidersConfigurator UseDuckDB(this IProvidersConfigurator configurator)
        {
            return configurator.RegisterProviders(System.Reflection.Assembly.GetExecutingAssembly(), null);
        }
    }
}
