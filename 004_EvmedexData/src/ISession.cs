/*
 * Base disposable session with an availability flag and its builder; the self-referencing
 * constraints tie the session, builder and provider types together.
 */
using System;

namespace Evmedex.Data;

public interface ISession<
    TSession, 
    TBuilder, 
    TProvider
> : IDisposable
    where TSession : ISession<TSession, TBuilder, TProvider>
    where TBuilder : ISessionBuilder<TSession, TBuilder, TProvider>
    where TProvider : ISessionBuilderProvider<TSession, TBuilder, TProvider>
{
    bool Available { get; }
    TBuilder Builder { get; }
}
