/*
 * Destination that carries its own reading parameters and ISQLWriter SQL texts for one connection,
 * with no separate source object.
 */
using System.Collections.Generic;

namespace Evmedex.Data
{
    public interface ISimpleDataLoadingDestination
    {
        string? Comment { get; }

        string Connection { get; }

        IReadingParam[] Params { get; }

        IEnumerable<ISQLWriter> Writers { get; }
    }
}
