/*
 * Runs SQL against SQL Server over one SqlConnection that is opened lazily and, once open, always
 * holds a transaction. EnsureConnect opens the connection, begins the transaction, reads the
 * server version and resets the parameter counter. CreateCommand calls EnsureConnect, so every
 * query, scalar and bulk copy is enlisted in that transaction. Each public query method wraps
 * failures with SQLException.Throw, passing along the SQL and its parameters. Commit and Rollback
 * end the current transaction and immediately begin the next one, so changes persist only through
 * a commit. Backup and Restore instead work on a separate unpooled connection switched to master.
 */
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;
using Microsoft.Data.SqlClient;

namespace Evmedex.Data.SqlServer;

internal sealed class SqlServerSession(SqlServerSessionBuilder sessionBuilder, string connectionString)
    : SQLSessionBase, IDbSQLSession
{
    /// <summary>
    /// Matches an explicit "Encrypt=" entry with any value anywhere in the string, case-insensitive,
    /// bounded by start or a semicolon.
    /// </summary>
    private static readonly Regex _Encrypt = new(@"(?:^|;)\s*Encrypt\s*=",
        RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private static readonly Regex _VersionRegex = new(@"^(Microsoft\s+SQL\s+Server\s+\d+)\s",
        RegexOptions.Compiled | RegexOptions.IgnoreCase);

    private readonly SqlServerSessionBuilder _SessionBuilder = sessionBuilder;
    private readonly string _ConnectionString = connectionString;

    /// <summary>
    /// Null until the first command connects the session, and null again after Dispose;
    /// _Transaction is replaced on every open, Commit and Rollback.
    /// </summary>
    private SqlConnection? _Connection;
    private SqlTransaction? _Transaction;

    private string? _Version;
    private int _ParaIndex;

    /// <summary>
    /// False before the first command has run and after Dispose.
    /// </summary>
    public bool Available => _Connection is not null && _Connection.State == ConnectionState.Open;

    /// <summary>
    /// DatabaseName and Connection dereference _Connection without a check, so they are only
    /// meaningful once a command has connected the session.
    /// </summary>
    public string DatabaseName => _Connection!.Database;
    public DbConnection Connection => _Connection!;
    public string? Version => _Version;

    public string NextParaName => $"@p{_ParaIndex++}";
    public IDbSQLSessionBuilder Builder => _SessionBuilder;

    protected override IFieldInfoRegistry FieldInfoRegistry => _SessionBuilder.Provider.FieldInfoRegistry;

    // 确保连接打开了
    private void EnsureConnect()
    {
        // The first call creates the connection object; later calls reuse it until Dispose clears
        // it.
        if (_Connection is null)
        {
            var cs = _ConnectionString;
            // When the string has no Encrypt entry, Encrypt=false is appended; an existing Encrypt
            // entry is kept as given.
            if (!_Encrypt.Match(cs).Success)
            {
                cs = _ConnectionString + ";Encrypt=false";
            }

            _Connection = new SqlConnection(cs);
        }

        // Open runs only when the connection is not already open. BeginTransaction must come
        // before the version query, because CreateCommand attaches _Transaction to every command.
        // The query itself goes through ReadFirst, which re-enters EnsureConnect, finds the
        // connection open by then and does not recurse.
        if (_Connection.State != ConnectionState.Open)
        {
            _Connection.Open();
            _Transaction = _Connection.BeginTransaction();

            var m = _VersionRegex.Match(ReadFirst("SELECT @@VERSION;", r => r.GetString(0)));
            // When the text does not match, _Version keeps its previous value, which is null on
            // the first open.
            if (m.Success)
            {
                _Version = m.Groups[1].Value;
            }

            _ParaIndex = 0;
        }
    }

    // 创建命令
    private SqlCommand CreateCommand(string sql, params SqlParameter[] parameters)
    {
        EnsureConnect();
        var command = _Connection!.CreateCommand();
        command.Transaction = _Transaction;
        command.CommandText = sql;
        // A timeout of 0 means the client never cancels a command for taking too long.
        command.CommandTimeout = 0;
        // A null or empty parameters array leaves the command with no parameters.
        if (parameters is not null && parameters.Length != 0)
        {
            command.Parameters.AddRange(parameters);
        }

        return command;
    }

    // 创建SqlBulkCopy
    public SqlBulkCopy CreateSqlBulkCopy()
    {
        EnsureConnect();
        // The bulk copy uses the session's connection and current transaction and takes a table
        // lock; the caller disposes it.
        return new SqlBulkCopy(_Connection!, SqlBulkCopyOptions.TableLock, _Transaction);
    }

    /// <summary>
    /// Like every read and execute method below, this builds its command through CreateCommand and
    /// rethrows any failure as SQLException.Throw(ex, sql, parameters).
    /// </summary>
    public void Read(string sql, Action<DbDataReader> action, params SqlParameter[] parameters)
    {
        try
        {
            base.Read(CreateCommand(sql, parameters), action);
        }
        catch (Exception ex)
        {
            throw SQLException.Throw(ex, sql, parameters);
        }
    }

    public async Task ReadAsync(string sql, Action<DbDataReader> action, CancellationToken token,
        params SqlParameter[] parameters)
    {
        try
        {
            // The reader stays open while action runs on each row and is disposed once the loop
            // ends or throws.
            using var reader = await CreateCommand(sql, parameters).ExecuteReaderAsync(token);
            while (await reader.ReadAsync(token))
            {
                action(reader);
            }
        }
        catch (Exception ex)
        {
            throw SQLException.Throw(ex, sql, parameters);
        }
    }

    /// <summary>
    /// Every row's handler result is collected into a list before the method returns, so the whole
    /// result set is held in memory; no rows yields an empty list.
    /// </summary>
    public IReadOnlyList<T> Read<T>(string sql, Func<DbDataReader, T> handler,
        params SqlParameter[] parameters)
    {
        try
        {
            var list = new List<T>();
            using (var reader = CreateCommand(sql, parameters).ExecuteReader())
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
            throw SQLException.Throw(ex, sql, parameters);
        }
    }

    public async Task<IReadOnlyList<T>> ReadAsync<T>(string sql, Func<DbDataReader, T> handler,
        CancellationToken token,
        params SqlParameter[] parameters)
    {
        try
        {
            var list = new List<T>();
            using (var reader = await CreateCommand(sql, parameters).ExecuteReaderAsync(token))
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
            throw SQLException.Throw(ex, sql, parameters);
        }
    }

    public void Read(string sql, IRowReader reader, params SqlParameter[] parameters)
    {
        try
        {
            base.Read(CreateCommand(sql, parameters), reader);
        }
        catch (Exception ex)
        {
            throw SQLException.Throw(ex, sql, parameters);
        }
    }

    public async Task ReadAsync(string sql, IRowReader reader, CancellationToken token,
        params SqlParameter[] parameters)
    {
        try
        {
            await base.ReadAsync(CreateCommand(sql, parameters), reader);
        }
        catch (Exception ex)
        {
            throw SQLException.Throw(ex, sql, parameters);
        }
    }

    public void Read(string sql, IDataRowHandler handler, params SqlParameter[] parameters)
    {
        try
        {
            base.Read(CreateCommand(sql, parameters), handler);
        }
        catch (Exception ex)
        {
            throw SQLException.Throw(ex, sql, parameters);
        }
    }

    public IRowIterator ReadRowIterator(string sql, params SqlParameter[] parameters)
    {
        try
        {
            return base.ReadRowIterator(CreateCommand(sql, parameters));
        }
        catch (Exception ex)
        {
            throw SQLException.Throw(ex, sql, parameters);
        }
    }

    public async Task ReadAsync(string sql, IDataRowHandler handler, CancellationToken token,
        params SqlParameter[] parameters)
    {
        try
        {
            await base.ReadAsync(CreateCommand(sql, parameters), handler, token);
        }
        catch (Exception ex)
        {
            throw SQLException.Throw(ex, sql, parameters);
        }
    }

    public async Task<IRowIterator> ReadRowIteratorAsync(string sql, CancellationToken token,
        params SqlParameter[] parameters)
    {
        try
        {
            return await base.ReadRowIteratorAsync(CreateCommand(sql, parameters));
        }
        catch (Exception ex)
        {
            throw SQLException.Throw(ex, sql, parameters);
        }
    }

    public T? ReadFirst<T>(string sql, Func<DbDataReader, T> handler, params SqlParameter[] parameters)
    {
        try
        {
            return base.ReadFirst(CreateCommand(sql, parameters), handler);
        }
        catch (Exception ex)
        {
            throw SQLException.Throw(ex, sql, parameters);
        }
    }

    public async Task<T?> ReadFirstAsync<T>(string sql, Func<DbDataReader, T> handler, CancellationToken token,
        params SqlParameter[] parameters)
    {
        try
        {
            return await base.ReadFirstAsync(CreateCommand(sql, parameters), handler, token);
        }
        catch (Exception ex)
        {
            throw SQLException.Throw(ex, sql, parameters);
        }
    }

    public void ReadWhile(string sql, Func<DbDataReader, bool> action, params SqlParameter[] parameters)
    {
        try
        {
            base.ReadWhile(CreateCommand(sql, parameters), action);
        }
        catch (Exception ex)
        {
            throw SQLException.Throw(ex, sql, parameters);
        }
    }

    public async Task ReadWhileAsync(string sql, Func<DbDataReader, bool> action, CancellationToken token,
        params SqlParameter[] parameters)
    {
        try
        {
            await base.ReadWhileAsync(CreateCommand(sql, parameters), action, token);
        }
        catch (Exception ex)
        {
            throw SQLException.Throw(ex, sql, parameters);
        }
    }

    /// <summary>
    /// Returns the affected-row count from ExecuteNonQuery; the change is kept only if Commit is
    /// called later.
    /// </summary>
    public int Execute(string sql, params SqlParameter[] parameters)
    {
        try
        {
            return CreateCommand(sql, parameters).ExecuteNonQuery();
        }
        catch (Exception ex)
        {
            throw SQLException.Throw(ex, sql, parameters);
        }
    }

    public async Task<int> ExecuteAsync(string sql, CancellationToken token,
        params SqlParameter[] parameters)
    {
        try
        {
            return await CreateCommand(sql, parameters).ExecuteNonQueryAsync(token);
        }
        catch (Exception ex)
        {
            throw SQLException.Throw(ex, sql, parameters);
        }
    }

    public T? ExecuteScalar<T>(string sql, params SqlParameter[] parameters)
    {
        try
        {
            return base.ReadScalar<T>(CreateCommand(sql, parameters));
        }
        catch (Exception ex)
        {
            throw SQLException.Throw(ex, sql, parameters);
        }
    }

    public async Task<T?> ExecuteScalarAsync<T>(string sql, CancellationToken token,
        params SqlParameter[] parameters)
    {
        try
        {
            return await base.ReadScalarAsync<T>(CreateCommand(sql, parameters), token);
        }
        catch (Exception ex)
        {
            throw SQLException.Throw(ex, sql, parameters);
        }
    }

    // 从配置中获取文件名
    private static bool TryGetFullPath(NameValueCollection options,
        [NotNullWhen(true)] out string? fullPath)
    {
        // Keys are compared lower-cased, so "FullPath" and "FULLPATH" both match. The first
        // matching key decides the result, which is false when its value is null.
        foreach (var key in options.AllKeys)
        {
            switch (key.ToLower())
            {
                case "fullpath":
                    fullPath = options[key];
                    return fullPath is not null;
            }
        }

        fullPath = null;
        return false;
    }

    // 备份数据库
    public void Backup(NameValueCollection? options)
    {
        // An existing file at the path is deleted first; otherwise the parent directory is created
        // when it is missing.
        if (TryGetFullPath(options, out var fullPath))
        {
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
            else
            {
                var dir = Path.GetDirectoryName(fullPath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
            }

            // A separate connection is used, so the backup runs outside the session's open
            // transaction. Pooling=false makes disposing it close the physical connection instead
            // of returning it to the pool.
            var ncs = $"{_ConnectionString};Pooling=false";
            using (var connection = new SqlConnection(ncs))
            {
                connection.Open();

                // The database to back up is the one the connection string opens, read before the
                // connection switches to master.
                var dbname = connection.Database;
                connection.ChangeDatabase("master");
                var command = connection.CreateCommand();
                // Doubling "]" and "'" keeps the name and path inside their brackets and quotes;
                // for example, the path a'b.bak is written as 'a''b.bak'.
                command.CommandText =
                    $"BACKUP DATABASE [{dbname.Replace("]", "]]")}] TO DISK='{fullPath.Replace("'", "''")}' WITH COMPRESSION";
                // 0 means no time limit, so a large backup is not cut off by the client.
                command.CommandTimeout = 0;
                command.CommandType = CommandType.Text;
                command.ExecuteNonQuery();
            }
        }
        else
        {
            // Reached when options has no non-null fullpath entry.
            throw new ArgumentException("未设置备份文件名", nameof(fullPath));
        }
    }

    // 异步备份数据库
    public async Task BackupAsync(NameValueCollection? options, CancellationToken token)
    {
        // Takes the same steps as Backup; only the BACKUP statement is awaited, while the file
        // work and Open stay synchronous.
        if (TryGetFullPath(options, out var fullPath))
        {
            if (File.Exists(fullPath))
            {
                File.Delete(fullPath);
            }
            else
            {
                var dir = Path.GetDirectoryName(fullPath);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
            }

            var ncs = $"{_ConnectionString};Pooling=false";
            using (var connection = new SqlConnection(ncs))
            {
                connection.Open();

                var dbname = connection.Database;
                connection.ChangeDatabase("master");
                var command = connection.CreateCommand();
                command.CommandText =
                    $"BACKUP DATABASE [{dbname.Replace("]", "]]")}] TO DISK='{fullPath.Replace("'", "''")}' WITH COMPRESSION";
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

    // 切换数据库
    public IDbSQLSession ChangeDatabase(string database)
    {
        // Returns a new session with its own connection and transaction, switched to the given
        // database. This session is not changed, and the caller must dispose the returned one.
        var session = new SqlServerSession(_SessionBuilder, _ConnectionString);
        session.EnsureConnect();
        session._Connection!.ChangeDatabase(database);
        return session;
    }

    // 提交事务
    public void Commit()
    {
        // Does nothing before the first connect. Afterwards, a new transaction begins at once, so
        // later commands still have one to join.
        if (_Connection is not null)
        {
            _Transaction?.Commit();
            _Transaction = _Connection.BeginTransaction();
            _ParaIndex = 0;
        }
    }

    // 异步提交事务
    public async Task CommitAsync(CancellationToken token)
    {
        if (_Connection is not null)
        {
            if (_Transaction is not null)
            {
                await _Transaction.CommitAsync(token);
            }

            // BeginTransactionAsync returns a DbTransaction, which is cast back to SqlTransaction.
            _Transaction = (await _Connection.BeginTransactionAsync(token)) as SqlTransaction;
            _ParaIndex = 0;
        }
    }

    /// <summary>
    /// Replicators and mergers are not provided by this session and throw NotSupportedException.
    /// </summary>
    public IReplicator CreateReplicator(string table, params string[] columns)
    {
        throw new NotSupportedException();
    }

    public IDataMerger CreateMerger(string table, string? updateTimestampColumnName = null)
    {
        throw new NotSupportedException();
    }

    // 释放资源
    public void Dispose()
    {
        // Closes the connection without committing; SqlConnection.Close rolls back a pending
        // transaction, so work done since the last Commit is lost. Using the session again makes
        // EnsureConnect open a new connection.
        if (_Connection is not null)
        {
            _Connection.Close();
            _Connection = null;
        }
    }

    // 获取自动编号列的最后一个值
    public long? GetLastRowId(string table)
    {
        // IDENT_CURRENT reports the last identity value for the named table, which is passed as a
        // parameter, with null sent as an empty string. If the scalar comes back null,
        // Convert.ToInt64 turns it into 0.
        object result = ExecuteScalar<decimal?>("SELECT IDENT_CURRENT(@table)",
            new SqlParameter("@table", table ?? string.Empty))!;
        return Convert.ToInt64(result);
    }

    // 批量插入数据
    public void InsertBulkBy(string tableName, DataRow[] rows, int offset, int length,
        Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after)
    {
        // Connecting first makes sure a transaction exists for the bulk copy and for Rollback in
        // the catch block.
        EnsureConnect();
        try
        {
            var needCommit = false;
            if (before is not null)
            {
                // before and after each report whether a commit is wanted; their results are
                // OR-ed, so either one is enough to trigger Commit.
                needCommit = before(this);
            }

            // Only an empty rows array skips the copy. An offset past the end still sends an empty
            // array.
            if (rows.Length != 0)
            {
                using var sbc = new SqlBulkCopy(_Connection!, SqlBulkCopyOptions.TableLock, _Transaction)
                {
                    DestinationTableName = tableName
                };

                // Skip and Take clamp out-of-range values: with 10 rows, offset 8 and length 5,
                // only rows 8 and 9 are written.
                sbc.WriteToServer(rows.Skip(offset).Take(length).ToArray());
            }

            if (after is not null)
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
            // Any failure, including one thrown by a callback, rolls back the session transaction,
            // which also begins a fresh one, and then rethrows the original exception.
            Rollback();
            throw;
        }
    }

    // 批量插入数据
    public async Task InsertBulkByAsync(string tableName, DataRow[] rows, int offset, int length,
        Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after, CancellationToken token)
    {
        // Follows InsertBulkBy step for step, except that the copy and the commit are awaited; the
        // rollback in the catch block stays synchronous.
        EnsureConnect();
        try
        {
            bool needCommit = false;
            if (before is not null)
            {
                needCommit = before(this);
            }

            if (rows.Length != 0)
            {
                using var sbc = new SqlBulkCopy(_Connection!, SqlBulkCopyOptions.TableLock, _Transaction)
                {
                    DestinationTableName = tableName
                };

                await sbc.WriteToServerAsync(rows.Skip(offset).Take(length).ToArray(), token);
            }

            if (after is not null)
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

    public IExecutor NewExecutor(string command)
    {
        return new SqlServerExecutor(this, command);
    }

    // 清理收缩数据库磁盘
    public void Purge()
    {
        // Purging is not provided, and both variants throw NotSupportedException.
        throw new NotSupportedException();
    }

    // 异步清理收缩数据库磁盘
    public Task PurgeAsync(CancellationToken token)
    {
        throw new NotSupportedException();
    }

    // 还原数据库
    public void Restore(NameValueCollection? options)
    {
        // Restore needs an existing file; a missing file raises an ArgumentException whose message
        // includes the path.
        if (TryGetFullPath(options, out var fullPath))
        {
            if (File.Exists(fullPath))
            {
                var ncs = $"{_ConnectionString};Pooling=false";
                using (var connection = new SqlConnection(ncs))
                {
                    connection.Open();

                    // The database named by the connection string is the one taken offline,
                    // dropped and then restored under the same name.
                    var dbname = connection.Database;
                    var quotedName = $"[{dbname.Replace("]", "]]")}]";
                    var quotedPath = fullPath.Replace("'", "''");

                    // DROP DATABASE会削掉设置的权限,导致无法还原
                    // 需要数据库先offline,然后DROP,RESTORE
                    var sqls = new[]
                    {
                        $"ALTER DATABASE {quotedName} SET OFFLINE WITH ROLLBACK IMMEDIATE",
                        $"DROP DATABASE {quotedName}",
                        $"RESTORE DATABASE {quotedName} FROM DISK='{quotedPath}' WITH REPLACE"
                    };

                    // SQL Server will not take offline or drop a database that the current
                    // connection is using, so the connection moves to master first.
                    connection.ChangeDatabase("master");
                    // The statements run in order with no timeout; a failure stops the remaining
                    // ones, and the exception propagates unwrapped.
                    foreach (var sql in sqls)
                    {
                        var command = new SqlCommand(sql, connection)
                        {
                            CommandTimeout = 0,
                            CommandType = CommandType.Text
                        };

                        command.ExecuteNonQuery();
                    }
                }
            }
            else
            {
                throw new ArgumentException("未发现备份文件" + fullPath, nameof(fullPath));
            }
        }
        else
        {
            throw new ArgumentException("未设置备份文件名", nameof(fullPath));
        }
    }

    public async Task RestoreAsync(NameValueCollection? options, CancellationToken token)
    {
        // Takes the same steps as Restore; each statement is awaited, while Open stays
        // synchronous.
        if (TryGetFullPath(options, out var fullPath))
        {
            if (File.Exists(fullPath))
            {
                var ncs = $"{_ConnectionString};Pooling=false";
                using (var connection = new SqlConnection(ncs))
                {
                    connection.Open();
                    var dbname = connection.Database;
                    var quotedName = $"[{dbname.Replace("]", "]]")}]";
                    var quotedPath = fullPath.Replace("'", "''");

                    // DROP DATABASE会削掉设置的权限,导致无法还原
                    // 需要数据库先offline,然后DROP,RESTORE
                    var sqls = new[]
                    {
                        $"ALTER DATABASE {quotedName} SET OFFLINE WITH ROLLBACK IMMEDIATE",
                        $"DROP DATABASE {quotedName}",
                        $"RESTORE DATABASE {quotedName} FROM DISK='{quotedPath}' WITH REPLACE"
                    };

                    connection.ChangeDatabase("master");
                    foreach (var sql in sqls)
                    {
                        var command = new SqlCommand(sql, connection)
                        {
                            CommandTimeout = 0,
                            CommandType = CommandType.Text
                        };

                        await command.ExecuteNonQueryAsync(token);
                    }
                }
            }
            else
            {
                throw new ArgumentException("未发现备份文件" + fullPath, nameof(fullPath));
            }
        }
        else
        {
            throw new ArgumentException("未设置备份文件名", nameof(fullPath));
        }
    }

    // 撤销事务
    public void Rollback()
    {
        // Mirrors Commit: it does nothing before the first connect, and otherwise begins a new
        // transaction and resets the parameter counter.
        if (_Connection is not null)
        {
            _Transaction?.Rollback();
            _Transaction = _Connection.BeginTransaction();
            _ParaIndex = 0;
        }
    }

    // 异步撤销事务
    public async Task RollbackAsync(CancellationToken token)
    {
        if (_Connection is not null)
        {
            if (_Transaction is not null)
            {
                await _Transaction.RollbackAsync(token);
            }

            _Transaction = (await _Connection.BeginTransactionAsync(token)) as SqlTransaction;
            _ParaIndex = 0;
        }
    }
}
