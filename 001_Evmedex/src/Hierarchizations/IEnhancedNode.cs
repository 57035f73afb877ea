/*
 * Tree node interface that adds four integer properties, LValue, RValue, Level and Children, to
 * INode's body and parent.
 */
using System;

namespace Evmedex.Hierarchizations {
    /// <summary>
    /// 展开型节点接口
    /// </summary>
    public interface IEnhancedNode<T> : INode<T,IEnhancedNode<T>> {
        Int32 LValue { get; }
        Int32 RValue { get; }
        Int32 Level { get; }
        Int32 Children { get; }
    }
}
