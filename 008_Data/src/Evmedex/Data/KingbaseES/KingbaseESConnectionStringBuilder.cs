/*
 * Turns connection info into a KingbaseES connection string and parses such strings back into
 * connection info. Build first validates the info through the base class, then writes host (with
 * any port), quoted database, user and password, and an optional timeout. Parse hands each key and
 * value pair to a callback: host, port, user id, database and password set their own fields, and
 * every other key is kept as a generic property.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;
using Evmedex.Collections;

namespace Evmedex.Data.KingbaseES;

internal sealed class KingbaseESConnectionStringBuilder : ConnectionStringBuilderBase, IConnectionStringBuilder
{
    /// <summary>
    /// Host, database, user and password are marked Required, while port and timeout are only Used.
    /// A new array is created on each access.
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
        // The base-class check runs before anything is written; a failed result's exception is
        // rethrown, so no string is built from info that fails the check.
        var result = CheckConnectionInfo(this, connectionInfo);
        if (!result.IsSuccess)
            throw result.Exception!;

        StringBuilder sb = new("host=");
        sb.Append(connectionInfo.Host());

        var port = connectionInfo.Port();
        // The port joins the host after a comma, as in "host=db,5433". It is left out when it is
        // not above zero or equals 54321, so those cases give just "host=db".
        if (port > 0 == true && port != 54321)
            sb.Append(',').Append(port);

        // Database, user and password go through QuoteValue; host and timeout are appended as they
        // are.
        sb.Append(";database=").Append(QuoteValue(connectionInfo.Database()));

        sb.Append(";user id=").Append(QuoteValue(connectionInfo.User()));
        sb.Append(";password=").Append(QuoteValue(connectionInfo.Password()));

        var timeout = connectionInfo.Timeout();
        if (timeout != null)
            sb.Append(";timeout=").Append(timeout);

        return sb.ToString();
    }

    // host=127.0.0.1,54321;user id=system;password=00000000;database=TEST
    public IConnectionInfo Parse(string connectionString)
    {
        return SplitConnectionString(
            connectionString,
            (builder, k, v) =>
            {
                if (string.Equals(k, "user id", StringComparison.OrdinalIgnoreCase))
                {
                    builder.SetUser(v);
                    return;
                }

                if (string.Equals(k, "host", StringComparison.OrdinalIgnoreCase))
                {
                    var comma = v.IndexOf(',');
                    if (comma >= 0)
                    {
                        builder.SetHost(v.Substring(0, comma));
                        builder.SetPort(int.Parse(v.Substring(comma + 1)));
                        return;
                    }

                    builder.SetHost(v);
                    return;
                }

                if (string.Equals(k, "port", StringComparison.OrdinalIgnoreCase))
                {
                    builder.SetPort(int.Parse(v));
                    return;
                }

                if (string.Equals(k, "database", StringComparison.OrdinalIgnoreCase))
                {
                    builder.SetDatabase(v);
                    return;
                }

                if (string.Equals(k, "password", StringComparison.OrdinalIgnoreCase))
                {
                    builder.SetPassword(v);
                    return;
                }

                // Keys with no branch above, timeout among them, are kept as generic properties
                // rather than typed fields.
                builder.SetProperty(k, v);
            });
    }
}
