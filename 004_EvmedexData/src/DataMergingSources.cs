/*
 * Describes the sources a data merge can draw rows from: a table or a query on an ISQLSession, a
 * query with no session of its own, or an in-memory sequence whose columns are defined by parts.
 * Each part pairs a field name with a getter that pulls one value out of an element. The builders
 * collect parts in the order they are added, and Build snapshots them into a
 * DataMergingEnumerableSource, so Parts keeps the order of the AddPart calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evmedex.Data;

public sealed class DataMergingTableSource : DataMergingSource {
    public DataMergingTableSource(ISQLSession session, string table) {
        Source = session;
        Table  = table;
    }

    public ISQLSession Source { get; }

    public string Table { get; }
}

public sealed class DataMergingQuerySource : DataMergingSource {
    public DataMergingQuerySource(ISQLSession session, string query, Action<IExecutor> action) {
        Source = session;
        Query  = query;
        Action = action;
    }

    public ISQLSession Source { get; }

    public string Query { get; }

    public Action<IExecutor> Action { get; }
}

public sealed class DataMergingEmbedingQuerySource : DataMergingSource {
    public DataMergingEmbedingQuerySource(string query, Action<IExecutor> action) {
        Query  = query;
        Action = action;
    }

    public string Query { get; }

    public Action<IExecutor> Action { get; }
}

/// <summary>
/// One named column of an in-memory source. ValueType reports the getter's declared result type,
/// not the runtime type of what GetValue returns: with TV as object it is typeof(object) even when
/// the getter yields an int. Value types come back boxed.
/// </summary>
public abstract class DataMergingPart<T> {
    protected DataMergingPart(string fieldName) {
        FieldName = fieldName;
    }

    public string FieldName { get; }

    public abstract Type ValueType { get; }

    public abstract object? GetValue(T source);
}

internal sealed class SimpleDataMergingPart<T, TV> : DataMergingPart<T> {
    private readonly Func<T, TV> _Getter;

    public SimpleDataMergingPart(string fieldName, Func<T, TV> getter) : base(fieldName) {
        _Getter = getter;
    }

    public override Type ValueType => typeof(TV);

    public override object? GetValue(T source) {
        return _Getter(source);
    }
}

/// <summary>
/// Hands a context fixed at construction to the getter on every call, so the getter can read extra
/// data without closing over it. The same context value is used for every element.
/// </summary>
internal sealed class ArgumentDataMergingPart<T, TContext, TV> : DataMergingPart<T> {
    private readonly TContext          _Context;
    private readonly Func<T, TContext, TV> _Getter;

    public ArgumentDataMergingPart(string fieldName, TContext arg, Func<T, TContext, TV> getter) : base(fieldName) {
        _Context = arg;
        _Getter = getter;
    }

    public override Type ValueType => typeof(TV);

    public override object? GetValue(T source) {
        return _Getter(source, _Context);
    }
}

/// <summary>
/// Like the three-parameter variant, but it also passes the state of a
/// DataMergingEnumerableSourceBuilder&lt;T, TState&gt;. The getter receives element, builder state
/// and per-part context, in that order.
/// </summary>
internal sealed class ArgumentDataMergingPart<T, TState, TContext, TV> : DataMergingPart<T> {
    private readonly TState                              _State;
    private readonly TContext                            _Context;
    private readonly Func<T, TState, TContext, TV> _Getter;

    public ArgumentDataMergingPart(string fieldName, TState state, TContext arg, Func<T, TState, TContext, TV> getter) : base(fieldName) {
        _State = state;
        _Context = arg;
        _Getter = getter;
    }

    public override Type ValueType => typeof(TV);

    public override object? GetValue(T source) {
        return _Getter(source, _State, _Context);
    }
}

public sealed class DataMergingEnumerableSource<T> : DataMergingSource {
    internal DataMergingEnumerableSource(IEnumerable<T> source, IEnumerable<DataMergingPart<T>> parts) {
        Source = source;
        // ToArray copies the parts, so AddPart calls made on the builder after Build do not change
        // this source.
        Parts  = parts.ToArray();
    }

    public IEnumerable<T> Source { get; }

    public DataMergingPart<T>[] Parts { get; }
}

public sealed class DataMergingEnumerableSourceBuilder<T> {
    private readonly IList<DataMergingPart<T>> _Parts = [];

    /// <summary>
    /// Build can be called more than once. Each source gets its own copy of the parts gathered so
    /// far, paired with the given sequence.
    /// </summary>
    internal DataMergingEnumerableSource<T> Build(IEnumerable<T> source) {
        return new DataMergingEnumerableSource<T>(source, _Parts);
    }

    public DataMergingEnumerableSourceBuilder<T> AddPart<TV>(string fieldName, Func<T, TV> getValue) {
        _Parts.Add(new SimpleDataMergingPart<T, TV>(fieldName, getValue));
        return this;
    }

    public DataMergingEnumerableSourceBuilder<T> AddPart<TContext, TV>(string fieldName, TContext arg, Func<T, TContext, TV> getValue) {
        _Parts.Add(new ArgumentDataMergingPart<T, TContext, TV>(fieldName, arg, getValue));
        return this;
    }
}

public sealed class DataMergingEnumerableSourceBuilder<T, TState> {
    private readonly IList<DataMergingPart<T>> _Parts = [];

    public DataMergingEnumerableSourceBuilder(TState state) {
        State = state;
    }

    /// <summary>
    /// Fixed at construction, so every part added through this builder receives this same state
    /// value when its getter runs.
    /// </summary>
    public TState State { get; }

    internal DataMergingEnumerableSource<T> Build(IEnumerable<T> source) {
        return new DataMergingEnumerableSource<T>(source, _Parts);
    }

    public DataMergingEnumerableSourceBuilder<T, TState> AddPart<TV>(string fieldName, Func<T, TState, TV> getValue) {
        _Parts.Add(new ArgumentDataMergingPart<T, TState, TV>(fieldName, State, getValue));
        return this;
    }

    public DataMergingEnumerableSourceBuilder<T, TState> AddPart<TContext, TV>(string fieldName, TContext arg, Func<T, TState, TContext, TV> getValue) {
        _Parts.Add(new ArgumentDataMergingPart<T, TState, TContext, TV>(fieldName, State, arg, getValue));
        return this;
    }
}
