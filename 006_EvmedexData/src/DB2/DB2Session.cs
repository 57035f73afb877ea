/*
 * Runs SQL against a DB2 database through one lazily opened connection and, once connected, one
 * transaction that is kept open. Every query and command goes through CreateCommand, which calls
 * EnsureConnect to open the connection and begin a transaction on first use, then enlists the
 * command in that transaction, so writes become durable only when Commit is called. Commit and
 * Rollback end the current transaction and immediately begin a new one, and together with
 * EnsureConnect they reset the parameter-name counter. Read and execute overloads hand the reading
 * to SQLSessionBase and rethrow failures through e.Throw with the SQL and parameters, while bulk
 * inserts use DB2BulkCopy.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using IBM.Data.Db2;


namespace Evmedex.Data.DB2 {

    internal sealed partial class DB2Session : SQLSessionBase, IDbSQLSession {

        /// <summary>
        /// The driver connection, created closed in the constructor and opened on first use by
        /// EnsureConnect; Dispose closes it and sets it to null.
        /// </summary>
        private DB2Connection _Connection;

        /// <summary>
        /// The transaction every command is enlisted in; it is replaced by a fresh one after each
        /// Commit or Rollback, so once connected there is always one in progress.
        /// </summary>
        private DB2Transaction _Transaction;

        /// <summary>
        /// Counter behind NextParaName; set back to 0 whenever a new transaction starts.
        /// </summary>
        private int _ParaIndex;

        /// <summary>
        /// Only creates the connection object; nothing is sent to the server until EnsureConnect
        /// runs.
        /// </summary>
        public DB2Session(DB2SQLSessionBuilder sessionBuilder, string connectionString) {
            Builder = sessionBuilder;
            _Connection = new DB2Connection(connectionString);
        }

        public bool Available => _Connection.IsOpen;

        public string DatabaseName => _Connection.Database;

        public string NextParaName => $"@p{_ParaIndex++}";

        public IDbSQLSessionBuilder Builder { get; }

        /// <summary>
        /// Field metadata is taken from the provider behind the builder rather than held by the
        /// session.
        /// </summary>
        protected override IFieldInfoRegistry FieldInfoRegistry => Builder.Provider.FieldInfoRegistry;

        /// <summary>
        /// Opens the connection only if it is not already open, and at that point begins the
        /// transaction all later commands join and restarts parameter numbering; an already open
        /// connection is left as is.
        /// </summary>
        private void EnsureConnect() {
            if(_Connection.State != ConnectionState.Open) {
                _Connection.Open();
                _Transaction = _Connection.BeginTransaction();
                _ParaIndex = 0;
            }
        }

        /// <summary>
        /// Every query path funnels through here, so every command runs inside _Transaction; a
        /// CommandTimeout of 0 means no time limit in ADO.NET, and a null or empty parameter array
        /// adds no parameters.
        /// </summary>
        private DB2Command CreateCommand(string sql, params DB2Parameter[] parameters) {
            EnsureConnect();
            var cmd = _Connection.CreateCommand();
            cmd.Transaction = _Transaction;
            cmd.CommandText = sql;
            cmd.CommandTimeout = 0;
            if(parameters != null && parameters.Length > 0) {
                cmd.Parameters.AddRange(parameters);
            }
            return cmd;
        }

        /// <inheritdoc/>
        public void Read(string sql, Action<DbDataReader> action, params DB2Parameter[] parameters) {
            // Each overload below builds the command, lets SQLSessionBase read it, and on any
            // failure throws the exception that e.Throw returns for this SQL and parameter set;
            // the async ones do the same after awaiting.
            try {
                base.Read(CreateCommand(sql, parameters), action);
            }
            catch(Exception e) { throw e.Throw(sql, parameters); }
        }
        /// <inheritdoc/>
        public async Task ReadAsync(string sql, Action<DbDataReader> action, CancellationToken token, params DB2Parameter[] parameters) {
            try {
                await base.ReadAsync(CreateCommand(sql, parameters), action, token);
            }
            catch(Exception e) { throw e.Throw(sql, parameters); }
        }

        /// <inheritdoc/>
        public IReadOnlyCollection<T> Read<T>(string sql, Func<DbDataReader, T> handler, params DB2Parameter[] parameters) {
            try {
                return base.Read(CreateCommand(sql, parameters), handler);
            }
            catch(Exception e) { throw e.Throw(sql, parameters); }
        }
        /// <inheritdoc/>
        public async Task<IReadOnlyCollection<T>> ReadAsync<T>(string sql, Func<DbDataReader, T> handler, CancellationToken token, params DB2Parameter[] parameters) {
            try {
                return await base.ReadAsync(CreateCommand(sql, parameters), handler, token);
            }
            catch(Exception e) { throw e.Throw(sql, parameters); }
        }

        /// <inheritdoc/>
        public void Read(string sql, IRowReader reader, params DB2Parameter[] parameters) {
            try {
                base.Read(CreateCommand(sql, parameters), reader);
            }
            catch(Exception e) { throw e.Throw(sql, parameters); }
        }
        /// <inheritdoc/>
        public async Task ReadAsync(string sql, IRowReader reader, CancellationToken token, params DB2Parameter[] parameters) {
            try {
                await base.ReadAsync(CreateCommand(sql, parameters), reader);
            }
            catch(Exception e) { throw e.Throw(sql, parameters); }
        }

        /// <inheritdoc/>
        public void Read(string sql, IDataRowHandler handler, params DB2Parameter[] parameters) {
            try {
                base.Read(CreateCommand(sql, parameters), handler);
            }
            catch(Exception e) { throw e.Throw(sql, parameters); }
        }
        /// <inheritdoc/>
        public async Task ReadAsync(string sql, IDataRowHandler handler, CancellationToken token, params DB2Parameter[] parameters) {
            try {
                await base.ReadAsync(CreateCommand(sql, parameters), handler, token);
            }
            catch(Exception e) { throw e.Throw(sql, parameters); }
        }

        /// <inheritdoc/>
        public IRowIterator ReadRowIterator(string sql, params DB2Parameter[] parameters) {
            try {
                return base.ReadRowIterator(CreateCommand(sql, parameters));
            }
            catch(Exception e) { throw e.Throw(sql, parameters); }
        }
        /// <inheritdoc/>
        public async Task<IRowIterator> ReadRowIteratorAsync(string sql, CancellationToken token, params DB2Parameter[] parameters) {
            try {
                return await base.ReadRowIteratorAsync(CreateCommand(sql, parameters));
            }
            catch(Exception e) { throw e.Throw(sql, parameters); }
        }

        /// <inheritdoc/>
        public T ReadFirst<T>(string sql, Func<DbDataReader, T> handler, params DB2Parameter[] parameters) {
            try {
                return base.ReadFirst(CreateCommand(sql, parameters), handler);
            }
            catch(Exception e) { throw e.Throw(sql, parameters); }
        }
        /// <inheritdoc/>
        public async Task<T> ReadFirstAsync<T>(string sql, Func<DbDataReader, T> handler, CancellationToken token, params DB2Parameter[] parameters) {
            try {
                return await base.ReadFirstAsync(CreateCommand(sql, parameters), handler, token);
            }
            catch(Exception e) { throw e.Throw(sql, parameters); }
        }

        /// <inheritdoc/>
        public void ReadWhile(string sql, Func<DbDataReader, bool> action, params DB2Parameter[] parameters) {
            try {
                base.ReadWhile(CreateCommand(sql, parameters), action);
            }
            catch(Exception e) { throw e.Throw(sql, parameters); }
        }
        /// <inheritdoc/>
        public async Task ReadWhileAsync(string sql, Func<DbDataReader, bool> action, CancellationToken token, params DB2Parameter[] parameters) {
            try {
                await base.ReadWhileAsync(CreateCommand(sql, parameters), action, token);
            }
            catch(Exception e) { throw e.Throw(sql, parameters); }
        }

        /// <inheritdoc/>
        public int Execute(string sql, params DB2Parameter[] parameters) {
            try {
                // Returns the affected row count reported by ExecuteNonQuery; the change stays
                // inside the open transaction until Commit.
                return CreateCommand(sql, parameters).ExecuteNonQuery();
            }
            catch(Exception e) { throw e.Throw(sql, parameters); }
        }
        /// <inheritdoc/>
        public async Task<int> ExecuteAsync(string sql, CancellationToken token, params DB2Parameter[] parameters) {
            try {
                return await CreateCommand(sql, parameters).ExecuteNonQueryAsync(token);
            }
            catch(Exception e) { throw e.Throw(sql, parameters); }
        }

        /// <inheritdoc/>
        public T ExecuteScalar<T>(string sql, params DB2Parameter[] parameters) {
            try {
                return base.ReadScalar<T>(CreateCommand(sql, parameters));
            }
            catch(Exception e) { throw e.Throw(sql, parameters); }
        }
        /// <inheritdoc/>
        public async Task<T> ExecuteScalarAsync<T>(string sql, CancellationToken token, params DB2Parameter[] parameters) {
            try {
                return await base.ReadScalarAsync<T>(CreateCommand(sql, parameters), token);
            }
            catch(Exception e) { throw e.Throw(sql, parameters); }
        }

        /// <summary>
        /// These operations are not available for DB2; because the async forms are not async
        /// methods, they throw at the call instead of returning a faulted task.
        /// </summary>
        public void Backup(NameValueCollection options) => throw new NotSupportedException();
        public Task BackupAsync(NameValueCollection options, CancellationToken token) => throw new NotSupportedException();

        public IDbSQLSession ChangeDatabase(string database) {
            // A separate session with its own connection is built from this connection's string,
            // so this session, its connection and its transaction stay unchanged; the cast
            // succeeds because Builder is the DB2SQLSessionBuilder passed to the constructor.
            var session = new DB2Session(Builder as DB2SQLSessionBuilder, _Connection.ConnectionString);
            // Connecting first means the new session's transaction begins before the database is
            // switched.
            session.EnsureConnect();
            session._Connection.ChangeDatabase(database);
            return session;
        }

        /// <summary>
        /// Does nothing when the connection was never opened or has been closed; otherwise commits
        /// and begins the next transaction so later commands still have one to join.
        /// </summary>
        public void Commit() {
            if(_Connection != null && _Connection.State == ConnectionState.Open) {
                _Transaction?.Commit();
                _Transaction = _Connection.BeginTransaction();
                _ParaIndex = 0;
            }
        }
        public async Task CommitAsync(CancellationToken token) {
            if(_Connection != null && _Connection.State == ConnectionState.Open) {
                if(_Transaction != null) {
                    await _Transaction.CommitAsync(token);
                }
                var trans = await _Connection.BeginTransactionAsync(token);
                // BeginTransactionAsync returns the base DbTransaction type, so it is cast back to
                // the driver type kept in _Transaction.
                _Transaction = trans as DB2Transaction;
                _ParaIndex = 0;
            }
        }

        /// <summary>
        /// Merging and replication are not offered by this session and throw at the call.
        /// </summary>
        public IDataMerger CreateMerger(string table, string updateTimestampColumnName = null) => throw new NotSupportedException();
        public IReplicator CreateReplicator(string table, params string[] columns) => throw new NotSupportedException();

        /// <summary>
        /// Closes without calling Commit first; calling Dispose twice is harmless because of the
        /// null check.
        /// </summary>
        public void Dispose() {
            if(_Connection != null) {
                _Connection.Close();
                _Connection = null;
            }
        }

        /// <inheritdoc/>
        public void InsertBulkBy(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool> before, Func<ISQLSession, bool> after) {
            // Connecting before the callbacks means commands they run through this session join
            // the same open transaction.
            EnsureConnect();
            try {
                // Set when either callback asks for a commit: before's result is kept and after's
                // result is OR-ed in, so false from after cannot cancel a commit requested by
                // before.
                var commit = false;
                if(before != null) {
                    commit = before(this);
                }

                // Skip and Take clamp the slice, so an out-of-range request writes fewer rows
                // instead of failing: with 10 rows, offset 8 and length 5, only rows 8 and 9 are
                // written; an empty array skips the bulk copy but still runs the callbacks.
                if(rows.Length > 0) {
                    // The bulk copy is opened with a table lock and disposed at the end of this
                    // block.
                    using var bulk = new DB2BulkCopy(_Connection, DB2BulkCopyOptions.TableLock) { DestinationTableName = tableName };
                    bulk.WriteToServer(rows.Skip(offset).Take(length).ToArray());
                }

                if(after != null) {
                    commit |= after(this);
                }

                if(commit) {
                    Commit();
                }
            }
            catch {
                // Any failure, including one thrown by a callback, rolls back the open transaction
                // and starts a new one before the original exception is rethrown unchanged.
                Rollback();
                throw;
            }
        }
        /// <inheritdoc/>
        public async Task InsertBulkByAsync(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool> before, Func<ISQLSession, bool> after, CancellationToken token) {
            EnsureConnect();
            try {
                var commit = false;
                if(before != null) {
                    commit = before(this);
                }

                // A cancellation requested by this point skips only the write; the after callback
                // and any requested commit still run, and CommitAsync receives the token.
                if(rows.Length > 0 && !token.IsCancellationRequested) {
                    using var bulk = new DB2BulkCopy(_Connection, DB2BulkCopyOptions.TableLock) { DestinationTableName = tableName };
                    bulk.WriteToServer(rows.Skip(offset).Take(length).ToArray());
                }

                if(after != null) {
                    commit |= after(this);
                }

                if(commit) {
                    await CommitAsync(token);
                }
            }
            catch {
                await RollbackAsync(token);
                throw;
            }
        }

        /// <summary>
        /// Returns a DB2Executor tied to this session and the given command text.
        /// </summary>
        public IExecutor NewExecutor(string command) => new DB2Executor(this, command);

        public void Purge() => throw new NotSupportedException();
        public Task PurgeAsync(CancellationToken token) => throw new NotSupportedException();

        public void Restore(NameValueCollection options) => throw new NotSupportedException();
        public Task RestoreAsync(NameValueCollection options, CancellationToken token) => throw new NotSupportedException();

        /// <summary>
        /// Discards everything since the last commit or rollback, begins a new transaction with
        /// IsolationLevel.Unspecified and restarts parameter numbering; a connection that is not
        /// open makes it a no-op.
        /// </summary>
        public void Rollback() {
            if(_Connection.State != ConnectionState.Open) return;
            _Transaction?.Rollback();
            _Transaction = _Connection.BeginTransaction(IsolationLevel.Unspecified);
            _ParaIndex = 0;
        }
        /// <summary>
        /// Same steps as Rollback, awaited, with the new transaction cast back from DbTransaction
        /// to the driver type.
        /// </summary>
        public async Task RollbackAsync(CancellationToken token) {
            if(_Connection != null && _Connection.State == ConnectionState.Open) {
                if(_Transaction != null) {
                    await _Transaction.RollbackAsync(token);
                }
                var trans = await _Connection.BeginTransactionAsync(IsolationLevel.Unspecified, token);
                _Transaction = trans as DB2Transaction;
                _ParaIndex = 0;
            }
        }

    }

}
