/*
 * Registers the data-access services of the library with the dependency injection container and
 * loads provider assemblies from disk. AddDataProviderFactory runs a caller callback against a
 * ProvidersConfigurator, which registers each provider as a keyed service named by a string, and
 * then adds the factory. RegisterProvider loads an assembly from a file path and makes its
 * dependencies loadable, either through its .deps.json file or by loading the referenced DLLs that
 * sit beside it. It then hands the assembly and the optional type filter to RegisterProviders.
 */
using Evmedex;
using Evmedex.Data;
using Evmedex.Internal;
using Microsoft.Extensions.DependencyModel;
using Microsoft.Extensions.DependencyModel.Resolution;
using System.Collections.Concurrent;
using System.Collections.Immutable;
using System.Data.Common;
using System.Reflection;
using System.Runtime.Loader;

namespace Microsoft.Extensions.DependencyInjection;


/// <summary>
/// Extension methods for the DI framework.
/// </summary>
public static class Extensions
{
    /// <summary>
    /// Register a application-scoped <see cref="IAsyncLocalSQLSessionBuilder"/> to enable execute local relational queries.
    /// </summary>
    /// <param name="services"></param>
    /// <param name="lifetime"></param>
    /// <returns></returns>
    public static IServiceCollection UseAsyncLocalSQLSession(this IServiceCollection services, ServiceLifetime lifetime = ServiceLifetime.Scoped)
    {
        // The concrete builder is registered under its interface with the caller's lifetime, which
        // defaults to scoped.
        services.Add(new ServiceDescriptor(typeof(IAsyncLocalSQLSessionBuilder), typeof(AsyncLocalSQLSessionBuilder), lifetime));
        return services;
    }


    /// <summary>
    /// Method to register the data provider factory.
    /// </summary>
    /// <param name="services"></param>
    /// <param name="configuring"></param>
    /// <param name="lifetime"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static IServiceCollection AddDataProviderFactory(this IServiceCollection services, Action<IProvidersConfigurator> configuring, ServiceLifetime lifetime = ServiceLifetime.Singleton)
    {
        // The configurator accepts only these three provider interfaces, or types assignable to
        // them, and uses the same lifetime as the factory.
        ProvidersConfigurator configurator = new(services, lifetime, typeof(ILocalSQLSessionBuilderProvider), typeof(IDbSQLSessionBuilderProvider), typeof(IHttpDocSessionBuilderProvider));
        // The callback runs at once, so its registrations are already in the collection before the
        // factory descriptor is added.
        configuring(configurator);

        // The factory receives the resolving service provider, so it can look up the keyed
        // providers registered above when it is resolved.
        services.Add(new ServiceDescriptor(typeof(IDataProviderFactory), sp => new Evmedex.Internal.DataProviderFactory(sp), lifetime));

        return services;
    }


