using System.Data;
using System.Data.Common;
using System.Numerics;

namespace Evmedex.Data.Dameng
{
    /// <summary>
    /// Holds one command of a Dameng session and its parameters, and runs it through the session's
    /// internal wrappers, which attach the SQL text and parameters to any failure.
    /// </summary>
    internal sealed class DamengExecutor : IExecutor
    {
        /// <summary>
        /// Written straight into the command text in place of a positional placeholder, so a null
        /// positional value gets no DmParameter.
        /// </summary>
        private const string NULL = "NULL";
        private readonly DamengSession _Session;
        private readonly string _Command;
        /// <summary>
        /// One entry per positional Add call, in call order; entry i fills placeholder {i} of the
        /// command. An entry is a parameter name, NULL, or a comma-joined list of names.
        /// </summary>
        private readonly List<string> _ParamNames;
        /// <summary>
        /// Holds both named and positional parameters, so it is not index-aligned with _ParamNames.
        /// </summary>
        private readonly List<Dm.DmParameter> _Parameters;

        internal DamengExecutor(DamengSession session, string command)
        {
            _Session = session;
            _Command = command;
            _ParamNames = [];
            _Parameters = [];
        }

        public string Command => _Command;

        /// <summary>
        /// Named parameters take the '@' prefix here: callers pass the bare name and the command
        /// text uses "@name". A null value is sent as DBNull.
        /// </summary>
        private IExecutor AddNamed(string name, object? value, DbType dbType)
        {
            _Parameters.Add(new Dm.DmParameter($"@{name}", value ?? DBNull.Value) { DbType = dbType });
            return this;
        }

        /// <summary>
        /// A null value keeps its slot in _ParamNames as NULL, so later placeholders still line up.
        /// Each name comes from the session, so names stay distinct across the session's commands
        /// until its next commit or rollback.
        /// </summary>
        private IExecutor AddPositional(object? value, DbType dbType)
        {
            if (value is null)
            {
                _ParamNames.Add(NULL);
            }
            else
            {
                var name = _Session.NextParaName;
                _ParamNames.Add(name);
                _Parameters.Add(new Dm.DmParameter(name, value) { DbType = dbType });
            }
            return this;
        }

        /// <summary>
        /// The whole array is passed as is; only a true sub-range is copied out. Array.Copy throws
        /// if offset plus length runs past the end.
        /// </summary>
        private static byte[]? Slice(byte[]? value, int offset, int length)
        {
            if (value is null || (offset == 0 && length == value.Length))
            {
                return value;
            }

            var newValue = new byte[length];
            Array.Copy(value, offset, newValue, 0, length);
            return newValue;
        }

        /// <summary>
        /// Placeholders are resolved here: each {n} in the command text is replaced by the n-th
        /// entry of _ParamNames. Literal braces in the command text must be doubled.
        /// </summary>
        private string Sql => string.Format(_Command, [.. _ParamNames]);

        public IExecutor AddArrayParameter<T>(string name, T[] value) => throw new NotSupportedException();

        public IExecutor AddArrayParameter<T>(T[] value) => throw new NotSupportedException();

        public IExecutor AddBlobParameter(byte[]? value, int offset, int length) => AddPositional(Slice(value, offset, length), DbType.Binary);

        public IExecutor AddBlobParameter(string name, byte[]? value, int offset, int length) => AddNamed(name, Slice(value, offset, length), DbType.Binary);

        public IExecutor AddJsonParameter<T>(string name, T value) => throw new NotSupportedException();

        public IExecutor AddJsonParameter<T>(T value) => throw new NotSupportedException();

        /// <summary>
        /// Only reserves a placeholder slot; the command text receives NULL directly.
        /// </summary>
        public IExecutor AddNullParameter() => AddPositional(null, DbType.Object);

        public IExecutor AddNullParameter(string name) => AddNamed(name, null, DbType.Object);

