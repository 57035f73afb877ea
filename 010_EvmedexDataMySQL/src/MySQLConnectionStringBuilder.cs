/*
 * Converts between IConnectionInfo values and MySQL connection strings. Build first validates the
 * info against the parts declared in Parts. It then writes the server, the optional port and
 * connectiontimeout, the quoted database, uid and pwd, and a fixed convertzerodatetime flag. Parse
 * recognises those same keys, so a built string parses back to the same host, port, timeout,
 * database, user and password. Keys it does not recognise are kept as extra properties.
 */
using System;
using System.Text;

namespace Evmedex.Data.MySQL
{

    internal sealed class MySQLConnectionStringBuilder : ConnectionStringBuilderBase, IConnectionStringBuilder
    {
        /// <summary>
        /// Host, database, user and password are marked Required. Port and timeout are only Used,
        /// which is why Build appends them only when a value is present. Each read of this property
        /// returns a new array.
        /// </summary>
        public ConnectionInfoPart[] Parts => new[] {
            new ConnectionInfoPart(ConnectionInfoPartLayout.Host, ConnectionInfoPartRedundancy.Required),
            new ConnectionInfoPart(ConnectionInfoPartLayout.Port, ConnectionInfoPartRedundancy.Used),
            new ConnectionInfoPart(ConnectionInfoPartLayout.Database, ConnectionInfoPartRedundancy.Required),
            new ConnectionInfoPart(ConnectionInfoPartLayout.User, ConnectionInfoPartRedundancy.Required),
            new ConnectionInfoPart(ConnectionInfoPartLayout.Password, ConnectionInfoPartRedundancy.Required),
            new ConnectionInfoPart(ConnectionInfoPartLayout.Timeout, ConnectionInfoPartRedundancy.Used)
        };

        public string Build(IConnectionInfo connectionInfo)
        {
            // The base-class check receives this builder, and a failing result's exception is
            // thrown before any text is built.
            var connectInfoCheckResult = CheckConnectionInfo(this, connectionInfo);
            if (!connectInfoCheckResult.IsSuccess)
                throw connectInfoCheckResult.Exception;
            var builder = new StringBuilder("server=");
            builder.Append(connectionInfo.Host());

            int? port = connectionInfo.Port();
            // Example: host "db", port 3306 and no timeout give "server=db;port=3306" at this
            // point, with no connectiontimeout key.
            if (port.HasValue)
                builder.Append(";port=").Append(port);
            int? timeout = connectionInfo.Timeout();
            if (timeout.HasValue)
                builder.Append(";connectiontimeout=").Append(timeout);

            /*
                convertzerodatetime: MySQL 的 DATETIME 可以存储 '0000-00-00'，而 C# 的 DateTime 最小值是 0001-01-01，添加此参数以转换这类零值日期。
             */
            return builder.Append(";database=").Append(QuoteValue(connectionInfo.Database()))
                .Append(";uid=").Append(QuoteValue(connectionInfo.User()))
                .Append(";pwd=").Append(QuoteValue(connectionInfo.Password()))
                .Append(";convertzerodatetime=True")
                .ToString();
        }

        public IConnectionInfo Parse(string connectionString)
        {
            return SplitConnectionString(connectionString, (b, k, v) =>
            {
                if (string.Equals(k, "uid", StringComparison.OrdinalIgnoreCase))
                    b.SetUser(v);
                else if (string.Equals(k, "server", StringComparison.OrdinalIgnoreCase))
                {
                    // A server value may carry the port after a colon: "db:3307" sets host "db"
                    // and port 3307, while "db:x" still sets host "db" and leaves the port unset.
                    var kv = v.Split([':'], 2);
                    if (kv.Length == 2 && int.TryParse(kv[1], out var port))
                        b.SetPort(port);
                    b.SetHost(kv[0]);
                }
                else if (string.Equals(k, "port", StringComparison.OrdinalIgnoreCase) && int.TryParse(v, out var portValue))
                    b.SetPort(portValue);
                else if (string.Equals(k, "connectiontimeout", StringComparison.OrdinalIgnoreCase) && int.TryParse(v, out var timeout))
                    b.SetTimeout(timeout);
                else if (string.Equals(k, "database", StringComparison.OrdinalIgnoreCase))
                    b.SetDatabase(v);
                else if (string.Equals(k, "pwd", StringComparison.OrdinalIgnoreCase))
                    b.SetPassword(v);
                else
                    b.SetProperty(k, v);
            });
        }
    }
}
