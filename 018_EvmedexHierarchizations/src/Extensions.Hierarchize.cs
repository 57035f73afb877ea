/*
 * Builds trees of HierarchizedNode<T> from flat items in passes over all items. First, items are
 * wrapped with their input position and keyed by id or name. A linking pass in input order then
 * records each item's parent and adds the item to that parent's child list. BuildBodies creates
 * every node with its parent, an optional relativizer sees each pair of parent and child bodies,
 * and BuildChildren sets the child arrays last. The last two overloads instead regroup existing
 * INode values, finding a node's parent wrapper through the key of its Parent body.
 */
using Evmedex.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Hierarchizations;

public static partial class Extensions
{
    private class IdentifiedHierarchizedNodeWrapper<S, T, TK>
        : HierarchizedNodeWrapper<S, T>, IIdentified<TK> where TK : struct, IComparable<TK>
    {
        public IdentifiedHierarchizedNodeWrapper(TK id, TK? parentId, S source, int ordinal) : base(source, ordinal)
        {
            this.Id = id;
            this.ParentId = parentId;
        }

        public TK Id { get; }
        public TK? ParentId { get; }
    }
    private class NamedHierarchizedNodeWrapper<S, T>
        : HierarchizedNodeWrapper<S, T>, INamed
    {
        public NamedHierarchizedNodeWrapper(string name, string parentName, S source, int ordinal)
            : base(source, ordinal)
        {
            this.Name = name;
            this.ParentName = parentName;
        }

        public string Name { get; }
        public string ParentName { get; }
    }
    /// <summary>
    /// Links one item to its parent and children and holds the HierarchizedNode&lt;T&gt; built for
    /// it; the static methods run one pass over all wrappers.
    /// </summary>
    private class HierarchizedNodeWrapper<S, T>
    {
        protected HierarchizedNodeWrapper(S source, int ordinal)
        {
            this.Source = source;
            this.Ordinal = ordinal;

            this.Children = new List<HierarchizedNodeWrapper<S, T>>();
        }

        public S Source { get; }
        public int Ordinal { get; }
        public HierarchizedNode<T> Target { get; private set; }
        private HierarchizedNodeWrapper<S, T> _Parent;
        /// <summary>
        /// Marks a wrapper whose parent chain is being built, so meeting it again on the way up
        /// means the chain loops.
        /// </summary>
        private bool _Building;
        public HierarchizedNodeWrapper<S, T> Parent => _Parent;
        public List<HierarchizedNodeWrapper<S, T>> Children { get; }

        public void SetParent(HierarchizedNodeWrapper<S, T> parent) => _Parent = parent;

        /// <summary>
        /// The parent is built before the node so that the node can be constructed with it. Target
        /// caches the result, so each wrapper is built once however many children reach it. Example
        /// with A above B, building B first: creator runs on B, then A is built, then B's node is
        /// made with A's node as parent.
        /// </summary>
        private static HierarchizedNode<T> BuildBody(HierarchizedNodeWrapper<S, T> wrapper, Func<S, T> creator)
        {
            if (wrapper.Target is { } result) return result;
            // Reaching a marked wrapper again means the parent chain came back to it, so building
            // stops with an exception instead of recursing without end.
            if (wrapper._Building) throw new InvalidOperationException("The parent chain forms a cycle.");
            var value = creator.Invoke(wrapper.Source);
            if (wrapper.Parent is { } parent)
            {
                wrapper._Building = true;
                var ppnode = BuildBody(parent, creator);
                return wrapper.Target = new HierarchizedNode<T>(value, ppnode);
            }
            return wrapper.Target = new HierarchizedNode<T>(value, null);
        }

        /// <summary>
        /// Post-order: a child's own subtree is handled before relativizer gets (parent body, child
        /// body), and siblings go in input order. Example: for A above B above C, the calls are (B,
        /// C) and then (A, B).
        /// </summary>
        private static void Relativize(HierarchizedNodeWrapper<S, T> wrapper, Action<T, T> relativizer)
        {
            foreach (var child in wrapper.Children.OrderBy(w => w.Ordinal))
            {
                HierarchizedNodeWrapper<S, T>.Relativize(child, relativizer);
                relativizer.Invoke(wrapper.Target.Body, child.Target.Body);
            }
        }

