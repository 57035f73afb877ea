/*
 * Streams DataTable rows into a PostgreSQL table through a binary COPY. The constructor opens the
 * import for the table's column list, Write or WriteAsync sends a slice of rows and completes the
 * import, and Dispose closes the importer.
 */
using System.Data;
using System.Text;
using Npgsql;

namespace Evmedex.Data.Postgres;

internal sealed class PosrgreSQLBulkCopy : IDisposable
{
	private readonly NpgsqlBinaryImporter _Importer;

	public PosrgreSQLBulkCopy(NpgsqlConnection connection, string tableName, DataTable table)
	{
		StringBuilder builder = new("COPY ");
		// A null tableName falls back to the DataTable's own name, and columns are listed in
		// DataTable order so that each row's ItemArray lines up with them.
		builder.Append(tableName ?? table.TableName).Append(" (");
		for (int i = 0; i < table.Columns.Count; i++)
		{
			if (i > 0)
			{
				builder.Append(',');
			}
			builder.Append(table.Columns[i].ColumnName);
		}
		builder.Append(") FROM STDIN (FORMAT BINARY)");
		_Importer = connection.BeginBinaryImport(builder.ToString());
	}

	public void Write(DataRow[] rows, int offset, int length)
	{
		foreach (var row in rows.Skip(offset).Take(length))
			_Importer.WriteRow(row.ItemArray);
		_Importer.Complete();
	}

	public async Task WriteAsync(DataRow[] rows, int offset, int length, CancellationToken token)
	{
		foreach (var row in rows.Skip(offset).Take(length))
			await _Importer.WriteRowAsync(token, row.ItemArray);
		_Importer.Complete();
	}

	public void Dispose() => _Importer.Close();
}
