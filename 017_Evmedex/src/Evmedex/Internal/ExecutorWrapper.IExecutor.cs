/*
 * Implements the executor interface by forwarding every member to the wrapped executor, in two
 * groups. Command and the parameter methods go straight to the source. Each execute and read
 * method is handed to the owning session's WaitForIdleWith or WaitForIdleWithAsync as a lambda, so
 * the session decides when the source actually runs. Parameters therefore build up on the source
 * executor, and only the final execute or read call passes through the session. Returning this
 * from the fluent methods keeps a whole call chain on the wrapper.
 */
using Evmedex.Data;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading;
using System.Threading.Tasks;

#nullable enable

namespace Evmedex.Internal
{
    partial class ExecutorWrapper
    {
        public string Command => _Source.Command;

        /// <summary>
        /// Every Add method forwards to the source, drops whatever the source returns and returns
        /// this wrapper instead. If the source's value were returned, a chained call such as
        /// AddParameter(...).Execute() would reach the source's Execute directly and bypass the
        /// session.
        /// </summary>
        public IExecutor AddArrayParameter<T>(string name, T[] value) { _Source.AddArrayParameter(name, value); return this; }

        public IExecutor AddArrayParameter<T>(T[] value) { _Source.AddArrayParameter(value); return this; }

        public IExecutor AddBlobParameter(string name, byte[] value, int offset, int length) { _Source.AddBlobParameter(name, value, offset, length); return this; }

        public IExecutor AddBlobParameter(byte[] value, int offset, int length) { _Source.AddBlobParameter(value, offset, length); return this; }

        public IExecutor AddJsonParameter<T>(string name, T value) { _Source.AddJsonParameter(name, value); return this; }

        public IExecutor AddJsonParameter<T>(T value) { _Source.AddJsonParameter(value); return this; }

        public IExecutor AddNullParameter(string name) { _Source.AddNullParameter(name); return this; }

        public IExecutor AddNullParameter() { _Source.AddNullParameter(); return this; }

        /// <summary>
        /// The typed nullable overloads pass the value unchanged, null included, to the source
        /// overload with the same signature. Overload resolution prefers them over the object?
        /// version, so an int? argument reaches the source's int? overload.
        /// </summary>
        public IExecutor AddParameter(string name, object? value) { _Source.AddParameter(name, value); return this; }

        public IExecutor AddParameter(string name, string? value) { _Source.AddParameter(name, value); return this; }

        public IExecutor AddParameter(string name, int? value) { _Source.AddParameter(name, value); return this; }

        public IExecutor AddParameter(string name, float? value) { _Source.AddParameter(name, value); return this; }

        public IExecutor AddParameter(string name, long? value) { _Source.AddParameter(name, value); return this; }

        public IExecutor AddParameter(string name, short? value) { _Source.AddParameter(name, value); return this; }

        public IExecutor AddParameter(string name, double? value) { _Source.AddParameter(name, value); return this; }

        public IExecutor AddParameter(string name, decimal? value) { _Source.AddParameter(name, value); return this; }

        public IExecutor AddParameter(string name, DateTime? value) { _Source.AddParameter(name, value); return this; }

        public IExecutor AddParameter(string name, bool? value) { _Source.AddParameter(name, value); return this; }

        public IExecutor AddParameter(object? value) { _Source.AddParameter(value); return this; }

        public IExecutor AddParameter(string? value) { _Source.AddParameter(value); return this; }

        public IExecutor AddParameter(int? value) { _Source.AddParameter(value); return this; }

        public IExecutor AddParameter(long? value) { _Source.AddParameter(value); return this; }

        public IExecutor AddParameter(short? value) { _Source.AddParameter(value); return this; }

        public IExecutor AddParameter(float? value) { _Source.AddParameter(value); return this; }

        public IExecutor AddParameter(double? value) { _Source.AddParameter(value); return this; }

        public IExecutor AddParameter(decimal? value) { _Source.AddParameter(value); return this; }

        public IExecutor AddParameter(DateTime? value) { _Source.AddParameter(value); return this; }

        public IExecutor AddParameter(bool? value) { _Source.AddParameter(value); return this; }

        public IExecutor AddParameter(IEnumerable values) { _Source.AddParameter(values); return this; }

