/*
 * Builds one MySQL command against a session by collecting its parameters first, then hands the
 * finished text and parameter array to the session's execute, read, first-row or scalar call. The
 * command text is a composite format string. Each unnamed Add call appends one entry that fills
 * {0}, {1} and so on, in call order. Named Add calls only add an @-prefixed parameter, which the
 * text must reference itself. The text is formatted again on every run, so every Add call must
 * come before the first execute or read that should see it.
 */
namespace Evmedex.Data.MySQL;

using MySql.Data.MySqlClient;

using System;
using System.Collections;
using System.Data.Common;
using System.Numerics;
using System.Text;

/// <summary>
/// A fluent builder: every Add method returns this so calls can be chained. Neither list is ever
/// cleared, so running the same instance twice reuses every parameter added so far.
/// </summary>
internal sealed class MySQLExecutor(MySQLSession session, string command)
    : IExecutor
{
    /// <summary>
    /// This text goes straight into the command in place of a positional value that is null. SQL
    /// then receives the keyword NULL, and no parameter object is created for that slot.
    /// </summary>
    private const string NULL = "NULL";

    private readonly MySQLSession _Session = session;
    private readonly string _Command = command;
    /// <summary>
    /// Holds one entry per positional Add call, in call order, and entry i replaces {i} in the
    /// command. An entry is a parameter name, NULL, or a comma-joined list of names.
    /// </summary>
    private readonly List<string> _ParamNames = [];
    /// <summary>
    /// Holds all parameter objects, positional and named, which are passed to the session on each
    /// run. Their order is unrelated to the placeholder order.
    /// </summary>
    private readonly List<MySqlParameter> _Parameters = [];

    #region ExecuteXYZ
    /// <summary>
    /// Every execute and read method works the same way: it formats the positional entries into the
    /// text and passes the result to the matching session call. For example, "a = {0} AND b = {1}"
    /// after AddParameter(5) and AddParameter((int?)null) becomes "a = &lt;session name&gt; AND b =
    /// NULL" with one parameter. string.Format throws FormatException if the text has more
    /// placeholders than entries or stray braces, and it ignores extra entries.
    /// </summary>
    public int Execute()
    {
        return _Session.Execute(string.Format(_Command, [.. _ParamNames]), [.. _Parameters]);
    }
    public void Execute(Action<DbDataReader> reading)
    {
        _Session.Read(string.Format(_Command, [.. _ParamNames]), reading, [.. _Parameters]);
    }
    public Task<int> ExecuteAsync(CancellationToken token)
    {
        return _Session.ExecuteAsync(string.Format(_Command, [.. _ParamNames]), token, [.. _Parameters]);
    }
    public Task ExecuteAsync(Action<DbDataReader> reading, CancellationToken token)
    {
        return _Session.ReadAsync(string.Format(_Command, [.. _ParamNames]), reading, token, [.. _Parameters]);
    }
    public void ExecuteWhile(Func<DbDataReader, bool> reading)
    {
        _Session.ReadWhile(string.Format(_Command, [.. _ParamNames]), reading, [.. _Parameters]);
    }
    public Task ExecuteWhileAsync(Func<DbDataReader, bool> reading, CancellationToken token)
    {
        return _Session.ReadWhileAsync(string.Format(_Command, [.. _ParamNames]), reading, token, [.. _Parameters]);
    }
    #endregion

    #region ReadXYZ
    public IReadOnlyCollection<T> Read<T>(Func<DbDataReader, T> reading)
    {
        return _Session.Read(string.Format(_Command, [.. _ParamNames]), reading, [.. _Parameters]);
    }
    public void Read(IRowReader reader)
    {
        _Session.Read(string.Format(_Command, [.. _ParamNames]), reader, [.. _Parameters]);
    }
    /// <summary>
    /// Wraps all the readers in one CompositeRowReader and passes it to the session as a single
    /// reader.
    /// </summary>
    public void Read(params IRowReader[] readers)
    {
        _Session.Read(string.Format(_Command, [.. _ParamNames]), new CompositeRowReader(readers), [.. _Parameters]);
    }
    public void Read(IDataRowHandler handler)
    {
        _Session.Read(string.Format(_Command, [.. _ParamNames]), handler, [.. _Parameters]);
    }
    public IRowIterator ReadRowIterator()
    {
        return _Session.ReadRowIterator(string.Format(_Command, [.. _ParamNames]), [.. _Parameters]);
    }
    public Task<IReadOnlyCollection<T>> ReadAsync<T>(Func<DbDataReader, T> reading, CancellationToken token)
    {
        return _Session.ReadAsync(string.Format(_Command, [.. _ParamNames]), reading, token, [.. _Parameters]);
    }
    public Task ReadAsync(IRowReader reader, CancellationToken token)
    {
        return _Session.ReadAsync(string.Format(_Command, [.. _ParamNames]), reader, token, [.. _Parameters]);
    }
    public Task ReadAsync(CancellationToken token, params IRowReader[] readers)
    {
        return _Session.ReadAsync(string.Format(_Command, [.. _ParamNames]), new CompositeRowReader(readers), token, [.. _Parameters]);
    }
    public Task ReadAsync(IDataRowHandler handler, CancellationToken token)
    {
        return _Session.ReadAsync(string.Format(_Command, [.. _ParamNames]), handler, token, [.. _Parameters]);
    }
    public Task<IRowIterator> ReadRowIteratorAsync(CancellationToken token)
    {
        return _Session.ReadRowIteratorAsync(string.Format(_Command, [.. _ParamNames]), token, [.. _Parameters]);
    }
    #endregion

    #region ReadFirstXYZ
    public T ReadFirst<T>(Func<DbDataReader, T> handler)
    {
        return _Session.ReadFirst(string.Format(_Command, [.. _ParamNames]), handler, [.. _Parameters]);
    }
    public Task<T> ReadFirstAsync<T>(Func<DbDataReader, T> handler, CancellationToken token)
    {
        return _Session.ReadFirstAsync(string.Format(_Command, [.. _ParamNames]), handler, token, [.. _Parameters]);
    }
    #endregion

    #region ReadScalarXYZ
    /// <summary>
    /// Delegates to the session's ExecuteScalar with T as the requested type, so any conversion of
    /// the result happens there.
    /// </summary>
    public T ReadScalar<T>()
    {
        return _Session.ExecuteScalar<T>(string.Format(_Command, [.. _ParamNames]), [.. _Parameters]);
    }
    public Task<T> ReadScalarAsync<T>(CancellationToken token)
    {
        return _Session.ExecuteScalarAsync<T>(string.Format(_Command, [.. _ParamNames]), token, [.. _Parameters]);
    }
    #endregion

    /// <summary>
    /// Returns the raw text with its {n} placeholders still unformatted.
    /// </summary>
    public string Command => _Command;

    #region AddParameterXYZ

    /// <summary>
    /// Both array overloads throw NotSupportedException before touching either list.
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
    /// A null array fills the next slot with NULL and ignores offset and length. Otherwise the
    /// session's next name both fills the slot and names the parameter. The array is passed as is
    /// only when the range covers all of it, that is offset 0 and length equal to value.Length.
    /// </summary>
    public IExecutor AddBlobParameter(byte[] value, int offset, int length)
    {
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            string name = _Session.NextParaName;
            _ParamNames.Add(name);
            if (offset == 0 && length == value.Length)
            {
                _Parameters.Add(new MySqlParameter(name, value));
            }
            else
            {
                // Copies value[offset..offset+length). For example, offset 2 and length 3 on a
                // 10-byte array take bytes 2, 3 and 4. Array.Copy throws if the range runs past
                // the end, and a negative length throws at allocation.
                byte[] temp = new byte[length];
                Array.Copy(value, offset, temp, 0, length);
                _Parameters.Add(new MySqlParameter(name, temp));
            }
        }
        return this;
    }
    public IExecutor AddBlobParameter(string name, byte[] value, int offset, int length)
    {
        name = $"@{name}";
        MySqlParameter p = new()
        {
            ParameterName = name
        };
        if(value != null)
        {
            if (offset == 0 && length == value.Length)
            {
                p.Value = value;
            }
            else
            {
                byte[] temp = new byte[length];
                Array.Copy(value, offset, temp, 0, length);
                p.Value = temp;
            }
        }

        _Parameters.Add(p);
        return this;
    }

    public IExecutor AddJsonParameter<T>(string name, T value) => throw new NotSupportedException();

    public IExecutor AddJsonParameter<T>(T value) => throw new NotSupportedException();

    /// <summary>
    /// Fills the next slot with NULL without creating any parameter.
    /// </summary>
    public IExecutor AddNullParameter()
    {
        _ParamNames.Add(NULL);
        return this;
    }
    /// <summary>
    /// Adds an @-prefixed parameter whose Value is never set, and consumes no placeholder slot.
    /// </summary>
    public IExecutor AddNullParameter(string name)
    {
        name = $"@{name}";
        _Parameters.Add(new MySqlParameter { ParameterName = name });
        return this;
    }
    /// <summary>
    /// No MySqlDbType is set here, unlike the typed overloads below. A null value leaves Value
    /// unset, the same as AddNullParameter(string).
    /// </summary>
    public IExecutor AddParameter(string name, object? value)
    {
        name = $"@{name}";
        MySqlParameter p = new()
        {
            ParameterName = name
        };
        if(value != null)
        {
            p.Value = value;
        }
        _Parameters.Add(p);
        return this;
    }

    /// <summary>
    /// The typed named overloads set MySqlDbType explicitly and always assign the nullable as
    /// Value. A null argument therefore yields a typed parameter with a null Value rather than an
    /// unset one.
    /// </summary>
    public IExecutor AddParameter(string name, string? value)
    {
        name = $"@{name}";
        _Parameters.Add(new MySqlParameter(name, MySqlDbType.VarChar) { Value = value });
        return this;
    }

    public IExecutor AddParameter(string name, int? value)
    {
        name = $"@{name}";
        _Parameters.Add(new MySqlParameter(name, MySqlDbType.Int32) { Value = value });
        return this;
    }

    public IExecutor AddParameter(string name, long? value)
    {
        name = $"@{name}";
        _Parameters.Add(new MySqlParameter(name, MySqlDbType.Int64) { Value = value });
        return this;
    }

    public IExecutor AddParameter(string name, short? value)
    {
        name = $"@{name}";
        _Parameters.Add(new MySqlParameter(name, MySqlDbType.Int16) { Value = value });
        return this;
    }

    public IExecutor AddParameter(string name, double? value)
    {
        name = $"@{name}";
        _Parameters.Add(new MySqlParameter(name, MySqlDbType.Double) { Value = value });
        return this;
    }

    public IExecutor AddParameter(string name, float? value)
    {
        name = $"@{name}";
        _Parameters.Add(new MySqlParameter(name, MySqlDbType.Float) { Value = value });
        return this;
    }

    public IExecutor AddParameter(string name, decimal? value)
    {
        name = $"@{name}";
        _Parameters.Add(new MySqlParameter(name, MySqlDbType.Decimal) { Value = value });
        return this;
    }

    public IExecutor AddParameter(string name, DateTime? value)
    {
        name = $"@{name}";
        _Parameters.Add(new MySqlParameter(name, MySqlDbType.DateTime) { Value = value });
        return this;
    }

    public IExecutor AddParameter(string name, TimeSpan? value)
    {
        throw new NotSupportedException();
    }

    public IExecutor AddParameter(string name, DateOnly? value)
    {
        name = $"@{name}";
        _Parameters.Add(new MySqlParameter(name, MySqlDbType.Date) { Value = value });
        return this;
    }

    public IExecutor AddParameter(string name, TimeOnly? value)
    {
        name = $"@{name}";
        _Parameters.Add(new MySqlParameter(name, MySqlDbType.Time) { Value = value });
        return this;
    }

    public IExecutor AddParameter(string name, bool? value)
    {
        name = $"@{name}";
        _Parameters.Add(new MySqlParameter(name, MySqlDbType.Bit) { Value = value });
        return this;
    }

    public IExecutor AddParameter(string name, byte? value)
    {
        name = $"@{name}";
        _Parameters.Add(new MySqlParameter(name, MySqlDbType.UByte) { Value = value });
        return this;
    }

    public IExecutor AddParameter(string name, Guid? value)
    {
        name = $"@{name}";
        _Parameters.Add(new MySqlParameter(name, MySqlDbType.Guid) { Value = value });
        return this;
    }

    public IExecutor AddParameter(string name, ulong? value)
    {
        name = $"@{name}";
        _Parameters.Add(new MySqlParameter(name, MySqlDbType.UInt64) { Value = value });
        return this;
    }

    public IExecutor AddParameter(string name, uint? value)
    {
        name = $"@{name}";
        _Parameters.Add(new MySqlParameter(name, MySqlDbType.UInt32) { Value = value });
        return this;
    }

    public IExecutor AddParameter(string name, ushort? value)
    {
        name = $"@{name}";
        _Parameters.Add(new MySqlParameter(name, MySqlDbType.UInt16) { Value = value });
        return this;
    }

    /// <summary>
    /// Signed sbyte maps to MySqlDbType.Byte, while byte above maps to UByte; keep these pairings
    /// when adding types.
    /// </summary>
    public IExecutor AddParameter(string name, sbyte? value)
    {
        name = $"@{name}";
        _Parameters.Add(new MySqlParameter(name, MySqlDbType.Byte) { Value = value });
        return this;
    }

    public IExecutor AddParameter(string name, BigInteger? value)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// In this and the typed positional overloads, null fills the slot with NULL and adds no
    /// parameter. Otherwise a single session name is both the slot text and the parameter name, so
    /// the text and the parameter list stay in step.
    /// </summary>
    public IExecutor AddParameter(object? value)
    {
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            // NextParaName is read only for non-null values, so a null takes no name from the
            // session.
            string name = _Session.NextParaName;
            _ParamNames.Add(name);
            _Parameters.Add(new MySqlParameter(name, value));
        }
        return this;
    }
    /// <summary>
    /// C# overload resolution picks this over the object overload for a string argument. A null
    /// string becomes the NULL text, not a VarChar parameter.
    /// </summary>
    public IExecutor AddParameter(string value)
    {
        if(value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            string name = _Session.NextParaName;
            _ParamNames.Add(name);
            _Parameters.Add(new MySqlParameter(name, MySqlDbType.VarChar) { Value = value });
        }

        return this;
    }
    /// <summary>
    /// The typed positional overloads use the same MySqlDbType per type as the named ones. The
    /// difference is that null becomes NULL in the text rather than a typed null parameter.
    /// </summary>
    public IExecutor AddParameter(int? value)
    {
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            string name = _Session.NextParaName;
            _ParamNames.Add(name);
            _Parameters.Add(new MySqlParameter(name, MySqlDbType.Int32) { Value = value });
        }

        return this;
    }
    public IExecutor AddParameter(long? value)
    {
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            string name = _Session.NextParaName;
            _ParamNames.Add(name);
            _Parameters.Add(new MySqlParameter(name, MySqlDbType.Int64) { Value = value });
        }

        return this;
    }
    public IExecutor AddParameter(short? value)
    {
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            string name = _Session.NextParaName;
            _ParamNames.Add(name);
            _Parameters.Add(new MySqlParameter(name, MySqlDbType.Int16) { Value = value });
        }

        return this;
    }
    public IExecutor AddParameter(double? value)
    {
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            string name = _Session.NextParaName;
            _ParamNames.Add(name);
            _Parameters.Add(new MySqlParameter(name, MySqlDbType.Double) { Value = value });
        }

        return this;
    }
    public IExecutor AddParameter(float? value)
    {
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            string name = _Session.NextParaName;
            _ParamNames.Add(name);
            _Parameters.Add(new MySqlParameter(name, MySqlDbType.Float) { Value = value });
        }

        return this;
    }
    public IExecutor AddParameter(decimal? value)
    {
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            string name = _Session.NextParaName;
            _ParamNames.Add(name);
            _Parameters.Add(new MySqlParameter(name, MySqlDbType.Decimal) { Value = value });
        }

        return this;
    }
    public IExecutor AddParameter(DateTime? value)
    {
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            string name = _Session.NextParaName;
            _ParamNames.Add(name);
            _Parameters.Add(new MySqlParameter(name, MySqlDbType.DateTime) { Value = value });
        }

        return this;
    }
    public IExecutor AddParameter(TimeSpan? value)
    {
        throw new NotSupportedException();
    }
    public IExecutor AddParameter(DateOnly? value)
    {
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            string name = _Session.NextParaName;
            _ParamNames.Add(name);
            _Parameters.Add(new MySqlParameter(name, MySqlDbType.Date) { Value = value });
        }
        return this;
    }
    public IExecutor AddParameter(TimeOnly? value)
    {
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            string name = _Session.NextParaName;
            _ParamNames.Add(name);
            _Parameters.Add(new MySqlParameter(name, MySqlDbType.Time) { Value = value });
        }
        return this;
    }
    public IExecutor AddParameter(bool? value)
    {
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            string name = _Session.NextParaName;
            _ParamNames.Add(name);
            _Parameters.Add(new MySqlParameter(name, MySqlDbType.Bit) { Value = value });
        }

        return this;
    }
    public IExecutor AddParameter(byte? value)
    {
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            string name = _Session.NextParaName;
            _ParamNames.Add(name);
            _Parameters.Add(new MySqlParameter(name, MySqlDbType.UByte) { Value = value });
        }

        return this;
    }
    public IExecutor AddParameter(Guid? value)
    {
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            string name = _Session.NextParaName;
            _ParamNames.Add(name);
            _Parameters.Add(new MySqlParameter(name, MySqlDbType.Guid) { Value = value });
        }
        return this;
    }
    public IExecutor AddParameter(ulong? value)
    {
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            string name = _Session.NextParaName;
            _ParamNames.Add(name);
            _Parameters.Add(new MySqlParameter(name, MySqlDbType.UInt64) { Value = value });
        }
        return this;
    }
    public IExecutor AddParameter(uint? value)
    {
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            string name = _Session.NextParaName;
            _ParamNames.Add(name);
            _Parameters.Add(new MySqlParameter(name, MySqlDbType.UInt32) { Value = value });
        }
        return this;
    }
    public IExecutor AddParameter(ushort? value)
    {
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            string name = _Session.NextParaName;
            _ParamNames.Add(name);
            _Parameters.Add(new MySqlParameter(name, MySqlDbType.UInt16) { Value = value });
        }
        return this;
    }
    public IExecutor AddParameter(sbyte? value)
    {
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            string name = _Session.NextParaName;
            _ParamNames.Add(name);
            _Parameters.Add(new MySqlParameter(name, MySqlDbType.Byte) { Value = value });
        }
        return this;
    }
    public IExecutor AddParameter(BigInteger? value)
    {
        throw new NotSupportedException();
    }
    /// <summary>
    /// Expands a sequence into one slot that holds a comma-joined list of new parameter names, for
    /// text such as IN ({0}). For example, three values give three names joined by commas in one
    /// entry, plus three parameters. Any array, byte[] included, binds here rather than to the
    /// object overload, one parameter per element.
    /// </summary>
    public IExecutor AddParameter(IEnumerable values)
    {
        StringBuilder sb = new();
        foreach (object? value in values)
        {
            // Writes the comma before every element except the first, so the list has no trailing
            // separator.
            if (sb.Length > 0)
            {
                sb.Append(',');
            }

            string name = _Session.NextParaName;
            // A null element still gets its own parameter with a null value; it does not become
            // the NULL text.
            _Parameters.Add(new MySqlParameter(name, value));
            sb.Append(name);
        }
        // Added once after the loop so the whole list fills a single slot. An empty sequence fills
        // it with an empty string.
        _ParamNames.Add(sb.ToString());
        return this;
    }
    #endregion
}
