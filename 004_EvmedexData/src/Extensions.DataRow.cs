/*
 * Bulk-loads typed items into a table through the session's DataRow[] bulk insert. The options
 * come from a BulkCopyOptionsBuilder, whose Parts give each column's name, CLR type, SQL type and
 * copy step. With those options the code can empty the target first and stage through a temporary
 * table. It turns each item into a DataRow and flushes rows in chunks, then copies staged rows
 * across and drops the stage. The async overload takes the same steps in the same order and awaits
 * each statement with the token.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Data;

public static partial class Extensions
{
	/// <summary>
	/// Covers the whole array, from offset 0 with a count of rows.Length.
	/// </summary>
	public static void InsertBulkBy(this ISQLSession session,
		string tableName,
		DataRow[] rows,
		Func<ISQLSession, bool> before,
		Func<ISQLSession, bool> after) => session.InsertBulkBy(tableName, rows, 0, rows.Length, before, after);

	public static Task InsertBulkByAsync(this ISQLSession session, string tableName, DataRow[] rows,
		Func<ISQLSession, bool> before,
		Func<ISQLSession, bool> after,
		CancellationToken token) => session.InsertBulkByAsync(tableName, rows, 0, rows.Length, before, after, token);

	public static int InsertBulkBy<TContext>(this ISQLSession session, string tableName,
		IEnumerable<TContext> sources, Action<BulkCopyOptionsBuilder<TContext>> config)
	{
		var builder = BulkCopyOptionsBuilder<TContext>.Create(tableName);
		config(builder);
		var options = builder.Build();
		// The DataTable only supplies the column schema for NewRow. The rows themselves are
		// collected in a list and passed on as an array; they are never read from the table.
		using var table = new DataTable(options.TableName);
		foreach (var part in options.Parts)
		{
			table.Columns.Add(part.FieldName, part.FieldType);
		}
		// The DELETE runs on the real table before any staging, so it removes earlier contents and
		// not the rows this call adds.
		if (options.RequireEmpty)
		{
			session.NewExecutor($"DELETE FROM {tableName};").Execute();
		}
		string tname = tableName;
		var rcommit = options.RequireCommit;
		var ritable = options.RequiredIntermediaryTable;
		// When staging, rows go to a table named after the target with dots turned into
		// underscores and _temp appended, so sales.orders becomes sales_orders_temp. Its columns
		// follow Parts order and use each part's DataType. The per-chunk after callback is forced
		// to return false, so the only Commit comes after the copy below.
		if (ritable)
		{
			rcommit = false;
			tname = tableName.Replace('.', '_') + "_temp";
			var creator = new SQLStatementBuilder();
			creator.Append("CREATE TEMP TABLE ")
				.Append(tname)
				.Append(" (")
				.AppendLine();
			var isfirst = true;
			foreach (var part in options.Parts)
			{
				if (isfirst)
				{
					isfirst = false;
				}
				else
				{
					creator.Append(',');
					creator.AppendLine();
				}
				creator.Append('\t')
				.Append(part.FieldName)
				.Append(' ')
				.Append(part.DataType);
			}
			creator.AppendLine()
				.Append(");");
			NewExecutor(session, creator).Execute();
		}
		var totalBulk = 0;
		var rows = new List<DataRow>();
		// Rows are flushed each time the list reaches ChunkSize; with a ChunkSize of 0 or less,
		// everything goes in one call after the loop. For 2500 items and a ChunkSize of 1000,
		// flushes happen at 1000 and 2000, the last 500 go in the final call, and 2500 is
		// returned.
		foreach (var source in sources)
		{
			var row = table.NewRow();
			rows.Add(row);
			foreach (var part in options.Parts)
			{
				part.CopyValue(source, row);
			}
			if (options.ChunkSize > 0
				&& rows.Count >= options.ChunkSize)
			{
				totalBulk += rows.Count;
				// The before callback always returns false. The after callback returns rcommit,
				// which equals RequireCommit when not staging.
				InsertBulkBy(session, tname, rows.ToArray(), s => false, s => rcommit);
				rows.Clear();
				table.Rows.Clear();
			}
		}
		if (rows.Count > 0)
		{
			totalBulk += rows.Count;
			InsertBulkBy(session, tname, rows.ToArray(), s => false, s => rcommit);
			rows.Clear();
			table.Rows.Clear();
		}
		// When staging, INSERT ... SELECT copies the listed columns by name, then the temp table
		// is dropped. An empty source still creates the temp table, copies from it and drops it.
		if (ritable)
		{
			var copyStatement = new SQLStatementBuilder();
			copyStatement.Append("INSERT INTO ")
				.Append(tableName)
				.Append('(')
				.Append(string.Join(", ", options.Parts.Select(p => p.FieldName)))
				.Append(')')
				.AppendLine()
				.Append("SELECT ")
				.Append(string.Join(", ", options.Parts.Select(p => p.FieldName)))
				.AppendLine()
				.Append("FROM ")
				.Append(tname);
			NewExecutor(session, copyStatement).Execute();
			session.NewExecutor("DROP TABLE " + tname).Execute();
			if (options.RequireCommit)
			{
				session.Commit();
			}
		}
		// The count is the number of rows handed to bulk insert, not a row count reported by the
		// database.
		return totalBulk;
	}

	/// <summary>
	/// Takes the same steps as the synchronous overload; only the final Commit is a synchronous
	/// call.
	/// </summary>
	public static async Task<int> InsertBulkByAsync<TContext>(this ISQLSession session, string tableName,
		IEnumerable<TContext> sources, Action<BulkCopyOptionsBuilder<TContext>> config, CancellationToken token)
	{
		var builder = BulkCopyOptionsBuilder<TContext>.Create(tableName);
		config(builder);
		var options = builder.Build();
		using var table = new DataTable(options.TableName);
		foreach (var part in options.Parts)
		{
			table.Columns.Add(part.FieldName, part.FieldType);
		}
		if (options.RequireEmpty)
		{
			await session.NewExecutor($"DELETE FROM {tableName};")
				.ExecuteAsync(token);
		}
		string tname = tableName;
		var rcommit = options.RequireCommit;
		var ritable = options.RequiredIntermediaryTable;
		if (ritable)
		{
			rcommit = false;
			tname = tableName.Replace('.', '_') + "_temp";
			var creator = new SQLStatementBuilder();
			creator.Append("CREATE TEMP TABLE ")
				.Append(tname)
				.Append(" (")
				.AppendLine();
			var isfirst = true;
			foreach (var part in options.Parts)
			{
				if (isfirst)
				{
					isfirst = false;
				}
				else
				{
					creator.Append(',');
					creator.AppendLine();
				}
				creator.Append('\t')
				.Append(part.FieldName)
				.Append(' ')
				.Append(part.DataType);
			}
			creator.AppendLine()
				.Append(");");
			await NewExecutor(session, creator)
				.ExecuteAsync(token);
		}
		var totalBulk = 0;
		var rows = new List<DataRow>();
		foreach (var source in sources)
		{
			var row = table.NewRow();
			rows.Add(row);
			foreach (var part in options.Parts)
			{
				part.CopyValue(source, row);
			}
			if (options.ChunkSize > 0
				&& rows.Count >= options.ChunkSize)
			{
				totalBulk += rows.Count;
				await InsertBulkByAsync(session, tname, rows.ToArray(), s => false, s => rcommit, token);
				rows.Clear();
				table.Rows.Clear();
			}
		}
		if (rows.Count > 0)
		{
			totalBulk += rows.Count;
			await InsertBulkByAsync(session, tname, rows.ToArray(), s => false, s => rcommit, token);
			rows.Clear();
			table.Rows.Clear();
		}
		if (ritable)
		{
			var copyStatement = new SQLStatementBuilder();
			copyStatement.Append("INSERT INTO ")
				.Append(tableName)
				.Append('(')
				.Append(string.Join(", ", options.Parts.Select(p => p.FieldName)))
				.Append(')')
				.AppendLine()
				.Append("SELECT ")
				.Append(string.Join(", ", options.Parts.Select(p => p.FieldName)))
				.AppendLine()
				.Append("FROM ")
				.Append(tname);
			await NewExecutor(session, copyStatement)
				.ExecuteAsync(token);
			await session.NewExecutor("DROP TABLE " + tname)
				.ExecuteAsync(token);
			if (options.RequireCommit)
			{
				session.Commit();
			}
		}
		return totalBulk;
	}
}
