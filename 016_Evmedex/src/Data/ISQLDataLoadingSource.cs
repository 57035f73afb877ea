/*
 * SQL source: connection id, reading parameters and the ISQLReader SQL texts held for that
 * connection.
 */
using System.Collections.Generic;

namespace Evmedex.Data
{
    public interface ISQLDataLoadingSource
    {
        string? Comment { get; }

        string Connection { get; }

        IReadingParam[] Params { get; }

        IEnumerable<ISQLReader> Readers { get; }
    }
}
