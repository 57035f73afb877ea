/*
 * Gives the session's synchronous entry points: each builds a DuckDBCommand from SQL text and
 * passes it to a command-based overload that runs it and reads the results. Parameters arrive in
 * one of two ways. Either placeholder names plus parameter objects come in, and SetParameter
 * writes them into the command text and the parameter collection, or a before callback fills the
 * command's parameter collection directly and leaves the text as written.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using DuckDB.NET.Data;

namespace Evmedex.Data.DuckDBImpl
{
	/// <summary>
	/// The synchronous half of the session that the executor calls: each member is the form of its
	/// asynchronous twin in DuckDBSQLSession.2.cs, run through SQLSessionBase's helpers.
	/// </summary>
	internal sealed partial class DuckDBSQLSession
	{
		/// <summary>
		/// The {n} markers must be replaced by parameter names before the command runs, so the text
		/// is formatted here, right after the command is created.
		/// </summary>
		private DuckDBCommand CreateCommand(string sql, IEnumerable<string> paramNames, IEnumerable<DuckDBParameter> parameters)
		{
			var cmd = CreateCommand(sql);
			cmd.SetParameter(paramNames, parameters);
			return cmd;
		}

		/// <summary>
		/// A database NULL comes back as null.
		/// </summary>
		private static object? GetResult(object? scalar) => scalar is DBNull ? null : scalar;

		public int Execute(string sql) => CreateCommand(sql).ExecuteNonQuery();

		public int Execute(string sql, IEnumerable<string> paramNames, IEnumerable<DuckDBParameter> parameters)
			=> CreateCommand(sql, paramNames, parameters).ExecuteNonQuery();

		/// <summary>
		/// With the before callback no formatting happens, so braces in sql stay literal. The
		/// lambda also hands Read a non-null callback when reading is null, and that callback then
		/// does nothing for each call.
		/// </summary>
		public void Execute(string sql, Action<DuckDBParameterCollection>? before, Action<DbDataReader>? reading)
		{
			var cmd = CreateCommand(sql);
			if (before != null) before(cmd.Parameters);
			Read(cmd, r => reading?.Invoke(r));
		}

		public void Execute(string sql, IEnumerable<string> paramNames, IEnumerable<DuckDBParameter> parameters, Action<DbDataReader>? reading)
			=> Read(CreateCommand(sql, paramNames, parameters), r => reading?.Invoke(r));

		public T? ReadScalar<T>(string sql, Action<DuckDBParameterCollection>? before = null)
		{
			var cmd = CreateCommand(sql);
			if (before != null) before(cmd.Parameters);
			return ReadScalar<T>(cmd);
		}

		public IReadOnlyCollection<T> Read<T>(string sql, Func<DbDataReader, T> reading)
			=> Read(CreateCommand(sql), reading);

		public IReadOnlyCollection<T> Read<T>(string sql, IEnumerable<string> paramNames, IEnumerable<DuckDBParameter> parameters, Func<DbDataReader, T> reading)
			=> Read(CreateCommand(sql, paramNames, parameters), reading);

		public void Read(string sql, IRowReader reader) => Read(CreateCommand(sql), reader);

		public void Read(string sql, IEnumerable<string> paramNames, IEnumerable<DuckDBParameter> parameters, IRowReader reader)
			=> Read(CreateCommand(sql, paramNames, parameters), reader);

		public void Read(string sql, IDataRowHandler handler) => Read(CreateCommand(sql), handler);

		public void Read(string sql, IEnumerable<string> paramNames, IEnumerable<DuckDBParameter> parameters, IDataRowHandler handler)
			=> Read(CreateCommand(sql, paramNames, parameters), handler);

		public IRowIterator ReadRowIterator(string sql) => ReadRowIterator(CreateCommand(sql));

		public IRowIterator ReadRowIterator(string sql, IEnumerable<string> paramNames, IEnumerable<DuckDBParameter> parameters)
			=> ReadRowIterator(CreateCommand(sql, paramNames, parameters));

		public T? ReadFirst<T>(string sql, Func<DbDataReader, T> reading) => ReadFirst(CreateCommand(sql), reading);

		public T? ReadFirst<T>(string sql, IEnumerable<string> paramNames, IEnumerable<DuckDBParameter> parameters, Func<DbDataReader, T> reading)
			=> ReadFirst(CreateCommand(sql, paramNames, parameters), reading);

		public void ReadWhile(string sql, Func<DbDataReader, bool> reading) => ReadWhile(CreateCommand(sql), reading);

		public void ReadWhile(string sql, IEnumerable<string> paramNames, IEnumerable<DuckDBParameter> parameters, Func<DbDataReader, bool> reading)
			=> ReadWhile(CreateCommand(sql, paramNames, parameters), reading);
	}

	internal static class DuckDBCommandExtensions
	{
		/// <summary>
		/// The executor's placeholders ("$p0", or NULL for a positional null) fill the {0}, {1}
		/// markers of the command text in call order, and its parameters are bound by name.
		/// </summary>
		public static void SetParameter(this DuckDBCommand command, IEnumerable<string> paramNames, IEnumerable<DuckDBParameter> parameters)
		{
			// string.Format needs one name for each marker index used, or it throws
			// FormatException, and literal braces in the text must be doubled. For example, "WHERE
			// a = {0} AND b = {1}" with the names "$p0" and "NULL" becomes "WHERE a = $p0 AND b =
			// NULL", and the NULL slot needs no entry in parameters.
			command.CommandText = string.Format(command.CommandText, paramNames.ToArray());
			// Each parameter is bound by its own name, so the order of parameters does not have to
			// match the order of paramNames.
			foreach (var parameter in parameters)
				command.Parameters.Add(parameter);
		}
	}
}
