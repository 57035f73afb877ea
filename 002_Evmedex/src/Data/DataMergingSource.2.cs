/*
 * Empty abstract base for merge sources; only subclasses can construct it.
 */
using System.Data.Common;

namespace Evmedex.Data
{
    /// <summary>
    /// 数据合并源。用于向目标传入数据的拷贝。
    /// </summary>
    public abstract class DataMergingSource
    {
        protected DataMergingSource()
        {
        }
    }
}
