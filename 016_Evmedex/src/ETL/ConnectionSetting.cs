namespace Evmedex.ETL
{
    /// <summary>
    /// 数据仓库要使用的连接设置
    /// </summary>
    public class ConnectionSetting
    {
        /// <summary>
        /// 构造连接设置
        /// </summary>
        /// <param name="type">提供器类型识别设置</param>
        /// <param name="connectionString">提供器连接字符串</param>
        public ConnectionSetting(ConnectionType type, string connectionString)
        {
            // Holds the provider type and connection string as given, without checking either.
            Type = type;
            ConnectionString = connectionString;
        }
        /// <summary>
        /// 要使用的数据提供器类型
        /// </summary>
        public ConnectionType Type { get; }
        /// <summary>
        /// 连接到数据库的连接字符串
        /// </summary>
        public string ConnectionString { get; }
    }
    /// <summary>
    /// 带有数据源标识设置
    /// </summary>
    public sealed class IdentifiedConnectionSetting : ConnectionSetting, IIdentified<int>
    {
        /// <summary>
        /// 构造带有数据源标识设置的实例
        /// </summary>
        /// <param name="id">数据源标识</param>
        /// <param name="type">连接类型</param>
        /// <param name="connectionString">数据库连接字符串</param>
        public IdentifiedConnectionSetting(
            int id,
            ConnectionType type,
            string connectionString
        ) : base(type, connectionString)
        {
            // Becomes the identifier that the context uses to find source sessions.
            Id = id;
        }

        /// <summary>
        /// 数据源标识
        /// </summary>
        public int Id { get; }
    }
}
