/*
 * A load scheme: numeric id, name, optional comment, its data sources and the load tasks that draw
 * on them.
 */
using System.Collections.Generic;

namespace Evmedex.ETL
{
    public interface IDataLoadScheme
    {
        int Id { get; }

        string Name { get; }

        string? Comment { get; }

        IDataSourceCollection DataSources { get; }

        IReadOnlyCollection<IDataLoadTask> DataLoadTasks { get; }
    }
}
