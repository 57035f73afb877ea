namespace Microsoft.Extensions.DependencyInjection;

using System;
using System.Collections.Generic;

/// <summary>
/// Định nghĩa <see cref="INamedServiceProvider{TService}"/> của <typeparamref name="TService"/>
/// </summary>
/// <typeparam name="TService">Type of service</typeparam>
internal interface INamedServiceProvider<TService>
{
    /// <summary>
    /// Get service instance
    /// </summary>
    /// <param name="serviceProvider">Service provider</param>
    /// <param name="serviceName">Name of service that registered previously</param>
    /// <returns>Service instance of <see langword="null" /> with specified <see cref="serviceName"/></returns>
    TService GetService(IServiceProvider serviceProvider, string serviceName);
    /// <summary>
    /// Get all service instances
    /// </summary>
    /// <param name="serviceProvider">Service provider</param>
    /// <returns>Collection of service instances</returns>
    IEnumerable<TService> GetServices(IServiceProvider serviceProvider);
}

/// <summary>
/// Summary description for InternalNamedServiceProvider
/// </summary>
/// <typeparam name="TService">Type of service</typeparam>
internal sealed class InternalNamedServiceProvider<TService> : INamedServiceProvider<TService>
{
    private readonly IDictionary<string, Type> _Registrations;
    public InternalNamedServiceProvider(IDictionary<string, Type> registrations)
    {
        _Registrations = registrations;
    }
    /// <summary>
    /// Get service instance
    /// </summary>
    /// <param name="serviceProvider">Service provider</param>
    /// <param name="serviceName">Name of service that registered previously</param>
    /// <returns>Service instance of <see langword="null" /> with specified <see cref="serviceName"/></returns>
	public TService GetService(IServiceProvider serviceProvider, string serviceName)
    {
        // One test covers both failures: an unknown name, and a registered type the container
        // cannot resolve, both raise the same ArgumentException instead of returning null.
        if (_Registrations.TryGetValue(serviceName, out Type? type)
            && serviceProvider.GetService(type) is TService instance)
        {
            return instance;
        }

        throw new ArgumentException($"Service \"{serviceName}\" is not registered in container");
    }

    /// <summary>
    /// Get all service instances
    /// </summary>
    /// <param name="serviceProvider">Service provider</param>
    /// <returns>Collection of service instances</returns>
    public IEnumerable<TService> GetServices(IServiceProvider serviceProvider)
    {
        // Instances come back lazily in dictionary enumeration order, and a registered type the
        // container cannot resolve is skipped silently instead of raising an error.
        foreach (var services in _Registrations.Values)
        {
            if (serviceProvider.GetService(services) is TService instance)
            {
                yield return instance;
            }
        }
    }
}

/// <summary>
/// Định nghĩa bộ cấu hình named service provider
/// </summary>
internal sealed class NamedServiceConfigurator : INamedServiceConfigurator
{
    private readonly Type _ServiceType;
    private readonly IServiceCollection _Services;
    /// <summary>
    /// Names are compared ignoring case under the current culture, so "Main" and "MAIN" are one
    /// key, and whether two names match can depend on the thread culture at lookup time.
    /// </summary>
    private readonly IDictionary<string, Type> _Registrations = new Dictionary<string, Type>(StringComparer.CurrentCultureIgnoreCase);

    /// <summary>
    /// Default constructor
    /// </summary>
    /// <param name="services">Collection that contains service descriptors</param>
    /// <param name="serviceType">Type of service that noned service will be registered</param>
    internal NamedServiceConfigurator(IServiceCollection services, Type serviceType)
    {
        this._Services = services;
        this._ServiceType = serviceType;
    }

    /// <summary>
    /// Add service with specified name
    /// </summary>
    /// <param name="serviceName">Name of service</param>
    /// <param name="implementationType">Type of implementaion</param>
    /// <param name="lifetime">Service lifetime</param>
    /// <returns>Interface for continue register process</returns>
    public INamedServiceConfigurator AddNamedService(
        string serviceName,
        Type implementationType,
        ServiceLifetime lifetime)
    {
        // Checked before any registration so a type that does not fit the service type leaves both
        // the collection and the name table unchanged.
        if (!_ServiceType.IsAssignableFrom(implementationType))
        {
            throw new ArgumentException($"Service \"{implementationType}\" has not implemented for {_ServiceType}");
        }

        // A lifetime value outside the three named cases registers nothing in the container, yet
        // the name is still recorded below, so resolving it later fails.
        switch (lifetime)
        {
            case ServiceLifetime.Transient:
                // The implementation is registered as its own concrete type, not as the service
                // type, so the container resolves it only by that type or through the named
                // provider.
                _Services.AddTransient(implementationType);
                break;
            case ServiceLifetime.Scoped:
                _Services.AddScoped(implementationType);
                break;
            case ServiceLifetime.Singleton:
                _Services.AddSingleton(implementationType);
                break;
        }
        // Adding an existing name, in any casing, throws ArgumentException, but only after the
        // implementation was already added to the collection above, so that descriptor remains.
        _Registrations.Add(serviceName, implementationType);

        return this;
    }

