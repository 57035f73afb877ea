/*
 * Describes the kinds of input a data merge can read: a named table in a session, a query run on a
 * session, a query with no session of its own, and an in-memory sequence. For a sequence, a
 * builder collects column parts in call order; each part gives a field name, its declared value
 * type and a getter. Build snapshots those parts together with the items. The builder with two
 * type parameters binds its state into each part as the part is added, so every getter receives
 * the same state object.
 */
using System.Collections;

namespace Evmedex.Data;

public sealed class DataMergingTableSource : DataMergingSource
{
    public DataMergingTableSource(ISQLSession session, string table)
    {
        Source = session;
        Table = table;
    }

    public ISQLSession Source { get; }

    public string Table { get; }
}

public sealed class DataMergingQuerySource : DataMergingSource
{
    /// <summary>
    /// Only holds the session, the query text and the executor callback; nothing runs until a
    /// consumer uses them.
    /// </summary>
    public DataMergingQuerySource(ISQLSession session, string query, Action<IExecutor> action)
    {
        Source = session;
        Query = query;
        Action = action;
    }

    public ISQLSession Source { get; }

    public string Query { get; }

    public Action<IExecutor> Action { get; }
}

public sealed class DataMergingEmbedingQuerySource : DataMergingSource
{
    public DataMergingEmbedingQuerySource(string query, Action<IExecutor> action)
    {
        Query = query;
        Action = action;
    }

    public string Query { get; }

    public Action<IExecutor> Action { get; }
}

public abstract class DataMergingPart<T>(string fieldName)
{
    /// <summary>
    /// Reports the declared value type TV, not the runtime type of each value, so a getter declared
    /// to return object reports object.
    /// </summary>
    public abstract Type ValueType { get; }

    public abstract object GetValue(T source);

    public string FieldName { get; } = fieldName;
}

sealed class SimpleDataMergingPart<T, TV>(string fieldName, Func<T, TV> getter) : DataMergingPart<T>(fieldName)
{
    private readonly Func<T, TV> _Getter = getter;

    public override Type ValueType => typeof(TV);

    /// <summary>
    /// Value-type results are boxed, and a null result passes through as null.
    /// </summary>
    public override object GetValue(T source) => _Getter.Invoke(source);
}

/// <summary>
/// The stateful builder also uses this class, placing its state in the argument slot.
/// </summary>
sealed class ArgumentDataMergingPart<T, TContext, TV>(string fieldName, TContext arg, Func<T, TContext, TV> getter) : DataMergingPart<T>(fieldName)
{
    private readonly TContext _Context = arg;
    private readonly Func<T, TContext, TV> _Getter = getter;

    public override Type ValueType => typeof(TV);

    public override object GetValue(T source) => _Getter.Invoke(source, _Context);
}

sealed class ArgumentDataMergingPart<T, TState, TContext, TV>(string fieldName, TState state, TContext arg, Func<T, TState, TContext, TV> getter) : DataMergingPart<T>(fieldName)
{
    private readonly TState _State = state;
    private readonly TContext _Context = arg;
    private readonly Func<T, TState, TContext, TV> _Getter = getter;

    public override Type ValueType => typeof(TV);

    public override object GetValue(T source) => _Getter.Invoke(source, _State, _Context);
}

public sealed class DataMergingEnumerableSource<T> : DataMergingSource
{
    internal DataMergingEnumerableSource(IEnumerable<T> source, IEnumerable<DataMergingPart<T>> parts)
    {
        Source = source;
        // ToArray copies the parts, so later AddPart calls on the builder don't change a source
        // that is already built.
        Parts = parts.ToArray();
    }

    public IEnumerable<T> Source { get; }

    public DataMergingPart<T>[] Parts { get; }
}

public sealed class DataMergingEnumerableSourceBuilder<T>
{
    private readonly IList<DataMergingPart<T>> _Parts = new List<DataMergingPart<T>>();

    internal DataMergingEnumerableSource<T> Build(IEnumerable<T> source)
    {
        return new(source, _Parts);
    }

    public DataMergingEnumerableSourceBuilder<T> AddPart<TV>(string fieldName, Func<T, TV> getValue)
    {
        _Parts.Add(new SimpleDataMergingPart<T, TV>(fieldName, getValue));
        return this;
    }

    public DataMergingEnumerableSourceBuilder<T> AddPart<TContext, TV>(string fieldName, TContext arg, Func<T, TContext, TV> getValue)
    {
        _Parts.Add(new ArgumentDataMergingPart<T, TContext, TV>(fieldName, arg, getValue));
        return this;
    }
}

public sealed class DataMergingEnumerableSourceBuilder<T, TState>
{
    private readonly IList<DataMergingPart<T>> _Parts = new List<DataMergingPart<T>>();

    public DataMergingEnumerableSourceBuilder(TState state)
    {
        State = state;
    }

    public TState State { get; }

    internal DataMergingEnumerableSource<T> Build(IEnumerable<T> source)
    {
        return new(source, _Parts);
    }

    public DataMergingEnumerableSourceBuilder<T, TState> AddPart<TV>(string fieldName, Func<T, TState, TV> getValue)
    {
        // State is passed in the argument slot, so the getter receives it as the second parameter,
        // after the item.
        _Parts.Add(new ArgumentDataMergingPart<T, TState, TV>(fieldName, State, getValue));
        return this;
    }

    public DataMergingEnumerableSourceBuilder<T, TState> AddPart<TContext, TV>(string fieldName, TContext arg, Func<T, TState, TContext, TV> getValue)
    {
        // State and argument are both captured now, and both are passed after the item on every
        // call.
        _Parts.Add(new ArgumentDataMergingPart<T, TState, TContext, TV>(fieldName, State, arg, getValue));
        return this;
    }
}
