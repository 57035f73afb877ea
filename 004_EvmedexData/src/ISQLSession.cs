/*
 * Represents one SQL session on a named database. It creates executors for command text, commits
 * or rolls back, and offers backup, restore, purge, bulk insert, replication and merging. Most
 * operations pair a synchronous method with a Task version, and PurgeAsync is the only one whose
 * CancellationToken has no default.
 */
using System;
using System.Collections.Specialized;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using Evmedex.Data.Modelling;

namespace Evmedex.Data;

public interface ISQLSession : IDisposable
{
    string DatabaseName { get; }

    IExecutor NewExecutor(string command);

    void Commit();
    Task CommitAsync(CancellationToken token = default);
    void Rollback();
    Task RollbackAsync(CancellationToken token = default);

    long? GetLastRowId(string table);

    void Backup(NameValueCollection options);
    Task BackupAsync(NameValueCollection options, CancellationToken token = default);

    void Restore(NameValueCollection options);
    Task RestoreAsync(NameValueCollection options, CancellationToken token = default);

    void Purge();
    Task PurgeAsync(CancellationToken token);

    /// <summary>
    /// ChangeDatabase returns IDbSQLSession, not ISQLSession.
    /// </summary>
    IDbSQLSession ChangeDatabase(string database);
    /// <summary>
    /// Takes a slice of rows given by offset and length, plus before and after delegates that each
    /// receive the session and return a bool.
    /// </summary>
    void InsertBulkBy(
        string tableName,
        DataRow[] rows,
        int offset,
        int length,
        Func<ISQLSession, bool> before,
        Func<ISQLSession, bool> after
    );
    Task InsertBulkByAsync(
        string tableName,
        DataRow[] rows,
        int offset,
        int length,
        Func<ISQLSession, bool> before,
        Func<ISQLSession, bool> after,
        CancellationToken token = default
    );
    IReplicator CreateReplicator(string table, params string[] columns);
    IDataMerger CreateMerger(string table, string? updateTimestampColumnName = null);
}
