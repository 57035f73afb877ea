/*
 * Turns a connection description with a path, an optional read-only flag and an optional
 * extensions property into a "Data Source=...;Readonly=...;Extensions=..." string, and parses such
 * strings back.
 */
using System;

namespace Evmedex.Data.DuckDBImpl
{
    internal sealed class DuckDBConnectionStringBuilder : ConnectionStringBuilderBase, IConnectionStringBuilder
    {
        public ConnectionInfoPart[] Parts => [
            new(ConnectionInfoPartLayout.Path, ConnectionInfoPartRedundancy.Required),
            new(ConnectionInfoPartLayout.ReadOnly, ConnectionInfoPartRedundancy.Used),
            new(ConnectionInfoPartLayout.Create("Extensions", "扩展集", ConnectionInfoPartType.StringArray, null, false), ConnectionInfoPartRedundancy.Used)
        ];

        public string Build(IConnectionInfo connectionInfo)
        {
            // The builder passes itself in for checking against the given info; a failed check is
            // thrown as its exception rather than returned.
            AmicableResult result = CheckConnectionInfo(this, connectionInfo);
            if (!result.IsSuccess)
                throw result.Exception!;

            string? path = connectionInfo.Path();
            // With no path the result is empty, even when a read-only flag or extensions are set.
            if (string.IsNullOrEmpty(path))
                return string.Empty;

            bool? readOnly = connectionInfo.ReadOnly();
            string builder = $"Data Source={path}";
            // A null read-only flag is left out, since Parse rejects a key with no value.
            if (readOnly.HasValue)
                builder += $";Readonly={readOnly}";
            string? extensions = connectionInfo.Property("Extensions");
            if (extensions is not null)
                builder += $";Extensions={extensions}";

            return builder;
        }

        public IConnectionInfo Parse(string connectionString)
        {
            // SplitConnectionString calls this callback once per key and value; keys match
            // case-insensitively.
            return SplitConnectionString(connectionString, (b, k, v) =>
            {
                if (string.Equals(k, "Data Source", StringComparison.OrdinalIgnoreCase))
                {
                    b.SetPath(v);
                    return;
                }

                if (string.Equals(k, "Readonly", StringComparison.OrdinalIgnoreCase))
                {
                    // A value that is not true or false is dropped, leaving the flag unset.
                    if (bool.TryParse(v, out bool readOnly))
                        b.SetReadOnly(readOnly);

                    return;
                }

                // Every other key, Extensions included, is kept as a plain property under its
                // original name.
                b.SetProperty(k, v);
            });
        }
    }
}
