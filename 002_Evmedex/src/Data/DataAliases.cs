/*
 * Declares the alias kinds, the contracts for building an alias and naming one by kind, and a
 * contract for writing an object into a StringBuilder at a tab depth.
 */
using System.Text;
using Evmedex.Collections;

namespace Evmedex.Data;

public enum AliasKind
{
    None,
    Table,
    CTE,
    Column,
}

public interface IAliasBuilder
{
    Alias? Build(Alias? alias, IAliasProvider aliasProvider);
    void Display(StringBuilder builder, int tabs, IntegerSet sources, string aliasName);
}

public interface IAliasProvider
{
    string? MakeAlias(AliasKind kind);
}

public interface IDisplayable
{
    void Display(StringBuilder builder, int tabs, IntegerSet sources);
}
