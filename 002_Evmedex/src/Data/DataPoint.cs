/*
 * Bundles a session with its builder, its provider and the provider's modeler, which must act both
 * as schema loader and as symbol builder. The static From walks from session to builder to
 * provider to modeler and rejects a provider whose modeler lacks either role. Units for single
 * tables are then made from the point by symbol.
 */
using Evmedex.Data.Modelling;

namespace Evmedex.Data;



public sealed class DataPoint<TSession, TBuilder, TProvider>
    where TSession: ISQLSession<TSession, TBuilder, TProvider>
    where TBuilder : ISQLSessionBuilder<TSession, TBuilder, TProvider>
    where TProvider : ISQLSessionBuilderProvider<TSession, TBuilder, TProvider>
{
    internal DataPoint(TProvider provider, TBuilder sessionBuilder, TSession session, ISchemasLoader schemasLoader, ISQLSymbolBuilder symbolBuilder)
    {
        Provider = provider;
        SessionBuilder = sessionBuilder;
        Session = session;
        SchemasLoader = schemasLoader;
        SymbolBuilder = symbolBuilder;
    }

    public TProvider Provider { get; }

    public TBuilder SessionBuilder { get; }

    public TSession Session { get; }

    public ISchemasLoader SchemasLoader { get; }
    
    public ISQLSymbolBuilder SymbolBuilder { get; }
    
    /// <summary>
    /// Each call builds a new unit; a symbol the symbol builder cannot resolve throws
    /// ArgumentException from DataTableLocation.FromSymbol.
    /// </summary>
    public DataUnit<TSession, TBuilder, TProvider> GetUnit(string symbol)
        => new DataUnit<TSession, TBuilder, TProvider>(this, symbol);
}

public static class DataPoint
{
    public static DataPoint<TSession, TBuilder, TProvider> From<TSession, TBuilder, TProvider>(TSession session)
        where TSession : ISQLSession<TSession, TBuilder, TProvider>
        where TBuilder : ISQLSessionBuilder<TSession, TBuilder, TProvider>
        where TProvider : ISQLSessionBuilderProvider<TSession, TBuilder, TProvider>
    {
        var info = new SQLSessionInfo<TSession, TBuilder, TProvider>(session);
        var builder = info.SessionBuilder;
        var provider = info.Provider;
        var modeler = provider.Modeler;
        // The same modeler object fills both roles; a null modeler fails both type checks and
        // reaches the exception that names the provider.
        if(modeler is ISchemasLoader schemasLoader 
            && modeler is ISQLSymbolBuilder symbolBuilder) {
            return new DataPoint<TSession, TBuilder, TProvider>(provider, builder, session, schemasLoader, symbolBuilder);
        }
        throw new InvalidOperationException($"数据点{provider.Name}不支持元数据提取，不可用。");
    }
}
