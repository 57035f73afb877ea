/*
 * Extension methods over trees of IHierarchizedNode<T>, given as a sequence of top-level nodes.
 * They prune child arrays in place, project nodes into nested dictionaries, flatten in pre-order,
 * visit in post-order, copy into new trees with converted bodies, and render the tree as text
 * lines. Every walk recurses through Children, so a null array and an empty array both end a
 * branch. Where and Transform stay lazy at the top level but build child arrays eagerly, while
 * Flatten and Display finish the whole walk before they return.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Evmedex.Hierarchizations;

public static partial class Extensions
{
    /// <summary>
    /// Keeps the nodes that pass the filter. For each kept node that is a
    /// HierarchizedNode&lt;T&gt;, Children is replaced by its kept children, so a rejected node
    /// drops out together with its whole subtree. Nodes are changed in place, and only as far as
    /// the result is enumerated; other IHierarchizedNode&lt;T&gt; implementations keep their
    /// children unfiltered.
    /// </summary>
    public static IEnumerable<IHierarchizedNode<T>> Where<T>(this IEnumerable<IHierarchizedNode<T>> sources,
        Func<IHierarchizedNode<T>, bool> filterer)
    {
        foreach (var source in sources)
        {
            if (filterer.Invoke(source))
            {
                if (null != source.Children)
                {
                    (source as HierarchizedNode<T>)?.SetChildren(source.Children.Where(filterer).ToArray());
                }
                yield return source;
            }
        }
    }

    /// <summary>
    /// Each node gets a fresh dictionary, which transform fills. When the node has children, their
    /// dictionaries come from this same method and are passed to forChildren with the parent's
    /// dictionary; storing them is left to forChildren. Both sequences are deferred Select results,
    /// so transform runs again on every enumeration.
    /// </summary>
    public static IEnumerable<IDictionary<string, object>> ToDynamics<T>(
        this IEnumerable<IHierarchizedNode<T>> sources,
        Action<IDictionary<string, object>, IEnumerable<IDictionary<string, object>>> forChildren,
        Action<IHierarchizedNode<T>, IDictionary<string, object>> transform)
            => sources.Select(node =>
            {
                var map = new Dictionary<string, object>();
                transform.Invoke(node, map);

                if (null != node.Children
                    && 0 < node.Children.Length)
                {
                    var children = node.Children.ToDynamics(forChildren, transform);
                    forChildren.Invoke(map, children);
                }
                return map;
            });

    /// <summary>
    /// Appends selector(body, parent body) for a node before recursing into its subtree, which
    /// gives pre-order; a root's parent argument is default(TS). Example: root A with child B
    /// yields [selector(A, default), selector(B, A)].
    /// </summary>
    private static void RecursiveFlatten<TS, TE>(IEnumerable<IHierarchizedNode<TS>> sources,
        Func<TS, TS, TE> selector,
        List<TE> list)
    {
        if (null != sources)
        {
            foreach (var source in sources)
            {
                TS parent = default;
                if (null != source.Parent)
                {
                    parent = source.Parent.Body;
                }
                list.Add(selector.Invoke(source.Body, parent));
                RecursiveFlatten(source.Children, selector, list);
            }
        }
    }

    /// <summary>
    /// Same pre-order walk, but passes the nodes themselves, with null as a root's parent.
    /// </summary>
    private static void RecursiveFlatten<TS, TE>(IEnumerable<IHierarchizedNode<TS>> sources,
        Func<IHierarchizedNode<TS>, IHierarchizedNode<TS>, TE> selector,
        List<TE> list)
    {
        if (null != sources)
        {
            foreach (var source in sources)
            {
                IHierarchizedNode<TS> parent = null;
                if (null != source.Parent)
                {
                    parent = source.Parent;
                }
                list.Add(selector.Invoke(source, parent));
                RecursiveFlatten(source.Children, selector, list);
            }
        }
    }

    /// <summary>
    /// The walk runs eagerly into one list, so every selector call is done before this returns.
    /// </summary>
    public static IEnumerable<TE> Flatten<TS, TE>(this IEnumerable<IHierarchizedNode<TS>> sources, Func<TS, TS, TE> selector)
    {
        var list = new List<TE>();
        RecursiveFlatten(sources, selector, list);
        return list;
    }

    public static IEnumerable<TE> Flatten<TS, TE>(this IEnumerable<IHierarchizedNode<TS>> sources, Func<IHierarchizedNode<TS>, IHierarchizedNode<TS>, TE> selector)
    {
        var list = new List<TE>();
        RecursiveFlatten(sources, selector, list);
        return list;
    }

    /// <summary>
    /// Post-order: each child subtree is handled before the node itself, so a root's action runs
    /// last. The same sequence is returned for chaining; a lazy source is enumerated again by
    /// whoever consumes it.
    /// </summary>
    public static IEnumerable<IHierarchizedNode<T>> ForEach<T>(this IEnumerable<IHierarchizedNode<T>> sources, Action<IHierarchizedNode<T>> action)
    {
        foreach (var node in sources)
        {
            if (null != node.Children)
            {
                node.Children.ForEach(action);
            }
            action.Invoke(node);
        }
        return sources;
    }

    public static IEnumerable<IHierarchizedNode<T>> ForEach<TContext, T>(this IEnumerable<IHierarchizedNode<T>> sources, TContext context, Action<TContext, IHierarchizedNode<T>> action)
    {
        foreach (var node in sources)
        {
            if (null != node.Children)
            {
                node.Children.ForEach(context, action);
            }
            action.Invoke(context, node);
        }
        return sources;
    }

    /// <summary>
    /// Yields ancestor bodies from the nearest parent up to the root; a parentless node yields
    /// nothing.
    /// </summary>
    private static IEnumerable<T> GetParents<T>(IHierarchizedNode<T> node)
    {
        var pnode = node.Parent;
        do
        {
            if (pnode != null)
            {
                yield return pnode.Body;
                pnode = pnode.Parent;
            }
        } while (pnode != null);
    }

    /// <summary>
    /// Each source node becomes a new HierarchizedNode&lt;T&gt; holding transform(source), linked
    /// to the new parent, so the copy has its own Parent chain. Child arrays are filled with
    /// ToArray before a node is yielded. The top level stays lazy and creates new nodes on every
    /// enumeration.
    /// </summary>
    private static IEnumerable<IHierarchizedNode<T>> Transform<S, T>(this IEnumerable<IHierarchizedNode<S>> sources,
        IHierarchizedNode<T> parent,
        Func<IHierarchizedNode<S>, T> transform)
    {
        foreach (var source in sources)
        {
            var result = new HierarchizedNode<T>(transform.Invoke(source), parent);

            if (false == source.IsLeaf())
            {
                result.SetChildren(Transform(source.Children, result, transform).ToArray());
            }
            yield return result;
        }
    }

    /// <summary>
    /// No recursion: each node is copied with its Level, LValue, RValue and Children count
    /// unchanged, and only the body is converted. Every copy gets the given parent, which the
    /// public overload passes as null.
    /// </summary>
    private static IEnumerable<IEnhancedNode<T>> Transform<S, T>(this IEnumerable<IEnhancedNode<S>> sources,
        IEnhancedNode<T> parent,
        Func<IEnhancedNode<S>, T> transform)
    {
        foreach (var source in sources)
        {
            yield return new EnhancedNode<T>(transform.Invoke(source), parent,
                source.Level,
                source.LValue, source.RValue, source.Children);
        }
    }

    public static IEnumerable<IHierarchizedNode<T>> Transform<S, T>(this IEnumerable<IHierarchizedNode<S>> sources,
        Func<IHierarchizedNode<S>, T> transform)
        => sources.Transform(null, transform);

    public static IEnumerable<IEnhancedNode<T>> Transform<S, T>(this IEnumerable<IEnhancedNode<S>> sources,
        Func<IEnhancedNode<S>, T> transform)
        => sources.Transform(null, transform);

    /// <summary>
    /// For each level on the current path, tabs records whether that node was the last of its
    /// siblings. The Push before a node's subtree and the Pop after it keep the stack matching the
    /// path. Each line starts with AppendLine, so the text opens with a line break.
    /// </summary>
    private static void Display<T>(IHierarchizedNode<T>[] nodes, StringBuilder builder,
        Stack<bool> tabs,
        Action<IHierarchizedNode<T>, StringBuilder> building, bool displayLevel)
    {
        if (nodes == null || nodes.Length == 0) return;

        for (var i = 0; i < nodes.Length; i++)
        {
            tabs.Push(i == nodes.Length - 1);
            builder.AppendLine();
            if (tabs.Count > 0)
            {
                // A Stack enumerates top-first, so Reverse gives root-first order. An ancestor
                // that is not last gets a bar, every ancestor level gets a tab, and the node's own
                // level gets a corner. Example: roots A and B, with child C under A. A has tabs
                // [false] and gets ┣; C has [false, true] and gets ┃, tab, ┗; B has [true] and
                // gets ┗.
                var array = tabs.Reverse().ToArray();
                for (var j = 0; j < array.Length; j++)
                {
                    if (j < array.Length - 1)
                    {
                        if (false == array[j])
                        {
                            builder.Append('┃');
                        }
                        builder.Append('\t');
                    }
                    else
                    {
                        builder.Append(array[j] ? '┗' : '┣');
                    }
                }
            }
            if (displayLevel)
            {
                if (tabs.Count > 0)
                {
                    // Depth minus one marks, so a root gets only the tab.
                    builder.Append(new string('⊿', tabs.Count - 1)).Append('\t');
                }
            }
            building.Invoke(nodes[i], builder);
            Display(nodes[i].Children, builder, tabs, building, displayLevel);
            tabs.Pop();
        }
    }

    public static string Display<T>(this IEnumerable<IHierarchizedNode<T>> nodes,
        Action<IHierarchizedNode<T>, StringBuilder> building, bool displayLevel = false)
    {
        var builder = new StringBuilder();
        var tabs = new Stack<bool>();
        Display(nodes.ToArray(), builder, tabs, building, displayLevel);
        return builder.ToString();
    }

    public static string Display<T>(this IEnumerable<IHierarchizedNode<T>> nodes,
        Func<IHierarchizedNode<T>, string> building, bool displayLevel = false)
    {
        var builder = new StringBuilder();
        var tabs = new Stack<bool>();
        // Wraps the string-returning callback in the appending form.
        Display(nodes.ToArray(), builder, tabs, (node, builder) => { builder.Append(building.Invoke(node)); }, displayLevel);
        return builder.ToString();
    }
}
