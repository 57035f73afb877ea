/*
 * Builds a name-based provider factory. Create runs the caller's configure callback against a
 * configurator that records name, base type and implementation type triples, then hands them to
 * the factory, which groups them by base type into case-insensitive name maps. Each Get method
 * looks in the map for its own interface and creates a new instance on every call, returning null
 * when nothing fits; each GetRequired method throws InvalidOperationException instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Data;

public static class DataProviderFactory {
    private sealed class ProviderConfiguration {
        public ProviderConfiguration(string name, Type baseType, Type implementedType) {
            Name = name;
            BaseType = baseType;
            ImplementedType = implementedType;
        }

        public string Name { get; }

        public Type BaseType { get; }

        public Type ImplementedType { get; }
    }

    private sealed class InternalProvidersConfigurator : IProvidersConfigurator, IEnumerable<ProviderConfiguration> {
        private readonly List<ProviderConfiguration> _ProviderConfigs = [];

        /// <summary>
        /// The constraint checks at compile time that TImp derives from T. The Type overload below
        /// has no such check, so a mismatched pair is only noticed at lookup, where the cast in
        /// TryGet yields null and the lookup reports not found.
        /// </summary>
        public IProvidersConfigurator Add<T, TImp>(string name) where T : class where TImp : class, T {
            _ProviderConfigs.Add(new ProviderConfiguration(name, typeof(T), typeof(TImp)));
            return this;
        }

        public IProvidersConfigurator Add(string name, Type providerType, Type instanceType) {
            _ProviderConfigs.Add(new ProviderConfiguration(name, providerType, instanceType));
            return this;
        }

        public IEnumerator<ProviderConfiguration> GetEnumerator() {
            return _ProviderConfigs.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return ((IEnumerable)_ProviderConfigs).GetEnumerator();
        }
    }

    private sealed class InternalDataProviderFactory : IDataProviderFactory {
        private readonly IDictionary<Type, IDictionary<string, Type>> _ProviderContainers;

        public InternalDataProviderFactory(IEnumerable<ProviderConfiguration> configs) {
            _ProviderContainers = new Dictionary<Type, IDictionary<string, Type>>();
            // Registrations are applied in order, so a later name that matches an earlier one
            // under the same base type, ignoring case, replaces it: registering A as "pg" and then
            // B as "PG" leaves "pg" resolving to B.
            foreach (var group in configs.GroupBy(c => c.BaseType)) {
                var exMessageBaseType = group.First().BaseType;
                var container         = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
                foreach (var provider in group) {
                    var name = provider.Name;
                    if (container.ContainsKey(name)) {
                        container[name] = provider.ImplementedType;
                    }
                    else {
                        container.Add(name, provider.ImplementedType);
                    }
                }
                _ProviderContainers[exMessageBaseType] = container;
            }
        }

        /// <summary>
        /// Matches typeof(T) exactly, so a type registered under any other base type, even a
        /// derived interface, is not found here. Activator.CreateInstance needs a public
        /// parameterless constructor and builds a fresh object on each call; nothing is cached.
        /// </summary>
        private bool TryGet<T>(string name, out T? value) where T : class {
            if (_ProviderContainers.TryGetValue(typeof(T), out var container) && container.TryGetValue(name, out var type)) {
                value = Activator.CreateInstance(type) as T;
                return value != null;
            }
            value = null;
            return false;
        }

        public IDbSQLSessionBuilderProvider? GetDbProvider(string name) {
            if (this.TryGet<IDbSQLSessionBuilderProvider>(name, out var value)) {
                return value;
            }
            return null;
        }

        public ILocalSQLSessionBuilderProvider? GetLocalProvider(string name) {
            if (this.TryGet<ILocalSQLSessionBuilderProvider>(name, out var value)) {
                return value;
            }
            return null;
        }

        public IHttpDocSessionBuilderProvider? GetHttpDocProvider(string name) {
            if (this.TryGet<IHttpDocSessionBuilderProvider>(name, out var value)) {
                return value;
            }
            return null;
        }

        public IDocDbSessionBuilderProvider? GetDocDbProvider(string name) {
            if (this.TryGet<IDocDbSessionBuilderProvider>(name, out var value)) {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Reuses the lookup of GetDbProvider. The exception message names the requested interface
        /// and the name that was asked for.
        /// </summary>
        public IDbSQLSessionBuilderProvider GetRequiredDbProvider(string name) {
            return this.GetDbProvider(name) ?? throw new InvalidOperationException($"No type of {typeof(IDbSQLSessionBuilderProvider)} named {name} is registered");
        }

        public ILocalSQLSessionBuilderProvider GetRequiredLocalProvider(string name) {
            return this.GetLocalProvider(name) ?? throw new InvalidOperationException($"No type of {typeof(ILocalSQLSessionBuilderProvider)} named {name} is registered");
        }

        public IHttpDocSessionBuilderProvider GetRequiredHttpDocProvider(string name) {
            return this.GetHttpDocProvider(name) ?? throw new InvalidOperationException($"No type of {typeof(IHttpDocSessionBuilderProvider)} named {name} is registered");
        }

        public IDocDbSessionBuilderProvider GetRequiredDocDbProvider(string name) {
            return this.GetDocDbProvider(name) ?? throw new InvalidOperationException($"No type of {typeof(IDocDbSessionBuilderProvider)} named {name} is registered");
        }
    }

    public static IDataProviderFactory Create(Action<IProvidersConfigurator> configure) {
        var configuration = new InternalProvidersConfigurator();
        // The callback runs before the factory exists, and the factory constructor copies every
        // registration into its own dictionaries. Later Add calls on a retained configurator
        // therefore do not affect the returned factory.
        configure(configuration);
        return new InternalDataProviderFactory(configuration);
    }
}
