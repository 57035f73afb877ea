/*
 * Wraps a binary COPY import and counts the rows written, so callers can check IsEmpty and get the
 * number of rows sent from Commit.
 */
using Npgsql;

namespace Evmedex.Data.Postgres;

internal sealed class PostgreSQLReplicator : IReplicator
{
	private readonly NpgsqlBinaryImporter _Importer;
	private int _Rows;

	public PostgreSQLReplicator(NpgsqlConnection connection, string table, params string[] columns)
	{
		_Importer = connection.BeginBinaryImport($"COPY {table} ({string.Join(",", columns)}) FROM STDIN (FORMAT BINARY)");
	}

	public bool IsEmpty => _Rows == 0;

	public void WriteRow(params object[] values)
	{
		_Importer.WriteRow(values);
		++_Rows;
	}

	public int Commit()
	{
		_Importer.Complete();
		var ret = _Rows;
		// The count resets after Complete, so IsEmpty reflects only rows written since the last
		// commit.
		_Rows = 0;
		return ret;
	}

	public void Dispose()
	{
		_Importer.Close();
	}
}
