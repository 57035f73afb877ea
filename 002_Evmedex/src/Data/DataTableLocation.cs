/*
 * Splits a table symbol into an optional schema and a table name through the symbol builder, and
 * keeps that builder so the parts can be turned back into a symbol.
 */
using System;
using Evmedex.Data.Modelling;

namespace Evmedex.Data;

public sealed class DataTableLocation
{
    private readonly ISQLSymbolBuilder _SymbolBuilder;

    private DataTableLocation(ISQLSymbolBuilder symbolBuilder, string? schema, string table)
    {
        _SymbolBuilder = symbolBuilder;
        Schema = schema;
        Table = table;
    }

    public string? Schema { get; }

    public string Table { get; }

    public static DataTableLocation FromSymbol(ISQLSymbolBuilder symbolBuilder, string symbol)
    {
        if(symbolBuilder.TryResolveTableSymbol(symbol, out var schema, out var table)) {
            return new DataTableLocation(symbolBuilder, schema, table);
        }
        throw new ArgumentException("数据表符号" + symbol + "无效。", nameof(symbol));
    }

    public string ToSymbol()
    {
        // Without a schema (null or empty) the bare table name is returned and the builder is not
        // used.
        return string.IsNullOrEmpty(Schema) ? Table : _SymbolBuilder.BuildTableSymbol(Schema, Table);
    }
}
