// Written for the build: the protocols a connection string names.
using Evmedex.Data.TDengine.Taos.Driver.Native;
using Evmedex.Data.TDengine.Taos.Driver.WebSocket;

namespace Evmedex.Data.TDengine.Taos.Driver;

internal static class ClientBuilders
{
    /// <summary>
    /// The native client, on TDengine's default port 6030.
    /// </summary>
    public static readonly IClientBuilder Native = new NativeClientBuilder();

    public static readonly IClientBuilder WebSocket = new WSClientBuilder();

    /// <summary>
    /// The protocol of a connection string that names none.
    /// </summary>
    public static readonly IClientBuilder Default = Native;

    /// <summary>
    /// "Native" or "WebSocket", in any case; any other name throws.
    /// </summary>
    public static IClientBuilder GetBuilder(string protocol)
    {
        if (string.Equals(protocol, nameof(Native), StringComparison.OrdinalIgnoreCase))
            return Native;
        if (string.Equals(protocol, nameof(WebSocket), StringComparison.OrdinalIgnoreCase))
            return WebSocket;
        throw new ArgumentException($"Unknown TDengine protocol: {protocol}", nameof(protocol));
    }
}
