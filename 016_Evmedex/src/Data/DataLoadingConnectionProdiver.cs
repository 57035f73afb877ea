/*
 * Builds a DataLoadingConnection for every connection info and indexes them by id, ignoring case.
 * Each connection resolves its provider when it is built but opens its session only on first use;
 * disposing this provider disposes each connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evmedex.Collections;


namespace Evmedex.Data;

sealed class DataLoadingConnectionProdiver : IDataLoadingConnectionProdiver
{
    private readonly IMappedCollection<IDataLoadingConnection, string> _Connections;

    public DataLoadingConnectionProdiver(IDataProviderFactory dataProviderFactory, IEnumerable<IDataLoadingConnectionInfo> connectionInfos)
    {
        _Connections = connectionInfos.Select<IDataLoadingConnectionInfo, IDataLoadingConnection>(c => new DataLoadingConnection(dataProviderFactory, c)).MapBy(c => c.ConnectionInfo.Id, true, StringComparer.OrdinalIgnoreCase);
    }

    /// <inheritdoc />
    public IDataLoadingConnection GetConnection(string id) => _Connections[id];

    /// <inheritdoc />
    public void Dispose()
    {
        // Each connection disposes its session only if one was opened.
        foreach (var c in _Connections) { c.Dispose(); }
    }
}
