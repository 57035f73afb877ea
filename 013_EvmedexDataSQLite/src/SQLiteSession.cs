/*
 * Wraps one Microsoft.Data.Sqlite connection as a session. The constructor opens it read-only or
 * read-write-create on the builder's path, and a writable session at once begins a transaction.
 * That transaction stays open until Commit or Rollback ends it and starts the next. Every query
 * method builds its command through CreateCommand, so the command joins that transaction; an
 * optional callback then fills its parameters, and the base class runs it and reads the rows.
 * Backup copies the database into another file and Purge runs VACUUM. Both roll back pending
 * writes and leave the session without a transaction.
 */
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace Evmedex.Data.SQLite
{
    internal sealed class SQLiteSession : SQLSessionBase, ILocalSQLSession
    {
        /// <summary>
        /// Supplies the path, the default read-only flag, the provider and the field-info registry.
        /// </summary>
        private readonly SQLiteSessionBuilder _SessionBuilder;
        /// <summary>
        /// When set, this overrides the builder's read-only flag; null defers to the builder.
        /// </summary>
        private readonly bool? _ReadOnly;

        private SqliteConnection _Connection;
        /// <summary>
        /// Null for read-only sessions and after Backup or Purge, and commands then run in SQLite's
        /// autocommit mode.
        /// </summary>
        private SqliteTransaction? _Transaction;
        /// <summary>
        /// Counter behind NextParaName, reset to 0 whenever Commit or Rollback ends a transaction.
        /// </summary>
        private int _ParaIndex;
        public SQLiteSession(SQLiteSessionBuilder sessionBuilder, bool? readOnly = null)
        {
            _SessionBuilder = sessionBuilder;
            _ReadOnly = readOnly;
            _Connection = (SqliteConnection)SqliteFactory.Instance.CreateConnection();
            // Both fields above must already be assigned, because IsReadOnly reads them while this
            // connection string is built.
            _Connection.ConnectionString = new SqliteConnectionStringBuilder()
            {
                DataSource = _SessionBuilder.Path,
                Mode = IsReadOnly ? SqliteOpenMode.ReadOnly : SqliteOpenMode.ReadWriteCreate
            }.ConnectionString;
            // ReadWriteCreate creates a missing file when the connection opens, while ReadOnly
            // mode needs the file to exist.
            _Connection.Open();
            if (!IsReadOnly)
            {
                // From here on, writes are held in this transaction, so nothing reaches the file
                // until Commit.
                _Transaction = _Connection.BeginTransaction();
            }
        }

        public bool Available => _Connection.State == System.Data.ConnectionState.Open;
        public string DatabaseName => _Connection.Database;
        public System.Data.Common.DbConnection Connection => _Connection;
        /// <summary>
        /// A writable session returns a new session on its own read-only connection, which this
        /// session's Dispose does not close. A read-only session returns itself.
        /// </summary>
        public SQLiteSession ReadonlySession => IsReadOnly ? this : new SQLiteSession(_SessionBuilder, true);
        internal string NextParaName => $"@p{_ParaIndex++}";

        public ILocalSQLSessionBuilder Builder => _SessionBuilder;
        /// <summary>
        /// For example, readOnly null on a read-only builder gives a read-only session, while
        /// passing false makes it writable anyway.
        /// </summary>
        public bool IsReadOnly => _ReadOnly ?? _SessionBuilder.ReadOnly;
        protected override IFieldInfoRegistry FieldInfoRegistry => ((ISQLSessionBuilderProvider)_SessionBuilder.Provider).FieldInfoRegistry;

        private SqliteCommand CreateCommand(string commandText)
        {
            // Microsoft.Data.Sqlite rejects a command on a connection with a pending transaction
            // unless the command carries that transaction, so the transaction is attached whenever
            // one is open.
            if (_Transaction is null)
            {
                return new SqliteCommand(commandText, _Connection);
            }
            else
            {
                return new SqliteCommand(commandText, _Connection, _Transaction);
            }
        }
        /// <summary>
        /// Matches any key that lowercases to fullpath, so FullPath and FULLPATH both count. The
        /// first match wins.
        /// </summary>
        private bool TryGetFullPath(System.Collections.Specialized.NameValueCollection options, [System.Diagnostics.CodeAnalysis.NotNullWhen(true)] out string? fullPath)
        {
            foreach (var key in options.AllKeys)
            {
                switch (key.ToLower())
                {
                    case "fullpath":
                        fullPath = options[key];
                        return true;
                }
            }
            fullPath = null;
            return false;
        }

        public async Task<int> ExecuteAsync(string sql, System.Threading.CancellationToken token)
        {
            // The SQL overloads share the same steps: a transaction-bound command, then the
            // optional before callback to add parameters (for example names from NextParaName),
            // then execution. The using declaration disposes the command once the awaited result
            // is back.
            using var command = CreateCommand(sql);
            return await command.ExecuteNonQueryAsync(token);
        }
        public async Task<T> ReadScalarAsync<T>(string sql, System.Action<SqliteParameterCollection>? before, System.Threading.CancellationToken token)
        {
            using var command = CreateCommand(sql);
            before?.Invoke(command.Parameters);
            return (await ReadScalarAsync<T>(command, token))!;
        }
        public async Task<int> ExecuteAsync(string sql, System.Action<SqliteParameterCollection>? before, System.Threading.CancellationToken token)
        {
            using var command = CreateCommand(sql);
            before?.Invoke(command.Parameters);
            return await command.ExecuteNonQueryAsync(token);
        }
        public void Execute(string sql, System.Action<System.Data.Common.DbDataReader>? reading) => Execute(sql, null, reading);
        public async Task ExecuteAsync(string sql, System.Action<System.Data.Common.DbDataReader>? reading, System.Threading.CancellationToken token) => await ExecuteAsync(sql, null, reading, token);
        /// <summary>
        /// With no reading callback the statement runs as a non-query. Otherwise reading is called
        /// once per row, in order, until the reader is exhausted.
        /// </summary>
        public async Task ExecuteAsync(string sql, System.Action<SqliteParameterCollection>? before, System.Action<System.Data.Common.DbDataReader>? reading, System.Threading.CancellationToken token)
        {
            using var command = CreateCommand(sql);
            before?.Invoke(command.Parameters);
            if (reading is null)
            {
                await command.ExecuteNonQueryAsync(token);
            }
            else
            {
                using var reader = await command.ExecuteReaderAsync(token);
                while (await reader.ReadAsync(token))
                {
                    reading(reader);
                }
            }
        }
        public async Task<IReadOnlyCollection<T>> ReadAsync<T>(string sql, System.Action<SqliteParameterCollection>? before, System.Func<System.Data.Common.DbDataReader, T> reading, System.Threading.CancellationToken token)
        {
            using var command = CreateCommand(sql);
            before?.Invoke(command.Parameters);
            return await ReadAsync(command, reading, token);
        }
        public async Task ReadAsync(string sql, System.Action<SqliteParameterCollection>? before, IRowReader reader, System.Threading.CancellationToken token)
        {
            using var command = CreateCommand(sql);
            before?.Invoke(command.Parameters);
            await ReadAsync(command, reader);
        }
        public async Task ReadAsync(string sql, System.Action<SqliteParameterCollection>? before, IDataRowHandler handler, System.Threading.CancellationToken token)
        {
            using var command = CreateCommand(sql);
            before?.Invoke(command.Parameters);
            await ReadAsync(command, handler, token);
        }
        public async Task<IRowIterator> ReadRowIteratorAsync(string sql, System.Action<SqliteParameterCollection>? before, System.Threading.CancellationToken token)
        {
            // Neither the command nor the reader is disposed here (disposing the command would close
            // its reader); the returned iterator owns the reader and must be disposed by the caller.
            var command = CreateCommand(sql);
            before?.Invoke(command.Parameters);
            return await ReadRowIteratorAsync(command);
        }
        public async Task<T> ReadFirstAsync<T>(string sql, System.Action<SqliteParameterCollection>? before, System.Func<System.Data.Common.DbDataReader, T> reading, System.Threading.CancellationToken token)
        {
            using var command = CreateCommand(sql);
            before?.Invoke(command.Parameters);
            return (await ReadFirstAsync(command, reading, token))!;
        }
        public async Task ReadWhileAsync(string sql, System.Action<SqliteParameterCollection>? before, System.Func<System.Data.Common.DbDataReader, bool> reading, System.Threading.CancellationToken token)
        {
            using var command = CreateCommand(sql);
            before?.Invoke(command.Parameters);
            await ReadWhileAsync(command, reading, token);
        }
        public int Execute(string sql, System.Action<SqliteParameterCollection>? before = null)
        {
            using var command = CreateCommand(sql);
            before?.Invoke(command.Parameters);
            return command.ExecuteNonQuery();
        }
        /// <summary>
        /// Splits the same way as the async overload: a non-query without a callback, otherwise the
        /// base Read walks the rows.
        /// </summary>
        public void Execute(string sql, System.Action<SqliteParameterCollection>? before, System.Action<System.Data.Common.DbDataReader>? reading)
        {
            using var command = CreateCommand(sql);
            before?.Invoke(command.Parameters);
            if (reading is null)
            {
                command.ExecuteNonQuery();
            }
            else
            {
                Read(command, reading);
            }
        }
        public IReadOnlyCollection<T> Read<T>(string sql, System.Action<SqliteParameterCollection>? before, System.Func<System.Data.Common.DbDataReader, T> reading)
        {
            using var command = CreateCommand(sql);
            before?.Invoke(command.Parameters);
            return Read(command, reading);
        }
        public void Read(string sql, System.Action<SqliteParameterCollection>? before, IRowReader reader)
        {
            using var command = CreateCommand(sql);
            before?.Invoke(command.Parameters);
            Read(command, reader);
        }
        public void Read(string sql, System.Action<SqliteParameterCollection>? before, IDataRowHandler handler)
        {
            using var command = CreateCommand(sql);
            before?.Invoke(command.Parameters);
            Read(command, handler);
        }
        public IRowIterator ReadRowIterator(string sql, System.Action<SqliteParameterCollection>? before)
        {
            // As in ReadRowIteratorAsync, the returned iterator owns the reader.
            var command = CreateCommand(sql);
            before?.Invoke(command.Parameters);
            return ReadRowIterator(command);
        }
        public T ReadFirst<T>(string sql, System.Action<SqliteParameterCollection>? before, System.Func<System.Data.Common.DbDataReader, T> reading)
        {
            using var command = CreateCommand(sql);
            before?.Invoke(command.Parameters);
            return ReadFirst(command, reading)!;
        }
        public T ReadScalar<T>(string sql, System.Action<SqliteParameterCollection>? before)
        {
            using var command = CreateCommand(sql);
            before?.Invoke(command.Parameters);
            return ReadScalar<T>(command)!;
        }
        public void ReadWhile(string sql, System.Action<SqliteParameterCollection>? before, System.Func<System.Data.Common.DbDataReader, bool> reading)
        {
            using var command = CreateCommand(sql);
            before?.Invoke(command.Parameters);
            ReadWhile(command, reading);
        }

        /// <summary>
        /// Needs a fullpath option naming the target file. Without one, an ArgumentException is
        /// thrown before anything changes.
        /// </summary>
        public void Backup(System.Collections.Specialized.NameValueCollection options)
        {
            if (TryGetFullPath(options, out var fullPath))
            {
                // An existing target is deleted so the copy starts from an empty file; otherwise
                // the target's missing folder is created.
                if (File.Exists(fullPath))
                {
                    File.Delete(fullPath);
                }
                else
                {
                    var folder = Path.GetDirectoryName(fullPath);
                    if (!Directory.Exists(folder))
                    {
                        Directory.CreateDirectory(folder);
                    }
                }
                // The target gets a builder under the same provider, opened writable so its file
                // can be created.
                var provider = _SessionBuilder.Provider as SQLiteSessionBuilderProvider;
                // The target opens writable, which creates the file; the transaction its constructor
                // begins is ended, since SQLite refuses to back up into a database in use.
                var builder = new SQLiteSessionBuilder(provider, new SQLiteSessionOptions(fullPath, false));
                using var backupSession = new SQLiteSession(builder);
                backupSession._Transaction?.Rollback();
                backupSession._Transaction = null;
                // SQLite refuses to back up from a connection inside a write transaction, so, as in
                // Purge, pending changes are rolled back and the session is left without one.
                _Transaction?.Rollback();
                _Transaction = null;
                // Copies this connection's main schema into the target's main schema. The target
                // session is disposed when the method ends. This session keeps no transaction
                // afterwards, so later writes commit at once.
                _Connection.BackupDatabase(backupSession._Connection, "main", "main");
            }
            else
            {
                throw new ArgumentException("未设置备份文件名", nameof(fullPath));
            }
        }
        public Task BackupAsync(System.Collections.Specialized.NameValueCollection options, System.Threading.CancellationToken token) => throw new NotSupportedException();
        public IDbSQLSession ChangeDatabase(string database) => throw new NotSupportedException();
        /// <summary>
        /// Commits pending writes, then opens a fresh transaction so the session keeps batching.
        /// With no transaction open, as in a read-only session or after Backup or Purge, only the
        /// parameter counter is reset.
        /// </summary>
        public void Commit()
        {
            if (_Transaction is not null)
            {
                _Transaction.Commit();
                _Transaction.Dispose();
                _Transaction = _Connection.BeginTransaction();
            }
            _ParaIndex = 0;
        }
        /// <summary>
        /// Unlike Commit, this begins a new transaction even when none was open, so after Backup or
        /// Purge, or in a read-only session, it puts the session back into a transaction.
        /// </summary>
        public async Task CommitAsync(System.Threading.CancellationToken token)
        {
            if (_Connection is not null)
            {
                if (_Transaction is not null)
                {
                    await _Transaction.CommitAsync(token);
                }
                _Transaction = await _Connection.BeginTransactionAsync(token) as SqliteTransaction;
                _ParaIndex = 0;
            }
        }
        public IReplicator CreateReplicator(string table, params string[] columns) => throw new NotSupportedException();
        public IDataMerger CreateMerger(string table, string? updateTimestampColumnName = null) => throw new NotSupportedException();
        /// <summary>
        /// The transaction is disposed first, and disposing an uncompleted SqliteTransaction rolls
        /// it back, so writes since the last Commit are lost.
        /// </summary>
        public void Dispose()
        {
            _Transaction?.Dispose();
            _Connection?.Dispose();
        }
        /// <summary>
        /// sqlite_sequence holds rows only for AUTOINCREMENT tables, here matched by name
        /// regardless of case. A table without a row yields null; otherwise the result is the
        /// largest rowid it has used, as a long.
        /// </summary>
        public long? GetLastRowId(string table)
        {
            using var command = CreateCommand("SELECT [seq] FROM sqlite_sequence WHERE LOWER(name)=LOWER(@tableName)");
            command.Parameters.Add("@tableName", SqliteType.Text).Value = table;
            return (long?)command.ExecuteScalar();
        }
        public void InsertBulkBy(string tableName, System.Data.DataRow[] rows, int offset, int length, Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after) => throw new NotSupportedException();
        public Task InsertBulkByAsync(string tableName, System.Data.DataRow[] rows, int offset, int length, Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after, System.Threading.CancellationToken token) => throw new NotSupportedException();
        public IExecutor NewExecutor(string command) => new SQLiteExecutor(this, command);
        /// <summary>
        /// SQLite cannot VACUUM inside a transaction, so pending writes are rolled back first and
        /// the session goes on without one, as after Backup.
        /// </summary>
        public void Purge()
        {
            _Transaction?.Rollback();
            _Transaction = null;
            using var command = CreateCommand("VACUUM");
            command.ExecuteNonQuery();
        }
        public async Task PurgeAsync(System.Threading.CancellationToken token)
        {
            _Transaction?.Rollback();
            _Transaction = null;
            using var command = CreateCommand("VACUUM");
            await command.ExecuteNonQueryAsync(token);
        }
        public void Restore(System.Collections.Specialized.NameValueCollection options) => throw new NotSupportedException();
        public Task RestoreAsync(System.Collections.Specialized.NameValueCollection options, System.Threading.CancellationToken token) => throw new NotSupportedException();
        /// <summary>
        /// Discards pending writes and at once begins a new transaction, which keeps a writable
        /// session inside one. With none open, only the counter resets.
        /// </summary>
        public void Rollback()
        {
            if (_Transaction is not null)
            {
                _Transaction.Rollback();
                _Transaction.Dispose();
                _Transaction = _Connection.BeginTransaction();
            }
            _ParaIndex = 0;
        }
        /// <summary>
        /// Like CommitAsync, this begins a transaction even when none was open.
        /// </summary>
        public async Task RollbackAsync(System.Threading.CancellationToken token)
        {
            if (_Connection is not null)
            {
                if (_Transaction is not null)
                {
                    await _Transaction.RollbackAsync(token);
                }
                _Transaction = await _Connection.BeginTransactionAsync(token) as SqliteTransaction;
                _ParaIndex = 0;
            }
        }
    }
}
