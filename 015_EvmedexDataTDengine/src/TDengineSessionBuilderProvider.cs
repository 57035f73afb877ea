/*
 * Registers the TDengine provider and turns a connection string into a session builder. Get parses
 * the string into a TDengineInfo through the shared connection string builder, then wraps it
 * together with this provider in a TDengineSessionBuilder. The modeler is created on first access
 * and reused, and the explicit interface members forward to the base class's name, description and
 * field registry.
 */
using System.Runtime;

using Evmedex.Collections;
using Evmedex.Data.Modelling;

namespace Evmedex.Data.TDengine;

/// <summary>
/// 用于构建 TDengine 数据库会话的会话构造器程序。
/// </summary>
[ProviderRegistrationAttribute("TDengine", typeof(IDbSQLSessionBuilderProvider))]
internal sealed class TDengineSessionBuilderProvider : SQLSessionBuilderProviderBase, IDbSQLSessionBuilderProvider
{
    public TDengineSessionBuilderProvider() : base("TDengine", "TDengine") { }

    private TDengineModeler? _Modeller;
    /// <summary>
    /// 表示用于解析连接字符串的构造器。
    /// </summary>
    private readonly TDengineConnectionStringBuilder _ConnectionStringBuilder = new();

    public IConnectionStringBuilder ConnectionStringBuilder => _ConnectionStringBuilder;

    IFieldInfoRegistry ISQLSessionBuilderProvider.FieldInfoRegistry => FieldInfoRegistry;

    string ISessionBuilderProvider<IDbSQLSession, IDbSQLSessionBuilder, IDbSQLSessionBuilderProvider>.Description => Description;

    string INamed.Name => Name;


    public IModeler Modeler => _Modeller ??= new TDengineModeler(this);

    public IDbSQLSessionBuilder Get(string connectionString)
    {
        var tdengineInfo = _ConnectionStringBuilder.ParseTDengineInfo(connectionString);
        return new TDengineSessionBuilder(this, tdengineInfo);
    }
}
