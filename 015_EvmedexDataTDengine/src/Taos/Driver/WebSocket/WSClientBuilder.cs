/*
 * Builds a new WSClient from the given server options on every call.
 */
namespace Evmedex.Data.TDengine.Taos.Driver.WebSocket
{
    internal sealed class WSClientBuilder : IClientBuilder
    {
        public IClient Build(IServerOptions options)
        {
            return new WSClient(options);
        }
    }
}
