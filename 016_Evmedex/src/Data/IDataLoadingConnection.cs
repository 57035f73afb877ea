/*
 * Disposable handle exposing a connection's settings together with its IModeler and its
 * ISQLSession.
 */
using Evmedex.Data.Modelling;
using System;

namespace Evmedex.Data
{
    public interface IDataLoadingConnection : IDisposable
    {
        IDataLoadingConnectionInfo ConnectionInfo { get; }

        IModeler Modeler { get; }

        ISQLSession Session { get; }
    }
}
