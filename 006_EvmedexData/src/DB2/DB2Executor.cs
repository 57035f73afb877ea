/*
 * Collects parameters for one DB2 command and runs it through the session. Positional parameters
 * fill the command's composite-format slots ({0}, {1}, ...) in the order they are added. Each one
 * takes a name from the session's NextParaName and binds a DB2Parameter under that name, while a
 * null writes the literal NULL into its slot and binds nothing. Named parameters are bound as
 * "@name" only and take no slot, so the command text must refer to them directly. Every Execute,
 * Read and Scalar method formats the command from the current slot list at call time and hands the
 * text, plus a new array of the bound parameters, to the matching DB2Session method.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using IBM.Data.Db2;

namespace Evmedex.Data.DB2
{
    /// <summary>
    /// Nothing is cleared after a run, so executing twice sends the same text and parameters again.
    /// Parameters added after a run are appended to those already bound and shift no earlier slot.
    /// Every Add method returns this same instance so calls can be chained.
    /// </summary>
    internal sealed class DB2Executor : IExecutor
    {
        /// <summary>
        /// Text written into a positional slot in place of a parameter name when the value is null,
        /// so the SQL gets a literal NULL instead of a bound DBNull.
        /// </summary>
        private const string NULL = "NULL";
        private readonly DB2Session _Session;
        private readonly string _Command;
        /// <summary>
        /// One entry per positional slot, in add order, so entry i fills {i} of the command. An
        /// entry is a generated name, the NULL text, or a comma-joined list of names from the
        /// IEnumerable overload.
        /// </summary>
        private readonly List<string> _ParamNames;
        /// <summary>
        /// Every bound parameter, positional and named, in add order. A null positional value adds
        /// nothing here, while a null named value adds a DBNull entry.
        /// </summary>
        private readonly List<DB2Parameter> _Parameters;

        internal DB2Executor(DB2Session session, string command)
        {
            _Session = session;
            _Command = command;
            _ParamNames = [];
            _Parameters = [];
        }

        public string Command
            => _Command;

        /// <summary>
        /// Array and JSON values are rejected on this DB2 path: all four of these overloads throw
        /// NotSupportedException before any state changes.
        /// </summary>
        public IExecutor AddArrayParameter<T>(string name, T[] value)
        {
            throw new NotSupportedException();
        }

        public IExecutor AddArrayParameter<T>(T[] value)
        {
            throw new NotSupportedException();
        }

        public IExecutor AddBlobParameter(byte[]? value, int offset, int length)
        {
            if (value is null)
                _ParamNames.Add(NULL);
            else
            {
                // The same generated name goes into the slot list and onto the parameter, which is
                // what ties the formatted text to the binding.
                var name = _Session.NextParaName;
                _ParamNames.Add(name);
                // A full-range request binds the caller's array itself; any other range is copied
                // out. For example, a 10-byte value with offset 2 and length 4 binds a new 4-byte
                // array holding bytes 2 to 5. Array.Copy throws if offset plus length runs past
                // the source.
                if (offset == 0 && length == value.Length)
                    _Parameters.Add(new DB2Parameter(name, value));
                else
                {
                    var newValue = new byte[length];
                    Array.Copy(value, offset, newValue, 0, length);
                    _Parameters.Add(new DB2Parameter(name, newValue));
                }
            }
            return this;
        }

        public IExecutor AddBlobParameter(string name, byte[]? value, int offset, int length)
        {
            // Named overloads prefix the name with @ and never touch _ParamNames, so they consume
            // no format slot.
            var paraName = $"@{name}";
            // Unlike the positional form, a null blob is still bound, as DBNull, since a named
            // reference is not substituted into the text and so cannot be turned into NULL.
            if (value is not null)
            {
                if (offset == 0 && length == value.Length)
                    _Parameters.Add(new DB2Parameter(paraName, value));
                else
                {
                    var newValue = new byte[length];
                    Array.Copy(value, offset, newValue, 0, length);
                    _Parameters.Add(new DB2Parameter(paraName, newValue));
                }
            }
            else
                _Parameters.Add(new DB2Parameter { ParameterName = paraName, Value = DBNull.Value });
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

        public IExecutor AddNullParameter()
        {
            // Fills the next slot with NULL and binds no parameter, so the slot count still
            // advances by one.
            _ParamNames.Add(NULL);
            return this;
        }

        public IExecutor AddNullParameter(string name)
        {
            var paraName = $"@{name}";
            // A named null is bound as DBNull because the command text refers to @name directly.
            _Parameters.Add(new DB2Parameter { ParameterName = paraName, Value = DBNull.Value });
            return this;
        }

        public IExecutor AddParameter(string name, object? value)
        {
            if (value is null)
                return AddNullParameter(name);

            var paraName = $"@{name}";
            // No DB2Type is set here, unlike the typed overloads, so the parameter carries only
            // the value.
            var parameter = new DB2Parameter { ParameterName = paraName };
            if (value is not null)
                parameter.Value = value;
            _Parameters.Add(parameter);
            return this;
        }

        public IExecutor AddParameter(string name, string? value)
        {
            if (value is null)
                return AddNullParameter(name);

            var paraName = $"@{name}";
            // Typed overloads fix the DB2 type: string as VarChar, int as Integer, long as BigInt,
            // short as SmallInt, double as Float, float as Real, decimal as Decimal and DateTime
            // as Timestamp. A null in any of them goes through AddNullParameter(name).
            _Parameters.Add(new DB2Parameter(paraName, DB2Type.VarChar) { Value = value });
            return this;
        }

        public IExecutor AddParameter(string name, int? value)
        {
            if (value is null)
                return AddNullParameter(name);
            var paraName = $"@{name}";
            _Parameters.Add(new DB2Parameter(paraName, DB2Type.Integer) { Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(string name, long? value)
        {
            if (value is null)
                return AddNullParameter(name);
            var paraName = $"@{name}";
            _Parameters.Add(new DB2Parameter(paraName, DB2Type.BigInt) { Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(string name, short? value)
        {
            if (value is null)
                return AddNullParameter(name);
            var paraName = $"@{name}";
            _Parameters.Add(new DB2Parameter(paraName, DB2Type.SmallInt) { Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(string name, double? value)
        {
            if (value is null)
                return AddNullParameter(name);
            var paraName = $"@{name}";
            _Parameters.Add(new DB2Parameter(paraName, DB2Type.Float) { Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(string name, float? value)
        {
            if (value is null)
                return AddNullParameter(name);
            var paraName = $"@{name}";
            _Parameters.Add(new DB2Parameter(paraName, DB2Type.Real) { Value = value.Value });
            return this;

        }

        public IExecutor AddParameter(string name, decimal? value)
        {
            if (value is null)
                return AddNullParameter(name);
            var paraName = $"@{name}";
            _Parameters.Add(new DB2Parameter(paraName, DB2Type.Decimal) { Value = value.Value });
            return this;
        }

        /// <summary>
        /// Guid, TimeSpan, DateOnly, TimeOnly, byte, sbyte, the unsigned integers and BigInteger
        /// throw NotSupportedException in both named and positional forms, even when the value is
        /// null.
        /// </summary>
        public IExecutor AddParameter(string name, Guid? value)
        {
            throw new NotSupportedException();
        }

        public IExecutor AddParameter(string name, DateTime? value)
        {
            if (value is null)
                return AddNullParameter(name);
            var paraName = $"@{name}";
            _Parameters.Add(new DB2Parameter(paraName, DB2Type.Timestamp) { Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(string name, TimeSpan? value)
        {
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
            if (value is not null)
            {
                var paraName = $"@{name}";
                // A bool is bound as Integer 1 or 0. For example, true binds 1, so the column
                // reads back as a number and not as a boolean.
                _Parameters.Add(new DB2Parameter(paraName, DB2Type.Integer) { Value = value.Value ? 1 : 0 });
            }
            else
                return AddNullParameter(name);
            return this;
        }

        public IExecutor AddParameter(string name, byte? value)
        {
            throw new NotSupportedException();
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

        public IExecutor AddParameter(object? value)
        {
            if (value is not null)
            {
                // The positional object overload passes the value to the DB2Parameter constructor
                // with no explicit type, like its named counterpart.
                var name = _Session.NextParaName;
                _ParamNames.Add(name);
                _Parameters.Add(new DB2Parameter(name, value));
            }
            else
                _ParamNames.Add(NULL);
            return this;
        }

        public IExecutor AddParameter(string? value)
        {
            if (value is not null)
            {
                var name = _Session.NextParaName;
                _ParamNames.Add(name);
                // Positional typed overloads use the same DB2 type mapping as the named ones; only
                // the naming and the handling of null differ.
                _Parameters.Add(new DB2Parameter(name, DB2Type.VarChar) { Value = value });
            }
            else
                _ParamNames.Add(NULL);
            return this;
        }

        public IExecutor AddParameter(int? value)
        {
            if (value is not null)
            {
                var name = _Session.NextParaName;
                _ParamNames.Add(name);
                _Parameters.Add(new DB2Parameter(name, DB2Type.Integer) { Value = value.Value });
            }
            else
                _ParamNames.Add(NULL);
            return this;
        }

        public IExecutor AddParameter(long? value)
        {
            if (value is not null)
            {
                var name = _Session.NextParaName;
                _ParamNames.Add(name);
                _Parameters.Add(new DB2Parameter(name, DB2Type.BigInt) { Value = value.Value });
            }
            else
                _ParamNames.Add(NULL);
            return this;
        }

        public IExecutor AddParameter(short? value)
        {
            if (value is not null)
            {
                var name = _Session.NextParaName;
                _ParamNames.Add(name);
                _Parameters.Add(new DB2Parameter(name, DB2Type.SmallInt) { Value = value.Value });
            }
            else
                _ParamNames.Add(NULL);
            return this;
        }

        public IExecutor AddParameter(double? value)
        {
            if (value is not null)
            {
                var name = _Session.NextParaName;
                _ParamNames.Add(name);
                _Parameters.Add(new DB2Parameter(name, DB2Type.Float) { Value = value.Value });
            }
            else
                _ParamNames.Add(NULL);
            return this;
        }

        public IExecutor AddParameter(float? value)
        {
            if (value is not null)
            {
                var name = _Session.NextParaName;
                _ParamNames.Add(name);
                _Parameters.Add(new DB2Parameter(name, DB2Type.Real) { Value = value.Value });
            }
            else
                _ParamNames.Add(NULL);
            return this;
        }

        public IExecutor AddParameter(decimal? value)
        {
            if (value is not null)
            {
                var name = _Session.NextParaName;
                _ParamNames.Add(name);
                _Parameters.Add(new DB2Parameter(name, DB2Type.Decimal) { Value = value.Value });
            }
            else
                _ParamNames.Add(NULL);
            return this;
        }

        public IExecutor AddParameter(Guid? value)
        {
            throw new NotSupportedException();
        }

        public IExecutor AddParameter(DateTime? value)
        {
            if (value is not null)
            {
                var name = _Session.NextParaName;
                _ParamNames.Add(name);
                _Parameters.Add(new DB2Parameter(name, DB2Type.Timestamp) { Value = value.Value });
            }
            else
                _ParamNames.Add(NULL);
            return this;
        }

        public IExecutor AddParameter(TimeSpan? value)
        {
            throw new NotSupportedException();
        }

        public IExecutor AddParameter(DateOnly? value)
        {
            throw new NotSupportedException();
        }

        public IExecutor AddParameter(TimeOnly? value)
        {
            throw new NotSupportedException();
        }

        public IExecutor AddParameter(bool? value)
        {
            if (value is not null)
            {
                var name = _Session.NextParaName;
                _ParamNames.Add(name);
                // Same 1/0 integer encoding as the named bool overload.
                _Parameters.Add(new DB2Parameter(name, DB2Type.Integer) { Value = value.Value ? 1 : 0 });
            }
            else
                _ParamNames.Add(NULL);
            return this;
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

        public IExecutor AddParameter(System.Collections.IEnumerable values)
        {
            // Each element gets its own generated name and parameter, and the names are joined
            // with commas into a single slot. For example, "WHERE ID IN ({0})" with three values
            // becomes an IN list of three generated names backed by three parameters. An empty
            // sequence yields an empty slot, giving "IN ()". Null elements are passed to the
            // parameter constructor as they are, not written as NULL text.
            var paraId = new System.Text.StringBuilder();
            foreach (var o in values)
            {
                if (paraId.Length > 0)
                    paraId.Append(',');
                var name = _Session.NextParaName;
                _Parameters.Add(new DB2Parameter(name, o));
                paraId.Append(name);
            }
            // Exactly one slot is added no matter how many elements were enumerated.
            _ParamNames.Add(paraId.ToString());
            return this;
        }

        public int Execute()
        {
            // The whole command is a composite format string. Literal braces in it must be written
            // as {{ and }}, and a slot index at or past the number of _ParamNames entries makes
            // string.Format throw FormatException. The spread copies the current parameter list
            // into a new array for this call.
            return _Session.Execute(string.Format(_Command, [.. _ParamNames]), [.. _Parameters]);
        }

        /// <summary>
        /// The text and parameters are built exactly as in Execute(); the reader callback is passed
        /// through to the session's Read.
        /// </summary>
        public void Execute(Action<DbDataReader> reading)
        {
            _Session.Read(string.Format(_Command, [.. _ParamNames]), reading, [.. _Parameters]);
        }

        public async Task<int> ExecuteAsync(CancellationToken token)
        {
            return await _Session.ExecuteAsync(string.Format(_Command, [.. _ParamNames]), token, [.. _Parameters]);
        }

        public async Task ExecuteAsync(Action<DbDataReader> reading, CancellationToken token)
        {
            await _Session.ReadAsync(string.Format(_Command, [.. _ParamNames]), reading, token, [.. _Parameters]);
        }

        /// <summary>
        /// The bool-returning callback goes to ReadWhile unchanged; how its result is used is
        /// decided by the session.
        /// </summary>
        public void ExecuteWhile(Func<DbDataReader, bool> reading)
        {
            _Session.ReadWhile(string.Format(_Command, [.. _ParamNames]), reading, [.. _Parameters]);
        }

        public async Task ExecuteWhileAsync(Func<DbDataReader, bool> reading, CancellationToken token)
        {
            await _Session.ReadWhileAsync(string.Format(_Command, [.. _ParamNames]), reading, token, [.. _Parameters]);
        }

        /// <summary>
        /// Returns whatever collection the session builds from the per-row callback results.
        /// </summary>
        public IReadOnlyCollection<T> Read<T>(Func<DbDataReader, T> reading)
        {
            return _Session.Read(string.Format(_Command, [.. _ParamNames]), reading, [.. _Parameters]);
        }

        public void Read(IRowReader reader)
        {
            _Session.Read(string.Format(_Command, [.. _ParamNames]), reader, [.. _Parameters]);
        }

        public void Read(params IRowReader[] readers)
        {
            // The readers are wrapped in one CompositeRowReader, so the session sees a single
            // reader for the whole result.
            _Session.Read(string.Format(_Command, [.. _ParamNames]), new CompositeRowReader(readers), [.. _Parameters]);
        }

        public void Read(IDataRowHandler handler)
        {
            _Session.Read(string.Format(_Command, [.. _ParamNames]), handler, [.. _Parameters]);
        }

        /// <summary>
        /// The iterator comes straight from the session, built from the same formatted text and
        /// parameter array as every other read.
        /// </summary>
        public IRowIterator ReadRowIterator()
        {
            return _Session.ReadRowIterator(string.Format(_Command, [.. _ParamNames]), [.. _Parameters]);
        }

        public async Task<IReadOnlyCollection<T>> ReadAsync<T>(Func<DbDataReader, T> reading, CancellationToken token)
        {
            // Async variants differ only in passing the token through; slot formatting still
            // happens synchronously before the first await.
            return await _Session.ReadAsync(string.Format(_Command, [.. _ParamNames]), reading, token, [.. _Parameters]);
        }

        public async Task ReadAsync(IRowReader reader, CancellationToken token)
        {
            await _Session.ReadAsync(string.Format(_Command, [.. _ParamNames]), reader, token, [.. _Parameters]);
        }

        public async Task ReadAsync(CancellationToken token, params IRowReader[] readers)
        {
            // Same composite wrapping as the synchronous Read(params IRowReader[]).
            await _Session.ReadAsync(string.Format(_Command, [.. _ParamNames]), new CompositeRowReader(readers), token, [.. _Parameters]);
        }

        public async Task ReadAsync(IDataRowHandler handler, CancellationToken token)
        {
            await _Session.ReadAsync(string.Format(_Command, [.. _ParamNames]), handler, token, [.. _Parameters]);
        }

        public async Task<IRowIterator> ReadRowIteratorAsync(CancellationToken token)
        {
            return await _Session.ReadRowIteratorAsync(string.Format(_Command, [.. _ParamNames]), token, [.. _Parameters]);
        }

        /// <summary>
        /// The result is nullable, and what is returned when no row comes back is decided by the
        /// session's ReadFirst.
        /// </summary>
        public T? ReadFirst<T>(Func<DbDataReader, T> handler)
        {
            return _Session.ReadFirst(string.Format(_Command, [.. _ParamNames]), handler, [.. _Parameters]);
        }

        public async Task<T?> ReadFirstAsync<T>(Func<DbDataReader, T> handler, CancellationToken token)
        {
            return await _Session.ReadFirstAsync(string.Format(_Command, [.. _ParamNames]), handler, token, [.. _Parameters]);
        }

        /// <summary>
        /// Uses ExecuteScalar on the session, with the same per-call formatting as the other
        /// methods.
        /// </summary>
        public T? ReadScalar<T>()
        {
            return _Session.ExecuteScalar<T>(string.Format(_Command, [.. _ParamNames]), [.. _Parameters]);
        }

        public async Task<T?> ReadScalarAsync<T>(CancellationToken token)
        {
            // Async scalar read; the token goes ahead of the parameter array to match the
            // session's parameter order.
            return await _Session.ExecuteScalarAsync<T>(string.Format(_Command, [.. _ParamNames]), token, [.. _Parameters]);
        }
    }
}
