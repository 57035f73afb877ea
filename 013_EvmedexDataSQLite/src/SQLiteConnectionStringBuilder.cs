/*
 * Turns connection info into an SQLite connection string of the form Path=...;Readonly=... and
 * parses such strings back into connection info. Build runs a base check on the info before it
 * writes anything. Parse hands each key and value from the base splitter to a callback that sets
 * the matching field.
 */
using Evmedex.Collections;
using System;
using System.IO;

namespace Evmedex.Data.SQLite
{
    internal sealed class SQLiteConnectionStringBuilder : ConnectionStringBuilderBase, IConnectionStringBuilder
    {
        public ConnectionInfoPart[] Parts => [
            new ConnectionInfoPart(ConnectionInfoPartLayout.Path, ConnectionInfoPartRedundancy.Required),
            new ConnectionInfoPart(ConnectionInfoPartLayout.ReadOnly, ConnectionInfoPartRedundancy.Used)
        ];
        public string Build(IConnectionInfo connectionInfo)
        {
            var check = CheckConnectionInfo(this, connectionInfo);
            if(!check.IsSuccess)
            {
                throw check.Exception;
            }
            var path = connectionInfo.Path();
            if (string.IsNullOrEmpty(path))
            {
                // No path yields an empty string rather than a partial one.
                return string.Empty;
            }
            // A missing read-only flag counts as false, so path data/a.db gives
            // Path=data/a.db;Readonly=False.
            var readonlyV = connectionInfo.ReadOnly() ?? false;
            return $"Path={path};Readonly={readonlyV}";
        }
        public IConnectionInfo Parse(string connectionString)
        {
            return SplitConnectionString(connectionString, (b, k, v) =>
            {
                if (string.Equals(k, "Path", StringComparison.OrdinalIgnoreCase))
                {
                    b.SetPath(v);
                }
                else if (string.Equals(k, "ReadOnly", StringComparison.OrdinalIgnoreCase))
                {
                    // Keys match case-insensitively, so the Readonly key that Build writes is read
                    // back here. A value that bool.TryParse rejects leaves the flag unset.
                    if (bool.TryParse(v, out var rdo))
                    {
                        b.SetReadOnly(rdo);
                    }
                }
                else
                {
                    // Any other key is kept as a plain property rather than dropped.
                    b.SetProperty(k, v);
                }
            });
        }
    }
}