    /// <summary>
    /// Register a provider instance by assembly full name.
    /// </summary>
    /// <param name="configurator"></param>
    /// <param name="mainAssemblyFilePath"></param>
    /// <param name="types">If you only want to register some types under this assembly, you should fill this parameter.</param>
    /// <returns></returns>
    public static IProvidersConfigurator RegisterProvider(this IProvidersConfigurator configurator, string mainAssemblyFilePath, IList<Type>? types = null)
    {
        // 获取 .dll 和 .deps.json 文件的完整路径
        string assemblyFilePath = Path.GetFullPath(mainAssemblyFilePath);
        // A full file path always has a directory part, so the null-forgiving operator holds here.
        string baseDirectory = Path.GetDirectoryName(assemblyFilePath)!;

        // 1. deps.json
        // get the mainAssembly
        Assembly? mainAssembly = AssemblyLoadContext.Default.LoadFromAssemblyPath(assemblyFilePath);
        // The Resolving handler below is attached to this context, the one that actually holds the
        // main assembly.
        var loadContext = AssemblyLoadContext.GetLoadContext(mainAssembly)!;

        // resole dependencies
        if (File.Exists(Path.Combine(baseDirectory, Path.GetFileNameWithoutExtension(assemblyFilePath) + ".deps.json")))
        {
            // Load returns null when the assembly carries no dependency data, and the host
            // application's default context is used instead.
            DependencyContext? dependencyContext = DependencyContext.Load(mainAssembly) ?? DependencyContext.Default;

            // The resolvers are tried in order: the plugin's own directory, reference-assembly
            // paths, then the package cache.
            CompositeCompilationAssemblyResolver assemblyResolver = new(
           [
           new AppBaseCompilationAssemblyResolver(baseDirectory),
        new ReferenceAssemblyPathResolver(),
        new PackageCompilationAssemblyResolver()
            ]);

            // The handler runs only after normal probing fails. It stays attached to the context,
            // so each call to RegisterProvider adds one more handler.
            loadContext.Resolving += (assemblyLoadContext, assemblyName) =>
            {
                // The match uses the simple name without case and ignores the requested version.
                RuntimeLibrary? runtimeLibrary = dependencyContext.RuntimeLibraries.FirstOrDefault(rtLib => string.Equals(rtLib.Name, assemblyName.Name, StringComparison.OrdinalIgnoreCase));
                if (runtimeLibrary is not null)
                {
                    List<string> assemblies = [];

                    // The runtime library is rebuilt as a CompilationLibrary whose assets are its
                    // runtime asset paths, because the resolvers accept only compilation
                    // libraries.
                    assemblyResolver.TryResolveAssemblyPaths(new CompilationLibrary(
                    runtimeLibrary.Type,
                    runtimeLibrary.Name,
                    runtimeLibrary.Version,
                    runtimeLibrary.Hash,
                    runtimeLibrary.RuntimeAssemblyGroups.SelectMany(g => g.AssetPaths),
                    runtimeLibrary.Dependencies,
                    runtimeLibrary.Serviceable,
                    runtimeLibrary.Path,
                    runtimeLibrary.HashPath), assemblies);

                    // Only the first resolved path is loaded. Returning null leaves the load to
                    // other handlers, or lets it fail.
                    if (assemblies.Any())
                    {
                        return assemblyLoadContext.LoadFromAssemblyPath(assemblies[0]);
                    }
                }
                return null;

            };
        }
        // 2. only resolve referenced assemblies in directory
        else
        {
            // Only direct references are loaded, and they are loaded eagerly. References of
            // references are not followed, and a DLL that is not in the directory is skipped.
            foreach (AssemblyName referencedAssemblyName in mainAssembly.GetReferencedAssemblies())
            {
                // 从文件路径加载每个引用的程序集
                string referencedAssemblyFilePath = Path.Combine(baseDirectory, referencedAssemblyName.Name + ".dll");
                if (File.Exists(referencedAssemblyFilePath))
                    loadContext.LoadFromAssemblyPath(referencedAssemblyFilePath);
            }
        }

        configurator.RegisterProviders(mainAssembly, types);
        return configurator;
    }
}




/// <summary>
/// An empty serviceTypes array puts no limit on the provider types that can be registered.
/// </summary>
internal sealed class ProvidersConfigurator(IServiceCollection services, ServiceLifetime lifetime, params Type[] serviceTypes) : IProvidersConfigurator
{
    readonly IServiceCollection _Services = services;
    readonly ServiceLifetime _Lifetime = lifetime;
    readonly Type[] _ServiceTypes = serviceTypes;


    /// <summary>
    /// Passes when any allowed type is assignable from the given type. For example, a subinterface
    /// of IDbSQLSessionBuilderProvider passes, while an unrelated interface throws.
    /// </summary>
    void ThrowIfOutOfType(Type serviceType)
    {
        if (this._ServiceTypes.Length > 0)
        {
            for (int i = 0; i < this._ServiceTypes.Length; i++)
            {
                if (this._ServiceTypes[i].IsAssignableFrom(serviceType))
                    return;
            }

            throw new ArgumentException($"The type {serviceType.FullName} is not valid service type.", nameof(serviceType));
        }
    }

    public IProvidersConfigurator Add(string name, Type providerType, Type instanceType)
    {
        // The instance type must implement the provider type before anything is registered.
        if (!providerType.IsAssignableFrom(instanceType))
            throw new ArgumentException($"The type {instanceType.FullName} had not implmented {providerType}.", nameof(instanceType));

        this.ThrowIfOutOfType(providerType);

        // Each call adds another descriptor. If the same name and provider type are registered
        // twice, single keyed resolution returns the later one.
        if (this._Lifetime == ServiceLifetime.Scoped)
        {
            this._Services.AddKeyedScoped(providerType, name, instanceType);
        }
        else if (this._Lifetime == ServiceLifetime.Singleton)
        {
            this._Services.AddKeyedSingleton(providerType, name, instanceType);
        }
        else if (this._Lifetime == ServiceLifetime.Transient)
        {
            this._Services.AddKeyedTransient(providerType, name, instanceType);
        }

        return this;
    }

    /// <summary>
    /// The generic constraint already ensures that TImp implements T, so only the allowed-type
    /// check is needed.
    /// </summary>
    public IProvidersConfigurator Add<T, TImp>(string name) where T : class where TImp : class, T
    {
        this.ThrowIfOutOfType(typeof(T));

        if (this._Lifetime == ServiceLifetime.Scoped)
        {
            this._Services.AddKeyedScoped<T, TImp>(name);
        }
        else if (this._Lifetime == ServiceLifetime.Singleton)
        {
            this._Services.AddKeyedSingleton<T, TImp>(name);
        }
        else if (this._Lifetime == ServiceLifetime.Transient)
        {
            this._Services.AddKeyedTransient<T, TImp>(name);
        }

        return this;
    }
}
