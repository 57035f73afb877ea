/*
 * Collects SQL parameters for one KingbaseES command and then runs it through the owning session.
 * Parameters come in two styles. Named overloads add an "@name" KdbndpParameter and leave the
 * command text alone. Positional overloads take a fresh name from the session's NextParaName,
 * record it in _ParamNames and bind the value. Every execution method first runs string.Format
 * over the command with _ParamNames as arguments, so placeholders {0}, {1} and so on become those
 * names, or the literal NULL, in the order the positional calls were made; the formatted text and
 * an array copy of _Parameters then go to the matching session method.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Numerics;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Kdbndp;
using KdbndpTypes;

namespace Evmedex.Data.KingbaseES;

/// <summary>
/// Builder-style executor: each Add method returns this so calls chain, and one instance can be
/// executed more than once, each time re-formatting the command from the current parameter lists.
/// </summary>
internal sealed class KingbaseESExecutor : IExecutor
{
    /// <summary>
    /// Written straight into the SQL text in place of a positional placeholder when the value is
    /// null, so no bound parameter is created for that position.
    /// </summary>
    private const string NULL = "NULL";
    /// <summary>
    /// Provider types built by casting raw numbers to KdbndpDbType rather than using named members;
    /// they serve the bool, DateTime, byte, uint and ulong overloads in both styles.
    /// </summary>
    private const KdbndpDbType BooleanDbType = (KdbndpDbType)25;
    private const KdbndpDbType TimestampDbType = (KdbndpDbType)635;
    private const KdbndpDbType ByteDbType = (KdbndpDbType)525;
    private const KdbndpDbType UInt32DbType = (KdbndpDbType)530;
    private const KdbndpDbType UInt64DbType = (KdbndpDbType)531;
    /// <summary>
    /// Supplies generated positional parameter names and receives every execution call.
    /// </summary>
    private readonly KingbaseESSession _Session;
    /// <summary>
    /// Used as a composite format string: positional placeholders are {n} items, so any literal
    /// brace in the SQL must be doubled or string.Format throws.
    /// </summary>
    private readonly string _Command;
    /// <summary>
    /// One entry per positional Add call, in call order; entry n replaces placeholder {n}. Named
    /// Add calls never touch this list.
    /// </summary>
    private readonly List<string> _ParamNames;
    /// <summary>
    /// Bound parameters from both styles; a null positional value adds nothing here, while a null
    /// named value adds a DBNull parameter.
    /// </summary>
    private readonly List<KdbndpParameter> _Parameters;

    public KingbaseESExecutor(KingbaseESSession session, string command)
    {
        this._Session = session;
        this._Command = command;
        this._ParamNames = new List<string>();
        this._Parameters = new List<KdbndpParameter>();
    }

    public string Command => this._Command;

    /// <summary>
    /// Array and JSON parameters, in both styles, are rejected with NotSupportedException.
    /// </summary>
    public IExecutor AddArrayParameter<T>(string name, T[] value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddArrayParameter<T>(T[] value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddBlobParameter(string name, byte[]? value, int offset, int length)
    {
        // Named overloads prefix the caller's name with @; the command text must already contain
        // that same @name, since nothing is substituted for it.
        var paramName = $"@{name}";

        // A null array still produces a parameter, bound to DBNull with no provider type set.
        if(value != null)
        {
            // The whole-array case binds the caller's array as is; any other range is copied
            // first. Example: offset 4 and length 10 on a 20-byte array yield a new 10-byte array
            // holding bytes 4 through 13. A range past the array end makes Array.Copy throw.
            if(offset == 0 && length == value.Length)
                this._Parameters.Add(new KdbndpParameter(paramName, value));
            else
            {
                var data = new byte[length];
                Array.Copy(value, offset, data, 0, length);
                this._Parameters.Add(new KdbndpParameter(paramName, data));
            }
        }
        else
            this._Parameters.Add(new KdbndpParameter { ParameterName = paramName, Value = DBNull.Value, });

        return this;
    }

    public IExecutor AddBlobParameter(byte[]? value, int offset, int length)
    {
        // A positional null blob puts NULL into the SQL and does not read NextParaName at all.
        if(value == null)
            this._ParamNames.Add(NULL);
        else
        {
            // The name is read once and used both as the _ParamNames entry and as the parameter
            // name, which keeps the SQL text and the bound parameter matched.
            var paramName = this._Session.NextParaName;

            this._ParamNames.Add(paramName);

            // Same slice rule as the named blob overload: bind directly only when the range covers
            // the whole array.
            if(offset == 0 && length == value.Length)
                this._Parameters.Add(new KdbndpParameter(paramName, value));
            else
            {
                var data = new byte[length];
                Array.Copy(value, offset, data, 0, length);
                this._Parameters.Add(new KdbndpParameter(paramName, data));
            }
        }

        return this;
    }

    public IExecutor AddJsonParameter<T>(string name, T? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddJsonParameter<T>(T? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddNullParameter(string name)
    {
        var paramName = $"@{name}";

        this._Parameters.Add(new KdbndpParameter { ParameterName = paramName, Value = DBNull.Value, });

        return this;
    }

    public IExecutor AddNullParameter()
    {
        this._ParamNames.Add(NULL);

        return this;
    }

    /// <summary>
    /// Untyped overload: no provider type is set, so the provider chooses one from the runtime type
    /// of value.
    /// </summary>
    public IExecutor AddParameter(string name, object? value)
    {
        if(value == null)
            return this.AddNullParameter(name);

        var paramName  = $"@{name}";

        var parameter = new KdbndpParameter { ParameterName = paramName, };

        if(value != null)
            parameter.Value = value;

        this._Parameters.Add(parameter);

        return this;
    }

    /// <summary>
    /// Typed named overloads share one pattern: a null or empty value delegates to
    /// AddNullParameter(name), otherwise a parameter with a fixed provider type carries the
    /// unwrapped value.
    /// </summary>
    public IExecutor AddParameter(string name, string? value)
    {
        if(value == null)
            return this.AddNullParameter(name);

        var paramName = $"@{name}";

        this._Parameters.Add(new KdbndpParameter(paramName, KdbndpDbType.Varchar) { Value = value, });

        return this;
    }

    public IExecutor AddParameter(string name, int? value)
    {
        // An empty value routes to the named null overload, so the parameter loses its Integer
        // type and is bound as an untyped DBNull.
        if(value.HasValue == false)
            return this.AddNullParameter(name);

        var paramName = $"@{name}";

        this._Parameters.Add(new KdbndpParameter(paramName, KdbndpDbType.Integer) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(string name, float? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter(name);

        var paramName = $"@{name}";

        this._Parameters.Add(new KdbndpParameter(paramName, KdbndpDbType.Real) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(string name, long? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter(name);

        var paramName = $"@{name}";

        this._Parameters.Add(new KdbndpParameter(paramName, KdbndpDbType.Bigint) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(string name, short? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter(name);

        var paramName = $"@{name}";

        this._Parameters.Add(new KdbndpParameter(paramName, KdbndpDbType.Smallint) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(string name, double? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter(name);

        var paramName = $"@{name}";

        this._Parameters.Add(new KdbndpParameter(paramName, KdbndpDbType.Double) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(string name, decimal? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter(name);

        var paramName = $"@{name}";

        this._Parameters.Add(new KdbndpParameter(paramName, KdbndpDbType.Numeric) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(string name, Guid? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter(name);

        var paramName = $"@{name}";

        // Guid is the one overload whose type comes from System.Data.SqlDbType rather than
        // KdbndpDbType.
        this._Parameters.Add(new KdbndpParameter(paramName, SqlDbType.UniqueIdentifier) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(string name, DateTime? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter(name);

        var paramName = $"@{name}";

        this._Parameters.Add(new KdbndpParameter(paramName, TimestampDbType) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(string name, TimeSpan? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter(name);

        var paramName = $"@{name}";

        // The named TimeSpan overload binds as Interval, while the positional TimeSpan overload
        // throws NotSupportedException.
        this._Parameters.Add(new KdbndpParameter(paramName, KdbndpDbType.Interval) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(string name, DateOnly? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter(name);

        var paramName = $"@{name}";

        this._Parameters.Add(new KdbndpParameter(paramName, KdbndpDbType.Date) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(string name, TimeOnly? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter(name);

        var paramName = $"@{name}";

        this._Parameters.Add(new KdbndpParameter(paramName, KdbndpDbType.Time) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(string name, bool? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter(name);

        var paramName = $"@{name}";

        this._Parameters.Add(new KdbndpParameter(paramName, BooleanDbType) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(string name, byte? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter(name);

        var paramName = $"@{name}";

        this._Parameters.Add(new KdbndpParameter(paramName, ByteDbType) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(string name, ulong? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter(name);

        var paramName = $"@{name}";

        this._Parameters.Add(new KdbndpParameter(paramName, UInt64DbType) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(string name, uint? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter(name);

        var paramName = $"@{name}";

        this._Parameters.Add(new KdbndpParameter(paramName, UInt32DbType) { Value = value.Value, });

        return this;
    }

    /// <summary>
    /// ushort, sbyte and BigInteger have no mapping in either style and throw
    /// NotSupportedException.
    /// </summary>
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

    /// <summary>
    /// Positional untyped overload: the name-and-value constructor is used, leaving type inference
    /// to the provider.
    /// </summary>
    public IExecutor AddParameter(object? value)
    {
        if(value == null)
            this._ParamNames.Add(NULL);
        else
        {
            var paramName = this._Session.NextParaName;

            this._ParamNames.Add(paramName);

            this._Parameters.Add(new KdbndpParameter(paramName, value));
        }

        return this;
    }

    public IExecutor AddParameter(string? value)
    {
        if(value == null)
            this._ParamNames.Add(NULL);
        else
        {
            var paramName = this._Session.NextParaName;

            this._ParamNames.Add(paramName);

            this._Parameters.Add(new KdbndpParameter(paramName, KdbndpDbType.Varchar) { Value = value, });
        }

        return this;
    }

    /// <summary>
    /// Typed positional overloads share one pattern: null yields NULL in the text through
    /// AddNullParameter(), otherwise a generated name is recorded and bound with a fixed provider
    /// type. Example: AddParameter(5) then AddParameter((int?)null) on "WHERE a = {0} AND b = {1}"
    /// gives "WHERE a = " plus the generated name, then " AND b = NULL", with one bound parameter.
    /// </summary>
    public IExecutor AddParameter(int? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter();

        var paramName = this._Session.NextParaName;

        this._ParamNames.Add(paramName);

        this._Parameters.Add(new KdbndpParameter(paramName, KdbndpDbType.Integer) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(long? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter();

        var paramName = this._Session.NextParaName;

        this._ParamNames.Add(paramName);

        this._Parameters.Add(new KdbndpParameter(paramName, KdbndpDbType.Bigint) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(short? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter();

        var paramName = this._Session.NextParaName;

        this._ParamNames.Add(paramName);

        this._Parameters.Add(new KdbndpParameter(paramName, KdbndpDbType.Smallint) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(float? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter();

        var paramName = this._Session.NextParaName;

        this._ParamNames.Add(paramName);

        this._Parameters.Add(new KdbndpParameter(paramName, KdbndpDbType.Real) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(double? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter();

        var paramName = this._Session.NextParaName;

        this._ParamNames.Add(paramName);

        this._Parameters.Add(new KdbndpParameter(paramName, KdbndpDbType.Double) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(decimal? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter();

        var paramName = this._Session.NextParaName;

        this._ParamNames.Add(paramName);

        this._Parameters.Add(new KdbndpParameter(paramName, KdbndpDbType.Numeric) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(Guid? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter();

        var paramName = this._Session.NextParaName;

        this._ParamNames.Add(paramName);

        this._Parameters.Add(new KdbndpParameter(paramName, SqlDbType.UniqueIdentifier) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(DateTime? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter();

        var paramName = this._Session.NextParaName;

        this._ParamNames.Add(paramName);

        this._Parameters.Add(new KdbndpParameter(paramName, TimestampDbType) { Value = value.Value, });

        return this;
    }

    /// <summary>
    /// Unlike the named overload, positional TimeSpan is not supported.
    /// </summary>
    public IExecutor AddParameter(TimeSpan? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddParameter(DateOnly? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter();

        var paramName = this._Session.NextParaName;

        this._ParamNames.Add(paramName);

        this._Parameters.Add(new KdbndpParameter(paramName, KdbndpDbType.Date) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(TimeOnly? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter();

        var paramName = this._Session.NextParaName;

        this._ParamNames.Add(paramName);

        this._Parameters.Add(new KdbndpParameter(paramName, KdbndpDbType.Time) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(bool? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter();

        var paramName = this._Session.NextParaName;

        this._ParamNames.Add(paramName);

        this._Parameters.Add(new KdbndpParameter(paramName, BooleanDbType) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(byte? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter();

        var paramName = this._Session.NextParaName;

        this._ParamNames.Add(paramName);

        this._Parameters.Add(new KdbndpParameter(paramName, ByteDbType) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(ulong? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter();

        var paramName = this._Session.NextParaName;

        this._ParamNames.Add(paramName);

        this._Parameters.Add(new KdbndpParameter(paramName, UInt64DbType) { Value = value.Value, });

        return this;
    }

    public IExecutor AddParameter(uint? value)
    {
        if(value.HasValue == false)
            return this.AddNullParameter();

        var paramName = this._Session.NextParaName;

        this._ParamNames.Add(paramName);

        this._Parameters.Add(new KdbndpParameter(paramName, UInt32DbType) { Value = value.Value, });

        return this;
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
    /// Expands a sequence into one placeholder: each item gets its own generated name and an
    /// untyped parameter, and the names are joined with commas into a single _ParamNames entry, as
    /// an IN (...) list needs. Example: three items yield one entry made of three generated names
    /// separated by commas, and three bound parameters.
    /// </summary>
    public IExecutor AddParameter(IEnumerable? values)
    {
        var idxBld = new StringBuilder();

        // A null sequence makes foreach throw NullReferenceException; the ! only silences the
        // compiler's null warning. Null items are passed to the parameter constructor as they are,
        // not written as NULL.
        foreach(var p in values!)
        {
            // A comma goes before every item but the first. An empty sequence still adds an empty
            // entry, so its placeholder becomes empty text.
            if(idxBld.Length > 0)
                idxBld.Append(',');

            var paramName = this._Session.NextParaName;

            this._Parameters.Add(new KdbndpParameter(paramName, p));

            idxBld.Append(paramName);
        }

        // Added once, after the loop, so the whole list occupies a single placeholder index and
        // later positional calls shift by one only.
        this._ParamNames.Add(idxBld.ToString());

        return this;
    }

    /// <summary>
    /// Each execution method formats the command anew and copies _Parameters into a fresh array, so
    /// later Add calls affect only later executions. A placeholder index at or above the
    /// _ParamNames count makes string.Format throw FormatException before the session is called.
    /// </summary>
    public int Execute()
    {
        // Non-query path; returns the count reported by the session's Execute.
        return this._Session.Execute(string.Format(this._Command, this._ParamNames.ToArray()), this._Parameters.ToArray());
    }

    public void Execute(Action<DbDataReader> reading)
    {
        this._Session.Read(string.Format(this._Command, this._ParamNames.ToArray()), reading, this._Parameters.ToArray());
    }

    /// <summary>
    /// In the async methods string.Format runs before the session call, so a format error is thrown
    /// directly by this method rather than stored in the returned task.
    /// </summary>
    public Task<int> ExecuteAsync(CancellationToken token)
    {
        return this._Session.ExecuteAsync(string.Format(this._Command, this._ParamNames.ToArray()), token, this._Parameters.ToArray());
    }

    public Task ExecuteAsync(Action<DbDataReader> reading, CancellationToken token)
    {
        return this._Session.ReadAsync(string.Format(this._Command, this._ParamNames.ToArray()), reading, token, this._Parameters.ToArray());
    }

    public void ExecuteWhile(Func<DbDataReader, bool> reading)
    {
        this._Session.ReadWhile(string.Format(this._Command, this._ParamNames.ToArray()), reading, this._Parameters.ToArray());
    }

    public Task ExecuteWhileAsync(Func<DbDataReader, bool> reading, CancellationToken token)
    {
        return this._Session.ReadWhileAsync(string.Format(this._Command, this._ParamNames.ToArray()), reading, token, this._Parameters.ToArray());
    }

    public IReadOnlyCollection<T> Read<T>(Func<DbDataReader, T> reading)
    {
        return this._Session.Read(string.Format(this._Command, this._ParamNames.ToArray()), reading, this._Parameters.ToArray());
    }

    public void Read(IRowReader reader)
    {
        this._Session.Read(string.Format(this._Command, this._ParamNames.ToArray()), reader, this._Parameters.ToArray());
    }

    public void Read(params IRowReader[] readers)
    {
        // Several readers are wrapped in one CompositeRowReader so the session receives a single
        // IRowReader, as with the one-reader overload.
        this._Session.Read(string.Format(this._Command, this._ParamNames.ToArray()), new CompositeRowReader(readers), this._Parameters.ToArray());
    }

    public void Read(IDataRowHandler handler)
    {
        this._Session.Read(string.Format(this._Command, this._ParamNames.ToArray()), handler, this._Parameters.ToArray());
    }

    public Task<IReadOnlyCollection<T>> ReadAsync<T>(Func<DbDataReader, T> reading, CancellationToken token)
    {
        return this._Session.ReadAsync(string.Format(this._Command, this._ParamNames.ToArray()), reading, token, this._Parameters.ToArray());
    }

    public Task ReadAsync(IRowReader reader, CancellationToken token)
    {
        return this._Session.ReadAsync(string.Format(this._Command, this._ParamNames.ToArray()), reader, token, this._Parameters.ToArray());
    }

    public Task ReadAsync(CancellationToken token, params IRowReader[] readers)
    {
        return this._Session.ReadAsync(string.Format(this._Command, this._ParamNames.ToArray()), new CompositeRowReader(readers), token, this._Parameters.ToArray());
    }

    public Task ReadAsync(IDataRowHandler handler, CancellationToken token)
    {
        return this._Session.ReadAsync(string.Format(this._Command, this._ParamNames.ToArray()), handler, token, this._Parameters.ToArray());
    }

    /// <summary>
    /// Passes the handler and the formatted text to the session's ReadFirst, whose result is
    /// returned unchanged.
    /// </summary>
    public T? ReadFirst<T>(Func<DbDataReader, T> handler)
    {
        return this._Session.ReadFirst(string.Format(this._Command, this._ParamNames.ToArray()), handler, this._Parameters.ToArray());
    }

    public Task<T?> ReadFirstAsync<T>(Func<DbDataReader, T> handler, CancellationToken token)
    {
        return this._Session.ReadFirstAsync(string.Format(this._Command, this._ParamNames.ToArray()), handler, token, this._Parameters.ToArray());
    }

    /// <summary>
    /// The parameter array is copied now, so Add calls made while the returned iterator is in use
    /// do not reach it.
    /// </summary>
    public IRowIterator ReadRowIterator()
    {
        return this._Session.ReadRowIterator(string.Format(this._Command, this._ParamNames.ToArray()), this._Parameters.ToArray());
    }

    public Task<IRowIterator> ReadRowIteratorAsync(CancellationToken token)
    {
        return this._Session.ReadRowIteratorAsync(string.Format(this._Command, this._ParamNames.ToArray()), token, this._Parameters.ToArray());
    }

    /// <summary>
    /// Named ReadScalar here but delegates to the session's ExecuteScalar&lt;T&gt; with the same
    /// formatted text and parameters.
    /// </summary>
    public T ReadScalar<T>()
    {
        return this._Session.ExecuteScalar<T>(string.Format(this._Command, this._ParamNames.ToArray()), this._Parameters.ToArray());
    }

    public Task<T> ReadScalarAsync<T>(CancellationToken token)
    {
        return this._Session.ExecuteScalarAsync<T>(string.Format(this._Command, this._ParamNames.ToArray()), token, this._Parameters.ToArray());
    }
}
