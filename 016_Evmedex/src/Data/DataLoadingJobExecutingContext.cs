/*
 * Execution context handed to the executors. It carries a logger and delegates connection lookup
 * by id to the provider. It owns that provider, so disposing the context disposes every connection
 * and any session opened through it.
 */
using System.Runtime.CompilerServices;
using Microsoft.Extensions.Logging;

namespace Evmedex.Data;

sealed class DataLoadingJobExecutingContext : IDataLoadingJobExecutingContext
{
    private readonly IDataLoadingConnectionProdiver _DataLoadingConnectionProdiver;

    public DataLoadingJobExecutingContext(
        ILoggerFactory loggerFactory,
        IDataLoadingConnectionProdiver dataLoadingConnectionProdiver)
    {
        // ILogger<T> is covariant, so this logger, whose category is the concrete class, can be
        // stored as ILogger<IDataLoadingJobExecutingContext>.
        Logger = loggerFactory.CreateLogger<DataLoadingJobExecutingContext>();
        _DataLoadingConnectionProdiver = dataLoadingConnectionProdiver;
    }

    /// <inheritdoc />
    public IDataLoadingConnection GetConnection(string id)
    {
        var connection = _DataLoadingConnectionProdiver.GetConnection(id);
        return connection;
    }

    /// <inheritdoc />
    public ILogger<IDataLoadingJobExecutingContext> Logger { get; }

    /// <inheritdoc />
    public void Dispose()
    {
        _DataLoadingConnectionProdiver.Dispose();
    }
}
