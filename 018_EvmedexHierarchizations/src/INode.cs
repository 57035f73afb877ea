namespace Evmedex.Hierarchizations;

/// <summary>
/// Represents a node that holds data.
/// </summary>
/// <typeparam name="T">The type of data object contained within the node.</typeparam>
public interface INode<T>
{
    /// <summary>
    /// Gets the data object stored in this node.
    /// </summary>
    T Body { get; }
}

/// <summary>
/// Represents a node that holds data and references to a parent node.
/// </summary>
/// <typeparam name="T">The type of data object contained within the node.</typeparam>
/// <typeparam name="TNode">The node class which indices the data object.</typeparam>
public interface INode<T, TNode> : INode<T>
    where TNode : INode<T>
{
    /// <summary>
    /// Gets the node that is the direct parent of this node, or <see langword="null"/> if this node is a root node.
    /// </summary>
    TNode Parent { get; }
}
