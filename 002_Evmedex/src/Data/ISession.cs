/*
 * Three self-referencing generic interfaces bind each session kind to its own builder and provider
 * types. A provider, which is named and described, turns a connection string into a builder
 * through Get. The builder's Build creates the session. The session reports Available and links
 * back to its builder, which in turn links back to its provider.
 */
namespace Evmedex.Data;

public interface ISessionBuilderProvider<TSession, TBuilder, TProvider> : INamed
    where TSession : ISession<TSession, TBuilder, TProvider>
    where TBuilder : ISessionBuilder<TSession, TBuilder, TProvider>
    where TProvider : ISessionBuilderProvider<TSession, TBuilder, TProvider>
{
    string Description { get; }

    TBuilder Get(string connectionString);
}

public interface ISessionBuilder<TSession, TBuilder, TProvider>
    where TSession : ISession<TSession, TBuilder, TProvider>
    where TBuilder : ISessionBuilder<TSession, TBuilder, TProvider>
    where TProvider : ISessionBuilderProvider<TSession, TBuilder, TProvider>
{
    TProvider Provider { get; }

    TSession Build();
}

public interface ISession<TSession, TBuilder, TProvider> : IDisposable
    where TSession : ISession<TSession, TBuilder, TProvider>
    where TBuilder : ISessionBuilder<TSession, TBuilder, TProvider>
    where TProvider : ISessionBuilderProvider<TSession, TBuilder, TProvider>
{
    bool Available { get; }
    TBuilder Builder { get; }
}
