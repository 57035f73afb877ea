namespace Evmedex.Hierarchizations;

/// <summary>
/// Represents a node class which preserves hierarchical data objects contained within a node,
/// implemented with references to immediate parent and all child nodes.
/// </summary>
/// <typeparam name="T">The type of data object contained within the node.</typeparam>
public interface IHierarchizedNode<T> : INode<T, IHierarchizedNode<T>>
{
    /// <summary>
    /// Gets the array of nodes that are direct children of this node, or an empty array if this node is a leaf node.
    /// </summary>
    IHierarchizedNode<T>[] Children { get; }
}

/// <summary>
/// Represents a node class which preserves hierarchical data objects contained within a node,
/// implemented with references to immediate parent and all child nodes.
/// </summary>
/// <typeparam name="T">The type of data object contained within the node.</typeparam>
internal sealed class HierarchizedNode<T> : IHierarchizedNode<T>
{
    /// <summary>
    /// Stays null until SetChildren is called; Children then reports an empty array rather than
    /// null.
    /// </summary>
    private IHierarchizedNode<T>[]? _Children;

    /// <summary>
    /// Parent defaults to null, which makes the node a root.
    /// </summary>
    internal HierarchizedNode(T? body, IHierarchizedNode<T>? parent = null)
    {
        Body = body;
        Parent = parent;
    }

    /// <inheritdoc />
    public T? Body { get; }

    /// <inheritdoc />
    public IHierarchizedNode<T>? Parent { get; }

    /// <inheritdoc />
    public IHierarchizedNode<T>[] Children => _Children ?? [];

    /// <summary>
    /// The array is stored as given and replaces any previous set of children, so later changes to
    /// the caller's array show through Children.
    /// </summary>
    internal void SetChildren(IHierarchizedNode<T>[] children) => _Children = children;
}
