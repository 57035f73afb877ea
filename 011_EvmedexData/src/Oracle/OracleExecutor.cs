/*
 * Builds one SQL command with its parameters and passes it to an OracleSession to execute or read.
 * Each unnamed Add call takes a fresh name from the session, records it in a placeholder list and
 * binds a parameter. Named Add calls bind a parameter called "@" plus the name and add no
 * placeholder. Every Execute or Read call fills Command's {0}, {1}… slots from the placeholder
 * list through string.Format, so unnamed parameters must be added in slot order. A null unnamed
 * value writes the NULL literal into its slot and binds nothing.
 */
namespace Evmedex.Data.Oracle;

using Evmedex.Data;
using global::Oracle.ManagedDataAccess.Client;
using global::Oracle.ManagedDataAccess.Types;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;

internal sealed class OracleExecutor(OracleSession session, string command) : IExecutor
{
	/// <summary>
	/// Literal SQL text written into a slot for a null unnamed value, in place of a bound
	/// parameter.
	/// </summary>
	private const string NULL = "NULL";

	private readonly OracleSession _Session = session;
	/// <summary>
	/// Holds one entry per format slot of Command, in the order the unnamed calls were made. An
	/// entry is a parameter name, the NULL literal, or several names joined by commas.
	/// </summary>
	private readonly List<string> _ParamNames = [];
	/// <summary>
	/// Every bound parameter from both unnamed and named calls. It is copied to an array and passed
	/// to the session on each execution.
	/// </summary>
	private readonly List<OracleParameter> _Parameters = [];

	public string Command { get; } = command;

	/// <summary>
	/// Array parameters, named or unnamed, throw NotSupportedException for any input.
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
	/// Binds bytes offset to offset+length-1 of value as one unnamed parameter. A null array only
	/// writes the NULL literal into its slot.
	/// </summary>
	public IExecutor AddBlobParameter(byte[]? value, int offset, int length)
	{
		if (value is null)
		{
			_ParamNames.Add(NULL);
		}
		else
		{
			var name = _Session.NextParaName;

			_ParamNames.Add(name);
			
			// The array is bound as is when the range covers all of it. Otherwise the range is
			// copied out: offset 2 and length 3 on a 10-byte array bind a new 3-byte array holding
			// bytes 2 to 4.
			if (offset == 0 && length == value.Length)
			{
				_Parameters.Add(new(name, value));
			}
			else
			{
				var data = new byte[length];
				// Array.Copy throws if offset or length is negative, or if offset plus length goes
				// past value.Length.
				Array.Copy(value, offset, data, 0, length);
				_Parameters.Add(new(name, data));
			}
		}

		return this;
	}

	/// <summary>
	/// Binds the bytes under "@" plus name and adds no slot entry, so this parameter never fills a
	/// format slot.
	/// </summary>
	public IExecutor AddBlobParameter(
		string             name,
		byte[]?            value,
		int                offset,
		int                length
	)
	{
		var paramName = $"@{name}";

		if (value is not null)
		{
			if (offset == 0 && length == value.Length)
			{
				_Parameters.Add(new(paramName, value));
			}
			else
			{
				var data = new byte[length];
				Array.Copy(value, offset, data, 0, length);
				_Parameters.Add(new(paramName, data));
			}

		}
		else
		{
			// A null array still binds a parameter that carries only the name. The unnamed
			// overload binds nothing in that case.
			_Parameters.Add(new(){ParameterName = paramName});
		}

		return this;
	}

	/// <summary>
	/// JSON parameters throw NotSupportedException in both the named and unnamed forms.
	/// </summary>
	public IExecutor AddJsonParameter<T>(string name, T value)
	{
		throw new NotSupportedException();
	}

	public IExecutor AddJsonParameter<T>(T value)
	{
		throw new NotSupportedException();
	}

	/// <summary>
	/// Fills the next slot with the NULL literal without taking a name from the session or binding
	/// anything.
	/// </summary>
	public IExecutor AddNullParameter()
	{
		_ParamNames.Add(NULL);
		return this;
	}

	/// <summary>
	/// Binds a parameter with only its name set and no slot, so a null named value is never inlined
	/// as the NULL literal.
	/// </summary>
	public IExecutor AddNullParameter(string name)
	{
		var paramName = $"@{name}";

		_Parameters.Add(new(){ParameterName = paramName});
		
		return this;
	}

