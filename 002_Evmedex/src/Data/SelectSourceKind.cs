/*
 * Tags a query source as automatic, master or slave.
 */
using Evmedex.Collections;

namespace Evmedex.Data;

public enum SelectSourceKind
{
    Auto,
    Master,
    Slave
}
