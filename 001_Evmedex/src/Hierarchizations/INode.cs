namespace Evmedex.Hierarchizations {
    /// <summary>
    /// 内容节点接口
    /// </summary>
    public interface INode<T> {
        T Body { get; }
    }
    /// <summary>
    /// 树节点接口
    /// </summary>
    public interface INode<T,TNode>:INode<T> where TNode:INode<T> {
        /// <summary>
        /// Parent is typed as TNode, so walking upward stays within one node kind.
        /// </summary>
        TNode Parent { get; }
    }
}
