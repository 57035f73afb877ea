/*
 * Holds one connection read from a connection-string element: its id, comment, provider name and
 * connection string. DataLoadingConnection later resolves the provider name to a session builder,
 * and the id is the key under which connections are looked up.
 */
using Evmedex.Collections;
using Evmedex.Data.Modelling;
using Evmedex.Utils;
using Microsoft.Extensions.Logging;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.Xml.Linq;

namespace Evmedex.Data;

sealed class DataLoadingConnectionInfo : IDataLoadingConnectionInfo
{
    public DataLoadingConnectionInfo(XElement e)
    {
        Id = e.ReadAttribute("id");
        Comment = e.ReadAttribute("comment");
        Provider = e.ReadAttribute("provider");
        ConnectionString = e.ReadAttribute("connection-string");
    }

    /// <summary>
    /// 连接标识。
    /// </summary>
    public string Id { get; }

    /// <inheritdoc />
    public string Provider { get; }

    /// <summary>
    /// 数据源说明。
    /// </summary>
    public string? Comment { get; }

    /// <inheritdoc />
    public string ConnectionString { get; }
}
