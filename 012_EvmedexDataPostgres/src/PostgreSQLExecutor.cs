/*
 * Builds and runs one PostgreSQL command through a PostgreSQLSession, using two ways of binding
 * parameters. Positional calls such as AddParameter(value) take a name from the session's
 * NextParaName and append it to a list. Each Execute or Read call then splices that list into the
 * command with string.Format, so the first positional call fills {0}, the second {1}, and so on.
 * Named calls such as AddParameter(name, value) only bind "@name" and fill no slot, so the command
 * text must spell out @name itself. Every Add method returns this, so calls can be chained before
 * one of the execute or read methods is called.
 */
using Npgsql;
using NpgsqlDbType = NpgsqlTypes.NpgsqlDbType;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Data.Postgres;

/// <summary>
/// PostgreSQL 执行器实现
/// </summary>
internal sealed class PostgreSQLExecutor : IExecutor
{
    #region Field

    /// <summary>
    /// Literal SQL keyword written into a format slot when a positional value is null, so the slot
    /// still gets filled but no NpgsqlParameter is bound for it.
    /// </summary>
    private const string NULL = "NULL";

    /// <summary>
    /// Session that supplies positional parameter names and runs every formatted command.
    /// </summary>
    private readonly PostgreSQLSession _Session;
    /// <summary>
    /// Composite format template; its {n} slots are filled from _ParamNames, so any literal brace
    /// in the SQL must be doubled, or string.Format will throw.
    /// </summary>
    private readonly string _Command;
    /// <summary>
    /// Text for each format slot, in the order the positional Add calls were made: a generated
    /// parameter name, the NULL keyword, or a comma-joined list of names.
    /// </summary>
    private readonly List<string> _ParamNames;
    /// <summary>
    /// Every bound parameter, positional or named, all sent together with the formatted command.
    /// </summary>
    private readonly List<NpgsqlParameter> _Parameters;

    #endregion

    #region Constructor

    /// <summary>
    /// 构造函数
    /// </summary>
    public PostgreSQLExecutor(PostgreSQLSession session, string command)
    {
        _Session = session;
        _Command = command;
        _ParamNames = new List<string>();
        _Parameters = new List<NpgsqlParameter>();
    }

    #endregion

    #region IQExecutor 实现

    #region Execute

    /// <summary>
    /// 执行 SQL 命令
    /// </summary>
    public int Execute()
    {
        // Each run formats the template again, so a template with more slots than positional
        // values throws FormatException here, and extra values beyond the slots are ignored in the
        // text while their parameters are still passed.
        return _Session.Execute(string.Format(_Command, _ParamNames.ToArray()), _Parameters.ToArray());
    }

    /// <summary>
    /// 读取数据
    /// </summary>
    public void Execute(Action<DbDataReader> reading)
    {
        // The callback is handed the DbDataReader opened by the session; how rows are advanced is
        // decided inside _Session.Read.
        _Session.Read(string.Format(_Command, _ParamNames.ToArray()), reading, _Parameters.ToArray());
    }

    /// <summary>
    /// 执行 SQL 命令
    /// </summary>
    public async Task<int> ExecuteAsync(CancellationToken token)
    {
        return await _Session.ExecuteAsync(string.Format(_Command, _ParamNames.ToArray()), token, _Parameters.ToArray());
    }

    /// <summary>
    /// 读取数据
    /// </summary>
    public async Task ExecuteAsync(Action<DbDataReader> reading, CancellationToken token)
    {
        await _Session.ReadAsync(string.Format(_Command, _ParamNames.ToArray()), reading, token, _Parameters.ToArray());
    }

    /// <summary>
    /// 执行 SQL 命令
    /// </summary>
    public void ExecuteWhile(Func<DbDataReader, bool> reading)
    {
        // The callback's bool result is passed on to _Session.ReadWhile, which decides from it
        // when to stop reading.
        _Session.ReadWhile(string.Format(_Command, _ParamNames.ToArray()), reading, _Parameters.ToArray());
    }

    /// <summary>
    /// 读取数据
    /// </summary>
    public async Task ExecuteWhileAsync(Func<DbDataReader, bool> reading, CancellationToken token)
    {
        await _Session.ReadWhileAsync(string.Format(_Command, _ParamNames.ToArray()), reading, token, _Parameters.ToArray());
    }

