/*
 * Reads, by reflection, the session builder of an SQL session, that builder's provider and the
 * provider's modeler, and records which optional roles the modeler also fills. DataUnit pairs a
 * data point with the table location that the point's symbol builder resolves from a symbol
 * string.
 */
using System;

namespace Evmedex.Data
{
    using Modelling;

    internal sealed class SQLSessionInfo : ISQLSessionInfo
    {
        public SQLSessionInfo(ISQLSession session)
        {
            // The lookup runs on the session's runtime type and finds only a public instance
            // property; if there is none, the constructor throws InvalidOperationException.
            var sessionBuilderProperty = session.GetType().GetProperty(nameof(ISQLSession.SessionBuilder), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            if (sessionBuilderProperty != null)
            {
                object sessionBuilderValue = sessionBuilderProperty.GetValue(session);
                SessionBuilder = sessionBuilderValue as ISQLSessionBuilder;
                // The Provider property is looked up on the builder's runtime type, not on the
                // declared type of the SessionBuilder property.
                var providerProperty = SessionBuilder.GetType().GetProperty(nameof(ISQLSessionBuilder.Provider), System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
                if (providerProperty != null)
                {
                    object providerValue = providerProperty.GetValue(sessionBuilderValue);
                    Provider = providerValue as ISQLSessionBuilderProviderBase;
                    // If the modeler is not an IModeler, Modeler, SchemasLoader and SymbolBuilder
                    // all stay null.
                    if (Provider.Modeler is IModeler modeler)
                    {
                        Modeler = modeler;
                        // SchemasLoader and SymbolBuilder are set only when the modeler also
                        // implements those interfaces, so callers must check them for null.
                        if (modeler is ISchemasLoader schemasLoader)
                        {
                            SchemasLoader = schemasLoader;
                        }
                        if (modeler is ISQLSymbolBuilder symbolBuilder)
                        {
                            SymbolBuilder = symbolBuilder;
                        }
                    }
                }
                else
                {
                    throw new InvalidOperationException($"类型 {sessionBuilderProperty.PropertyType} 未发现 {nameof(ISQLSessionBuilder.Provider)} 属性。");
                }
            }
            else
            {
                throw new InvalidOperationException($"类型 {session.GetType()} 未发现 {nameof(ISQLSession.SessionBuilder)} 属性。");
            }
        }

        public ISQLSessionBuilder SessionBuilder { get; }

        public ISQLSessionBuilderProviderBase Provider { get; }

        public IModeler Modeler { get; }

        public ISchemasLoader SchemasLoader { get; }


        public ISQLSymbolBuilder SymbolBuilder { get; }
    }

    public sealed class DataUnit
    {
        public DataUnit(DataPoint dataPoint, string symbol)
        {
            Point = dataPoint;
            // dataPoint must be non-null, because its SymbolBuilder is read here to resolve the
            // symbol into a table location.
            Table = DataTableLocation.FromSymbol(dataPoint.SymbolBuilder, symbol);
        }

        public DataPoint Point { get; }
        public DataTableLocation Table { get; }
    }
}
