/*
 * Supplies Oracle naming and type parsing. It joins and splits dotted alias.column and
 * schema.table symbols, and parses column type descriptions through OracleDataType without using
 * the auto-increment flag.
 */
namespace Evmedex.Data.Oracle;

using System;
using Evmedex.Collections;
using Evmedex.Data.Modelling;
using System.Diagnostics.CodeAnalysis;

internal sealed partial class OracleModeler(INamed provider) : IModeler, ISQLSymbolBuilder
{
	public INamed Provider { get; } = provider;

	public string BuildColumnSymbol(string? alias, string column)
	{
		// A null or empty alias gives the bare column: (null, "ID") returns "ID", while ("a",
		// "ID") returns "a.ID".
		if (string.IsNullOrEmpty(alias))
		{
			return column;
		}

		return $"{alias}.{column}";
	}

	public string BuildTableSymbol(string? schema, string table)
	{
		if (string.IsNullOrEmpty(schema))
		{
			return table;
		}

		return $"{schema}.{table}";
	}

	public AmicableResult<ColumnDataType> ResolveDataType(string description, bool isAutoInc, bool isNullable)
	{
		return OracleDataType.Parse(description, isNullable);
	}

	public bool TryResolveColumnSymbol(string symbol, out string? alias, [NotNullWhen(true)] out string? column)
	{
		// The symbol is split at its first dot only, so "s.t.c" gives "s" and "t.c". Resolution
		// always returns true, even for an empty symbol.
		var splits = symbol.Split('.', 2);

		if (splits.Length == 1)
		{
			alias = null;
			column = symbol;
		}
		else
		{
			alias = splits[0];
			column = splits[1];
		}

		return true;
	}

	public bool TryResolveTableSymbol(string symbol, out string? schema, [NotNullWhen(true)] out string? table)
	{
		var splits = symbol.Split('.', 2);

		if (splits.Length == 1)
		{
			schema = null;
			table = symbol;
		}
		else
		{
			schema = splits[0];
			table = splits[1];
		}

		return true;
	}
}
