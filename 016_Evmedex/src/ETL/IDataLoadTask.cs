/*
 * One load task: id, task name, Using flag, optional PostAction, its sources and one destination;
 * it is also INamed, and the standalone implementation returns Id as its Name.
 */
using Evmedex.Collections;

namespace Evmedex.ETL
{
    public interface IDataLoadTask : INamed
    {
        /// <summary>
        /// 标识
        /// </summary>
        string Id { get; }

        /// <summary>
        /// 任务名
        /// </summary>
        string TaskName { get; }

        string? Comment { get; }

        bool Using { get; }

        string? PostAction { get; }

        IDataLoadTaskSourceCollection DataLoadTaskSources { get; }

        IDataLoadTaskDestination DataLoadTaskDestination { get; }
    }
}
