/*
 * Collects the parameters for one SQL statement and passes the finished text and values to the
 * owning SQLiteSession, which runs it or reads from it. There are two kinds of parameter. Unnamed
 * ones take a name from the session, record it in _ParamNames, and later replace the {0}, {1}, ...
 * placeholders of the SQL through string.Format, in the order they were added. Named ones bind to
 * an @name already written in the SQL and only join _Parameters. A null unnamed value writes the
 * literal NULL into its placeholder instead of binding anything. Every execute and read method
 * follows one path: with nothing added the raw SQL goes to the session, otherwise the formatted
 * SQL goes along with a callback that adds every collected SqliteParameter to the collection the
 * session supplies.
 */
using Evmedex.Collections;
using Evmedex.Data;
using Microsoft.Data.Sqlite;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.Numerics;
using System.Runtime.CompilerServices;

namespace Evmedex.Data.SQLite;

internal sealed class SQLiteExecutor : IExecutor
{
    /// <summary>
    /// Session that supplies generated parameter names and does the actual work; every execute and
    /// read call here delegates to it.
    /// </summary>
    private readonly SQLiteSession _Session;
    /// <summary>
    /// Statement text. Once any parameter has been added it is used as a composite format string,
    /// so any literal braces in it must then be doubled, as string.Format requires.
    /// </summary>
    private readonly string _SQL;
    /// <summary>
    /// One entry per unnamed Add call, in call order; entry i replaces placeholder {i}. An entry is
    /// a session-generated name, the literal NULL, or, for an enumerable, several generated names
    /// joined by commas.
    /// </summary>
    private readonly List<string> _ParamNames;
    /// <summary>
    /// Every value actually bound to the command, named and unnamed alike. NULL entries of
    /// _ParamNames have no counterpart here, so the two lists need not have the same length.
    /// </summary>
    private readonly List<SqliteParameter> _Parameters;
    /// <summary>
    /// Text written into the SQL for a null unnamed value, so "VALUES ({0})" becomes "VALUES
    /// (NULL)".
    /// </summary>
    private const string NULL = "NULL";

    public SQLiteExecutor(SQLiteSession session, string sql)
    {
        _Session = session;
        _SQL = sql;
        _ParamNames = new List<string>();
        _Parameters = new List<SqliteParameter>();
    }

    /// <summary>
    /// Returns the SQL exactly as given, with its placeholders still unformatted.
    /// </summary>
    public string Command { get => _SQL; }

