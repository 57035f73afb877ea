using System.Text;
using IBM.Data.Db2;


namespace Evmedex.Data.DB2 {

    internal sealed class DB2ConnectionStringBuilder : ConnectionStringBuilderBase, IConnectionStringBuilder {

        /// <inheritdoc/>
        public ConnectionInfoPart[] Parts => [
            new ConnectionInfoPart(ConnectionInfoPartLayout.Host, ConnectionInfoPartRedundancy.Required),
            new ConnectionInfoPart(ConnectionInfoPartLayout.Port, ConnectionInfoPartRedundancy.Used),
            new ConnectionInfoPart(ConnectionInfoPartLayout.Database, ConnectionInfoPartRedundancy.Required),
            new ConnectionInfoPart(ConnectionInfoPartLayout.User, ConnectionInfoPartRedundancy.Required),
            new ConnectionInfoPart(ConnectionInfoPartLayout.Password, ConnectionInfoPartRedundancy.Required),
            new ConnectionInfoPart(ConnectionInfoPartLayout.Timeout, ConnectionInfoPartRedundancy.Used)];

        /// <inheritdoc/>
        public string Build(IConnectionInfo connectionInfo) {
            // Missing required parts fail here, before any text is assembled.
            var re = CheckConnectionInfo(this, connectionInfo);
            if(!re.IsSuccess) {
                throw re.Exception;
            }

            var sb = new StringBuilder("Server=");
            sb.Append(connectionInfo.Host());
            // The port is appended to the host as "host:port" only when one is given.
            if(connectionInfo.Port() is int port) {
                sb.Append(':').Append(port);
            }
            // Timeout is listed as a part but never written into the string.
            sb.Append(";Database=").Append(connectionInfo.Database()).Append(";User ID=").Append(connectionInfo.User()).Append(";Password=").Append(connectionInfo.Password());
            return sb.ToString();
        }

        /// <inheritdoc/>
        public IConnectionInfo Parse(string connectionString) {
            // The driver's builder does the parsing; the host and port are then split out of its
            // Server value. The driver's constructor taking the string throws ArgumentNullException
            // in a process where no builder was made before, so the string is set afterwards.
            var builder = new IBM.Data.Db2.DB2ConnectionStringBuilder { ConnectionString = connectionString };
            var pair = SplitServerName(builder.Server);
            // The timeout is always returned as null, whatever the string holds.
            return CreateConnectionInfo(pair.Item1, pair.Item2, null, builder.Database, builder.UserID, builder.Password);
        }

    }

}
