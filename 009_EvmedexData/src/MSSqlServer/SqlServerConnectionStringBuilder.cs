/*
 * Converts between connection details and SQL Server connection strings. Build first runs the
 * shared CheckConnectionInfo against this builder and throws the exception it reports on failure.
 * Otherwise it writes Data Source (with an optional port), Initial Catalog, User ID, Password and
 * an optional Timeout, quoting values where needed. Parse hands each key/value pair from
 * SplitConnectionString to a callback that sends known keys to dedicated setters and all other
 * keys to SetProperty.
 */
using System;
using System.Text;

namespace Evmedex.Data.MSSqlServer;

internal sealed class SqlServerConnectionStringBuilder : ConnectionStringBuilderBase, IConnectionStringBuilder
{
	#region Propertys

	/// <summary>
	/// A new array is built on each access. Host, Database, User and Password are marked 重要, and
	/// Port and Timeout are marked 可选.
	/// </summary>
	public ConnectionInfoPart[] Parts =>
	[
		new(ConnectionInfoPartLayout.Host, ConnectionInfoPartRedundancy.重要),
		new(ConnectionInfoPartLayout.Port, ConnectionInfoPartRedundancy.可选),
		new(ConnectionInfoPartLayout.Database, ConnectionInfoPartRedundancy.重要),
		new(ConnectionInfoPartLayout.User, ConnectionInfoPartRedundancy.重要),
		new(ConnectionInfoPartLayout.Password, ConnectionInfoPartRedundancy.重要),
		new(ConnectionInfoPartLayout.Timeout, ConnectionInfoPartRedundancy.可选)
	];

	#endregion

	#region Methods

	#region Build

	public string Build(IConnectionInfo connectionInfo)
	{
		AmicableResult result = CheckConnectionInfo(this, connectionInfo);

		if (!result.IsSuccess)
		{
			throw result.Exception!;
		}
		else
		{
			StringBuilder builder = new("Data Source=");
			builder.Append(connectionInfo.Host());

			int? port = connectionInfo.Port();
			// The port is written after a comma only when it is positive and not 1433. A port of
			// 1500 gives "Data Source=host,1500", while 1433, 0 or null leaves just "Data
			// Source=host".
			if (port is not null && port.Value > 0 && port.Value != 1433)
			{
				builder.Append(',').Append(port);
			}

			builder.Append(";Initial Catalog=")
				.Append(QuoteValue(connectionInfo.Database()))
				.Append(";Persist Security Info=true;User ID=")
				.Append(QuoteValue(connectionInfo.User()))
				.Append(";Password=")
				.Append(QuoteValue(connectionInfo.Password()));

			if (connectionInfo.Timeout() is int time)
			{
				builder.Append(";Timeout=")
					.Append(time);
			}

			return builder.ToString();
		}
	}

	/// <summary>
	/// A value is wrapped in double quotes only if it contains ; = " or ', and any inner double
	/// quote is doubled. So a;b becomes "a;b" and x"y becomes "x""y". Other values, and null, are
	/// returned unchanged.
	/// </summary>
	private static string? QuoteValue(string? value) =>
		(value is null || value.IndexOfAny([';', '=', '"', '\'']) < 0)
			? value
			: "\"" + value.Replace("\"", "\"\"") + "\"";

	#endregion

	#region Parse

	public IConnectionInfo Parse(string connectionString) => SplitConnectionString(connectionString, (b, k, v) =>
	{
		if (string.Equals(k, "User ID", StringComparison.OrdinalIgnoreCase))
		{
			b.SetUser(v);
		}
		else if (string.Equals(k, "Data Source", StringComparison.OrdinalIgnoreCase))
		{
			// The value is split at the first comma only, so "host,1500" gives host "host" and
			// port 1500. With "host," the empty tail leaves the port unset. int.Parse throws on a
			// non-numeric port.
			string[] ps = v.Split(',', 2);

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
			// All other keys, including the Timeout key written by Build, are stored through
			// SetProperty.
			b.SetProperty(k, v);
		}
	});

	#endregion

	#endregion
}
