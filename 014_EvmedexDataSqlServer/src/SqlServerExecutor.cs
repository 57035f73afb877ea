/*
 * Collects the arguments for one SQL command and then runs it through a SqlServerSession. A
 * positional add appends one format argument: either a name taken from the session's NextParaName
 * or the literal NULL. Unless the value is null, it also appends a SqlParameter with that same
 * name. A named add appends only a SqlParameter called "@" plus the given name, which the command
 * text must reference directly. Every execute, read and scalar method formats the stored command
 * with string.Format over the format arguments, so the n-th positional add fills {n}. It then
 * passes the text and an array copy of the parameters to the matching session method; nothing is
 * cleared, so the instance can be run again and later adds change later runs.
 */
namespace Evmedex.Data.SqlServer
{
	using System.Collections.Generic;
	using Microsoft.Data.SqlClient;
	using System.Collections;
	using System.Text;
	using System;
	using System.Data.Common;
	using System.Data;
	using System.Threading.Tasks;
	using System.Threading;

	/// <summary>
	/// Represents a executor build a sql to run. 
	/// </summary>
	internal sealed class SqlServerExecutor : IExecutor
	{
		/// <summary>
		/// Text put in place of a positional placeholder when the value is null, so the SQL gets
		/// the NULL keyword and no SqlParameter is created for that slot.
		/// </summary>
		private const string NULL = "NULL";
		/// <summary>
		/// Supplies positional parameter names through NextParaName and carries out every execute
		/// and read call.
		/// </summary>
		private readonly SqlServerSession _Session;
		private readonly string _Command;
		/// <summary>
		/// Format arguments in the order of positional adds; entry i fills {i} in the command, and
		/// one entry may hold several comma-joined names.
		/// </summary>
		private readonly List<string> _ParamNames;
		/// <summary>
		/// Every SqlParameter, positional and named alike, in the order added; the whole list goes
		/// with each execution.
		/// </summary>
		private readonly List<SqlParameter> _Parameters;

		/// <summary>
		/// Instantiates an instance of SqlServerExecutor.
		/// </summary>
		/// <param name="session"><see cref="SqlServerSession"/></param>
		/// <param name="command">the database command object</param>
		public SqlServerExecutor(SqlServerSession session, string command)
		{
			_Session = session;
			// Kept as an unformatted composite format string until execution. Literal braces in it
			// must be doubled, and any {n} at or above the number of positional adds makes
			// string.Format throw FormatException.
			_Command = command;

			_ParamNames = new();
			_Parameters = new();
		}
		/// <summary>
		/// The command of this instance, this is the command passed to the 
		/// executor creation method of session.
		/// </summary>
		public string Command => _Command;
		/// <summary>
		/// Not support on this version.
		/// </summary>
		public IExecutor AddArrayParameter<T>(string name, T[] value)
			=> throw new NotSupportedException();
		/// <summary>
		/// Not support on this version.
		/// </summary>
		/// <exception cref="NotSupportedException"></exception>
		public IExecutor AddArrayParameter<T>(T[] value)
			=> throw new NotSupportedException();
		/// <summary>
		/// Adds a positional blob parameter taken from a part of <paramref name="value"/>.
		/// </summary>
		public IExecutor AddBlobParameter(byte[] value, int offset, int length)
		{
			// A null array creates no parameter; the NULL literal still takes this call's format
			// index, so later positional indices do not shift.
			if (value == null)
				_ParamNames.Add(NULL);
			else
			{
                // The same name goes into both the format arguments and the SqlParameter, so the
                // placeholder text and the bound parameter match.
                string paraName = _Session.NextParaName;
                _ParamNames.Add(paraName);
				// A range covering the whole array passes the caller's array as is, for example
				// length 10 with offset 0 and length 10.
				if (offset == 0 && length == value.Length)
					_Parameters.Add(new SqlParameter(paraName, value));
				else
				{
					// A partial range is copied out: with a 10-byte array, offset 2 and length 5,
					// actual holds value[2] through value[6]. Array.Copy throws if offset plus
					// length runs past the end.
					byte[] actual = new byte[length]; 
					Array.Copy(value, offset, actual, 0, length);
					_Parameters.Add(new SqlParameter(paraName, actual));
				}
			}
			return this;
		}
		/// <summary>
		/// Adds a named blob parameter taken from a part of <paramref name="value"/>.
		/// </summary>
		public IExecutor AddBlobParameter(string name, byte[] value, int offset, int length)
		{
			// Named forms record nothing in the format arguments, so they can be mixed with
			// positional adds without changing any {n} index.
			string pname = $"@{name}";
			// Unlike the positional form, a null array still yields a parameter carrying
			// DBNull.Value, so an @name reference in the command stays bound.
			if (value is not null)
			{
				if (offset == 0 && length == value.Length)
					_Parameters.Add(new(pname, value));
				else
				{
					// Same slicing as the positional overload; a range past the array's end throws
					// from Array.Copy.
					byte[] actual = new byte[length];
					Array.Copy(value, offset, actual, 0, length);
					_Parameters.Add(new(pname, actual));
				}
			}
			else
				_Parameters.Add(new() { ParameterName = pname, Value = DBNull.Value });
			return this;
		}
		/// <summary>
		/// Not support on this version.
		/// </summary>
		/// <exception cref="NotSupportedException"></exception>
		public IExecutor AddJsonParameter<T>(string name, T value)
			=> throw new NotSupportedException();
		/// <summary>
		/// Not support on this version.
		/// </summary>
		/// <exception cref="NotSupportedException"></exception>
		public IExecutor AddJsonParameter<T>(T value)
			=> throw new NotSupportedException();
		/// <summary>
		/// Only the NULL literal is added as a format argument; no SqlParameter exists for this
		/// slot.
		/// </summary>
		public IExecutor AddNullParameter()
		{
			_ParamNames.Add(NULL);
			return this;
		}