        /// <summary>
        /// The untyped overloads leave the client to infer the type from the runtime value.
        /// </summary>
        public IExecutor AddParameter(string name, object? value) => AddNamed(name, value, DbType.Object);

        public IExecutor AddParameter(string name, string? value) => AddNamed(name, value, DbType.String);

        public IExecutor AddParameter(string name, int? value) => AddNamed(name, value, DbType.Int32);

        public IExecutor AddParameter(string name, long? value) => AddNamed(name, value, DbType.Int64);

        public IExecutor AddParameter(string name, short? value) => AddNamed(name, value, DbType.Int16);

        public IExecutor AddParameter(string name, double? value) => AddNamed(name, value, DbType.Double);

        public IExecutor AddParameter(string name, float? value) => AddNamed(name, value, DbType.Single);

        public IExecutor AddParameter(string name, decimal? value) => AddNamed(name, value, DbType.Decimal);

        public IExecutor AddParameter(string name, Guid? value) => throw new NotSupportedException();

        public IExecutor AddParameter(string name, DateTime? value) => AddNamed(name, value, DbType.DateTime);

        /// <summary>
        /// Time spans go to Dameng's INTERVAL columns.
        /// </summary>
        public IExecutor AddParameter(string name, TimeSpan? value) => AddNamed(name, value, DbType.Object);

        public IExecutor AddParameter(string name, DateOnly? value) => throw new NotSupportedException();

        public IExecutor AddParameter(string name, TimeOnly? value) => throw new NotSupportedException();

        /// <summary>
        /// Flags go to Dameng's BIT columns.
        /// </summary>
        public IExecutor AddParameter(string name, bool? value) => AddNamed(name, value, DbType.Boolean);

        /// <summary>
        /// Bytes go to Dameng's BYTE columns, signed bytes to its TINYINT columns.
        /// </summary>
        public IExecutor AddParameter(string name, byte? value) => AddNamed(name, value, DbType.Byte);

        public IExecutor AddParameter(string name, ulong? value) => throw new NotSupportedException();

        public IExecutor AddParameter(string name, uint? value) => throw new NotSupportedException();

        public IExecutor AddParameter(string name, ushort? value) => throw new NotSupportedException();

        public IExecutor AddParameter(string name, sbyte? value) => AddNamed(name, value, DbType.SByte);

        public IExecutor AddParameter(string name, BigInteger? value) => throw new NotSupportedException();

        public IExecutor AddParameter(object? value) => AddPositional(value, DbType.Object);

        public IExecutor AddParameter(string? value) => AddPositional(value, DbType.String);

        public IExecutor AddParameter(int? value) => AddPositional(value, DbType.Int32);

        public IExecutor AddParameter(long? value) => AddPositional(value, DbType.Int64);

        public IExecutor AddParameter(short? value) => AddPositional(value, DbType.Int16);

        public IExecutor AddParameter(double? value) => AddPositional(value, DbType.Double);

        public IExecutor AddParameter(float? value) => AddPositional(value, DbType.Single);

        public IExecutor AddParameter(decimal? value) => AddPositional(value, DbType.Decimal);

        public IExecutor AddParameter(Guid? value) => throw new NotSupportedException();

        public IExecutor AddParameter(DateTime? value) => AddPositional(value, DbType.DateTime);

        public IExecutor AddParameter(TimeSpan? value) => AddPositional(value, DbType.Object);

        public IExecutor AddParameter(DateOnly? value) => throw new NotSupportedException();

        public IExecutor AddParameter(TimeOnly? value) => throw new NotSupportedException();

        public IExecutor AddParameter(bool? value) => AddPositional(value, DbType.Boolean);

        public IExecutor AddParameter(byte? value) => AddPositional(value, DbType.Byte);

        public IExecutor AddParameter(ulong? value) => throw new NotSupportedException();

        public IExecutor AddParameter(uint? value) => throw new NotSupportedException();

        public IExecutor AddParameter(ushort? value) => throw new NotSupportedException();

