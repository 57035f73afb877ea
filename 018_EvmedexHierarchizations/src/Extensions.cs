using System;

namespace Evmedex.Hierarchizations;
public static partial class Extensions
{
    /// <summary>
    /// 디자인 패턴 중 Component 패턴을 지원하는 IComponent 형식의 노드가 최상위 노드인지 판별합니다.
    /// </summary>
    public static bool IsRoot<T, TNode>(this INode<T, TNode> node) where TNode : INode<T>
    {
        // A node counts as root only when its Parent is null; the method does not check whether
        // any other node lists this one as a child.
        if (null == node.Parent) return true;
        else return false;
    }

    /// <summary>
    /// 디자인 패턴 중 Component 패턴을 지원하는 IComponent 형식의 노드가 최상위 노드인 경우, 자신의 값을 반환합니다.
    /// 또는 자신의 부모 노드를 타고 올라가 최상위 노드의 값을 반환합니다.
    /// </summary>
    public static INode<T> GetRoot<T, TNode>(this INode<T, TNode> node) where TNode : INode<T>
    {
        if (node.Parent is INode<T, TNode> pnode)
        {
            // Recursion depth equals the node's depth, so a very deep chain can exhaust the stack,
            // and a parent cycle never ends.
            return pnode.GetRoot();
        }
        else
        {
            // 부모 노드가 없는 경우 자신의 노드를 루트로 반환함.
            return node;
        }
    }

    /// <summary>
    /// Calls action once per ancestor, nearest first, always passing the starting node as the first
    /// argument; a root node gets no calls.
    /// </summary>
    public static void ForEachParent<T, TNode>(this INode<T, TNode> node, Action<INode<T, TNode>, INode<T, TNode>> action) where TNode : INode<T>
    {
        if (node.Parent is INode<T, TNode> pnode)
        {
            while (true)
            {
                action.Invoke(node, pnode);
                // The walk stops at the first parent that is not an INode<T, TNode>, so that
                // ancestor is reported but nothing above it is.
                if (pnode.Parent is INode<T, TNode> ppnode)
                {
                    pnode = ppnode;
                    continue;
                }
                else
                {
                    break;
                }
            }
        }
    }

    public static bool IsLeaf<T>(this IHierarchizedNode<T> node)
    {
        // A null Children array and an empty one both count as a leaf.
        if (null == node.Children) return true;
        if (0 == node.Children.Length) return true;
        return false;
    }

    public static bool IsLeaf<T>(this IEnhancedNode<T> node)
    {
        // Here Children is a count, not a collection.
        if (0 == node.Children) return true;
        return false;
    }

    /// <summary>
    /// Strict nested-interval test: with numbering 1..8, a node with bounds (2,5) is an ancestor of
    /// (3,4) but not of itself.
    /// </summary>
    public static bool IsAncestorOf<T>(this IEnhancedNode<T> ancestor, IEnhancedNode<T> child)
        => ancestor.LValue < child.LValue && ancestor.RValue > child.RValue;

    /// <summary>
    /// Same test with equality allowed, so a node matches itself.
    /// </summary>
    public static bool IsAncestorOrSelf<T>(this IEnhancedNode<T> ancestor, IEnhancedNode<T> child)
        => ancestor.LValue <= child.LValue && ancestor.RValue >= child.RValue;
}