    /// <summary>
    /// 读取数据
    /// </summary>
    public IReadOnlyCollection<T> Read<T>(Func<DbDataReader, T> reading)
    {
        // Each row is projected by the callback, and the session collects the results into the
        // returned read-only collection.
        return _Session.Read(string.Format(_Command, _ParamNames.ToArray()), reading, _Parameters.ToArray());
    }

    /// <summary>
    /// 读取数据
    /// </summary>
    public void Read(IRowReader reader)
    {
        _Session.Read(string.Format(_Command, _ParamNames.ToArray()), reader, _Parameters.ToArray());
    }

    /// <summary>
    /// 读取数据
    /// </summary>
    public void Read(params IRowReader[] readers)
    {
        // Several row readers are wrapped into a single CompositeRowReader, so the session sees
        // only one reader.
        _Session.Read(string.Format(_Command, _ParamNames.ToArray()), new CompositeRowReader(readers), _Parameters.ToArray());
    }

    /// <summary>
    /// 读取数据行
    /// </summary>
    public void Read(IDataRowHandler handler)
    {
        _Session.Read(string.Format(_Command, _ParamNames.ToArray()), handler, _Parameters.ToArray());
    }

    /// <summary>
    /// 读取数据行
    /// </summary>
    public IRowIterator ReadRowIterator()
    {
        // Returns the session's iterator over the formatted command; it is built from the
        // parameters bound up to this call.
        return _Session.ReadRowIterator(string.Format(_Command, _ParamNames.ToArray()), _Parameters.ToArray());
    }

    /// <summary>
    /// 异步读取数据
    /// </summary>
    public Task<IReadOnlyCollection<T>> ReadAsync<T>(Func<DbDataReader, T> reading, CancellationToken token)
    {
        return _Session.ReadAsync(string.Format(_Command, _ParamNames.ToArray()), reading, token, _Parameters.ToArray());
    }

    /// <summary>
    /// 异步读取数据
    /// </summary>
    public Task ReadAsync(IRowReader reader, CancellationToken token)
    {
        return _Session.ReadAsync(string.Format(_Command, _ParamNames.ToArray()), reader, token, _Parameters.ToArray());
    }

    /// <summary>
    /// 异步读取数据
    /// </summary>
    public Task ReadAsync(CancellationToken token, params IRowReader[] readers)
    {
        return _Session.ReadAsync(string.Format(_Command, _ParamNames.ToArray()), new CompositeRowReader(readers), token, _Parameters.ToArray());
    }

    /// <summary>
    /// 异步读取数据行
    /// </summary>
    public Task ReadAsync(IDataRowHandler handler, CancellationToken token)
    {
        return _Session.ReadAsync(string.Format(_Command, _ParamNames.ToArray()), handler, token, _Parameters.ToArray());
    }

    /// <summary>
    /// 异步读取数据行
    /// </summary>
    public Task<IRowIterator> ReadRowIteratorAsync(CancellationToken token)
    {
        return _Session.ReadRowIteratorAsync(string.Format(_Command, _ParamNames.ToArray()), token, _Parameters.ToArray());
    }

    /// <summary>
    /// 读取单行数据
    /// </summary>
    public T? ReadFirst<T>(Func<DbDataReader, T> handler)
    {
        // T? allows a default result; what is returned when no row exists is decided by
        // _Session.ReadFirst.
        return _Session.ReadFirst(string.Format(_Command, _ParamNames.ToArray()), handler, _Parameters.ToArray());
    }

    /// <summary>
    /// 异步读取单行数据
    /// </summary>
    public async Task<T?> ReadFirstAsync<T>(Func<DbDataReader, T> handler, CancellationToken token)
    {
        return await _Session.ReadFirstAsync(string.Format(_Command, _ParamNames.ToArray()), handler, token, _Parameters.ToArray());
    }

    /// <summary>
    /// 读取单个数据
    /// </summary>
    public T? ReadScalar<T>()
    {
        // Returns the first column of the first row through the session's ExecuteScalar.
        return _Session.ExecuteScalar<T>(string.Format(_Command, _ParamNames.ToArray()), _Parameters.ToArray());
    }

