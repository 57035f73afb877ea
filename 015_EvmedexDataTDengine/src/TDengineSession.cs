/*
 * Runs SQL against TDengine over one lazily opened connection built from a TDengineInfo. Every
 * query or command method funnels through CreateCommand, which opens the connection if needed,
 * rewrites the SQL through ParameterItem and binds the named parameters. It then hands the command
 * to a reader or executor of the base class, and any failure is rethrown via ex.Throw with the SQL
 * and parameters. Parameter names come from a counter that restarts at zero on each open, commit
 * and rollback. Backup and restore are delegated to MaintenanceCommand, while the bulk, merge,
 * replication and purge members throw NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Evmedex.Collections;
using Evmedex.Data.TDengine.Taos;

namespace Evmedex.Data.TDengine;

/// <summary>
/// 为查询提供会话支持的类型,表示为 TDengine 数据库会话。
/// </summary>
internal sealed class TDengineSession : SQLSessionBase, IDbSQLSession
{
    /// <summary>
    /// Supplies the provider's field info registry and is passed on to the session that
    /// ChangeDatabase creates.
    /// </summary>
    private readonly TDengineSessionBuilder _SessionBuilder;
    /// <summary>
    /// Connection settings for this session; they are only read, and EnsureConnect turns them into
    /// the connection string.
    /// </summary>
    private readonly TDengineInfo _TDengineInfo;

    /// <summary>
    /// 获取一个值,指示此会话当前是否为可用的。
    /// </summary>
    public bool Available => _Connection is not null && _Connection.State == ConnectionState.Open;

    /// <summary>
    /// 表示与会话关联的数据库名。
    /// </summary>
    public string DatabaseName => _TDengineInfo.Database;

    /// <summary>
    /// 表示与当前会话关联的数据库连接。
    /// </summary>
    public TDengine.Taos.TDengineConnection Connection => _Connection;

    /// <summary>
    /// 获取数据库服务端的版本。
    /// </summary>
    public string ServerVersion => Connection.ServerVersion;

    /// <summary>
    /// 获取数据库客户端的版本。
    /// </summary>
    public string ClientVersion => Connection.ClientVersion;


    /// <summary>
    /// 表示会话缓存的数据库连接。
    /// </summary>
    private TDengine.Taos.TDengineConnection _Connection;

    /// <summary>
    /// 为当前会话管理参数名称。
    /// </summary>
    private int _ParaIndex;

    /// <summary>
    /// 使用指定的会话构造器和数据库信息初始化 <see cref="TDengineSession"/> 类型的新实例。
    /// </summary>
    /// <param name="sessionBuilder">用于初始化当前会话的会话构造器。</param>
    /// <param name="tdengineInfo">数据库的信息值。</param>
    public TDengineSession(TDengineSessionBuilder sessionBuilder, TDengineInfo tdengineInfo)
    {
        // Both references are stored and no connection is opened yet; the first command triggers
        // EnsureConnect.
        _SessionBuilder = sessionBuilder;
        _TDengineInfo = tdengineInfo;
    }

    /// <inheritdoc />
    public string NextParaName => string.Format("@p{0}", _ParaIndex++);

    /// <inheritdoc />
    public IDbSQLSessionBuilder Builder => _SessionBuilder;

    /// <summary>
    /// 获取表示当前会话使用的字段信息注册的 <see cref="IFieldInfoRegistry"/> 接口实例。
    /// </summary>
    protected override IFieldInfoRegistry FieldInfoRegistry => _SessionBuilder.Provider.FieldInfoRegistry;

    /// <summary>
    /// Creates the connection on first use or after Dispose has cleared it, then opens it whenever
    /// its state is not Open.
    /// </summary>
    private void EnsureConnect()
    {
        if (_Connection is null)
        {
            var builer = new TDengineConnectionStringBuilder();
            // The connection string comes from BuildConnectionString, so only the settings that
            // method writes reach the driver, and the default port 6030 is left implicit.
            _Connection = new TDengine.Taos.TDengineConnection(builer.BuildConnectionString(_TDengineInfo));
        }
        if (_Connection.State != ConnectionState.Open)
        {
            _Connection.Open();
            // Each fresh open restarts parameter naming, so the next NextParaName returns "@p0"
            // again.
            _ParaIndex = 0;
        }
    }

    private TDengineCommand CreateCommand(string sql, params TDengineParameter[] parameters)
    {
        EnsureConnect();
        var command = _Connection.CreateCommand();
        // ResolveCommandText returns the SQL text to send and, through plist, the parameter names
        // it found; when plist is null no parameters are bound, even if some were passed.
        command.CommandText = ParameterItem.ResolveCommandText(sql, out var plist);
        if (plist is not null)
        {
            // Passed parameters are indexed by name ignoring case, so a placeholder named p0 picks
            // up a parameter named P0. A new TDengineParameter is built for each name in plist, in
            // plist order, carrying only the matched value.
            var ps = parameters.MapBy(x => x.ParameterName, false, StringComparer.OrdinalIgnoreCase);
            command.Parameters.AddRange(plist.Select(p => new TDengineParameter(p.Name, ps[p.Name]?.Value)).ToArray());
        }
        return command as TDengineCommand;
    }

    /// <inheritdoc />
    public void Backup(NameValueCollection options)
    {
        // The command kind is written into the caller's collection, so the options passed in are
        // changed and keep cmd=backup afterwards.
        options["cmd"] = "backup";
        var command = MaintenanceCommand.Parse(options);
        // On a failed parse nothing runs, and the parse error becomes the inner exception of an
        // ArgumentException.
        if (command.IsSuccess)
        {
            command.Result.Run(this);
            return;
        }
        throw new ArgumentException("参数解析出错", command.Exception);
    }

    /// <inheritdoc />
    public async Task BackupAsync(NameValueCollection options, CancellationToken token)
    {
        options["cmd"] = "backup";
        var command = MaintenanceCommand.Parse(options);
        if (command.IsSuccess)
        {
            await command.Result.RunAsync(this, token);
            return;
        }
        // Because this method is async, a parse failure reaches the caller as a faulted task
        // rather than a synchronous throw.
        throw new ArgumentException("参数解析出错", command.Exception);
    }

    /// <inheritdoc />
    public IDbSQLSession ChangeDatabase(string database)
    {
        // Builds a separate session with the same host, port, user, password and protocol and the
        // new database name; this session is left unchanged.
        var session = new TDengineSession(_SessionBuilder, new TDengineInfo(_TDengineInfo.Host, _TDengineInfo.Port, _TDengineInfo.User, _TDengineInfo.Password, database, _TDengineInfo.Protocol!));
        // The new session has no connection yet, so it must be opened here before ChangeDatabase
        // can be called on it.
        session.EnsureConnect();
        session._Connection.ChangeDatabase(database);
        return session;
    }

    /// <inheritdoc />
    public void Commit()
    {
        // No transaction is sent to the server; commit only restarts parameter naming, and only
        // once a connection has been created.
        if (_Connection is not null)
            _ParaIndex = 0;
    }

    /// <inheritdoc />
    public Task CommitAsync(CancellationToken token)
    {
        if (_Connection is not null)
            _ParaIndex = 0;
        // The task is already complete, because the reset happens synchronously before it is
        // returned.
        return Task.CompletedTask;
    }

    /// <summary>
    /// Replication, merging, last-row ids, bulk inserts and purging are not supported by this
    /// session, and each of these members throws NotSupportedException on every call.
    /// </summary>
    public IReplicator CreateReplicator(string table, params string[] columns) { throw new NotSupportedException(); }

    /// <inheritdoc />
    public IDataMerger CreateMerger(string table, string updateTimestampColumnName = null!)
    {
        throw new NotSupportedException();
    }

    /// <inheritdoc />
    public void Dispose()
    {
        // Closing and clearing the connection lets a later call on this session build and open a
        // new one through EnsureConnect.
        if (_Connection is not null)
        {
            _Connection.Close();
            _Connection = null!;
        }
    }

    public int Execute(string sql, params TDengineParameter[] parameters)
    {
        try
        {
            return CreateCommand(sql, parameters).ExecuteNonQuery();
        }
        catch (Exception ex) { throw ex.Throw(sql, parameters); }
    }

    /// <inheritdoc />
    public async Task<int> ExecuteAsync(string sql, CancellationToken token, params TDengineParameter[] parameters)
    {
        try
        {
            // The token is passed to the driver's async execution, but CreateCommand opens the
            // connection synchronously before that.
            return await CreateCommand(sql, parameters).ExecuteNonQueryAsync(token);
        }
        catch (Exception ex) { throw ex.Throw(sql, parameters); }
    }

    /// <inheritdoc />
    public T ExecuteScalar<T>(string sql, params TDengineParameter[] parameters)
    {
        try
        {
            // The conversion to T is done by the base ReadScalar, and because it runs inside the
            // try, its errors are wrapped the same way as command failures.
            return ReadScalar<T>(CreateCommand(sql, parameters));
        }
        catch (Exception ex) { throw ex.Throw(sql, parameters); }
    }

    public async Task<T> ExecuteScalarAsync<T>(string sql, CancellationToken token, params TDengineParameter[] parameters)
    {
        try
        {
            return await ReadScalarAsync<T>(CreateCommand(sql, parameters), token);
        }
        catch (Exception ex) { throw ex.Throw(sql, parameters); }
    }

    /// <inheritdoc />
    public long? GetLastRowId(string table) { throw new NotSupportedException(); }

    public void InsertBulkBy(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool> before, Func<ISQLSession, bool> after) { throw new NotSupportedException(); }
    public Task InsertBulkByAsync(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool> before, Func<ISQLSession, bool> after, CancellationToken token) { throw new NotSupportedException(); }

    /// <inheritdoc />
    public IExecutor NewExecutor(string command)
    {
        return new TDengineExecutor(this, command);
    }

    /// <inheritdoc />
    public void Purge()
    {
        throw new NotSupportedException();
    }

    /// <inheritdoc />
    public Task PurgeAsync(CancellationToken token)
    {
        throw new NotSupportedException();
    }

    public void Read(string sql, Action<DbDataReader> action, params TDengineParameter[] parameters)
    {
        try
        {
            // CreateCommand is called inside the try, so connection and parameter-binding errors
            // are wrapped with the SQL just like execution errors.
            Read(CreateCommand(sql, parameters), action);
        }
        catch (Exception ex) { throw ex.Throw(sql, parameters); }
    }

    /// <inheritdoc />
    public void Read(string sql, IDataRowHandler handler, params TDengineParameter[] parameters)
    {
        try
        {
            Read(CreateCommand(sql, parameters), handler);
        }
        catch (Exception ex) { throw ex.Throw(sql, parameters); }
    }

    /// <inheritdoc />
    public IRowIterator ReadRowIterator(string sql, params TDengineParameter[] parameters)
    {
        try
        {
            return ReadRowIterator(CreateCommand(sql, parameters));
        }
        catch (Exception ex) { throw ex.Throw(sql, parameters); }
    }

    public IReadOnlyCollection<T> Read<T>(string sql, Func<DbDataReader, T> handler, params TDengineParameter[] parameters)
    {
        try
        {
            return Read(CreateCommand(sql, parameters), handler);
        }
        catch (Exception ex) { throw ex.Throw(sql, parameters); }
    }

    /// <inheritdoc />
    public void Read(string sql, IRowReader reader, params TDengineParameter[] parameters)
    {
        try
        {
            Read(CreateCommand(sql, parameters), reader);
        }
        catch (Exception ex) { throw ex.Throw(sql, parameters); }
    }

    /// <inheritdoc />
    public async Task ReadAsync(string sql, Action<DbDataReader> action, CancellationToken token, params TDengineParameter[] parameters)
    {
        try
        {
            await ReadAsync(CreateCommand(sql, parameters), action, token);
        }
        catch (Exception ex) { throw ex.Throw(sql, parameters); }
    }

    /// <inheritdoc />
    public async Task ReadAsync(string sql, IDataRowHandler handler, CancellationToken token, params TDengineParameter[] parameters)
    {
        try
        {
            await ReadAsync(CreateCommand(sql, parameters), handler, token);
        }
        catch (Exception ex) { throw ex.Throw(sql, parameters); }
    }

    /// <inheritdoc />
    public async Task<IRowIterator> ReadRowIteratorAsync(string sql, CancellationToken token, params TDengineParameter[] parameters)
    {
        try
        {
            return await ReadRowIteratorAsync(CreateCommand(sql, parameters));
        }
        catch (Exception ex) { throw ex.Throw(sql, parameters); }
    }

    /// <inheritdoc />
    public async Task<IReadOnlyCollection<T>> ReadAsync<T>(string sql, Func<DbDataReader, T> handler, CancellationToken token, params TDengineParameter[] parameters)
    {
        try
        {
            return await ReadAsync(CreateCommand(sql, parameters), handler, token);
        }
        catch (Exception ex) { throw ex.Throw(sql, parameters); }
    }

    /// <inheritdoc />
    public async Task ReadAsync(string sql, IRowReader reader, CancellationToken token, params TDengineParameter[] parameters)
    {
        try
        {
            await ReadAsync(CreateCommand(sql, parameters), reader);
        }
        catch (Exception ex) { throw ex.Throw(sql, parameters); }
    }

    /// <inheritdoc />
    public T ReadFirst<T>(string sql, Func<DbDataReader, T> handler, params TDengineParameter[] parameters)
    {
        try
        {
            return ReadFirst(CreateCommand(sql, parameters), handler);
        }
        catch (Exception ex) { throw ex.Throw(sql, parameters); }
    }

    /// <inheritdoc />
    public async Task<T> ReadFirstAsync<T>(string sql, Func<DbDataReader, T> handler, CancellationToken token, params TDengineParameter[] parameters)
    {
        try
        {
            return await ReadFirstAsync(CreateCommand(sql, parameters), handler, token);
        }
        catch (Exception ex) { throw ex.Throw(sql, parameters); }
    }

    /// <inheritdoc />
    public void ReadWhile(string sql, Func<DbDataReader, bool> action, params TDengineParameter[] parameters)
    {
        try
        {
            ReadWhile(CreateCommand(sql, parameters), action);
        }
        catch (Exception ex) { throw ex.Throw(sql, parameters); }
    }

    /// <inheritdoc />
    public async Task ReadWhileAsync(string sql, Func<DbDataReader, bool> action, CancellationToken token, params TDengineParameter[] parameters)
    {
        try
        {
            await ReadWhileAsync(CreateCommand(sql, parameters), action, token);
        }
        catch (Exception ex) { throw ex.Throw(sql, parameters); }
    }

    /// <inheritdoc />
    public void Restore(NameValueCollection options)
    {
        // As with Backup, the caller's options are changed in place, here to cmd=restore, before
        // MaintenanceCommand parses them.
        options["cmd"] = "restore";
        var command = MaintenanceCommand.Parse(options);
        if (command.IsSuccess)
        {
            command.Result.Run(this);
            return;
        }
        throw new ArgumentException("参数解析出错", command.Exception);
    }

    /// <inheritdoc />
    public async Task RestoreAsync(NameValueCollection options, CancellationToken token)
    {
        options["cmd"] = "restore";
        var command = MaintenanceCommand.Parse(options);
        if (command.IsSuccess)
        {
            await command.Result.RunAsync(this, token);
            return;
        }
        throw new ArgumentException("参数解析出错", command.Exception);
    }

    /// <inheritdoc />
    public void Rollback()
    {
        // Like Commit, rollback sends nothing to the server and only restarts parameter naming
        // once a connection exists.
        if (_Connection is not null)
            _ParaIndex = 0;
    }

    /// <inheritdoc />
    public Task RollbackAsync(CancellationToken token)
    {
        if (_Connection is not null)
            _ParaIndex = 0;
        return Task.CompletedTask;
    }

}