		/// <summary>
		/// Adds a parameter with DBNull.Value and no explicit SqlDbType; each named overload below
		/// sends its missing values here.
		/// </summary>
		public IExecutor AddNullParameter(string name)
		{
			string pname = $"@{name}";
			_Parameters.Add(new () 
			{ 
				ParameterName = pname,
				Value = DBNull.Value,
			});
			return this;
		}
		/// <summary>
		/// No SqlDbType is set, so the type comes from the runtime value. A null reference goes to
		/// AddNullParameter(name), while DBNull.Value is stored as the value like any other object.
		/// </summary>
		public IExecutor AddParameter(string name, object value)
		{
			if (value is null)
				return AddNullParameter(name);
			string pname = $"@{name}";
			SqlParameter parameter = new()
			{
				ParameterName = pname,
			};
			if (value is not null)//其他情况，包括DbNull.Value
				parameter.Value = value;
			_Parameters.Add(parameter);
			return this;
		}

		/// <summary>
		/// Strings are sent as SqlDbType.VarChar, not NVarChar.
		/// </summary>
		public IExecutor AddParameter(string name, string value)
		{
			if (value is null)
				return AddNullParameter(name);
			string pname = $"@{name}";
			_Parameters.Add(new (pname, SqlDbType.VarChar) { Value = value , });
			return this;
		}
		/// <summary>
		/// This and the nullable named overloads after it follow one pattern: a missing value goes
		/// to AddNullParameter(name), otherwise the value is sent with a fixed SqlDbType, here Int.
		/// </summary>
		public IExecutor AddParameter(string name, int? value)
		{
			if (!value.HasValue)
				return AddNullParameter(name);
			string pname = $"@{name}";
			_Parameters.Add(new (pname, SqlDbType.Int) { Value = value.Value });
			return this;
		}
		public IExecutor AddParameter(string name, long? value)
		{
			if (!value.HasValue)
				return AddNullParameter(name);
			string pname = $"@{name}";
			_Parameters.Add(new (pname, SqlDbType.BigInt) { Value = value.Value });
			return this;

		}
		public IExecutor AddParameter(string name, short? value)
		{
			if (!value.HasValue)
				return AddNullParameter(name);
			string pname = $"@{name}";
			_Parameters.Add(new (pname, SqlDbType.SmallInt) { Value = value.Value });
			return this;
		}
		public IExecutor AddParameter(string name, double? value)
		{
			if (!value.HasValue)
				return AddNullParameter(name);
			string pname = $"@{name}";
			_Parameters.Add(new (pname, SqlDbType.Float) { Value = value.Value });
			return this;

		}
		/// <summary>
		/// A float is sent with SqlDbType.Float, the same SqlDbType used for double.
		/// </summary>
		public IExecutor AddParameter(string name, float? value)
		{
			if (!value.HasValue)
				return AddNullParameter(name);
			string pname = $"@{name}";
			_Parameters.Add(new (pname, SqlDbType.Float) { Value = value.Value });
			return this;

		}

