/*
 * Wraps each configured database as a DatabaseUnit holding a provider-specific session builder, a
 * lazily built session and a cached, sorted table list, and builds on these a base context that
 * owns one destination unit with id 0 and a collection of source units keyed by setting id. The
 * constructor asks the subclass for connection settings, so those overrides run before the
 * subclass constructor body. Sessions, table names and column types are served from the matching
 * unit. Dispose calls the subclass hook first, then releases the destination and every source; the
 * time-point, id-point and record members are virtual defaults returning null or doing nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evmedex.Collections;
using Evmedex.Data;
using Evmedex.Data.Modelling;
using Microsoft.Extensions.Logging;
using System.Data.Common;

namespace Evmedex.ETL
{
    /// <summary>
    /// 封装数据库会话对象
    /// </summary>
    internal sealed class DatabaseUnit : IIdentified<int>, IDisposable
    {
        /// <summary>
        /// Built on first access to Session and reset to null by Dispose.
        /// </summary>
        ISQLSession? _Session;
        #region 缓存数据
        /// <summary>
        /// Filled once by GetTables and kept for the unit's lifetime; Dispose does not clear it.
        /// </summary>
        string[]? _Tables;
        #endregion

        readonly IModeler _Modeller;
        readonly Func<ISQLSession> _SessionBuilder;

        readonly bool _IsSqlServer;

        /// <summary>
        /// 构造数据库会话对象
        /// </summary>
        /// <param name="id">标识</param>
        /// <param name="name">准备的名称</param>
        /// <param name="connectionString">连接字符串</param>
        public DatabaseUnit(IDataProviderFactory dataProviderFactory, int id, string name, string connectionString)
        {
            this.Id = id;
            // A local provider found under the name takes precedence; otherwise a database
            // provider must exist under that name.
            var provider = (ISQLSessionBuilderProvider?)dataProviderFactory.GetLocalProvider(name) ?? dataProviderFactory.GetRequiredDbProvider(name);
            if (provider is ILocalSQLSessionBuilderProvider local)
            {
                var builder = local.Get(connectionString);
                // Both branches store a delegate, so GetSession builds sessions without knowing
                // which provider kind supplied the builder.
                this._SessionBuilder = () => builder.GetSession();
            }
            else
            {
                var builder = ((IDbSQLSessionBuilderProvider)provider).Get(connectionString);
                this._SessionBuilder = () => builder.GetSession();
            }
            // The name check ignores case, so "sqlserver" also selects the rebuild-on-every-access
            // behaviour in GetSession.
            _IsSqlServer = string.Equals(((INamed)provider).Name, "SqlServer", StringComparison.OrdinalIgnoreCase);
            this._Modeller = provider.Modeler;
        }
        static string GetTableName(SchemaDefinition schema, TableDefinition table)
        {
            // Schema "dbo" with table "Orders" gives "dbo.Orders"; an empty schema name or
            // "default" gives just "Orders".
            if (string.IsNullOrEmpty(schema.Name))
                return table.Name;
            if (string.Equals(schema.Name, "default", StringComparison.OrdinalIgnoreCase))
                return table.Name;
            else
                return schema.Name + "." + table.Name;
        }
        /// <summary>
        /// 获取会话对象
        /// </summary>
        ISQLSession GetSession()
        {
            // Providers other than SQL Server reuse this first session for the unit's lifetime.
            if (_Session is null)
                return _Session = _SessionBuilder();

            // For SQL Server each access to Session disposes the previous session and builds a new
            // one, so a caller that reads Session twice gets two different sessions and the first
            // is already disposed.
            if (_IsSqlServer)
            {
                _Session?.Dispose();
                return _Session = _SessionBuilder();
            }
            return _Session;
        }
        /// <summary>
        /// 对象标识
        /// </summary>
        public int Id { get; }
        /// <summary>
        /// 会话对象
        /// </summary>
        public ISQLSession Session => GetSession();
        /// <summary>
        /// 获取表
        /// </summary>
        public IEnumerable<string> GetTables()
        {
            // The first call reads the schema through Session and caches the names, sorted as Load
            // searches them (ordinal, ignoring case). Later calls return the cache.
            return _Tables ??= _Modeller.GetDatabaseInfo(Session, hb => { })
                .Schemas.SelectMany(s => s.Tables.Select(t => GetTableName(s, t)))
                .OrderBy(t => t, StringComparer.OrdinalIgnoreCase).ToArray();
        }
        /// <summary>
        /// 解析类型
        /// </summary>
        /// <param name="type">类型</param>
        public ColumnDataType ParseDataType(string type)
        {
            // The type is resolved as nullable, the third argument being true, and its Result is
            // returned directly.
            return _Modeller.ResolveDataType(type, false, true).Result;
        }

        #region IDisposable 成员

        /// <summary>
        /// 释放会话对象占用的资源
        /// </summary>
        public void Dispose()
        {
            _Session?.Dispose();
            // Clearing the field lets a later Session access build a fresh session.
            _Session = null;
        }

        #endregion
    }
    /// <summary>
    /// 数据加载器上下文
    /// </summary>
    public abstract class DataLoadingContextBase<T, TSession> : IDataLoadingContext
        where T : ISettingProvider
        where TSession : ISQLSession
    {
        /// <summary>
        /// 设置
        /// </summary>
        protected readonly T _SettingProvider;

        readonly DatabaseUnit _Destination;
        /// <summary>
        /// Keyed by each setting's Id, which GetSourceSession and GetSourceTables use for lookup.
        /// </summary>
        readonly IdentifiedObjectCollection<DatabaseUnit, int> _Sources;

        /// <summary>
        /// 获取当前数据库连接设置
        /// </summary>
        protected abstract ConnectionSetting GetDestinationConnectionSetting();

        /// <summary>
        /// 获取数据源列表
        /// </summary>
        protected abstract IEnumerable<IdentifiedConnectionSetting> GetSourceConnectionSettings();

        /// <summary>
        /// 加载方案集合
        /// </summary>
        public abstract IMappedCollection<IDataLoadScheme, string> LoadSchemes();

        /// <summary>
        /// 构造数据加载器上下文
        /// </summary>
        protected DataLoadingContextBase(
            T settingProvider,
            int maxPaceSize
        )
        {
            // The field is assigned before the abstract getters run, so overrides can read it; the
            // subclass constructor body has not run yet at this point.
            _SettingProvider = settingProvider;
            var setting = GetDestinationConnectionSetting();
            // The destination always gets id 0 and uses the ConnectionType name as the provider
            // name, so a type named SqlServer selects the SQL Server session handling.
            _Destination = new DatabaseUnit(
                settingProvider.DataProviderFactory,
                0,
                setting.Type.ToString(),
                setting.ConnectionString
            );
            // No source unit builds a session until its Session is first read.
            _Sources = Collection.IdentifiedFor<DatabaseUnit, int>(GetSourceConnectionSettings().Select(ifcs => new DatabaseUnit(
                settingProvider.DataProviderFactory,
                ifcs.Id,
                ifcs.Type.ToString(),
                ifcs.ConnectionString
            )), false);
            // StartTime is taken after the units are built, in local time.
            StartTime = DateTime.Now;
            MaxPaceSize = maxPaceSize;
        }

        /// <summary>
        /// 当对象释放时的后续清理工作
        /// </summary>
        protected virtual void OnDispose()
        {

        }
        #region 可用于对当前作业读取的控制

        /// <summary>
        /// 装载作业开始时间
        /// </summary>
        protected DateTime StartTime { get; }

        #endregion

        #region IDataLoadingContext 成员

        /// <summary>
        /// 获取日志
        /// </summary>
        public ILogger Logger => _SettingProvider.Logger;
        /// <summary>
        /// 批的大小
        /// </summary>
        public int MaxPaceSize { get; }

        #endregion
        #region IDisposable 成员
        /// <summary>
        /// 释放资源
        /// </summary>
        public void Dispose()
        {
            // The subclass hook runs first, while the units and their sessions are still open.
            OnDispose();
            _Destination.Dispose();
            foreach (var item in _Sources)
            {
                item.Dispose();
            }
        }
        #endregion

        /// <summary>
        /// 获取目标数据库会话
        /// </summary>
        public ISQLSession GetDestinationSession()
        {
            return _Destination.Session;
        }
        /// <summary>
        /// 获取目标数据库表名称
        /// </summary>
        public IEnumerable<string> GetDestinationTables()
        {
            return _Destination.GetTables();
        }
        /// <summary>
        /// 获取上次装载时间点
        /// </summary>
        public virtual DateTime? GetLastLoadTimePoint(int source, string table)
        {
            // Returns null unless overridden; the same holds for the three Get members below.
            return default;
        }
        /// <summary>
        /// 获取当前装载时间点
        /// </summary>
        public virtual DateTime? GetCurrentLoadTimePoint(int source, string table)
        {
            return default;
        }
        /// <summary>
        /// 获取上次装载标识
        /// </summary>
        public virtual long? GetLastLoadIdPoint(int source, string table)
        {
            return default;
        }
        /// <summary>
        /// 获取当前装载标识
        /// </summary>
        public virtual long? GetCurrentLoadIdPoint(int source, string table)
        {
            return default;
        }
        /// <summary>
        /// 获取数据源会话
        /// </summary>
        public ISQLSession GetSourceSession(int id)
        {
            // Goes through DatabaseUnit.Session, so for a SQL Server source every call yields a
            // new session.
            return _Sources[id].Session;
        }
        /// <summary>
        /// 获取数据源表名称
        /// </summary>
        public IEnumerable<string> GetSourceTables(int id)
        {
            return _Sources[id].GetTables();
        }
        /// <summary>
        /// 解析列类型
        /// </summary>
        public ColumnDataType ParseColumnType(string type)
        {
            // Column types are always parsed with the destination's modeler, never a source's.
            return _Destination.ParseDataType(type);
        }

        /// <summary>
        /// 写入装载记录
        /// </summary>
        public virtual void WriteRecord(IDataLoadTaskLoadRecord record)
        {
        }
    }
}
