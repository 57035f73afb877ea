/*
 * Abstract column type that adds an auto-increment flag and a default value; the default is the
 * shared no-default instance unless a subclass overrides it.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Evmedex.Data.Modelling
{
    /// <summary>
    /// 数据表或视图的列数据类型，在不大幅改变相关源码的情况下，未考虑扩展
    /// </summary>
    public abstract class ColumnDataType : DataType
    {
        /// <summary>
        /// 指示是否是自动增长列
        /// </summary>
        public abstract bool IsAutoInc {get; }

        public virtual DefaultValue Default => DefaultValue.Default;
    }
}
