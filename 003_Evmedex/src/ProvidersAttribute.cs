/*
 * Lists, at assembly level, the provider types that RegisterProviders inspects for registration
 * attributes.
 */
using System;

namespace Evmedex
{
    [AttributeUsage(AttributeTargets.Assembly)]
    sealed public class ProvidersAttribute : Attribute
    {
        public ProvidersAttribute(params Type[] providerTypes)
        {
            ProviderTypes = providerTypes;
        }

        internal Type[] ProviderTypes { get; }
    }
}
