/*
 * Holds one command text, binds parameters to it and runs it in several result shapes. Every Add
 * method returns IExecutor, so calls chain before an Execute, Read or ReadScalar call. Parameters
 * come in two families: named overloads take the name first, and unnamed overloads take only the
 * value. The nullable value-type overloads accept null directly. Each synchronous run method has
 * an async counterpart that takes a CancellationToken.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Data;

public interface IExecutor
{
    string Command { get; }

    /// <summary>
    /// A bare null literal passed to AddParameter is ambiguous across the string and nullable
    /// overloads and does not compile, so use AddNullParameter or a typed null such as (int?)null.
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
    IExecutor AddBlobParameter(string name, byte[] value, int offset, int length);
    IExecutor AddJsonParameter<T>(string name, T value);
    IExecutor AddArrayParameter<T>(string name, T[] value);

    /// <summary>
    /// The unnamed overloads match the named ones type for type, plus an IEnumerable overload that
    /// has no named counterpart.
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
    /// <summary>
    /// Overload resolution sends a string to the string overload, but sends a byte[] or any other
    /// array here rather than to object, and never to AddBlobParameter or AddArrayParameter.
    /// </summary>
    IExecutor AddParameter(IEnumerable values);
    IExecutor AddBlobParameter(byte[] value, int offset, int length);
    IExecutor AddJsonParameter<T>(T value);
    IExecutor AddArrayParameter<T>(T[] value);

    int Execute();
    Task<int> ExecuteAsync(CancellationToken token = default);
    /// <summary>
    /// For an unconstrained T, T? on a value type such as int is plain int, so a missing scalar
    /// cannot be told apart from default; ReadFirst's result has the same property.
    /// </summary>
    T? ReadScalar<T>();
    Task<T?> ReadScalarAsync<T>(CancellationToken token = default);

    void Execute(Action<DbDataReader> reading);
    Task ExecuteAsync(Action<DbDataReader> reading, CancellationToken token = default);

    IReadOnlyCollection<T> Read<T>(Func<DbDataReader, T> reading);
    Task<IReadOnlyCollection<T>> ReadAsync<T>(
        Func<DbDataReader, T> reading,
        CancellationToken token = default
    );

    void Read(IRowReader reader);
    Task ReadAsync(IRowReader reader, CancellationToken token = default);

    void Read(params IRowReader[] readers);
    /// <summary>
    /// The token comes first here because a params array must be the last parameter, so it cannot
    /// default as it does in the other async methods.
    /// </summary>
    Task ReadAsync(CancellationToken token, params IRowReader[] readers);

    void Read(IDataRowHandler handler);
    Task ReadAsync(IDataRowHandler handler, CancellationToken token = default);

    /// <summary>
    /// The returned IRowIterator is IDisposable, so the caller is responsible for disposing it
    /// after its Take calls.
    /// </summary>
    IRowIterator ReadRowIterator();
    Task<IRowIterator> ReadRowIteratorAsync(CancellationToken token = default);

    T? ReadFirst<T>(Func<DbDataReader, T> handler);
    Task<T?> ReadFirstAsync<T>(Func<DbDataReader, T> handler, CancellationToken token = default);

    void ExecuteWhile(Func<DbDataReader, bool> reading);
    Task ExecuteWhileAsync(
        Func<DbDataReader, bool> reading,
        CancellationToken token = default
    );
}
