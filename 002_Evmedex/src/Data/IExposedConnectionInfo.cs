namespace Evmedex.Data
{
    /// <summary>
    /// Connection details exposed as plain properties. Password is returned as a readable string.
    /// </summary>
    public interface IExposedConnectionInfo
    {
        /// <summary>
        /// 数据驱动程序名
        /// </summary>
        string ProviderName { get; }

        /// <summary>
        /// 主机名
        /// </summary>
        string Host { get; }

        /// <summary>
        /// 端口号
        /// </summary>
        int Port { get; }

        /// <summary>
        /// 数据库服务器
        /// </summary>
        string Server { get; }
            
        /// <summary>
        /// 数据库名称
        /// </summary>
        string Database { get; }

        /// <summary>
        /// 登录用户名
        /// </summary>
        string User { get; }

        /// <summary>
        /// 登录密码
        /// </summary>
        string Password { get; }

    }
}
