/*
 * Select source kinds Auto, Master and Slave; Auto is the zero default.
 */
namespace Evmedex.Data;

public enum SelectSourceKind
{
    Auto,
    Master,
    Slave,
}
