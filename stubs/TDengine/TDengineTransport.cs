// Stand-in for the transport of the TDengine driver (015_EvmedexDataTDengine/src/Taos): TDengine's
// native client library and its WebSocket connection cannot be had here, and no TDengine server is
// reachable. Opening a connection through either protocol fails with a message that says so; the
// driver's own code (connection, command, parameters, binders) runs up to that point.
using System.Data.Common;

namespace Evmedex.Data.TDengine.Taos.Driver
{
    internal static class TDengineTransport
    {
        public static InvalidOperationException Unreachable(string transport, IServerOptions options)
            => new($"No TDengine server is reachable: this build has no {transport} (stand-in), so {options.Host}:{options.Port} cannot be connected to.");
    }
}

namespace Evmedex.Data.TDengine.Taos.Driver.Native
{
    internal sealed class NativeClientBuilder : IClientBuilder
    {
        public IClient Build(IServerOptions options) => throw TDengineTransport.Unreachable("TDengine native client library", options);
    }
}

namespace Evmedex.Data.TDengine.Taos.Driver.WebSocket
{
    internal sealed class WSClient : IClient
    {
        public WSClient(IServerOptions options) => throw TDengineTransport.Unreachable("WebSocket connection to TDengine", options);

        public string ServerVersion => throw new InvalidOperationException();
        public string ClientVersion => throw new InvalidOperationException();
        public TDenginePrecision Precision => throw new InvalidOperationException();
        public int Execute(string sql, TAOS_MULTI_BIND[] binds) => throw new InvalidOperationException();
        public DbDataReader Query(string sql, TAOS_MULTI_BIND[] binds) => throw new InvalidOperationException();
        public void Dispose() { }
    }
}