    /// <summary>
    /// Array, JSON, TimeSpan and BigInteger values are not supported by this executor; those
    /// overloads always throw NotSupportedException.
    /// </summary>
    public IExecutor AddArrayParameter<T>(string name, T[] value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddArrayParameter<T>(T[] value)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Unnamed blob. A null array writes NULL into the placeholder and ignores offset and length.
    /// </summary>
    public IExecutor AddBlobParameter(byte[] value, int offset, int length)
    {
        if (value == null) _ParamNames.Add(NULL);
        else
        {
            // A fresh name is taken only when a value is bound, so NULL entries do not use up
            // names.
            var paraName = _Session.NextParaName;
            _ParamNames.Add(paraName);
            // The requested slice is always copied, so later changes to the caller's array do not
            // reach the bound value. For example, offset 2 and length 3 of a 10-byte array binds a
            // new 3-byte array holding bytes 2 to 4. Array.Copy throws if offset plus length runs
            // past the end of value.
            var buffer = new byte[length];
            Array.Copy(value, offset, buffer, 0, length);
            this._Parameters.Add(new SqliteParameter(paraName, buffer));
        }

        return this;
    }

    public IExecutor AddBlobParameter(string name, byte[] value, int offset, int length)
    {
        var paraName = string.Format("@{0}", name);
        if (value != null)
        {
            // When offset is 0 and length covers the whole array, the caller's array is bound
            // directly without a copy. Any other range is copied out first.
            if (offset == 0 && length == value.Length) this._Parameters.Add(new SqliteParameter(paraName, value));
            else
            {
                var buffer = new byte[length];
                Array.Copy(value, offset, buffer, 0, length);
                this._Parameters.Add(new SqliteParameter(paraName, buffer));
            }
        }
        else this._Parameters.Add(new SqliteParameter {ParameterName = paraName, Value = DBNull.Value});

        return this;
    }

    public IExecutor AddJsonParameter<T>(string name, T value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddJsonParameter<T>(T value)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Uses up the next placeholder with the literal NULL. No parameter is bound and NextParaName
    /// is not read.
    /// </summary>
    public IExecutor AddNullParameter()
    {
        _ParamNames.Add(NULL);
        return this;
    }

    public IExecutor AddNullParameter(string name)
    {
        var fullName = string.Format("@{0}", name);
        this._Parameters.Add(new SqliteParameter {ParameterName = fullName, Value = DBNull.Value});
        return this;
    }

    /// <summary>
    /// Named parameter with no DbType set, so the provider picks the storage type from the runtime
    /// type of value. A null value goes through AddNullParameter(name).
    /// </summary>
    public IExecutor AddParameter(string name, object value)
    {
        if (value == null) return this.AddNullParameter(name);
        var fullName = string.Format("@{0}", name);
        var p = new SqliteParameter {ParameterName = fullName};
        if (value != null) p.Value = value;
        this._Parameters.Add(p);
        return this;
    }

    public IExecutor AddParameter(string name, string value)
    {
        if (value == null) return this.AddNullParameter(name);
        var fullName = string.Format("@{0}", name);
        this._Parameters.Add(new SqliteParameter(fullName, DbType.String) {Value = value});
        return this;
    }

    public IExecutor AddParameter(string name, int? value)
    {
        if (!value.HasValue) return this.AddNullParameter(name);
        var fullName = string.Format("@{0}", name);
        this._Parameters.Add(new SqliteParameter(fullName, DbType.Int32) {Value = value.Value});
        return this;
    }

    public IExecutor AddParameter(string name, long? value)
    {
        if (!value.HasValue) return this.AddNullParameter(name);
        var fullName = string.Format("@{0}", name);
        this._Parameters.Add(new SqliteParameter(fullName, DbType.Int64) {Value = value.Value});
        return this;
    }

    public IExecutor AddParameter(string name, short? value)
    {
        if (!value.HasValue) return this.AddNullParameter(name);
        var fullName = string.Format("@{0}", name);
        this._Parameters.Add(new SqliteParameter(fullName, DbType.Int16) {Value = value.Value});
        return this;
    }

    public IExecutor AddParameter(string name, double? value)
    {
        if (!value.HasValue) return this.AddNullParameter(name);
        var fullName = string.Format("@{0}", name);
        this._Parameters.Add(new SqliteParameter(fullName, DbType.Double) {Value = value.Value});
        return this;
    }

    /// <summary>
    /// A float is bound as DbType.Double, the same as a double.
    /// </summary>
    public IExecutor AddParameter(string name, float? value)
    {
        if (!value.HasValue) return this.AddNullParameter(name);
        var fullName = string.Format("@{0}", name);
        this._Parameters.Add(new SqliteParameter(fullName, DbType.Double) {Value = value.Value});
        return this;
    }

    public IExecutor AddParameter(string name, decimal? value)
    {
        if(!value.HasValue) return this.AddNullParameter(name);
        var fullName = string.Format("@{0}", name);
        this._Parameters.Add(new SqliteParameter(fullName, DbType.Decimal){Value = value.Value});
        return this;
    }

    public IExecutor AddParameter(string name, DateTime? value)
    {
        if (!value.HasValue) return this.AddNullParameter(name);
        var fullName = string.Format("@{0}", name);
        this._Parameters.Add(new SqliteParameter(fullName, DbType.DateTime) {Value = value.Value});
        return this;
    }

    /// <summary>
    /// TimeSpan is not supported for named parameters either.
    /// </summary>
    public IExecutor AddParameter(string name, TimeSpan? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddParameter(string name, DateOnly? value)
    {
        if (!value.HasValue) return this.AddNullParameter(name);
        var fullName = string.Format("@{0}", name);
        this._Parameters.Add(new SqliteParameter(fullName, DbType.Date) {Value = value.Value});
        return this;
    }

    public IExecutor AddParameter(string name, TimeOnly? value)
    {
        if (!value.HasValue) return this.AddNullParameter(name);
        var fullName = string.Format("@{0}", name);
        this._Parameters.Add(new SqliteParameter(fullName, DbType.Time) {Value = value.Value});
        return this;
    }

    public IExecutor AddParameter(string name, bool? value)
    {
        if (!value.HasValue) return this.AddNullParameter(name);
        var fullName = string.Format("@{0}", name);
        this._Parameters.Add(new SqliteParameter(fullName, DbType.Boolean) {Value = value.Value});
        return this;
    }

    public IExecutor AddParameter(string name, Guid? value)
    {
        if(!value.HasValue) return this.AddNullParameter(name);
        var fullName = string.Format("@{0}", name);
        this._Parameters.Add(new SqliteParameter(fullName, DbType.Guid){Value = value.Value});
        return this;
    }

    public IExecutor AddParameter(string name, byte? value)
    {
        if (!value.HasValue) return this.AddNullParameter(name);
        var fullName = string.Format("@{0}", name);
        this._Parameters.Add(new SqliteParameter(fullName, DbType.Byte) {Value = value.Value});
        return this;
    }

    public IExecutor AddParameter(string name, ulong? value)
    {
        if (!value.HasValue) return this.AddNullParameter(name);
        var fullName = string.Format("@{0}", name);
        this._Parameters.Add(new SqliteParameter(fullName, DbType.UInt64) {Value = value.Value});
        return this;
    }

    public IExecutor AddParameter(string name, uint? value)
    {
        if (!value.HasValue) return this.AddNullParameter(name);
        var fullName = string.Format("@{0}", name);
        this._Parameters.Add(new SqliteParameter(fullName, DbType.UInt32) {Value = value.Value});
        return this;
    }

    public IExecutor AddParameter(string name, ushort? value)
    {
        if (!value.HasValue) return this.AddNullParameter(name);
        var fullName = string.Format("@{0}", name);
        this._Parameters.Add(new SqliteParameter(fullName, DbType.UInt16) {Value = value.Value});
        return this;
    }

    public IExecutor AddParameter(string name, sbyte? value)
    {
        if (!value.HasValue) return this.AddNullParameter(name);
        var fullName = string.Format("@{0}", name);
        this._Parameters.Add(new SqliteParameter(fullName, DbType.SByte) {Value = value.Value});
        return this;
    }

    /// <summary>
    /// BigInteger is not supported for named parameters.
    /// </summary>
    public IExecutor AddParameter(string name, BigInteger? value)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Unnamed object. It takes the next session name, records it for the next placeholder and
    /// binds value with its type inferred. A null value writes NULL into the text instead.
    /// </summary>
    public IExecutor AddParameter(object value)
    {
        if (value == null) _ParamNames.Add(NULL);
        else
        {
            var paraName = _Session.NextParaName;
            _ParamNames.Add(paraName);
            this._Parameters.Add(new SqliteParameter(paraName, value));
        }

        return this;
    }

    /// <summary>
    /// Unnamed string bound as DbType.String. A null value writes NULL into the text.
    /// </summary>
    public IExecutor AddParameter(string value)
    {
        if(value == null) _ParamNames.Add(NULL);
        else
        {
            var paraName = _Session.NextParaName;
            _ParamNames.Add(paraName);
            this._Parameters.Add(new SqliteParameter(paraName, DbType.String){Value = value});
        }

        return this;
    }

    /// <summary>
    /// Every typed unnamed overload shares this shape. A null value delegates to
    /// AddNullParameter(); otherwise a fresh session name fills the next placeholder and carries
    /// the value with an explicit DbType.
    /// </summary>
    public IExecutor AddParameter(int? value)
    {
        if (!value.HasValue) return this.AddNullParameter();
        var paraName = _Session.NextParaName;
        _ParamNames.Add(paraName);
        this._Parameters.Add(new SqliteParameter(paraName, DbType.Int32) {Value = value.Value});
        return this;
    }

    public IExecutor AddParameter(long? value)
    {
        if (!value.HasValue) return this.AddNullParameter();
        var paraName = _Session.NextParaName;
        _ParamNames.Add(paraName);
        this._Parameters.Add(new SqliteParameter(paraName, DbType.Int64) {Value = value.Value});
        return this;
    }

    public IExecutor AddParameter(short? value)
    {
        if (!value.HasValue) return this.AddNullParameter();
        var paraName = _Session.NextParaName;
        _ParamNames.Add(paraName);
        this._Parameters.Add(new SqliteParameter(paraName, DbType.Int16) {Value = value.Value});
        return this;
    }

    public IExecutor AddParameter(double? value)
    {
        if (!value.HasValue) return this.AddNullParameter();
        var paraName = _Session.NextParaName;
        _ParamNames.Add(paraName);
        this._Parameters.Add(new SqliteParameter(paraName, DbType.Double) {Value = value.Value});
        return this;
    }

    /// <summary>
    /// A float is bound as DbType.Double here too.
    /// </summary>
    public IExecutor AddParameter(float? value)
    {
        if (!value.HasValue) return this.AddNullParameter();
        var paraName = _Session.NextParaName;
        _ParamNames.Add(paraName);
        this._Parameters.Add(new SqliteParameter(paraName, DbType.Double) {Value = value.Value});
        return this;
    }

    public IExecutor AddParameter(decimal? value)
    {
        if (!value.HasValue) return this.AddNullParameter();
        var paraName = _Session.NextParaName;
        _ParamNames.Add(paraName);
        this._Parameters.Add(new SqliteParameter(paraName, DbType.Decimal) { Value = value.Value });
        return this;
    }

    public IExecutor AddParameter(DateTime? value)
    {
        if (!value.HasValue) return this.AddNullParameter();
        var paraName = _Session.NextParaName;
        _ParamNames.Add(paraName);
        this._Parameters.Add(new SqliteParameter(paraName, DbType.DateTime) { Value = value.Value });
        return this;
    }

    /// <summary>
    /// TimeSpan is not supported for unnamed parameters.
    /// </summary>
    public IExecutor AddParameter(TimeSpan? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddParameter(DateOnly? value)
    {
        if (!value.HasValue) return this.AddNullParameter();
        var paraName = _Session.NextParaName;
        _ParamNames.Add(paraName);
        this._Parameters.Add(new SqliteParameter(paraName, DbType.Date) { Value = value.Value });
        return this;
    }

    public IExecutor AddParameter(TimeOnly? value)
    {
        if (!value.HasValue) return this.AddNullParameter();
        var paraName = _Session.NextParaName;
        _ParamNames.Add(paraName);
        this._Parameters.Add(new SqliteParameter(paraName, DbType.Time) { Value = value.Value });
        return this;
    }

    public IExecutor AddParameter(bool? value)
    {
        if (!value.HasValue) return this.AddNullParameter();
        var paraName = _Session.NextParaName;
        _ParamNames.Add(paraName);
        this._Parameters.Add(new SqliteParameter(paraName, DbType.Boolean) { Value = value.Value });
        return this;
    }

    public IExecutor AddParameter(Guid? value)
    {
        if (!value.HasValue) return this.AddNullParameter();
        var paraName = _Session.NextParaName;
        _ParamNames.Add(paraName);
        this._Parameters.Add(new SqliteParameter(paraName, DbType.Guid) { Value = value.Value });
        return this;
    }

    public IExecutor AddParameter(byte? value)
    {
        if (!value.HasValue) return this.AddNullParameter();
        var paraName = _Session.NextParaName;
        _ParamNames.Add(paraName);
        this._Parameters.Add(new SqliteParameter(paraName, DbType.Byte) { Value = value.Value });
        return this;
    }

    public IExecutor AddParameter(ulong? value)
    {
        if (!value.HasValue) return this.AddNullParameter();
        var paraName = _Session.NextParaName;
        _ParamNames.Add(paraName);
        this._Parameters.Add(new SqliteParameter(paraName, DbType.UInt64) { Value = value.Value });
        return this;
    }

    public IExecutor AddParameter(uint? value)
    {
        if (!value.HasValue) return this.AddNullParameter();
        var paraName = _Session.NextParaName;
        _ParamNames.Add(paraName);
        this._Parameters.Add(new SqliteParameter(paraName, DbType.UInt32) { Value = value.Value });
        return this;
    }

    public IExecutor AddParameter(ushort? value)
    {
        if (!value.HasValue) return this.AddNullParameter();
        var paraName = _Session.NextParaName;
        _ParamNames.Add(paraName);
        this._Parameters.Add(new SqliteParameter(paraName, DbType.UInt16) { Value = value.Value });
        return this;
    }

    public IExecutor AddParameter(sbyte? value)
    {
        if (!value.HasValue) return this.AddNullParameter();
        var paraName = _Session.NextParaName;
        _ParamNames.Add(paraName);
        this._Parameters.Add(new SqliteParameter(paraName, DbType.SByte) { Value = value.Value });
        return this;
    }

    /// <summary>
    /// BigInteger is not supported for unnamed parameters.
    /// </summary>
    public IExecutor AddParameter(BigInteger? value)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// Fills one placeholder with a comma-separated list and binds one parameter per element, a
    /// shape suited to an IN (...) list. Three values give three generated names joined by commas
    /// in a single _ParamNames entry. An empty sequence leaves the placeholder empty and binds
    /// nothing. Elements are bound with their type inferred, and a null element is not turned into
    /// NULL text.
    /// </summary>
    public IExecutor AddParameter(IEnumerable values)
    {
        var builder = new System.Text.StringBuilder();
        foreach (var v in values)
        {
            // A comma goes before every name except the first, so the list has no trailing
            // separator.
            if (builder.Length > 0) builder.Append(',');
            var paraName = _Session.NextParaName;
            this._Parameters.Add(new SqliteParameter(paraName, v));
            builder.Append(paraName);
        }

        // The whole list is one entry, so the sequence uses a single placeholder index whatever
        // its length.
        _ParamNames.Add(builder.ToString());
        return this;
    }

    /// <summary>
    /// Returns the count reported by the session. Both lists are checked: a statement with only
    /// named parameters has entries in _Parameters alone and still takes the formatted path.
    /// </summary>
    public int Execute()
    {
        // Nothing was added, so the SQL is passed unformatted and braces in it need no escaping.
        if(_Parameters.Count == 0 && _ParamNames.Count == 0) return _Session.Execute(_SQL);

        // string.Format replaces {i} with _ParamNames[i]. After AddParameter(5) and
        // AddNullParameter(), "INSERT INTO t VALUES ({0}, {1})" gets the first generated name in
        // place of {0} and NULL in place of {1}. A placeholder index past the end of _ParamNames
        // makes string.Format throw FormatException. The lambda adds all collected parameters to
        // whatever collection the session passes in.
        return _Session.Execute(string.Format(_SQL, _ParamNames.ToArray()), pps => _Parameters.ForEach(p=> pps.Add(p)));
    }

    /// <summary>
    /// Same branching as Execute(), but the session also receives the reading callback for the
    /// statement's reader.
    /// </summary>
    public void Execute(Action<DbDataReader> reading)
    {
        if(_ParamNames.Count == 0 && _Parameters.Count == 0) _Session.Execute(_SQL, reading);
        else
        {
            _Session.Execute(string.Format(_SQL, _ParamNames.ToArray()), pps => _Parameters.ForEach(p => pps.Add(p)), reading);
        }
    }

    /// <summary>
    /// Asynchronous form of Execute(), with the same two paths and the token passed on to the
    /// session.
    /// </summary>
    public async Task<int> ExecuteAsync(CancellationToken token)
    {
        if(_Parameters.Count == 0 && _ParamNames.Count == 0) return await _Session.ExecuteAsync(_SQL, token);

        return await _Session.ExecuteAsync(string.Format(_SQL, _ParamNames.ToArray()), pps => _Parameters.ForEach(p => pps.Add(p)), token);
    }

    public async Task ExecuteAsync(Action<DbDataReader> reading, CancellationToken token)
    {
        // Without parameters, the session receives null for the parameter callback.
        if(_ParamNames.Count == 0 && _Parameters.Count == 0) await _Session.ExecuteAsync(_SQL, null, reading, token);
        else
        {
            await _Session.ExecuteAsync(string.Format(_SQL, _ParamNames.ToArray()), pps => _Parameters.ForEach(p => pps.Add(p)), reading, token);
        }
    }

    /// <summary>
    /// Hands reading to the session's ReadWhile, with the same formatted SQL and parameter callback
    /// as the other members.
    /// </summary>
    public void ExecuteWhile(Func<DbDataReader, bool> reading)
    {
        if(_ParamNames.Count == 0 && _Parameters.Count == 0) _Session.ReadWhile(_SQL, null, reading);
        else
        {
            _Session.ReadWhile(string.Format(_SQL, _ParamNames.ToArray()), pps => _Parameters.ForEach(p => pps.Add(p)), reading);
        }
    }

    /// <summary>
    /// Asynchronous form of ExecuteWhile; the token goes to the session's ReadWhileAsync.
    /// </summary>
    public async Task ExecuteWhileAsync(Func<DbDataReader, bool> reading, CancellationToken token)
    {
        if(_ParamNames.Count == 0 && _Parameters.Count == 0) await  _Session.ReadWhileAsync(_SQL, null, reading, token);
        else
        {
            await _Session.ReadWhileAsync(string.Format(_SQL, _ParamNames.ToArray()), pps => _Parameters.ForEach(p => pps.Add(p)), reading, token);
        }
    }

    /// <inheritdoc />
    public IReadOnlyCollection<T> Read<T>(Func<DbDataReader, T> reading)
    {
        // The session maps rows with reading and returns the collected results; here, too, an
        // empty parameter set sends the raw SQL.
        if(_ParamNames.Count == 0 && _Parameters.Count == 0) return _Session.Read(_SQL, null, reading);

        return _Session.Read(string.Format(_SQL, _ParamNames.ToArray()), pps => _Parameters.ForEach(p => pps.Add(p)), reading);
    }

    /// <inheritdoc />
    public void Read(IRowReader reader)
    {
        // Same two-path choice, with a single IRowReader passed through to the session.
        if(_ParamNames.Count == 0 && _Parameters.Count == 0)
        {
            _Session.Read(_SQL, null, reader);
        }
        else
        {
            _Session.Read(string.Format(_SQL, _ParamNames.ToArray()), pps => _Parameters.ForEach(p => pps.Add(p)), reader);
        }
    }

    /// <inheritdoc />
    public void Read(params IRowReader[] readers)
    {
        // The readers are wrapped in one CompositeRowReader and sent through the single-reader
        // overload, so they are all served by one execution of the statement.
        this.Read(new CompositeRowReader(readers));
    }

    /// <inheritdoc />
    public void Read(IDataRowHandler handler)
    {
        // Same two-path choice for an IDataRowHandler.
        if (_ParamNames.Count == 0 && _Parameters.Count == 0) _Session.Read(_SQL, null, handler);
        else
        {
            _Session.Read(string.Format(_SQL, _ParamNames.ToArray()), pps => _Parameters.ForEach(p => pps.Add(p)), handler);
        }
    }

    /// <inheritdoc />
    public IRowIterator ReadRowIterator()
    {
        // Returns the session's iterator over the statement's rows; nothing is read here.
        if(_ParamNames.Count == 0 && _Parameters.Count == 0) return _Session.ReadRowIterator(_SQL, null);

        return _Session.ReadRowIterator(string.Format(_SQL, _ParamNames.ToArray()), pps => _Parameters.ForEach(p => pps.Add(p)));
    }

    /// <inheritdoc />
    public async Task<IReadOnlyCollection<T>> ReadAsync<T>(Func<DbDataReader, T> reading, CancellationToken token)
    {
        // Asynchronous mapping read; the collection and the token handling come from the session's
        // ReadAsync.
        if(_ParamNames.Count == 0 && _Parameters.Count == 0) return await _Session.ReadAsync(_SQL, null, reading, token);

        return await _Session.ReadAsync(string.Format(_SQL, _ParamNames.ToArray()), pps => _Parameters.ForEach(p => pps.Add(p)), reading, token);
    }

    /// <inheritdoc />
    public async Task ReadAsync(IRowReader reader, CancellationToken token)
    {
        // Asynchronous single-reader read, with the same branching on the two lists.
        if (_ParamNames.Count == 0 && _Parameters.Count == 0) await _Session.ReadAsync(_SQL, null, reader, token);
        else
        {
            await _Session.ReadAsync(string.Format(_SQL, _ParamNames.ToArray()), pps => _Parameters.ForEach(p => pps.Add(p)), reader, token);
        }
    }

    /// <inheritdoc />
    public async Task ReadAsync(CancellationToken token, params IRowReader[] readers)
    {
        // Awaits the single-reader overload with a CompositeRowReader built from readers,
        // mirroring the synchronous params overload.
        await this.ReadAsync(new CompositeRowReader(readers), token);
    }

    /// <inheritdoc />
    public async Task ReadAsync(IDataRowHandler handler, CancellationToken token)
    {
        // Asynchronous handler read, with the same branching as the synchronous form.
        if(_ParamNames.Count == 0 && _Parameters.Count == 0) await _Session.ReadAsync(_SQL, null, handler, token);
        else
        {
            await _Session.ReadAsync(string.Format(_SQL, _ParamNames.ToArray()), pps => _Parameters.ForEach(p => pps.Add(p)), handler, token);
        }
    }

    /// <inheritdoc />
    public async Task<IRowIterator> ReadRowIteratorAsync(CancellationToken token)
    {
        // Asynchronous iterator, obtained from the session after it has been given the formatted
        // SQL and the parameter callback.
        if (_ParamNames.Count == 0 && _Parameters.Count == 0) return await _Session.ReadRowIteratorAsync(_SQL, null, token);

        return await _Session.ReadRowIteratorAsync(string.Format(_SQL, _ParamNames.ToArray()), pps => _Parameters.ForEach(p => pps.Add(p)), token);
    }

    /// <inheritdoc />
    public T ReadFirst<T>(Func<DbDataReader, T> handler)
    {
        // Returns whatever the session's ReadFirst produces from handler.
        if(_ParamNames.Count == 0 && _Parameters.Count == 0) return _Session.ReadFirst(_SQL, null, handler);

        return _Session.ReadFirst(string.Format(_SQL, _ParamNames.ToArray()), pps => _Parameters.ForEach(p => pps.Add(p)), handler);
    }

    /// <inheritdoc />
    public async Task<T> ReadFirstAsync<T>(Func<DbDataReader, T> handler, CancellationToken token)
    {
        // Asynchronous ReadFirst; the token goes to the session.
        if(_ParamNames.Count == 0 && _Parameters.Count == 0) return await _Session.ReadFirstAsync(_SQL, null, handler, token);

        return await _Session.ReadFirstAsync(string.Format(_SQL, _ParamNames.ToArray()), pps => _Parameters.ForEach(p=> pps.Add(p)), handler, token);
    }

    /// <inheritdoc />
    public T ReadScalar<T>()
    {
        // The session's ReadScalar supplies the value as T; both branches differ only in whether
        // the SQL is formatted and parameters are added.
        if(_ParamNames.Count == 0 && _Parameters.Count == 0) return _Session.ReadScalar<T>(_SQL, null);
        else
        {
            return _Session.ReadScalar<T>(string.Format(_SQL, _ParamNames.ToArray()), pps => _Parameters.ForEach(p=> pps.Add(p)));
        }
    }

    /// <inheritdoc />
    public async Task<T> ReadScalarAsync<T>(CancellationToken token)
    {
        // Asynchronous scalar read, with the same branching as ReadScalar.
        if (_ParamNames.Count == 0 && _Parameters.Count == 0) return await _Session.ReadScalarAsync<T>(_SQL, null, token);
        else
        {
            return await _Session.ReadScalarAsync<T>(string.Format(_SQL, _ParamNames.ToArray()), pps => _Parameters.ForEach(p => pps.Add(p)), token);
        }
    }
}
