/*
 * Converts between Oracle connection strings and connection info. Build writes a fixed TNS-style
 * Data Source with host, port and service name, followed by the user and password. Parse hands
 * each key/value pair of a connection string to a callback. That callback copies User ID and
 * Password directly. It sends Data Source through a small parser that flattens the parenthesised
 * description into dotted paths, then picks the host, port and service name out of them. A
 * malformed description makes Parse throw ArgumentException with the collected parser errors.
 */
using System.Collections.Specialized;
using System.Text;
using static Evmedex.AmicableResult;

namespace Evmedex.Data.Oracle;

internal sealed class OracleConnectionStringBuilder : ConnectionStringBuilderBase, IConnectionStringBuilder
{
    /// <summary>
    /// Declares which parts this builder uses: host, server (the service name), user and password
    /// are required, while port and timeout are optional. A new array is built on each access.
    /// </summary>
    public ConnectionInfoPart[] Parts =>
    [
        new ConnectionInfoPart(ConnectionInfoPartLayout.Host, ConnectionInfoPartRedundancy.Required),
        new ConnectionInfoPart(ConnectionInfoPartLayout.Port, ConnectionInfoPartRedundancy.Used),
        new ConnectionInfoPart(ConnectionInfoPartLayout.Server, ConnectionInfoPartRedundancy.Required),
        new ConnectionInfoPart(ConnectionInfoPartLayout.User, ConnectionInfoPartRedundancy.Required),
        new ConnectionInfoPart(ConnectionInfoPartLayout.Password, ConnectionInfoPartRedundancy.Required),
        new ConnectionInfoPart(ConnectionInfoPartLayout.Timeout, ConnectionInfoPartRedundancy.Used),
    ];

    public string Build(IConnectionInfo connectionInfo)
    {
        // The check result carries its own exception, which is rethrown as is, so an invalid
        // connection info never reaches the string assembly below.
        var check = CheckConnectionInfo(this, connectionInfo);
        if (!check.IsSuccess)
        {
            throw check.Exception!;
        }
        // Example: host "db", no port, server "orcl", user "u", password "p" gives "Data
        // Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST=db)(PORT=1521)))(CONNECT_DATA=(SERVICE_NAME=orcl)));Persist
        // Security Info=True;User ID=u;Password=p".
        var sb = new StringBuilder("Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST=");
        sb.Append(connectionInfo.Host()).Append(")(PORT=");
        // Without a port the Oracle listener default 1521 is written, so the description always
        // has a PORT entry.
        if (connectionInfo.Port() is int port)
        {
            sb.Append(port);
        }
        else
        {
            sb.Append("1521");
        }
        return sb.Append(")))(CONNECT_DATA=(SERVICE_NAME=").Append(connectionInfo.Server()).Append(")));Persist Security Info=True;User ID=").Append(connectionInfo.User()).Append(";Password=").Append(connectionInfo.Password()).ToString();
    }

    public IConnectionInfo Parse(string connectionString)
    {
        return SplitConnectionString(connectionString, (b, k, v) =>
        {
            // Keys match case-insensitively, and any key other than these three is ignored by this
            // callback.
            if (string.Equals(k, "User ID", StringComparison.OrdinalIgnoreCase))
            {
                b.SetUser(v);
            }
            else if (string.Equals(k, "Password", StringComparison.OrdinalIgnoreCase))
            {
                b.SetPassword(v);
            }
            else if (string.Equals(k, "Data Source", StringComparison.OrdinalIgnoreCase))
            {
                // NameValueCollection joins repeated keys with commas. Two ADDRESS groups
                // therefore give HOST "h1,h2", and a PORT "1521,1522" fails int.TryParse, so no
                // port is set.
                NameValueCollection ds = [];
                var errors = new List<string>();
                ParseOracleDataSource(v, ds, errors);
                if (errors.Count == 0)
                {
                    if (int.TryParse(ds["DESCRIPTION.ADDRESS_LIST.ADDRESS.PORT"], out int port))
                    {
                        b.SetPort(port);
                    }
                    // The NameValueCollection indexer yields null for a missing path, so a
                    // description without HOST or SERVICE_NAME passes null on here.
                    b.SetHost(ds["DESCRIPTION.ADDRESS_LIST.ADDRESS.HOST"]!);
                    b.SetServer(ds["DESCRIPTION.CONNECT_DATA.SERVICE_NAME"]!);
                }
                else
                {
                    throw new ArgumentException("无效的连接串,错误提示：" + string.Join("\r\n", errors), nameof(connectionString));
                }
            }
        });
    }

    /// <summary>
    /// Single-pass state machine that is only valid for fully parenthesised input. "(A=(B=x))"
    /// records "A.B" = "x" because keys.Reverse() lists the stack from the outermost key inward.
    /// Errors are appended to the list rather than thrown.
    /// </summary>
    private static void ParseOracleDataSource(string ds, NameValueCollection result, List<string> errors)
    {
        const int StateWait = 0;
        const int StateKey = 1;
        const int StateValue = 2;
        var keys = new Stack<string>();
        int i;
        int state = 0;
        int frequency = 0;
        for (i = 0; i < ds.Length; i++)
        {
            bool breakDow = false;
            switch (ds[i])
            {
                case '(':
                    state = StateKey;
                    // frequency holds the start index of the token being read, just after the last
                    // '(' or '='.
                    frequency = i + 1;
                    break;
                case ')':
                    // A ')' right after a value closes a leaf and records it under its path from
                    // the outermost key; every ')' pops the key of the group it closes.
                    if (state == StateValue)
                    {
                        result.Add(string.Join(".", keys.Reverse()), ds[frequency..i].Trim());
                    }
                    keys.Pop();
                    state = StateWait;
                    break;
                case '=':
                    // The text between '(' and '=' becomes the key, trimmed, and the value starts
                    // after '='.
                    keys.Push(ds[frequency..i].Trim());
                    state = StateValue;
                    frequency = i + 1;
                    break;
                default:
                    // Only characters between groups are checked. Even a space there, as in ") (",
                    // stops parsing with an error naming its index.
                    if (state == StateWait)
                    {
                        breakDow = true;
                        errors.Add($"位置{i}的字符比较意外，标记应该从'('起始");
                    }
                    break;
            }
            if (breakDow)
            {
                break;
            }
        }
        // Unclosed groups or input ending inside a key or value mark the whole description as
        // invalid.
        if (keys.Count > 0 || state > 0)
        {
            errors.Add("无效的Oracle数据源描述串：" + ds);
        }
    }
}