    /// <summary>
    /// 异步读取单个数据
    /// </summary>
    public async Task<T?> ReadScalarAsync<T>(CancellationToken token)
    {
        return await _Session.ExecuteScalarAsync<T>(string.Format(_Command, _ParamNames.ToArray()), token, _Parameters.ToArray());
    }

    #endregion

    #region 参数绑定

    private static string Encase(string name)
    {
        return '@' + name;
    }

    /// <summary>
    /// Maps the element type of an array parameter to an Npgsql type, which the callers OR with
    /// NpgsqlDbType.Array to form the array type.
    /// </summary>
    private static NpgsqlDbType GetNpgType<T>()
    {
        // T is compared exactly, so for an int?[] argument T is Nullable<int>, no branch matches
        // and the method throws; for an unconstrained T, int?[] with T = int is the same as int[].
        if (typeof(T) == typeof(int))
        {
            return NpgsqlDbType.Integer;
        }

        if (typeof(T) == typeof(string))
        {
            return NpgsqlDbType.Text;
        }

        if (typeof(T) == typeof(double))
        {
            return NpgsqlDbType.Double;
        }

        if (typeof(T) == typeof(float))
        {
            return NpgsqlDbType.Real;
        }

        if (typeof(T) == typeof(decimal))
        {
            return NpgsqlDbType.Numeric;
        }

        if (typeof(T) == typeof(long))
        {
            return NpgsqlDbType.Bigint;
        }

        if (typeof(T) == typeof(bool))
        {
            return NpgsqlDbType.Boolean;
        }

        // DateTime maps to timestamp (without time zone), the same type the scalar DateTime
        // overloads use.
        if (typeof(T) == typeof(DateTime))
        {
            return NpgsqlDbType.Timestamp;
        }

        if (typeof(T) == typeof(short))
        {
            return NpgsqlDbType.Smallint;
        }

        if (typeof(T) == typeof(Guid))
        {
            return NpgsqlDbType.Uuid;
        }

        // Any other element type, such as byte or TimeSpan, is rejected here and the message names
        // the type.
        throw new NotSupportedException($"未知类型：{typeof(T)}");
    }

    #endregion

    #region IExecutor 实现

    /// <summary>
    /// 命令
    /// </summary>
    public string Command => _Command;

