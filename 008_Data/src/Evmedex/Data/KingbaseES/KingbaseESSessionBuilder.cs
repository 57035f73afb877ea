/*
 * Pairs a provider with a connection string and hands out sessions. Build and GetSession both
 * create a new KingbaseESSession on each call, and each session opens its own connection lazily
 * from ConnectionString.
 */
using System.Runtime.CompilerServices;
using Evmedex.Data.Modelling;

namespace Evmedex.Data.KingbaseES;

internal sealed class KingbaseESSessionBuilder(KingbaseESSessionBuilderProvider provider, string connectionString) : IDbSQLSessionBuilder
{
    private readonly KingbaseESSessionBuilderProvider _Provider = provider;
    private readonly string _ConnectionString = connectionString;

    public IDbSQLSessionBuilderProvider Provider => _Provider;
    public string ConnectionString => _ConnectionString;

    /// <summary>
    /// The session implements none of the optional features (bulk copy, merge, backup, purge).
    /// </summary>
    public DatabaseFeatures Features => DatabaseFeatures.None;

    public IDbSQLSession Build()
        => GetSession();

    public IDbSQLSession GetSession()
        => new KingbaseESSession(this);
}
