/*
 * Converts TDengine connection strings to and from two shapes: the generic IConnectionInfo that
 * Parse produces and Build consumes, and the TDengineInfo record that ParseTDengineInfo produces
 * and BuildConnectionString consumes. ParseTDengineInfo goes through Parse, so both paths share
 * its key handling. BuildConnectionString writes its own key set, with Port as a separate key plus
 * optional transport settings. Parts declares which pieces are required, and Build checks the info
 * against it before writing anything.
 */
using System;
using System.Text;

namespace Evmedex.Data.TDengine;

/// <summary>
/// 表示用于解析和生成 TDengine 连接字符串的构造器。
/// </summary>
internal sealed class TDengineConnectionStringBuilder : ConnectionStringBuilderBase, IConnectionStringBuilder
{
    /// <inheritdoc />
    public ConnectionInfoPart[] Parts => [
        new (ConnectionInfoPartLayout.Host, ConnectionInfoPartRedundancy.Required),
        new (ConnectionInfoPartLayout.Port, ConnectionInfoPartRedundancy.Used),
        new (ConnectionInfoPartLayout.Database, ConnectionInfoPartRedundancy.Required),
        new (ConnectionInfoPartLayout.User, ConnectionInfoPartRedundancy.Required),
        new (ConnectionInfoPartLayout.Password, ConnectionInfoPartRedundancy.Required),
        new (ConnectionInfoPartLayout.Timeout, ConnectionInfoPartRedundancy.Used),
        new (ConnectionInfoPartLayout.Create("Protocol", "协议", ConnectionInfoPartType.String), ConnectionInfoPartRedundancy.Used),
    ];

    /// <summary>
    /// Writes the form Parse reads: "Host=h:port;Db=d;User=u;Password=p", then Protocol and
    /// Timeout when set. Host, database, user and password are required.
    /// </summary>
    public string Build(IConnectionInfo connectionInfo)
    {
        // Validation runs against Parts with this builder, so a missing host, database, user or
        // password stops the build with the check's exception before any text is produced.
        var check = CheckConnectionInfo(this, connectionInfo);
        if (!check.IsSuccess)
            throw check.Exception;
        var builder = new StringBuilder("Host=").Append(connectionInfo.Host());
        // The port is joined to the host with a colon, which the Host branch of Parse splits back
        // off.
        if (connectionInfo.Port() is int port)
            builder.Append(':').Append(port);
        builder.Append(";Db=").Append(connectionInfo.Database())
            .Append(";User=").Append(connectionInfo.User())
            .Append(";Password=").Append(connectionInfo.Password());
        if (connectionInfo.Property("Protocol") is string protocol)
            builder.Append(";Protocol=").Append(protocol);
        if (connectionInfo.Timeout() is int timeout)
            builder.Append(";Timeout=").Append(timeout);
        return builder.ToString();
    }

    /// <inheritdoc />
    public IConnectionInfo Parse(string connectionString) => SplitConnectionString(connectionString, (b, k, v) =>
    {
        // Keys match case-insensitively, and any key not handled here, such as Timeout or Port, is
        // kept as a property under its own name.
        if (k.Equals("User", StringComparison.OrdinalIgnoreCase))
            b.SetUser(v);
        else if (k.Equals("Host", StringComparison.OrdinalIgnoreCase))
        {
            // Splits at the first comma or colon into at most two pieces: "node1:6041" gives host
            // "node1" and port 6041, while "node1:" leaves the port unset; a non-numeric port
            // makes int.Parse throw.
            var hp = v.Split([',', ':'], 2);
            if (hp.Length == 2 && !string.IsNullOrEmpty(hp[1]))
                b.SetPort(int.Parse(hp[1]));
            b.SetHost(hp[0]);
        }
        else if (k.Equals("Protocol", StringComparison.OrdinalIgnoreCase))
            b.SetProperty("Protocol", v);
        else if (k.Equals("Db", StringComparison.OrdinalIgnoreCase))
            b.SetDatabase(v);
        else if (k.Equals("Password", StringComparison.OrdinalIgnoreCase))
            b.SetPassword(v);
        else
            b.SetProperty(k, v);
    });

    /// <summary>
    /// 创建连接字符串。
    /// </summary>
    public string BuildConnectionString(TDengineInfo tdengineInfo)
    {
        var builder = new StringBuilder("Host=");
        //连接地址
        builder.Append(tdengineInfo.Host);

        // The port is written only when it is positive and not 6030, so Port 6041 yields
        // "Host=h;Port=6041;..." while 6030 or 0 leaves the Port key out.
        if (tdengineInfo.Port > 0 && tdengineInfo.Port != 6030)
            //连接端口
            builder.Append(";Port=").Append(tdengineInfo.Port);

        if (tdengineInfo.Protocol is not null)
            builder.Append(";Protocol=").Append(tdengineInfo.Protocol);

        //数据库
        builder.Append(";Db=").Append(tdengineInfo.Database)
            //用户
            .Append(";User=").Append(tdengineInfo.User)
            //口令
            .Append(";Password=").Append(tdengineInfo.Password);

        if (tdengineInfo.TimeZone is not null)
            builder.Append(";Timezone=").Append(tdengineInfo.TimeZone.Id);
        // Nullable flags are written whenever they have a value, including false, as "True" or
        // "False"; the TimeSpan timeouts below use their default text, such as "00:00:30".
        if (tdengineInfo.EnableCompression.HasValue)
            builder.Append(";EnableCompression=").Append(tdengineInfo.EnableCompression.Value);
        if (tdengineInfo.UseSSL.HasValue)
            builder.Append(";UseSSL=").Append(tdengineInfo.UseSSL.Value);
        if (!string.IsNullOrEmpty(tdengineInfo.Token))
            builder.Append(";Token=").Append(tdengineInfo.Token);

        if (tdengineInfo.ConnectionTimeout.HasValue)
            builder.Append(";ConnTimeout=").Append(tdengineInfo.ConnectionTimeout.Value);
        if (tdengineInfo.ReadTimeout.HasValue)
            builder.Append(";ReadTimeout=").Append(tdengineInfo.ReadTimeout.Value);
        if (tdengineInfo.WriteTimeout.HasValue)
            builder.Append(";WriteTimeout=").Append(tdengineInfo.WriteTimeout.Value);

        return builder.ToString();
    }

    /// <summary>
    /// 从连接字符串解析 TDengine 数据库连接的相关信息。
    /// </summary>
    public TDengineInfo ParseTDengineInfo(string connectionString)
    {
        var builder = Parse(connectionString);
        var user = builder.User();
        var addr = builder.Host();
        // Parse has split the port off the host; the host is split again in case it still carries
        // one. With no port, the port is 6030.
        var hostport = addr.Split([',', ':'], 2);
        var host = addr;
        var port = builder.Port() ?? 6030;
        if (hostport.Length == 2 && !string.IsNullOrEmpty(hostport[1]))
        {
            host = hostport[0];
            port = int.Parse(hostport[1]);
        }
        var pwd = builder.Password();
        var db = builder.Database();
        var protocol = builder.Property("Protocol");
        // Only host, port, user, password, database and protocol are carried over, and the rest
        // take the constructor defaults. Compression and SSL therefore become false, so
        // BuildConnectionString later writes EnableCompression=False and UseSSL=False.
        return new TDengineInfo(host, port, user, pwd, db, protocol);
    }
}
