/*
 * Supplies the DuckDB backend: a registered provider makes session builders from a path or a
 * parsed connection string, carrying path, read-only flag and extension list in an immutable
 * options object. DuckDBExecutor gathers parameters for one SQL text and hands them to its
 * DuckDBSQLSession when run. Named overloads only add parameter objects. Positional overloads also
 * append a placeholder text ("$name", the literal NULL, or a comma list) to an ordered list,
 * drawing fresh names from the session. Each run method sends the bare SQL when nothing was added,
 * and otherwise sends the SQL, the placeholder list and the parameters together.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using DuckDB.NET.Data;
using Evmedex.Data.Modelling;

namespace Evmedex.Data.DuckDBImpl
{
    /// <summary>
    /// Read-only after construction; a null path and null extensions are kept as given.
    /// </summary>
    internal sealed class DuckDBSessionOptions
    {
        public DuckDBSessionOptions(string? path, bool @readonly, string[]? extensions)
        {
            Path = path;
            Readonly = @readonly;
            Extensions = extensions;
        }

        public string? Path { get; }
        public bool Readonly { get; }
        public string[]? Extensions { get; }
    }

    /// <summary>
    /// Registered under the name DuckDB as a local SQL session builder provider.
    /// </summary>
    [ProviderRegistration("DuckDB", typeof(ILocalSQLSessionBuilderProvider))]
    internal sealed class DuckDBSessionBuilderProvider : SQLSessionBuilderProviderBase, ILocalSQLSessionBuilderProvider
    {
        /// <summary>
        /// The modeler is given this provider, and both helpers are created once per provider
        /// instance.
        /// </summary>
        public DuckDBSessionBuilderProvider() : base("DuckDB", "DuckDB")
        {
            Modeler = new DuckDBModeler(this);
            ConnectionStringBuilder = new DuckDBConnectionStringBuilder();
        }

        public IConnectionStringBuilder ConnectionStringBuilder { get; }

        public IModeler Modeler { get; }

        /// <summary>
        /// A builder made from a bare path is always writable and lists no extensions.
        /// </summary>
        public ILocalSQLSessionBuilder GetBuilder(string? path)
        {
            return new DuckDBSQLSessionBuilder(this, new DuckDBSessionOptions(path, false, null));
        }

        public ILocalSQLSessionBuilder Get(string connectionString)
        {
            IConnectionInfo connectionInfo = ConnectionStringBuilder.Parse(connectionString);

            string? path = connectionInfo.Path();
            // A missing or unparsable Readonly value ends up as false below.
            bool? @readonly = connectionInfo.ReadOnly();
            // Parse keeps the extension list as one comma-separated string property.
            string[]? extensions = connectionInfo.Property("Extensions")?.Split(',');

            return new DuckDBSQLSessionBuilder(this, new DuckDBSessionOptions(path, @readonly ?? false, extensions));
        }

        /// <summary>
        /// These explicit interface members forward to the base class values set by the
        /// constructor.
        /// </summary>
        IFieldInfoRegistry ISQLSessionBuilderProvider.FieldInfoRegistry => base.FieldInfoRegistry;

        string ISessionBuilderProvider<ILocalSQLSession, ILocalSQLSessionBuilder, ILocalSQLSessionBuilderProvider>.Description => base.Description;

        string Evmedex.INamed.Name => base.Name;
    }

    /// <summary>
    /// Holds one SQL text and the parameters added by chained calls, each of which returns this
    /// instance. Nothing reaches the session until a run method is called. The lists are never
    /// cleared, so running the executor again reuses the same parameters.
    /// </summary>
    internal sealed class DuckDBExecutor : IExecutor
    {
        /// <summary>
        /// Inserted as placeholder text for a positional null, so no parameter object is created
        /// for it.
        /// </summary>
        const string NULL = "NULL";

        /// <summary>
        /// The session supplies every positional parameter name and carries out all execution; the
        /// executor only collects input for it.
        /// </summary>
        readonly DuckDBSQLSession _Session;
        readonly string _SQL;
        /// <summary>
        /// Placeholder texts in call order, one per positional call; named calls never add here.
        /// </summary>
        readonly List<string> _ParamNames;
        /// <summary>
        /// Parameter objects from both named and positional calls, in the order they were added.
        /// </summary>
        readonly List<DuckDBParameter> _Parameters;

        /// <summary>
        /// Both lists start empty, so a fresh executor runs its SQL through the parameterless
        /// session overloads.
        /// </summary>
        public DuckDBExecutor(DuckDBSQLSession session, string sql)
        {
            _Session = session;
            _SQL = sql;
            _ParamNames = [];
            _Parameters = [];
        }

        /// <summary>
        /// Each read takes a new name from the session and records "$" + name as the next
        /// placeholder, so it must be read exactly once per positional parameter. The parameter
        /// itself gets the name without the "$".
        /// </summary>
        private string NextParamName
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get
            {
                string name = _Session.NextParaName;
                _ParamNames.Add('$' + name);
                return name;
            }
        }

        /// <summary>
        /// True only when no parameter objects and no positional placeholders exist.
        /// </summary>
        private bool NoParam
        {
            [MethodImpl(MethodImplOptions.AggressiveInlining)]
            get => _Parameters.Count == 0 && _ParamNames.Count == 0;
        }

        public string Command => _SQL;

        /// <summary>
        /// The array goes in uncopied as one object-typed value under the given name.
        /// </summary>
        public IExecutor AddArrayParameter<T>(string name, T[] value)
        {
            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.Object, Value = value });
            return this;
        }

        /// <summary>
        /// Like the other positional overloads, this one records a placeholder for the array.
        /// </summary>
        public IExecutor AddArrayParameter<T>(T[] value)
        {
            string name = NextParamName;
            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.Object, Value = value });
            return this;
        }

        public IExecutor AddBlobParameter(string name, byte[]? value, int offset, int length)
        {
            if (value is not null)
            {
                // The whole array is handed over uncopied. Any other range is copied first: offset
                // 2 and length 3 on a 10-byte array give a new 3-byte array holding bytes 2 to 4.
                if (offset == 0 && length == value.Length)
                {
                    // Because the caller's array is used, writes to it before execution are seen
                    // by the parameter.
                    _Parameters.Add(new DuckDBParameter() { ParameterName = name, Value = value });
                }
                else
                {
                    byte[] bytes = new byte[length];
                    Array.Copy(value, offset, bytes, 0, length);
                    _Parameters.Add(new DuckDBParameter() { ParameterName = name, Value = bytes });
                }
            }
            else
            {
                // A null blob becomes a named parameter with no value set.
                _Parameters.Add(new DuckDBParameter() { ParameterName = name });
            }

            return this;
        }

        public IExecutor AddBlobParameter(byte[]? value, int offset, int length)
        {
            // Unlike the named overload, a null blob becomes the literal NULL placeholder with no
            // parameter object.
            if (value is null)
            {
                _ParamNames.Add(NULL);
                return this;
            }

            string name = NextParamName;
            // This always copies, even for the whole array; an offset and length that fall outside
            // the array make Array.Copy throw.
            byte[] bytes = new byte[length];
            Array.Copy(value, offset, bytes, 0, length);
            _Parameters.Add(new DuckDBParameter() { ParameterName = name, Value = bytes });
            return this;
        }

        public IExecutor AddJsonParameter<T>(string name, T value)
        {
            // JSON parameters are not supported, in either named or positional form.
            throw new NotSupportedException();
        }

        public IExecutor AddJsonParameter<T>(T value)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// A named null is a parameter object with no value, while the positional form below only
        /// records the NULL text.
        /// </summary>
        public IExecutor AddNullParameter(string name)
        {
            _Parameters.Add(new DuckDBParameter() { ParameterName = name });
            return this;
        }

        public IExecutor AddNullParameter()
        {
            // Only the placeholder list grows, so NoParam becomes false even though no parameter
            // object exists.
            _ParamNames.Add(NULL);
            return this;
        }

        public IExecutor AddParameter(string name, object? value)
        {
            // Nulls take the named-null path; any other value is stored with no DbType set.
            if (value is null)
                return AddNullParameter(name);

            DuckDBParameter parameter = new()
            {
                ParameterName = name
            };

            if (value is not null)
                parameter.Value = value;

            _Parameters.Add(parameter);

            return this;
        }

        /// <summary>
        /// Each typed named overload sends a missing value to AddNullParameter(name) and otherwise
        /// stores the value with a matching DbType.
        /// </summary>
        public IExecutor AddParameter(string name, string? value)
        {
            if (value is null)
                return AddNullParameter(name);

            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.String, Value = value });
            return this;
        }

        public IExecutor AddParameter(string name, int? value)
        {
            if (!value.HasValue)
                return AddNullParameter(name);

            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.Int32, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(string name, float? value)
        {
            if (!value.HasValue)
                return AddNullParameter(name);

            // A float is tagged as Double, the same as the double overload.
            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.Double, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(string name, long? value)
        {
            if (!value.HasValue)
                return AddNullParameter(name);

            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.Int64, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(string name, short? value)
        {
            if (!value.HasValue)
                return AddNullParameter(name);

            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.Int16, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(string name, double? value)
        {
            if (!value.HasValue)
                return AddNullParameter(name);

            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.Double, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(string name, decimal? value)
        {
            if (!value.HasValue)
                return AddNullParameter(name);

            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.Decimal, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(string name, DateTime? value)
        {
            if (!value.HasValue)
                return AddNullParameter(name);

            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.DateTime, Value = value.Value });
            return this;
        }

        /// <summary>
        /// TimeSpan, DateOnly and TimeOnly values are rejected in both named and positional form.
        /// </summary>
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
            if (!value.HasValue)
                return AddNullParameter(name);

            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.Boolean, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(string name, byte? value)
        {
            if (!value.HasValue)
                return AddNullParameter(name);

            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.Byte, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(string name, Guid? value)
        {
            if (!value.HasValue)
                return AddNullParameter(name);

            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.Guid, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(string name, ulong? value)
        {
            if (!value.HasValue)
                return AddNullParameter(name);

            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.UInt64, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(string name, uint? value)
        {
            if (!value.HasValue)
                return AddNullParameter(name);

            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.UInt32, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(string name, ushort? value)
        {
            if (!value.HasValue)
                return AddNullParameter(name);

            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.UInt16, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(string name, sbyte? value)
        {
            if (!value.HasValue)
                return AddNullParameter(name);

            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.SByte, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(string name, BigInteger? value)
        {
            if (!value.HasValue)
                return AddNullParameter(name);

            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.VarNumeric, Value = value.Value });
            return this;
        }

        /// <summary>
        /// A positional null becomes the NULL placeholder text; any other value gets a fresh name
        /// and is stored with no DbType set.
        /// </summary>
        public IExecutor AddParameter(object? value)
        {
            if (value is null)
            {
                _ParamNames.Add(NULL);
                return this;
            }

            string name = NextParamName;
            _Parameters.Add(new DuckDBParameter() { ParameterName = name, Value = value });
            return this;
        }

        public IExecutor AddParameter(string? value)
        {
            if (value is null)
            {
                _ParamNames.Add(NULL);
                return this;
            }

            string name = NextParamName;
            // Positional strings get no DbType, unlike the named string overload, which marks them
            // as String.
            _Parameters.Add(new DuckDBParameter() { ParameterName = name, Value = value });

            return this;
        }

        public IExecutor AddParameter(int? value)
        {
            // A missing value takes the same NULL-placeholder path as AddNullParameter().
            if (!value.HasValue)
                return AddNullParameter();

            string name = NextParamName;
            _Parameters.Add(new DuckDBParameter() { ParameterName = name, Value = value.Value });

            return this;
        }

        public IExecutor AddParameter(long? value)
        {
            if (!value.HasValue)
                return AddNullParameter();

            string name = NextParamName;
            _Parameters.Add(new DuckDBParameter() { ParameterName = name, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(short? value)
        {
            if (!value.HasValue)
                return AddNullParameter();

            string name = NextParamName;
            _Parameters.Add(new DuckDBParameter() { ParameterName = name, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(float? value)
        {
            if (!value.HasValue)
                return AddNullParameter();

            string name = NextParamName;
            _Parameters.Add(new DuckDBParameter() { ParameterName = name, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(double? value)
        {
            if (!value.HasValue)
                return AddNullParameter();

            string name = NextParamName;
            _Parameters.Add(new DuckDBParameter() { ParameterName = name, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(decimal? value)
        {
            if (!value.HasValue)
                return AddNullParameter();

            string name = NextParamName;
            _Parameters.Add(new DuckDBParameter() { ParameterName = name, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(DateTime? value)
        {
            if (!value.HasValue)
                return AddNullParameter();

            string name = NextParamName;
            _Parameters.Add(new DuckDBParameter() { ParameterName = name, Value = value.Value });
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

        /// <summary>
        /// From bool onwards the positional overloads set a DbType, as the named ones do; the
        /// positional int, long, short, float, double, decimal and DateTime overloads leave it
        /// unset.
        /// </summary>
        public IExecutor AddParameter(bool? value)
        {
            if (!value.HasValue)
                return AddNullParameter();

            string name = NextParamName;
            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.Boolean, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(byte? value)
        {
            if (!value.HasValue)
                return AddNullParameter();

            string name = NextParamName;
            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.Byte, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(Guid? value)
        {
            if (!value.HasValue)
                return AddNullParameter();

            string name = NextParamName;
            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.Guid, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(ulong? value)
        {
            if (!value.HasValue)
                return AddNullParameter();

            string name = NextParamName;
            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.UInt64, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(uint? value)
        {
            if (!value.HasValue)
                return AddNullParameter();

            string name = NextParamName;
            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.UInt32, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(ushort? value)
        {
            if (!value.HasValue)
                return AddNullParameter();

            string name = NextParamName;
            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.UInt16, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(sbyte? value)
        {
            if (!value.HasValue)
                return AddNullParameter();

            string name = NextParamName;
            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.SByte, Value = value.Value });
            return this;
        }

        public IExecutor AddParameter(BigInteger? value)
        {
            if (!value.HasValue)
                return AddNullParameter();

            string name = NextParamName;
            _Parameters.Add(new DuckDBParameter() { ParameterName = name, DbType = DbType.VarNumeric, Value = value.Value });
            return this;
        }

        /// <summary>
        /// Every element, null included, becomes its own parameter with a fresh session name, and
        /// their placeholders join into one entry. For elements named a and b that entry is
        /// "$a,$b". An empty sequence adds an empty placeholder and no parameters.
        /// </summary>
        public IExecutor AddParameter(System.Collections.IEnumerable values)
        {
            System.Text.StringBuilder paramBuilder = new();

            foreach (object? value in values)
            {
                if (paramBuilder.Length > 0) paramBuilder.Append(',');
                // Names come straight from the session here rather than through NextParamName,
                // which would add one placeholder per element.
                string name = _Session.NextParaName;
                _Parameters.Add(new DuckDBParameter() { ParameterName = name, Value = value });
                paramBuilder.Append('$').Append(name);
            }

            // Only one entry is added for the whole sequence, so it fills a single placeholder
            // slot.
            _ParamNames.Add(paramBuilder.ToString());
            return this;
        }

        public int Execute()
        {
            // NoParam picks the plain session overload. Otherwise the session gets the SQL, the
            // placeholder list and the parameters, which is the same split every run method below
            // uses.
            if (NoParam)
                return _Session.Execute(_SQL);

            return _Session.Execute(_SQL, _ParamNames, _Parameters);
        }

        /// <summary>
        /// Both branches give the same callback to the session; only the presence of parameters
        /// chooses the overload.
        /// </summary>
        public void Execute(Action<DbDataReader> reading)
        {
            if (NoParam)
            {
                _Session.Execute(_SQL, reading);
                return;
            }

            _Session.Execute(_SQL, _ParamNames, _Parameters, reading);
        }

        /// <summary>
        /// The async forms pass the token through and return the session's task directly, without
        /// awaiting it here.
        /// </summary>
        public Task<int> ExecuteAsync(CancellationToken token)
        {
            if (NoParam)
                return _Session.ExecuteAsync(_SQL, token);

            return _Session.ExecuteAsync(_SQL, _ParamNames, _Parameters, token);
        }

        public Task ExecuteAsync(Action<DbDataReader> reading, CancellationToken token)
        {
            if (NoParam)
                return _Session.ExecuteAsync(_SQL, reading, token);

            return _Session.ExecuteAsync(_SQL, _ParamNames, _Parameters, reading, token);
        }

        public void ExecuteWhile(Func<DbDataReader, bool> reading)
        {
            if (NoParam)
                _Session.ReadWhile(_SQL, reading);
            else
                _Session.ReadWhile(_SQL, _ParamNames, _Parameters, reading);
        }

        public Task ExecuteWhileAsync(Func<DbDataReader, bool> reading, CancellationToken token)
        {
            if (NoParam)
                return _Session.ReadWhileAsync(_SQL, reading, token);

            return _Session.ReadWhileAsync(_SQL, _ParamNames, _Parameters, reading, token);
        }

        public IReadOnlyCollection<T> Read<T>(Func<DbDataReader, T> reading)
        {
            if (NoParam)
                return _Session.Read(_SQL, reading);

            return _Session.Read(_SQL, _ParamNames, _Parameters, reading);
        }

        public void Read(IRowReader reader)
        {
            if (NoParam)
                _Session.Read(_SQL, reader);
            else
                _Session.Read(_SQL, _ParamNames, _Parameters, reader);
        }

        /// <summary>
        /// Several readers are wrapped in one CompositeRowReader and run through the single-reader
        /// path.
        /// </summary>
        public void Read(params IRowReader[] readers)
        {
            Read(new CompositeRowReader(readers));
        }

        public void Read(IDataRowHandler handler)
        {
            if (NoParam)
                _Session.Read(_SQL, handler);
            else
                _Session.Read(_SQL, _ParamNames, _Parameters, handler);
        }

        public IRowIterator ReadRowIterator()
        {
            if (NoParam)
                return _Session.ReadRowIterator(_SQL);

            // The session's iterator is returned to the caller as is.
            return _Session.ReadRowIterator(_SQL, _ParamNames, _Parameters);
        }

        public Task<IReadOnlyCollection<T>> ReadAsync<T>(Func<DbDataReader, T> reading, CancellationToken token)
        {
            if (NoParam)
                return _Session.ReadAsync(_SQL, reading, token);

            return _Session.ReadAsync(_SQL, _ParamNames, _Parameters, reading, token);
        }

        public Task ReadAsync(IRowReader reader, CancellationToken token)
        {
            if (NoParam)
                return _Session.ReadAsync(_SQL, reader, token);

            return _Session.ReadAsync(_SQL, _ParamNames, _Parameters, reader, token);
        }

        /// <summary>
        /// As in the synchronous form, the readers are combined into one CompositeRowReader first.
        /// </summary>
        public Task ReadAsync(CancellationToken token, params IRowReader[] readers)
        {
            return ReadAsync(new CompositeRowReader(readers), token);
        }

        public Task ReadAsync(IDataRowHandler handler, CancellationToken token)
        {
            if (NoParam)
                return _Session.ReadAsync(_SQL, handler, token);

            return _Session.ReadAsync(_SQL, _ParamNames, _Parameters, handler, token);
        }

        public Task<IRowIterator> ReadRowIteratorAsync(CancellationToken token)
        {
            if (NoParam)
                return _Session.ReadRowIteratorAsync(_SQL, token);

            return _Session.ReadRowIteratorAsync(_SQL, _ParamNames, _Parameters, token);
        }

        public T ReadFirst<T>(Func<DbDataReader, T> handler)
        {
            if (NoParam)
                return _Session.ReadFirst(_SQL, handler);

            return _Session.ReadFirst(_SQL, _ParamNames, _Parameters, handler);
        }

        public Task<T> ReadFirstAsync<T>(Func<DbDataReader, T> handler, CancellationToken token)
        {
            if (NoParam)
                return _Session.ReadFirstAsync(_SQL, handler, token);

            return _Session.ReadFirstAsync(_SQL, _ParamNames, _Parameters, handler, token);
        }

        /// <summary>
        /// Only this method formats the SQL itself. Each {0}-style item is replaced by the matching
        /// placeholder text, and a callback adds every parameter object to the command's parameter
        /// collection. The SQL must hold no format index beyond the placeholder count, and literal
        /// braces must be doubled, or string.Format throws.
        /// </summary>
        public T ReadScalar<T>()
        {
            if (NoParam)
                return _Session.ReadScalar<T>(_SQL, null);

            return _Session.ReadScalar<T>(string.Format(_SQL, _ParamNames.ToArray()), parameters => _Parameters.ForEach(p => parameters.Add(p)));
        }

        /// <summary>
        /// The async form passes the unformatted SQL and both lists to the session, like the other
        /// run methods.
        /// </summary>
        public Task<T> ReadScalarAsync<T>(CancellationToken token)
        {
            if (NoParam)
                return _Session.ReadScalarAsync<T>(_SQL, token);

            return _Session.ReadScalarAsync<T>(_SQL, _ParamNames, _Parameters, token);
        }
    }
}
