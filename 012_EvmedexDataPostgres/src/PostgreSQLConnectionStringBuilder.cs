/*
 * Converts between connection info and key/value connection strings. Build checks the info against
 * Parts, then writes host, port, database, username and password, while Parse splits a string and
 * sends known keys to their setters and passes any other key on as a property.
 */
using System.Text;

namespace Evmedex.Data.Postgres;

internal sealed class PostgreSQLConnectionStringBuilder : ConnectionStringBuilderBase, IConnectionStringBuilder
{
	public ConnectionInfoPart[] Parts => [
		new(ConnectionInfoPartLayout.Host, ConnectionInfoPartRedundancy.Required),
			new(ConnectionInfoPartLayout.Port, ConnectionInfoPartRedundancy.Used),
			new(ConnectionInfoPartLayout.Database, ConnectionInfoPartRedundancy.Required),
			new(ConnectionInfoPartLayout.User, ConnectionInfoPartRedundancy.Required),
			new(ConnectionInfoPartLayout.Password, ConnectionInfoPartRedundancy.Required),
			new(ConnectionInfoPartLayout.Timeout, ConnectionInfoPartRedundancy.Used)
	];

	public string Build(IConnectionInfo connectionInfo)
	{
		var check = CheckConnectionInfo(this, connectionInfo);
		if (!check.IsSuccess)
			throw check.Exception;
		var sb = new StringBuilder("Host=");
		sb.Append(connectionInfo.Host()).Append(";Port=");
		var port = connectionInfo.Port();
		// A missing port defaults to 5432, giving for example Host=db;Port=5432. The timeout part
		// is never written into the string.
		if (port is null)
			sb.Append(5432);
		else
			sb.Append(port);
		// Only the database, user and password values go through QuoteValue, and the host is
		// written as given.
		return sb.Append(";Database=").Append(QuoteValue(connectionInfo.Database())).Append(";Username=").Append(QuoteValue(connectionInfo.User())).Append(";Password=").Append(QuoteValue(connectionInfo.Password())).ToString();
	}

	public IConnectionInfo Parse(string connectionString)
		=> SplitConnectionString(connectionString, (b, k, v) =>
		{
			if (string.Equals(k, "port", StringComparison.OrdinalIgnoreCase))
			{
				// A port value that fails int parsing leaves this branch without storing anything,
				// so it is dropped rather than kept as a property.
				if (int.TryParse(v, out var port))
				{
					b.SetPort(port);
					return;
				}
			}
			else
			{
				if (string.Equals(k, "username", StringComparison.OrdinalIgnoreCase))
				{
					b.SetUser(v);
					return;
				}
				if (string.Equals(k, "host", StringComparison.OrdinalIgnoreCase))
				{
					b.SetHost(v);
					return;
				}
				if (string.Equals(k, "database", StringComparison.OrdinalIgnoreCase))
				{
					b.SetDatabase(v);
					return;
				}
				if (string.Equals(k, "password", StringComparison.OrdinalIgnoreCase))
				{
					b.SetPassword(v);
					return;
				}

				// Any other key, timeout included, is stored as a generic property under its
				// original name.
				b.SetProperty(k, v);
			}
		});
}
