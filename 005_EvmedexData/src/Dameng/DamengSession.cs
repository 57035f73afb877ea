/*
 * Runs SQL against a Dameng database over one lazily opened connection that carries an open
 * transaction. Every read or execute call goes through CreateCommand, which calls EnsureConnect
 * and binds the command to the current transaction. Any failure is rethrown as whatever
 * e.Throw(sql, parameters) returns. Commit and Rollback end the current transaction, begin the
 * next one at once, and reset the counter behind NextParaName. Bulk insert runs its hooks and its
 * copy inside that same transaction. Backup, restore, purge, merging, replication and database
 * switching throw NotSupportedException.
 */
using Evmedex.Collections;
using Evmedex.Data;
using Evmedex.Data.Modelling;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;

namespace Evmedex.Data.Dameng
{
    internal sealed class DamengSession : SQLSessionBase, IDbSQLSession
    {
        private readonly DamengSessionBuilder _SessionBuilder;
        /// <summary>
        /// Null until the first command and again after Dispose; EnsureConnect recreates it on
        /// demand.
        /// </summary>
        private Dm.DmConnection? _Connection;
        /// <summary>
        /// Replaced after every commit or rollback, so later commands join the new transaction.
        /// </summary>
        private Dm.DmTransaction? _Transaction;
        /// <summary>
        /// Source of parameter names; it goes back to 0 whenever the connection opens or a
        /// transaction ends.
        /// </summary>
        private int    _ParaIndex;

        public DamengSession(DamengSessionBuilder sessionBuilder)
        {
            _SessionBuilder = sessionBuilder;
        }

        private void EnsureConnect()
        {
            if (_Connection is null)
            {
                _Connection = new(_SessionBuilder.ConnectionString);
            }

            if (_Connection.State != ConnectionState.Open)
            {
                _Connection.Open();
                _Transaction = _Connection.BeginTransaction(IsolationLevel.Unspecified, false);
                _ParaIndex = 0;
            }
        }

        private Dm.DmCommand CreateCommand(string sql, params Dm.DmParameter[] parameters)
        {
            EnsureConnect();

            // The command is tied to the current transaction, so its changes are not committed
            // until Commit runs.
            var command = _Connection.CreateCommand(sql);
            command.Transaction = _Transaction;
            // In ADO.NET a timeout of 0 means the command waits without limit.
            command.CommandTimeout = 0;

            // A null or empty parameter array adds nothing.
            if (parameters is not null && parameters.Length > 0)
            {
                command.Parameters.AddRange(parameters);
            }

            return command;
        }

        /// <summary>
        /// False before the first command and after Dispose, because the connection is null then.
        /// </summary>
        public bool Available => _Connection?.State == ConnectionState.Open;
        /// <summary>
        /// Null until a command or DatabaseName has opened the connection.
        /// </summary>
        public Dm.DmConnection? Connecton => _Connection;
        /// <summary>
        /// Connects first, so a fresh session names its database too.
        /// </summary>
        public string? DatabaseName
        {
            get
            {
                EnsureConnect();
                return _Connection?.Database;
            }
        }
        protected override IFieldInfoRegistry FieldInfoRegistry => _SessionBuilder.Provider.FieldInfoRegistry;
        public string NextParaName => $"@p{_ParaIndex++}";
        public IDbSQLSessionBuilder Builder => _SessionBuilder;


        /// <summary>
        /// Like every wrapper below, builds its command through CreateCommand, so the first call
        /// connects and all calls run in the current transaction. Any failure, including one while
        /// connecting, is replaced by the exception e.Throw(sql, parameters) returns.
        /// </summary>
        internal void Read(string sql, Action<DbDataReader> action, params Dm.DmParameter[] parameters)
        {
            try
            {
                base.Read(CreateCommand(sql, parameters), action);
            }
            catch (Exception e)
            {
                throw e.Throw(sql, parameters);
            }
        }


