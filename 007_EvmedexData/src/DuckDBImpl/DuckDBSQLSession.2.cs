/*
 * Implements a DuckDB-backed SQL session. The constructor opens one connection to a file path or
 * an in-memory database and loads the configured extensions. For a writable session it then begins
 * a transaction, and every command built by CreateCommand joins that transaction. The many
 * Execute, ReadScalar, Read, ReadFirst, ReadWhile and ReadRowIterator overloads differ only in how
 * parameters are attached (parallel name/parameter lists, or a callback on the parameter
 * collection) and in how rows are consumed. Commit and Rollback end the current transaction, begin
 * the next one and reset the parameter-name counter. Bulk inserts use the DuckDB appender, and
 * last-row-id lookups use a lazily refreshed cache of column sequences.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Numerics;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Evmedex.Collections;
using DuckDB.NET.Data;

namespace Evmedex.Data.DuckDBImpl
{
	internal sealed partial class DuckDBSQLSession : SQLSessionBase, ILocalSQLSession
	{
		/// <summary>
		/// Supplies the database path and the extension list in the constructor, and is reused when
		/// ReadonlySession opens a second session.
		/// </summary>
		private readonly DuckDBSQLSessionBuilder _SessionBuilder;
		/// <summary>
		/// A null value is treated the same as false by IsReadOnly, so only an explicit true makes
		/// the session read-only.
		/// </summary>
		private readonly bool? _Readonly;
		/// <summary>
		/// Owned by this session. It is opened in the constructor and disposed in Dispose.
		/// </summary>
		private DuckDBConnection _Connection;
		/// <summary>
		/// Stays null for read-only sessions, and also between the rollback and the restart inside
		/// Purge. While it is null, CreateCommand leaves commands without a transaction.
		/// </summary>
		private DuckDBTransaction _Transaction;
		/// <summary>
		/// Cache filled by UpdateSequences. Each table's sequence is stored under three keys that
		/// are compared case-insensitively.
		/// </summary>
		private IMappedCollection<Sequence, String> _Sequences;
		/// <summary>
		/// Counter behind NextParaName. Commit, Rollback and their async versions reset it to zero.
		/// </summary>
		private Int32 _ParaIndex;

		public DuckDBSQLSession(DuckDBSQLSessionBuilder sessionBuilder, bool? @readonly = null)
		{
			_SessionBuilder = sessionBuilder;
			_Readonly = @readonly;
			_Connection = new DuckDBConnection();
			string? path = _SessionBuilder.Path;
			// An empty or null path falls back to DuckDB's in-memory database.
			if (string.IsNullOrEmpty(path)) path = ":memory:";
			DuckDB.NET.Data.DuckDBConnectionStringBuilder connectionStringBuilder = new() {
				DataSource = path
			};
			// Read-only mode is enforced by the engine through the ACCESS_MODE connection option,
			// not only by skipping the transaction.
			if (IsReadOnly)
				connectionStringBuilder["ACCESS_MODE"] = "READ_ONLY";
			_Connection.ConnectionString = connectionStringBuilder.ConnectionString;
			_Connection.Open();
			if (_SessionBuilder.Extensions.Length > 0)
				foreach (string ext in _SessionBuilder.Extensions)
				{
					// Single quotes inside the name are doubled so it stays one SQL string
					// literal. For example, a'b becomes 'a''b'.
					string quotedExt = "'" + ext.Replace("'", "''") + "'";
					// This runs before any transaction exists, so CreateCommand attaches none and
					// the install and load statements execute outside a transaction.
					this.Execute($"INSTALL {quotedExt}; LOAD {quotedExt};");
				}
			// Read-only sessions never open a transaction, so Commit and Rollback on them only
			// reset the parameter counter.
			if (!IsReadOnly)
				_Transaction = _Connection.BeginTransaction();
			// Starts empty. GetLastRowId fills it on the first lookup that misses.
			_Sequences = MappedCollection.Empty<Sequence, string>(s => s.Key, StringComparer.OrdinalIgnoreCase);
		}


		public ILocalSQLSessionBuilder Builder => _SessionBuilder;

		protected override IFieldInfoRegistry FieldInfoRegistry => Builder.Provider.FieldInfoRegistry;

		/// <summary>
		/// A true value here also makes the connection open with ACCESS_MODE READ_ONLY.
		/// </summary>
		public bool IsReadOnly => _Readonly == true;

		public bool Available => _Connection?.State == ConnectionState.Open;

		/// <summary>
		/// Throws InvalidOperationException, instead of returning null, when there is no connection
		/// object.
		/// </summary>
		public string DatabaseName => _Connection?.Database ?? throw new InvalidOperationException("未连接到数据库。");

		public DbConnection Connection => _Connection;


		/// <summary>
		/// A writable session builds a new read-only session, and with it a new connection, on
		/// every access. The caller holds that separate connection and should dispose it.
		/// </summary>
		public DuckDBSQLSession ReadonlySession => IsReadOnly ? this : new DuckDBSQLSession(_SessionBuilder, true);


		private void UpdateSequences()
		{
			// Finds columns in base tables of the current catalog and schema whose default has the
			// form nextval('name'). The regex captures the sequence name only when it consists of
			// lowercase letters, digits and underscores. For example, a default of
			// nextval('orders_id_seq') yields orders_id_seq.
			this.Execute(@"SELECT c.table_catalog, c.table_schema, c.table_name
	, regexp_extract(column_default, '^nextval\(''([_a-z][0-9_a-z]*)''\)$', 1) seq_name
FROM information_schema.columns c
INNER JOIN information_schema.tables t ON t.table_catalog = c.table_catalog
	AND t.table_schema = c.table_schema AND t.table_name = c.table_name AND t.table_type = 'BASE TABLE'
	AND LEFT(column_default, 9) = 'nextval('''
WHERE t.table_catalog = current_catalog() AND t.table_schema = current_schema()
ORDER BY c.table_catalog, c.table_schema, c.table_name;",
				r =>
				{
					// Column order follows the SELECT: catalog, schema, table, then the extracted
					// sequence name.
					SequenceBody seq = new SequenceBody(r.GetString(0), r.GetString(1), r.GetString(2), r.GetString(3));
					// The same sequence is registered under the fully qualified, schema-qualified
					// and bare table names, so GetLastRowId accepts any of these forms.
					// AddOrUpdate lets a later row with the same key replace an earlier one.
					_Sequences.AddOrUpdate(new Sequence($"{seq.Catalog}.{seq.Schema}.{seq.TableName}", seq));
					_Sequences.AddOrUpdate(new Sequence($"{seq.Schema}.{seq.TableName}", seq));
					_Sequences.AddOrUpdate(new Sequence(seq.TableName, seq));
				});
		}

		/// <summary>
		/// Finds the element type T from the first IEnumerable&lt;T&gt; interface the value
		/// implements. It then calls the appender's AppendValue&lt;T&gt;(IEnumerable&lt;T&gt;) for that T
		/// through reflection. If no such interface or overload exists, nothing is appended for this
		/// value.
		/// </summary>
		private void AppendEnumerable(IDuckDBAppenderRow row, IEnumerable enumerable)
		{
			Type genericInterfaceType = typeof(IEnumerable<>);
			// Takes the element type of the first IEnumerable<T> that GetInterfaces reports. For a
			// List<int>, that is int.
			Type? elementType = enumerable.GetType().GetInterfaces()
				.Where(i => i.IsGenericType)
				.Where(i => i.GetGenericTypeDefinition() == genericInterfaceType)
				.Select(i => i.GetGenericArguments()[0])
				.FirstOrDefault();

			if (elementType != null)
			{
				// MakeGenericMethodParameter(0) stands for the method's own type parameter. The
				// lookup therefore matches AppendValue<T>(IEnumerable<T>) with exactly one generic
				// parameter, which is then closed over the found element type.
				MethodInfo? m = typeof(DuckDBAppenderRow).GetMethod(nameof(DuckDBAppenderRow.AppendValue), 1, [genericInterfaceType.MakeGenericType(Type.MakeGenericMethodParameter(0))])?.MakeGenericMethod(elementType);
				if (m != null)
				{
					m.Invoke(row, [enumerable]);
				}
			}
		}

		/// <summary>
		/// Each read returns a new name and advances the counter: p0, then p1, and so on until the
		/// next commit or rollback.
		/// </summary>
		internal string NextParaName => $"p{_ParaIndex++}";


		/// <summary>
		/// Every command is bound to the current transaction when there is one. Purge clears it
		/// only while VACUUM runs.
		/// </summary>
		private DuckDBCommand CreateCommand(string commandText)
		{
			if (_Connection?.State == ConnectionState.Open)
			{
				var cmd = new DuckDBCommand(commandText, _Connection);
				if (_Transaction != null) cmd.Transaction = _Transaction;
				return cmd;
			}
			throw new InvalidOperationException("未连接到数据库。");
		}

		public async Task<int> ExecuteAsync(string sql, CancellationToken token)
		{
			return await CreateCommand(sql).ExecuteNonQueryAsync(token);
		}

		public async Task<T?> ReadScalarAsync<T>(string sql, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			var scalar = await cmd.ExecuteScalarAsync(token);
			// A null result gives default(T). Otherwise the value from GetResult is cast directly
			// to T, so its runtime type must match T, or the cast throws InvalidCastException.
			return GetResult(scalar) is { } value ? (T)value : default;
		}

		public async Task<T?> ReadScalarAsync<T>(string sql, IEnumerable<string> paramNames, IEnumerable<DuckDBParameter> parameters, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			cmd.SetParameter(paramNames, parameters);
			var scalar = await cmd.ExecuteScalarAsync(token);
			return GetResult(scalar) is { } value ? (T)value : default;
		}

		public async Task<T?> ReadScalarAsync<T>(string sql, Action<DuckDBParameterCollection>? before, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			if (before != null) before(cmd.Parameters);
			var scalar = await cmd.ExecuteScalarAsync(token);
			return GetResult(scalar) is { } value ? (T)value : default;
		}

		public async Task<int> ExecuteAsync(string sql, IEnumerable<string> paramNames, IEnumerable<DuckDBParameter> parameters, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			cmd.SetParameter(paramNames, parameters);
			return await cmd.ExecuteNonQueryAsync(token);
		}

		public async Task<int> ExecuteAsync(string sql, Action<DuckDBParameterCollection>? before, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			if (before != null) before(cmd.Parameters);
			return await cmd.ExecuteNonQueryAsync(token);
		}


		/// <summary>
		/// Forwards with a null parameter callback, so the query runs without parameters.
		/// </summary>
		public void Execute(string sql, Action<DbDataReader>? reading) => Execute(sql, null, reading);

		public async Task ExecuteAsync(string sql, Action<DbDataReader>? reading, CancellationToken token) => await ExecuteAsync(sql, null, reading, token);

		public async Task ExecuteAsync(string sql, IEnumerable<string> paramNames, IEnumerable<DuckDBParameter> parameters, Action<DbDataReader>? reading, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			cmd.SetParameter(paramNames, parameters);
			// The reader is disposed when the loop ends. A null callback still walks every row
			// without using it.
			await using (var dr = await cmd.ExecuteReaderAsync(token))
			{
				while (await dr.ReadAsync(token))
				{
					reading?.Invoke(dr);
				}
			}
		}

		public async Task ExecuteAsync(string sql, Action<DuckDBParameterCollection>? before, Action<DbDataReader>? reading, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			if (before != null) before(cmd.Parameters);
			await using (var dr = await cmd.ExecuteReaderAsync(token))
			{
				while (await dr.ReadAsync(token))
				{
					reading?.Invoke(dr);
				}
			}
		}

		/// <summary>
		/// Materializes every row into a new collection through the mapping function before
		/// returning. An empty result gives an empty collection.
		/// </summary>
		public async Task<IReadOnlyCollection<T>> ReadAsync<T>(string sql, Func<DbDataReader, T> reading, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			System.Collections.ObjectModel.Collection<T> collection = new();
			await using (var dr = await cmd.ExecuteReaderAsync(token))
			{
				while (await dr.ReadAsync())
				{
					collection.Add(reading(dr));
				}
			}
			return collection;
		}

		public async Task<IReadOnlyCollection<T>> ReadAsync<T>(string sql, IEnumerable<string> paramNames, IEnumerable<DuckDBParameter> parameters, Func<DbDataReader, T> reading, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			cmd.SetParameter(paramNames, parameters);
			System.Collections.ObjectModel.Collection<T> collection = new();
			await using (var dr = await cmd.ExecuteReaderAsync(token))
			{
				while (await dr.ReadAsync())
				{
					collection.Add(reading(dr));
				}
			}
			return collection;
		}

		public async Task<IReadOnlyCollection<T>> ReadAsync<T>(string sql, Action<DuckDBParameterCollection>? before, Func<DbDataReader, T> reading, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			if (before != null) before(cmd.Parameters);
			System.Collections.ObjectModel.Collection<T> collection = new();
			await using (var dr = await cmd.ExecuteReaderAsync(token))
			{
				while (await dr.ReadAsync())
				{
					collection.Add(reading(dr));
				}
			}
			return collection;
		}

		/// <summary>
		/// Row handling is delegated to the command-based ReadAsync overload, which receives the
		/// reader but not the cancellation token.
		/// </summary>
		public async Task ReadAsync(string sql, IRowReader reader, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			await ReadAsync(cmd, reader);
		}

		public async Task ReadAsync(string sql, IEnumerable<string> paramNames, IEnumerable<DuckDBParameter> parameters, IRowReader reader, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			cmd.SetParameter(paramNames, parameters);
			await ReadAsync(cmd, reader);
		}

		public async Task ReadAsync(string sql, Action<DuckDBParameterCollection>? before, IRowReader reader, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			if (before != null) before(cmd.Parameters);
			await ReadAsync(cmd, reader);
		}

		/// <summary>
		/// Same pattern as the IRowReader overloads, but the token is passed on to the
		/// command-based overload.
		/// </summary>
		public async Task ReadAsync(string sql, IDataRowHandler handler, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			await ReadAsync(cmd, handler, token);
		}

		public async Task ReadAsync(string sql, IEnumerable<string> paramNames, IEnumerable<DuckDBParameter> parameters, IDataRowHandler handler, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			cmd.SetParameter(paramNames, parameters);
			await ReadAsync(cmd, handler, token);
		}

		public async Task ReadAsync(string sql, Action<DuckDBParameterCollection>? before, IDataRowHandler handler, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			if (before != null) before(cmd.Parameters);
			await ReadAsync(cmd, handler, token);
		}

		/// <summary>
		/// The command-based overload builds the iterator. How it manages the command and reader
		/// lifetime is left to that overload.
		/// </summary>
		public async Task<IRowIterator> ReadRowIteratorAsync(string sql, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			return await ReadRowIteratorAsync(cmd);
		}

		public async Task<IRowIterator> ReadRowIteratorAsync(string sql, IEnumerable<string> paramNames, IEnumerable<DuckDBParameter> parameters, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			cmd.SetParameter(paramNames, parameters);
			return await ReadRowIteratorAsync(cmd);
		}

		public async Task<IRowIterator> ReadRowIteratorAsync(string sql, Action<DuckDBParameterCollection>? before, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			if (before != null) before(cmd.Parameters);
			return await ReadRowIteratorAsync(cmd);
		}

		public async Task<T?> ReadFirstAsync<T>(string sql, Func<DbDataReader, T> reading, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			await using (var dr = await cmd.ExecuteReaderAsync(token))
			{
				// The loop returns on its first pass, so only the first row is mapped. An empty
				// result falls through to default(T).
				while (await dr.ReadAsync())
				{
					return reading(dr);
				}
			}
			return default(T);
		}

		public async Task<T?> ReadFirstAsync<T>(string sql, IEnumerable<string> paramNames, IEnumerable<DuckDBParameter> parameters, Func<DbDataReader, T> reading, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			cmd.SetParameter(paramNames, parameters);
			await using (var dr = await cmd.ExecuteReaderAsync(token))
			{
				while (await dr.ReadAsync())
				{
					return reading(dr);
				}
			}
			return default(T);
		}

		public async Task<T?> ReadFirstAsync<T>(string sql, Action<DuckDBParameterCollection>? before, Func<DbDataReader, T> reading, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			if (before != null) before(cmd.Parameters);
			await using (var dr = await cmd.ExecuteReaderAsync(token))
			{
				while (await dr.ReadAsync())
				{
					return reading(dr);
				}
			}
			return default(T);
		}

		public async Task ReadWhileAsync(string sql, Func<DbDataReader, bool> reading, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			await using (var dr = await cmd.ExecuteReaderAsync(token))
			{
				while (await dr.ReadAsync())
				{
					// Reading stops as soon as the callback returns false, and the remaining rows
					// are left unread when the reader is disposed.
					if (!reading(dr)) break;
				}
			}
		}

		public async Task ReadWhileAsync(string sql, IEnumerable<string> paramNames, IEnumerable<DuckDBParameter> parameters, Func<DbDataReader, bool> reading, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			cmd.SetParameter(paramNames, parameters);
			await using (var dr = await cmd.ExecuteReaderAsync(token))
			{
				while (await dr.ReadAsync())
				{
					if (!reading(dr)) break;
				}
			}
		}

		public async Task ReadWhileAsync(string sql, Action<DuckDBParameterCollection>? before, Func<DbDataReader, bool> reading, CancellationToken token)
		{
			var cmd = CreateCommand(sql);
			if (before != null) before(cmd.Parameters);
			await using (var dr = await cmd.ExecuteReaderAsync(token))
			{
				while (await dr.ReadAsync())
				{
					if (!reading(dr)) break;
				}
			}
		}

		/// <summary>
		/// Backup, Restore, ChangeDatabase and CreateReplicator throw NotSupportedException for
		/// this session type.
		/// </summary>
		public void Backup(NameValueCollection options)
		{
			throw new NotSupportedException();
		}

		public Task BackupAsync(NameValueCollection options, CancellationToken token)
		{
			throw new NotSupportedException();
		}

		public IDbSQLSession ChangeDatabase(string database)
		{
			throw new NotSupportedException();
		}

		public void Commit()
		{
			if (_Transaction != null)
			{
				// The order is commit, dispose, then begin, so the session continues inside a
				// fresh transaction and later commands bind to it.
				_Transaction.Commit();
				_Transaction.Dispose();
				_Transaction = _Connection.BeginTransaction();
			}
			_ParaIndex = 0;
		}

		public async Task CommitAsync(CancellationToken token)
		{
			if (_Connection != null)
			{
				if (_Transaction != null)
				{
					await _Transaction.CommitAsync(token);
				}
				// A new transaction is started whenever the connection exists, even if none was
				// open before.
				_Transaction = await _Connection.BeginTransactionAsync(token) as DuckDBTransaction;
				_ParaIndex = 0;
			}
		}

		public IReplicator CreateReplicator(string table, params string[] columns)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The merger receives this session and runs against its connection and current
		/// transaction.
		/// </summary>
		public IDataMerger CreateMerger(string table, string? updateTimestampColumnName = null)
		{
			return new DuckDBDataMerger(this, table, updateTimestampColumnName);
		}

		public void Dispose()
		{
			// The transaction is disposed before the connection that owns it.
			_Transaction?.Dispose();
			_Connection?.Dispose();
		}

		public long? GetLastRowId(string table)
		{
			// The code treats a null from the indexer as a miss. A miss triggers one refresh from
			// information_schema before the lookup is retried.
			Sequence? seq = _Sequences[table];
			if (seq == null) UpdateSequences();
			seq = _Sequences[table];
			// currval reads the sequence's current value on this connection. A table with no
			// nextval default column throws InvalidOperationException.
			return seq != null ? this.ReadScalar<long>("SELECT currval('" + seq.Body.SeqName + "');") : throw new InvalidOperationException("数据表" + table + "未发现行标识");
		}

		public void InsertBulkBy(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after)
		{
			// The before callback decides whether to commit, and after can only add to that
			// decision through OR. If before returns true and after returns false, the insert is
			// still committed.
			bool commit = false;
			if (before != null)
				commit = before.Invoke(this);
			// The appender writes straight into the named table on this session's connection.
			DuckDBAppender appender = DuckDBTableToken.Parse(tableName).CreateAppender(_Connection);
			for (int i = 0; i < length; i++)
			{
				// The range is rows[offset] through rows[offset + length - 1]. With offset 10 and
				// length 3, rows 10, 11 and 12 are appended.
				DataRow row = rows[i + offset];
				IDuckDBAppenderRow appenderRow = appender.CreateRow();
				foreach (object item in row.ItemArray)
				{
					// Order matters in this chain. string and the typed arrays (byte[], float[],
					// int[], double[], long[]) implement IEnumerable, so they must be tested
					// before the generic IEnumerable branch. Any value that matches no branch
					// throws InvalidCastException.
					if (item == DBNull.Value) appenderRow.AppendNullValue();
					else if (item == null) appenderRow.AppendNullValue();
					else if (item is int num1) appenderRow.AppendValue(num1);
					else if (item is string str) appenderRow.AppendValue(str);
					else if (item is long num2) appenderRow.AppendValue(num2);
					else if (item is bool @bool) appenderRow.AppendValue(@bool);
					else if (item is DateTime datetime) appenderRow.AppendValue(datetime);
					else if (item is double num3) appenderRow.AppendValue(num3);
					else if (item is float num4) appenderRow.AppendValue(num4);
					else if (item is decimal @decimal) appenderRow.AppendValue(@decimal);
					else if (item is byte num5) appenderRow.AppendValue(num5);
					else if (item is sbyte num6) appenderRow.AppendValue(num6);
					else if (item is short num7) appenderRow.AppendValue(num7);
					else if (item is byte[] bytes) appenderRow.AppendValue(bytes);
					else if (item is BigInteger bigInt) appenderRow.AppendValue(bigInt);
					else if (item is DateTimeOffset offset2) appenderRow.AppendValue(offset2);
					else if (item is Guid id) appenderRow.AppendValue(id);
					else if (item is TimeSpan span) appenderRow.AppendValue(span);
					else if (item is uint unum1) appenderRow.AppendValue(unum1);
					else if (item is ulong unum2) appenderRow.AppendValue(unum2);
					else if (item is ushort unum3) appenderRow.AppendValue(unum3);
					else if (item is float[] fs) appenderRow.AppendValue(fs);
					else if (item is int[] ns1) appenderRow.AppendValue(ns1);
					else if (item is double[] ds) appenderRow.AppendValue(ds);
					else if (item is long[] ns2) appenderRow.AppendValue(ns2);
					else if (item is IEnumerable enumerable)
						AppendEnumerable(appenderRow, enumerable);
					else if (item is Enum enumerable2)
						appenderRow.AppendValue(enumerable2);
					else throw new InvalidCastException($"不支持的值：{item}");
				}
				// Each DataRow's items are appended in column order, so ItemArray must line up
				// with the table's column order.
				appenderRow.EndRow();
			}
			// Closing the appender flushes the buffered rows before the after callback runs and
			// before a possible commit.
			appender.Close();
			if (after != null)
				commit |= after.Invoke(this);
			if (commit)
				Commit();
		}

		/// <summary>
		/// The insert runs synchronously on the calling thread. The token is checked once, before
		/// it starts, and a cancelled token returns a cancelled task without touching the table.
		/// </summary>
		public Task InsertBulkByAsync(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after, CancellationToken token)
		{
			if (!token.IsCancellationRequested)
			{
				InsertBulkBy(tableName, rows, offset, length, before, after);
				return Task.CompletedTask;
			}
			return Task.FromCanceled(token);
		}

		public IExecutor NewExecutor(string command)
		{
			return new DuckDBExecutor(this, command);
		}

		/// <summary>
		/// The open transaction is rolled back and cleared first. VACUUM then runs outside any
		/// transaction, uncommitted changes are discarded, and a writable session starts a new one.
		/// </summary>
		public void Purge()
		{
			_Transaction?.Rollback();
			_Transaction = null;
			CreateCommand("VACUUM").ExecuteNonQuery();
			if (!IsReadOnly)
				_Transaction = _Connection.BeginTransaction();
		}

		public async Task PurgeAsync(CancellationToken token)
		{
			_Transaction?.Rollback();
			_Transaction = null;
			// Mirrors Purge. Only the VACUUM itself is awaited, while the rollback and the new
			// transaction stay synchronous.
			await CreateCommand("VACUUM").ExecuteNonQueryAsync(token);
			if (!IsReadOnly)
				_Transaction = _Connection.BeginTransaction();
		}

		public void Restore(NameValueCollection options)
		{
			throw new NotSupportedException();
		}

		public Task RestoreAsync(NameValueCollection options, CancellationToken token)
		{
			throw new NotSupportedException();
		}

		public void Rollback()
		{
			if (_Transaction != null)
			{
				// Like Commit, but it discards the changes. The session keeps a transaction for
				// later commands.
				_Transaction.Rollback();
				_Transaction.Dispose();
				_Transaction = _Connection.BeginTransaction();
			}
			_ParaIndex = 0;
		}

		/// <summary>
		/// Unlike Rollback, this begins a new transaction whenever the connection exists, even if
		/// none was open before. The old transaction object is replaced without an explicit
		/// Dispose.
		/// </summary>
		public async Task RollbackAsync(CancellationToken token)
		{
			if (_Connection != null)
			{
				if (_Transaction != null)
				{
					await _Transaction.RollbackAsync(token);
				}
				// The as cast leaves the field null if the returned transaction is not a
				// DuckDBTransaction. In that case later commands would run without a transaction.
				_Transaction = await _Connection.BeginTransactionAsync(token) as DuckDBTransaction;
				_ParaIndex = 0;
			}
		}
	}
}
