/*
 * Marks this assembly with the Dameng session builder provider type, and UseDameng passes this
 * assembly to RegisterProviders.
 */
using System.Reflection;

[assembly: Evmedex.Providers(typeof(Evmedex.Data.Dameng.DamengSessionBuilderProvider))]

namespace Evmedex.Data;

public static class ProvidersConfiguratorExtension {
    public static IProvidersConfigurator UseDameng(this IProvidersConfigurator configurator) {
        // GetExecutingAssembly returns the assembly holding this code, which carries the provider
        // attribute above.
        return configurator.RegisterProviders(Assembly.GetExecutingAssembly());
    }
}
