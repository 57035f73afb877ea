/*
 * Runs SQL against KingbaseES over a single Kdbndp connection per session, opened lazily by the
 * first command. Opening also begins a transaction, and every command is bound to the current one
 * through CreateCommand. Commit and Rollback end that transaction and immediately begin the next,
 * so later commands stay transactional without further calls. A parameter counter behind
 * NextParaName restarts on each open, commit and rollback. The internal read, execute and scalar
 * helpers leave row handling to SQLSessionBase and rethrow failures through e.Throw together with
 * the SQL and its parameters.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;
using Evmedex.Data.Modelling;
using Kdbndp;

namespace Evmedex.Data.KingbaseES;

internal sealed class KingbaseESSession(KingbaseESSessionBuilder sessionBuilder) : SQLSessionBase, IDbSQLSession
{
    private readonly KingbaseESSessionBuilder _SessionBuilder = sessionBuilder;

    /// <summary>
    /// _Connection stays null until the first command and becomes null again after Dispose.
    /// _Transaction is replaced on every open, commit and rollback.
    /// </summary>
    private KdbndpConnection? _Connection;
    private KdbndpTransaction? _Transaction;
    private int _ParaIndex;

    public IDbSQLSessionBuilder Builder => _SessionBuilder;
    public bool Available => _Connection?.State == ConnectionState.Open;
    public string DatabaseName => _Connection?.Database!;
    public KdbndpConnection? Connection => _Connection;
    public string NextParaName => $"@p{_ParaIndex++}";

    /// <summary>
    /// Field metadata comes from the provider of the builder that created this session.
    /// </summary>
    protected override IFieldInfoRegistry FieldInfoRegistry => _SessionBuilder.Provider.FieldInfoRegistry;

    /// <summary>
    /// The connection object is created only once per session, from the builder's connection
    /// string. Whenever it is not Open, it is opened again, a fresh transaction replaces the stored
    /// one, and parameter naming restarts.
    /// </summary>
    private void EnsureConnect()
    {
        _Connection ??= new KdbndpConnection(_SessionBuilder.ConnectionString);
        if (_Connection.State != ConnectionState.Open)
        {
            _Connection.Open();
            _Transaction = _Connection.BeginTransaction();
            _ParaIndex = 0;
        }
    }

    /// <summary>
    /// Connecting happens here, so the first command of a session, or the first after Dispose,
    /// opens the connection and starts a transaction.
    /// </summary>
    private KdbndpCommand CreateCommand(string sql, params KdbndpParameter[]? parameters)
    {
        EnsureConnect();

        KdbndpCommand command = _Connection!.CreateCommand();
        command.CommandText = sql;
        command.Transaction = _Transaction;
        // Under the usual ADO.NET convention, a timeout of zero lets the command run without a
        // time limit.
        command.CommandTimeout = 0;
        // A null or empty parameter array adds nothing to the command.
        if (parameters is { Length: > 0 })
            command.Parameters.AddRange(parameters);
        return command;
    }

    #region SQLSessionBase

    internal void Read(string sql, Action<DbDataReader> action, params KdbndpParameter[]? parameters)
    {
        // Any failure, including one while opening the connection, is rethrown as the exception
        // e.Throw builds from it, the SQL and the parameters. Every helper down to
        // ExecuteScalarAsync follows the same pattern.
        try { Read(CreateCommand(sql, parameters), action); }
        catch (Exception e) { throw e.Throw(sql, parameters); }
    }

    internal async Task ReadAsync(string sql, Action<DbDataReader> action, CancellationToken token, params KdbndpParameter[]? parameters)
    {
        try
        {
            // The reader is disposed when the loop ends or fails, and action runs once per row in
            // order.
            using var reader = await CreateCommand(sql, parameters).ExecuteReaderAsync(token);
            while (await reader.ReadAsync(token))
            {
                action.Invoke(reader);
            }
        }
        catch (Exception e) { throw e.Throw(sql, parameters); }
    }

    internal IReadOnlyCollection<T> Read<T>(string sql, Func<DbDataReader, T> handler, params KdbndpParameter[]? parameters)
    {
        try
        {
            // All rows are collected before returning, so the reader is already closed when the
            // caller gets the list. A query that returns no rows gives an empty collection.
            List<T> result = [];
            using var reader = CreateCommand(sql, parameters).ExecuteReader();
            while (reader.Read())
                result.Add(handler.Invoke(reader));

            return result;
        }
        catch (Exception e) { throw e.Throw(sql, parameters); }
    }

    internal async Task<IReadOnlyCollection<T>> ReadAsync<T>(string sql, Func<DbDataReader, T> handler, CancellationToken token, params KdbndpParameter[]? parameters)
    {
        try
        {
            List<T> list = [];
            using var reader = await CreateCommand(sql, parameters).ExecuteReaderAsync(token);
            while (await reader.ReadAsync(token))
                list.Add(handler.Invoke(reader));

            return list;
        }
        catch (Exception e) { throw e.Throw(sql, parameters); }
    }

    internal void Read(string sql, IRowReader reader, params KdbndpParameter[]? parameters)
    {
        try { Read(CreateCommand(sql, parameters), reader); }
        catch (Exception e) { throw e.Throw(sql, parameters); }
    }

    internal async Task ReadAsync(string sql, IRowReader reader, CancellationToken token, params KdbndpParameter[]? parameters)
    {
        try { await ReadAsync(CreateCommand(sql, parameters), reader); }
        catch (Exception e) { throw e.Throw(sql, parameters); }
    }

    internal void Read(string sql, IDataRowHandler handler, params KdbndpParameter[]? parameters)
    {
        try { Read(CreateCommand(sql, parameters), handler); }
        catch (Exception e) { throw e.Throw(sql, parameters); }
    }

    internal IRowIterator ReadRowIterator(string sql, params KdbndpParameter[]? parameters)
    {
        try { return base.ReadRowIterator(CreateCommand(sql, parameters)); }
        catch (Exception e) { throw e.Throw(sql, parameters); }
    }

    internal async Task ReadAsync(string sql, IDataRowHandler handler, CancellationToken token, params KdbndpParameter[]? parameters)
    {
        try { await ReadAsync(CreateCommand(sql, parameters), handler, token); }
        catch (Exception e) { throw e.Throw(sql, parameters); }
    }

    internal async Task<IRowIterator> ReadRowIteratorAsync(string sql, CancellationToken token, params KdbndpParameter[]? parameters)
    {
        try { return await ReadRowIteratorAsync(CreateCommand(sql, parameters)); }
        catch (Exception e) { throw e.Throw(sql, parameters); }
    }

    internal T? ReadFirst<T>(string sql, Func<DbDataReader, T>? handler, params KdbndpParameter[]? parameters)
    {
        try { return base.ReadFirst(CreateCommand(sql, parameters), handler); }
        catch (Exception e) { throw e.Throw(sql, parameters); }
    }

    internal async Task<T?> ReadFirstAsync<T>(string sql, Func<DbDataReader, T>? handler, CancellationToken token, params KdbndpParameter[]? parameters)
    {
        try { return await ReadFirstAsync(CreateCommand(sql, parameters), handler, token); }
        catch (Exception e) { throw e.Throw(sql, parameters); }
    }

    internal void ReadWhile(string sql, Func<DbDataReader, bool> action, params KdbndpParameter[]? parameters)
    {
        try { ReadWhile(CreateCommand(sql, parameters), action); }
        catch (Exception e) { throw e.Throw(sql, parameters); }
    }

    internal async Task ReadWhileAsync(string sql, Func<DbDataReader, bool> action, CancellationToken token, params KdbndpParameter[]? parameters)
    {
        try { await ReadWhileAsync(CreateCommand(sql, parameters), action, token); }
        catch (Exception e) { throw e.Throw(sql, parameters); }
    }

    internal int Execute(string sql, params KdbndpParameter[]? parameters)
    {
        // Returns the count that ExecuteNonQuery reports for the statement.
        try { return CreateCommand(sql, parameters).ExecuteNonQuery(); }
        catch (Exception e) { throw e.Throw(sql, parameters); }
    }

    internal async Task<int> ExecuteAsync(string sql, CancellationToken token, params KdbndpParameter[]? parameters)
    {
        try { return await CreateCommand(sql, parameters).ExecuteNonQueryAsync(token); }
        catch (Exception e) { throw e.Throw(sql, parameters); }
    }

    internal T? ExecuteScalar<T>(string sql, params KdbndpParameter[]? parameters)
    {
        try { return ReadScalar<T>(CreateCommand(sql, parameters)); }
        catch (Exception e) { throw e.Throw(sql, parameters); }
    }

    internal async Task<T?> ExecuteScalarAsync<T>(string sql, CancellationToken token, params KdbndpParameter[]? parameters)
    {
        try { return await ReadScalarAsync<T>(CreateCommand(sql, parameters), token); }
        catch (Exception e) { throw e.Throw(sql, parameters); }
    }
    #endregion

    #region IDbSQLSession

    /// <summary>
    /// Backup, restore, changing database, merging, replication, bulk insert and purge all throw
    /// NotSupportedException, which fits the builder's Features value of None.
    /// </summary>
    public void Backup(NameValueCollection options)
        => throw new NotSupportedException();

    public Task BackupAsync(NameValueCollection options, CancellationToken token)
        => throw new NotSupportedException();

    public IDbSQLSession ChangeDatabase(string database)
        => throw new NotSupportedException();

    /// <summary>
    /// This does nothing before the first command or after Dispose. Otherwise it commits, then at
    /// once starts a new transaction so the next commands still run inside one, and restarts
    /// parameter naming.
    /// </summary>
    public void Commit()
    {
        if (_Connection != null)
        {
            _Transaction?.Commit();
            _Transaction = _Connection.BeginTransaction();
            _ParaIndex = 0;
        }
    }

    public async Task CommitAsync(CancellationToken token)
    {
        if (_Connection != null)
        {
            // A null transaction is skipped, but a new one is still begun on the open connection.
            if (_Transaction != null)
                await _Transaction.CommitAsync(token);
            _Transaction = await _Connection.BeginTransactionAsync(token);
            _ParaIndex = 0;
        }
    }

    public IDataMerger CreateMerger(string table, string? updateTimestampColumnName = null)
        => throw new NotSupportedException();

    public IReplicator CreateReplicator(string table, params string[] columns)
        => throw new NotSupportedException();

    /// <summary>
    /// Closing the connection does not commit anything; work done since the last Commit is not
    /// committed here. A later command reopens through EnsureConnect.
    /// </summary>
    public void Dispose()
    {
        if (_Connection != null)
        {
            _Connection.Close();
            _Connection = null;
        }
    }

    /// <summary>
    /// The value this session last drew from the sequence the table owns (a serial or identity
    /// column); null when the table is unknown or owns none. Like currval, it needs an insert into
    /// that table earlier in this session.
    /// </summary>
    public long? GetLastRowId(string table)
        => ExecuteScalar<long?>("SELECT currval(s.oid) FROM pg_class AS s INNER JOIN pg_depend AS d ON d.objid=s.oid AND d.deptype IN ('a', 'i')\nWHERE s.relkind='S' AND d.refobjid=to_regclass(@table);",
            new KdbndpParameter("@table", KdbndpTypes.KdbndpDbType.Varchar) { Value = table });

    /// <summary>
    /// Bulk copy is not among the builder's features.
    /// </summary>
    public void InsertBulkBy(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool> before, Func<ISQLSession, bool> after)
        => throw new NotSupportedException();

    public Task InsertBulkByAsync(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool> before, Func<ISQLSession, bool> after, CancellationToken token)
        => throw new NotSupportedException();

    /// <summary>
    /// The executor is bound to this session and so shares its connection and current transaction.
    /// </summary>
    public IExecutor NewExecutor(string command)
        => new KingbaseESExecutor(this, command);

    public void Purge()
        => throw new NotSupportedException();

    public Task PurgeAsync(CancellationToken token)
        => throw new NotSupportedException();

    public void Restore(NameValueCollection options)
        => throw new NotSupportedException();

    public Task RestoreAsync(NameValueCollection options, CancellationToken token)
        => throw new NotSupportedException();

    /// <summary>
    /// This mirrors Commit: it discards the current work, begins a replacement transaction at once,
    /// and restarts parameter naming. It does nothing when no connection exists.
    /// </summary>
    public void Rollback()
    {
        if (_Connection != null)
        {
            _Transaction?.Rollback();
            _Transaction = _Connection.BeginTransaction();
            _ParaIndex = 0;
        }
    }

    public async Task RollbackAsync(CancellationToken token)
    {
        if (_Connection != null)
        {
            if (_Transaction != null)
                await _Transaction.RollbackAsync(token);
            // The isolation level is passed explicitly as Unspecified together with the
            // cancellation token.
            _Transaction = await _Connection.BeginTransactionAsync(IsolationLevel.Unspecified, token);
            _ParaIndex = 0;
        }
    }
    #endregion
}
