/*
 * Read-only collection of destination indices that can also be read by position.
 */
using Evmedex.Collections;
using System.Collections.Generic;

namespace Evmedex.ETL
{
    public interface IDataLoadDestinationIndexCollection : IReadOnlyCollection<IDataLoadDestinationIndex>
    {
        IDataLoadDestinationIndex this[int index] { get; }
    }
}