        public static void BuildBodies(IEnumerable<HierarchizedNodeWrapper<S, T>> wrappers, Func<S, T> creator)
        {
            foreach (var w in wrappers.OrderBy(w => w.Ordinal))
            {
                HierarchizedNodeWrapper<S, T>.BuildBody(w, creator);
            }
        }
        public static void Relativize(IEnumerable<HierarchizedNodeWrapper<S, T>> wrappers, Action<T, T> relativizer)
        {
            // Walks start only from parentless wrappers, including those whose parent key found no
            // match, and go from last to first in input order.
            foreach (var w in wrappers.OrderByDescending(w => w.Ordinal))
            {
                if (w.Parent is null)
                {
                    HierarchizedNodeWrapper<S, T>.Relativize(w, relativizer);
                }
            }
        }
        /// <summary>
        /// Reads Target, so it must run after BuildBodies. Child arrays keep the input order of the
        /// linking pass, and a wrapper without children gets an empty array rather than null.
        /// </summary>
        public static void BuildChildren(IEnumerable<HierarchizedNodeWrapper<S, T>> wrappers)
        {
            foreach (var w in wrappers.OrderBy(w => w.Ordinal))
            {
                var node = w.Target;
                var children = w.Children.Select(w => w.Target).ToArray();
                node.SetChildren(children);
            }
        }
    }
    /// <param name="parentIdGetter">
    /// null인 경우 최상위 요소로 간주함.
    /// </param>
    public static IEnumerable<IHierarchizedNode<T>> Hierarchize<S, T, TK>(
        this IEnumerable<S> sources,
        Func<S, TK> idGetter,
        Func<S, TK?> parentIdGetter,
        Func<S, T> creator, Action<T, T> relativizer = null)
        where TK : struct, IComparable<TK>
    {
        var ordinal = 0;
        var warppers = sources.Select(s => new IdentifiedHierarchizedNodeWrapper<S, T, TK>(idGetter.Invoke(s), parentIdGetter.Invoke(s), s, ordinal++));
        var mapper = warppers.IdentifiedFor<IdentifiedHierarchizedNodeWrapper<S, T, TK>, TK>(true);
        var zeros = new List<HierarchizedNodeWrapper<S, T>>();
        // Linking in input order leaves every child list in input order.
        foreach (var wrapper in mapper.OrderBy(w => w.Ordinal))
        {
            if (wrapper.ParentId is { } pid)
            {
                // A parent id with no match leaves the item unlinked but not a root. Its node and
                // subtree are still built and relativized, but they are not returned.
                if (mapper[pid] is { } parent)
                {
                    wrapper.SetParent(parent);
                    parent.Children.Add(wrapper);
                }
            }
            else
            {
                zeros.Add(wrapper);
            }
        }
        // Bodies come first because both later passes read Target.
        HierarchizedNodeWrapper<S, T>.BuildBodies(mapper, creator);
        if (null != relativizer)
        {
            HierarchizedNodeWrapper<S, T>.Relativize(mapper, relativizer);
        }
        HierarchizedNodeWrapper<S, T>.BuildChildren(mapper);
        return zeros.Select(w => w.Target);
    }

    /// <param name="parentNameGetter">
    /// null인 경우 최상위 요소로 간주함.
    /// </param>
    public static IEnumerable<IHierarchizedNode<T>> Hierarchize<S, T>(
        this IEnumerable<S> sources,
        Func<S, string> nameGetter,
        Func<S, string> parentNameGetter,
        Func<S, T> creator, Action<T, T> relativizer,
        bool ignoreCase)
    {
        var ordinal = 0;
        var wrappers = sources.Select(s => new NamedHierarchizedNodeWrapper<S, T>(
            nameGetter.Invoke(s), parentNameGetter.Invoke(s), s, ordinal++));
        var mapper = wrappers.NamedFor(true, ignoreCase);
        var zeros = new List<HierarchizedNodeWrapper<S, T>>();
        foreach (var wrapper in mapper.OrderBy(w => w.Ordinal))
        {
            // Null and empty parent names both mark a root.
            if (string.IsNullOrEmpty(wrapper.ParentName))
            {
                zeros.Add(wrapper);
                continue;
            }
            // Unlike the id overload, an unmatched parent name makes the item a root, so it is
            // returned.
            if (mapper[wrapper.ParentName] is { } parent)
            {
                wrapper.SetParent(parent);
                parent.Children.Add(wrapper);
            }
            else
            {
                zeros.Add(wrapper);
            }
        }
        HierarchizedNodeWrapper<S, T>.BuildBodies(mapper, creator);
        if (null != relativizer)
        {
            HierarchizedNodeWrapper<S, T>.Relativize(mapper, relativizer);
        }
        HierarchizedNodeWrapper<S, T>.BuildChildren(mapper);
        return zeros.Select(w => w.Target);
    }

