/*
 * Disposable runtime context that jobs use to fetch connections by id and to log through a typed
 * ILogger.
 */
using Microsoft.Extensions.Logging;
using System;

namespace Evmedex.Data
{
    public interface IDataLoadingJobExecutingContext : IDisposable
    {
        IDataLoadingConnection GetConnection(string id);

        ILogger<IDataLoadingJobExecutingContext> Logger { get; }
    }
}