        public IExecutor AddParameter(sbyte? value) => AddPositional(value, DbType.SByte);

        public IExecutor AddParameter(BigInteger? value) => throw new NotSupportedException();

        /// <summary>
        /// Expands a value list into one placeholder holding comma-separated parameter names, meant
        /// for IN (...) lists. A null element still gets its own parameter, sent as DBNull. An
        /// empty sequence leaves an empty list in the command text.
        /// </summary>
        public IExecutor AddParameter(System.Collections.IEnumerable values)
        {
            var names = new List<string>();
            foreach (var value in values)
            {
                var name = _Session.NextParaName;
                _Parameters.Add(new Dm.DmParameter(name, value ?? DBNull.Value));
                names.Add(name);
            }
            _ParamNames.Add(string.Join(',', names));
            return this;
        }

        public int Execute() => _Session.Execute(Sql, [.. _Parameters]);

        public void Execute(Action<DbDataReader> reading) => _Session.Read(Sql, reading, [.. _Parameters]);

        public Task<int> ExecuteAsync(CancellationToken token) => _Session.ExecuteAsync(Sql, token, [.. _Parameters]);

        public Task ExecuteAsync(Action<DbDataReader> reading, CancellationToken token) => _Session.ReadAsync(Sql, reading, token, [.. _Parameters]);

        public void ExecuteWhile(Func<DbDataReader, bool> reading) => _Session.ReadWhile(Sql, reading, [.. _Parameters]);

        public Task ExecuteWhileAsync(Func<DbDataReader, bool> reading, CancellationToken token) => _Session.ReadWhileAsync(Sql, reading, token, [.. _Parameters]);

        public IReadOnlyCollection<T> Read<T>(Func<DbDataReader, T> reading) => _Session.Read(Sql, reading, [.. _Parameters]);

        public void Read(IRowReader reader) => _Session.Read(Sql, reader, [.. _Parameters]);

        /// <summary>
        /// The readers are combined into a single CompositeRowReader so the session reads the rows
        /// in one pass.
        /// </summary>
        public void Read(params IRowReader[] readers) => _Session.Read(Sql, new CompositeRowReader(readers), [.. _Parameters]);

        public void Read(IDataRowHandler handler) => _Session.Read(Sql, handler!, [.. _Parameters]);

        public IRowIterator ReadRowIterator() => _Session.ReadRowIterator(Sql, [.. _Parameters]);

        public Task<IReadOnlyCollection<T>> ReadAsync<T>(Func<DbDataReader, T> reading, CancellationToken token) => _Session.ReadAsync(Sql, reading, token, [.. _Parameters]);

        public Task ReadAsync(IRowReader reader, CancellationToken token) => _Session.ReadAsync(Sql, reader, token, [.. _Parameters]);

        public Task ReadAsync(CancellationToken token, params IRowReader[] readers) => _Session.ReadAsync(Sql, new CompositeRowReader(readers), token, [.. _Parameters]);

        public Task ReadAsync(IDataRowHandler handler, CancellationToken token) => _Session.ReadAsync(Sql, handler!, token, [.. _Parameters]);

        public Task<IRowIterator> ReadRowIteratorAsync(CancellationToken token) => _Session.ReadRowIteratorAsync(Sql, token, [.. _Parameters]);

        public T? ReadFirst<T>(Func<DbDataReader, T> handler) => _Session.ReadFirst(Sql, handler!, [.. _Parameters]);

        public Task<T?> ReadFirstAsync<T>(Func<DbDataReader, T> handler, CancellationToken token) => _Session.ReadFirstAsync(Sql, handler!, token, [.. _Parameters]);

        public T? ReadScalar<T>() => _Session.ExecuteScalar<T>(Sql, [.. _Parameters]);

        public Task<T?> ReadScalarAsync<T>(CancellationToken token) => _Session.ExecuteScalarAsync<T>(Sql, token, [.. _Parameters]);
    }
}
