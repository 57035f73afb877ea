/*
 * Runs SQL against PostgreSQL or Greenplum over one lazily opened Npgsql connection that normally
 * carries an open transaction. Every query or command method builds its command through
 * CreateCommand, which calls EnsureConnect first. EnsureConnect opens the connection, begins a
 * transaction, parses the server version and, once per session, builds a map from table names to
 * currval queries that GetLastRowId uses. Changes stay in the transaction until Commit or
 * Rollback, each of which ends it, begins the next one and resets the counter behind NextParaName.
 * Purge instead drops the transaction so that VACUUM can run.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Npgsql;

namespace Evmedex.Data.Postgres
{
    internal sealed class PostgreSQLSession : SQLSessionBase, IDbSQLSession
    {
        /// <summary>
        /// Group 1 takes the version after the leading PostgreSQL word, up to whitespace or a
        /// comma. Group 2 matches only when a parenthesised Greenplum Database part follows, and
        /// takes that version. For example, "PostgreSQL 14.5 on x86_64..." gives 14.5, and group 2
        /// is unmatched.
        /// </summary>
        private static readonly Regex _VersionPattern = new Regex(@"^PostgreSQL\s+([^\s^\,]+)[\s\,](?:\(Greenplum\s+Database\s+([^\s^\,]+)[\s\,])?", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline);
        private readonly PostgreSQLSessionBuilder _SessionBuilder;
        private readonly string _ConnectionString;
        /// <summary>
        /// Built on the first connect and reused through ??= if the connection is created again;
        /// Dispose disposes it.
        /// </summary>
        private NpgsqlDataSource? _DataSource;
        private NpgsqlConnection? _Connection;
        /// <summary>
        /// Every command created by CreateCommand is enlisted in this transaction; Commit and
        /// Rollback replace it, and Purge sets it to null.
        /// </summary>
        private NpgsqlTransaction? _Transaction;
        /// <summary>
        /// Maps table names to a SELECT currval query, keyed both bare and schema-qualified and
        /// compared ignoring case; EnsureConnect fills it and GetLastRowId reads it.
        /// </summary>
        private Dictionary<string, string>? _Sequences;
        private bool _IsGreemplum;
        private string? _Version;
        private string? _GPVersion;
        /// <summary>
        /// Counter behind NextParaName; it is reset to zero when a connection opens and after each
        /// commit or rollback.
        /// </summary>
        private int _ParaIndex;

        public PostgreSQLSession(PostgreSQLSessionBuilder sessionBuilder, string connectionString)
        {
            _SessionBuilder = sessionBuilder;
            _ConnectionString = connectionString;
        }

        /// <summary>
        /// True only while a connection exists and is open; because sessions connect lazily, a new
        /// session reports false until its first command.
        /// </summary>
        public bool Available => _Connection is not null && _Connection.State == ConnectionState.Open;

        /// <summary>
        /// These members assume the session has already connected; GPVersion stays null unless the
        /// server's version string named Greenplum.
        /// </summary>
        public string DatabaseName => _Connection!.Database;

        public string Version => _Version!;

        public string GPVersion => _GPVersion!;

        public bool IsGreenplum => _IsGreemplum;

        public DbConnection Connection => _Connection!;

        public string NextParaName => $"@p{_ParaIndex++}";

        public IDbSQLSessionBuilder Builder => _SessionBuilder;

        protected override IFieldInfoRegistry FieldInfoRegistry => _SessionBuilder.Provider.FieldInfoRegistry;

        /// <summary>
        /// Can be called repeatedly. The connection object is created once, and the open-time work
        /// (new transaction, counter reset, version parsing) runs only while the connection is not
        /// open, as on first use or after ChangeDatabase closed it. The attribute tells the
        /// compiler that the three fields are set afterwards.
        /// </summary>
        [MemberNotNull(nameof(_Connection), nameof(_Sequences), nameof(_Version))]
        private void EnsureConnect()
        {
            if (_Connection is null)
            {
                // The data source opts in to JSON of any CLR type, which AddJsonParameter<T> sends
                // as jsonb.
                _DataSource ??= new NpgsqlDataSourceBuilder(_ConnectionString).EnableDynamicJson().Build();
                _Connection = _DataSource.CreateConnection();
            }

            if (_Connection.State != ConnectionState.Open)
            {
                _Connection.Open();
                _Transaction = _Connection.BeginTransaction();
                _ParaIndex = 0;
                // The version query goes through CreateCommand and re-enters EnsureConnect, which
                // returns at once because the connection is already open; the query runs inside
                // the new transaction.
                string version = ReadFirst("SELECT version();", r => r.GetString(0));

                Match match = _VersionPattern.Match(version);

                _Version = match.Groups[1].Value;

                if (match.Groups[2].Success)
                {
                    _GPVersion = match.Groups[2].Value;
                    _IsGreemplum = true;
                }
                else
                {
                    _IsGreemplum = false;
                }

                // The map is built only once per session; ChangeDatabase clears it so that the
                // next connect reads the new database's columns.
                if (_Sequences is null)
                {
                    // Columns whose default starts with nextval( are taken as sequence-backed, and
                    // replacing that word turns the default into a query:
                    // nextval('t_id_seq'::regclass) becomes SELECT currval('t_id_seq'::regclass).
                    _Sequences = Read("SELECT table_schema, table_name, column_default FROM information_schema.columns WHERE SUBSTRING(column_default,1,8)='nextval(';", r => new
                    {
                        Schema = r.GetString(0),
                        Table = r.GetString(1),
                        Sequence = r.GetString(2).Replace("nextval", "SELECT currval"),
                    })
                    .SelectMany(x => new[]
                    {
                        new
                        {
                            // Each column gives two keys, the bare table name and schema.table, so
                            // lookups work either way. When several entries share a key, as with
                            // two sequence columns in one table or one table name in two schemas,
                            // the first one read wins.
                            x.Table,
                            x.Sequence
                        },
                        new
                        {
                            Table = string.Concat(x.Schema, '.', x.Table),
                            x.Sequence
                        },
                    })
                    .GroupBy(x => x.Table, StringComparer.OrdinalIgnoreCase)
                    .ToDictionary(g => g.Key, g => g.First().Sequence, StringComparer.OrdinalIgnoreCase);
                }
            }
        }

        /// <summary>
        /// Every command is enlisted in the session transaction and gets CommandTimeout 0, which in
        /// ADO.NET means no time limit; a null or empty parameter list adds nothing.
        /// </summary>
        private NpgsqlCommand CreateCommand(string sql, params NpgsqlParameter[] parameters)
        {
            EnsureConnect();
            NpgsqlCommand command = _Connection.CreateCommand();
            command.Transaction = _Transaction;
            command.CommandText = sql;
            command.CommandTimeout = 0;
            if (parameters is not null && parameters.Length > 0)
            {
                command.Parameters.AddRange(parameters);
            }

            return command;
        }

        /// <summary>
        /// 读取数据
        /// </summary>
        public void Read(string sql, Action<DbDataReader> action, params NpgsqlParameter[] parameters)
        {
            Read(CreateCommand(sql, parameters), action);
        }

        /// <summary>
        /// 读取数据
        /// </summary>
        public IReadOnlyCollection<T> Read<T>(string sql, Func<DbDataReader, T> handler, params NpgsqlParameter[] parameters)
        {
            return Read(CreateCommand(sql, parameters), handler);
        }

        /// <summary>
        /// 读取数据
        /// </summary>
        public void Read(string sql, IRowReader reader, params NpgsqlParameter[] parameters)
        {
            Read(CreateCommand(sql, parameters), reader);
        }

        /// <summary>
        /// 读取数据
        /// </summary>
        public void Read(string sql, IDataRowHandler handler, params NpgsqlParameter[] parameters)
        {
            Read(CreateCommand(sql, parameters), handler);
        }

        /// <summary>
        /// 创建行读取器
        /// </summary>
        public IRowIterator ReadRowIterator(string sql, params NpgsqlParameter[] parameters)
        {
            return ReadRowIterator(CreateCommand(sql, parameters));
        }

        public T? ReadFirst<T>(string sql, Func<DbDataReader, T> handler, params NpgsqlParameter[] parameters)
        {
            return ReadFirst(CreateCommand(sql, parameters), handler);
        }

        public void ReadWhile(string sql, Func<DbDataReader, bool> action, params NpgsqlParameter[] parameters)
        {
            ReadWhile(CreateCommand(sql, parameters), action);
        }

        /// <summary>
        /// 执行命令
        /// </summary>
        public int Execute(string sql, params NpgsqlParameter[] parameters)
        {
            // The statement runs inside the session transaction, so its changes reach other
            // connections only after Commit.
            return CreateCommand(sql, parameters).ExecuteNonQuery();
        }

        /// <summary>
        /// 执行命令，NULL 结果得到 default
        /// </summary>
        public T? ExecuteScalar<T>(string sql, params NpgsqlParameter[] parameters)
        {
            return ReadScalar<T>(CreateCommand(sql, parameters));
        }

        /// <summary>
        /// 异步读取数据
        /// </summary>
        /// <param name="sql">命令</param>
        /// <param name="action">读取处理委托</param>
        /// <param name="token">取消令牌</param>
        /// <param name="parameters">参数列表</param>
        /// <returns>任务</returns>
        public async Task ReadAsync(string sql, Action<DbDataReader> action, CancellationToken token, params NpgsqlParameter[] parameters)
        {
            // The using declaration disposes the reader when the method ends, including when the
            // callback throws or the token cancels the read.
            using var Reader = await CreateCommand(sql, parameters).ExecuteReaderAsync(token);

            while (await Reader.ReadAsync(token))
            {
                action(Reader);
            }
        }

        /// <summary>
        /// 异步读取数据
        /// </summary>
        /// <param name="sql">命令</param>
        /// <param name="handler">读取处理委托</param>
        /// <param name="token">取消令牌</param>
        /// <param name="parameters">参数列表</param>
        /// <returns>任务</returns>
        public async Task<IReadOnlyCollection<T>> ReadAsync<T>(string sql, Func<DbDataReader, T> handler, CancellationToken token, params NpgsqlParameter[] parameters)
        {
            using var Reader = await CreateCommand(sql, parameters).ExecuteReaderAsync(token);

            // index counts the rows read and is passed to CreateReadOnlyCollection, so the result
            // covers just those rows; with no rows it is zero.
            int index = 0;
            var container = new DynamicArray<T>(offset: 0, step: 1);

            while (await Reader.ReadAsync(token))
            {
                container.Set(index, handler(Reader));
                index++;
            }

            return container.CreateReadOnlyCollection(index);
        }

        /// <summary>
        /// 异步读取数据
        /// </summary>
        /// <param name="sql">命令</param>
        /// <param name="reader">行读取器</param>
        /// <param name="token">取消令牌</param>
        /// <param name="parameters">参数列表</param>
        /// <returns>任务</returns>
        public async Task ReadAsync(string sql, IRowReader reader, CancellationToken token, params NpgsqlParameter[] parameters)
        {
            await ReadAsync(CreateCommand(sql, parameters), reader);
        }

        /// <summary>
        /// 异步读取数据
        /// </summary>
        /// <param name="sql">命令</param>
        /// <param name="handler">数据行处理器</param>
        /// <param name="token">取消令牌</param>
        /// <param name="parameters">参数列表</param>
        /// <returns>任务</returns>
        public async Task ReadAsync(string sql, IDataRowHandler handler, CancellationToken token, params NpgsqlParameter[] parameters)
        {
            await ReadAsync(CreateCommand(sql, parameters), handler, token);
        }

        /// <summary>
        /// 异步创建行读取器
        /// </summary>
        /// <param name="sql">命令</param>
        /// <param name="token">取消令牌</param>
        /// <param name="parameters">参数列表</param>
        /// <returns>任务</returns>
        public async Task<IRowIterator> ReadRowIteratorAsync(string sql, CancellationToken token, params NpgsqlParameter[] parameters)
        {
            // The command runs on the session connection, while a separately opened connection is
            // handed to the iterator together with the reader. If running the command fails, that
            // extra connection is disposed before the error is rethrown.
            NpgsqlConnection connection = await DbConnectionFactory.CreateConnectionAsync(_ConnectionString, token);
            try
            {
                return new PostgreSQLRowIterator(this, connection, await CreateCommand(sql, parameters).ExecuteReaderAsync(token));
            }
            catch
            {
                await connection.DisposeAsync();
                throw;
            }
        }

        public async Task<T> ReadFirstAsync<T>(string sql, Func<DbDataReader, T> handler, CancellationToken token, params NpgsqlParameter[] parameters)
        {
            using var reader = await CreateCommand(sql, parameters).ExecuteReaderAsync(token);

            if (await reader.ReadAsync(token))
            {
                return handler(reader);
            }
            else
            {
                // An empty result gives default(T) rather than an exception.
                return default!;
            }
        }

        public async Task ReadWhileAsync(string sql, Func<DbDataReader, bool> action, CancellationToken token, params NpgsqlParameter[] parameters)
        {
            using var Reader = await CreateCommand(sql, parameters).ExecuteReaderAsync(token);

            // Reading stops at the end of the rows or as soon as the callback returns false; the
            // row on which it returned false is the last one handled.
            while (await Reader.ReadAsync(token) && action(Reader)) { }
        }

        /// <summary>
        /// 异步执行命令
        /// </summary>
        /// <param name="sql">命令</param>
        /// <param name="token">取消令牌</param>
        /// <param name="parameters">参数列表</param>
        /// <returns>任务</returns>
        public async Task<int> ExecuteAsync(string sql, CancellationToken token, params NpgsqlParameter[] parameters)
        {
            return await CreateCommand(sql, parameters).ExecuteNonQueryAsync(token);
        }

        /// <summary>
        /// 异步执行命令
        /// </summary>
        /// <typeparam name="T">返回结果类型</typeparam>
        /// <param name="sql">命令</param>
        /// <param name="token">取消令牌</param>
        /// <param name="parameters">参数列表</param>
        /// <returns>任务</returns>
        public async Task<T> ExecuteScalarAsync<T>(string sql, CancellationToken token, params NpgsqlParameter[] parameters)
        {
            // Unlike ExecuteScalar, the raw value is cast straight to T, so T must match the type
            // the provider returns for the result.
            return (T)(await CreateCommand(sql, parameters).ExecuteScalarAsync(token))!;
        }

        /// <summary>
        /// Backup, BackupAsync, Restore, RestoreAsync and CreateMerger are not provided by this
        /// session; each one throws NotSupportedException.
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
            // The new session shares only the builder and the connection string. It gets its own
            // data source, connection and transaction, and this session is left as it was.
            PostgreSQLSession newSession = new PostgreSQLSession(_SessionBuilder, _ConnectionString);
            newSession.EnsureConnect();
            newSession._Connection.ChangeDatabase(database);
            // ChangeDatabase reopens the connection, which ends the transaction begun above; closed
            // again, the connection is set up afresh on the new database by the next command.
            newSession._Connection.Close();
            // The map was read from the original database; clearing it makes the next
            // EnsureConnect rebuild it for the new one.
            newSession._Sequences = null;
            return newSession;
        }

        /// <summary>
        /// 提交修改
        /// </summary>
        public void Commit()
        {
            // Does nothing before the first connect. Otherwise it commits the pending work and at
            // once begins a fresh transaction, so later commands are enlisted again. After Purge,
            // _Transaction is null, so no commit happens and only the new transaction is started.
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

                // As in Commit, the next transaction is begun whether or not one existed, which
                // also ends the untransacted state left by Purge.
                _Transaction = await _Connection.BeginTransactionAsync(token);
                _ParaIndex = 0;
            }
        }

        /// <summary>
        /// 创建替换对象
        /// </summary>
        /// <param name="table">表名</param>
        /// <param name="columns">列名集合</param>
        /// <returns>替换对象</returns>
        public IReplicator CreateReplicator(string table, params string[] columns)
        {
            EnsureConnect();
            // EnsureConnect runs first because the replicator is handed the open connection; it is
            // not given the session transaction.
            return new PostgreSQLReplicator(_Connection, table, columns);
        }

        /// <summary>
        /// 创建合并对象
        /// </summary>
        /// <param name="table">表名</param>
        /// <param name="updateTimestampColumnName">更新时间戳列名</param>
        /// <returns>合并对象</returns>
        public IDataMerger CreateMerger(string table, string? updateTimestampColumnName = null)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            if (_Connection is not null)
            {
                // Clearing the field after closing makes Available report false; the data source
                // is disposed after the connection is closed.
                _Connection.Close();
                _Connection = null;
            }

            _DataSource?.Dispose();
        }

        public long? GetLastRowId(string table)
        {
            // Lookup works on bare or schema-qualified names, case-insensitive; the map is filled
            // on connect, so the session connects first.
            EnsureConnect();
            // currval reports the value that nextval last produced for that sequence in this
            // connection's session, so the result reflects this session's own inserts.
            if (_Sequences.ContainsKey(table))
            {
                return ExecuteScalar<long>(_Sequences[table]);
            }
            else
            {
                // Reached for names with no sequence-backed column and for names not found in the
                // current database.
                throw new Exception("表" + table + "未定义系列字段");
            }
        }

        public void InsertBulkBy(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after)
        {
            EnsureConnect();
            try
            {
                // needCommit records whether either callback asked for a commit. The commit
                // happens only when rows are written, so with length zero the before callback
                // runs, after is never called and nothing is committed.
                bool needCommit = false;
                if (before is not null)
                {
                    needCommit = before(this);
                }

                if (length > 0)
                {
                    // The first row's table supplies the column layout, and only rows[offset]
                    // through rows[offset + length - 1] are written; for example, offset 10 and
                    // length 5 writes rows 10 to 14.
                    using (PosrgreSQLBulkCopy sbc = new PosrgreSQLBulkCopy(_Connection, tableName, rows[0].Table))
                    {
                        sbc.Write(rows, offset, length);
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
            }
            catch
            {
                // Rollback discards everything since the last commit, including the callbacks'
                // work, and begins a new transaction before the error is rethrown.
                Rollback();
                throw;
            }
        }

        public async Task InsertBulkByAsync(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after, CancellationToken token)
        {
            EnsureConnect();
            try
            {
                bool needCommit = false;
                if (before is not null)
                {
                    needCommit = before(this);
                }

                if (length > 0)
                {
                    using (PosrgreSQLBulkCopy sbc = new PosrgreSQLBulkCopy(_Connection, tableName, rows[0].Table))
                    {
                        await sbc.WriteAsync(rows, offset, length, token);
                    }

                    if (after is not null)
                    {
                        needCommit |= after(this);
                    }

                    if (needCommit)
                    {
                        // CommitAsync is awaited so that the commit and the new transaction both
                        // observe the token; on failure the catch below uses the synchronous
                        // Rollback.
                        await CommitAsync(token);
                    }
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
            return new PostgreSQLExecutor(this, command);
        }

        /// <summary>
        /// 清除未保存的修改
        /// </summary>
        public void Purge()
        {
            EnsureConnect();
            // PostgreSQL does not allow VACUUM inside a transaction block, so the pending work is
            // rolled back and the transaction dropped first. Later commands then run with no
            // transaction and commit one by one, until Commit or Rollback begins a new
            // transaction.
            _Transaction?.Rollback();
            _Transaction = null;
            CreateCommand("VACUUM").ExecuteNonQuery();
        }

        /// <summary>
        /// 清除未保存的修改
        /// </summary>
        public async Task PurgeAsync(CancellationToken token)
        {
            EnsureConnect();
            // Same order as Purge; only the VACUUM command is awaited, and the rollback stays
            // synchronous.
            _Transaction?.Rollback();
            _Transaction = null;
            await CreateCommand("VACUUM").ExecuteNonQueryAsync(token);
        }

        public void Restore(NameValueCollection options)
        {
            throw new NotSupportedException();
        }

        public Task RestoreAsync(NameValueCollection options, CancellationToken token)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// 回滚修改
        /// </summary>
        public void Rollback()
        {
            if (_Connection is not null)
            {
                // Like Commit, it does nothing before the first connect, and it leaves a new
                // transaction open and the parameter counter reset.
                _Transaction?.Rollback();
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

                // A new transaction is begun even when none existed, as after Purge, so later
                // commands are enlisted again.
                _Transaction = await _Connection.BeginTransactionAsync(token);
                _ParaIndex = 0;
            }
        }
    }
}
