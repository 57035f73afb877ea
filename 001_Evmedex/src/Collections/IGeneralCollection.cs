using System;
using System.Collections.Generic;

namespace Evmedex.Collections {
    /// <summary>
    /// 泛型详细集合接口
    /// </summary>
    /// <typeparam name="T">数据基础类型</typeparam>
    /// <typeparam name="TK">键类型</typeparam>
    public interface IGeneralCollection<T,TK>:IReadOnlyCollection<T> where TK:struct,IComparable<TK> {
        /// <summary>
        /// 根据ID获取子项
        /// </summary>
        /// <param name="id">指定的ID</param>
        /// <returns>ID对应的项,如果ID不存在则返回null</returns>
        T this[TK id] { get; }
        /// <summary>
        /// 根据Code获取子项
        /// </summary>
        /// <param name="code">指定的Code</param>
        /// <returns>Code对应的项,如果Code不存在则返回null</returns>
        T this[String code] { get; }
    }
    /// <summary>
    /// Flags, so the values combine; each is a single bit, e.g. Name|IgnoreCase is 0x6.
    /// </summary>
    [Flags]
    public enum SortOptions {
        Id=0x1,
        Name=0x2,
        IgnoreCase=0x4
    }
}
