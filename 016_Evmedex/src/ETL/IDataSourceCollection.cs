/*
 * Read-only collection of data sources whose indexer takes a source id.
 */
using System.Collections.Generic;

namespace Evmedex.ETL
{
    public interface IDataSourceCollection : IReadOnlyCollection<IDataSource>
    {
        IDataSource this[int id] { get; }
    }
}