		public IExecutor AddParameter(string name, decimal? value)
		{
			if (!value.HasValue)
				return AddNullParameter(name);
			string pname = $"@{name}";
			_Parameters.Add(new (pname, SqlDbType.Decimal) { Value = value.Value });
			return this;

		}
		public IExecutor AddParameter(string name, Guid? value)
		{
			if (!value.HasValue)
				return AddNullParameter(name);
			string pname = $"@{name}";
			_Parameters.Add(new (pname, SqlDbType.UniqueIdentifier) { Value = value.Value });
			return this;

		}
		/// <summary>
		/// Mapped to SqlDbType.DateTime, not DateTime2.
		/// </summary>
		public IExecutor AddParameter(string name, DateTime? value)
		{
			if (!value.HasValue)
				return AddNullParameter(name);
			string pname = $"@{name}";
			_Parameters.Add(new (pname, SqlDbType.DateTime) { Value = value.Value });
			return this;

		}

		/// <summary>
		/// TimeSpan, like the byte, unsigned, sbyte and BigInteger overloads below, throws
		/// NotSupportedException and adds nothing.
		/// </summary>
		public IExecutor AddParameter(string name, TimeSpan? value)
			=> throw new NotSupportedException();
		/// <summary>
		/// DateOnly maps to SqlDbType.Date, and TimeOnly below maps to SqlDbType.Time.
		/// </summary>
		public IExecutor AddParameter(string name, DateOnly? value)
		{
			if (!value.HasValue)
				return AddNullParameter(name);
			string pname = $"@{name}";
			_Parameters.Add(new (pname, SqlDbType.Date) { Value = value.Value });
			return this;

		}
		public IExecutor AddParameter(string name, TimeOnly? value)
		{
			if (!value.HasValue)
				return AddNullParameter(name);
			string pname = $"@{name}";
			_Parameters.Add(new (pname, SqlDbType.Time) { Value = value.Value });
			return this;

		}
		public IExecutor AddParameter(string name, bool? value)
		{
			if (!value.HasValue)
				return AddNullParameter(name);
			string pname = $"@{name}";
			_Parameters.Add(new SqlParameter(pname, SqlDbType.Bit) { Value = value.Value });
			return this;
		}
		public IExecutor AddParameter(string name, byte? value)
			=> throw new NotSupportedException();
		public IExecutor AddParameter(string name, ulong? value)
			=> throw new NotSupportedException();
		public IExecutor AddParameter(string name, uint? value)
			=> throw new NotSupportedException();
		public IExecutor AddParameter(string name, ushort? value)
			=> throw new NotSupportedException();
		public IExecutor AddParameter(string name, sbyte? value)
			=> throw new NotSupportedException();
		public IExecutor AddParameter(string name, System.Numerics.BigInteger? value)
			=> throw new NotSupportedException();
		/// <summary>
		/// A non-null value gets a fresh session name and a parameter whose type comes from the
		/// value; DBNull.Value is not null here, so it is bound as a parameter rather than written
		/// as the NULL literal.
		/// </summary>
		public IExecutor AddParameter(object value)
		{
			if (value is null)
				_ParamNames.Add(NULL);
			else
			{
                string paraName = _Session.NextParaName;
				_ParamNames.Add(paraName);
				_Parameters.Add(new(paraName, value));
			}
			return this;
		}
		/// <summary>
		/// The positional string form also uses VarChar; a null string becomes the NULL literal.
		/// </summary>
		public IExecutor AddParameter(string value)
		{
			if (value is null)
				_ParamNames.Add(NULL);
			else
			{
                string paraName = _Session.NextParaName;
                _ParamNames.Add(paraName);
				_Parameters.Add(new (paraName, SqlDbType.VarChar) { Value = value });
			}
			return this;
		}
		/// <summary>
		/// The nullable positional overloads send a missing value to AddNullParameter(), so each
		/// call still uses exactly one format index whether or not it has a value.
		/// </summary>
		public IExecutor AddParameter(int? value)
		{
			if (!value.HasValue)
				return AddNullParameter();
            string paraName = _Session.NextParaName;
            _ParamNames.Add(paraName);
			_Parameters.Add(new(paraName, SqlDbType.Int) { Value = value.Value });
			return this;
		}
		public IExecutor AddParameter(long? value)
		{
			if (!value.HasValue)
				return AddNullParameter();
			string paraName = _Session.NextParaName;
			_ParamNames.Add(paraName);
			_Parameters.Add(new(paraName, SqlDbType.BigInt) { Value = value.Value });
			return this;
		}
		public IExecutor AddParameter(short? value)
		{
			if (!value.HasValue)
				return AddNullParameter();
			string paraName = _Session.NextParaName;
			_ParamNames.Add(paraName);
			_Parameters.Add(new (paraName, SqlDbType.SmallInt) { Value = value.Value });
			return this;
		}
		public IExecutor AddParameter(double? value)
		{
			if (!value.HasValue)
				return AddNullParameter();
			string paraName = _Session.NextParaName;
			_ParamNames.Add(paraName);
			_Parameters.Add(new (paraName, SqlDbType.Float) { Value = value.Value });
			return this;
		}
		/// <summary>
		/// Like the named form, a float is sent with SqlDbType.Float.
		/// </summary>
		public IExecutor AddParameter(float? value)
		{
			if (!value.HasValue)
				return AddNullParameter();
			string paraName = _Session.NextParaName;
			_ParamNames.Add(paraName);
			_Parameters.Add(new (paraName, SqlDbType.Float) { Value = value.Value });
			return this;
		}
		public IExecutor AddParameter(decimal? value)
		{
			if (!value.HasValue)
				return AddNullParameter();
			string paraName = _Session.NextParaName;
			_ParamNames.Add(paraName);
			_Parameters.Add(new(paraName, SqlDbType.Decimal) { Value = value.Value });
			return this;
		}
		public IExecutor AddParameter(Guid? value)
		{
			if (!value.HasValue)
				return AddNullParameter();
			string paraName = _Session.NextParaName;
			_ParamNames.Add(paraName);
			_Parameters.Add(new(paraName, SqlDbType.UniqueIdentifier) { Value = value.Value });
			return this;
		}
		/// <summary>
		/// Positional DateTime also maps to SqlDbType.DateTime.
		/// </summary>
		public IExecutor AddParameter(DateTime? value)
		{
			if (!value.HasValue)
				return AddNullParameter();
			string paraName = _Session.NextParaName;
			_ParamNames.Add(paraName);
			_Parameters.Add(new(paraName, SqlDbType.DateTime) { Value = value.Value });
			return this;
		}
		/// <summary>
		/// The unsupported positional types throw here and below, leaving the format arguments
		/// unchanged.
		/// </summary>
		public IExecutor AddParameter(TimeSpan? value)
			=> throw new NotSupportedException();
		public IExecutor AddParameter(DateOnly? value)
		{
			if (!value.HasValue)
				return AddNullParameter();
			string paraName = _Session.NextParaName;
			_ParamNames.Add(paraName);
			_Parameters.Add(new(paraName, SqlDbType.Date) { Value = value.Value });
			return this;
		}
		public IExecutor AddParameter(TimeOnly? value)
		{
			if (!value.HasValue)
				return AddNullParameter();
			string paraName = _Session.NextParaName;
			_ParamNames.Add(paraName);
			_Parameters.Add(new(paraName, SqlDbType.Time) { Value = value.Value });
			return this;
		}
		public IExecutor AddParameter(bool? value)
		{
			if (!value.HasValue)
				return AddNullParameter();
			string paraName = _Session.NextParaName;
			_ParamNames.Add(paraName);
			_Parameters.Add(new(paraName, SqlDbType.Bit) { Value = value.Value });
			return this;
		}
		public IExecutor AddParameter(byte? value)
			=> throw new NotSupportedException();
		public IExecutor AddParameter(ulong? value)
			=> throw new NotSupportedException();
		public IExecutor AddParameter(uint? value)
			=> throw new NotSupportedException();
		public IExecutor AddParameter(ushort? value)
			=> throw new NotSupportedException();
		public IExecutor AddParameter(sbyte? value)
			=> throw new NotSupportedException();
		public IExecutor AddParameter(System.Numerics.BigInteger? value)
			=> throw new NotSupportedException();
		/// <summary>
		/// Expands a sequence into one parameter per item and fills a single placeholder with the
		/// joined names, as used in an IN list.
		/// </summary>
		public IExecutor AddParameter(IEnumerable values)
		{
			StringBuilder nameBuilder = new();
			// An array argument binds to this overload rather than AddParameter(object), because
			// IEnumerable is the more specific type. A byte[] passed here becomes one parameter
			// per byte; AddBlobParameter keeps it whole.
			foreach (var item in values)
			{
				if (nameBuilder.Length > 0)
					nameBuilder.Append(',');
				// Each item takes its own session name and a parameter whose type comes from the
				// item.
				var actualName = _Session.NextParaName;
				_Parameters.Add(new(actualName, item));
				nameBuilder.Append(actualName);
			}
			// The joined names count as one format argument. For example, three items named a, b
			// and c give "a,b,c" in a single {n}; an empty sequence adds an empty string and no
			// parameters.
			_ParamNames.Add(nameBuilder.ToString());
			return this;
		}
		/// <summary>
		/// Execute this command. 
		/// </summary>
		public int Execute() => _Session.Execute(string.Format(_Command, _ParamNames.ToArray()), _Parameters.ToArray());
		/// <summary>
		/// Execute this command.
		/// </summary>
		public void Execute(Action<DbDataReader> reading)
			=> _Session.Read(string.Format(_Command, _ParamNames.ToArray()), reading, _Parameters.ToArray());
		/// <summary>
		/// Execute this command asynchronously.
		/// </summary>
		public async Task<int> ExecuteAsync( CancellationToken token)
			=> await _Session.ExecuteAsync(string.Format(_Command, _ParamNames.ToArray()), token, _Parameters.ToArray());
		/// <summary>
		/// Execute this command asynchronously.
		/// </summary>
		public async Task ExecuteAsync(Action<DbDataReader> reading, CancellationToken token)
			=> await _Session.ReadAsync(string.Format(_Command, _ParamNames.ToArray()), reading, token, _Parameters.ToArray());
		/// <summary>
		/// Execute this command, reading the results with <paramref name="reading"/>.
		/// </summary>
		public void ExecuteWhile(Func<DbDataReader, bool> reading)
			=> _Session.ReadWhile(string.Format(_Command, _ParamNames.ToArray()), reading, _Parameters.ToArray());
		/// <summary>
		/// Execute this command asynchronously, reading the results with <paramref name="reading"/>.
		/// </summary>
		public async Task ExecuteWhileAsync(Func<DbDataReader, bool> reading, CancellationToken token)
			=> await _Session.ReadWhileAsync(string.Format(_Command, _ParamNames.ToArray()), reading, token, _Parameters.ToArray());
		/// <summary>
		/// Read the results from the database, apply the <paramref name="reading"/>
		/// to the results and return the return values of the <paramref name="reading"/>.
		/// </summary>
		public IReadOnlyCollection<T> Read<T>(Func<DbDataReader, T> reading)
			=> _Session.Read(string.Format(_Command, _ParamNames.ToArray()), reading, _Parameters.ToArray());
		/// <summary>
		/// 将数据记录读出，并使用IRowReader对象进行保存。
		/// </summary>
		/// <param name="reader">the reader to save the read results.</param>
		public void Read(IRowReader reader)
			=> _Session.Read(string.Format(_Command, _ParamNames.ToArray()), reader, _Parameters.ToArray());
		/// <summary>
		/// 将数据记录同时读出到多个读取器中。
		/// </summary>
		/// <param name="readers">the readers to save the read results.</param>
		public void Read(params IRowReader[] readers)
			=> _Session.Read(string.Format(_Command, _ParamNames.ToArray()), new CompositeRowReader(readers), _Parameters.ToArray());
		/// <summary>
		/// 将数据记录读出，并使用IDataRowHandler对象进行保存。
		/// </summary>
		/// <param name="handler">the handler to save the read results.</param>
		public void Read(IDataRowHandler handler)
			=> _Session.Read(string.Format(_Command, _ParamNames.ToArray()), handler, _Parameters.ToArray());
		/// <summary>
		/// 创建一个可以对查询结果进行迭代的迭代器。
		/// </summary>
		public IRowIterator ReadRowIterator()
			=> _Session.ReadRowIterator(string.Format(_Command, _ParamNames.ToArray()), _Parameters.ToArray());
		/// <summary>
		/// Read the results from the database, apply the <paramref name="reading"/>
		/// to the results and return the return values of the <paramref name="reading"/>.
		/// </summary>
		public async Task<IReadOnlyCollection<T>> ReadAsync<T>(Func<DbDataReader, T> reading, CancellationToken token)
			=> await _Session.ReadAsync<T>(string.Format(_Command, _ParamNames.ToArray()), reading, token, _Parameters.ToArray());
		/// <summary>
		/// 将数据记录读出，并使用IRowReader对象进行保存。
		/// </summary>
		/// <param name="reader">the reader to save the read results.</param>
		public async Task ReadAsync(IRowReader reader, CancellationToken token)
			=> await _Session.ReadAsync(string.Format(_Command, _ParamNames.ToArray()), reader, token, _Parameters.ToArray());
		/// <summary>
		/// 将数据记录同时读出到多个读取器中。
		/// </summary>
		/// <param name="readers">the readers to save the read results.</param>
		public async Task ReadAsync(CancellationToken token, params IRowReader[] readers)
			=> await _Session.ReadAsync(string.Format(_Command, _ParamNames.ToArray()), new CompositeRowReader(readers), token, _Parameters.ToArray());
		/// <summary>
		/// 将数据记录读出，并使用IDataRowHandler对象进行保存。
		/// </summary>
		/// <param name="handler">the handler to save the read results.</param>
		public async Task ReadAsync(IDataRowHandler handler, CancellationToken token)
			=> await _Session.ReadAsync(string.Format(_Command, _ParamNames.ToArray()), handler, token, _Parameters.ToArray());
		/// <summary>
		/// 创建一个可以对查询结果进行迭代的迭代器。
		/// </summary>
		public async Task<IRowIterator> ReadRowIteratorAsync(CancellationToken token)
			=> await _Session.ReadRowIteratorAsync(string.Format(_Command, _ParamNames.ToArray()), token, _Parameters.ToArray());
		/// <summary>
		/// Read the first row(if exists) from the database, apply the <paramref name="handler"/> to the row.
		/// </summary>
		public T ReadFirst<T>(Func<DbDataReader, T> handler)
			=> _Session.ReadFirst<T>(string.Format(_Command, _ParamNames.ToArray()), handler, _Parameters.ToArray());
		/// <summary>
		/// Read the first row(if exists) from the database, apply the <paramref name="handler"/> to the row.
		/// </summary>
		public async Task<T> ReadFirstAsync<T>(Func<DbDataReader, T> handler, CancellationToken token)
			=> await _Session.ReadFirstAsync<T>(string.Format(_Command, _ParamNames.ToArray()), handler, token, _Parameters.ToArray());
		/// <summary>
		/// 读取第一行第一列标量的值，并将其转换为T类型。
		/// </summary>
		public T ReadScalar<T>()
			=> _Session.ExecuteScalar<T>(string.Format(_Command, _ParamNames.ToArray()), _Parameters.ToArray());
		/// <summary>
		/// 异步读取第一行第一列标量的值，并将其转换为T类型。
		/// </summary>
		public async Task<T> ReadScalarAsync<T>(CancellationToken token)
			=> await _Session.ExecuteScalarAsync<T>(string.Format(_Command, _ParamNames.ToArray()), token, _Parameters.ToArray());
	}
}
