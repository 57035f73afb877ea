/*
 * Registers every provider listed in an assembly's ProvidersAttribute with the configurator, once
 * per ProviderRegistrationAttribute on each type, and returns the configurator for chaining.
 */
using System.Collections.Generic;
using System.Reflection;

namespace Evmedex
{
    public static class ProvidersExtensions
    {
        public static IProvidersConfigurator RegisterProviders(this IProvidersConfigurator configurator, Assembly assembly, IList<System.Type> types = null)
        {
            var attr = assembly.GetCustomAttribute<ProvidersAttribute>();

            if (attr != null)
            {
                foreach (var type in attr.ProviderTypes)
                {
                    foreach (var regAttr in type.GetCustomAttributes<ProviderRegistrationAttribute>())
                    {
                        configurator.Add(regAttr.Name, regAttr.BaseType, type);

                        // The optional list receives the type once per registration, so a type
                        // with two attributes appears twice, and a type with none is neither
                        // registered nor listed.
                        types?.Add(type);
                    }
                }
            }

            return configurator;
        }
    }
}
