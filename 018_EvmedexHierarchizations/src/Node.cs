namespace Evmedex.Hierarchizations;

/// <summary>
/// Represents a node class which preserves non-hierarchical data objects contained within a node,
/// implemented with references to immediate parent nodes.
/// </summary>
/// <typeparam name="T">The type of data object contained within the node.</typeparam>
internal sealed class Node<T> : INode<T, Node<T>>
{
    /// <summary>
    /// The parent is fixed at construction, so a node is created only after its parent exists and
    /// can never be moved to another parent.
    /// </summary>
    internal Node(T? body, Node<T>? parent)
    {
        Body = body;
        Parent = parent;
    }

    /// <inheritdoc />
    public T? Body { get; }

    /// <inheritdoc />
    public Node<T>? Parent { get; }
}
