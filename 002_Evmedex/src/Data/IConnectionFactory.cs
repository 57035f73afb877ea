using Evmedex.Interfaces;
using System.Data.Common;

namespace Evmedex.Data
{
    /// <summary>
    /// 数据库连接对象工厂
    /// </summary>
    public interface IConnectionFactory
    {
        /// <summary>
        /// 用于构建数据连接的对象
        /// </summary>
        ISQLSessionBuilderProvider Provider { get; }

        /// <summary>
        /// 连接信息
        /// </summary>
        IConnectionInfo ConnectionInfo { get; }

    }
}
