/*
 * Builds a flat list of nested-set nodes from items that name their parent by a struct id or by a
 * string. Items are wrapped with their input position and mapped by their own key. They are then
 * attached to their parent's child list in input order, and a null parent key makes a root. Fill
 * numbers the tree depth-first from the roots, so each node's left and right values enclose those
 * of all its descendants; IsAncestorOf compares exactly these values.
 */
using Evmedex.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Hierarchizations;

public static partial class Extensions
{
    private class NodeWrapper<S, T>
    {
        public NodeWrapper(S source, int ordinal)
        {
            this.Source = source;
            this.Ordinal = ordinal;
            this.Children = new List<NodeWrapper<S, T>>();
        }

        public S Source { get; }
        public int Ordinal { get; }
        public List<NodeWrapper<S, T>> Children { get; }

        public void SetParent(NodeWrapper<S, T> parent) => parent.Children.Add(this);

        /// <summary>
        /// The left value is taken before descending and the right value after, from the counter
        /// shared by ref. Example with the counter starting at 1 and root R having two leaf
        /// children: R gets 1, the children get 2–3 and 4–5, and R closes at 6. Then (6 - 1 - 1) /
        /// 2 = 2, R's descendant count, while each leaf gets 0. Each node is added after its
        /// subtree, so the result is in post-order.
        /// </summary>
        public static void Fill(IEnumerable<NodeWrapper<S, T>> wrappers,
            EnhancedNode<T> parent, int level, ref int value,
            Func<S, T> creator, List<EnhancedNode<T>> result)
        {
            foreach (var wrapper in wrappers)
            {
                var source = wrapper.Source;
                // The node exists before its children are numbered, so they can take it as parent.
                var node = new EnhancedNode<T>(creator(source), parent, level);
                var lvalue = value++;
                NodeWrapper<S, T>.Fill(wrapper.Children, node, level + 1, ref value, creator, result);
                var rvalue = value++;
                // lg = rg = (rgap - lgap - 1) / 2
                node.SetBoundary(lvalue, rvalue, (rvalue - lvalue - 1) / 2);
                result.Add(node);
            }
        }
    }
    /// <param name="parentIdGetter">
    /// null인 경우 최상위 요소로 간주함.
    /// </param>
    public static IEnumerable<IEnhancedNode<T>> EnhancedRelativize<S, T, TK>(
        this IEnumerable<S> sources,
        Func<S, TK> idGetter,
        Func<S, TK?> parentIdGetter,
        Func<S, T> creator
        ) where TK : struct, IComparable<TK>
    {
        var ordinal = 0;
        var mapper = sources
            .Select(r => new NodeWrapper<S, T>(r, ordinal++))
            .MapBy(r => idGetter.Invoke(r.Source));

        var zeros = new List<NodeWrapper<S, T>>();
        var result = new List<EnhancedNode<T>>();

        foreach (var wrapper in mapper.OrderBy(x => x.Ordinal))
        {
            var key = parentIdGetter.Invoke(wrapper.Source);

            // A null parent id makes a root. When the lookup yields no wrapper, the item is
            // dropped, and with it anything attached below it. Otherwise the item joins its
            // parent's list. Only items reachable from a root are numbered, so members of a parent
            // cycle are left out.
            if (key is null) zeros.Add(wrapper);
            else if (mapper[key.Value] is not { } parent) continue;
            else parent.Children.Add(wrapper);
        }

        var first = 1;
        NodeWrapper<S, T>.Fill(zeros, null, 0, ref first, creator, result);
        return result;
    }

    /// <param name="parentNameGetter">
    /// null인 경우 최상위 요소로 간주함.
    /// </param>
    public static IEnumerable<IEnhancedNode<T>> EnhancedRelativize<S, T>(
        this IEnumerable<S> sources,
        Func<S, string> nameGetter,
        Func<S, string> parentNameGetter,
        Func<S, T> creator,
        bool ignoreCase = true)
    {
        // With the default ignoreCase, names that differ only in letter case map to the same key.
        var comparer = !ignoreCase
            ? StringComparer.Ordinal
            : StringComparer.OrdinalIgnoreCase;

        var ordinal = 0;
        var mapper = sources
            .Select(r => new NodeWrapper<S, T>(r, ordinal++))
            .MapBy(r => nameGetter.Invoke(r.Source), false, comparer);

        var zeros = new List<NodeWrapper<S, T>>();
        var result = new List<EnhancedNode<T>>();

        foreach (var wrapper in mapper.OrderBy(x => x.Ordinal))
        {
            var key = parentNameGetter.Invoke(wrapper.Source);

            // Only a null name marks a root here; an empty name is looked up like any other.
            if (key is null) zeros.Add(wrapper);
            else if (mapper[key] is not { } parent) continue;
            else parent.Children.Add(wrapper);

        }

        var first = 1;
        NodeWrapper<S, T>.Fill(zeros, null, 0, ref first, creator, result);
        return result;
    }
}
