/*
 * Resolves named data providers of four kinds from the dependency injection container by key and
 * caches each hit. Every Get method checks its own concurrent dictionary first, then asks the
 * container for a keyed service under that name and stores a non-null result. Every GetRequired
 * method calls its Get method and throws when that returns null. The caches are the only state and
 * are never cleared, so a provider, once found, is returned for that name for the life of the
 * factory.
 */
using Evmedex.Data;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Concurrent;
using System.Collections.Generic;

namespace Evmedex.Internal;

sealed class DataProviderFactory : IDataProviderFactory
{
    private readonly IServiceProvider _ServiceProvider;
    private readonly IDictionary<string, IDbSQLSessionBuilderProvider> _DbProviderWrappers;
    private readonly IDictionary<string, ILocalSQLSessionBuilderProvider> _LocalProviderWrappers;
    private readonly IDictionary<string, IHttpDocSessionBuilderProvider> _HttpDocProviderWrappers;
    private readonly IDictionary<string, IDocDbSessionBuilderProvider> _DocDbProviderWrappers;

    public DataProviderFactory(IServiceProvider serviceProvider)
    {
        _ServiceProvider = serviceProvider;
        // Cache keys ignore case, so once "Main" is cached, a lookup for "main" returns it from
        // the dictionary without asking the container.
        _DbProviderWrappers = new ConcurrentDictionary<string, IDbSQLSessionBuilderProvider>(StringComparer.OrdinalIgnoreCase);
        _LocalProviderWrappers = new ConcurrentDictionary<string, ILocalSQLSessionBuilderProvider>(StringComparer.OrdinalIgnoreCase);
        _HttpDocProviderWrappers = new ConcurrentDictionary<string, IHttpDocSessionBuilderProvider>(StringComparer.OrdinalIgnoreCase);
        _DocDbProviderWrappers = new ConcurrentDictionary<string, IDocDbSessionBuilderProvider>(StringComparer.OrdinalIgnoreCase);
    }

    public IDbSQLSessionBuilderProvider? GetDbProvider(string name)
    {
        if (_DbProviderWrappers.TryGetValue(name, out IDbSQLSessionBuilderProvider? result))
        {
            return result;
        }
        // A miss is not cached, so a name with no registration asks the container again on every
        // call.
        result = _ServiceProvider.GetKeyedService<IDbSQLSessionBuilderProvider>(name);
        if (result is not null)
        {
            // Two threads that miss at once both resolve and both store, and the indexer lets the
            // later write replace the earlier one.
            _DbProviderWrappers[name] = result;
            return result;
        }
        return null;
    }

    /// <summary>
    /// Throws InvalidOperationException naming the interface type and the requested name when no
    /// provider is found.
    /// </summary>
    public IDbSQLSessionBuilderProvider GetRequiredDbProvider(string name) => GetDbProvider(name) ??
        throw new InvalidOperationException($"No type of {typeof(IDbSQLSessionBuilderProvider)} named {name} is registered");

    public ILocalSQLSessionBuilderProvider? GetLocalProvider(string name)
    {
        if (_LocalProviderWrappers.TryGetValue(name, out ILocalSQLSessionBuilderProvider? result))
        {
            return result;
        }
        // Same cache-then-container steps as GetDbProvider over its own dictionary, so one name
        // can map to a different provider of each kind.
        result = _ServiceProvider.GetKeyedService<ILocalSQLSessionBuilderProvider>(name);
        if (result is not null)
        {
            _LocalProviderWrappers[name] = result;
            return result;
        }
        return null;
    }

    public ILocalSQLSessionBuilderProvider GetRequiredLocalProvider(string name) => GetLocalProvider(name) ??
        throw new InvalidOperationException($"No type of {typeof(ILocalSQLSessionBuilderProvider)} named {name} is registered");

    public IHttpDocSessionBuilderProvider? GetHttpDocProvider(string name)
    {
        if (_HttpDocProviderWrappers.TryGetValue(name, out IHttpDocSessionBuilderProvider? result))
        {
            return result;
        }
        result = _ServiceProvider.GetKeyedService<IHttpDocSessionBuilderProvider>(name);
        if (result is not null)
        {
            _HttpDocProviderWrappers[name] = result;
            return result;
        }
        return null;
    }

    /// <summary>
    /// Same as GetRequiredDbProvider, for the IHttpDocSessionBuilderProvider kind.
    /// </summary>
    public IHttpDocSessionBuilderProvider GetRequiredHttpDocProvider(string name) => GetHttpDocProvider(name) ??
        throw new InvalidOperationException($"No type of {typeof(IHttpDocSessionBuilderProvider)} named {name} is registered");

    public IDocDbSessionBuilderProvider? GetDocDbProvider(string name)
    {
        if (_DocDbProviderWrappers.TryGetValue(name, out IDocDbSessionBuilderProvider? result))
        {
            return result;
        }
        // The keyed lookup returns null rather than throwing when nothing is registered under the
        // name.
        result = _ServiceProvider.GetKeyedService<IDocDbSessionBuilderProvider>(name);
        if (result is not null)
        {
            _DocDbProviderWrappers[name] = result;
            return result;
        }
        return null;
    }

    public IDocDbSessionBuilderProvider GetRequiredDocDbProvider(string name) => GetDocDbProvider(name) ??
        throw new InvalidOperationException($"No type of {typeof(IDocDbSessionBuilderProvider)} named {name} is registered");
}
