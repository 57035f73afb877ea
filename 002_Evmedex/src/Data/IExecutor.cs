/*
 * Defines a fluent SQL command executor. Each AddParameter-family call returns the executor, so
 * parameters can be chained before one of the execute or read calls runs the command. Parameters
 * come as named overloads and as positional overloads without a name. Results are consumed through
 * a DbDataReader callback, a typed projection, IRowReader or IDataRowHandler callbacks, a scalar,
 * a first value or a disposable row iterator. Each of these has a Task-returning counterpart that
 * takes a CancellationToken.
 */
using Evmedex.Data.Modelling;
using System.Collections;
using System.Data.Common;
using System.Numerics;

namespace Evmedex.Data;

/// <summary>
/// SQL 指令执行器
/// </summary>
public interface IExecutor
{
    /// <summary>
    /// 查询指令
    /// </summary>
    string Command { get; }

    #region AddParameter 追加指令参数

    /// <summary>
    /// Named overloads take the parameter name first; the nullable value types let callers pass
    /// null straight to a typed overload.
    /// </summary>
    IExecutor AddNullParameter(string name);
    IExecutor AddParameter(string name, object value);
    IExecutor AddParameter(string name, string value);
    IExecutor AddParameter(string name, int? value);
    IExecutor AddParameter(string name, float? value);
    IExecutor AddParameter(string name, long? value);
    IExecutor AddParameter(string name, short? value);
    IExecutor AddParameter(string name, double? value);
    IExecutor AddParameter(string name, decimal? value);
    IExecutor AddParameter(string name, Guid? value);
    IExecutor AddParameter(string name, DateTime? value);
    IExecutor AddParameter(string name, TimeSpan? value);
    IExecutor AddParameter(string name, DateOnly? value);
    IExecutor AddParameter(string name, TimeOnly? value);
    IExecutor AddParameter(string name, bool? value);
    IExecutor AddParameter(string name, byte? value);
    IExecutor AddParameter(string name, ulong? value);
    IExecutor AddParameter(string name, uint? value);
    IExecutor AddParameter(string name, ushort? value);
    IExecutor AddParameter(string name, sbyte? value);
    IExecutor AddParameter(string name, BigInteger? value);
    /// <summary>
    /// Takes a slice of the array given by offset and length rather than the whole array.
    /// </summary>
    IExecutor AddBlobParameter(string name, byte[] value, int offset, int length);
    IExecutor AddJsonParameter<T>(string name, T value); // Object Should't Be Null
    IExecutor AddArrayParameter<T>(string name, T[] value);

    /// <summary>
    /// Positional overloads mirror the named ones without a name; only this group also has an
    /// IEnumerable overload.
    /// </summary>
    IExecutor AddNullParameter();
    IExecutor AddParameter(object value);
    IExecutor AddParameter(string value);
    IExecutor AddParameter(int? value);
    IExecutor AddParameter(long? value);
    IExecutor AddParameter(short? value);
    IExecutor AddParameter(float? value);
    IExecutor AddParameter(double? value);
    IExecutor AddParameter(decimal? value);
    IExecutor AddParameter(Guid? value);
    IExecutor AddParameter(DateTime? value);
    IExecutor AddParameter(TimeSpan? value);
    IExecutor AddParameter(DateOnly? value);
    IExecutor AddParameter(TimeOnly? value);
    IExecutor AddParameter(bool? value);
    IExecutor AddParameter(byte? value);
    IExecutor AddParameter(ulong? value);
    IExecutor AddParameter(uint? value);
    IExecutor AddParameter(ushort? value);
    IExecutor AddParameter(sbyte? value);
    IExecutor AddParameter(BigInteger? value);
    IExecutor AddParameter(IEnumerable values);
    IExecutor AddBlobParameter(byte[] value, int offset, int length);
    IExecutor AddJsonParameter<T>(T value); // Object Should't Be Null
    IExecutor AddArrayParameter<T>(T[] value);

    #endregion AddParameter 追加指令参数

    /// <summary>
    /// Execute returns an int, and ReadScalar returns a nullable T; neither takes a row callback.
    /// </summary>
    int Execute();

    Task<int> ExecuteAsync(CancellationToken token);

    T? ReadScalar<T>();

    Task<T?> ReadScalarAsync<T>(CancellationToken token);

    void Execute(Action<DbDataReader> reading);

    Task ExecuteAsync(Action<DbDataReader> reading, CancellationToken token);

    /// <summary>
    /// Gathers the values returned by the projection callback into a read-only collection.
    /// </summary>
    IReadOnlyCollection<T> Read<T>(Func<DbDataReader, T> reading);

    Task<IReadOnlyCollection<T>> ReadAsync<T>(Func<DbDataReader, T> reading, CancellationToken token);

    void Read(IRowReader reader);

    Task ReadAsync(IRowReader reader, CancellationToken token);

    void Read(params IRowReader[] readers);

    /// <summary>
    /// The token comes first here because a params array must be the last parameter.
    /// </summary>
    Task ReadAsync(CancellationToken token, params IRowReader[] readers);

    void Read(IDataRowHandler handler);

    Task ReadAsync(IDataRowHandler handler, CancellationToken token);

    /// <summary>
    /// The iterator is IDisposable, so the caller owns it and must dispose it after taking rows.
    /// </summary>
    IRowIterator ReadRowIterator();

    Task<IRowIterator> ReadRowIteratorAsync(CancellationToken token);

    T? ReadFirst<T>(Func<DbDataReader, T> handler);

    Task<T?> ReadFirstAsync<T>(Func<DbDataReader, T> handler, CancellationToken token);

    void ExecuteWhile(Func<DbDataReader, bool> reading);

    Task ExecuteWhileAsync(Func<DbDataReader, bool> reading, CancellationToken token);
}
