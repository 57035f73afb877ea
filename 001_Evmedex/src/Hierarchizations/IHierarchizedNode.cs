/*
 * Tree node that, besides body and parent, holds its child nodes as an array.
 */
namespace Evmedex.Hierarchizations {
    public interface IHierarchizedNode<T> : INode<T,IHierarchizedNode<T>> {
        IHierarchizedNode<T>[] Children { get; }
    }
}
