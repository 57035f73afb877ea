/*
 * Runs SQL against MySQL on one lazily opened connection that carries an open transaction whenever
 * it is connected. EnsureConnect opens the connection, begins a transaction and resets the
 * parameter counter. CreateCommand calls EnsureConnect and enlists every command in that
 * transaction, so later statements of the same session see its uncommitted work. Commit and
 * Rollback end the current transaction and immediately start the next one. The query methods
 * combine CreateCommand with inherited readers and rethrow failures through Throw with the SQL and
 * parameters. Bulk inserts go through a temporary CSV file and MySqlBulkLoader.
 */
using Evmedex.Data.Modelling;

using MySql.Data.MySqlClient;

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data.Common;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Data.MySQL
{
    internal sealed class MySQLSession : SQLSessionBase, IDbSQLSession
    {
        private readonly string _ConnectionString;
        private readonly MySQLSessionBuilder _SessionBuilder;
        /// <summary>
        /// Null until first use and again after Dispose; EnsureConnect recreates it from
        /// _ConnectionString.
        /// </summary>
        private MySqlConnection _Connection;
        /// <summary>
        /// Begun on every open, commit and rollback; CreateCommand attaches it to each command.
        /// </summary>
        private MySqlTransaction _Transaction;
        /// <summary>
        /// Counter behind NextParaName, reset to zero whenever a new transaction starts.
        /// </summary>
        private int _ParaIndex;
        /// <summary>
        /// Initializes a new instance of the <see cref="MySQLSession"/> class.
        /// </summary>
        /// <param name="sessionBuilder">The session builder.</param>
        /// <param name="connectionString">The connection string.</param>
        public MySQLSession(MySQLSessionBuilder sessionBuilder, string connectionString)
        {
            _SessionBuilder = sessionBuilder;
            _ConnectionString = connectionString;
        }
        /// <summary>
        /// Reports state without connecting, unlike DatabaseName, which opens the connection if
        /// needed.
        /// </summary>
        public bool Available => _Connection != null && _Connection.State == ConnectionState.Open;
        public string DatabaseName => EnsureConnect().Database;
        public string NextParaName => $"@p{_ParaIndex++}";
        public DbConnection Connection => _Connection;

        public IDbSQLSessionBuilder Builder => _SessionBuilder;

        /// <summary>
        /// Field metadata comes from the provider behind this session's builder, so every session
        /// built by that builder shares it.
        /// </summary>
        protected override IFieldInfoRegistry FieldInfoRegistry => _SessionBuilder.Provider.FieldInfoRegistry;
        private DbConnection EnsureConnect()
        {
            // A connection that exists but is not Open is reopened rather than replaced, and each
            // reopening begins a fresh transaction.
            if (_Connection == null)
                _Connection = new MySqlConnection(_ConnectionString);
            if (_Connection.State != ConnectionState.Open)
            {
                _Connection.Open();
                _Transaction = _Connection.BeginTransaction();
                _ParaIndex = 0;
            }
            return _Connection;
        }

        private MySqlCommand CreateCommand(string sql, params MySqlParameter[] parameters)
        {
            EnsureConnect();
            MySqlCommand command = _Connection.CreateCommand();
            command.Transaction = _Transaction;
            command.CommandText = sql;
            // Zero lifts the command timeout, so long statements are not cut off on the client
            // side.
            command.CommandTimeout = 0;
            // A null or empty parameter array adds nothing, so plain SQL text works as well.
            if (parameters != null && parameters.Length > 0)
                command.Parameters.AddRange(parameters);
            return command;
        }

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
            // The new session gets its own connection and transaction from the same connection
            // string. This session and its pending work are unaffected, and the returned session
            // has to be disposed separately.
            Evmedex.Data.MySQL.MySQLSession result = new MySQLSession(_SessionBuilder, _ConnectionString);
            // Connecting first is needed because ChangeDatabase acts on an open connection.
            result.EnsureConnect();
            result._Connection.ChangeDatabase(database);
            return result;
        }

        public void Commit()
        {
            // Before the first connect there is no transaction, so Commit does nothing.
            if (_Connection != null)
            {
                _Transaction?.Commit();
                // Starting the next transaction at once keeps an open session inside a transaction
                // at all times.
                _Transaction = _Connection.BeginTransaction();
                _ParaIndex = 0;
            }
        }

        public async Task CommitAsync(CancellationToken token)
        {
            if (_Connection != null)
            {
                if (_Transaction != null)
                    await _Transaction.CommitAsync(token);
                _Transaction = await _Connection.BeginTransactionAsync(token);
                _ParaIndex = 0;
            }
        }

        public IReplicator CreateReplicator(string table, params string[]? columns)
        {
            // Connects first so the replicator starts with an open connection and a transaction.
            EnsureConnect();
            return new MySQLReplicator(this, table, columns);
        }

        public IDataMerger CreateMerger(string table, string? updateTimestampColumnName = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Only closes the connection; the next call that needs it creates a new connection and
        /// begins a new transaction.
        /// </summary>
        public void Dispose()
        {
            if (_Connection != null)
            {
                _Connection.Close();
                _Connection = null;
            }
        }

        public int Execute(string sql, params MySqlParameter[] parameters)
        {
            try
            {
                // ExecuteNonQuery returns the number of rows affected.
                return CreateCommand(sql, parameters).ExecuteNonQuery();
            }
            catch (Exception exception)
            {
                // The exception thrown is the one Throw builds from the failure, the SQL text and
                // the parameters.
                throw exception.Throw(sql, parameters);
            }

        }

        public async Task<int> ExecuteAsync(string sql, CancellationToken token, params MySqlParameter[] parameters)
        {
            try
            {
                return await CreateCommand(sql, parameters).ExecuteNonQueryAsync(token);
            }
            catch (Exception exception)
            {
                throw exception.Throw(sql, parameters);
            }

        }

        public T ExecuteScalar<T>(string sql, params MySqlParameter[] parameters)
        {
            try
            {
                // ReadScalar is the inherited conversion of the command's single result to T.
                return ReadScalar<T>(CreateCommand(sql, parameters));
            }
            catch (Exception exception)
            {
                throw exception.Throw(sql, parameters);
            }
        }

        public async Task<T> ExecuteScalarAsync<T>(string sql, CancellationToken token, params MySqlParameter[] parameters)
        {
            try
            {
                return await ReadScalarAsync<T>(CreateCommand(sql, parameters), token);
            }
            catch (Exception exception)
            {
                throw exception.Throw(sql, parameters);
            }
        }

        /// <summary>
        /// The table argument is not used; LAST_INSERT_ID is per connection, so it reflects the
        /// last insert on this session's connection whatever the table. The server returns it
        /// unsigned.
        /// </summary>
        public long? GetLastRowId(string table)
        {
            return (long)ExecuteScalar<ulong>("SELECT LAST_INSERT_ID();");
        }

        /// <summary>
        /// Writes rows[offset .. offset+length) to a temporary CSV and loads it with MySqlBulkLoader
        /// from this client (LOAD DATA LOCAL, so the connection string needs AllowLoadLocalInfile=true).
        /// Column order comes from the first row's table.
        /// </summary>
        public void InsertBulkBy(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after)
        {
            // Empty input returns before connecting or creating any file.
            if (rows.Length == 0)
                return;
            EnsureConnect();
            // 1. 创建临时 CSV 文件
            var tmpFileName = Path.GetTempFileName();
            var columns = rows[0].Table.Columns;
            using (var writer = new StreamWriter(tmpFileName))
            {
                // Skip and Take stop at the array's end, so an offset past the end writes an empty
                // file and loads no rows. Values are taken by column position, matching the column
                // names given to the loader below.
                foreach (var row in rows.Skip(offset).Take(length))
                {
                    for (var i = 0; i < columns.Count; i++)
                    {
                        var column = columns[i];
                        if (i > 0)
                            writer.Write(',');

                        var value = row[i];
                        // Null and DBNull are written as the unquoted word NULL.
                        if (value == null || value == DBNull.Value)
                        {
                            writer.Write("NULL");
                        }
                        else
                        {
                            // Invariant culture keeps number formats free of commas, so 1234.5 is
                            // written as 1234.5 and never as 1234,5, which would split into two
                            // fields.
                            var str = Convert.ToString(value, CultureInfo.InvariantCulture);
                            // String values containing a comma, a quote or a line break are quoted,
                            // with inner quotes doubled to match the EscapeCharacter below.
                            if (column.DataType == typeof(string) && (str.Contains(",") || str.Contains("\"") || str.Contains("\r") || str.Contains("\n")))
                            {
                                // Example: say "hi", ok is written as "say ""hi"", ok".
                                writer.Write("\"" + str.Replace("\"", "\"\"") + "\"");
                            }
                            else
                            {
                                writer.Write(str);
                            }
                        }
                    }
                    // Must match LineTerminator "\r\n" below for rows to split correctly.
                    writer.Write("\r\n");
                }

                writer.Flush();
            }

            try
            {
                bool needCommit = false;
                // before runs once the file is complete and before loading. Its result and after's
                // result are combined with OR, so one true is enough to commit.
                if (before != null)
                    needCommit = before(this);

                var bulk = new MySqlBulkLoader(_Connection)
                {
                    FieldTerminator = ",",
                    FieldQuotationCharacter = '"',
                    EscapeCharacter = '"',
                    LineTerminator = "\r\n",
                    FileName = tmpFileName,
                    NumberOfLinesToSkip = 0,
                    TableName = tableName,
                    Local = true,
                };
                bulk.Columns.AddRange(columns.Cast<DataColumn>().Select(colum => colum.ColumnName));
                bulk.Load();
                if (after != null)
                    needCommit |= after(this);
                // Without a true from before or after, no Commit is issued here and the session's
                // transaction is left for the caller.
                if (needCommit)
                    Commit();
            }
            catch
            {
                throw;
            }
            finally
            {
                // Removes the temporary file once loading and the callbacks have finished or
                // thrown.
                File.Delete(tmpFileName);
            }
        }
        /// <summary>
        /// Follows the same steps as InsertBulkBy, with asynchronous writes, load and commit; the
        /// token is passed to the commit.
        /// </summary>
        public async Task InsertBulkByAsync(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after, CancellationToken token)
        {
            if (rows.Length == 0)
                return;
            EnsureConnect();
            // 1. 创建临时 CSV 文件
            var tmpFileName = Path.GetTempFileName();
            var columns = rows[0].Table.Columns;
            using (var writer = new StreamWriter(tmpFileName))
            {
                foreach (var row in rows.Skip(offset).Take(length))
                {
                    for (var i = 0; i < columns.Count; i++)
                    {
                        var column = columns[i];
                        if (i > 0)
                            await writer.WriteAsync(',');

                        var value = row[i];
                        if (value == null || value == DBNull.Value)
                        {
                            await writer.WriteAsync("NULL");
                        }
                        else
                        {
                            var str = Convert.ToString(value, CultureInfo.InvariantCulture);
                            if (column.DataType == typeof(string) && (str.Contains(",") || str.Contains("\"") || str.Contains("\r") || str.Contains("\n")))
                            {
                                await writer.WriteAsync("\"" + str.Replace("\"", "\"\"") + "\"");
                            }
                            else
                            {
                                await writer.WriteAsync(str);
                            }
                        }
                    }
                    await writer.WriteAsync("\r\n");
                }

                await writer.FlushAsync();
            }

            try
            {
                bool needCommit = false;
                if (before != null)
                    needCommit = before(this);

                var bulk = new MySqlBulkLoader(_Connection)
                {
                    FieldTerminator = ",",
                    FieldQuotationCharacter = '"',
                    EscapeCharacter = '"',
                    LineTerminator = "\r\n",
                    FileName = tmpFileName,
                    NumberOfLinesToSkip = 0,
                    TableName = tableName,
                    Local = true,
                };
                bulk.Columns.AddRange(columns.Cast<DataColumn>().Select(colum => colum.ColumnName));
                await bulk.LoadAsync();
                if (after != null)
                    needCommit |= after(this);
                if (needCommit)
                    await CommitAsync(token);
            }
            catch
            {
                throw;
            }
            finally
            {
            File.Delete(tmpFileName);
            }
        }

        /// <summary>
        /// Opens no connection; MySQLExecutor receives this session and the command text.
        /// </summary>
        public IExecutor NewExecutor(string command)
        {
            return new MySQLExecutor(this, command);
        }

        public void Purge()
        {
            throw new NotSupportedException();
        }

        public Task PurgeAsync(CancellationToken token)
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Each Read, ReadFirst, ReadWhile and ReadRowIterator overload below builds its command
        /// through CreateCommand, so it connects and joins the current transaction. It then hands
        /// the command to the inherited overload of the same name and reports failures the way
        /// Execute does.
        /// </summary>
        public void Read(string sql, Action<DbDataReader> action, params MySqlParameter[] parameters)
        {
            try
            {
                Read(CreateCommand(sql, parameters), action);
            }
            catch (Exception exception)
            {
                throw exception.Throw(sql, parameters);
            }
        }

        public async Task ReadAsync(string sql, Action<DbDataReader> action, CancellationToken token, params MySqlParameter[] parameters)
        {
            try
            {
                await ReadAsync(CreateCommand(sql, parameters), action, token);
            }
            catch (Exception exception)
            {
                throw exception.Throw(sql, parameters);
            }
        }

        public IReadOnlyCollection<T> Read<T>(string sql, Func<DbDataReader, T> handler, params MySqlParameter[] parameters)
        {
            try
            {
                return Read<T>(CreateCommand(sql, parameters), handler);
            }
            catch (Exception exception)
            {
                throw exception.Throw(sql, parameters);
            }
        }

        public async Task<IReadOnlyCollection<T>> ReadAsync<T>(string sql, Func<DbDataReader, T> handler, CancellationToken token, params MySqlParameter[] parameters)
        {
            try
            {
                return await ReadAsync<T>(CreateCommand(sql, parameters), handler, token);
            }
            catch (Exception exception)
            {
                throw exception.Throw(sql, parameters);
            }
        }

        public void Read(string sql, IRowReader reader, params MySqlParameter[] parameters)
        {
            try
            {
                Read(CreateCommand(sql, parameters), reader);
            }
            catch (Exception exception)
            {
                throw exception.Throw(sql, parameters);
            }
        }

        public async Task ReadAsync(string sql, IRowReader reader, CancellationToken token, params MySqlParameter[] parameters)
        {
            try
            {
                await ReadAsync(CreateCommand(sql, parameters), reader);
            }
            catch (Exception exception)
            {
                throw exception.Throw(sql, parameters);
            }
        }

        public void Read(string sql, IDataRowHandler handler, params MySqlParameter[] parameters)
        {
            try
            {
                Read(CreateCommand(sql, parameters), handler);
            }
            catch (Exception exception)
            {
                throw exception.Throw(sql, parameters);
            }
        }

        /// <summary>
        /// The iterator is produced from the command by the inherited overload; this method reads
        /// no rows itself.
        /// </summary>
        public IRowIterator ReadRowIterator(string sql, params MySqlParameter[] parameters)
        {
            try
            {
                return ReadRowIterator(CreateCommand(sql, parameters));
            }
            catch (Exception exception)
            {
                throw exception.Throw(sql, parameters);
            }
        }

        public async Task ReadAsync(string sql, IDataRowHandler handler, CancellationToken token, params MySqlParameter[] parameters)
        {
            try
            {
                await ReadAsync(CreateCommand(sql, parameters), handler, token);
            }
            catch (Exception exception)
            {
                throw exception.Throw(sql, parameters);
            }
        }
        public async Task<IRowIterator> ReadRowIteratorAsync(string sql, CancellationToken token, params MySqlParameter[] parameters)
        {
            try
            {
                return await ReadRowIteratorAsync(CreateCommand(sql, parameters));
            }
            catch (Exception exception)
            {
                throw exception.Throw(sql, parameters);
            }
        }
        /// <summary>
        /// Delegates to the inherited ReadFirst with the same handler.
        /// </summary>
        public T ReadFirst<T>(string sql, Func<DbDataReader, T> handler, params MySqlParameter[] parameters)
        {
            try
            {
                return ReadFirst<T>(CreateCommand(sql, parameters), handler);
            }
            catch (Exception exception)
            {
                throw exception.Throw(sql, parameters);
            }
        }

        public async Task<T> ReadFirstAsync<T>(string sql, Func<DbDataReader, T> handler, CancellationToken token, params MySqlParameter[] parameters)
        {
            try
            {
                return await ReadFirstAsync<T>(CreateCommand(sql, parameters), handler, token);
            }
            catch (Exception exception)
            {
                throw exception.Throw(sql, parameters);
            }
        }

        /// <summary>
        /// The action's bool results are interpreted by the inherited ReadWhile.
        /// </summary>
        public void ReadWhile(string sql, Func<DbDataReader, bool> action, params MySqlParameter[] parameters)
        {
            try
            {
                ReadWhile(CreateCommand(sql, parameters), action);
            }
            catch (Exception exception)
            {
                throw exception.Throw(sql, parameters);
            }
        }

        public async Task ReadWhileAsync(string sql, Func<DbDataReader, bool> action, CancellationToken token, params MySqlParameter[] parameters)
        {
            try
            {
                await ReadWhileAsync(CreateCommand(sql, parameters), action, token);
            }
            catch (Exception exception)
            {
                throw exception.Throw(sql, parameters);
            }
        }

        /// <summary>
        /// Restore, like Backup and Purge, is unsupported in both its synchronous and asynchronous
        /// forms.
        /// </summary>
        public void Restore(NameValueCollection options)
        {
            throw new NotSupportedException();
        }

        public Task RestoreAsync(NameValueCollection options, CancellationToken token)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// As with Commit, a new transaction begins straight afterwards and the parameter counter
        /// restarts.
        /// </summary>
        public void Rollback()
        {
            if (_Connection != null)
            {
                _Transaction.Rollback();
                _Transaction = _Connection.BeginTransaction();
                _ParaIndex = 0;
            }
        }

        public async Task RollbackAsync(CancellationToken token)
        {
            if (_Connection != null)
            {
                // Without a current transaction there is nothing to roll back, but a new one is
                // still begun.
                if (_Transaction != null)
                    await _Transaction.RollbackAsync(token);
                _Transaction = await _Connection.BeginTransactionAsync(token);
                _ParaIndex = 0;
            }
        }
    }
}
