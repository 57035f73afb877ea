namespace Evmedex.Data.TDengine;

/// <summary>
/// 用于构建 TDengine 数据库会话的构造器。
/// </summary>
internal sealed class TDengineSessionBuilder(TDengineSessionBuilderProvider provider, TDengineInfo tdengineInfo) : IDbSQLSessionBuilder
{
    private readonly TDengineInfo _TDengineInfo = tdengineInfo;

    /// <summary>
    /// Backup (backup and restore of super tables) is the only feature this builder reports.
    /// </summary>
    public DatabaseFeatures Features => DatabaseFeatures.Backup;

    public IDbSQLSessionBuilderProvider Provider { get; } = provider;

    public IDbSQLSession Build() => GetSession();

    /// <summary>
    /// Every call creates a new session that shares the same connection info.
    /// </summary>
    public IDbSQLSession GetSession() => new TDengineSession(this, _TDengineInfo);
}
