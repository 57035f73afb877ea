// Written for the build: what DatabaseServer exposes to the client a protocol builds.
namespace Evmedex.Data.TDengine.Taos.Driver;

/// <summary>
/// The server and settings of a connection, read from its connection string.
/// </summary>
internal interface IServerOptions
{
    IClientBuilder Protocol { get; }
    string Host { get; }
    int Port { get; }
    string User { get; }
    string Password { get; }
    string? Database { get; }
    TimeZoneInfo? Timezone { get; }
    bool? EnableCompression { get; }
    bool? UseSSL { get; }
    string? Token { get; }
    TimeSpan? ConnTimeout { get; }
    TimeSpan? ReadTimeout { get; }
    TimeSpan? WriteTimeout { get; }
}
