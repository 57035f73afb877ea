/*
 * Runs SQL against Oracle over a single lazily opened connection that always works inside a
 * transaction. The first command opens the connection and begins a transaction. Every command is
 * bound to that transaction, and Commit or Rollback ends it and immediately begins the next one.
 * Parameter names from NextParaName count up from zero and restart whenever a transaction starts.
 * Each query method builds its command through CreateCommand, hands it to the shared base readers
 * or to an OracleDataReader loop, and turns any failure into the exception produced by Throw with
 * the SQL and parameters. Backup, restore, replication, merging, bulk insert, purge and database
 * switching are not supported.
 */
using Evmedex.Data;
using Oracle.ManagedDataAccess.Client;
using System.Collections.Specialized;

namespace Evmedex.Data.Oracle;

internal sealed class OracleSession : SQLSessionBase, IDbSQLSession
{
    private readonly string _ConnectionString;
    private readonly OracleSessionBuilder _SessionBuilder;
    /// <summary>
    /// Null until the first command runs and again after Dispose.
    /// </summary>
    private OracleConnection? _Connection;
    /// <summary>
    /// Replaced on every commit or rollback, so it always refers to the transaction that currently
    /// open work belongs to.
    /// </summary>
    private OracleTransaction? _Transaction;
    private int _ParaIndex;

    public OracleSession(OracleSessionBuilder sessionBuilder, string connectionString)
    {
        _SessionBuilder = sessionBuilder;
        _ConnectionString = connectionString;
    }

    internal OracleConnection? Connection => _Connection;
    /// <summary>
    /// True only once a command has opened the connection and it is still open.
    /// </summary>
    public bool Available => _Connection is not null && _Connection.State == System.Data.ConnectionState.Open;
    /// <summary>
    /// Requires a connection opened by an earlier command, since _Connection is null before that.
    /// </summary>
    public string DatabaseName => _Connection!.Database;
    /// <summary>
    /// Post-increments on each read: the first two names after a commit are ":p0" and ":p1".
    /// </summary>
    public string NextParaName => $":p{_ParaIndex++}";

    public IDbSQLSessionBuilder Builder => _SessionBuilder;
    protected override IFieldInfoRegistry FieldInfoRegistry => _SessionBuilder.Provider.FieldInfoRegistry;

    private void EnsureConnect()
    {
        // A closed or disposed connection is reopened, or replaced, here, so callers never open it
        // themselves.
        _Connection ??= new OracleConnection(_ConnectionString);
        if (_Connection.State != System.Data.ConnectionState.Open)
        {
            _Connection.Open();
            // Each open starts a transaction, so nothing is written outside one until Commit.
            _Transaction = _Connection.BeginTransaction();
            _ParaIndex = 0;
        }
    }

    private OracleCommand CreateCommand(string sql, params OracleParameter[]? parameters)
    {
        EnsureConnect();
        OracleCommand cmd = _Connection!.CreateCommand();
        cmd.Transaction = _Transaction;
        cmd.CommandText = sql;
        // 0 leaves commands without a time limit.
        cmd.CommandTimeout = 0;
        // LONG columns (such as the catalog's view texts and column defaults) are fetched whole;
        // the driver's default defers them, which works only when the query selects a ROWID.
        cmd.InitialLONGFetchSize = -1;
        if (parameters != null && parameters.Length > 0)
        {
            cmd.Parameters.AddRange(parameters);
        }
        return cmd;
    }

    /// <summary>
    /// This and the other members that throw NotSupportedException are operations this session does
    /// not offer for Oracle.
    /// </summary>
    public void Backup(NameValueCollection options) => throw new NotSupportedException();

    public Task BackupAsync(NameValueCollection options, CancellationToken token) => throw new NotSupportedException();

    public IDbSQLSession ChangeDatabase(string database) => throw new NotSupportedException();

