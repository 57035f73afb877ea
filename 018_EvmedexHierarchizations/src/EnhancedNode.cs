namespace Evmedex.Hierarchizations;

/// <summary>
/// Represents a node class which preserves hierarchical data objects contained within a node,
/// implemented with references to immediate parent and all child nodes,
/// compared to <see cref="HierarchizedNode{T}"/>,
/// this class optimizes the algorithm of search seeking into a logarithmic time complexity.
/// </summary>
/// <typeparam name="T">The type of data object contained within the node.</typeparam>
public interface IEnhancedNode<T> : INode<T, IEnhancedNode<T>>
{
    /// <summary>
    /// Gets the leftmost child of this node, this value is used to optimize the algorithm search seeking.
    /// </summary>
    int LValue { get; }

    /// <summary>
    /// Gets the rightmost child of this node, this value is used to optimize the algorithm search seeking.
    /// </summary>
    int RValue { get; }

    /// <summary>
    /// Gets the depth level of this node within the hierarchy.
    /// </summary>
    int Level { get; }

    /// <summary>
    /// Gets the total number of all children belonging to this node, this value is used to optimize the algorithm search seeking.
    /// </summary>
    int Children { get; }
}

/// <summary>
/// Represents a node class which preserves hierarchical data objects contained within a node,
/// implemented with references to immediate parent and all child nodes,
/// compared to <see cref="HierarchizedNode{T}"/>,
/// this class optimizes the algorithm of search seeking into a logarithmic time complexity.
/// </summary>
/// <typeparam name="T">The type of data object contained within the node.</typeparam>
internal sealed class EnhancedNode<T> : IEnhancedNode<T>
{
    /// <summary>
    /// These three fields are mutable because the boundary numbers are known only after the whole
    /// hierarchy has been walked.
    /// </summary>
    private int _LValue;
    private int _RValue;
    private int _Children;

    /// <summary>
    /// Use this overload when the boundary numbers and descendant count are already known; the
    /// chained constructor sets body, parent and level first.
    /// </summary>
    internal EnhancedNode(
        T? body,
        IEnhancedNode<T>? parent,
        int level,
        int lvalue,
        int rvalue,
        int children)
        : this(body, parent, level)
    {
        _LValue = lvalue;
        _RValue = rvalue;
        _Children = children;
    }

    /// <summary>
    /// Leaves LValue, RValue and Children at zero until SetBoundary is called, so a node built this
    /// way reports zero for all three until then.
    /// </summary>
    internal EnhancedNode(T? body, IEnhancedNode<T>? parent, int level)
    {
        Body = body;
        Parent = parent;
        Level = level;
    }

    /// <inheritdoc />
    public T? Body { get; }

    /// <inheritdoc />
    public IEnhancedNode<T>? Parent { get; }

    /// <inheritdoc />
    public int LValue => _LValue;

    /// <inheritdoc />
    public int RValue => _RValue;

    /// <inheritdoc />
    public int Level { get; }

    /// <inheritdoc />
    public int Children => _Children;

    /// <summary>
    /// Overwrites all three values together, so a later call fully replaces any boundary set
    /// earlier, including one given to the constructor.
    /// </summary>
    internal void SetBoundary(int lvalue, int rvalue, int children)
    {
        _LValue = lvalue;
        _RValue = rvalue;
        _Children = children;
    }
}