	/// <summary>
	/// Binds any non-null value without setting OracleDbType, so the type is left to the driver. A
	/// null value goes to AddNullParameter(name).
	/// </summary>
	public IExecutor AddParameter(string name, object? value)
	{
		if (value is null)
		{
			return AddNullParameter(name);
		}

		var paramName = $"@{name}";

		var param = new OracleParameter(){ParameterName = paramName};
		
		if (value is not null)
		{
			param.Value = value;
		}

		_Parameters.Add(param);
		
		return this;
	}

	public IExecutor AddParameter(string name, string? value)
	{
		if (value is null)
		{
			return AddNullParameter(name);
		}

		var paramName = $"@{name}";
		
		_Parameters.Add(new(paramName, OracleDbType.Varchar2){Value = value});
		
		return this;
	}

	public IExecutor AddParameter(string name, int? value)
	{
		if (!value.HasValue)
		{
			return AddNullParameter(name);
		}

		var paramName = $"@{name}";

		_Parameters.Add(new(paramName, OracleDbType.Int32){Value = value.Value});
		
		return this;
	}

	public IExecutor AddParameter(string name, long? value)
	{
		if (!value.HasValue)
		{
			return AddNullParameter(name);
		}

		var paramName = $"@{name}";

		_Parameters.Add(new(paramName, OracleDbType.Int64){Value = value.Value});
		
		return this;
	}

	public IExecutor AddParameter(string name, short? value)
	{
		if (!value.HasValue)
		{
			return AddNullParameter(name);
		}

		var paramName = $"@{name}";

		_Parameters.Add(new(paramName, OracleDbType.Int16){Value = value.Value});

		return this;
	}

	public IExecutor AddParameter(string name, double? value)
	{
		if (!value.HasValue)
		{
			return AddNullParameter(name);
		}

		var paramName = $"@{name}";
		
		_Parameters.Add(new(paramName, OracleDbType.Double){Value = value.Value});

		return this;
	}

	public IExecutor AddParameter(string name, float? value)
	{
		if (!value.HasValue)
		{
			return AddNullParameter(name);
		}

		var paramName = $"@{name}";
		
		_Parameters.Add(new(paramName, OracleDbType.Single){Value = value.Value});

		return this;
	}

	public IExecutor AddParameter(string name, decimal? value)
	{
		if (!value.HasValue)
		{
			return AddNullParameter(name);
		}

		var paramName = $"@{name}";

		_Parameters.Add(new(paramName, OracleDbType.Decimal){Value = value.Value});

		return this;
	}

	public IExecutor AddParameter(string name, DateTime? value)
	{
		if (!value.HasValue)
		{
			return AddNullParameter(name);
		}

		var paramName = $"@{name}";

		_Parameters.Add(new(paramName, OracleDbType.Date){Value = value.Value});

		return this;
	}

	/// <summary>
	/// TimeSpan, DateOnly and TimeOnly throw for named use, even when the value is null.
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
		{
			return AddNullParameter(name);
		}

		var paramName = $"@{name}";

		_Parameters.Add(new(paramName, OracleDbType.Boolean){Value = value.Value});

