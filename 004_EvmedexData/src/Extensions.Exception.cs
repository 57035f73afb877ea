/*
 * Turns a failure while running a command into an exception whose message carries the command text
 * and its parameters. Throw returns the new exception and leaves the throwing to the caller.
 */
using System;
using System.Data;
using System.Text;

namespace Evmedex.Data;

public static partial class Extensions
{
	private static string BuildMessage(string? originalMessage, string command, params object[] args)
	{
		var buffer = new StringBuilder(originalMessage ?? @"SQL Exception:");
		buffer.AppendLine().Append(command);
		var parameters = args ?? [];
		var count = parameters.Length;
		// A single IDataParameterCollection argument is expanded into its items. An empty
		// collection leaves count at 0, so no Parameters section is written.
		if (count == 1
			&& parameters[0] is IDataParameterCollection collection)
		{
			count = collection.Count;
			if (count > 0)
			{
				parameters = new object[count];
				for (var index = 0; index < count; index++)
				{
					parameters[index] = collection[index];
				}
			}
		}
		if (count > 0)
		{
			buffer.AppendLine().Append("Parameters:");
			// Each entry takes one line. A data parameter is written as a tab, its name, -> and
			// its value or NULL; any other object uses its string form, and null is written as
			// NULL.
			foreach (var parameter in parameters)
			{
				buffer.AppendLine();
				if (parameter != null)
				{
					if (parameter is IDataParameter dparameter)
					{
						buffer.Append('\t').Append(dparameter.ParameterName).Append(" -> ").Append(dparameter.Value ?? "NULL");
					}
					else
					{
						buffer.Append(parameter);
					}
				}
				else
				{
					buffer.Append("NULL");
				}
			}
		}
		return buffer.ToString();
	}

	/// <summary>
	/// A TimeoutException stays a TimeoutException, with the command appended to its own message
	/// and no inner exception. Any other exception becomes an SQLException that wraps the original.
	/// </summary>
	public static Exception Throw(this Exception innerException, string command, params object[] args)
		 => innerException is TimeoutException te
			? new TimeoutException(BuildMessage(te.Message, command, args))
			: new SQLException(BuildMessage(null, command, args), innerException);
}
