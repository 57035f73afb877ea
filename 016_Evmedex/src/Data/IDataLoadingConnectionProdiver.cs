/*
 * Disposable provider that hands out IDataLoadingConnection instances looked up by connection id.
 */
using System;

namespace Evmedex.Data
{
    public interface IDataLoadingConnectionProdiver : IDisposable
    {
        IDataLoadingConnection GetConnection(string id);
    }
}
