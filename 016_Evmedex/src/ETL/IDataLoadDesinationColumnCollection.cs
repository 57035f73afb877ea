/*
 * Read-only collection of destination columns that can also be read by position.
 */
using Evmedex.Collections;
using System.Collections.Generic;

namespace Evmedex.ETL
{
    public interface IDataLoadDesinationColumnCollection : IReadOnlyCollection<IDataLoadDesinationColumn>
    {
        IDataLoadDesinationColumn this[int index] { get; }
    }
}
