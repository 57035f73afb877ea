/*
 * Kinds of change to an item: inserted, modified or removed, with None as the zero default.
 */
namespace Evmedex.Collections;
public enum Operation
{
    None,

    Inserted,
    Modified,
    Removed
}
