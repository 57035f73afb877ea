/*
 * Extension methods that turn flat record sequences into trees, then test, walk, filter, convert
 * and print those trees. Each record is wrapped with an ordinal taken from its input position.
 * Wrappers are indexed by id or name, parents are found through that index, and results keep input
 * order. Three tree shapes are built: Node objects that know only their parent (Relativize), flat
 * EnhancedNode lists numbered with nested-set bounds (EnhancedRelativize), and HierarchizedNode
 * trees with child arrays (Hierarchize). The remaining methods work on those shapes through
 * ancestor tests, parent walks, pre- and post-order traversals, recursive filtering, and
 * dictionary and text output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Evmedex.Collections;
using CollectionExtension = Evmedex.Collections.Collection;

namespace Evmedex.Hierarchizations
{
    public static class HierarchyExtension
    {
        #region Hierarchical-Node extensions
        /// <summary>
        /// True only when Parent is null. A node whose parent is of another node type still counts
        /// as having a parent.
        /// </summary>
        public static bool IsRoot<T, TNode>(this INode<T, TNode> node)
            where TNode : INode<T>
        {
            if (node.Parent == null) { return true; }
            return false;
        }

        /// <summary>
        /// Recurses upward while the parent is also an INode&lt;T, TNode&gt;. It stops at a null
        /// parent or at the first parent of another node type and returns the last node reached, so
        /// the result does not always have a null Parent. The recursion depth equals the length of
        /// the chain.
        /// </summary>
        public static INode<T> GetRoot<T, TNode>(this INode<T, TNode> node)
            where TNode : INode<T>
        {
            if (!(node.Parent is INode<T, TNode> parent)) { return node; }
            return parent.GetRoot();
        }

        /// <summary>
        /// Calls action once per ancestor, nearest first, and always passes the starting node as
        /// the first argument. For A under B under C, starting at A, it calls (A, B) and then (A,
        /// C). The walk ends at the first parent that is null or is not an INode&lt;T, TNode&gt;.
        /// </summary>
        public static void ForEachParent<T, TNode>(this INode<T, TNode> node, Action<INode<T, TNode>, INode<T, TNode>> action)
            where TNode : INode<T>
        {
            for (INode<T, TNode> parent = node.Parent as INode<T, TNode>; !(parent is null); parent = parent.Parent as INode<T, TNode>)
            {
                action(node, parent);
            }
        }
        #endregion
        #region Hierarchized-Node extensions
        /// <summary>
        /// A null Children array and an empty one both mean leaf. Trees built by Hierarchize give
        /// their leaves an empty array.
        /// </summary>
        public static bool IsLeaf<T>(this IHierarchizedNode<T> node)
        {
            if (node.Children is null) { return true; }
            if (node.Children.Length == 0) { return true; }
            return false;
        }

        /// <summary>
        /// Here Children is a number rather than a collection, and only zero means leaf.
        /// </summary>
        public static bool IsLeaf<T>(this IEnhancedNode<T> node)
        {
            if (node.Children == 0) { return true; }
            return false;
        }

        /// <summary>
        /// Nested-set test on the bounds that EnhancedRelativize sets: a strict ancestor's interval
        /// encloses the other node's interval. With root A numbered 1..4 and its child B numbered
        /// 2..3, A.IsAncestorOf(B) checks 1 &lt; 2 and 4 &gt; 3, which is true. B.IsAncestorOf(A)
        /// and A.IsAncestorOf(A) are both false.
        /// </summary>
        public static bool IsAncestorOf<T>(this IEnhancedNode<T> ancestor, IEnhancedNode<T> child)
        {
            return ancestor.LValue < child.LValue && ancestor.RValue > child.RValue;
        }

        /// <summary>
        /// Same test with inclusive bounds, so a node counts as ancestor-or-self of itself.
        /// </summary>
        public static bool IsAncestorOrSelf<T>(this IEnhancedNode<T> ancestor, IEnhancedNode<T> child)
        {
            return ancestor.LValue <= child.LValue && ancestor.RValue >= child.RValue;
        }
        #endregion
        #region Relativize-transform from S to INode<T>
        /// <summary>
        /// Builds parent-linked Node objects, one per record, in input order. Bodies are created
        /// lazily: creator and relativizer run only when the result is enumerated. Because each
        /// wrapper caches its Target, a second enumeration returns the same Node objects without
        /// calling creator again. relativizer receives (parent body, child body) after the parent
        /// is complete, so the calls run top-down.
        /// </summary>
        public static IEnumerable<INode<T>> Relativize<S, T, TK>(this IEnumerable<S> sources,
            Func<S, TK> idGetter, Func<S, TK?> parentIdGetter, 
            Func<S, T> creator, Action<T, T> relativizer = null)
            where TK : struct, IComparable<TK>
        {
            int ordinal = 0;
            // The ordinal is taken from a captured counter. temps is built into a list once, so the
            // lambdas run once per record and ids holds the very wrappers that the OrderBy reads.
            var temps = sources.Select(s => new IdentifiedNodeWrapper<S, T, TK>(idGetter(s), parentIdGetter(s), s, ordinal++)).ToList();
            var ids = CollectionExtension.IdentifiedFor(temps, true);
            // Build finds the parent's Node on its own and caches it in Target, so parents may
            // appear after their children in the input. A chain of parent ids that loops back on
            // itself is cut where it closes.
            return temps.OrderBy(w => w.Ordinal).Select(w => w.Build(ids, creator, relativizer));
        }
        /// <summary>
        /// Same as the id overload but keyed by name. A null or empty parent name makes a root, and
        /// ignoreCase decides whether names match regardless of case.
        /// </summary>
        public static IEnumerable<INode<T>> Relativize<S, T>(this IEnumerable<S> sources,
            Func<S, string> nameGetter, Func<S, string> parentNameGetter, 
            Func<S, T> creator, Action<T, T> relativizer,
            bool ignoreCase)
        {
            int ordinal = 0;
            var temps = sources.Select(s => new NamedNodeWrapper<S, T>(nameGetter(s), parentNameGetter(s), s, ordinal++)).ToList();
            var ids = CollectionExtension.NamedFor(temps, true, ignoreCase);
            return temps.OrderBy(w => w.Ordinal).Select(w => w.Build(ids, creator, relativizer));
        }
        #endregion
        #region Enhanced-flatten transform from S to IEnhancedNode<T>
        /// <summary>
        /// Produces a flat list of EnhancedNode, each carrying its level and nested-set bounds.
        /// Records are linked to their parents through a map keyed by id, in input order. Fill then
        /// numbers the forest depth-first. All of this runs before the list is returned.
        /// </summary>
        public static IEnumerable<IEnhancedNode<T>> EnhancedRelativize<S, T, TK>(this IEnumerable<S> sources,
            Func<S, TK> idGetter, Func<S, TK?> parentIdGetter,
            Func<S, T> creator)
            where TK : struct, IComparable<TK>
        {
            int ordinal = 0;
            IMappedCollection<NodeWrapper<S, T>, TK> pairs = sources.Select(r => { S v = r; int o = ordinal++; return new NodeWrapper<S, T>(v, o); }).MapBy(r => idGetter(r.Source));
            List<NodeWrapper<S, T>> roots = new List<NodeWrapper<S, T>>();
            List<EnhancedNode<T>> result = new List<EnhancedNode<T>>();
            // Children are appended in ordinal order, so each Children list keeps input order no
            // matter where the parent record appears.
            foreach (var pair in pairs.OrderBy(w => w.Ordinal))
            {
                var parentId = parentIdGetter(pair.Source);
                // When the parent lookup yields null, the record goes neither into roots nor under
                // a parent, so it and its whole subtree are absent from the result. Records linked
                // only to each other in a loop are never reached from a root, so they are absent
                // too.
                if (parentId.HasValue) { pairs[parentId.Value]?.Children.Add(pair); }
                else { roots.Add(pair); }
            }
            // Numbering starts at 1. Each node takes one number on the way down and one on the way
            // back up.
            int value = 1;
            NodeWrapper<S, T>.Fill(roots, null, 0, ref value, creator, result);
            return result;
        }
        /// <summary>
        /// Name-keyed form of EnhancedRelativize. The comparer selects case-insensitive or exact
        /// ordinal matching for both the map and the parent lookups.
        /// </summary>
        public static IEnumerable<IEnhancedNode<T>> EnhancedRelativize<S, T>(this IEnumerable<S> sources,
            Func<S, string> nameGetter, Func<S, string> parentNameGetter,
            Func<S, T> creator, bool ignoreCase = true)
        {
            StringComparer comparer = ignoreCase ? StringComparer.OrdinalIgnoreCase : StringComparer.Ordinal;
            int ordinal = 0;
            IMappedCollection<NodeWrapper<S, T>, string> pairs = sources.Select(r => { S v = r; int o = ordinal++; return new NodeWrapper<S, T>(v, o); }).MapBy(r => nameGetter(r.Source), false, comparer);
            List<NodeWrapper<S, T>> roots = new List<NodeWrapper<S, T>>();
            List<EnhancedNode<T>> result = new List<EnhancedNode<T>>();
            foreach (var pair in pairs.OrderBy(w => w.Ordinal))
            {
                var parentName = parentNameGetter(pair.Source);
                // Only null marks a root here. An empty parent name is looked up like any other
                // name, whereas the named Relativize and Hierarchize overloads treat an empty name
                // as a root.
                if (parentName is null) { roots.Add(pair); }
                else { pairs[parentName]?.Children.Add(pair); }
            }
            int value = 1;
            NodeWrapper<S, T>.Fill(roots, null, 0, ref value, creator, result);
            return result;
        }
        #endregion
        #region Hierarchizations from S to IHierarchizedNode<T>
        /// <summary>
        /// Builds HierarchizedNode trees with both parent links and child arrays, and returns the
        /// roots. The linking loop and the three passes below run at call time; only the final
        /// projection to Target is deferred.
        /// </summary>
        public static IEnumerable<IHierarchizedNode<T>> Hierarchize<S, T, TK>(this IEnumerable<S> sources,
            Func<S, TK> idGetter, Func<S, TK?> parentIdGetter,
            Func<S, T> creator, Action<T, T> relativizer = null)
            where TK : struct, IComparable<TK>
        {
            int ordinal = 0;
            var ids = CollectionExtension.IdentifiedFor(sources.Select(s =>
            {
                var id = idGetter(s);
                var parentId = parentIdGetter(s);
                return new IdentifiedHierarchizedNodeWrapper<S, T, TK>(id, parentId, s, ordinal++);
            }), true);
            List<HierarchizedNodeWrapper<S, T>> roots = new List<HierarchizedNodeWrapper<S, T>>();
            // Visiting wrappers in ordinal order makes each Children list follow input order. A
            // record whose parent id is not found gets no parent and is not added as a root, so
            // its subtree cannot be reached from the returned roots.
            foreach (IdentifiedHierarchizedNodeWrapper<S, T, TK> wrapper in ids.OrderBy(w => w.Ordinal))
            {
                if (wrapper.ParentId.HasValue)
                {
                    IdentifiedHierarchizedNodeWrapper<S, T, TK> parent = ids[wrapper.ParentId.Value];
                    if (parent != null)
                    {
                        wrapper.SetParent(parent);
                        parent.Children.Add(wrapper);
                    }
                }
                else { roots.Add(wrapper); }
            }
            // The passes must run in this order. BuildBodies creates every Target, parents before
            // children. Relativize reads the bodies of those Targets. BuildChildren needs every
            // child's Target to exist before it fills the arrays.
            HierarchizedNodeWrapper<S, T>.BuildBodies(ids, creator);
            // Unlike the flat Relativize, this calls relativizer bottom-up: a child's own children
            // are handled before the (parent, child) call for that child.
            if (relativizer != null) { HierarchizedNodeWrapper<S, T>.Relativize(ids, relativizer); }
            HierarchizedNodeWrapper<S, T>.BuildChildren(ids);
            return roots.Select(w => w.Target);
        }
        /// <summary>
        /// Name-keyed form of Hierarchize. A null or empty parent name, or a parent name that
        /// matches no record, makes the record a root.
        /// </summary>
        public static IEnumerable<IHierarchizedNode<T>> Hierarchize<S, T>(this IEnumerable<S> sources,
            Func<S, string> nameGetter, Func<S, string> parentNameGetter,
            Func<S, T> creator, Action<T, T> relativizer,
            bool ignoreCase)
        {
            int ordinal = 0;
            var ids = CollectionExtension.NamedFor(sources.Select(s =>
            {
                var id = nameGetter(s);
                var parentId = parentNameGetter(s);
                return new NamedHierarchizedNodeWrapper<S, T>(id, parentId, s, ordinal++);
            }), true, ignoreCase);
            List<HierarchizedNodeWrapper<S, T>> roots = new List<HierarchizedNodeWrapper<S, T>>();
            foreach (NamedHierarchizedNodeWrapper<S, T> wrapper in ids.OrderBy(w => w.Ordinal))
            {
                if (string.IsNullOrEmpty(wrapper.ParentName)) { roots.Add(wrapper); continue; }
                NamedHierarchizedNodeWrapper<S, T> parent = ids[wrapper.ParentName];
                if (parent is null) { roots.Add(wrapper); continue; }
                wrapper.SetParent(parent);
                parent.Children.Add(wrapper);
            }
            HierarchizedNodeWrapper<S, T>.BuildBodies(ids, creator);
            if (relativizer != null) { HierarchizedNodeWrapper<S, T>.Relativize(ids, relativizer); }
            HierarchizedNodeWrapper<S, T>.BuildChildren(ids);
            return roots.Select(w => w.Target);
        }
        #endregion
        #region Hierarchizations from X<T> to IHierarchizedNode<X<T>>
        /// <summary>
        /// Rebuilds a tree over nodes that already know their parents. Each input TNode becomes the
        /// body of a new HierarchizedNode, and parents are matched by the id of the parent's body.
        /// A node whose parent is not among the inputs becomes a root.
        /// </summary>
        public static IEnumerable<IHierarchizedNode<TNode>> Hierarchize<T, TNode, TK>(this IEnumerable<TNode> sources,
            Func<T, TK> idGetter)
            where TNode : INode<T, TNode>
            where TK : struct, IComparable<TK>
        {
            int ordinal = 0;
            var ids = CollectionExtension.IdentifiedFor(sources.Select(n => new IdentifiedHierarchizedXNodeWrapper<T, TNode, TK>(n, idGetter(n.Body), ordinal++)), true);
            List<HierarchizedXNodeWrapper<T, TNode>> roots = new List<HierarchizedXNodeWrapper<T, TNode>>();
            foreach(IdentifiedHierarchizedXNodeWrapper<T, TNode, TK> wrapper in ids.OrderBy(w => w.Ordinal))
            {
                TNode node = wrapper.Source;
                if (node.Parent is null) { roots.Add(wrapper); continue; }
                IdentifiedHierarchizedXNodeWrapper<T, TNode, TK> parent = ids[idGetter(node.Parent.Body)];
                if (parent is null) { roots.Add(wrapper); continue; }

                parent.Children.Add(wrapper);
            }
            // Build runs inside the lazy Select, so each enumeration of the result creates a new
            // set of HierarchizedNode objects.
            return roots.Select(w => w.Build(null));
        }

        /// <summary>
        /// Name-keyed form of the previous method; parents are matched by the name of the parent's
        /// body.
        /// </summary>
        public static IEnumerable<IHierarchizedNode<TNode>> Hierarchize<T, TNode>(this IEnumerable<TNode> sources,
            Func<T, string> nameGetter, bool ignoreCase = true)
        where TNode : INode<T, TNode>
        {
            int ordinal = 0;
            var ids = CollectionExtension.NamedFor(sources.Select(n => new NamedHierarchizedXNodeWrapper<T, TNode>(n, nameGetter(n.Body), ordinal++)), true, ignoreCase);
            List<HierarchizedXNodeWrapper<T, TNode>> roots = new List<HierarchizedXNodeWrapper<T, TNode>>();
            foreach (NamedHierarchizedXNodeWrapper<T, TNode> wrapper in ids.OrderBy(w => w.Ordinal))
            {
                TNode node = wrapper.Source;
                if (node.Parent is null) { roots.Add(wrapper); continue; }
                NamedHierarchizedXNodeWrapper<T, TNode> parent = ids[nameGetter(node.Parent.Body)];
                if (parent is null) { roots.Add(wrapper); continue; }

                parent.Children.Add(wrapper);
            }
            return roots.Select(w => w.Build(null));
        }
        #endregion
        #region Utilities
        /// <summary>
        /// Keeps the nodes that pass filterer. For each kept HierarchizedNode, it replaces Children
        /// with the children that pass, filtered recursively because Where here binds to this same
        /// method. A rejected node drops its whole subtree, even if some descendants would pass.
        /// The input nodes are changed in place, and the work happens only as the result is
        /// enumerated.
        /// </summary>
        public static IEnumerable<IHierarchizedNode<T>> Where<T>(this IEnumerable<IHierarchizedNode<T>> sources, Func<IHierarchizedNode<T>, bool> filterer)
        {
            foreach (IHierarchizedNode<T> source in sources)
            {
                if (filterer(source))
                {
                    // Nodes of another IHierarchizedNode type are yielded with their children
                    // unchanged.
                    if (source.Children != null) { (source as HierarchizedNode<T>)?.SetChildren(source.Children.Where(filterer).ToArray()); }
                    yield return source;
                }
            }
        }
        #region ToDynamics
        /// <summary>
        /// Maps each node to a dictionary that transform fills. When a node has children,
        /// forChildren receives that dictionary together with the children's dictionaries. The
        /// children's sequence is lazy: their dictionaries are built only when forChildren or a
        /// later reader enumerates it, and are rebuilt on each enumeration.
        /// </summary>
        public static IEnumerable<IDictionary<string, object>> ToDynamics<T>(this IEnumerable<IHierarchizedNode<T>> sources,
            Action<IDictionary<string, object>, IEnumerable<IDictionary<string, object>>> forChildren, Action<IHierarchizedNode<T>, IDictionary<string, object>> transform)
        {
            return sources.Select(node =>
            {
                var result = new Dictionary<string, object>();
                transform(node, result);
                if (node.Children != null && node.Children.Length > 0)
                {
                    var collection = node.Children.ToDynamics(forChildren, transform);
                    forChildren(result, collection);
                }
                return result;
            });
        }
        #endregion
        #region Flatten
        /// <summary>
        /// Pre-order: a node's selector result is added before its descendants' results, and roots
        /// get default(TS) as their parent body. For A with children B and C, the list is
        /// selector(A, default), selector(B, A), selector(C, A).
        /// </summary>
        private static void RecursiveFlatten<TS, TE>(IEnumerable<IHierarchizedNode<TS>> sources, Func<TS, TS, TE> selector, List<TE> list)
        {
            if (sources != null) foreach (IHierarchizedNode<TS> source in sources)
                {
                    TS parent = default;
                    if (source.Parent != null) { parent = source.Parent.Body; }
                    list.Add(selector(source.Body, parent));
                    RecursiveFlatten(source.Children, selector, list);
                }
        }
        /// <summary>
        /// Runs eagerly and returns a list.
        /// </summary>
        public static IEnumerable<TE> Flatten<TS, TE>(this IEnumerable<IHierarchizedNode<TS>> sources, Func<TS, TS, TE> selector)
        {
            List<TE> result = new List<TE>();
            RecursiveFlatten(sources, selector, result);
            return result;
        }
        #endregion
        #region ForEach
        /// <summary>
        /// Post-order: action runs on all of a node's descendants before the node itself. The same
        /// sources are returned for chaining, so a lazy input is enumerated again by whoever reads
        /// the return value.
        /// </summary>
        public static IEnumerable<IHierarchizedNode<T>> ForEach<T>(this IEnumerable<IHierarchizedNode<T>> sources, Action<IHierarchizedNode<T>> action)
        {
            foreach (IHierarchizedNode<T> node in sources)
            {
                if (node.Children != null) { ForEach(node.Children, action); }
                action(node);
            }
            return sources;
        }

        /// <summary>
        /// Same post-order walk, with a context value passed through to every call.
        /// </summary>
        public static IEnumerable<IHierarchizedNode<T>> ForEach<TContext, T>(this IEnumerable<IHierarchizedNode<T>> sources, TContext context, Action<TContext, IHierarchizedNode<T>> action)
        {
            foreach (IHierarchizedNode<T> node in sources)
            {
                if (node.Children != null) { ForEach(node.Children, context, action); }
                action(context, node);
            }
            return sources;
        }

        /// <summary>
        /// Yields the bodies of the node's ancestors, nearest first. A root yields nothing.
        /// </summary>
        private static IEnumerable<T> GetParents<T>(IHierarchizedNode<T> node)
        {
            IHierarchizedNode<T> pnode = node.Parent;
            do
            {
                if (!(pnode is null))
                {
                    yield return pnode.Body;
                    pnode = pnode.Parent;
                }
            }
            while (!(pnode is null));
        }

        /// <summary>
        /// For each leaf, calls action(leaf body, ancestor body) once per ancestor, nearest first;
        /// inner nodes get no calls of their own. For leaf C under B under A, the calls are (C, B)
        /// and then (C, A). A root that is itself a leaf has no ancestors and gets no call.
        /// </summary>
        private static void ForEach<T>(IEnumerable<IHierarchizedNode<T>> sources, Action<T, T> action)
        {
            foreach (IHierarchizedNode<T> node in sources)
            {
                if (node.IsLeaf())
                {
                    foreach (T parent in GetParents(node)) { action(node.Body, parent); }
                }
                else { ForEach(node.Children, action); }
            }
        }

        /// <summary>
        /// Eager, unlike Where: the whole walk finishes before sources is returned.
        /// </summary>
        public static IEnumerable<IHierarchizedNode<T>> ForEachLeaf<T>(this IEnumerable<IHierarchizedNode<T>> sources, Action<T, T> action)
        {
            ForEach(sources, action);
            return sources;
        }
        #endregion
        #region Transform
        /// <summary>
        /// Copies the tree with transformed bodies, building each new node's children with the new
        /// node as their parent. Child arrays are made eagerly inside each result. The top-level
        /// sequence is lazy, so each enumeration calls transform again and yields new nodes.
        /// </summary>
        private static IEnumerable<IHierarchizedNode<T>> Transform<S, T>(this IEnumerable<IHierarchizedNode<S>> sources, IHierarchizedNode<T> parent, Func<S, T> transform)
        {
            foreach (IHierarchizedNode<S> source in sources)
            {
                HierarchizedNode<T> result = new HierarchizedNode<T>(transform(source.Body), parent);
                if (!source.IsLeaf()) { result.SetChildren(source.Children.Transform(result, transform).ToArray()); }
                yield return result;
            }
        }

        /// <summary>
        /// Passes each source node's level, nested-set bounds and Children value to the new node;
        /// only the body goes through transform. Lazy, so transform runs again on each enumeration.
        /// </summary>
        private static IEnumerable<IEnhancedNode<T>> Transform<S, T>(this IEnumerable<IEnhancedNode<S>> sources, IEnhancedNode<T> parent, Func<S, T> transform)
        {
            foreach (IEnhancedNode<S> source in sources)
            {
                yield return new EnhancedNode<T>(transform(source.Body), parent, source.Level, source.LValue, source.RValue, source.Children);
            }
        }

        public static IEnumerable<IHierarchizedNode<T>> Transform<S, T>(this IEnumerable<IHierarchizedNode<S>> sources, Func<S, T> transform)
        {
            return sources.Transform(null, transform);
        }

        public static IEnumerable<IEnhancedNode<T>> Transform<S, T>(this IEnumerable<IEnhancedNode<S>> sources, Func<S, T> transform)
        {
            return sources.Transform(null, transform);
        }

        #endregion
        #region Display
        /// <summary>
        /// Draws an indented tree. tabs holds one flag per depth, true when the node at that depth
        /// is the last of its siblings. The current node's flag is pushed before it is drawn and
        /// popped after its subtree. Each ancestor depth adds a tab, preceded by '┃' when that
        /// ancestor still has later siblings. The node itself gets '┗' if it is the last sibling
        /// and '┣' otherwise.
        /// </summary>
        private static void Display<T>(IHierarchizedNode<T>[] nodes, StringBuilder builder, Stack<bool> tabs, Action<IHierarchizedNode<T>, StringBuilder> building, bool displayLevel)
        {
            if (nodes.Length == 0) { return; }
            for (int i = 0; i < nodes.Length; i++)
            {
                tabs.Push(i == nodes.Length - 1);

                // Each node starts on a new line, so the returned text begins with a line break.
                builder.AppendLine();
                if (tabs.Count > 0)
                {
                    // A Stack enumerates from the top, so Reverse puts the outermost depth first,
                    // matching left-to-right drawing. For example, the second of three children of
                    // a root that is not the last root gives [false, false], drawn as '┃', tab,
                    // '┣'.
                    bool[] array = tabs.Reverse().ToArray();
                    for (int j = 0; j < array.Length; j++)
                    {
                        if (j < array.Length - 1)
                        {
                            if (!array[j]) { builder.Append('┃'); }
                            builder.Append('\t');
                        }
                        else { builder.Append(array[j] ? '┗' : '┣'); }
                    }
                }
                // With displayLevel, a node at depth d gets d − 1 '⊿' marks followed by a tab;
                // roots get no marks, only the tab.
                if (displayLevel) { if (tabs.Count > 0) { builder.Append(new string('⊿', tabs.Count - 1)).Append('\t'); } }
                building(nodes[i], builder);
                Display(nodes[i].Children, builder, tabs, building, displayLevel);

                tabs.Pop();
            }
        }

        /// <summary>
        /// Starts with an empty stack, so the given nodes are drawn at depth one.
        /// </summary>
        public static string Display<T>(this IEnumerable<IHierarchizedNode<T>> nodes, Action<IHierarchizedNode<T>, StringBuilder> building, bool displayLevel = false)
        {
            StringBuilder builder = new StringBuilder();
            Display(nodes.ToArray(), builder, new Stack<bool>(), building, displayLevel);
            return builder.ToString();
        }

        /// <summary>
        /// Adapts a string-returning formatter to the builder form.
        /// </summary>
        public static string Display<T>(this IEnumerable<IHierarchizedNode<T>> nodes, Func<IHierarchizedNode<T>, string> building, bool displayLevel = false)
        {
            StringBuilder builder = new StringBuilder();
            Display(nodes.ToArray(), builder, new Stack<bool>(), (n, b) => b.Append(building(n)), displayLevel);
            return builder.ToString();
        }
        #endregion
        #endregion
        #region Private-Inner-Class

        #region Flat Group 
        /// <summary>
        /// Wrapper used by the id-keyed Relativize. It holds the record, its ordinal for input
        /// order, and the Node built from it. That Node is cached, so every child referring to this
        /// record shares one parent object.
        /// </summary>
        private sealed class IdentifiedNodeWrapper<TSource, TTarget, TK> : IIdentified<TK>
            where TK : struct, IComparable<TK>
        {
            public IdentifiedNodeWrapper(TK id, TK? parentId, TSource source, int ordinal)
            {
                Id = id;
                ParentId = parentId;
                Source = source;
                Ordinal = ordinal;
            }

            public TK Id { get; }
            public TK? ParentId { get; }
            public TSource Source { get; }
            public Node<TTarget> Target { get; private set; }
            public int Ordinal { get; }

            /// <summary>
            /// Set only while this wrapper is building its parent chain. Reaching this wrapper
            /// again during that time means the parent ids loop back here.
            /// </summary>
            private bool _Building;

            /// <summary>
            /// Returns the cached Target, or builds the parent first and then this node. For
            /// example, if A's parent is B and B's parent is A, Build(A) marks A and calls
            /// Build(B), which marks B and calls Build(A). That call returns null, so B becomes a
            /// root, and A then gets B as its parent. A record whose parent is itself becomes a
            /// root the same way.
            /// </summary>
            public Node<TTarget> Build(IdentifiedObjectCollection<IdentifiedNodeWrapper<TSource, TTarget, TK>, TK> list, Func<TSource, TTarget> creator, Action<TTarget, TTarget> relativizer)
            {
                if (Target != null) { return Target; }
                if (_Building) { return null; }

                Node<TTarget> parentNode = null;
                // An unknown parent id gives a null parent, so the node becomes a root instead of
                // failing; so does a cycle of parent ids, where it closes.
                if (ParentId.HasValue) { _Building = true; parentNode = list[ParentId.Value]?.Build(list, creator, relativizer); _Building = false; }
                var body = creator(Source);
                // relativizer runs only for nodes that have a parent, after the parent's own Build
                // has finished.
                if (!(parentNode is null) && !(relativizer is null)) { relativizer(parentNode.Body, body); }
                return Target = new Node<TTarget>(body, parentNode);
            }
        }

        /// <summary>
        /// Name-keyed twin of IdentifiedNodeWrapper; a null or empty ParentName means no parent.
        /// </summary>
        private sealed class NamedNodeWrapper<TSource, TTarget> : INamed
        {
            public NamedNodeWrapper(string name, string parentName, TSource source, int ordinal)
            {
                Name = name;
                ParentName = parentName;
                Source = source;
                Ordinal = ordinal;
            }
            public string Name { get; }
            public string ParentName { get; }
            public TSource Source { get; }
            public Node<TTarget> Target { get; private set; }
            public int Ordinal { get; }

            private bool _Building;

            public Node<TTarget> Build(NamedObjectCollection<NamedNodeWrapper<TSource, TTarget>> list, Func<TSource, TTarget> creator, Action<TTarget, TTarget> relativizer)
            {
                if (Target != null) { return Target; }
                if (_Building) { return null; }

                Node<TTarget> parentNode = null;
                if (!string.IsNullOrEmpty(ParentName)) { _Building = true; parentNode = list[ParentName]?.Build(list, creator, relativizer); _Building = false; }
                var body = creator(Source);
                if (!(parentNode is null) && !(relativizer is null)) { relativizer(parentNode.Body, body); }
                return Target = new Node<TTarget>(body, parentNode);
            }
        }
        #endregion
        #region Pair Group
        /// <summary>
        /// Wrapper used by EnhancedRelativize. It keeps the record, its ordinal and the child
        /// wrappers collected during linking; it does not store its parent.
        /// </summary>
        private sealed class NodeWrapper<S, T>
        {
            public NodeWrapper(S source, int ordinal)
            {
                Source = source;
                Ordinal = ordinal;
                Children = new List<NodeWrapper<S, T>>();
            }

            public S Source { get; }
            public int Ordinal { get; }
            public List<NodeWrapper<S, T>> Children { get; }

            /// <summary>
            /// Links only by adding this wrapper to the parent's Children.
            /// </summary>
            public void SetParent(NodeWrapper<S, T> parent)
            {
                parent.Children.Add(this);
            }

            /// <summary>
            /// Depth-first numbering of the nested-set bounds. Each node takes l before its
            /// children are numbered and r after them, so r − l − 1 counts the numbers used by its
            /// descendants, two per descendant; halving gives the descendant count. For A with
            /// children B and C: B is 2..3, C is 4..5, A is 1..6, and A's count is (6 − 1 − 1) / 2
            /// = 2. Nodes are added after their subtrees, so the list is in post-order: B, C, A.
            /// </summary>
            public static void Fill(IEnumerable<NodeWrapper<S, T>> wrappers, EnhancedNode<T> parent, int level, ref int value, Func<S, T> creator, List<EnhancedNode<T>> result)
            {
                foreach (NodeWrapper<S, T> wrapper in wrappers)
                {
                    S source = wrapper.Source;
                    T body = creator(source);
                    // Level starts at 0 for roots and grows by one per depth.
                    EnhancedNode<T> node = new EnhancedNode<T>(body, parent, level);
                    int l = value++;
                    Fill(wrapper.Children, node, level + 1, ref value, creator, result);
                    int r = value++;
                    node.SetBoundary(l, r, (r - l - 1) / 2);
                    result.Add(node);
                }
            }
        }
        #endregion
        #region Hierarchied General
        /// <summary>
        /// Base wrapper for Hierarchize. It records the parent link set during linking, the child
        /// wrappers, and the HierarchizedNode built from the record. The static passes below
        /// operate on the whole collection.
        /// </summary>
        private class HierarchizedNodeWrapper<S, T>
        {
            protected HierarchizedNodeWrapper(S source, int ordinal)
            {
                Source = source;
                Ordinal = ordinal;
                Children = new List<HierarchizedNodeWrapper<S, T>>();
            }

            public S Source { get; }
            public int Ordinal { get; }
            public HierarchizedNode<T> Target { get; private set; }
            private HierarchizedNodeWrapper<S, T> _Parent;
            public HierarchizedNodeWrapper<S, T> Parent => _Parent;
            public List<HierarchizedNodeWrapper<S, T>> Children { get; }

            public void SetParent(HierarchizedNodeWrapper<S, T> parent)
            {
                _Parent = parent;
            }

            /// <summary>
            /// Builds the parent's node first, recursively, so the child's node can be created with
            /// its parent. Target caches the result, so creator runs once per record. When a child
            /// precedes its parent in the input, the parent's creator runs during the child's turn.
            /// </summary>
            private static HierarchizedNode<T> BuildBody(HierarchizedNodeWrapper<S, T> wrapper, Func<S, T> creator)
            {
                if (wrapper.Target != null) { return wrapper.Target; }

                var body = creator(wrapper.Source);
                HierarchizedNodeWrapper<S, T> parent = wrapper.Parent;
                if (parent is null) { return wrapper.Target = new HierarchizedNode<T>(body, null); }
                HierarchizedNode<T> parentNode = BuildBody(parent, creator);
                return wrapper.Target = new HierarchizedNode<T>(body, parentNode);
            }

            /// <summary>
            /// Post-order over the wrapper tree: each child's subtree is handled before the (parent
            /// body, child body) call for that child. For A with child B, which has child C, the
            /// calls are (B, C) and then (A, B).
            /// </summary>
            private static void Relativize(HierarchizedNodeWrapper<S, T> wrapper, Action<T, T> relativizer)
            {
                foreach (HierarchizedNodeWrapper<S, T> child in wrapper.Children.OrderBy(w => w.Ordinal))
                {
                    Relativize(child, relativizer);
                    relativizer(wrapper.Target.Body, child.Target.Body);
                }
            }

            public static void BuildBodies(IEnumerable<HierarchizedNodeWrapper<S, T>> wrappers, Func<S, T> creator)
            {
                foreach (HierarchizedNodeWrapper<S, T> wrapper in wrappers.OrderBy(w => w.Ordinal)) { BuildBody(wrapper, creator); }
            }

            /// <summary>
            /// Starts a walk only from wrappers with no parent, last root first. That includes
            /// wrappers whose parent was not found, so their subtrees are relativized even though
            /// they are not among the returned roots.
            /// </summary>
            public static void Relativize(IEnumerable<HierarchizedNodeWrapper<S, T>> wrappers, Action<T, T> relativizer)
            {
                foreach (HierarchizedNodeWrapper<S, T> wrapper in wrappers.OrderByDescending(w => w.Ordinal))
                {
                    if (wrapper.Parent == null) { Relativize(wrapper, relativizer); }
                }
            }

            /// <summary>
            /// Gives every node a child array in the order its children were linked, which is
            /// ordinal order. A wrapper with no children gets an empty array, so IsLeaf sees a
            /// length of zero.
            /// </summary>
            public static void BuildChildren(IEnumerable<HierarchizedNodeWrapper<S, T>> wrappers)
            {
                foreach (HierarchizedNodeWrapper<S, T> wrapper in wrappers.OrderBy(w => w.Ordinal))
                {
                    HierarchizedNode<T> current = wrapper.Target;
                    IHierarchizedNode<T>[] children = wrapper.Children.Select(w => w.Target).ToArray();
                    current.SetChildren(children);
                }
            }
        }

        /// <summary>
        /// Adds the id and optional parent id that the id-keyed Hierarchize uses to index and link
        /// records.
        /// </summary>
        private sealed class IdentifiedHierarchizedNodeWrapper<S, T, TK> : HierarchizedNodeWrapper<S, T>, IIdentified<TK>
            where TK : struct, IComparable<TK>
        {
            public IdentifiedHierarchizedNodeWrapper(TK id, TK? parentId, S source, int ordinal) : base(source, ordinal)
            {
                Id = id;
                ParentId = parentId;

            }

            public TK Id { get; }

            public TK? ParentId { get; }
        }

        /// <summary>
        /// Adds the name and parent name used by the name-keyed Hierarchize.
        /// </summary>
        private sealed class NamedHierarchizedNodeWrapper<S, T> : HierarchizedNodeWrapper<S, T>, INamed
        {
            public NamedHierarchizedNodeWrapper(string name, string parentName, S source, int ordinal) : base(source, ordinal)
            {
                Name = name;
                ParentName = parentName;
            }

            public string Name { get; }

            public string ParentName { get; }
        }

        /// <summary>
        /// Wrapper for re-hierarchizing existing nodes. The source node becomes the body, and Build
        /// creates a new subtree each time it is called.
        /// </summary>
        private class HierarchizedXNodeWrapper<T, TNode> where TNode : INode<T, TNode>
        {
            public HierarchizedXNodeWrapper(TNode source, int ordinal)
            {
                Source = source;
                Ordinal = ordinal;
                Children = new List<HierarchizedXNodeWrapper<T, TNode>>();
            }

            public TNode Source { get; }

            public int Ordinal { get; }

            /// <summary>
            /// Creates this node first so it can be passed as the parent of each child, then sets
            /// the children sorted by ordinal, which is input order.
            /// </summary>
            public HierarchizedNode<TNode> Build(HierarchizedNode<TNode> parent)
            {
                HierarchizedNode<TNode> result = new HierarchizedNode<TNode>(Source, parent);
                HierarchizedNode<TNode> node = result;
                IHierarchizedNode<TNode>[] array = Children.OrderBy(w => w.Ordinal).Select(w => w.Build(result)).ToArray();
                node.SetChildren(array);
                return result;
            }

            public List<HierarchizedXNodeWrapper<T, TNode>> Children { get; }
        }

        /// <summary>
        /// Carries the id of the source node's body, used for lookup.
        /// </summary>
        private sealed class IdentifiedHierarchizedXNodeWrapper<T, TNode, TK> : HierarchizedXNodeWrapper<T, TNode>, IIdentified<TK> where TNode : INode<T, TNode> where TK : struct, IComparable<TK>
        {
            public IdentifiedHierarchizedXNodeWrapper(TNode source, TK id, int ordinal) : base(source, ordinal)
            {
                Id = id;
            }

            public TK Id { get; }
        }

        /// <summary>
        /// Carries the name of the source node's body, used for lookup.
        /// </summary>
        private sealed class NamedHierarchizedXNodeWrapper<T, TNode> : HierarchizedXNodeWrapper<T, TNode>, INamed where TNode : INode<T, TNode>
        {
            public NamedHierarchizedXNodeWrapper(TNode source, string name, int ordinal) : base(source, ordinal)
            {
                Name = name;
            }

            public string Name { get; }
        }
        #endregion
        #endregion
    }
}
