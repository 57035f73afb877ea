/*
 * Ranks connection parts by number: Required 2, then Used 1, then Unused 0.
 */
namespace Evmedex.Data;

public enum ConnectionInfoPartRedundancy
{
    Required = 2,
    Used = 1,
    Unused = 0,
}
