/*
 * Converts between an IConnectionInfo and a SQL Server connection string. Build first validates
 * the info, then writes Data Source, an optional port, Initial Catalog, user and password, and an
 * optional Timeout, in that order. Parse takes each key/value pair from SplitConnectionString and
 * passes it to a builder callback: the known keys go to their setters and every other key goes to
 * SetProperty.
 */
using System.Text;

namespace Evmedex.Data.SqlServer;

internal sealed class SqlServerConnectionStringBuilder : ConnectionStringBuilderBase, IConnectionStringBuilder
{
    /// <summary>
    /// Host, database, user and password are marked Required; port and timeout are only marked
    /// Used.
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
        // This builder is passed in so the check can be made against its parts; when the result is
        // unsuccessful, its exception is thrown before anything is written.
        var result = CheckConnectionInfo(this, connectionInfo);
        if (!result.IsSuccess)
        {
            throw result.Exception;
        }

        var cs = new StringBuilder("Data Source=");
        cs.Append(connectionInfo.Host());

        var port = connectionInfo.Port();
        // A comma and the port are appended only when the port is positive and is not 1433, the
        // default SQL Server port. For example, host "db" with port 1500 gives "Data
        // Source=db,1500", while port 0 or 1433 gives just "Data Source=db".
        if (port is > 0 and not 1433)
        {
            cs.Append(',').Append(port);
        }

        cs.Append(";Initial Catalog=").Append(QuoteValue(connectionInfo.Database()))
            .Append(";Persist Security Info=true;User ID=").Append(QuoteValue(connectionInfo.User()))
            .Append(";Password=").Append(QuoteValue(connectionInfo.Password()));

        var ts = connectionInfo.Timeout();
        if (ts.HasValue)
        {
            cs.Append(";Timeout=").Append(ts);
        }

        return cs.ToString();
    }

    public IConnectionInfo Parse(string connectionString)
    {
        return SplitConnectionString(connectionString, (b, k, v) =>
        {
            if (string.Equals(k, "User ID", StringComparison.OrdinalIgnoreCase))
            {
                b.SetUser(v);
            }
            else if (string.Equals(k, "Data Source", StringComparison.OrdinalIgnoreCase))
            {
                // The value is split at its first comma only. "db,1500" sets host "db" and port
                // 1500, while "db," or "db" sets just the host. A port that is not numeric makes
                // int.Parse throw.
                var ps = v.Split(',', 2);
                if (ps.Length == 2 && !string.IsNullOrEmpty(ps[1]))
                {
                    b.SetPort(int.Parse(ps[1]));
                }

                b.SetHost(ps[0]);
            }
            else if (string.Equals(k, "Initial Catalog", StringComparison.OrdinalIgnoreCase))
            {
                b.SetDatabase(v);
            }
            else if (string.Equals(k, "Password", StringComparison.OrdinalIgnoreCase))
            {
                b.SetPassword(v);
            }
            else
            {
                // Keys are compared case-insensitively, and any key not matched above, Timeout
                // included, is stored through SetProperty.
                b.SetProperty(k, v);
            }
        }
        );
    }
}
