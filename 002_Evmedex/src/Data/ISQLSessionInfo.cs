/*
 * Exposes what a session reaches through its builder: the provider, the provider's modeler, and
 * the modeler's optional roles as schema loader and symbol builder. The implementation reads this
 * chain once at construction and stores each link.
 */
using Evmedex.Data.Modelling;

namespace Evmedex.Data;

public interface ISQLSessionInfo<TSession, TBuilder, TProvider>
    where TSession : ISQLSession<TSession, TBuilder, TProvider>
    where TBuilder : ISQLSessionBuilder<TSession, TBuilder, TProvider>
    where TProvider : ISQLSessionBuilderProvider<TSession, TBuilder, TProvider>
{
    TBuilder SessionBuilder { get; }
    TProvider Provider { get; }
    IModeler Modeler { get; }
    ISchemasLoader SchemasLoader { get; }
    ISQLSymbolBuilder SymbolBuilder { get; }
}

internal sealed class SQLSessionInfo<TSession, TBuilder, TProvider> : ISQLSessionInfo<TSession, TBuilder, TProvider>
    where TSession : ISQLSession<TSession, TBuilder, TProvider>
    where TBuilder : ISQLSessionBuilder<TSession, TBuilder, TProvider>
    where TProvider : ISQLSessionBuilderProvider<TSession, TBuilder, TProvider>
{
    public SQLSessionInfo(ISQLSession<TSession, TBuilder, TProvider> session)
    {
        SessionBuilder = session.Builder;
        Provider = SessionBuilder.Provider;
        var modeler = Provider.Modeler;
        // The modeler may be null here. In that case the role properties keep their default null,
        // as they also do when the modeler lacks either interface, so callers cannot rely on them
        // being set.
        Modeler = modeler!;
        if(modeler != null) {
            if(modeler is ISchemasLoader schemasLoader) {
                SchemasLoader = schemasLoader;
            }
            if(modeler is ISQLSymbolBuilder symbolBuilder) {
                SymbolBuilder = symbolBuilder;
            }
        }
    }

    public TBuilder SessionBuilder { get; }

    public TProvider Provider { get; }

    public IModeler Modeler { get; }

    public ISchemasLoader SchemasLoader { get; }

    public ISQLSymbolBuilder SymbolBuilder { get; }
}
