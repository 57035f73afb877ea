/*
 * Pairs a named provider that turns a connection string into a builder with a builder that points
 * back to its provider and builds a session. The three type parameters constrain one another, so
 * each implementing session, builder and provider must name the same trio, and Provider returns
 * the concrete provider type.
 */
using Evmedex.Collections;

namespace Evmedex.Data;

public interface ISessionBuilderProvider<
    TSession, TBuilder, 
    TProvider
> : INamed
    where TSession : ISession<
        TSession, TBuilder, TProvider
    >
    where TBuilder : ISessionBuilder<
        TSession, TBuilder, TProvider
    >
    where TProvider : ISessionBuilderProvider<
        TSession, TBuilder, TProvider
    >
{
    string Description { get; }

    TBuilder Get(string connectionString);
}

public interface ISessionBuilder<
    TSession, TBuilder, TProvider
>
    where TSession : ISession<
        TSession, TBuilder, TProvider
    >
    where TBuilder : ISessionBuilder<
        TSession, TBuilder, TProvider
    >
    where TProvider : ISessionBuilderProvider<
        TSession, TBuilder, TProvider
    >
{
    TProvider Provider { get; }

    TSession Build();
}
