/*
 * The operations on an open SQL session: building executors for commands, commit and rollback,
 * backup, restore and purge, and bulk inserts. It also creates replicators and mergers bound to a
 * table. Most operations have a Task-returning form that takes a cancellation token. The generic
 * builder and info interfaces tie a session to its builder, provider, modeler, schema loader and
 * symbol builder through self-referencing type parameters.
 */
using System.Collections.Specialized;
using System.Data;

namespace Evmedex.Data;

public interface ISQLSession
{
    string DatabaseName { get; }

    IExecutor NewExecutor(string command);

    void Commit();

    Task CommitAsync(CancellationToken token);

    void Rollback();

    Task RollbackAsync(CancellationToken token);

    /// <summary>
    /// The return is nullable long, so a caller must handle a null result.
    /// </summary>
    long? GetLastRowId(string table);

    void Backup(NameValueCollection options);

    Task BackupAsync(NameValueCollection options, CancellationToken token);

    void Restore(NameValueCollection options);

    Task RestoreAsync(NameValueCollection options, CancellationToken token);

    void Purge();

    Task PurgeAsync(CancellationToken token);

    /// <summary>
    /// Returns an IDbSQLSession rather than the session it was called on.
    /// </summary>
    IDbSQLSession ChangeDatabase(string database);

    /// <summary>
    /// Inserts only the rows in the range from offset for length, with callbacks before and after
    /// that receive the session and return bool.
    /// </summary>
    void InsertBulkBy(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool> before, Func<ISQLSession, bool> after);

    Task InsertBulkByAsync(string tableName, DataRow[] rows, int offset, int length, Func<ISQLSession, bool> before, Func<ISQLSession, bool> after, CancellationToken token);

    /// <summary>
    /// Binds a replicator to the table and the listed columns; the params array means the column
    /// list may be empty.
    /// </summary>
    IReplicator CreateReplicator(string table, params string[] columns);

    /// <summary>
    /// Binds a merger to the table, with an optional timestamp column name defaulting to null.
    /// </summary>
    IDataMerger CreateMerger(string table, string? updateTimestampColumnName = null);
}

public interface ISQLSessionBuilderProvider
{
    IConnectionStringBuilder ConnectionStringBuilder { get; }
    Modelling.IModeler Modeler { get; }
    IFieldInfoRegistry FieldInfoRegistry { get; }
}

public interface ISQLSessionBuilder<TSession, TBuilder, TProvider> : ISessionBuilder<TSession, TBuilder, TProvider>
    where TSession : ISQLSession<TSession, TBuilder, TProvider>
    where TBuilder : ISQLSessionBuilder<TSession, TBuilder, TProvider>
    where TProvider : ISQLSessionBuilderProvider<TSession, TBuilder, TProvider>
{
    DatabaseFeatures Features { get; }
}

public interface ISQLSessionInfo<TSession, TBuilder, TProvider>
    where TSession : ISQLSession<TSession, TBuilder, TProvider>
    where TBuilder : ISQLSessionBuilder<TSession, TBuilder, TProvider>
    where TProvider : ISQLSessionBuilderProvider<TSession, TBuilder, TProvider>
{
    TBuilder SessionBuilder { get; }
    TProvider Provider { get; }
    Modelling.IModeler Modeler { get; }
    Modelling.ISchemasLoader SchemasLoader { get; }
    Modelling.ISQLSymbolBuilder SymbolBuilder { get; }
}
