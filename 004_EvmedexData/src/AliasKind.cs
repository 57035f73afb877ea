/*
 * Lists alias categories; None is the enum's zero default value.
 */
namespace Evmedex.Data;

public enum AliasKind
{
    None,
    Table,
    CTE,
    Column,
}
