/*
 * Adds parameters to an IExecutor and turns query rows into trees of IHierarchizedNode. The
 * parameter helpers send a null parameter for null arrays, bind an object's properties by
 * reflection, or bind a value hashed or encrypted through SecurityContext. For trees, a fresh
 * IdentifiedRowReader or NamedRowReader is given to Read or ReadAsync, and OnRow wraps each row
 * with its row ordinal. OnEnd then links the wrappers by id or by name, builds the nodes
 * parent-first with BuildBodies, and fills the child arrays with BuildChildren. Roots is read only
 * after that pass.
 */
using Evmedex.Collections;
using Evmedex.Hierarchizations;
using Evmedex.Security;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Data
{

    /// <summary>
    /// Executor 类的扩展方法。
    /// </summary>
    public static class ExecutorExtension
    {

        /// <summary>
        /// 添加 BLOB 类型参数，支持 null。
        /// </summary>
        /// <param name="executor">当前的 Executor。</param>
        /// <param name="value">要添加的 BLOB 类型参数的值。</param>
        /// <returns></returns>
        public static IExecutor AddBlobParameter(this IExecutor executor, byte[] value)
        {
            // A null array becomes a positional null parameter. Any other array, even an empty
            // one, is sent whole as the range 0 to Length, so an empty array yields a zero-length
            // BLOB rather than a null.
            return value != null ? executor.AddBlobParameter(value, 0, value.Length) : executor.AddNullParameter();
        }

        /// <summary>
        /// 添加 BLOB 类型命名参数，支持 null。
        /// </summary>
        /// <param name="executor">当前的 Executor。</param>
        /// <param name="name">要添加的 BLOB 类型参数的名称。</param>
        /// <param name="value">要添加的 BLOB 类型参数的值。</param>
        /// <returns></returns>
        public static IExecutor AddBlobParameter(this IExecutor executor, string name, byte[] value)
        {
            // The cast to object picks an overload taking object rather than the byte[] extension
            // further down. A null value becomes a named null parameter.
            return value != null ? executor.AddParameter(name, (object)value) : executor.AddNullParameter(name);
        }

        /// <summary>
        /// 添加数组类型参数，支持 null。
        /// </summary>
        /// <typeparam name="T">数组类型参数的成员类型。</typeparam>
        /// <param name="executor">当前的 Executor。</param>
        /// <param name="value">要添加的数组类型参数的值。</param>
        /// <returns></returns>
        public static IExecutor AddArrayParameter<T>(this IExecutor executor, T[] value)
        {
            // Null is turned into a positional null parameter here, so the call that follows only
            // ever receives a non-null array.
            return value != null ? executor.AddArrayParameter(value) : executor.AddNullParameter();
        }

        /// <summary>
        /// 添加数组类型命名参数，支持 null。
        /// </summary>
        /// <typeparam name="T">数组类型参数的成员类型。</typeparam>
        /// <param name="executor">当前的 Executor。</param>
        /// <param name="name">要添加的数组类型参数的名称。</param>
        /// <param name="value">要添加的数组类型参数的值。</param>
        /// <returns></returns>
        public static IExecutor AddArrayParameter<T>(this IExecutor executor, string name, T[] value)
        {
            // Same as the positional form, but the parameter, or the null that stands in for it,
            // carries the given name.
            return value != null ? executor.AddArrayParameter(name, value) : executor.AddNullParameter(name);
        }

        /// <summary>
        /// 添加 BLOB 类型可选命名参数，支持 null。
        /// </summary>
        /// <param name="executor">当前的 Executor。</param>
        /// <param name="name">要添加的 BLOB 类型参数的名称。</param>
        /// <param name="value">要添加的 BLOB 类型参数的值。</param>
        /// <returns></returns>
        public static IExecutor AddParameter(this IExecutor executor, string name, byte[] value)
        {
            // Behaves the same as the named AddBlobParameter: a non-null array goes through the
            // object overload, and null goes through AddNullParameter(name).
            return value != null ? executor.AddParameter(name, (object)value) : executor.AddNullParameter(name);
        }

        /// <summary>
        /// 根据指定的源对象的类型结构，依次添加参数。
        /// </summary>
        /// <param name="executor">当前的 Executor。</param>
        /// <param name="value">参数来源对象。</param>
        /// <returns></returns>
        public static IExecutor AddParameters(this IExecutor executor, object value)
        {
            // Only the public instance properties returned by GetProperties are bound. A null
            // source object throws NullReferenceException at GetType.
            foreach (PropertyInfo pi in value.GetType().GetProperties())
            {
                // The parameter name is the property name, which the executor prefixes, e.g.
                // property Age binds "@Age".
                var pName = pi.Name;
                Type pType = pi.PropertyType;
                // The value is read once and boxed. The nullable branch below reads it again
                // instead of using this copy.
                object pValue = pi.GetValue(value, null);
                // Types are matched exactly. Enums and any type not listed here reach the
                // NotSupportedException branch.
                if (pType == typeof(int))
                {
                    // For a non-nullable value type the boxed value is never null, so this null
                    // branch never runs. The boxed int is unboxed into int? and passed on.
                    if (pValue == null)
                        executor.AddParameter(pName, (int?)null);
                    else
                        executor.AddParameter(pName, (int?)pValue);
                }
                else if (pType == typeof(long))
                {
                    if (pValue == null)
                        executor.AddParameter(pName, (long?)null);
                    else
                        executor.AddParameter(pName, (long?)pValue);
                }
                else if (pType == typeof(string))
                {
                    // A null string is passed as a typed null, which keeps the string overload
                    // selected.
                    if (pValue == null)
                        executor.AddParameter(pName, (string)null);
                    else
                        executor.AddParameter(pName, (string)pValue);
                }
                else if (pType == typeof(DateTime))
                {
                    if (pValue == null)
                        executor.AddParameter(pName, (DateTime?)null);
                    else
                        executor.AddParameter(pName, (DateTime?)pValue);
                }
                else if (pType == typeof(bool))
                {
                    if (pValue == null)
                        executor.AddParameter(pName, (bool?)null);
                    else
                        executor.AddParameter(pName, (bool?)pValue);
                }
                else if (pType == typeof(double))
                {
                    if (pValue == null)
                        executor.AddParameter(pName, (double?)null);
                    else
                        executor.AddParameter(pName, (double?)pValue);
                }
                else if (pType == typeof(float))
                {
                    if (pValue == null)
                        executor.AddParameter(pName, (float?)null);
                    else
                        executor.AddParameter(pName, (float?)pValue);
                }
                else if (pType == typeof(decimal))
                {
                    if (pValue == null)
                        executor.AddParameter(pName, (decimal?)null);
                    else
                        executor.AddParameter(pName, (decimal?)pValue);
                }
                else if (pType == typeof(byte[]))
                {
                    // A null byte[] goes to the object overload as a plain null, not through
                    // AddNullParameter. A non-null one goes through the byte[] extension above.
                    if (pValue == null)
                        executor.AddParameter(pName, (object)null);
                    else
                        executor.AddParameter(pName, (byte[])pValue);
                }
                else if (pType.IsGenericType)
                {
                    // Only closed Nullable<T> types are accepted in this generic branch. Other
                    // generic types, such as List<int>, throw NotSupportedException, while an
                    // unsupported underlying type throws ArgumentException.
                    if (!pType.IsGenericTypeDefinition && pType.GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        // A Nullable<T> with no value boxes to null, so each cast below yields a
                        // null of the matching nullable type. The value is then bound as null
                        // rather than rejected.
                        Type uType = pType.GetGenericArguments()[0];
                        // Only these underlying types are accepted. Any other underlying type throws
                        // ArgumentException.
                        if (uType == typeof(int))
                            executor.AddParameter(pName, (int?)pi.GetValue(value, null));
                        else if (uType == typeof(double))
                            executor.AddParameter(pName, (double?)pi.GetValue(value, null));
                        else if (uType == typeof(long))
                            executor.AddParameter(pName, (long?)pi.GetValue(value, null));
                        else if (uType == typeof(DateTime))
                            executor.AddParameter(pName, (DateTime?)pi.GetValue(value, null));
                        else if (uType == typeof(bool))
                            executor.AddParameter(pName, (bool?)pi.GetValue(value, null));
                        else if (uType == typeof(float))
                            executor.AddParameter(pName, (float?)pi.GetValue(value, null));
                        else if (uType == typeof(decimal))
                            executor.AddParameter(pName, (decimal?)pi.GetValue(value, null));
                        else
                            throw new ArgumentException(string.Format("无法识别的可空类型：{0}", uType.FullName));
                    }
                    else
                        throw new NotSupportedException(string.Format("不支持的泛型类型：{0}", pType.FullName));
                }
                else
                    throw new NotSupportedException(string.Format("不支持的参数类型：{0}", pType.FullName));
            }
            // The same executor is returned so calls can be chained. If an unsupported property
            // throws partway, the parameters already added for earlier properties remain on the
            // executor.
            return executor;
        }

        /// <summary>
        /// 将参数值进行哈希后，添加到当前命令中。
        /// </summary>
        /// <param name="executor">当前的 Executor。</param>
        /// <param name="key">加密用的密钥。</param>
        /// <param name="plainString">要加密的明文字符串。</param>
        /// <returns></returns>
        public static IExecutor HashParameter(this IExecutor executor, string key, string plainString)
        {
            // The result of SecurityContext.HashPassword for key and plainString is added as a
            // positional parameter. The plain string itself is never added.
            return executor.AddParameter(SecurityContext.HashPassword(key, plainString));
        }

        /// <summary>
        /// 将参数值进行加密后，添加到当前命令中。
        /// </summary>
        /// <param name="executor">当前的 Executor。</param>
        /// <param name="key">加密用的密钥。</param>
        /// <param name="plainString">要加密的明文字符串。</param>
        /// <returns></returns>
        public static IExecutor EncriptParameter(this IExecutor executor, string key, string plainString)
        {
            // Like HashParameter, but the value bound is the result of
            // SecurityContext.EncryptPassword.
            return executor.AddParameter(SecurityContext.EncryptPassword(key, plainString));
        }

        /// <summary>
        /// 以分层次结构的方式，读取查询中的行，并生成节点集合。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TK"></typeparam>
        /// <param name="executor"></param>
        /// <param name="idReading"></param>
        /// <param name="parentReading"></param>
        /// <param name="creating"></param>
        /// <param name="relativizer"></param>
        /// <returns></returns>
        public static IEnumerable<IHierarchizedNode<T>> ReadHierarchizedNode<T, TK>(this IExecutor executor,
            Func<IRow, TK> idReading, Func<IRow, TK?> parentReading, Func<IRow, TK, T> creating,
            Action<T, T> relativizer = null) where TK : struct, IComparable<TK>
        {
            // A new reader is made on every call, so no row state carries over between queries.
            IdentifiedRowReader<T, TK> reader = new IdentifiedRowReader<T, TK>(idReading, parentReading, creating, relativizer);
            executor.Read(reader);
            // Roots is a lazy projection over the wrappers' Target nodes. It is read after Read
            // returns because the nodes only exist once OnEnd has run.
            return reader.Roots;
        }

        /// <summary>
        /// 以分层次结构的方式，读取查询中的行，并生成节点集合。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="executor"></param>
        /// <param name="nameReading"></param>
        /// <param name="parentReading"></param>
        /// <param name="creating"></param>
        /// <param name="relativizer"></param>
        /// <param name="ignoreCase"></param>
        /// <returns></returns>
        public static IEnumerable<IHierarchizedNode<T>> ReadHierarchizedNode<T>(this IExecutor executor,
            Func<IRow, string> nameReading, Func<IRow, string> parentReading, Func<IRow, string, T> creating,
            Action<T, T> relativizer = null, bool ignoreCase = true)
        {
            // ignoreCase is passed on to NamedFor when OnEnd indexes the rows by name.
            NamedRowReader<T> reader = new NamedRowReader<T>(nameReading, parentReading, creating, relativizer, ignoreCase);
            executor.Read(reader);
            return reader.Roots;
        }

        /// <summary>
        /// 异步执行，以分层次结构的方式，读取查询中的行，并生成节点集合。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="TK"></typeparam>
        /// <param name="executor">Executor。</param>
        /// <param name="idReading">Id 读取回调。</param>
        /// <param name="parentReading">ParentId 读取回调。</param>
        /// <param name="creating">节点生成回调。</param>
        /// <param name="relativizer">节点关联回调。</param>
        /// <param name="cancellationToken">取消标记。</param>
        /// <returns></returns>
        public static async Task<IEnumerable<IHierarchizedNode<T>>> ReadHierarchizedNodeAsync<T, TK>(this IExecutor executor,
            Func<IRow, TK> idReading, Func<IRow, TK?> parentReading, Func<IRow, TK, T> creating,
            Action<T, T> relativizer = null, CancellationToken cancellationToken = default) where TK : struct, IComparable<TK>
        {
            IdentifiedRowReader<T, TK> reader = new IdentifiedRowReader<T, TK>(idReading, parentReading, creating, relativizer);
            // Roots is returned only after the awaited read has completed. The token is passed
            // straight to ReadAsync.
            await executor.ReadAsync(reader, cancellationToken);
            return reader.Roots;
        }

        /// <summary>
        /// 异步执行，以分层次结构的方式，读取查询中的行，并生成节点集合。
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="executor">Executor。</param>
        /// <param name="nameReading">Name 读取回调。</param>
        /// <param name="parentReading">ParentName 读取回调。</param>
        /// <param name="creating">节点生成回调。</param>
        /// <param name="relativizer">节点关联回调。</param>
        /// <param name="ignoreCase">是否忽略名称大小写。</param>
        /// <param name="cancellationToken">取消标记。</param>
        /// <returns></returns>
        public static async Task<IEnumerable<IHierarchizedNode<T>>> ReadHierarchizedNodeAsync<T>(this IExecutor executor,
            Func<IRow, string> nameReading, Func<IRow, string> parentReading, Func<IRow, string, T> creating,
            Action<T, T> relativizer = null, bool ignoreCase = true, CancellationToken cancellationToken = default)
        {
            NamedRowReader<T> reader = new NamedRowReader<T>(nameReading, parentReading, creating, relativizer, ignoreCase);
            await executor.ReadAsync(reader, cancellationToken);
            return reader.Roots;
        }

        #region inner classes

        /// <summary>
        /// Body and Parent are fixed in the constructor, while children are attached later through
        /// SetChildren. This lets parents be created before their children and the child arrays be
        /// filled in a second pass.
        /// </summary>
        private sealed class HierarchizedNode<T> : IHierarchizedNode<T>
        {
            private IHierarchizedNode<T>[] _Children;

            internal HierarchizedNode(T body, IHierarchizedNode<T> parent = null)
            {
                Body = body;
                Parent = parent;
            }

            public T Body { get; }

            public IHierarchizedNode<T> Parent { get; }

            /// <summary>
            /// Never returns null. A node that never received children reports an empty array.
            /// </summary>
            public IHierarchizedNode<T>[] Children => _Children ?? Array.Empty<IHierarchizedNode<T>>();

            internal void SetChildren(IHierarchizedNode<T>[] children)
            {
                _Children = children;
            }

        }

        /// <summary>
        /// A mutable build record for one row. It holds the row's body, its row ordinal, links to
        /// its parent and child wrappers, and the finished node once built.
        /// </summary>
        private class HierarchizedNodeWrapper<T>
        {
            private HierarchizedNodeWrapper<T> _Parent;

            protected HierarchizedNodeWrapper(T source, int ordinal)
            {
                Source = source;
                Ordinal = ordinal;
                Children = new List<HierarchizedNodeWrapper<T>>();
            }

            public T Source { get; }

            public int Ordinal { get; }

            public HierarchizedNode<T> Target { get; private set; }

            public HierarchizedNodeWrapper<T> Parent => _Parent;

            /// <summary>
            /// Set while this wrapper's parent chain is being built, so that meeting it again
            /// before Target exists means the chain loops back on itself.
            /// </summary>
            private bool _Building;

            public List<HierarchizedNodeWrapper<T>> Children { get; }

            public void SetParent(HierarchizedNodeWrapper<T> parent)
            {
                _Parent = parent;
            }

            /// <summary>
            /// Memoised through Target, so each wrapper is built once and each relativizer call
            /// happens once. Given rows A (root), B (parent A) and C (parent B), building C first
            /// recurses to B and then to A. A is created, then relativizer(A, B) runs and B is
            /// created, then relativizer(B, C) runs and C is created. If A's parent is B and B's
            /// parent is A, the recursion comes back to A while its _Building flag is set and
            /// throws.
            /// </summary>
            private static HierarchizedNode<T> BuildBody(HierarchizedNodeWrapper<T> wrapper, Action<T, T> relativizer)
            {
                // This early return comes before the _Building check, so a finished wrapper whose
                // flag was never cleared is still reusable.
                if (wrapper.Target != null)
                    return wrapper.Target;
                if (wrapper._Building)
                    throw new InvalidOperationException("The parent chain forms a cycle.");
                T item = wrapper.Source;
                HierarchizedNodeWrapper<T> parentWrapper = wrapper.Parent;
                if (parentWrapper == null)
                {
                    wrapper.Target = new HierarchizedNode<T>(item);
                    return wrapper.Target;
                }
                else
                {
                    wrapper._Building = true;
                    HierarchizedNode<T> parentTarget = BuildBody(parentWrapper, relativizer);
                    // Runs with the parent's body and this row's body before the child node is
                    // created. The callback therefore sees the parent as already built.
                    relativizer?.Invoke(parentTarget.Body, item);
                    wrapper.Target = new HierarchizedNode<T>(item, parentTarget);
                    return wrapper.Target;
                }
            }

            /// <summary>
            /// Wrappers are visited in row order. A child row that precedes its parent still has
            /// the parent built first, through the recursion in BuildBody.
            /// </summary>
            public static void BuildBodies(IEnumerable<HierarchizedNodeWrapper<T>> wrappers, Action<T, T> relativizer)
            {
                foreach (var wrapper in wrappers.OrderBy(w => w.Ordinal))
                {
                    BuildBody(wrapper, relativizer);
                }
            }

            /// <summary>
            /// Must run after BuildBodies, because it reads Target from every wrapper and its
            /// children. The child order follows the order in which OnEnd added the children, which
            /// is row order.
            /// </summary>
            public static void BuildChildren(IEnumerable<HierarchizedNodeWrapper<T>> wrappers)
            {
                foreach (var wrapper in wrappers.OrderBy(w => w.Ordinal))
                {
                    var target = wrapper.Target;
                    var children = wrapper.Children.Select(w => w.Target).ToArray();
                    target.SetChildren(children);
                }
            }

        }

        /// <summary>
        /// Carries the key and parent key so the rows can be indexed through IIdentified&lt;TK&gt;
        /// by IdentifiedFor.
        /// </summary>
        private sealed class IdentifiedHierarchizedNodeWrapper<T, TK> : HierarchizedNodeWrapper<T>, IIdentified<TK> where TK : struct, IComparable<TK>
        {
            public IdentifiedHierarchizedNodeWrapper(TK id, TK? parentId, T source, int ordinal) : base(source, ordinal)
            {
                Id = id;
                ParentId = parentId;
            }

            public TK Id { get; }

            public TK? ParentId { get; }

        }

        /// <summary>
        /// Carries the name and parent name so the rows can be indexed through INamed by NamedFor.
        /// </summary>
        private sealed class NamedHierarchizedNodeWrapper<T> : HierarchizedNodeWrapper<T>, INamed
        {
            public NamedHierarchizedNodeWrapper(string name, string parentName, T source, int ordinal) : base(source, ordinal)
            {
                Name = name;
                ParentName = parentName;
            }

            public string Name { get; }

            public string ParentName { get; }
        }

        /// <summary>
        /// Stores one wrapper per row in OnRow and defers all linking to OnEnd, so parent rows may
        /// appear after their children in the result set.
        /// </summary>
        private sealed class IdentifiedRowReader<T, TK> : IRowReader where TK : struct, IComparable<TK>
        {
            private readonly List<IdentifiedHierarchizedNodeWrapper<T, TK>> _Rows;
            private readonly List<HierarchizedNodeWrapper<T>> _Roots;
            private readonly Func<IRow, TK> _IdReading;
            private readonly Func<IRow, TK?> _ParentReading;
            private readonly Func<IRow, TK, T> _Creating;
            private readonly Action<T, T> _Relativizer;
            /// <summary>
            /// The next row ordinal. The first row gets 0.
            /// </summary>
            private int _Ordinal;

            public IdentifiedRowReader(Func<IRow, TK> idReading, Func<IRow, TK?> parentReading, Func<IRow, TK, T> creating, Action<T, T> relativizer = null)
            {
                _Rows = new List<IdentifiedHierarchizedNodeWrapper<T, TK>>();
                _Roots = new List<HierarchizedNodeWrapper<T>>();
                _IdReading = idReading;
                _ParentReading = parentReading;
                _Creating = creating;
                _Relativizer = relativizer;
            }

            public IEnumerable<IHierarchizedNode<T>> Roots => _Roots.Select(w => w.Target);

            public void OnEnd(int rows)
            {
                // The keyed collection is built from all collected rows. The linking below walks
                // it in row order, so each parent's Children list is filled in row order.
                var dic = _Rows.IdentifiedFor<IdentifiedHierarchizedNodeWrapper<T, TK>, TK>();
                foreach (var item in dic.OrderBy(w => w.Ordinal))
                {
                    TK? parentId = item.ParentId;
                    if (parentId.HasValue)
                    {
                        // When this lookup yields null, the row gets no parent and is not added to
                        // _Roots either. It is still built as a parentless node, but no tree
                        // reached from Roots contains it.
                        var parent = dic[parentId.Value];
                        if (parent != null)
                        {
                            item.SetParent(parent);
                            parent.Children.Add(item);
                        }
                    }
                    else
                    {
                        // Only rows with no parent id become roots.
                        _Roots.Add(item);
                    }
                }
                // The order matters: parent links must exist before bodies are built, and bodies
                // must exist before child arrays are filled.
                HierarchizedNodeWrapper<T>.BuildBodies(dic, _Relativizer);
                HierarchizedNodeWrapper<T>.BuildChildren(dic);
            }

            public void OnRow(IRow row)
            {
                // The callbacks run in a fixed order for each row: id, then parent id, then
                // creating, which receives the id already read.
                TK id = _IdReading(row);
                TK? parentId = _ParentReading(row);
                T source = _Creating(row, id);
                _Rows.Add(new IdentifiedHierarchizedNodeWrapper<T, TK>(id, parentId, source, _Ordinal++));
            }

            /// <summary>
            /// Nothing needs resetting, because each public read creates its own reader.
            /// </summary>
            public void OnStart()
            {
            }

        }

        /// <summary>
        /// Name-based counterpart of IdentifiedRowReader. It follows the same collect-then-link
        /// flow, with string names as the keys.
        /// </summary>
        private sealed class NamedRowReader<T> : IRowReader
        {
            private readonly List<NamedHierarchizedNodeWrapper<T>> _Rows;
            private readonly List<HierarchizedNodeWrapper<T>> _Roots;
            private readonly Func<IRow, string> _NameReading;
            private readonly Func<IRow, string> _ParentReading;
            private readonly Func<IRow, string, T> _Creating;
            private readonly Action<T, T> _Relativizer;
            private readonly bool _IgnoreCase;
            private int _Ordinal;

            public NamedRowReader(Func<IRow, string> nameReading, Func<IRow, string> parentReading, Func<IRow, string, T> creating, Action<T, T> relativizer = null, bool ignoreCase = true)
            {
                _Rows = new List<NamedHierarchizedNodeWrapper<T>>();
                _Roots = new List<HierarchizedNodeWrapper<T>>();
                _NameReading = nameReading;
                _ParentReading = parentReading;
                _Creating = creating;
                _Relativizer = relativizer;
                _IgnoreCase = ignoreCase;
            }

            public IEnumerable<IHierarchizedNode<T>> Roots => _Roots.Select(w => w.Target);

            public void OnEnd(int rows)
            {
                // The case-sensitivity setting is handed to NamedFor, which builds the index used
                // for the parent lookups below.
                var dic = _Rows.NamedFor(true, _IgnoreCase);
                foreach (var item in dic.OrderBy(w => w.Ordinal))
                {
                    // A null or empty parent name makes the row a root.
                    if (string.IsNullOrEmpty(item.ParentName))
                    {
                        _Roots.Add(item);
                        continue;
                    }
                    var found = dic[item.ParentName];
                    // Unlike the id-based reader, a parent name that finds no row makes this row a
                    // root instead of leaving it out of every tree.
                    if (found == null)
                    {
                        _Roots.Add(item);
                        continue;
                    }
                    item.SetParent(found);
                    found.Children.Add(item);
                }
                HierarchizedNodeWrapper<T>.BuildBodies(dic, _Relativizer);
                HierarchizedNodeWrapper<T>.BuildChildren(dic);
            }

            public void OnRow(IRow row)
            {
                string name = _NameReading(row);
                string parentName = _ParentReading(row);
                // The name is read before creating runs and is passed to it along with the row.
                T source = _Creating(row, name);
                _Rows.Add(new NamedHierarchizedNodeWrapper<T>(name, parentName, source, _Ordinal++));
            }

            public void OnStart()
            {
            }

        }

        #endregion inner classes

    }

}
