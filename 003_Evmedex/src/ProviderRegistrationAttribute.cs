/*
 * Marks a provider class with a name and a base type. One class may carry several of these, and
 * RegisterProviders reads each one.
 */
using System;

namespace Evmedex
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    sealed public class ProviderRegistrationAttribute : Attribute
    {
        public ProviderRegistrationAttribute(string name, Type baseType)
        {
            Name = name;
            BaseType = baseType;
        }

        internal string Name { get; }
        internal Type BaseType { get; }
    }
}
