/*
 * Registers provider types declared through attributes. An assembly-level ProvidersAttribute lists
 * candidate types, and each of those types carries ProviderRegistrationAttribute entries that give
 * a registration name and base type. RegisterProviders reads the assembly attribute, then adds one
 * configurator entry per registration attribute on each listed type, optionally recording the
 * types in a caller-supplied list. Both attributes keep their data in internal properties, so only
 * this assembly reads them.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Evmedex
{
    /// <summary>服务容器注册</summary>
    [AttributeUsage(AttributeTargets.Assembly)]
    public sealed class ProvidersAttribute : Attribute
    {
        /// <summary>
        /// A params array: with no arguments the list is empty and RegisterProviders registers
        /// nothing.
        /// </summary>
        public ProvidersAttribute(params Type[] providerTypes)
        {
            ProviderTypes = providerTypes;
        }

        /// <summary>提供器注册器</summary>
        /// <value>提供器注册器</value>
        internal Type[] ProviderTypes { get;}
    }

    /// <summary>服务容器注册</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ProviderRegistrationAttribute : Attribute
    {
        public ProviderRegistrationAttribute(string name, Type baseType)
        {
            Name = name;
            BaseType = baseType;
        }

        /// <summary>名称</summary>
        /// <value>名称</value>
        internal string Name { get; }

        /// <summary>基类类型</summary>
        /// <value>基类类型</value>
        internal Type BaseType { get; }
    }

    /// <summary>服务容器注册的扩展</summary>
    public static class ProvidersExtensions
    {
        /// <summary>从程序集中的元数据属性批量注册服务容器</summary>
        /// <param name="configurator">程序集集合</param>
        /// <param name="assembly">程序集</param>
        /// <param name="types">注册的类型集合</param>
        /// <returns>程序集集合</returns>
        public static IProvidersConfigurator RegisterProviders(this IProvidersConfigurator configurator,
            Assembly assembly, IList<Type> types = null)
        {
            //取类型
            ProvidersAttribute pa = assembly.GetCustomAttribute<ProvidersAttribute>();
            if (pa != null)
            {
                // Listed types without any ProviderRegistrationAttribute are skipped without
                // error.
                foreach (Type type in pa.ProviderTypes)
                {
                    var pas = type.GetCustomAttributes<ProviderRegistrationAttribute>();
                    foreach (ProviderRegistrationAttribute v in pas)
                    {
                        // Each attribute adds one entry of name, base type and implementing type,
                        // so a class with several attributes is registered once under each.
                        configurator.Add(v.Name, v.BaseType, type);
                        // The type is added once per attribute, so a type with two registrations
                        // appears twice in the list.
                        if (types != null) types.Add(type); //加入
                    }
                }
            }

            // Returns the same configurator for chaining. An assembly without the attribute leaves
            // it unchanged.
            return configurator;
        }
    }
}