    #region AddParameter

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="value">参数值</param>
    /// <param name="offset"></param>
    /// <param name="length"></param>
    /// <returns>命令构建器</returns>
    public IExecutor AddBlobParameter(byte[]? value, int offset, int length)
    {
        // A null blob fills its slot with the NULL keyword and binds nothing.
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            var paraName = _Session.NextParaName;
            _ParamNames.Add(paraName);
            // When the range covers the whole array, the array is passed as it is; otherwise only
            // the requested window is bound.
            if (offset == 0 && length == value.Length)
            {
                _Parameters.Add(new NpgsqlParameter(paraName, value));
            }
            else
            {
                // Copies length bytes from offset: for a 10-byte value, offset 2 and length 5 give
                // a 5-byte array holding value[2] to value[6]; an out-of-range window makes
                // Array.Copy throw.
                var range = new byte[length];
                Array.Copy(value, offset, range, 0, length);
                _Parameters.Add(new NpgsqlParameter(paraName, range));
            }
        }
        return this;
    }

    /// <summary>
    /// 添加参数
    /// </summary>
    public IExecutor AddBlobParameter(string name, byte[]? value, int offset, int length)
    {
        var paraName = Encase(name);
        if (value != null)
        {
            if (offset == 0 && length == value.Length)
            {
                _Parameters.Add(new NpgsqlParameter(paraName, value));
            }
            else
            {
                var range = new byte[length];
                Array.Copy(value, offset, range, 0, length);
                _Parameters.Add(new NpgsqlParameter(paraName, range));
            }
        }
        else
        {
            // A null blob still binds @name, but with no Value assigned, unlike
            // AddNullParameter(name), which sets DBNull.Value.
            _Parameters.Add(new NpgsqlParameter { ParameterName = paraName });
        }
        return this;
    }

    /// <summary>
    /// 添加参数
    /// </summary>
    public IExecutor AddJsonParameter<T>(string name, T? value)
    {
        var paraName = Encase(name);
        if (value != null)
        {
            // The value is given to Npgsql as jsonb, and Npgsql does the serializing; T itself is
            // not checked here.
            _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Jsonb) { Value = value });
        }
        else
        {
            _Parameters.Add(new NpgsqlParameter { ParameterName = paraName });
        }
        return this;
    }

    /// <summary>
    /// 添加参数
    /// </summary>
    public IExecutor AddJsonParameter<T>(T? value)
    {
        // As with the other positional overloads, null becomes the NULL keyword rather than a
        // typed jsonb parameter.
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            var paraName = _Session.NextParaName;
            _ParamNames.Add(paraName);
            _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Jsonb) { Value = value });
        }
        return this;
    }

    /// <summary>
    /// 添加参数
    /// </summary>
    public IExecutor AddArrayParameter<T>(string name, T?[]? value)
    {
        var paraName = Encase(name);
        if (value != null)
        {
            // The value is bound as a PostgreSQL array of GetNpgType<T>(): a string[] becomes
            // Array|Text, i.e. text[]; GetNpgType throws before anything is added for an unmapped
            // T.
            _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Array | GetNpgType<T>()) { Value = value });
        }
        else
        {
            _Parameters.Add(new NpgsqlParameter { ParameterName = paraName });
        }
        return this;
    }

    /// <summary>
    /// 添加参数
    /// </summary>
    public IExecutor AddArrayParameter<T>(T?[]? value)
    {
        // Unlike the other positional overloads there is no null check, so a null array still
        // takes a generated name and fills its slot with it.
        var paraName = _Session.NextParaName;
        _ParamNames.Add(paraName);
        _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Array | GetNpgType<T>()) { Value = value });
        return this;
    }

    /// <summary>
    /// 添加 NULL 参数
    /// </summary>
    public IExecutor AddNullParameter()
    {
        // Fills the next slot with the NULL keyword, keeping later positional values on the right
        // slot numbers.
        _ParamNames.Add(NULL);
        return this;
    }

    /// <summary>
    /// 添加 NULL 参数
    /// </summary>
    public IExecutor AddNullParameter(string name)
    {
        var paraName = Encase(name);
        // Binds @name explicitly to DBNull.Value, which Npgsql sends as SQL NULL; the scalar named
        // overloads below all route their null case here.
        _Parameters.Add(new NpgsqlParameter { ParameterName = paraName, Value = DBNull.Value });

        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="name">参数名字</param>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(string name, object? value)
    {
        // Null goes through AddNullParameter; any other value gets no NpgsqlDbType, so Npgsql
        // infers the type from the runtime CLR type.
        if (value == null)
        {
            return AddNullParameter(name);
        }

        var paraName = Encase(name);
        var parameter = new NpgsqlParameter { ParameterName = paraName };
        if (value != null)
        {
            parameter.Value = value;
        }
        _Parameters.Add(parameter);
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="name">参数名字</param>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(string name, string? value)
    {
        var paraName = Encase(name);
        // Bound as varchar; a null string is passed as the Value without going through
        // AddNullParameter.
        _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Varchar) { Value = value });
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="name">参数名字</param>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(string name, int? value)
    {
        if (!value.HasValue)
        {
            return AddNullParameter(name);
        }

        var paraName = Encase(name);
        _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Integer) { Value = value.Value });
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="name">参数名字</param>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(string name, long? value)
    {
        if (!value.HasValue)
        {
            return AddNullParameter(name);
        }

        var paraName = Encase(name);
        _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Bigint) { Value = value.Value });
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="name">参数名字</param>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(string name, short? value)
    {
        if (!value.HasValue)
        {
            return AddNullParameter(name);
        }

        var paraName = Encase(name);
        _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Smallint) { Value = value.Value });
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="name">参数名字</param>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(string name, double? value)
    {
        if (!value.HasValue)
        {
            return AddNullParameter(name);
        }

        var paraName = Encase(name);
        _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Double) { Value = value.Value });
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="name">参数名字</param>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(string name, float? value)
    {
        if (!value.HasValue)
        {
            return AddNullParameter(name);
        }

        var paraName = Encase(name);
        _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Real) { Value = value.Value });
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="name">参数名字</param>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(string name, decimal? value)
    {
        if (!value.HasValue)
        {
            return AddNullParameter(name);
        }

        var paraName = Encase(name);
        _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Numeric) { Value = value.Value });
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="name">参数名字</param>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(string name, Guid? value)
    {
        if (!value.HasValue)
        {
            return AddNullParameter(name);
        }

        var paraName = Encase(name);
        _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Uuid) { Value = value.Value });
        return this;
    }

    /// <summary>
    /// 添加一个日期
    /// </summary>
    public IExecutor AddParameter(string name, DateTime? value)
    {
        if (!value.HasValue)
        {
            return AddNullParameter(name);
        }

        var paraName = Encase(name);
        // DateTime is sent as timestamp without time zone.
        _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Timestamp) { Value = value.Value });
        return this;
    }

    /// <summary>
    /// 添加一个日期
    /// </summary>
    public IExecutor AddParameter(string name, TimeSpan? value)
    {
        if (!value.HasValue)
        {
            return AddNullParameter(name);
        }

        var paraName = Encase(name);
        // TimeSpan is sent as a PostgreSQL interval.
        _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Interval) { Value = value.Value });
        return this;
    }

    /// <summary>
    /// 添加一个日期
    /// </summary>
    public IExecutor AddParameter(string name, DateOnly? value)
    {
        if (!value.HasValue)
        {
            return AddNullParameter(name);
        }

        var paraName = Encase(name);
        _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Date) { Value = value.Value });
        return this;
    }

    /// <summary>
    /// 添加一个时间
    /// </summary>
    public IExecutor AddParameter(string name, TimeOnly? value)
    {
        if (!value.HasValue)
        {
            return AddNullParameter(name);
        }

        var paraName = Encase(name);
        _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Time) { Value = value.Value });
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="name">参数名字</param>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(string name, bool? value)
    {
        if (!value.HasValue)
        {
            return AddNullParameter(name);
        }

        var paraName = Encase(name);
        _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Boolean) { Value = value.Value });
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="name">参数名字</param>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(string name, byte? value)
    {
        // The named byte overload throws NotSupportedException, although the positional byte
        // overload below widens to smallint.
        throw new NotSupportedException();
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="name">参数名字</param>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(string name, ulong? value)
    {
        // Unsigned 64-bit values are not accepted by the named overload.
        throw new NotSupportedException();
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="name">参数名字</param>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(string name, uint? value)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="name">参数名字</param>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(string name, ushort? value)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="name">参数名字</param>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(string name, sbyte? value)
    {
        if (!value.HasValue)
        {
            return AddNullParameter(name);
        }

        // sbyte widens to short without loss, so -5 is bound as smallint -5 through the short
        // overload.
        return AddParameter(name, (short?)value.Value);
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="name">参数名字</param>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(string name, BigInteger? value)
    {
        // BigInteger is not accepted by the named overload.
        throw new NotSupportedException();
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(object? value)
    {
        // The untyped positional overload lets Npgsql infer the type from the value; null takes
        // the NULL keyword instead.
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            var paraName = _Session.NextParaName;
            _ParamNames.Add(paraName);
            _Parameters.Add(new NpgsqlParameter(paraName, value));
        }
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(string? value)
    {
        if (value == null)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            var paraName = _Session.NextParaName;
            _ParamNames.Add(paraName);
            // Positional strings are bound as varchar, matching the named string overload.
            _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Varchar) { Value = value });
        }
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(int? value)
    {
        // Each typed positional overload follows the same pattern: null fills the slot with NULL,
        // and any other value takes the session's next name and a fixed NpgsqlDbType.
        if (!value.HasValue)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            var paraName = _Session.NextParaName;
            _ParamNames.Add(paraName);
            _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Integer) { Value = value.Value });
        }
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(long? value)
    {
        if (!value.HasValue)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            var paraName = _Session.NextParaName;
            _ParamNames.Add(paraName);
            _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Bigint) { Value = value.Value });
        }
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(short? value)
    {
        if (!value.HasValue)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            var paraName = _Session.NextParaName;
            _ParamNames.Add(paraName);
            _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Smallint) { Value = value.Value });
        }
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(double? value)
    {
        if (!value.HasValue)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            var paraName = _Session.NextParaName;
            _ParamNames.Add(paraName);
            _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Double) { Value = value.Value });
        }
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(float? value)
    {
        if (!value.HasValue)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            var paraName = _Session.NextParaName;
            _ParamNames.Add(paraName);
            _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Real) { Value = value.Value });
        }
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(decimal? value)
    {
        if (!value.HasValue)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            var paraName = _Session.NextParaName;
            _ParamNames.Add(paraName);
            _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Numeric) { Value = value.Value });
        }
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(Guid? value)
    {
        if (!value.HasValue)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            var paraName = _Session.NextParaName;
            _ParamNames.Add(paraName);
            _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Uuid) { Value = value.Value });
        }
        return this;
    }

    /// <summary>
    /// 添加一个日期
    /// </summary>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(DateTime? value)
    {
        if (!value.HasValue)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            var paraName = _Session.NextParaName;
            _ParamNames.Add(paraName);
            _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Timestamp) { Value = value.Value });
        }
        return this;
    }

    /// <summary>
    /// 添加一个日期
    /// </summary>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(TimeSpan? value)
    {
        if (!value.HasValue)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            var paraName = _Session.NextParaName;
            _ParamNames.Add(paraName);
            _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Interval) { Value = value.Value });
        }
        return this;
    }

    /// <summary>
    /// 添加一个日期
    /// </summary>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(DateOnly? value)
    {
        if (!value.HasValue)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            var paraName = _Session.NextParaName;
            _ParamNames.Add(paraName);
            _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Date) { Value = value.Value });
        }
        return this;
    }

    /// <summary>
    /// 添加一个时间
    /// </summary>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(TimeOnly? value)
    {
        if (!value.HasValue)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            var paraName = _Session.NextParaName;
            _ParamNames.Add(paraName);
            _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Time) { Value = value.Value });
        }
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(bool? value)
    {
        if (!value.HasValue)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            var paraName = _Session.NextParaName;
            _ParamNames.Add(paraName);
            _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Boolean) { Value = value.Value });
        }
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(byte? value)
    {
        if (!value.HasValue)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            var paraName = _Session.NextParaName; ;
            _ParamNames.Add(paraName);
            // byte is widened to short and bound as smallint, so 200 is sent as smallint 200.
            _Parameters.Add(new NpgsqlParameter(paraName, NpgsqlDbType.Smallint) { Value = (short)value.Value });
        }
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(ulong? value)
    {
        // Unsigned 64-bit values are not accepted by the positional overload either.
        throw new NotSupportedException();
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(uint? value)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(ushort? value)
    {
        throw new NotSupportedException();
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(sbyte? value)
    {
        if (!value.HasValue)
        {
            _ParamNames.Add(NULL);
        }
        else
        {
            // Delegates to the short overload, which itself adds the name and parameter, so the
            // result is returned at once.
            return AddParameter((short?)value.Value);
        }
        return this;
    }

    /// <summary>
    /// 添加一个参数
    /// </summary>
    /// <param name="value">参数值</param>
    /// <returns>命令构建器</returns>
    public IExecutor AddParameter(BigInteger? value)
    {
        // BigInteger is not accepted by the positional overload.
        throw new NotSupportedException();
    }

    /// <summary>
    /// 添加一个列表参数
    /// </summary>
    public IExecutor AddParameter(IEnumerable values)
    {
        // Expands a sequence into one comma-separated slot, suited to an IN (...) list; three
        // elements give three generated names joined by commas, each bound to its own untyped
        // parameter.
        var builder = new StringBuilder();
        foreach (var value in values)
        {
            // The comma goes before every element except the first, so there is no trailing
            // separator.
            if (builder.Length > 0)
            {
                builder.Append(',');
            }
            var paraName = _Session.NextParaName;
            _Parameters.Add(new NpgsqlParameter(paraName, value));
            builder.Append(paraName);
        }
        // The whole list takes one slot; an empty sequence fills it with an empty string, so the
        // SQL text then holds nothing between the parentheses.
        _ParamNames.Add(builder.ToString());

        return this;
    }

    #endregion

    #endregion

    #endregion
}
