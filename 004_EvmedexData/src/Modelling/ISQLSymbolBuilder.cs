/*
 * Converts between symbol strings and their schema and table or alias and column parts.
 * NotNullWhen(true) tells the compiler that table or column is non-null whenever a Try method
 * returns true.
 */
using System.Diagnostics.CodeAnalysis;

namespace Evmedex.Data.Modelling;

public interface ISQLSymbolBuilder
{
    bool TryResolveTableSymbol(string symbol, out string schema, [NotNullWhen(true)] out string? table);
    bool TryResolveColumnSymbol(string symbol, out string? alias, [NotNullWhen(true)] out string? column);

    string BuildTableSymbol(string schema, string table);
    string BuildColumnSymbol(string? alias, string column);
}
