/*
 * Pairs a data point with one table location resolved from a symbol through that point's symbol
 * builder, so creating a unit fails early with ArgumentException when the symbol cannot be
 * resolved.
 */
using Evmedex.Data.Modelling;

namespace Evmedex.Data;

public sealed class DataUnit<TSession, TBuilder, TProvider>
    where TSession : ISQLSession<TSession, TBuilder, TProvider>
    where TBuilder : ISQLSessionBuilder<TSession, TBuilder, TProvider>
    where TProvider : ISQLSessionBuilderProvider<TSession, TBuilder, TProvider>
{
    public DataUnit(DataPoint<TSession, TBuilder, TProvider> dataPoint, string symbol) 
    {
        Point = dataPoint;
        Table = DataTableLocation.FromSymbol(dataPoint.SymbolBuilder, symbol);
    }

    /// <summary>
    /// 当前数据节点接入点
    /// </summary>
    public DataPoint<TSession, TBuilder, TProvider> Point { get; }

    /// <summary>
    /// 数据节点对应的数据表位置
    /// </summary>
    public DataTableLocation Table { get; }
}