        /// <summary>
        /// Reads rows itself instead of through the base class: the action runs once per row, and
        /// the token can cancel both the query and each row fetch. Connecting inside CreateCommand
        /// is still synchronous.
        /// </summary>
        internal async Task ReadAsync(string sql, Action<DbDataReader> action, CancellationToken token, params Dm.DmParameter[] parameters)
        {
            try
            {
                using var reader = await CreateCommand(sql, parameters).ExecuteReaderAsync(token);

                while (await reader.ReadAsync(token))
                {
                    action.Invoke(reader);
                }
            }
            catch (Exception e)
            {
                throw e.Throw(sql, parameters);
            }
        }


        /// <summary>
        /// Maps each row through the handler into a list in row order. A query with no rows gives
        /// an empty list, and the reader is disposed before the list is returned.
        /// </summary>
        internal IReadOnlyCollection<T> Read<T>(string sql, Func<DbDataReader, T> handler, params Dm.DmParameter[] parameters)
        {
            try
            {
                var result = new List<T>();

                using (var reader = CreateCommand(sql, parameters).ExecuteReader())
                {
                    while (reader.Read())
                    {
                        result.Add(handler.Invoke(reader));
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                throw e.Throw(sql, parameters);
            }
        }


        /// <summary>
        /// Same as Read&lt;T&gt;, but it awaits execution and each row fetch and honours the token.
        /// </summary>
        internal async Task<IReadOnlyCollection<T>> ReadAsync<T>(string sql, Func<DbDataReader, T> handler, CancellationToken token, params Dm.DmParameter[] parameters)
        {
            try
            {
                var result = new List<T>();

                using (var reader = await CreateCommand(sql, parameters).ExecuteReaderAsync(token))
                {
                    while (await reader.ReadAsync(token))
                    {
                        result.Add(handler.Invoke(reader));
                    }
                }

                return result;
            }
            catch (Exception e)
            {
                throw e.Throw(sql, parameters);
            }
        }


        internal void Read(string sql, IRowReader reader, params Dm.DmParameter[] parameters)
        {
            try
            {
                base.Read(CreateCommand(sql, parameters), reader);
            }
            catch (Exception e)
            {
                throw e.Throw(sql, parameters);
            }
        }


        internal async Task ReadAsync(string sql, IRowReader reader, CancellationToken token, params Dm.DmParameter[] parameters)
        {
            try
            {
                await base.ReadAsync(CreateCommand(sql, parameters), reader);
            }
            catch (Exception e)
            {
                throw e.Throw(sql, parameters);
            }
        }


        internal void Read(string sql, IDataRowHandler handler, params Dm.DmParameter[] parameters)
        {
            try
            {
                base.Read(CreateCommand(sql, parameters), handler);
            }
            catch (Exception e)
            {
                throw e.Throw(sql, parameters);
            }
        }


        internal IRowIterator ReadRowIterator(string sql, params Dm.DmParameter[] parameters)
        {
            try
            {
                return base.ReadRowIterator(CreateCommand(sql, parameters));
            }
            catch (Exception e)
            {
                throw e.Throw(sql, parameters);
            }
        }


        internal async Task ReadAsync(string sql, IDataRowHandler handler, CancellationToken token, params Dm.DmParameter[] parameters)
        {
            try
            {
                await base.ReadAsync(CreateCommand(sql, parameters), handler, token);
            }
            catch (Exception e)
            {
                throw e.Throw(sql, parameters);
            }
        }


        internal async Task<IRowIterator> ReadRowIteratorAsync(string sql, CancellationToken token, params Dm.DmParameter[] parameters)
        {
            try
            {
                return await base.ReadRowIteratorAsync(CreateCommand(sql, parameters));
            }
            catch (Exception e)
            {
                throw e.Throw(sql, parameters);
            }
        }


        internal T? ReadFirst<T>(string sql, Func<DbDataReader?, T?> handler, params Dm.DmParameter[] parameters)
        {
            try
            {
                return base.ReadFirst(CreateCommand(sql, parameters), handler);
            }
            catch (Exception e)
            {
                throw e.Throw(sql, parameters);
            }
        }


        internal async Task<T?> ReadFirstAsync<T>(string sql, Func<DbDataReader?, T?> handler, CancellationToken token, params Dm.DmParameter[] parameters)
        {
            try
            {
                return await base.ReadFirstAsync(CreateCommand(sql, parameters), handler, token);
            }
            catch (Exception e)
            {
                throw e.Throw(sql, parameters);
            }
        }


        internal void ReadWhile(string sql, Func<DbDataReader, bool> action, params Dm.DmParameter[] parameters)
        {
            try
            {
                base.ReadWhile(CreateCommand(sql, parameters), action);
            }
            catch (Exception e)
            {
                throw e.Throw(sql, parameters);
            }
        }


        internal async Task ReadWhileAsync(string sql, Func<DbDataReader, bool> action, CancellationToken token, params Dm.DmParameter[] parameters)
        {
            try
            {
                await base.ReadWhileAsync(CreateCommand(sql, parameters), action, token);
            }
            catch (Exception e)
            {
                throw e.Throw(sql, parameters);
            }
        }


        /// <summary>
        /// Returns the count that ExecuteNonQuery reports. The change stays in the open transaction
        /// until Commit.
        /// </summary>
        internal int Execute(string sql, params Dm.DmParameter[] parameters)
        {
            try
            {
                return CreateCommand(sql, parameters).ExecuteNonQuery();
            }
            catch (Exception e)
            {
                throw e.Throw(sql, parameters);
            }
        }


        internal async Task<int> ExecuteAsync(string sql, CancellationToken token, params Dm.DmParameter[] parameters)
        {
            try
            {
                return await CreateCommand(sql, parameters).ExecuteNonQueryAsync(token);
            }
            catch (Exception e)
            {
                throw e.Throw(sql, parameters);
            }
        }


        /// <summary>
        /// Reads a single value through the base class's ReadScalar&lt;T&gt;.
        /// </summary>
        internal T? ExecuteScalar<T>(string sql, params Dm.DmParameter[] parameters)
        {
            try
            {
                return base.ReadScalar<T>(CreateCommand(sql, parameters));
            }
            catch (Exception e)
            {
                throw e.Throw(sql, parameters);
            }
        }


        internal async Task<T?> ExecuteScalarAsync<T>(string sql, CancellationToken token, params Dm.DmParameter[] parameters)
        {
            try
            {
                return await base.ReadScalarAsync<T>(CreateCommand(sql, parameters), token);
            }
            catch (Exception e)
            {
                throw e.Throw(sql, parameters);
            }
        }







        /// <summary>
        /// Backing up is not supported, and both forms throw NotSupportedException.
        /// </summary>
        public void Backup(NameValueCollection options) => throw new NotSupportedException();








        public Task BackupAsync(NameValueCollection options, CancellationToken token) => throw new NotSupportedException();








        /// <summary>
        /// Switching databases is not supported; a session stays on the database named in its
        /// connection string.
        /// </summary>
        public IDbSQLSession ChangeDatabase(string database) => throw new NotSupportedException();








        public void Commit()
        {
            if (_Connection is not null)
            {
                _Transaction?.Commit();
                _Transaction = _Connection.BeginTransaction(IsolationLevel.Unspecified, false);

                _ParaIndex = 0;
            }
        }








        /// <summary>
        /// Async form of Commit: it awaits the commit and the start of the next transaction, then
        /// resets the parameter counter.
        /// </summary>
        public async Task CommitAsync(CancellationToken token)
        {
            if (_Connection is not null)
            {
                if (_Transaction is not null)
                {
                    await _Transaction.CommitAsync(token);
                }

                _Transaction = await _Connection.BeginTransactionAsync(token) as Dm.DmTransaction;

                _ParaIndex = 0;
            }
        }








        /// <summary>
        /// Merging is not supported, whatever the table or timestamp column.
        /// </summary>
        public IDataMerger CreateMerger(string table, string? updateTimestampColumnName = null) => throw new NotSupportedException();








        /// <summary>
        /// Replication is not supported.
        /// </summary>
        public IReplicator CreateReplicator(string table, params string[] columns) => throw new NotSupportedException();








        /// <summary>
        /// Closes and drops the connection without committing the open transaction. A later command
        /// makes EnsureConnect open a fresh connection.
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
        /// Asks IDENT_CURRENT for the table's current identity value, doubling single quotes so a
        /// name like O'Hara becomes 'O''Hara' inside the literal. A null result goes through
        /// Convert.ToInt64(object) and comes back as 0, not null.
        /// </summary>
        public long? GetLastRowId(string table) => Convert.ToInt64(ExecuteScalar<decimal?>($"SELECT IDENT_CURRENT('{table?.Replace("'", "''")}')"));








        /// <summary>
        /// Runs in this order: connect, run before, bulk copy the slice of rows inside the
        /// session's transaction, run after, and commit only if either hook returned true. If
        /// neither did, the copied rows wait in the open transaction for a later Commit. Any
        /// exception rolls the whole transaction back and is rethrown.
        /// </summary>
        public void InsertBulkBy(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after)
        {
            EnsureConnect();

            try
            {
                var isChanged = false;

                if (before is not null)
                {
                    isChanged = before.Invoke(this);
                }

                // This check is on the whole array, not on the slice.
                if (rows.Length > 0)
                {
                    using (var bulk = new Dm.DmBulkCopy(_Connection, Dm.DmBulkCopyOptions.Default, _Transaction))
                    {
                        bulk.DestinationTableName = tableName;

                        // Skip and Take select rows from offset through offset+length-1 and stop
                        // at the end of the array. For example, 10 rows with offset 8 and length 5
                        // copy the last 2.
                        bulk.WriteToServer(rows.Skip(offset).Take(length).ToArray());
                    }
                }

                if (after is not null)
                {
                    isChanged |= after.Invoke(this);
                }

                if (isChanged)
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
        /// Follows the same order as InsertBulkBy. Only the commit is awaited; the bulk write and
        /// the rollback on failure run synchronously.
        /// </summary>
        public async Task InsertBulkByAsync(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after, CancellationToken token)
        {
            EnsureConnect();

            try
            {
                var isChanged = false;

                if (before is not null)
                {
                    isChanged = before.Invoke(this);
                }

                if (rows.Length > 0)
                {
                    using (var bulk = new Dm.DmBulkCopy(_Connection, Dm.DmBulkCopyOptions.Default, _Transaction))
                    {
                        bulk.DestinationTableName = tableName;

                        bulk.WriteToServer(rows.Skip(offset).Take(length).ToArray());
                    }
                }

                if (after is not null)
                {
                    isChanged |= after.Invoke(this);
                }

                if (isChanged)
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








        /// <summary>
        /// The executor receives this session and the command text.
        /// </summary>
        public IExecutor NewExecutor(string command) => new DamengExecutor(this, command);








        /// <summary>
        /// Purging is not supported in either form.
        /// </summary>
        public void Purge() => throw new NotSupportedException();








        public Task PurgeAsync(CancellationToken token) => throw new NotSupportedException();








        /// <summary>
        /// Restoring is not supported in either form.
        /// </summary>
        public void Restore(NameValueCollection options) => throw new NotSupportedException();








        public Task RestoreAsync(NameValueCollection options, CancellationToken token) => throw new NotSupportedException();








        public void Rollback()
        {
            if (_Connection is not null)
            {
                _Transaction?.Rollback();
                _Transaction = _Connection.BeginTransaction(IsolationLevel.Unspecified, false);

                _ParaIndex = 0;
            }
        }








        /// <summary>
        /// Async form of Rollback; it begins the next transaction with IsolationLevel.Unspecified
        /// passed explicitly.
        /// </summary>
        public async Task RollbackAsync(CancellationToken token)
        {
            if (_Connection is not null)
            {
                if (_Transaction is not null)
                {
                    await _Transaction.RollbackAsync(token);
                }

                _Transaction = await _Connection.BeginTransactionAsync(IsolationLevel.Unspecified, token) as Dm.DmTransaction;

                _ParaIndex = 0;
            }
        }
    }
}