    /// <summary>
    /// Does nothing when no command has run yet. Otherwise it commits and starts a fresh
    /// transaction, so later commands keep working transactionally.
    /// </summary>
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
            // BeginTransactionAsync returns the base DbTransaction, which is narrowed back to
            // OracleTransaction for the field.
            _Transaction = await _Connection.BeginTransactionAsync(token) as OracleTransaction;
            _ParaIndex = 0;
        }
    }

    public IReplicator CreateReplicator(string table, params string[] columns) => throw new NotSupportedException();

    public IDataMerger CreateMerger(string table, string? updateTimestampColumnName = null) => throw new NotSupportedException();

    /// <summary>
    /// Closes without committing, so pending work must be committed first.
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
    /// Every command method follows this shape: CreateCommand opens the connection if needed, and
    /// failures are passed with the SQL and parameters to Throw, whose result is thrown.
    /// </summary>
    public int Execute(string sql, params OracleParameter[]? parameters)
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

    public async Task<int> ExecuteAsync(string sql, CancellationToken token, params OracleParameter[]? parameters)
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

    /// <summary>
    /// Value reading and conversion to T are left to the base ReadScalar.
    /// </summary>
    public T? ExecuteScalar<T>(string sql, params OracleParameter[]? parameters)
    {
        try
        {
            return base.ReadScalar<T>(CreateCommand(sql, parameters));
        }
        catch (Exception ex)
        {
            throw ex.Throw(sql, parameters);
        }
    }

    public async Task<T?> ExecuteScalarAsync<T>(string sql, CancellationToken token, params OracleParameter[]? parameters)
    {
        try
        {
            return await base.ReadScalarAsync<T>(CreateCommand(sql, parameters), token);
        }
        catch (Exception ex)
        {
            throw ex.Throw(sql, parameters);
        }
    }

    public long? GetLastRowId(string table) => throw new NotSupportedException();

    public void InsertBulkBy(string tableName, System.Data.DataRow[] rows, int offset, int length, Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after) => throw new NotSupportedException();

    public Task InsertBulkByAsync(string tableName, System.Data.DataRow[] rows, int offset, int length, Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after, CancellationToken token) => throw new NotSupportedException();

    /// <summary>
    /// The executor is given this session, so it shares its connection and transaction.
    /// </summary>
    public IExecutor NewExecutor(string command) => new OracleExecutor(this, command);

    public void Purge() => throw new NotSupportedException();

    public Task PurgeAsync(CancellationToken token) => throw new NotSupportedException();

    public void Read(string sql, Action<System.Data.Common.DbDataReader> action, params OracleParameter[]? parameters)
    {
        try
        {
            base.Read(CreateCommand(sql, parameters), action);
        }
        catch (Exception ex)
        {
            throw ex.Throw(sql, parameters);
        }
    }

    public async Task ReadAsync(string sql, Action<System.Data.Common.DbDataReader> action, CancellationToken token, params OracleParameter[]? parameters)
    {
        try
        {
            await base.ReadAsync(CreateCommand(sql, parameters), action, token);
        }
        catch (Exception ex)
        {
            throw ex.Throw(sql, parameters);
        }
    }

    public IReadOnlyCollection<T?> Read<T>(string sql, Func<System.Data.Common.DbDataReader, T> handler, params OracleParameter[]? parameters)
    {
        try
        {
            return base.Read(CreateCommand(sql, parameters), handler);
        }
        catch (Exception ex)
        {
            throw ex.Throw(sql, parameters);
        }
    }

    public async Task<IReadOnlyCollection<T?>> ReadAsync<T>(string sql, Func<System.Data.Common.DbDataReader, T> handler, CancellationToken token, params OracleParameter[]? parameters)
    {
        try
        {
            return await base.ReadAsync(CreateCommand(sql, parameters), handler, token);
        }
        catch (Exception ex)
        {
            throw ex.Throw(sql, parameters);
        }
    }

    public void Read(string sql, IRowReader reader, params OracleParameter[]? parameters)
    {
        try
        {
            base.Read(CreateCommand(sql, parameters), reader);
        }
        catch (Exception ex)
        {
            throw ex.Throw(sql, parameters);
        }
    }

    public async Task ReadAsync(string sql, IRowReader reader, CancellationToken token, params OracleParameter[]? parameters)
    {
        try
        {
            await base.ReadAsync(CreateCommand(sql, parameters), reader);
        }
        catch (Exception ex)
        {
            throw ex.Throw(sql, parameters);
        }
    }

    public void Read(string sql, IDataRowHandler handler, params OracleParameter[]? parameters)
    {
        try
        {
            base.Read(CreateCommand(sql, parameters), handler);
        }
        catch (Exception ex)
        {
            throw ex.Throw(sql, parameters);
        }
    }

    public IRowIterator ReadRowIterator(string sql, params OracleParameter[]? parameters)
    {
        try
        {
            return base.ReadRowIterator(CreateCommand(sql, parameters));
        }
        catch (Exception ex)
        {
            throw ex.Throw(sql, parameters);
        }
    }

    public async Task ReadAsync(string sql, IDataRowHandler handler, CancellationToken token, params OracleParameter[]? parameters)
    {
        try
        {
            await base.ReadAsync(CreateCommand(sql, parameters), handler, token);
        }
        catch (Exception ex)
        {
            throw ex.Throw(sql, parameters);
        }
    }

    public async Task<IRowIterator> ReadRowIteratorAsync(string sql, CancellationToken token, params OracleParameter[]? parameters)
    {
        try
        {
            return await base.ReadRowIteratorAsync(CreateCommand(sql, parameters));
        }
        catch (Exception ex)
        {
            throw ex.Throw(sql, parameters);
        }
    }

    /// <summary>
    /// Returns the handler's result for the first row only, or default when the query yields no
    /// rows. The reader is disposed on return.
    /// </summary>
    public T? ReadFirst<T>(string sql, Func<OracleDataReader, T> handler, params OracleParameter[]? parameters)
    {
        try
        {
            using var reader = CreateCommand(sql, parameters).ExecuteReader();
            while (reader.Read())
            {
                return handler(reader);
            }
            return default;
        }
        catch (Exception ex)
        {
            throw ex.Throw(sql, parameters);
        }
    }

    public async Task<T?> ReadFirstAsync<T>(string sql, Func<OracleDataReader, T> handler, CancellationToken token, params OracleParameter[]? parameters)
    {
        try
        {
            var cmd = CreateCommand(sql, parameters);
            await using var reader = await cmd.ExecuteReaderAsync(token);
            while (await reader.ReadAsync(token))
            {
                return handler(reader);
            }
            return default;
        }
        catch (Exception ex)
        {
            throw ex.Throw(sql, parameters);
        }
    }

    /// <summary>
    /// Reads rows until they run out or the action returns false, so an action returning false on
    /// the first row stops after one row.
    /// </summary>
    public void ReadWhile(string sql, Func<OracleDataReader, bool> action, params OracleParameter[]? parameters)
    {
        try
        {
            using var reader = CreateCommand(sql, parameters).ExecuteReader();
            while (reader.Read() && action(reader)) ;
        }
        catch (Exception ex)
        {
            throw ex.Throw(sql, parameters);
        }
    }

    public async Task ReadWhileAsync(string sql, Func<OracleDataReader, bool> action, CancellationToken token, params OracleParameter[]? parameters)
    {
        try
        {
            var cmd = CreateCommand(sql, parameters);
            await using var reader = await cmd.ExecuteReaderAsync(token);
            while (await reader.ReadAsync(token) && action(reader)) ;
        }
        catch (Exception ex)
        {
            throw ex.Throw(sql, parameters);
        }
    }

    public void Restore(NameValueCollection options) => throw new NotSupportedException();

    public Task RestoreAsync(NameValueCollection options, CancellationToken token) => throw new NotSupportedException();

    /// <summary>
    /// Same as Commit but discards the work. A new transaction begins right away and parameter
    /// numbering restarts.
    /// </summary>
    public void Rollback()
    {
        if (_Connection is not null)
        {
            ((System.Data.Common.DbTransaction?)_Transaction)?.Rollback();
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
            _Transaction = await _Connection.BeginTransactionAsync(token) as OracleTransaction;
            _ParaIndex = 0;
        }
    }
}
