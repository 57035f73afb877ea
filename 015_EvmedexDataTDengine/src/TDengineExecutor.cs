/*
 * Builds a TDengine command from a format-style SQL template and runs it through a
 * TDengineSession. Positional values go into two lists: the text that fills each {n} slot of the
 * template, and the TDengineParameter objects sent with the command. Named values only add a
 * parameter under "@name" and fill no slot. Each run method formats the template with the slot
 * texts and passes the result and the parameter array to the matching session method; Execute()
 * skips formatting when no slot was filled. Slots are filled in the order of the anonymous Add
 * calls, so that order must match the template's indices.
 */
using System.Collections;
using System.Data.Common;
using System.Numerics;
using System.Text;
using Evmedex.Collections;
using Evmedex.Data.TDengine.Taos;
namespace Evmedex.Data.TDengine;

/// <summary>
/// TDengine 执行器
/// </summary>
internal sealed class TDengineExecutor : IExecutor
{
    #region Fields

    /// <summary>
    /// NULL值
    /// </summary>
    private const string NULL = "NULL";

    /// <summary>
    /// TDengine会话对象
    /// </summary>
    private readonly TDengineSession _Session;

    /// <summary>
    /// SQL模板
    /// </summary>
    private readonly string _Command;

    /// <summary>
    /// 参数名集合
    /// </summary>
    private readonly List<string> _ParamNames;

    /// <summary>
    /// 真实参数集合
    /// </summary>
    private readonly List<TDengineParameter> _Parameters;
    #endregion

    #region Constructors

    /// <summary>
    /// The session has two jobs here: it hands out names for anonymous values as they are added,
    /// and it runs the finished command. Both lists start empty, so a command with no Add calls
    /// runs with no format arguments and no parameters.
    /// </summary>
    public TDengineExecutor(TDengineSession session, string command)
    {
        _Session = session;
        _Command = command;

        _ParamNames = [];
        _Parameters = [];
    }
    #endregion

    #region Properties

    /// <summary>
    /// This is the raw template, before any slot text is formatted into it.
    /// </summary>
    public string Command => _Command;
    #endregion

    #region Add array parameter methods

    public IExecutor AddArrayParameter<T>(string name, T[] value)
    {
        // Array, blob and JSON values are not supported by this executor, and every method in this
        // group throws.
        throw new NotSupportedException();
    }

