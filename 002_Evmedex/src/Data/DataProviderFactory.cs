/*
 * Builds a registry that maps a provider interface plus a case-insensitive name to a concrete
 * type, and creates a new instance of that type on each request. Create hands a collecting
 * configurator to the caller's callback, then gives the collected registrations to the factory
 * constructor, which groups them by interface type once. The factory keeps its own dictionaries,
 * so registrations added to the configurator afterwards do not reach it. Each lookup goes through
 * TryGet: the Get methods return null on a miss, and the GetRequired methods throw.
 */
using System;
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

	/// <summary>
	/// Also enumerates its own registrations, so the factory constructor reads them directly. Add
	/// order is kept, and it decides which type wins for a repeated name.
	/// </summary>
	private sealed class InternalProvidersConfigurator : IProvidersConfigurator, IEnumerable<ProviderConfiguration> {
		private readonly List<ProviderConfiguration> _ProviderConfigs = [ ];

		/// <summary>
		/// The constraint TImp : class, T checks at compile time that the implementation fits the
		/// interface.
		/// </summary>
		public IProvidersConfigurator Add<T, TImp>(string name) where T : class where TImp : class, T {
			_ProviderConfigs.Add(new ProviderConfiguration(name, typeof(T), typeof(TImp)));
			return this;
		}
		/// <summary>
		/// Nothing here checks that instanceType implements providerType. A mismatch only shows
		/// when TryGet's as-cast yields null and the lookup reports not found.
		/// </summary>
		public IProvidersConfigurator Add(string name, Type providerType, Type instanceType) {
			_ProviderConfigs.Add(new ProviderConfiguration(name, providerType, instanceType));
			return this;
		}
		public IEnumerator<ProviderConfiguration> GetEnumerator()
			=> _ProviderConfigs.GetEnumerator();
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			=> _ProviderConfigs.GetEnumerator();
	}
	private sealed class InternalDataProviderFactory : IDataProviderFactory {
		private readonly IDictionary<Type, IDictionary<string, Type>> _ProviderContainers;
		public InternalDataProviderFactory(IEnumerable<ProviderConfiguration> configs) {
			_ProviderContainers = new Dictionary<Type, IDictionary<string, Type>>();
			// Names are scoped per interface, so the same name may point to different types under
			// different interfaces.
			foreach (var group in configs.GroupBy(c => c.BaseType)) {
				var baseType = group.First().BaseType;
				var container = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);
				foreach (var config in group) {
					var name = config.Name;
					// A repeated name replaces the earlier entry. For example, registering "Sql"
					// and then "sql" under one interface keeps only the second type, because keys
					// ignore case.
					if (container.ContainsKey(name))
						container[name] = config.ImplementedType;
					else container.Add(name, config.ImplementedType);
				}
				_ProviderContainers[baseType] = container;
			}
		}

		/// <summary>
		/// Matches typeof(T) exactly, so asking for a base interface of a registered one finds
		/// nothing. A null name makes Dictionary.TryGetValue throw.
		/// </summary>
		private bool TryGet<T>(string name, out T? value) where T : class {
			if (_ProviderContainers.TryGetValue(typeof(T), out var container)
				&& container.TryGetValue(name, out var entry)) {
				// Needs a public parameterless constructor and returns a fresh instance on every
				// call. If the registered type is not a T, the cast yields null and the method
				// returns false.
				value = Activator.CreateInstance(entry) as T;
				return value is not null;
			}
			value = null;
			return false;
		}
		public IDbSQLSessionBuilderProvider? GetDbProvider(string name) {
			if (TryGet<IDbSQLSessionBuilderProvider>(name, out var provider)) {
				return provider;
			}
			return null;
		}
		public ILocalSQLSessionBuilderProvider? GetLocalProvider(string name) {
			if (TryGet<ILocalSQLSessionBuilderProvider>(name, out var provider)) {
				return provider;
			}
			return null;
		}
		public IHttpDocSessionBuilderProvider? GetHttpDocProvider(string name) {
			if (TryGet<IHttpDocSessionBuilderProvider>(name, out var provider)) {
				return provider;
			}
			return null;
		}
		public IDocDbSessionBuilderProvider? GetDocDbProvider(string name) {
			if (TryGet<IDocDbSessionBuilderProvider>(name, out var provider)) {
				return provider;
			}
			return null;
		}
		public IDbSQLSessionBuilderProvider GetRequiredDbProvider(string name)
			=> GetDbProvider(name) ?? throw new InvalidOperationException($"No type of {typeof(IDbSQLSessionBuilderProvider)} named {name} is registered");
		public ILocalSQLSessionBuilderProvider GetRequiredLocalProvider(string name)
			=> GetLocalProvider(name) ?? throw new InvalidOperationException($"No type of {typeof(ILocalSQLSessionBuilderProvider)} named {name} is registered");
		public IHttpDocSessionBuilderProvider GetRequiredHttpDocProvider(string name)
			=> GetHttpDocProvider(name) ?? throw new InvalidOperationException($"No type of {typeof(IHttpDocSessionBuilderProvider)} named {name} is registered");
		public IDocDbSessionBuilderProvider GetRequiredDocDbProvider(string name)
			=> GetDocDbProvider(name) ?? throw new InvalidOperationException($"No type of {typeof(IDocDbSessionBuilderProvider)} named {name} is registered");
	}


	/// <summary>
	/// The callback runs to completion before the factory is built.
	/// </summary>
	public static IDataProviderFactory Create(Action<IProvidersConfigurator> configure) {
		var configurator = new InternalProvidersConfigurator();
		configure(configurator);
		return new InternalDataProviderFactory(configurator);
	}
}
