// Written for the build: opens the separate connection that PostgreSQLSession.ReadRowIteratorAsync
// hands to its row iterator.
using Npgsql;

namespace Evmedex.Data.Postgres;

internal static class DbConnectionFactory
{
	/// <summary>
	/// The connection is returned open; the caller owns it.
	/// </summary>
	public static async Task<NpgsqlConnection> CreateConnectionAsync(string connectionString, CancellationToken token)
	{
		var connection = new NpgsqlConnection(connectionString);
		try
		{
			await connection.OpenAsync(token);
			return connection;
		}
		catch
		{
			await connection.DisposeAsync();
			throw;
		}
	}
}
