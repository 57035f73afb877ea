/*
 * Builds a forest of IHierarchizedNode from query rows, linking each row to its parent either by a
 * struct key or by name. A row reader stores one wrapper per row along with its arrival ordinal.
 * In OnEnd it links wrappers to parents, builds the nodes parent-first, optionally calls the
 * relativizer on each parent-child pair, and then fills each node's children. The returned Roots
 * are read from the built nodes, so they are meaningful only after the executor has finished
 * reading.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evmedex.Collections;
using Evmedex.Hierarchizations;

namespace Evmedex.Data;

public static partial class Extensions
{
	public static IEnumerable<IHierarchizedNode<T>> ReadHierarchizedNode<T, TK>(this IExecutor executor,
		Func<IRow, TK> idReading,
		Func<IRow, TK?> parentReading,
		Func<IRow, TK, T> creating,
		Action<T, T>? relativizer = null) where TK : struct, IComparable<TK>
	{
		// Roots is a lazy projection of the wrappers' built nodes; nothing is copied when it is
		// returned.
		var reader = new IdentifiedRowReader<T, TK>(idReading, parentReading, creating, relativizer);
		executor.Read(reader);
		return reader.Roots;
	}
	public static IEnumerable<IHierarchizedNode<T>> ReadHierarchizedNode<T>(this IExecutor executor,
		Func<IRow, string> nameReading,
		Func<IRow, string?> parentReading,
		Func<IRow, string, T> creating,
		Action<T, T>? relativizer = null,
		bool ignoreCase = true)
	{
		var reader = new NamedRowReader<T>(nameReading, parentReading, creating, relativizer, ignoreCase);
		executor.Read(reader);
		return reader.Roots;
	}

	public static async Task<IEnumerable<IHierarchizedNode<T>>> ReadHierarchizedNodeAsync<T, TK>(this IExecutor executor,
		Func<IRow, TK> idReading,
		Func<IRow, TK?> parentReading,
		Func<IRow, TK, T> creating,
		Action<T, T>? relativizer = null,
		CancellationToken cancellationToken = default) where TK : struct, IComparable<TK>
	{
		var reader = new IdentifiedRowReader<T, TK>(idReading,
		parentReading,
		creating,
		relativizer);
		await executor.ReadAsync(reader, cancellationToken);
		return reader.Roots;
	}

	public static async Task<IEnumerable<IHierarchizedNode<T>>> ReadHierarchizedNodeAsync<T>(this IExecutor executor,
		Func<IRow, string> nameReading,
		Func<IRow, string?> parentReading,
		Func<IRow, string, T> creating,
		Action<T, T>? relativizer = null,
		bool ignoreCase = true,
		CancellationToken cancellationToken = default)
	{
		var reader = new NamedRowReader<T>(nameReading, parentReading, creating, relativizer, ignoreCase);
		await executor.ReadAsync(reader, cancellationToken);
		return reader.Roots;
	}

	/// <summary>
	/// Scratch record for one row. It holds the source object and its arrival ordinal, the parent
	/// and child links set in OnEnd, and the built node in Target.
	/// </summary>
	private class HierarchizedNodeWrapper<T>(T source, int ordinal)
	{
		public T Source { get; } = source;

		public int Ordinal { get; } = ordinal;

		public HierarchizedNode<T>? Target { get; private set; }

		public HierarchizedNodeWrapper<T>? Parent { get; private set; }

		/// <summary>
		/// Set while this wrapper's parent chain is being built, so a cycle can be detected.
		/// </summary>
		private bool _Building;

		public List<HierarchizedNodeWrapper<T>> Children { get; } = [];

		public void SetParent(HierarchizedNodeWrapper<T> parent) => Parent = parent;

		#region Traversal

		/// <summary>
		/// Memoized through Target, so a shared parent is built only once. The parent is built
		/// first because the node constructor takes it. For rows A with parent B and B with parent
		/// A, building A marks A, builds B, marks B, then reaches A again with no Target and
		/// throws.
		/// </summary>
		private static HierarchizedNode<T> BuildBody(HierarchizedNodeWrapper<T> wrapper)
		{
			if (wrapper.Target is not null)
			{
				return wrapper.Target;
			}
			if (wrapper._Building)
			{
				throw new InvalidOperationException("The parent chain forms a cycle.");
			}
			var body = wrapper.Source;
			var parent = wrapper.Parent;
			if (parent is null)
			{
				return wrapper.Target = new HierarchizedNode<T>(body);
			}
			wrapper._Building = true;
			var parentBody = BuildBody(parent);
			return wrapper.Target = new HierarchizedNode<T>(body, parentBody);
		}

		/// <summary>
		/// Runs post-order: each child's subtree is handled before relativizer(parent, child) is
		/// called. For R over C over G, the calls are (C, G) then (R, C). Siblings are visited in
		/// ordinal order.
		/// </summary>
		private static void Relativize(HierarchizedNodeWrapper<T> wrapper, Action<T, T> relativizer)
		{
			foreach (var child in wrapper.Children.OrderBy(w => w.Ordinal))
			{
				Relativize(child, relativizer);
				var wrapperBody = wrapper.Target!.Body;
				var childBody = child.Target!.Body;
				relativizer(wrapperBody, childBody);
			}
		}

		public static void BuildBodies(IEnumerable<HierarchizedNodeWrapper<T>> wrappers)
		{
			var ws = wrappers.OrderBy(w => w.Ordinal);
			foreach (var w in ws)
			{
				BuildBody(w);
			}
		}

		/// <summary>
		/// Starts only from wrappers without a parent, latest ordinal first. Wrappers inside a
		/// parent cycle are never reached here, but such a cycle has already thrown in BuildBodies.
		/// </summary>
		public static void Relativize(IEnumerable<HierarchizedNodeWrapper<T>> wrappers, Action<T, T> relativizer)
		{
			var rs = wrappers.OrderByDescending(w => w.Ordinal);
			foreach (var r in rs)
			{
				if (r.Parent is null)
				{
					Relativize(r, relativizer);
				}
			}
		}

		/// <summary>
		/// Children were added in ordinal order in OnEnd, so each node's Children array follows row
		/// order.
		/// </summary>
		public static void BuildChildren(IEnumerable<HierarchizedNodeWrapper<T>> wrappers)
		{
			var ws = wrappers.OrderBy(w => w.Ordinal);
			foreach (var w in ws)
			{
				var body = w.Target!;
				var cs = w.Children.Select(c => c.Target).ToArray();
				body.SetChildren(cs!);
			}
		}

		#endregion Traversal
	}

	#region HierarchizedNodeWrapper

	private sealed class IdentifiedHierarchizedNodeWrapper<T, TK>(TK id, TK? parentId, T source, int ordinal) : HierarchizedNodeWrapper<T>(source, ordinal), IIdentified<TK>
		where TK : struct, IComparable<TK>
	{
		public TK Id { get; } = id;

		public TK? ParentId { get; } = parentId;
	}

	private sealed class NamedHierarchizedNodeWrapper<T>(string name, string? parentName, T source, int ordinal) : HierarchizedNodeWrapper<T>(source, ordinal), INamed
	{
		public string Name { get; } = name;

		public string? ParentName { get; } = parentName;
	}

	#endregion HierarchizedNodeWrapper

	private sealed class IdentifiedRowReader<T, TK>(Func<IRow, TK> idReading,
		Func<IRow, TK?> parentReading,
		Func<IRow, TK, T> creating,
		Action<T, T>? relativizer = null) : IRowReader where TK : struct, IComparable<TK>
	{
		private readonly List<IdentifiedHierarchizedNodeWrapper<T, TK>> _Rows = [];

		/// <summary>
		/// Uses Target!, so it must be enumerated only after OnEnd has built the nodes.
		/// </summary>
		public IEnumerable<IHierarchizedNode<T>> Roots => _Roots.Select(w => w.Target!);

		private readonly List<HierarchizedNodeWrapper<T>> _Roots = [];
		private readonly Func<IRow, TK> _IdReading = idReading;
		private readonly Func<IRow, TK?> _ParentReading = parentReading;
		private readonly Func<IRow, TK, T> _Creating = creating;
		private readonly Action<T, T>? _Relativizer = relativizer;
		/// <summary>
		/// Row counter that gives each wrapper its position in the result set.
		/// </summary>
		private int _Ordinal;

		void IRowReader.OnEnd(int rows)
		{
			var roots = _Roots;
			// ws is indexed by id, and a lookup that yields null is treated as a missing parent.
			var ws = _Rows.IdentifiedFor<IdentifiedHierarchizedNodeWrapper<T, TK>, TK>(true);
			foreach (var w in ws.OrderBy(w => w.Ordinal))
			{
				// A row whose parent id has no matching row gets no parent and is not added to
				// roots. Its node is still built, but it does not appear in Roots. NamedRowReader
				// treats the same case as a root.
				if (w.ParentId is TK pid)
				{
					var pw = ws[pid];
					if (pw is not null)
					{
						w.SetParent(pw);
						pw.Children.Add(w);
					}
				}
				else
				{
					roots.Add(w);
				}
			}
			HierarchizedNodeWrapper<T>.BuildBodies(ws);
			if (_Relativizer is not null)
			{
				HierarchizedNodeWrapper<T>.Relativize(ws, _Relativizer);
			}
			HierarchizedNodeWrapper<T>.BuildChildren(ws);
		}

		void IRowReader.OnRow(IRow row)
		{
			var id = _IdReading(row);
			var pid = _ParentReading(row);
			// creating receives the row together with the id already read from it.
			var source = _Creating(row, id);
			_Rows.Add(new(id, pid, source, _Ordinal++));
		}

		void IRowReader.OnStart()
		{
		}
	}

	private sealed class NamedRowReader<T>(Func<IRow, string> nameReading,
		Func<IRow, string?> parentReading,
		Func<IRow, string, T> creating,
		Action<T, T>? relativizer,
		bool ignoreCase) : IRowReader
	{
		private readonly List<NamedHierarchizedNodeWrapper<T>> _Rows = [];
		private readonly List<HierarchizedNodeWrapper<T>> _Roots = [];
		private readonly Func<IRow, string> _NameReading = nameReading;
		private readonly Func<IRow, string?> _ParentReading = parentReading;
		private readonly Func<IRow, string, T> _Creating = creating;
		private readonly Action<T, T>? _Relativizer = relativizer;
		private readonly bool _IgnoreCase = ignoreCase;
		private int _Ordinal;

		public IEnumerable<IHierarchizedNode<T>> Roots => _Roots.Select(w => w.Target!);

		void IRowReader.OnEnd(int rows)
		{
			var roots = _Roots;
			// The name index follows the ignoreCase flag when matching parent names.
			var ws = _Rows.NamedFor(true, _IgnoreCase);
			foreach (var w in ws.OrderBy(w => w.Ordinal))
			{
				// A null or empty parent name makes the row a root, and so does a name with no
				// matching row.
				if (string.IsNullOrEmpty(w.ParentName))
				{
					roots.Add(w);
				}
				else
				{
					var pw = ws[w.ParentName];
					if (pw is null)
					{
						roots.Add(w);
					}
					else
					{
						w.SetParent(pw);
						pw.Children.Add(w);
					}
				}
			}
			HierarchizedNodeWrapper<T>.BuildBodies(ws);
			if (_Relativizer is not null)
			{
				HierarchizedNodeWrapper<T>.Relativize(ws, _Relativizer);
			}
			HierarchizedNodeWrapper<T>.BuildChildren(ws);
		}

		void IRowReader.OnRow(IRow row)
		{
			var n = _NameReading(row);
			var pn = _ParentReading(row);
			var source = _Creating(row, n);
			_Rows.Add(new(n, pn, source, _Ordinal++));
		}

		void IRowReader.OnStart()
		{
		}
	}

	#region IHierarchizedNode

	/// <summary>
	/// Node value with a fixed parent. Children returns an empty array until SetChildren runs.
	/// </summary>
	private sealed class HierarchizedNode<T> : IHierarchizedNode<T>
	{
		internal HierarchizedNode(T body, IHierarchizedNode<T>? parent = null)
		{
			Body = body;
			Parent = parent;
		}

		public T Body { get; }

		public IHierarchizedNode<T>? Parent { get; }

		public IHierarchizedNode<T>[] Children => _Children ?? [];

		private IHierarchizedNode<T>[]? _Children;

		internal void SetChildren(IHierarchizedNode<T>[] children) => _Children = children;
	}

	#endregion IHierarchizedNode
}
