/*
 * Supplies a string alias name for a requested AliasKind category.
 */
namespace Evmedex.Data;

public interface IAliasProvider
{
    string MakeAlias(AliasKind kind);
}