    internal void Configure()
    {
        // The provider is transient and cheap: each resolution wraps the same shared name table,
        // while the lifetimes of the implementations come from their own registrations.
        _Services.AddTransient(
            typeof(INamedServiceProvider<>).MakeGenericType(_ServiceType),
            sp =>
            {
                var type = typeof(InternalNamedServiceProvider<>).MakeGenericType(_ServiceType);
                // The registrations dictionary is passed, not copied, so every provider resolved
                // later sees names added after Configure was called; reflection is needed because
                // the generic argument is only known as a runtime Type.
                if (Activator.CreateInstance(type, _Registrations) is not { } instance)
                {
                    throw new InvalidOperationException($"Create container of type {_ServiceType} with {type} fail");
                }
                return instance;
            });
    }
}

internal sealed class NamedServiceConfigurator<TService> : INamedServiceConfigurator<TService>
{
    private readonly IServiceCollection _Services;
    private readonly IDictionary<string, Type> _Registrations = new Dictionary<string, Type>(StringComparer.CurrentCultureIgnoreCase);

    /// <summary>
    /// Default constructor
    /// </summary>
    /// <param name="services">Collection that contains service descriptors</param>
    internal NamedServiceConfigurator(IServiceCollection services)
    {
        this._Services = services;
    }

    /// <summary>
    /// Add service with specified name
    /// </summary>
    /// <typeparam name="TImplementation">Type of implementation</typeparam>
    /// <param name="serviceName">Service name</param>
    /// <param name="lifetime">Service lifetime</param>
    /// <returns>Interface for continue register process</returns>
    public INamedServiceConfigurator<TService> AddNamedService<TImplementation>(
        string serviceName,
        ServiceLifetime lifetime)
        where TImplementation : class, TService
    {
        // The generic constraint already guarantees the implementation fits TService, so no
        // runtime check is needed here.
        switch (lifetime)
        {
            case ServiceLifetime.Transient:
                _Services.AddTransient<TImplementation>();
                break;
            case ServiceLifetime.Scoped:
                _Services.AddScoped<TImplementation>();
                break;
            case ServiceLifetime.Singleton:
                _Services.AddSingleton<TImplementation>();
                break;
        }
        // A duplicate name throws here after the implementation has already been registered,
        // matching the untyped configurator.
        _Registrations.Add(serviceName, typeof(TImplementation));

        return this;
    }

    internal void Configure()
    {
        // The factory captures the name table itself, so names added after Configure still reach
        // providers resolved later.
        _Services.AddTransient<INamedServiceProvider<TService>, InternalNamedServiceProvider<TService>>(
            sp => new InternalNamedServiceProvider<TService>(_Registrations));
    }
}

/// <summary>
/// Named service configurator
/// </summary>
public interface INamedServiceConfigurator
{
    /// <summary>
    /// Add service with specified name
    /// </summary>
    /// <param name="serviceName">Name of service</param>
    /// <param name="implementationType">Type of implementaion</param>
    /// <param name="lifetime">Service lifetime</param>
    /// <returns></returns>
    INamedServiceConfigurator AddNamedService(
        string serviceName,
        Type implementationType,
        ServiceLifetime lifetime = ServiceLifetime.Scoped);
}

/// <summary>
/// Named service configurator
/// </summary>
/// <typeparam name="TService">Type of service</typeparam>
public interface INamedServiceConfigurator<TService>
{
    /// <summary>
    /// Add service with specified name
    /// </summary>
    /// <typeparam name="TImplementation">Type of implementation</typeparam>
    /// <param name="serviceName">Service name</param>
    /// <param name="lifetime">Service lifetime</param>
    /// <returns>Interface for continue register process</returns>
    INamedServiceConfigurator<TService> AddNamedService<TImplementation>(
        string serviceName,
        ServiceLifetime lifetime = ServiceLifetime.Scoped)
        where TImplementation : class, TService;
}