    public IExecutor AddArrayParameter<T>(T[] value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddBlobParameter(byte[] value, int offset, int length)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddBlobParameter(string name, byte[] value, int offset, int length)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddJsonParameter<T>(string name, T value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddJsonParameter<T>(T value)
    {
        throw new NotSupportedException();
    }
    #endregion

    #region Add named parameter methods

    public IExecutor AddNullParameter()
    {
        // A null positional value is not bound. The literal text NULL fills its slot and no
        // TDengineParameter is added, so "VALUES ({0})" is sent as "VALUES (NULL)".
        _ParamNames.Add(NULL);
        return this;
    }

    public IExecutor AddNullParameter(string name)
    {
        // The '@' prefix is added here, so callers pass the bare name; "id" is bound as "@id".
        string parName = $"@{name}";
        // The parameter is added with no Value assigned, and this is how a named null reaches the
        // session. It takes no template slot.
        _Parameters.Add(new TDengineParameter { ParameterName = parName });
        return this;
    }

    public IExecutor AddParameter(string name, object value)
    {
        // A null is routed to AddNullParameter(name), so a named null is still bound as a
        // parameter rather than written as NULL text.
        if (value == null) return AddNullParameter(name);

        // A named value adds no slot, so slot indices count only the anonymous calls. For example,
        // AddParameter("a", 1) followed by AddParameter(2) puts the second call's generated name
        // into {0}.
        string parName = $"@{name}";
        TDengineParameter parameter = new() { ParameterName = parName };
        if (value != null) parameter.Value = value;
        _Parameters.Add(parameter);
        return this;
    }

    public IExecutor AddParameter(string name, string value)
    {
        if (value == null) return AddNullParameter(name);

        string parName = $"@{name}";
        _Parameters.Add(new TDengineParameter(parName, value));
        return this;
    }

    public IExecutor AddParameter(string name, int? value)
    {
        if (value == null) return AddNullParameter(name);

        string parName = $"@{name}";
        _Parameters.Add(new TDengineParameter(parName, value.Value));
        return this;
    }

    public IExecutor AddParameter(string name, long? value)
    {
        if (value == null) return AddNullParameter(name);

        string parName = $"@{name}";
        _Parameters.Add(new TDengineParameter(parName, value.Value));
        return this;
    }

    public IExecutor AddParameter(string name, short? value)
    {
        if (value == null) return AddNullParameter(name);

        string parName = $"@{name}";
        _Parameters.Add(new TDengineParameter(parName, value.Value));
        return this;
    }

    public IExecutor AddParameter(string name, float? value)
    {
        if (value == null) return AddNullParameter(name);

        string parName = $"@{name}";
        _Parameters.Add(new TDengineParameter(parName, value.Value));
        return this;
    }

    public IExecutor AddParameter(string name, double? value)
    {
        if (value == null) return AddNullParameter(name);

        string parName = $"@{name}";
        _Parameters.Add(new TDengineParameter(parName, value.Value));
        return this;
    }

    public IExecutor AddParameter(string name, decimal? value)
    {
        if (value == null) return AddNullParameter(name);

        string parName = $"@{name}";
        // The decimal is converted to double before binding, so digits beyond double precision are
        // rounded; 0.1m is bound as the nearest double.
        _Parameters.Add(new TDengineParameter(parName, (double)value.Value));
        return this;
    }

    public IExecutor AddParameter(string name, DateTime? value)
    {
        if (value == null) return AddNullParameter(name);

        string parName = $"@{name}";
        _Parameters.Add(new TDengineParameter(parName, value.Value));
        return this;
    }

    public IExecutor AddParameter(string name, TimeSpan? value)
    {
        // The TimeSpan, DateOnly, TimeOnly, Guid, unsigned and BigInteger overloads all throw
        // instead of converting, so these types cannot be passed through this executor.
        throw new NotSupportedException();
    }

    public IExecutor AddParameter(string name, DateOnly? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddParameter(string name, TimeOnly? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddParameter(string name, bool? value)
    {
        if (value == null) return AddNullParameter(name);

        string parName = $"@{name}";
        _Parameters.Add(new TDengineParameter(parName, value.Value));
        return this;
    }

    public IExecutor AddParameter(string name, Guid? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddParameter(string name, byte? value)
    {
        if (value == null) return AddNullParameter(name);

        string parName = $"@{name}";
        _Parameters.Add(new TDengineParameter(parName, value.Value));
        return this;
    }

    public IExecutor AddParameter(string name, ulong? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddParameter(string name, uint? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddParameter(string name, ushort? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddParameter(string name, sbyte? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddParameter(string name, BigInteger? value)
    {
        throw new NotSupportedException();
    }
    #endregion

    #region Add anonymous parameter methods

    public IExecutor AddParameter(object value)
    {
        if (value == null)
        {
            // A null object fills its slot with the text NULL and binds nothing, which gives the
            // same result as AddNullParameter().
            _ParamNames.Add(NULL);
        }
        else
        {
            // The session supplies the name, and the same string is both the slot text and the
            // parameter name. That is how the formatted SQL refers to the bound value. With "WHERE
            // ts > {0}" and a DateTime, {0} becomes that name and the DateTime is bound under it.
            string name = _Session.NextParaName;
            _ParamNames.Add(name);
            _Parameters.Add(new TDengineParameter(name, value));
        }
        return this;
    }

    public IExecutor AddParameter(string value)
    {
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            string name = _Session.NextParaName;
            _ParamNames.Add(name);
            _Parameters.Add(new TDengineParameter(name, value));
        }
        return this;
    }

    public IExecutor AddParameter(int? value)
    {
        // Null is routed to AddNullParameter(), which writes NULL text into the slot and binds no
        // parameter. The other nullable anonymous overloads below work the same way.
        if (value == null) return AddNullParameter();

        string name = _Session.NextParaName;
        _ParamNames.Add(name);
        _Parameters.Add(new TDengineParameter(name, value.Value));
        return this;
    }

    public IExecutor AddParameter(long? value)
    {
        if (value == null) return AddNullParameter();

        string name = _Session.NextParaName;
        _ParamNames.Add(name);
        _Parameters.Add(new TDengineParameter(name, value.Value));
        return this;
    }

    public IExecutor AddParameter(short? value)
    {
        if (value == null) return AddNullParameter();

        string name = _Session.NextParaName;
        _ParamNames.Add(name);
        _Parameters.Add(new TDengineParameter(name, value.Value));
        return this;
    }

    public IExecutor AddParameter(double? value)
    {
        if (value == null) return AddNullParameter();

        string name = _Session.NextParaName;
        _ParamNames.Add(name);
        _Parameters.Add(new TDengineParameter(name, value.Value));
        return this;
    }

    public IExecutor AddParameter(float? value)
    {
        if (value == null) return AddNullParameter();

        string name = _Session.NextParaName;
        _ParamNames.Add(name);
        _Parameters.Add(new TDengineParameter(name, value.Value));
        return this;
    }

    public IExecutor AddParameter(decimal? value)
    {
        if (value == null) return AddNullParameter();

        string name = _Session.NextParaName;
        _ParamNames.Add(name);
        // As with the named overload, the decimal is bound as a double and loses any digits beyond
        // double precision.
        _Parameters.Add(new TDengineParameter(name, (double)value.Value));
        return this;
    }

    public IExecutor AddParameter(DateTime? value)
    {
        if (value == null) return AddNullParameter();

        string name = _Session.NextParaName;
        _ParamNames.Add(name);
        _Parameters.Add(new TDengineParameter(name, value.Value));
        return this;
    }

    public IExecutor AddParameter(TimeSpan? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddParameter(TimeOnly? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddParameter(DateOnly? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddParameter(bool? value)
    {
        if (value == null) return AddNullParameter();

        string name = _Session.NextParaName;
        _ParamNames.Add(name);
        _Parameters.Add(new TDengineParameter(name, value.Value));
        return this;
    }

    public IExecutor AddParameter(Guid? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddParameter(byte? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddParameter(ulong? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddParameter(uint? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddParameter(ushort? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddParameter(sbyte? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddParameter(BigInteger? value)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Expands a collection into a single slot. Each element is bound under its own session name,
    /// and the names are joined with commas. Three elements therefore fill "IN ({0})" with three
    /// names separated by commas. Every element is bound as it comes, null included; none is turned
    /// into NULL text.
    /// </summary>
    public IExecutor AddParameter(IEnumerable values)
    {
        StringBuilder cmd = new();
        foreach (object value in values)
        {
            // A comma is written before every element except the first, so a one-element
            // collection gives just its name.
            if (cmd.Length > 0) cmd.Append(',');

            string name = _Session.NextParaName;
            _Parameters.Add(new TDengineParameter(name, value));
            cmd.Append(name);
        }
        // The whole collection takes exactly one slot, even when it is empty. An empty collection
        // fills its slot with an empty string, so later slot indices do not depend on the
        // collection's size.
        _ParamNames.Add(cmd.ToString());
        return this;
    }
    #endregion

    #region Execute Methods

    /// <summary>
    /// With no positional values the command is sent unformatted, so literal braces in it are left
    /// alone; named-only commands also take this path and bind their named values.
    /// </summary>
    public int Execute()
    {
        // string.Format replaces {0}, {1} and so on with the slot texts in call order. Any index
        // at or above the number of slots makes Format throw a FormatException.
        if (_ParamNames.Count > 0)
            return _Session.Execute(string.Format(_Command, _ParamNames.ToArray()), _Parameters.ToArray());
        else
            return _Session.Execute(_Command, _Parameters.ToArray());
    }

    public void Execute(Action<DbDataReader> reading)
    {
        // Unlike Execute(), this method and all the methods below format the template even when no
        // slot was filled. Literal braces in the command must therefore be written doubled ({{ and
        // }}), or Format throws.
        _Session.Read(string.Format(_Command, _ParamNames.ToArray()), reading, _Parameters.ToArray());
    }

    public async Task<int> ExecuteAsync(CancellationToken token)
    {
        // ToArray copies the parameter list before the await, so parameters added after this call
        // starts are not sent with this command.
        return await _Session.ExecuteAsync(string.Format(_Command, _ParamNames.ToArray()), token, _Parameters.ToArray());
    }

    public async Task ExecuteAsync(Action<DbDataReader> reading, CancellationToken token)
    {
        await _Session.ReadAsync(string.Format(_Command, _ParamNames.ToArray()),
                                 reading, token, _Parameters.ToArray());
    }

    public void ExecuteWhile(Func<DbDataReader, bool> reading)
    {
        _Session.ReadWhile(string.Format(_Command, _ParamNames.ToArray()), reading, _Parameters.ToArray());
    }

    public async Task ExecuteWhileAsync(Func<DbDataReader, bool> reading, CancellationToken token)
    {
        await _Session.ReadWhileAsync(string.Format(_Command, _ParamNames.ToArray()), reading, token, _Parameters.ToArray());
    }
    #endregion

    #region Read Methods

    public IReadOnlyCollection<T> Read<T>(Func<DbDataReader, T> reading)
    {
        return _Session.Read(string.Format(_Command, _ParamNames.ToArray()), reading, _Parameters.ToArray());
    }

    public void Read(IRowReader reader)
    {
        _Session.Read(string.Format(_Command, _ParamNames.ToArray()), reader, _Parameters.ToArray());
    }

    public void Read(params IRowReader[] readers)
    {
        // The readers are wrapped in one CompositeRowReader, so the session runs a single read and
        // receives a single reader object.
        var reader = new CompositeRowReader(readers);
        _Session.Read(string.Format(_Command, _ParamNames.ToArray()), reader, _Parameters.ToArray());
    }

    public void Read(IDataRowHandler handler)
    {
        _Session.Read(string.Format(_Command, _ParamNames.ToArray()), handler, _Parameters.ToArray());
    }

    public IRowIterator ReadRowIterator()
    {
        return _Session.ReadRowIterator(string.Format(_Command, _ParamNames.ToArray()), _Parameters.ToArray());
    }

    public async Task<IReadOnlyCollection<T>> ReadAsync<T>(Func<DbDataReader, T> reading, CancellationToken token)
    {
        return await _Session.ReadAsync(string.Format(_Command, _ParamNames.ToArray()), reading, token, _Parameters.ToArray());
    }

    public async Task ReadAsync(IRowReader reader, CancellationToken token)
    {
        await _Session.ReadAsync(string.Format(_Command, _ParamNames.ToArray()), reader, token, _Parameters.ToArray());
    }

    public async Task ReadAsync(CancellationToken token, params IRowReader[] readers)
    {
        var reader = new CompositeRowReader(readers);
        // This works like the synchronous overload: the readers are combined into one reader, and
        // the command and parameters are built the same way.
        await _Session.ReadAsync(string.Format(_Command, _ParamNames.ToArray()), reader, token, _Parameters.ToArray());
    }

    public async Task ReadAsync(IDataRowHandler handler, CancellationToken token)
    {
        await _Session.ReadAsync(string.Format(_Command, _ParamNames.ToArray()), handler, token, _Parameters.ToArray());
    }

    public async Task<IRowIterator> ReadRowIteratorAsync(CancellationToken token)
    {
        return await _Session.ReadRowIteratorAsync(string.Format(_Command, _ParamNames.ToArray()), token, _Parameters.ToArray());
    }

    public T ReadFirst<T>(Func<DbDataReader, T> handler)
    {
        return _Session.ReadFirst(string.Format(_Command, _ParamNames.ToArray()), handler, _Parameters.ToArray());
    }

    public async Task<T> ReadFirstAsync<T>(Func<DbDataReader, T> handler, CancellationToken token)
    {
        return await _Session.ReadFirstAsync(string.Format(_Command, _ParamNames.ToArray()), handler, token, _Parameters.ToArray());
    }

    public T ReadScalar<T>()
    {
        return _Session.ExecuteScalar<T>(string.Format(_Command, _ParamNames.ToArray()), _Parameters.ToArray());
    }

    public async Task<T> ReadScalarAsync<T>(CancellationToken token)
    {
        return await _Session.ExecuteScalarAsync<T>(string.Format(_Command, _ParamNames.ToArray()), token, _Parameters.ToArray());
    }
    #endregion
}
