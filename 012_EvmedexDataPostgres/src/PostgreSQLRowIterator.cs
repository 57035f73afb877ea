// Written for the build: the row iterator that PostgreSQLSession.ReadRowIteratorAsync hands out.
// It walks the reader as the data layer's RowIterator does and also owns the extra connection it is
// given, closing it together with the reader.
using System.Data.Common;
using Npgsql;

namespace Evmedex.Data.Postgres;

internal sealed class PostgreSQLRowIterator : IRowIterator
{
	private readonly NpgsqlConnection _Connection;
	private readonly DbDataReader _Reader;

	/// <summary>
	/// Each column is described through the provider's field registry, from the reader's names and
	/// types.
	/// </summary>
	public PostgreSQLRowIterator(PostgreSQLSession session, NpgsqlConnection connection, DbDataReader reader)
	{
		_Connection = connection;
		_Reader = reader;
		var registry = session.Builder.Provider.FieldInfoRegistry;
		Fields = new IFieldInfo[reader.FieldCount];
		for (int i = 0; i < Fields.Length; i++)
			Fields[i] = registry.GetFieldInfoBuilder(reader.GetFieldType(i))!.Build(reader.GetName(i));
	}

	public IFieldInfo[] Fields { get; }

	public int Take(Action<DbDataReader> reading, int count)
	{
		int read = 0;
		while (read < count && _Reader.Read())
		{
			reading(_Reader);
			read++;
		}
		return read;
	}

	public async Task<int> Take(Func<DbDataReader, CancellationToken, Task> reading, int count, CancellationToken cancellationToken = default)
	{
		int read = 0;
		while (read < count && await _Reader.ReadAsync(cancellationToken))
		{
			await reading(_Reader, cancellationToken);
			read++;
		}
		return read;
	}

	public void Dispose()
	{
		_Reader.Dispose();
		_Connection.Dispose();
	}
}
