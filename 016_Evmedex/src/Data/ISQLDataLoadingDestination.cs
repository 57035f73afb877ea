/*
 * SQL destination: connection id, an ISQLWritingParam array and the ISQLWriter SQL texts held for
 * that connection.
 */
using System.Collections.Generic;

namespace Evmedex.Data
{
    public interface ISQLDataLoadingDestination
    {
        string? Comment { get; }

        string Connection { get; }

        ISQLWritingParam[] Params { get; }

        IEnumerable<ISQLWriter> Writers { get; }
    }
}
