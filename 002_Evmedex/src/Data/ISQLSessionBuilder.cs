/*
 * Declares the contracts that tie SQL session builders to their providers. A provider exposes a
 * description, a connection-string builder, a modeler and a field-info registry. The IDoc provider
 * creates a session builder from a connection string, and that builder creates an IDocSQLSession.
 * Session info and typed sessions expose the builder and provider they came from.
 */
using System;

using Evmedex.Data.Modelling;

namespace Evmedex.Data;

public interface ISQLSessionBuilder
{
    DatabaseFeatures Features { get; }
}

public interface ISQLSessionBuilderProviderBase: INamed
{
    public string Description { get; }

    IConnectionStringBuilder ConnectionStringBuilder { get; }

    IModeler Modeler { get; }

    IFieldInfoRegistry FieldInfoRegistry { get; }
}

/// <summary>
/// The type parameter lets a builder expose its provider with the concrete provider type instead of
/// the base interface.
/// </summary>
public interface ISQLSessionBuilder<TProvider>: ISQLSessionBuilder
    where TProvider : ISQLSessionBuilderProviderBase
{
    TProvider Provider { get; }
}

public interface IDocSQLSessionBuilderProvider : ISQLSessionBuilderProviderBase
{
    IDocSQLSessionBuilder GetSessionBuilder(string connectionString);
}

public interface IDocSQLSessionBuilder: ISQLSessionBuilder<IDocSQLSessionBuilderProvider>, ISQLSessionBuilder
{
    IDocSQLSession GetSession();
}

public interface ISQLSessionInfo
{
    ISQLSessionBuilder SessionBuilder { get; }
    ISQLSessionBuilderProviderBase Provider { get; }
    IModeler Modeler { get; }
    ISchemasLoader SchemasLoader { get; }
    ISQLSymbolBuilder SymbolBuilder { get; }
}

public interface ISQLSession<TBuilder, TProvider> : ISQLSession, IDisposable
    where TBuilder : ISQLSessionBuilder<TProvider>
    where TProvider : ISQLSessionBuilderProviderBase
{
    TBuilder SessionBuilder { get; }
}