        public IExecutor AddParameter(string name, TimeSpan? value) { _Source.AddParameter(name, value); return this; }

        public IExecutor AddParameter(string name, TimeOnly? value) { _Source.AddParameter(name, value); return this; }

        public IExecutor AddParameter(TimeSpan? value) { _Source.AddParameter(value); return this; }

        public IExecutor AddParameter(TimeOnly? value) { _Source.AddParameter(value); return this; }

        /// <summary>
        /// The lambda defers the source call, so it runs only when WaitForIdleWith invokes it. The
        /// int the source returns comes back as WaitForIdleWith's result.
        /// </summary>
        public int Execute() => _Session.WaitForIdleWith(() => _Source.Execute());

        public void Execute(Action<DbDataReader> reading) => _Session.WaitForIdleWith(() => _Source.Execute(reading));

        /// <summary>
        /// The source receives the token that WaitForIdleWithAsync passes into the lambda, not the
        /// caller's token directly. The caller's token goes to the session as the second argument.
        /// </summary>
        public Task<int> ExecuteAsync(CancellationToken token) => _Session.WaitForIdleWithAsync(ct => _Source.ExecuteAsync(ct), token);

        public Task ExecuteAsync(Action<DbDataReader> reading, CancellationToken token) => _Session.WaitForIdleWithAsync(ct => _Source.ExecuteAsync(reading, ct), token);

        public void ExecuteWhile(Func<DbDataReader, bool> reading) => _Session.WaitForIdleWith(() => _Source.ExecuteWhile(reading));

        public Task ExecuteWhileAsync(Func<DbDataReader, bool> reading, CancellationToken token) => _Session.WaitForIdleWithAsync(ct => _Source.ExecuteWhileAsync(reading, ct), token);

        /// <summary>
        /// Synchronous reads follow the same pattern as Execute: the whole read, including every
        /// callback on the DbDataReader, happens inside the lambda handed to the session.
        /// </summary>
        public IReadOnlyCollection<T> Read<T>(Func<DbDataReader, T> reading) => _Session.WaitForIdleWith(() => _Source.Read(reading));

        public void Read(IRowReader reader) => _Session.WaitForIdleWith(() => _Source.Read(reader));

        public void Read(params IRowReader[] readers) => _Session.WaitForIdleWith(() => _Source.Read(readers));

        public void Read(IDataRowHandler handler) => _Session.WaitForIdleWith(() => _Source.Read(handler));

        public Task<IReadOnlyCollection<T>> ReadAsync<T>(Func<DbDataReader, T> reading, CancellationToken token) => _Session.WaitForIdleWithAsync(ct => _Source.ReadAsync(reading, ct), token);

        public Task ReadAsync(IRowReader reader, CancellationToken token) => _Session.WaitForIdleWithAsync(ct => _Source.ReadAsync(reader, ct), token);

        /// <summary>
        /// The token comes first here because a params array must be the last parameter. The
        /// readers array is passed to the source as received.
        /// </summary>
        public Task ReadAsync(CancellationToken token, params IRowReader[] readers) => _Session.WaitForIdleWithAsync(ct => _Source.ReadAsync(ct, readers), token);

        public Task ReadAsync(IDataRowHandler handler, CancellationToken token) => _Session.WaitForIdleWithAsync(ct => _Source.ReadAsync(handler, ct), token);

        public T? ReadFirst<T>(Func<DbDataReader, T> handler) => _Session.WaitForIdleWith(() => _Source.ReadFirst(handler));

        public Task<T?> ReadFirstAsync<T>(Func<DbDataReader, T> handler, CancellationToken token) => _Session.WaitForIdleWithAsync(ct => _Source.ReadFirstAsync(handler, ct), token);

        /// <summary>
        /// ReadScalar is forwarded with an explicit type argument, since T cannot be inferred from
        /// an empty argument list.
        /// </summary>
        public T? ReadScalar<T>() => _Session.WaitForIdleWith(() => _Source.ReadScalar<T>());

        public Task<T?> ReadScalarAsync<T>(CancellationToken token) => _Session.WaitForIdleWithAsync(ct => _Source.ReadScalarAsync<T>(ct), token);
    }
}
