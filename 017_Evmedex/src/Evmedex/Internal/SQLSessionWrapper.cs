/*
 * Wraps a SQL session for SQLSessionBuilderWrapper. Executor work and bulk inserts go through the
 * SessionObject base's WaitForIdleWith, and every other member passes straight to the source.
 * Because the builder returns this same object until it is disposed, all callers that share it
 * also share that base's WaitForIdleWith. Dispose closes the source and clears the builder's
 * cache.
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
    sealed class SQLSessionWrapper : SessionObject, ISQLSession
    {
        private readonly SQLSessionBuilderWrapper _Owner;
        private readonly ISQLSession _Source;

        public SQLSessionWrapper(SQLSessionBuilderWrapper owner, ISQLSession source)
        {
            _Owner = owner;
            _Source = source;
        }

        #region Implementation of ISQLSession ########################################################################

        public bool Available => _Source.Available;

        public string DatabaseName => _Source.DatabaseName;

        public void Backup(NameValueCollection options) => _Source.Backup(options);

        public Task BackupAsync(NameValueCollection options, CancellationToken token) => _Source.BackupAsync(options, token);

        /// <summary>
        /// The session returned here is the source's own, not wrapped and not registered with the
        /// builder.
        /// </summary>
        public ISQLSession ChangeDatabase(string database) => _Source.ChangeDatabase(database);

        public void Commit() => _Source.Commit();

        public Task CommitAsync(CancellationToken token) => _Source.CommitAsync(token);

        public IReplicator CreateReplicator(string table, params string[] columns) => _Source.CreateReplicator(table, columns);

        public void Dispose()
        {
            // The source is disposed before the owner is reset. After a completed Dispose, the
            // next GetSession on the builder never returns this wrapper again.
            _Source.Dispose();
            _Owner.Reset();
        }

        public IBinaryBlocks GetBlocks() => _Source.GetBlocks();

        public long? GetLastRowId(string table) => _Source.GetLastRowId(table);

        public void InsertBulkBy(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after) => WaitForIdleWith(() => _Source.InsertBulkBy(tableName, rows, offset, length, before, after));

        /// <summary>
        /// The source gets the token that WaitForIdleWithAsync hands to the lambda, while the
        /// caller's token goes to the session.
        /// </summary>
        public Task InsertBulkByAsync(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool>? before, Func<ISQLSession, bool>? after, CancellationToken token) => WaitForIdleWithAsync(ct => _Source.InsertBulkByAsync(tableName, rows, offset, length, before, after, ct), token);

        /// <summary>
        /// Each executor is tied to this wrapper as its SessionObject, and a fresh executor wrapper
        /// is made on every call.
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
