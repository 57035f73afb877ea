// Written for the build: the protocol's client that TDengineConnection opens and its commands run
// on, with the members they call.
using System.Data.Common;

namespace Evmedex.Data.TDengine.Taos.Driver;

/// <summary>
/// Makes the client of one protocol (native or WebSocket), connected to the server of the options.
/// </summary>
internal interface IClientBuilder
{
    IClient Build(IServerOptions options);
}

/// <summary>
/// An open connection to a TDengine server.
/// </summary>
internal interface IClient : IDisposable
{
    string ServerVersion { get; }

    string ClientVersion { get; }

    /// <summary>
    /// The precision of the current database, in which timestamps are bound.
    /// </summary>
    TDenginePrecision Precision { get; }

    /// <summary>
    /// Runs a statement, its '?' placeholders bound in order, and returns the rows it affected.
    /// </summary>
    int Execute(string sql, TAOS_MULTI_BIND[] binds);

    /// <summary>
    /// Runs a query, its '?' placeholders bound in order, and returns its rows.
    /// </summary>
    DbDataReader Query(string sql, TAOS_MULTI_BIND[] binds);
}
