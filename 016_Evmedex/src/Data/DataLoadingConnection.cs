using Evmedex.Data.Modelling;

namespace Evmedex.Data;

/// <summary>
/// One named connection. Its session is created on first use and owned by this object.
/// </summary>
sealed class DataLoadingConnection : IDataLoadingConnection
{
    private readonly ISQLSessionBuilderProvider _Provider;
    private ISQLSession? _Session;

    public DataLoadingConnection(IDataProviderFactory dataProviderFactory, IDataLoadingConnectionInfo connectionInfo)
    {
        ConnectionInfo = connectionInfo;
        // The provider is resolved at construction, so an unknown provider name fails as soon as
        // the connection is built. The name may be a local provider's or a server provider's.
        _Provider = (ISQLSessionBuilderProvider?)dataProviderFactory.GetLocalProvider(connectionInfo.Provider)
            ?? dataProviderFactory.GetRequiredDbProvider(connectionInfo.Provider);
    }

    /// <inheritdoc />
    public IDataLoadingConnectionInfo ConnectionInfo { get; }

    /// <summary>
    /// 数据提供程序。
    /// </summary>
    public IModeler Modeler => _Provider.Modeler;

    /// <summary>
    /// 会话。
    /// </summary>
    public ISQLSession Session => _Session ?? (_Session = _Provider is ILocalSQLSessionBuilderProvider local
        ? local.Get(ConnectionInfo.ConnectionString).GetSession()
        : ((IDbSQLSessionBuilderProvider)_Provider).Get(ConnectionInfo.ConnectionString).GetSession());

    /// <inheritdoc />
    public void Dispose()
    {
        // Only a session that was actually opened is disposed.
        _Session?.Dispose();
    }
}