		return this;
	}

	/// <summary>
	/// The Guid, byte, unsigned, sbyte and BigInteger named overloads throw whatever the value.
	/// </summary>
	public IExecutor AddParameter(string name, Guid? value)
	{
		throw new NotSupportedException();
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

	/// <summary>
	/// The object overload uses the OracleParameter(name, value) constructor and leaves the type to
	/// be inferred from the value.
	/// </summary>
	public IExecutor AddParameter(object? value)
	{
		if (value is null)
		{
			return AddNullParameter();
		}

		// The name is appended before binding, so the slot index equals the number of earlier
		// unnamed calls. For example, the third unnamed call fills {2}.
		var name = _Session.NextParaName;

		_ParamNames.Add(name);
		_Parameters.Add(new(name, value));
		
		return this;
	}

	/// <summary>
	/// The typed unnamed overloads repeat this pattern with a fixed OracleDbType. A null value
	/// still uses up a slot, which holds the NULL literal.
	/// </summary>
	public IExecutor AddParameter(string? value)
	{
		if (value is null)
		{
			return AddNullParameter();
		}

		var name = _Session.NextParaName;

		_ParamNames.Add(name);
		_Parameters.Add(new(name, OracleDbType.Varchar2){Value = value});
		
		return this;
	}

	public IExecutor AddParameter(int? value)
	{
		if (!value.HasValue)
		{
			return AddNullParameter();
		}

		var name = _Session.NextParaName;

		_ParamNames.Add(name);
		_Parameters.Add(new(name, OracleDbType.Int32){Value = value.Value});
		
		return this;
	}

	public IExecutor AddParameter(long? value)
	{
		if (!value.HasValue)
		{
			return AddNullParameter();
		}

		var name = _Session.NextParaName;

		_ParamNames.Add(name);
		_Parameters.Add(new(name, OracleDbType.Int64){Value = value.Value});

		return this;
	}

	public IExecutor AddParameter(short? value)
	{
		if (!value.HasValue)
		{
			return AddNullParameter();
		}

		var name = _Session.NextParaName;

		_ParamNames.Add(name);
		_Parameters.Add(new(name, OracleDbType.Int16){Value = value.Value});

		return this;
	}

	public IExecutor AddParameter(double? value)
	{
		if (!value.HasValue)
		{
			return AddNullParameter();
		}

		var name = _Session.NextParaName;

		_ParamNames.Add(name);
		_Parameters.Add(new(name, OracleDbType.Double){Value = value.Value});

		return this;
	}

	public IExecutor AddParameter(float? value)
	{
		if (!value.HasValue)
		{
			return AddNullParameter();
		}

		var name = _Session.NextParaName;

		_ParamNames.Add(name);
		_Parameters.Add(new(name, OracleDbType.Single){Value = value.Value});

		return this;
	}

	public IExecutor AddParameter(decimal? value)
	{
		if (!value.HasValue)
		{
			return AddNullParameter();
		}

		var name = _Session.NextParaName;

		_ParamNames.Add(name);
		_Parameters.Add(new(name, OracleDbType.Decimal){Value = value.Value});

		return this;
	}

	public IExecutor AddParameter(DateTime? value)
	{
		if (!value.HasValue)
		{
			return AddNullParameter();
		}

		var name = _Session.NextParaName;

		_ParamNames.Add(name);
		_Parameters.Add(new(name, OracleDbType.Date){Value = value.Value});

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
		if (!value.HasValue)
		{
			return AddNullParameter();
		}

		var name = _Session.NextParaName;

		_ParamNames.Add(name);
		_Parameters.Add(new(name, OracleDbType.Boolean){Value = value.Value});

		return this;
	}

	public IExecutor AddParameter(Guid? value)
	{
		throw new NotSupportedException();
	}

	/// <summary>
	/// Unlike the named byte overload, this one binds the value as OracleDbType.Byte.
	/// </summary>
	public IExecutor AddParameter(byte? value)
	{
		if (!value.HasValue)
		{
			return AddNullParameter();
		}

		var name = _Session.NextParaName;

		_ParamNames.Add(name);
		_Parameters.Add(new(name, OracleDbType.Byte){Value = value.Value});

		return this;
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

	/// <summary>
	/// Binds each element as its own unnamed parameter and fills a single slot with all their names
	/// joined by commas. For example, three values give one slot holding three comma-separated
	/// session names.
	/// </summary>
	public IExecutor AddParameter(IEnumerable values)
	{
		var sb = new System.Text.StringBuilder();

		foreach (var v in values)
		{
			// A comma goes before every name except the first. An empty sequence leaves an empty
			// slot and binds nothing. Null elements are bound as parameters and are not replaced
			// by the NULL literal.
			if (sb.Length > 0)
			{
				sb.Append(',');
			}

			var name = _Session.NextParaName;

			_Parameters.Add(new(name, v));

			sb.Append(name);
		}

		_ParamNames.Add(sb.ToString());

		return this;
	}

	/// <summary>
	/// Every Execute and Read method below builds the command text the same way. They differ only
	/// in the session method they call and in whether they run asynchronously.
	/// </summary>
	public int Execute()
	{
		// Command is formatted again on each call. A slot index at or past the number of slot
		// entries makes string.Format throw FormatException, and literal braces in the SQL must be
		// doubled.
		return _Session.Execute(string.Format(Command, _ParamNames.ToArray()), _Parameters.ToArray());
	}

	public void Execute(Action<DbDataReader> reading)
	{
		_Session.Read(string.Format(Command, _ParamNames.ToArray()), reading, _Parameters.ToArray());
	}

	public Task<int> ExecuteAsync(CancellationToken token)
	{
		return _Session.ExecuteAsync(string.Format(Command, _ParamNames.ToArray()), token, _Parameters.ToArray());
	}

	public Task ExecuteAsync(Action<DbDataReader> reading, CancellationToken token)
	{
		return _Session.ReadAsync(string.Format(Command, _ParamNames.ToArray()), reading, token, _Parameters.ToArray());
	}

	public void ExecuteWhile(Func<DbDataReader, bool> reading)
	{
		_Session.ReadWhile(string.Format(Command, _ParamNames.ToArray()), reading, _Parameters.ToArray());
	}

	public Task ExecuteWhileAsync(Func<DbDataReader, bool> reading, CancellationToken token)
	{
		return _Session.ReadWhileAsync(string.Format(Command, _ParamNames.ToArray()), reading, token, _Parameters.ToArray());
	}

	public IReadOnlyCollection<T> Read<T>(Func<DbDataReader, T> reading)
	{
		return _Session.Read(string.Format(Command, _ParamNames.ToArray()), reading, _Parameters.ToArray());
	}

	public void Read(IRowReader reader)
	{
		_Session.Read(string.Format(Command, _ParamNames.ToArray()), reader, _Parameters.ToArray());
	}

	/// <summary>
	/// The readers are wrapped in one CompositeRowReader, so the session's single-reader Read
	/// overload is reused.
	/// </summary>
	public void Read(params IRowReader[] readers)
	{
		_Session.Read(string.Format(Command, _ParamNames.ToArray()), new CompositeRowReader(readers), _Parameters.ToArray());
	}

	public void Read(IDataRowHandler handler)
	{
		_Session.Read(string.Format(Command, _ParamNames.ToArray()), handler, _Parameters.ToArray());
	}

	public IRowIterator ReadRowIterator()
	{
		return _Session.ReadRowIterator(string.Format(Command, _ParamNames.ToArray()), _Parameters.ToArray());
	}

	public Task<IReadOnlyCollection<T>> ReadAsync<T>(Func<DbDataReader, T> reading, CancellationToken token)
	{
		return _Session.ReadAsync(string.Format(Command, _ParamNames.ToArray()), reading, token, _Parameters.ToArray());
	}

	public Task ReadAsync(IRowReader reader, CancellationToken token)
	{
		return _Session.ReadAsync(string.Format(Command, _ParamNames.ToArray()), reader, token, _Parameters.ToArray());
	}

	public Task ReadAsync(CancellationToken token, params IRowReader[] readers)
	{
		return _Session.ReadAsync(string.Format(Command, _ParamNames.ToArray()), new CompositeRowReader(readers), token, _Parameters.ToArray());
	}

	public Task ReadAsync(IDataRowHandler handler, CancellationToken token)
	{
		return _Session.ReadAsync(string.Format(Command, _ParamNames.ToArray()), handler, token, _Parameters.ToArray());
	}

	public Task<IRowIterator> ReadRowIteratorAsync(CancellationToken token)
	{
		return _Session.ReadRowIteratorAsync(string.Format(Command, _ParamNames.ToArray()), token, _Parameters.ToArray());
	}

	public T? ReadFirst<T>(Func<DbDataReader, T> handler)
	{
		return _Session.ReadFirst(string.Format(Command, _ParamNames.ToArray()), handler, _Parameters.ToArray());
	}

	public Task<T?> ReadFirstAsync<T>(Func<DbDataReader, T> handler, CancellationToken token)
	{
		return _Session.ReadFirstAsync(string.Format(Command, _ParamNames.ToArray()), handler, token, _Parameters.ToArray());
	}

	public T? ReadScalar<T>()
	{
		return _Session.ExecuteScalar<T>(string.Format(Command, _ParamNames.ToArray()), _Parameters.ToArray());
	}

	public Task<T?> ReadScalarAsync<T>(CancellationToken token)
	{
		return _Session.ExecuteScalarAsync<T>(string.Format(Command, _ParamNames.ToArray()), token, _Parameters.ToArray());
	}
}