    /// <summary>
    /// Each wrapper becomes a new HierarchizedNode&lt;TNode&gt; whose body is the original node, in
    /// a new tree.
    /// </summary>
    private class HierarchizedXNodeWrapper<T, TNode> where TNode : INode<T, TNode>
    {
        public HierarchizedXNodeWrapper(TNode source, int ordinal)
        {
            this.Source = source;
            this.Ordinal = ordinal;

            this.Children = new List<HierarchizedXNodeWrapper<T, TNode>>();
        }

        /// <summary>
        /// 원래의 값.
        /// </summary>
        public TNode Source { get; }

        public int Ordinal { get; }

        public List<HierarchizedXNodeWrapper<T, TNode>> Children { get; }

        public HierarchizedNode<TNode> Build(HierarchizedNode<TNode> parent)
        {
            var result = new HierarchizedNode<TNode>(this.Source, parent);
            // Children are built recursively with the new node as their parent, in input order.
            result.SetChildren(Children.OrderBy(w => w.Ordinal).Select(w => w.Build(result)).ToArray());
            return result;
        }
    }
    private class IdentifiedHierarchizedXNodeWrapper<T, TNode, TK>
        : HierarchizedXNodeWrapper<T, TNode>, IIdentified<TK> where TNode : INode<T, TNode> where TK : struct, IComparable<TK>
    {
        public IdentifiedHierarchizedXNodeWrapper(TNode source, TK id, int ordinal)
            : base(source, ordinal)
        {
            this.Id = id;
        }

        public TK Id { get; }
    }
    private class NamedHierarchizedXNodeWrapper<T, TNode>
        : HierarchizedXNodeWrapper<T, TNode>, INamed where TNode : INode<T, TNode>
    {
        public NamedHierarchizedXNodeWrapper(TNode source, string name, int ordinal)
            : base(source, ordinal)
        {
            this.Name = name;
        }

        public string Name { get; }
    }
    /// <summary>
    /// Parent links come from the INode values: idGetter is applied to each node's Parent body to
    /// find the parent's wrapper.
    /// </summary>
    public static IEnumerable<IHierarchizedNode<TNode>> Hierarchize<T, TNode, TK>(
        this IEnumerable<TNode> sources,
        Func<T, TK> idGetter) where TNode : INode<T, TNode> where TK : struct, IComparable<TK>
    {
        var ordinal = 0;
        var wrappers = sources.Select(n => new IdentifiedHierarchizedXNodeWrapper<T, TNode, TK>(n, idGetter.Invoke(n.Body), ordinal++));
        var mapper = wrappers.IdentifiedFor<IdentifiedHierarchizedXNodeWrapper<T, TNode, TK>, TK>(true);
        var zeros = new List<HierarchizedXNodeWrapper<T, TNode>>();
        foreach (var wrapper in mapper.OrderBy(w => w.Ordinal))
        {
            var node = wrapper.Source;

            // A node without parent is a root, and so is one whose parent is not in the list.
            if (null == node.Parent)
            {
                zeros.Add(wrapper);
                continue;
            }
            if (mapper[idGetter.Invoke(node.Parent.Body)] is { } parent)
            {
                parent.Children.Add(wrapper);
            }
            else
            {
                zeros.Add(wrapper);
            }
        }
        // Build runs lazily, so each enumeration of the result creates a fresh set of nodes.
        return zeros.Select(w => w.Build(null));
    }

    public static IEnumerable<IHierarchizedNode<TNode>> Hierarchize<T, TNode>(
        this IEnumerable<TNode> sources,
        Func<T, string> nameGetter,
        bool ignoreCase = true) where TNode : INode<T, TNode>
    {
        var ordinal = 0;
        // Like the id overload, but nodes are keyed by nameGetter and ignoreCase is passed to the
        // name lookup.
        var wrappers = sources.Select(n => new NamedHierarchizedXNodeWrapper<T, TNode>(n, nameGetter.Invoke(n.Body), ordinal++));
        var mapper = wrappers.NamedFor(true, ignoreCase);
        var zeros = new List<HierarchizedXNodeWrapper<T, TNode>>();
        foreach (var wrapper in mapper.OrderBy(w => w.Ordinal))
        {
            var node = wrapper.Source;

            if (null == node.Parent)
            {
                zeros.Add(wrapper);
                continue;
            }
            // A parent absent from the list makes the node a root here too.
            if (mapper[nameGetter.Invoke(node.Parent.Body)] is { } parent)
            {
                parent.Children.Add(wrapper);
            }
            else
            {
                zeros.Add(wrapper);
            }
        }
        return zeros.Select(w => w.Build(null));
    }
}
