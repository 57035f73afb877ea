using Evmedex.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Hierarchizations;

public static partial class Extensions
{
    /// <summary>
    /// Caches the built node in Target so each record is created once, however many children reach
    /// it.
    /// </summary>
    private class IdentifiedNodeWrapper<TSource, TTarget, TK>
        : IIdentified<TK>
        where TK : struct, IComparable<TK>
    {
        public IdentifiedNodeWrapper(TK id, TK? parentId, TSource source, int ordinal)
        {
            this.Id = id;
            this.ParentId = parentId;
            this.Source = source;
            this.Ordinal = ordinal;
        }
        public TK Id { get; }
        public TK? ParentId { get; }
        public TSource Source { get; }
        public Node<TTarget> Target { get; private set; }
        public int Ordinal { get; }

        private bool building;

        public Node<TTarget> Build(
            IdentifiedObjectCollection<IdentifiedNodeWrapper<TSource, TTarget, TK>, TK> list,
            Func<TSource, TTarget> creator, Action<TTarget, TTarget> relativizer)
        {
            // Returning the cached node stops a shared parent from being created again and keeps
            // every child pointing at the same parent instance.
            if (null != this.Target) return this.Target;
            if (this.building) return null;
            Node<TTarget> pnode = null;
            if (this.ParentId != null)
            {
                // The parent is built before this node, so relativizer always sees a finished
                // parent body; an unknown parent id leaves pnode null and the node becomes a root.
                // A cycle of parent ids is cut where it closes; the node whose parent is still
                // being built becomes a root.
                this.building = true;
                try
                {
                    pnode = list[this.ParentId.Value]?.Build(list, creator, relativizer);
                }
                finally
                {
                    this.building = false;
                }
            }
            var node = creator.Invoke(this.Source);
            // relativizer runs only for nodes that have a parent, and with null it is skipped
            // entirely.
            if (null != pnode && null != relativizer)
            {
                relativizer.Invoke(pnode.Body, node);
            }
            this.Target = new Node<TTarget>(node, pnode);
            return this.Target;
        }
    }
    /// <param name="relativizer">부모 노드를 이용하여 상대적 레이아웃을 구성할때 지정, null의 경우 상대적 레이아웃 없이 생성.</param>
    public static IEnumerable<INode<T>> Relativize<S, T, TK>(
        this IEnumerable<S> sources,
        Func<S, TK> idGetter,
        Func<S, TK?> parentIdGetter,
        Func<S, T> creator, Action<T, T> relativizer = null)
        where TK : struct, IComparable<TK>
    {
        var ordinal = 0;
        // ordinal++ inside a lazy Select depends on the sequence being enumerated exactly once, by
        // IdentifiedFor.
        var wrappers = sources.Select(s => new IdentifiedNodeWrapper<S, T, TK>(idGetter.Invoke(s), parentIdGetter.Invoke(s), s, ordinal++));
        var list = wrappers.IdentifiedFor<IdentifiedNodeWrapper<S, T, TK>, TK>(true);
        // Output keeps source order and includes every node, roots and children alike. The Select
        // is lazy, so nothing is built until the caller enumerates.
        return list.OrderBy(w => w.Ordinal).Select(w => w.Build(list, creator, relativizer));
    }

    private class NamedNodeWrapper<TSource, TTarget>
        : INamed
    {
        public NamedNodeWrapper(string name, string parentName, TSource source, int ordinal)
        {
            this.Name = name;
            this.ParentName = parentName;
            this.Source = source;
            this.Ordinal = ordinal;
        }
        public string Name { get; }
        public string ParentName { get; }
        public TSource Source { get; }
        public Node<TTarget> Target { get; private set; }
        public int Ordinal { get; }

        private bool building;

        public Node<TTarget> Build(
            NamedObjectCollection<NamedNodeWrapper<TSource, TTarget>> list,
            Func<TSource, TTarget> creator, Action<TTarget, TTarget> relativizer)
        {
            if (null != this.Target) return this.Target;
            if (this.building) return null;
            Node<TTarget> pnode = null;
            // A null or empty parent name makes the node a root.
            if (!string.IsNullOrEmpty(this.ParentName))
            {
                // A parent name missing from the list yields null, so the node becomes a root
                // instead of failing; so does a cycle of parent names, where it closes.
                this.building = true;
                try
                {
                    pnode = list[this.ParentName]?.Build(list, creator, relativizer);
                }
                finally
                {
                    this.building = false;
                }
            }
            var node = creator.Invoke(this.Source);
            if (null != pnode && null != relativizer)
            {
                relativizer.Invoke(pnode.Body, node);
            }
            this.Target = new Node<TTarget>(node, pnode);
            return this.Target;
        }
    }
    /// <param name="relativizer">부모 노드를 이용하여 상대적 레이아웃을 구성할때 지정, null의 경우 상대적 레이아웃 없이 생성.</param>
    public static IEnumerable<INode<T>> Relativize<S, T>(
        this IEnumerable<S> sources,
        Func<S, string> nameGetter, Func<S, string> parentNameGetter, Func<S, T> creator,
        Action<T, T> relativizer, bool ignoreCase)
    {
        var ordinal = 0;
        var wrappers = sources.Select(s => new NamedNodeWrapper<S, T>(nameGetter.Invoke(s), parentNameGetter.Invoke(s), s, ordinal++));
        var list = wrappers.NamedFor(true, ignoreCase);
        // As with the id overload, results follow source order and are built lazily.
        return list.OrderBy(w => w.Ordinal).Select(w => w.Build(list, creator, relativizer));
    }
}
