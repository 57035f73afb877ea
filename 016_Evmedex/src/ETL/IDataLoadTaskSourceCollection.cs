/*
 * The task's sources together with a shared load Mode and an optional Parameters string.
 */
using Evmedex.Collections;
using System.Collections.Generic;

namespace Evmedex.ETL
{
    public interface IDataLoadTaskSourceCollection : IReadOnlyCollection<IDataLoadTaskSource>
    {
        DataLoadMode Mode { get; }

        string? Parameters { get; }
    }
}
