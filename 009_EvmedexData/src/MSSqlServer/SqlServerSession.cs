/*
 * Runs SQL against SQL Server over one lazily created SqlConnection and keeps a transaction open
 * on it. EnsureConnect creates the connection on first use, adding Encrypt=false when the string
 * has no Encrypt key. When the connection is not open, EnsureConnect opens it, begins a
 * transaction, reads the server version and resets the parameter counter. CreateCommand calls
 * EnsureConnect, so the public read and execute methods share that connection and transaction; on
 * failure they rethrow through ex.Throw with the SQL and parameters. Commit and Rollback end the
 * current transaction and begin a new one at once. Backup and Restore use their own non-pooled
 * connection switched to master.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Evmedex.Data.Modelling;
using Microsoft.Data.SqlClient;

namespace Evmedex.Data.MSSqlServer;

internal sealed class SqlServerSession(SqlServerSessionBuilder sessionBuilder, string connectionString) : SQLSessionBase, IDbSQLSession
{
	#region Static

	/// <summary>
	/// Matches an Encrypt key at the start of the string or after a semicolon, ignoring case and
	/// spaces, so EnsureConnect leaves an explicit setting alone.
	/// </summary>
	private static readonly Regex _Encrypt = new("(?:^|;)\\s*Encrypt\\s*=", RegexOptions.IgnoreCase | RegexOptions.Compiled);
	private static readonly Regex _VersionRegex = new(@"^(Microsoft\s+SQL\s+Server\s+\d+)\s", RegexOptions.IgnoreCase | RegexOptions.Compiled);

	/// <summary>
	/// Key matching ignores case through ToLower, and the first matching key decides the result.
	/// Returns false when no key matches or when the matching value is null.
	/// </summary>
	private static bool TryGetFullPath(NameValueCollection options, [NotNullWhen(true)] out string? fullPath)
	{
		foreach (string k in options.AllKeys)
		{
			if (k.ToLower() == "fullpath")
			{
				fullPath = options[k]!;
				return fullPath != null;
			}
		}
		fullPath = null;
		return false;
	}

	#endregion

	#region Fields

	private readonly SqlServerSessionBuilder _SessionBuilder = sessionBuilder;
	private readonly string _ConnectionString = connectionString;

	private SqlConnection? _Connection;
	private SqlTransaction? _Transaction;
	private string? _Version;
	/// <summary>
	/// Counter behind NextParaName. It is reset to 0 whenever the connection is opened or a
	/// transaction is committed or rolled back.
	/// </summary>
	private int _ParaIndex;

	#endregion

	#region Propertys

	/// <summary>
	/// False before the first command has connected and after Dispose.
	/// </summary>
	public bool Available => _Connection is not null && _Connection.State == ConnectionState.Open;
	/// <summary>
	/// DatabaseName and Connection assume _Connection exists, which holds only after a command,
	/// bulk copy or ChangeDatabase has connected.
	/// </summary>
	public string DatabaseName => _Connection!.Database;
	public DbConnection Connection => _Connection!;
	public string? Version => _Version;
	public string NextParaName => $"@p{_ParaIndex++}";

	public IDbSQLSessionBuilder Builder => _SessionBuilder;

	/// <summary>
	/// Requires the provider to implement ISQLSessionBuilderProvider; otherwise the cast throws
	/// InvalidCastException.
	/// </summary>
	protected override IFieldInfoRegistry FieldInfoRegistry => ((ISQLSessionBuilderProvider)_SessionBuilder.Provider).FieldInfoRegistry;

	#endregion

	#region Methods

	private void EnsureConnect()
	{
		if (_Connection is null)
		{
			string cs = _ConnectionString;

			if (!_Encrypt.Match(cs).Success)
			{
				cs = _ConnectionString + ";Encrypt=false";
			}

			_Connection = new SqlConnection(cs);
		}

		// This branch also runs for an existing connection that is no longer open, which reopens
		// it with a new transaction.
		if (_Connection.State != ConnectionState.Open)
		{
			_Connection.Open();
			_Transaction = _Connection.BeginTransaction();

			// The transaction must begin before this query. ReadFirst goes through CreateCommand,
			// which re-enters EnsureConnect (now a no-op because the state is Open) and binds the
			// command to _Transaction.
			Match match = _VersionRegex.Match(ReadFirst("SELECT @@VERSION;", r => r.GetString(0)));

			if (match.Success)
			{
				_Version = match.Groups[1].Value;
			}

			_ParaIndex = 0;
		}
	}

	/// <summary>
	/// Every command is bound to the current session transaction. A CommandTimeout of 0 means the
	/// command may run without a time limit.
	/// </summary>
	private SqlCommand CreateCommand(string sql, params SqlParameter[]? parameters)
	{
		EnsureConnect();

		SqlCommand command = _Connection!.CreateCommand();
		command.Transaction = _Transaction;
		command.CommandText = sql;
		command.CommandTimeout = 0;

		if (parameters != null && parameters.Length > 0)
		{
			command.Parameters.AddRange(parameters);
		}

		return command;
	}

	public SqlBulkCopy CreateSqlBulkCopy()
	{
		EnsureConnect();

		// KeepNulls keeps null source values instead of letting column defaults replace them, and
		// the copy joins the session transaction.
		return new SqlBulkCopy(_Connection!, SqlBulkCopyOptions.KeepNulls, _Transaction);
	}

	/// <summary>
	/// Like the other public overloads, this builds its command through CreateCommand, so even
	/// connection failures are caught here. The exception is passed to ex.Throw with the sql and
	/// parameters, and whatever that returns is thrown.
	/// </summary>
	public void Read(string sql, Action<DbDataReader> action, params SqlParameter[]? parameters)
	{
		try
		{
			Read(CreateCommand(sql, parameters), action);
		}
		catch (Exception ex)
		{
			throw ex.Throw(sql, parameters);
		}
	}

	/// <summary>
	/// Calls action once per row, and the reader is disposed when the method leaves, including on
	/// cancellation.
	/// </summary>
	public async Task ReadAsync(string sql, Action<DbDataReader> action, CancellationToken token, params SqlParameter[]? parameters)
	{
		try
		{
			using SqlDataReader reader = await CreateCommand(sql, parameters).ExecuteReaderAsync(token);

			while (await reader.ReadAsync(token))
			{
				action(reader);
			}
		}
		catch (Exception ex)
		{
			throw ex.Throw(sql, parameters);
		}
	}

	/// <summary>
	/// Collects every row through handler before returning, and an empty result gives an empty
	/// list.
	/// </summary>
	public IReadOnlyList<T> Read<T>(string sql, Func<DbDataReader, T> handler, params SqlParameter[]? parameters)
	{
		try
		{
			List<T> list = [];

			using (SqlDataReader reader = CreateCommand(sql, parameters).ExecuteReader())
			{
				while (reader.Read())
				{
					list.Add(handler(reader));
				}
			}

			return list;
		}
		catch (Exception ex)
		{
			throw ex.Throw(sql, parameters);
		}
	}

	public async Task<IReadOnlyList<T>> ReadAsync<T>(string sql, Func<DbDataReader, T> handler, CancellationToken token, params SqlParameter[]? parameters)
	{
		try
		{
			List<T> list = [];

			using (SqlDataReader reader = await CreateCommand(sql, parameters).ExecuteReaderAsync(token))
			{
				while (await reader.ReadAsync(token))
				{
					list.Add(handler(reader));
				}
			}

			return list;
		}
		catch (Exception ex)
		{
			throw ex.Throw(sql, parameters);
		}
	}

	public void Read(string sql, IRowReader reader, params SqlParameter[]? parameters)
	{
		try
		{
			Read(CreateCommand(sql, parameters), reader);
		}
		catch (Exception ex)
		{
			throw ex.Throw(sql, parameters);
		}
	}

	public async Task ReadAsync(string sql, IRowReader reader, CancellationToken token, params SqlParameter[]? parameters)
	{
		try
		{
			await ReadAsync(CreateCommand(sql, parameters), reader);
		}
		catch (Exception ex)
		{
			throw ex.Throw(sql, parameters);
		}
	}

	public void Read(string sql, IDataRowHandler handler, params SqlParameter[]? parameters)
	{
		try
		{
			Read(CreateCommand(sql, parameters), handler);
		}
		catch (Exception ex)
		{
			throw ex.Throw(sql, parameters);
		}
	}

	public IRowIterator ReadRowIterator(string sql, params SqlParameter[]? parameters)
	{
		try
		{
			return ReadRowIterator(CreateCommand(sql, parameters));
		}
		catch (Exception ex)
		{
			throw ex.Throw(sql, parameters);
		}
	}

	public async Task ReadAsync(string sql, IDataRowHandler handler, CancellationToken token, params SqlParameter[]? parameters)
	{
		try
		{
			await ReadAsync(CreateCommand(sql, parameters), handler, token);
		}
		catch (Exception ex)
		{
			throw ex.Throw(sql, parameters);
		}
	}

	public async Task<IRowIterator> ReadRowIteratorAsync(string sql, CancellationToken token, params SqlParameter[]? parameters)
	{
		try
		{
			return await ReadRowIteratorAsync(CreateCommand(sql, parameters));
		}
		catch (Exception ex)
		{
			throw ex.Throw(sql, parameters);
		}
	}

	public T? ReadFirst<T>(string sql, Func<DbDataReader, T?> handler, params SqlParameter[]? parameters)
	{
		try
		{
			return ReadFirst(CreateCommand(sql, parameters), handler);
		}
		catch (Exception ex)
		{
			throw ex.Throw(sql, parameters);
		}
	}

	public async Task<T?> ReadFirstAsync<T>(string sql, Func<DbDataReader, T?> handler, CancellationToken token, params SqlParameter[]? parameters)
	{
		try
		{
			return await ReadFirstAsync(CreateCommand(sql, parameters), handler, token);
		}
		catch (Exception ex)
		{
			throw ex.Throw(sql, parameters);
		}
	}

	public void ReadWhile(string sql, Func<DbDataReader, bool> action, params SqlParameter[]? parameters)
	{
		try
		{
			ReadWhile(CreateCommand(sql, parameters), action);
		}
		catch (Exception ex)
		{
			throw ex.Throw(sql, parameters);
		}
	}

	public async Task ReadWhileAsync(string sql, Func<DbDataReader, bool> action, CancellationToken token, params SqlParameter[]? parameters)
	{
		try
		{
			await ReadWhileAsync(CreateCommand(sql, parameters), action, token);
		}
		catch (Exception ex)
		{
			throw ex.Throw(sql, parameters);
		}
	}

	/// <summary>
	/// Returns the affected-row count reported by ExecuteNonQuery.
	/// </summary>
	public int Execute(string sql, params SqlParameter[]? parameters)
	{
		try
		{
			return CreateCommand(sql, parameters).ExecuteNonQuery();
		}
		catch (Exception ex)
		{
			throw ex.Throw(sql, parameters);
		}
	}

	public async Task<int> ExecuteAsync(string sql, CancellationToken token, params SqlParameter[]? parameters)
	{
		try
		{
			return await CreateCommand(sql, parameters).ExecuteNonQueryAsync(token);
		}
		catch (Exception ex)
		{
			throw ex.Throw(sql, parameters);
		}
	}

	public T? ExecuteScalar<T>(string sql, params SqlParameter[]? parameters)
	{
		try
		{
			return ReadScalar<T>(CreateCommand(sql, parameters));
		}
		catch (Exception ex)
		{
			throw ex.Throw(sql, parameters);
		}
	}

	public async Task<T?> ExecuteScalarAsync<T>(string sql, CancellationToken token, params SqlParameter[]? parameters)
	{
		try
		{
			return await ReadScalarAsync<T>(CreateCommand(sql, parameters), token);
		}
		catch (Exception ex)
		{
			throw ex.Throw(sql, parameters);
		}
	}

	/// <summary>
	/// Prepares the target path first: an existing file there is deleted, and otherwise a missing
	/// directory is created. The backup then runs on a separate connection, outside the session
	/// transaction. A missing fullpath option throws ArgumentException.
	/// </summary>
	public void Backup(NameValueCollection options)
	{
		if (TryGetFullPath(options, out string? fullPath))
		{
			if (File.Exists(fullPath))
			{
				File.Delete(fullPath);
			}
			else
			{
				string? directoryName = Path.GetDirectoryName(fullPath);
				if (!Directory.Exists(directoryName))
				{
					Directory.CreateDirectory(directoryName!);
				}
			}

			// Pooling=false means disposing the connection really closes it rather than returning
			// it to the pool.
			using (SqlConnection connection = new($"{_ConnectionString};Pooling=false"))
			{
				connection.Open();
				// The name is read before switching to master, because the backup targets the
				// database named in the connection string.
				string databaseName = connection.Database;
				connection.ChangeDatabase("master");

				DbCommand command = connection.CreateCommand();
				// Brackets are escaped by doubling ] and the path by doubling ', so database a]b
				// becomes [a]]b] and C:\x'y.bak becomes 'C:\x''y.bak'.
				command.CommandText = $"BACKUP DATABASE [{databaseName.Replace("]", "]]")}] TO DISK='{fullPath.Replace("'", "''")}' WITH COMPRESSION";
				command.CommandTimeout = 0;
				command.CommandType = CommandType.Text;

				command.ExecuteNonQuery();
			}
		}
		else
		{
			throw new ArgumentException("未设置备份文件名", nameof(fullPath));
		}
	}

	/// <summary>
	/// Same steps as Backup. The file checks and Open stay synchronous, and only the BACKUP
	/// statement runs asynchronously.
	/// </summary>
	public async Task BackupAsync(NameValueCollection options, CancellationToken token)
	{
		if (TryGetFullPath(options, out string? fullPath))
		{
			if (File.Exists(fullPath))
			{
				File.Delete(fullPath);
			}
			else
			{
				string? directoryName = Path.GetDirectoryName(fullPath);
				if (!Directory.Exists(directoryName))
				{
					Directory.CreateDirectory(directoryName!);
				}
			}

			string cs = $"{_ConnectionString};Pooling=false";
			using (SqlConnection connection = new(cs))
			{
				connection.Open();
				string databaseName = connection.Database;
				connection.ChangeDatabase("master");

				DbCommand command = connection.CreateCommand();
				command.CommandText = $"BACKUP DATABASE [{databaseName.Replace("]", "]]")}] TO DISK='{fullPath.Replace("'", "''")}' WITH COMPRESSION";
				command.CommandTimeout = 0;
				command.CommandType = CommandType.Text;

				await command.ExecuteNonQueryAsync(token);
			}
		}
		else
		{
			throw new ArgumentException("未设置备份文件名", nameof(fullPath));
		}
	}

	/// <summary>
	/// Returns a new session with its own connection and transaction, leaving this session
	/// untouched. The new session's transaction and version query start in the original database,
	/// before the switch.
	/// </summary>
	public IDbSQLSession ChangeDatabase(string database)
	{
		SqlServerSession session = new(_SessionBuilder, _ConnectionString);
		session.EnsureConnect();
		session._Connection!.ChangeDatabase(database);

		return session;
	}

	public void Commit()
	{
		if (_Connection is not null)
		{
			_Transaction?.Commit();
			_Transaction = _Connection.BeginTransaction();
			_ParaIndex = 0;
		}
	}

	public async Task CommitAsync(CancellationToken token)
	{
		if (_Connection is not null)
		{
			if (_Transaction is not null)
			{
				await _Transaction.CommitAsync(token);
			}

			DbTransaction newTransaction = await _Connection.BeginTransactionAsync(token);
			// The DbTransaction from SqlConnection.BeginTransactionAsync is converted back to
			// SqlTransaction so later commands and bulk copies can use it.
			_Transaction = newTransaction as SqlTransaction;
			_ParaIndex = 0;
		}
	}

	public IReplicator CreateReplicator(string table, params string[] columns) => throw new NotSupportedException();
	public IDataMerger CreateMerger(string table, string? updateTimestampColumnName = null) => throw new NotSupportedException();

	/// <summary>
	/// Closes and drops the connection without committing the open transaction. A later command
	/// would create a fresh connection through EnsureConnect.
	/// </summary>
	public void Dispose()
	{
		if (_Connection is not null)
		{
			_Connection.Close();
			_Connection = null;
		}
	}

	/// <summary>
	/// IDENT_CURRENT comes back as a decimal. A null result, as for a table without an identity
	/// column, goes through Convert.ToInt64 and returns 0 rather than null.
	/// </summary>
	public long? GetLastRowId(string table) => Convert.ToInt64(ExecuteScalar<decimal?>("SELECT IDENT_CURRENT(@table)", new SqlParameter("@table", table ?? string.Empty)));

	/// <summary>
	/// The rows copied are the slice from offset, limited to length and clamped to the array, so 10
	/// rows with offset 8 and length 5 copy rows 8 and 9. If before or after returns true, Commit
	/// runs once at the end. Any exception rolls back the session transaction, which also begins a
	/// new one, and is then rethrown.
	/// </summary>
	public void InsertBulkBy(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after)
	{
		EnsureConnect();

		try
		{
			bool needCommit = false;

			if (before != null)
			{
				needCommit = before(this);
			}

			if (rows.Length > 0)
			{
				using (SqlBulkCopy sbc = new(_Connection!, SqlBulkCopyOptions.KeepNulls, _Transaction))
				{
					sbc.DestinationTableName = tableName;
					sbc.WriteToServer(rows.Skip(offset).Take(length).ToArray());
				}
			}

			if (after != null)
			{
				needCommit |= after(this);
			}

			if (needCommit)
			{
				Commit();
			}
		}
		catch
		{
			Rollback();

			throw;
		}
	}

	/// <summary>
	/// Same flow as InsertBulkBy, but the copy and the commit are awaited, while the rollback on
	/// failure stays synchronous.
	/// </summary>
	public async Task InsertBulkByAsync(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after, CancellationToken token)
	{
		EnsureConnect();

		try
		{
			bool needCommit = false;

			if (before != null)
			{
				needCommit = before(this);
			}

			if (rows.Length > 0)
			{
				using (SqlBulkCopy sbc = new(_Connection!, SqlBulkCopyOptions.KeepNulls, _Transaction))
				{
					sbc.DestinationTableName = tableName;
					await sbc.WriteToServerAsync(rows.Skip(offset).Take(length).ToArray(), token);
				}
			}

			if (after != null)
			{
				needCommit |= after(this);
			}

			if (needCommit)
			{
				await CommitAsync(token);
			}
		}
		catch
		{
			Rollback();

			throw;
		}
	}

	public IExecutor NewExecutor(string command) => new SqlServerExecutor(this, command);

	public void Purge() => throw new NotSupportedException();
	public Task PurgeAsync(CancellationToken token) => throw new NotSupportedException();

	/// <summary>
	/// Needs an existing backup file and throws ArgumentException otherwise. Its connection first
	/// opens the configured database to learn its name, then switches to master before running the
	/// commands, so it is no longer using the database it takes offline and drops.
	/// </summary>
	public void Restore(NameValueCollection options)
	{
		if (TryGetFullPath(options, out string? fullPath))
		{
			if (File.Exists(fullPath))
			{
				using (SqlConnection connection = new($"{_ConnectionString};Pooling=false"))
				{
					connection.Open();
					string databaseName = connection.Database;

					DbCommand[] commands =
					[
						new SqlCommand($"ALTER DATABASE [{databaseName.Replace("]", "]]")}] SET OFFLINE WITH ROLLBACK IMMEDIATE", connection),
						new SqlCommand($"DROP DATABASE [{databaseName.Replace("]", "]]")}]", connection),
						new SqlCommand($"RESTORE DATABASE [{databaseName.Replace("]", "]]")}] FROM DISK='{fullPath.Replace("'", "''")}' WITH REPLACE", connection)
					];

					connection.ChangeDatabase("master");
					// Runs in order: take the database offline with ROLLBACK IMMEDIATE to end
					// other sessions, drop it, then restore it WITH REPLACE from the file. The
					// commands were created before ChangeDatabase, but they share the connection,
					// so they run in master.
					foreach (DbCommand command in commands)
					{
						command.CommandTimeout = 0;
						command.CommandType = CommandType.Text;
						command.ExecuteNonQuery();
					}
				}
			}
			else
			{
				throw new ArgumentException($"未发现备份文件{fullPath}", nameof(fullPath));
			}
		}
		else
		{
			throw new ArgumentException("未设置备份文件名", nameof(fullPath));
		}
	}

	/// <summary>
	/// Same steps as Restore. The file check and Open stay synchronous, and each statement is
	/// awaited in turn.
	/// </summary>
	public async Task RestoreAsync(NameValueCollection options, CancellationToken token)
	{
		if (TryGetFullPath(options, out string? fullPath))
		{
			if (File.Exists(fullPath))
			{
				string cs = $"{_ConnectionString};Pooling=false";
				using (SqlConnection connection = new(cs))
				{
					connection.Open();
					string databaseName = connection.Database;

					DbCommand[] commands =
					[
						new SqlCommand($"ALTER DATABASE [{databaseName.Replace("]", "]]")}] SET OFFLINE WITH ROLLBACK IMMEDIATE", connection),
						new SqlCommand($"DROP DATABASE [{databaseName.Replace("]", "]]")}]", connection),
						new SqlCommand($"RESTORE DATABASE [{databaseName.Replace("]", "]]")}] FROM DISK='{fullPath.Replace("'", "''")}' WITH REPLACE", connection)
					];

					connection.ChangeDatabase("master");
					foreach (DbCommand command in commands)
					{
						command.CommandTimeout = 0;
						command.CommandType = CommandType.Text;
						await command.ExecuteNonQueryAsync(token);
					}
				}
			}
			else
			{
				throw new ArgumentException($"未发现备份文件{fullPath}", nameof(fullPath));
			}
		}
		else
		{
			throw new ArgumentException("未设置备份文件名", nameof(fullPath));
		}
	}

	/// <summary>
	/// Mirrors Commit: undoes the current transaction, begins a new one and resets the parameter
	/// counter. Does nothing when the session never connected.
	/// </summary>
	public void Rollback()
	{
		if (_Connection is not null)
		{
			_Transaction?.Rollback();
			_Transaction = _Connection.BeginTransaction();
			_ParaIndex = 0;
		}
	}

	public async Task RollbackAsync(CancellationToken token)
	{
		if (_Connection is not null)
		{
			if (_Transaction is not null)
			{
				await _Transaction.RollbackAsync(token);
			}

			DbTransaction newTransaction = await _Connection.BeginTransactionAsync(token);
			_Transaction = newTransaction as SqlTransaction;
			_ParaIndex = 0;
		}
	}

	#endregion
}
