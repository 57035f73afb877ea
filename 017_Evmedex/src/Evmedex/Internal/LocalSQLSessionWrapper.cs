/*
 * Wraps a local database session so that executors and bulk inserts run through the SessionObject
 * base's WaitForIdleWith, while transaction, backup, restore and purge calls go straight to the
 * source. The owning builder wrapper caches this object, and Dispose reports back to it so the
 * next request creates a fresh session. The read-only flag is fixed at construction and lets the
 * builder refuse a request for the other mode.
 */
using Evmedex.Data;
using System;
using System.Collections.Specialized;
using System.Data;
using System.Threading;
using System.Threading.Tasks;

#nullable enable

namespace Evmedex.Internal
{
    sealed class LocalSQLSessionWrapper : SessionObject, ISQLSession
    {
        private readonly LocalSQLSessionBuilderWrapper _Owner;
        private readonly ISQLSession _Source;

        public LocalSQLSessionWrapper(LocalSQLSessionBuilderWrapper owner, ISQLSession source, bool isReadonly)
        {
            _Owner = owner;
            _Source = source;
            IsReadonly = isReadonly;
        }

        public bool IsReadonly { get; }

        #region Implementation of ISQLSession ########################################################################

        public bool Available => _Source.Available;

        public string DatabaseName => _Source.DatabaseName;

        public void Backup(NameValueCollection options) => _Source.Backup(options);

        public Task BackupAsync(NameValueCollection options, CancellationToken token) => _Source.BackupAsync(options, token);

        /// <summary>
        /// Returns the source's session as it is, without a wrapper, so executors created from it
        /// do not pass through this object's WaitForIdleWith.
        /// </summary>
        public ISQLSession ChangeDatabase(string database) => _Source.ChangeDatabase(database);

        public void Commit() => _Source.Commit();

        public Task CommitAsync(CancellationToken token) => _Source.CommitAsync(token);

        public IReplicator CreateReplicator(string table, params string[] columns) => _Source.CreateReplicator(table, columns);

        public void Dispose()
        {
            // The source is disposed first and the owner is reset after. An exception from the
            // source's Dispose leaves the builder's cached session in place.
            _Source.Dispose();
            _Owner.Reset();
        }

        public IBinaryBlocks GetBlocks() => _Source.GetBlocks();

        public long? GetLastRowId(string table) => _Source.GetLastRowId(table);

        public void InsertBulkBy(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after) => WaitForIdleWith(() => _Source.InsertBulkBy(tableName, rows, offset, length, before, after));

        public Task InsertBulkByAsync(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after, CancellationToken token) => WaitForIdleWithAsync(ct => _Source.InsertBulkByAsync(tableName, rows, offset, length, before, after, ct), token);

        /// <summary>
        /// Each executor gets this session as its SessionObject, so its execute and read calls go
        /// through the same WaitForIdleWith as InsertBulkBy here. A new executor wrapper is created
        /// on every call.
        /// </summary>
        public IExecutor NewExecutor(string command) => new ExecutorWrapper(this, _Source.NewExecutor(command));

        public void Purge() => _Source.Purge();

        public Task PurgeAsync(CancellationToken token) => _Source.PurgeAsync(token);

        public void Restore(NameValueCollection options) => _Source.Restore(options);

        public Task RestoreAsync(NameValueCollection options, CancellationToken token) => _Source.RestoreAsync(options, token);

        public void Rollback() => _Source.Rollback();

        public Task RollbackAsync(CancellationToken token) => _Source.RollbackAsync(token);
        #endregion
    }
}
