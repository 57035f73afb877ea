/*
 * Tests provider discovery. The assembly-level Providers attribute lists the types to scan, each
 * type's ProviderRegistration attributes give a name and the interface served, and
 * RegisterProviders passes each registration to a configurator. AppDomain extensions then resolve
 * providers by name or by default and load assemblies from a path. Every lookup and SetDefault
 * here goes through the current AppDomain, which all these tests share.
 */
using Evmedex.Tests.Core;

[assembly: Evmedex.Providers(typeof(SampleGreeter), typeof(PoliteGreeter), typeof(UnnamedGreeter))]

namespace Evmedex.Tests.Core;

public interface IGreeter { string Greet(); }

public interface IFarewell { }

/// <summary>
/// Two registrations on one type give two entries, in attribute order.
/// </summary>
[ProviderRegistration("Plain", typeof(IGreeter))]
[ProviderRegistration("Casual", typeof(IGreeter))]
public sealed class SampleGreeter : IGreeter
{
    public string Greet() => "hello";
}

[ProviderRegistration("Polite", typeof(IGreeter))]
public sealed class PoliteGreeter : IGreeter
{
    public string Name => "Courteous";
    public string Greet() => "good day";
}

/// <summary>
/// A null name makes this the unnamed registration.
/// </summary>
[ProviderRegistration(null!, typeof(IFarewell))]
public sealed class UnnamedGreeter : IFarewell { }

public class ProviderRegistrationTests
{
    /// <summary>
    /// Records each Add call so the test sees exactly what RegisterProviders passed. Both overloads
    /// end in the three-argument one and return this for chaining.
    /// </summary>
    private sealed class Recorder : IProvidersConfigurator
    {
        public readonly List<(string, Type, Type)> Added = new();

        public IProvidersConfigurator Add<T, TImp>(string name) where TImp : class, T where T : class
            => Add(name, typeof(T), typeof(TImp));

        public IProvidersConfigurator Add(string name, Type providerType, Type instanceType)
        {
            Added.Add((name, providerType, instanceType));
            return this;
        }
    }

    [Fact]
    public void RegisterProviders_AddsEachRegistrationOfTheListedTypes()
    {
        var recorder = new Recorder();
        // Receives the implementation type once per registration, so SampleGreeter appears twice.
        var types = new List<Type>();

        var returned = recorder.RegisterProviders(typeof(ProviderRegistrationTests).Assembly, types);

        Assert.Same(recorder, returned);
        Assert.Equal(new[] { ("Plain", typeof(IGreeter), typeof(SampleGreeter)), ("Casual", typeof(IGreeter), typeof(SampleGreeter)),
            ("Polite", typeof(IGreeter), typeof(PoliteGreeter)), ((string)null!, typeof(IFarewell), typeof(UnnamedGreeter)) }, recorder.Added);
        Assert.Equal(new[] { typeof(SampleGreeter), typeof(SampleGreeter), typeof(PoliteGreeter), typeof(UnnamedGreeter) }, types);
    }

    [Fact]
    public void RegisterProviders_AssemblyWithoutProvidersAttributeAddsNothing()
    {
        var recorder = new Recorder();
        // The library's own assembly lists no providers; the types list is left out here.
        recorder.RegisterProviders(typeof(Pool).Assembly);
        Assert.Empty(recorder.Added);
    }

    [Fact]
    public void GetProvider_FindsRegisteredNameIgnoringCaseAndRejectsUnknownNames()
    {
        // Names match regardless of case.
        var greeter = AppDomain.CurrentDomain.GetProvider<IGreeter>("CASUAL");

        Assert.Equal("hello", greeter.Greet());
        // SampleGreeter is registered under two names, so either one may be reported.
        Assert.Contains(greeter.GetProviderName(), new[] { "Plain", "Casual" });
        // This reports Courteous, the value of PoliteGreeter's Name property, not the registered
        // name Polite.
        Assert.Equal("Courteous", AppDomain.CurrentDomain.GetProvider<IGreeter>("polite").GetProviderName());
        // Repeated lookups of one name give the same instance.
        Assert.Same(AppDomain.CurrentDomain.GetProvider<IGreeter>("polite"), AppDomain.CurrentDomain.GetProvider<IGreeter>("polite"));
        // Assert.Throws matches the exact type, so an unknown name throws a plain Exception.
        Assert.Throws<Exception>(() => AppDomain.CurrentDomain.GetProvider<IGreeter>("Rude"));
    }

    [Fact]
    public void SetDefault_PicksTheProviderForAnUnnamedRequest()
    {
        AppDomain.CurrentDomain.GetProvider<IGreeter>("Plain");
        AppDomainExtensions.SetDefault<IGreeter>(AppDomain.CurrentDomain, "Polite");

        Assert.True(AppDomainExtensions.TryGetDefault<IGreeter>(AppDomain.CurrentDomain, out var greeter));
        Assert.Equal("good day", greeter.Greet());
        // A null name resolves to the default just set.
        Assert.Equal("good day", AppDomain.CurrentDomain.GetProvider<IGreeter>(null!).Greet());
        Assert.Throws<Exception>(() => AppDomainExtensions.SetDefault<IGreeter>(AppDomain.CurrentDomain, "Rude"));
    }

    [Fact]
    public void TryGetDefault_PrefersTheUnnamedRegistration()
    {
        Assert.True(AppDomainExtensions.TryGetDefault<IFarewell>(AppDomain.CurrentDomain, out var farewell));
        Assert.IsType<UnnamedGreeter>(farewell);
        Assert.IsType<UnnamedGreeter>(AppDomain.CurrentDomain.GetProvider<IFarewell>(null!));
        // A type with no registration has no default, even when acceptLast is true.
        Assert.False(AppDomainExtensions.TryGetDefault<Recorder>(AppDomain.CurrentDomain, out _));
        Assert.False(AppDomainExtensions.TryGetDefault<Recorder>(AppDomain.CurrentDomain, out _, acceptLast: true));
    }

    [Fact]
    public void LoadAssembly_LoadsAnAssemblyFileWithoutDepsJson()
    {
        var path = typeof(Pool).Assembly.Location;
        // No deps.json sits beside the library assembly, so it is loaded from the file alone; the
        // next test covers the deps.json path.
        Assert.False(File.Exists(Path.ChangeExtension(path, ".deps.json")));

        // The assembly already loaded is returned, not a second copy.
        Assert.Same(typeof(Pool).Assembly, AppDomainExtensions.LoadAssembly(path));
    }

    [Fact]
    public void LoadAssembly_ResolvesThroughDepsJson()
    {
        var path = typeof(ProviderRegistrationTests).Assembly.Location;

        Assert.Same(typeof(ProviderRegistrationTests).Assembly, AppDomainExtensions.LoadAssembly(path));
    }
}
