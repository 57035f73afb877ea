// Written for the build: the interfaces that the data layer and its providers name and no file of
// the first commit holds. Each closes the ISession/ISessionBuilder/ISessionBuilderProvider pattern
// with no members beyond what its callers use.
using System.Collections.Generic;

namespace Evmedex.Data;

/// <summary>
/// A SQL session that names its own builder and provider types.
/// </summary>
public interface ISQLSession<TSession, TBuilder, TProvider> : ISession<TSession, TBuilder, TProvider>, ISQLSession
    where TSession : ISQLSession<TSession, TBuilder, TProvider>
    where TBuilder : ISQLSessionBuilder<TSession, TBuilder, TProvider>
    where TProvider : ISQLSessionBuilderProvider<TSession, TBuilder, TProvider>
{
}

/// <summary>
/// A SQL provider that names its own session and builder types.
/// </summary>
public interface ISQLSessionBuilderProvider<TSession, TBuilder, TProvider> : ISessionBuilderProvider<TSession, TBuilder, TProvider>, ISQLSessionBuilderProvider
    where TSession : ISQLSession<TSession, TBuilder, TProvider>
    where TBuilder : ISQLSessionBuilder<TSession, TBuilder, TProvider>
    where TProvider : ISQLSessionBuilderProvider<TSession, TBuilder, TProvider>
{
}

/// <summary>
/// A session on a database server.
/// </summary>
public interface IDbSQLSession : ISQLSession<IDbSQLSession, IDbSQLSessionBuilder, IDbSQLSessionBuilderProvider>
{
}

public interface IDbSQLSessionBuilder : ISQLSessionBuilder<IDbSQLSession, IDbSQLSessionBuilder, IDbSQLSessionBuilderProvider>
{
}

/// <summary>
/// Registered by name with <see cref="IDbSQLSessionBuilderProvider"/> as its base type.
/// </summary>
public interface IDbSQLSessionBuilderProvider : ISQLSessionBuilderProvider<IDbSQLSession, IDbSQLSessionBuilder, IDbSQLSessionBuilderProvider>
{
}

/// <summary>
/// A session on a local (embedded, file or in-memory) database.
/// </summary>
public interface ILocalSQLSession : ISQLSession<ILocalSQLSession, ILocalSQLSessionBuilder, ILocalSQLSessionBuilderProvider>
{
}

public interface IDocSession<TSession, TBuilder, TProvider> : ISession<TSession, TBuilder, TProvider>
    where TSession : IDocSession<TSession, TBuilder, TProvider>
    where TBuilder : IDocSessionBuilder<TSession, TBuilder, TProvider>
    where TProvider : IDocSessionBuilderProvider<TSession, TBuilder, TProvider>
{
}

public interface IDocSessionBuilder<TSession, TBuilder, TProvider> : ISessionBuilder<TSession, TBuilder, TProvider>
    where TSession : IDocSession<TSession, TBuilder, TProvider>
    where TBuilder : IDocSessionBuilder<TSession, TBuilder, TProvider>
    where TProvider : IDocSessionBuilderProvider<TSession, TBuilder, TProvider>
{
}

public interface IDocSessionBuilderProvider<TSession, TBuilder, TProvider> : ISessionBuilderProvider<TSession, TBuilder, TProvider>
    where TSession : IDocSession<TSession, TBuilder, TProvider>
    where TBuilder : IDocSessionBuilder<TSession, TBuilder, TProvider>
    where TProvider : IDocSessionBuilderProvider<TSession, TBuilder, TProvider>
{
}

/// <summary>
/// The base type under which document-database providers are registered; no such provider is in
/// the tree.
/// </summary>
public interface IDocDbSessionBuilderProvider
{
}

/// <summary>
/// Walks the rows of one data reader, synchronously or asynchronously.
/// </summary>
internal interface IRowEnumerator : IEnumerator<IRow>, IAsyncEnumerator<IRow>
{
}
