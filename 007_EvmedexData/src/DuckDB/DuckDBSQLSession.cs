/*
 * Wraps one DuckDB connection as a local SQL session. The constructor opens the connection, to a
 * file path or in memory, installs and loads the configured extensions, and for a writable session
 * begins a transaction that stays open for the session's life. Every query method builds its
 * command through CreateCommand, which attaches that current transaction. Each method then lets
 * the caller's before callback fill parameters, runs the command, and rethrows any failure through
 * SQLException.Throw with the SQL text and parameters. Commit and Rollback end the current
 * transaction, immediately begin the next, and reset the counter behind NextParaName. Backup,
 * restore, bulk insert, replication, block access and last-row-id throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using Evmedex.Common;
using Evmedex.Data.DuckDB;
using DuckDB.NET.Data;

namespace Evmedex.Data.DuckDB
{
    /// <summary>
    /// DuckDB 会话对象。
    /// </summary>
    internal sealed class DuckDBSQLSession : ILocalSQLSession
    {
        /// <summary>
        /// Supplies the file path and extension list read by the constructor, and is exposed
        /// through SessionBuilder.
        /// </summary>
        private readonly DuckDBSQLSessionBuilder _SessionBuilder;

        /// <summary>
        /// Null and false both mean writable, because IsReadOnly maps null to false; only true
        /// opens the database with ACCESS_MODE READ_ONLY and skips the transaction.
        /// </summary>
        private readonly bool? _Readonly;

        /// <summary>
        /// Created here but only configured and opened in the constructor; Dispose releases it.
        /// </summary>
        private DuckDBConnection? _Connection = new();

        /// <summary>
        /// Open transaction of a writable session, attached to every command by CreateCommand; it
        /// stays null for read-only sessions, so their commands run without a transaction.
        /// </summary>
        private DuckDBTransaction? _Transaction;

        /// <summary>
        /// Counter behind NextParaName; Commit and Rollback set it back to 0.
        /// </summary>
        private int _ParaIndex;

        /// <inheritdoc />
        public ILocalSQLSessionBuilder SessionBuilder => _SessionBuilder;

        /// <inheritdoc />
        public bool IsReadOnly => _Readonly ?? default;

        /// <inheritdoc />
        public bool Available => _Connection is System.Data.Common.DbConnection { State: ConnectionState.Open };

        /// <inheritdoc />
        public string DatabaseName { get => _Connection?.Database ?? throw new InvalidOperationException("未连接到数据库。"); }
        /// <inheritdoc />
        public System.Data.Common.DbConnection Connection => _Connection;

        /// <inheritdoc />
        public DuckDBSQLSession ReadonlySession => IsReadOnly ? this : new DuckDBSQLSession(_SessionBuilder, true);

        /// <summary>
        /// 下一个参数名称。
        /// </summary>
        internal string NextParaName
        {
            // Each read returns a new positional name and advances the counter: the first reads
            // after a commit give $p0, then $p1, then $p2. Reading it has a side effect, so read
            // it once per parameter and reuse the string.
            get
            {
                return $"$p{_ParaIndex++}";
            }
        }

        /// <summary>
        /// 初始化 DuckDB 会话对象。
        /// </summary>
        /// <param name="sessionBuilder"> DuckDB 会话构建对象。 </param>
        /// <param name="readonly"> 是否只读。 </param>
        public DuckDBSQLSession(DuckDBSQLSessionBuilder sessionBuilder, bool? @readonly = null)
        {
            _SessionBuilder = sessionBuilder;
            _Readonly = @readonly;
            // An empty or null path falls back to DuckDB's :memory: data source, so no file is
            // touched.
            var path = _SessionBuilder.Path;
            if (string.IsNullOrEmpty(path))
            {
                path = ":memory:";
            }
            var constr = new DuckDBConnectionStringBuilder
            {
                DataSource = path
            };
            // The read-only mode is set on the connection string before Open, so the whole
            // connection is opened read-only rather than checked per statement.
            if (IsReadOnly)
            {
                constr["ACCESS_MODE"] = "READ_ONLY";
            }

            _Connection.ConnectionString = constr.ConnectionString;
            // Open must come before the extension statements below, because CreateCommand refuses
            // to build a command on a connection that is not open.
            _Connection.Open();

            var extensions = sessionBuilder.Extensions;
            if (extensions.Length > 0)
            {
                foreach (var extension in extensions)
                {
                    // Each name becomes a single-quoted SQL literal with embedded quotes doubled,
                    // e.g. a'b gives 'a''b'; a null entry becomes the empty literal ''.
                    var quoted = "'" + (extension ?? string.Empty).Replace("'", "''") + "'";
                    // Runs before any transaction exists, so CreateCommand attaches none and
                    // INSTALL and LOAD run in autocommit mode.
                    this.Execute($"INSTALL {quoted}; LOAD {quoted};");
                }
            }

            if (!IsReadOnly)
            {
                // Begun last, so a writable session holds one open transaction from construction
                // on, and nothing it writes is persisted until Commit.
                _Transaction = _Connection.BeginTransaction();
            }
        }

        /// <summary>
        /// Shared command factory for every query method: it throws InvalidOperationException when
        /// the connection is null or not open, and binds the current transaction when there is one.
        /// </summary>
        DuckDBCommand CreateCommand(string commandText)
        {
            if (_Connection?.State == ConnectionState.Open)
            {
                var cmd = new DuckDBCommand(commandText, _Connection);
                if (_Transaction != null)
                {
                    cmd.Transaction = _Transaction;
                }

                return cmd;
            }
            throw new InvalidOperationException("未连接到数据库。");
        }

        /// <inheritdoc />
        public int Execute(string sql)
        {
            try
            {
                // The cast picks the parameter-callback overload; a bare null would be ambiguous
                // with the overload that takes a reader callback.
                return Execute(sql, (Action<DuckDBParameterCollection>?)null);
            }
            catch (Exception ex)
            {
                throw SQLException.Throw(ex, sql);
            }
        }

        /// <inheritdoc />
        public async Task<int> ExecuteAsync(string sql, CancellationToken token)
        {
            try
            {
                // Same cast as in Execute, selecting the non-query overload with no parameters.
                return await ExecuteAsync(sql, (Action<DuckDBParameterCollection>?)null, token);
            }
            catch (Exception ex)
            {
                throw SQLException.Throw(ex, sql);
            }
        }


        /// <inheritdoc />
        public T? ReadScalar<T>(string sql, Action<DuckDBParameterCollection>? before)
        {
            // The command stays alive through the catch block, so cmd.Parameters can still be
            // passed along when the failure is wrapped.
            using var cmd = CreateCommand(sql);
            try
            {
                // The callback runs against this fresh command's parameter collection, so
                // parameters must be added here, before execution.
                before?.Invoke(cmd.Parameters);
                var value = cmd.ExecuteScalar();
                // A null scalar or a SQL NULL (DBNull) result returns default(T).
                return value == null || value is DBNull ? default : (T)value;
            }
            catch (Exception ex)
            {
                // Any failure inside the try, including an invalid cast of the scalar to T, is
                // rethrown through SQLException.Throw with the SQL and the parameters added by
                // before.
                throw SQLException.Throw(ex, sql, cmd.Parameters);
            }
        }

        /// <inheritdoc />
        public async Task<T?> ReadScalarAsync<T>(string sql, Action<DuckDBParameterCollection>? before, CancellationToken token)
        {
            using var cmd = CreateCommand(sql);
            try
            {
                before?.Invoke(cmd.Parameters);
                // Like the sync version, null and DBNull return default(T).
                var value = await cmd.ExecuteScalarAsync(token);
                return value == null || value is DBNull ? default : (T)value;
            }
            catch (Exception ex)
            {
                throw SQLException.Throw(ex, sql, cmd.Parameters);
            }
        }

        /// <inheritdoc />
        public int Execute(string sql, Action<DuckDBParameterCollection>? before)
        {
            using var cmd = CreateCommand(sql);
            try
            {
                before?.Invoke(cmd.Parameters);
                // Returns the row count that ExecuteNonQuery reports for the statement.
                return cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                throw SQLException.Throw(ex, sql, cmd.Parameters);
            }
        }

        /// <inheritdoc />
        public async Task<int> ExecuteAsync(string sql, Action<DuckDBParameterCollection>? before, CancellationToken token)
        {
            using var cmd = CreateCommand(sql);
            try
            {
                before?.Invoke(cmd.Parameters);
                return await cmd.ExecuteNonQueryAsync(token);
            }
            catch (Exception ex)
            {
                throw SQLException.Throw(ex, sql, cmd.Parameters);
            }
        }

        /// <inheritdoc />
        public void Execute(string sql, Action<System.Data.Common.DbDataReader> reading)
        {
            Execute(sql, null, reading);
        }

        /// <inheritdoc />
        public async Task ExecuteAsync(string sql, Action<System.Data.Common.DbDataReader> reading, CancellationToken token)
        {
            await ExecuteAsync(sql, null, reading, token);
        }

        /// <inheritdoc />
        public void Execute(string sql, Action<DuckDBParameterCollection>? before, Action<System.Data.Common.DbDataReader> reading)
        {
            using var cmd = CreateCommand(sql);
            try
            {
                before?.Invoke(cmd.Parameters);
                // The reader is disposed before the command because using declarations release in
                // reverse order; reading is called once per row while the reader is positioned on
                // it.
                using var reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    reading(reader);
                }
            }
            catch (Exception ex)
            {
                throw SQLException.Throw(ex, sql, cmd.Parameters);
            }
        }

        /// <inheritdoc />
        public async Task ExecuteAsync(string sql, Action<DuckDBParameterCollection>? before, Action<System.Data.Common.DbDataReader> reading, CancellationToken token)
        {
            using var cmd = CreateCommand(sql);
            try
            {
                before?.Invoke(cmd.Parameters);
                // The token is passed both to execution and to every row fetch, while the reading
                // callback itself runs synchronously per row.
                using var reader = await cmd.ExecuteReaderAsync(token);
                while (await reader.ReadAsync(token))
                {
                    reading(reader);
                }
            }
            catch (Exception ex)
            {
                throw SQLException.Throw(ex, sql, cmd.Parameters);
            }
        }

        /// <inheritdoc />
        public IReadOnlyCollection<T> Read<T>(string sql, Action<DuckDBParameterCollection>? before, Func<System.Data.Common.DbDataReader, T> reading)
        {
            using var cmd = CreateCommand(sql);
            try
            {
                // All rows are collected into the list before it is returned, so the whole result
                // is held in memory at once.
                var ret = new List<T>();
                before?.Invoke(cmd.Parameters);
                using var reader = cmd.ExecuteReader();

                while (reader.Read())
                {
                    ret.Add(reading(reader));
                }
                return ret;
            }
            catch (Exception ex)
            {
                throw SQLException.Throw(ex, sql, cmd.Parameters);
            }
        }

        /// <inheritdoc />
        public async Task<IReadOnlyCollection<T>> ReadAsync<T>(string sql, Action<DuckDBParameterCollection>? before, Func<System.Data.Common.DbDataReader, T> reading, CancellationToken token)
        {
            using var cmd = CreateCommand(sql);
            try
            {
                before?.Invoke(cmd.Parameters);
                var list = new List<T>();
                using var reader = await cmd.ExecuteReaderAsync(token);

                while (await reader.ReadAsync(token))
                {
                    list.Add(reading(reader));
                }
                return list;
            }
            catch (Exception ex)
            {
                throw SQLException.Throw(ex, sql, cmd.Parameters);
            }
        }

        /// <inheritdoc />
        public void Read(string sql, Action<DuckDBParameterCollection>? before, IRowReader reader)
        {
            using var cmd = CreateCommand(sql);
            try
            {
                // Reassigns the current transaction, which is null for read-only sessions, and
                // sets CommandTimeout to 0, which in ADO.NET means no time limit, for long
                // row-by-row reads.
                cmd.Transaction = _Transaction;
                cmd.CommandTimeout = 0;
                before?.Invoke(cmd.Parameters);
                // DuckDBRow wraps the data reader, advances it through NextRow and is the object
                // OnRow receives; it is disposed when the method exits.
                using var rowObject = new DuckDBRow(cmd.ExecuteReader());
                // OnStart runs only after the query has executed, so a failing query never reaches
                // the row reader. OnEnd receives the number of rows passed to OnRow, e.g. 0 for an
                // empty result, and is skipped when an exception escapes.
                reader.OnStart();
                var rows = 0;
                while (rowObject.NextRow())
                {
                    reader.OnRow(rowObject);
                    rows++;
                }
                reader.OnEnd(rows);
            }
            catch (Exception ex)
            {
                throw SQLException.Throw(ex, sql, cmd.Parameters);
            }
        }

        /// <inheritdoc />
        public async Task ReadAsync(string sql, Action<DuckDBParameterCollection>? before, IRowReader reader, CancellationToken token)
        {
            using var cmd = CreateCommand(sql);
            try
            {
                cmd.Transaction = _Transaction;
                cmd.CommandTimeout = 0;
                before?.Invoke(cmd.Parameters);
                using var rowObject = new DuckDBRow(await cmd.ExecuteReaderAsync(token));
                reader.OnStart();
                var rows = 0;
                while (await rowObject.NextRowAsync(token))
                {
                    reader.OnRow(rowObject);
                    rows++;
                }
                reader.OnEnd(rows);
            }
            catch (Exception ex)
            {
                throw SQLException.Throw(ex, sql, cmd.Parameters);
            }
        }

        /// <inheritdoc />
        public void Read(string sql, Action<DuckDBParameterCollection>? before, IDataRowHandler handler)
        {
            using var cmd = CreateCommand(sql);
            try
            {
                cmd.Transaction = _Transaction;
                cmd.CommandTimeout = 0;
                before?.Invoke(cmd.Parameters);
                using var reader = cmd.ExecuteReader();
                // Ready hands the handler the open reader, so OnRow takes no argument and reads
                // the current row through it; the reader advances only in this loop.
                handler.Ready(reader);
                var rows = 0;
                while (reader.Read())
                {
                    handler.OnRow();
                    rows++;
                }
                handler.OnEnd(rows);
            }
            catch (Exception ex)
            {
                throw SQLException.Throw(ex, sql, cmd.Parameters);
            }
        }

        /// <inheritdoc />
        public async Task ReadAsync(string sql, Action<DuckDBParameterCollection>? before, IDataRowHandler handler, CancellationToken token)
        {
            using var cmd = CreateCommand(sql);
            try
            {
                cmd.Transaction = _Transaction;
                cmd.CommandTimeout = 0;
                before?.Invoke(cmd.Parameters);
                using var reader = await cmd.ExecuteReaderAsync(token);
                handler.Ready(reader);
                var rows = 0;
                while (await reader.ReadAsync(token))
                {
                    handler.OnRow();
                    rows++;
                }
                handler.OnEnd(rows);
            }
            catch (Exception ex)
            {
                throw SQLException.Throw(ex, sql, cmd.Parameters);
            }
        }

        /// <inheritdoc />
        public T? ReadFirst<T>(string sql, Action<DuckDBParameterCollection>? before, Func<System.Data.Common.DbDataReader, T> reading)
        {
            using var cmd = CreateCommand(sql);
            try
            {
                cmd.Transaction = _Transaction;
                cmd.CommandTimeout = 0;
                before?.Invoke(cmd.Parameters);
                using var reader = cmd.ExecuteReader();
                // The loop returns on the first row, so at most one row is read; an empty result
                // gives default(T).
                while (reader.Read())
                {
                    return reading(reader);
                }
                return default;
            }
            catch (Exception ex)
            {
                throw SQLException.Throw(ex, sql, cmd.Parameters);
            }
        }

        /// <inheritdoc />
        public async Task<T?> ReadFirstAsync<T>(string sql, Action<DuckDBParameterCollection>? before, Func<System.Data.Common.DbDataReader, T> reading, CancellationToken token)
        {
            using var cmd = CreateCommand(sql);
            try
            {
                cmd.Transaction = _Transaction;
                cmd.CommandTimeout = 0;
                before?.Invoke(cmd.Parameters);
                using var reader = await cmd.ExecuteReaderAsync(token);
                while (reader.Read())
                {
                    return reading(reader);
                }
                return default;
            }
            catch (Exception ex)
            {
                throw SQLException.Throw(ex, sql, cmd.Parameters);
            }
        }

        /// <inheritdoc />
        public void ReadWhile(string sql, Action<DuckDBParameterCollection>? before, Func<System.Data.Common.DbDataReader, bool> reading)
        {
            using var cmd = CreateCommand(sql);
            try
            {
                cmd.Transaction = _Transaction;
                cmd.CommandTimeout = 0;
                before?.Invoke(cmd.Parameters);
                using var reader = cmd.ExecuteReader();
                // Reading stops at the end of the result or as soon as the callback returns false;
                // any remaining rows are never fetched before the reader is disposed.
                while (reader.Read())
                {
                    if (!reading(reader))
                        break;
                }
            }
            catch (Exception ex)
            {
                throw SQLException.Throw(ex, sql, cmd.Parameters);
            }
        }

        /// <inheritdoc />
        public async Task ReadWhileAsync(string sql, Action<DuckDBParameterCollection>? before, Func<System.Data.Common.DbDataReader, bool> reading, CancellationToken token)
        {
            using var cmd = CreateCommand(sql);
            try
            {
                cmd.Transaction = _Transaction;
                cmd.CommandTimeout = 0;
                before?.Invoke(cmd.Parameters);
                using var reader = await cmd.ExecuteReaderAsync(token);
                while (await reader.ReadAsync(token))
                {
                    if (!reading(reader))
                        break;
                }
            }
            catch (Exception ex)
            {
                throw SQLException.Throw(ex, sql, cmd.Parameters);
            }
        }

        /// <inheritdoc />
        public void Backup(System.Collections.Specialized.NameValueCollection options)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public Task BackupAsync(System.Collections.Specialized.NameValueCollection options, CancellationToken token)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public IDbSQLSession ChangeDatabase(string database)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public void Commit()
        {
            // A read-only session has no transaction, so only the counter is reset; a writable one
            // commits, disposes the old transaction and begins a new one at once, keeping an open
            // transaction for later commands.
            if (_Transaction != null)
            {
                _Transaction.Commit();
                _Transaction.Dispose();
                _Transaction = _Connection.BeginTransaction();
            }
            _ParaIndex = 0;
        }

        /// <inheritdoc />
        public async Task CommitAsync(CancellationToken token)
        {
            if (_Connection is not null)
            {
                if (_Transaction != null)
                {
                    // Unlike Commit, a transaction is begun below even when none was open, so
                    // after this call a read-only session also holds one; the as cast leaves
                    // _Transaction null if the result is not a DuckDBTransaction.
                    await _Transaction.CommitAsync(token);
                }
                _Transaction = await _Connection.BeginTransactionAsync(token) as DuckDBTransaction;
                _ParaIndex = 0;
            }
        }

        /// <inheritdoc />
        public IReplicator CreateReplicator(string table, params string[] columns)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public void Dispose()
        {
            // The transaction is disposed before the connection it belongs to; Commit is not
            // called here, so pending work must be committed before disposing.
            _Transaction?.Dispose();
            _Connection?.Dispose();
        }

        /// <inheritdoc />
        public IBinaryBlocks GetBlocks()
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public long? GetLastRowId(string table)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public void InsertBulkBy(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public Task InsertBulkByAsync(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after, CancellationToken token)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public IExecutor NewExecutor(string command)
        {
            return new DuckDBExecutor(this, command);
        }

        /// <inheritdoc />
        public void Purge()
        {
            // VACUUM needs autocommit, so pending work is discarded and a writable session starts
            // a new transaction after it runs.
            _Transaction?.Rollback();
            // Cleared before CreateCommand so that VACUUM is built with no transaction attached.
            _Transaction = null;
            CreateCommand("VACUUM").ExecuteNonQuery();
            if (!IsReadOnly)
            {
                // Read-only sessions stay without a transaction, matching the constructor.
                _Transaction = _Connection.BeginTransaction();
            }
        }

        /// <inheritdoc />
        public async Task PurgeAsync(CancellationToken token)
        {
            // Same sequence as Purge: the rollback and the new transaction are synchronous, and
            // only VACUUM is awaited.
            _Transaction?.Rollback();
            _Transaction = null;
            await CreateCommand("VACUUM").ExecuteNonQueryAsync(token);
            if (!IsReadOnly)
            {
                _Transaction = _Connection.BeginTransaction();
            }
        }

        /// <inheritdoc />
        public void Restore(System.Collections.Specialized.NameValueCollection options)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public Task RestoreAsync(System.Collections.Specialized.NameValueCollection options, CancellationToken token)
        {
            throw new NotSupportedException();
        }

        /// <inheritdoc />
        public void Rollback()
        {
            // Read-only sessions only reset the parameter counter; writable ones discard pending
            // work and start a fresh transaction, so later commands still have one.
            if (_Transaction != null)
            {
                _Transaction.Rollback();
                _Transaction.Dispose();
                _Transaction = _Connection.BeginTransaction();
            }
            _ParaIndex = 0;
        }

        /// <inheritdoc />
        public async Task RollbackAsync(CancellationToken token)
        {
            if (_Connection != null)
            {
                if (_Transaction != null)
                {
                    await _Transaction.RollbackAsync(token);
                }
                // As in CommitAsync, a transaction is begun even when none was open before.
                _Transaction = await _Connection.BeginTransactionAsync(token) as DuckDBTransaction;
                _ParaIndex = 0;
            }
        }
    }

}
