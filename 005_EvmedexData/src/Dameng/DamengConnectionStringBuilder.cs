/*
 * Turns connection details into a Dameng connection string and back. Build first validates the
 * details against Parts, then writes server, database, user, password and an optional timeout as
 * key=value pairs joined by semicolons, adding a non-default port to the server value after a
 * comma. Parse does the reverse: it sends each key and value that SplitConnectionString yields to
 * the matching setter.
 */
using Evmedex;
using System.Text;

namespace Evmedex.Data.Dameng
{
    internal sealed class DamengConnectionStringBuilder : ConnectionStringBuilderBase, IConnectionStringBuilder
    {
        /// <summary>
        /// Host, database, user and password are required, while port and timeout are optional;
        /// CheckConnectionInfo validates input against this list.
        /// </summary>
        public ConnectionInfoPart[] Parts => 
        [
            new(ConnectionInfoPartLayout.Host, ConnectionInfoPartRedundancy.Required),
            new(ConnectionInfoPartLayout.Port, ConnectionInfoPartRedundancy.Used),
            new(ConnectionInfoPartLayout.Database, ConnectionInfoPartRedundancy.Required),
            new(ConnectionInfoPartLayout.User, ConnectionInfoPartRedundancy.Required),
            new(ConnectionInfoPartLayout.Password, ConnectionInfoPartRedundancy.Required),
            new(ConnectionInfoPartLayout.Timeout, ConnectionInfoPartRedundancy.Used)
        ];

        public string Build(IConnectionInfo connectionInfo)
        {
            // Validation runs before any text is written, and a failed check rethrows the
            // exception carried in its result.
            var r1 = CheckConnectionInfo(this, connectionInfo);
            if(!r1.IsSuccess)
            {
                throw r1.Exception;
            }

            var buffer = new StringBuilder("server=");
            buffer.Append(connectionInfo.Host());

            var port = connectionInfo.Port();
            if (port is not null)
            {
                // A port of zero or less, or of 5236, is left out. Example: host db1 with port
                // 5237 gives server=db1,5237, while port 5236 gives server=db1.
                if(port > 0 && port != 5236)
                {
                    buffer.Append(',').Append(port);
                }
            }

            buffer
                .Append(";database=").Append(connectionInfo.Database())
                .Append(";user=").Append(connectionInfo.User())
                .Append(";password=").Append(connectionInfo.Password());

            var timeout = connectionInfo.Timeout();
            // A null timeout writes no timeout key at all.
            if (timeout is not null)
            {
                buffer.Append(";timeout=").Append(timeout);
            }

            return buffer.ToString();
        }

        public IConnectionInfo Parse(string connectionString)
        {
            return SplitConnectionString(connectionString, (b, k, v) =>
            {
                // Keys match ignoring case, so USER=x and user=x both set the user.
                if (string.Equals(k, "user", StringComparison.OrdinalIgnoreCase))
                {
                    b.SetUser(v);
                }
                else if (string.Equals(k, "server", StringComparison.OrdinalIgnoreCase))
                {
                    // Splits at the first comma only. For example, db1,5237 gives host db1 and
                    // port 5237, while db1, or plain db1 leaves the port unset. int.Parse throws
                    // if the text after the comma is not a number.
                    var splits = v.Split(',', 2);
                    if (splits.Length == 2 && !string.IsNullOrEmpty(splits[1]))
                    {
                        b.SetPort(int.Parse(splits[1]));
                    }
                    b.SetHost(splits[0]);
                }
                else if (string.Equals(k, "database", StringComparison.OrdinalIgnoreCase))
                {
                    b.SetDatabase(v);
                }
                else if (string.Equals(k, "password", StringComparison.OrdinalIgnoreCase))
                {
                    b.SetPassword(v);
                }
                else
                {
                    // Any other key, timeout included, is kept as a named property rather than a
                    // typed field.
                    b.SetProperty(k, v);
                }
            });
        }
    }
}
