/*
 * Runs the PostgreSQL session through IExecutor against the server from PostgresServer. It covers
 * typed and PostgreSQL-specific parameters, commit and rollback, an action group that writes
 * updates, every synchronous and asynchronous read form, and positional slots. Rows and Handler
 * are the two callback readers. Rows receives each IRow; Handler is given the IDataReader once in
 * Ready and reads columns itself on each OnRow. Each test that creates a table removes it in
 * finally through Drop, which commits on a session of its own.
 */
using System.Data;
using System.Data.Common;
using System.Text.Json;
using Evmedex.Data;

namespace Evmedex.Tests.Postgres;

/// <summary>
/// P1: a session opened by provider name, executing and reading through IExecutor, with
/// transactions. Each test works on its own table.
/// </summary>
[Collection("PostgreSQL")]
public class PostgresSessionTests
{
	/// <summary>
	/// AddJsonParameter serialises this record into the jsonb column, and the read-back checks that
	/// Values[1] is 2.
	/// </summary>
	private sealed record Doc(string Name, int[] Values);

	private static void Drop(string table)
	{
		using var session = PostgresServer.Open();
		session.NewExecutor($"DROP TABLE IF EXISTS {table}").Execute();
		session.Commit();
	}

	[Fact]
	public void SessionByNameWritesTypedParametersCommitsAndRollsBack()
	{
		var id = Guid.NewGuid();
		var at = new DateTime(2024, 5, 6, 7, 8, 9);
		try
		{
			using (var session = PostgresServer.Open())
			{
				session.NewExecutor("DROP TABLE IF EXISTS postgres_p1; CREATE TABLE postgres_p1 (id uuid PRIMARY KEY, name varchar(20), amount numeric(10,2), ok boolean, at timestamp, day date, tags int[], doc jsonb, data bytea)").Execute();
				// AddArrayParameter binds the int[] column, AddJsonParameter fills jsonb, and the
				// blob slice with offset 1 and count 3 sends 1,2,3.
				var inserted = session.NewExecutor("INSERT INTO postgres_p1 VALUES (@id, @name, @amount, @ok, @at, @day, @tags, @doc, @data)")
					.AddParameter("id", id).AddParameter("name", "first").AddParameter("amount", 12.5m).AddParameter("ok", true)
					.AddParameter("at", at).AddParameter("day", new DateOnly(2024, 5, 6)).AddArrayParameter("tags", new[] { 1, 2, 3 })
					.AddJsonParameter("doc", new Doc("k", [1, 2])).AddBlobParameter("data", new byte[] { 9, 1, 2, 3, 9 }, 1, 3).Execute();
				Assert.Equal(1, inserted);
				// A named null is bound as a parameter with no value. The ::text cast gives the
				// server a type for it, so IS NULL returns true.
				Assert.True(session.NewExecutor("SELECT @none::text IS NULL").AddParameter("none", (object?)null).ReadScalar<bool>());
				session.Commit();
				// This insert is rolled back, so the later read finds a single row.
				session.NewExecutor("INSERT INTO postgres_p1 (id, name) VALUES ({0}, {1})").AddParameter(Guid.NewGuid()).AddParameter("rolled back").Execute();
				session.Rollback();
				// An action group writes one UPDATE per row and commits it.
				var actions = new SQLSessionActionGroup();
				// The key closure writes id={i}, where i is the slot index it is given, and its
				// second closure binds id to that slot. The field sets amount to the inserted
				// 12.5, so the checked values stay unchanged.
				actions["postgres_p1", "first"].AddKey((b, i) => b.Append("id={").Append(i).Append('}'), e => e.AddParameter(id));
				actions["postgres_p1", "first"].AddField("amount", e => e.AddParameter(12.5m));
				Assert.True(actions.Run(session).IsSuccess);
			}
			using (var session = PostgresServer.Open())
			{
				// Assert.Single shows the rolled-back row is absent. doc is cast to text so
				// JsonDocument can parse it.
				var row = Assert.Single(session.NewExecutor("SELECT id, name, amount, ok, at, day, tags, doc::text, data FROM postgres_p1").Read(r => new
				{
					Id = r.GetGuid(0), Name = r.GetString(1), Amount = r.GetDecimal(2), Ok = r.GetBoolean(3), At = r.GetDateTime(4),
					Day = r.GetFieldValue<DateOnly>(5), Tags = r.GetFieldValue<int[]>(6), Doc = JsonDocument.Parse(r.GetString(7)), Data = (byte[])r.GetValue(8),
				}));
				Assert.Equal((id, "first", 12.5m, true, at, new DateOnly(2024, 5, 6)), (row.Id, row.Name, row.Amount, row.Ok, row.At, row.Day));
				Assert.Equal([1, 2, 3], row.Tags);
				Assert.Equal(2, row.Doc.RootElement.GetProperty("Values")[1].GetInt32());
				Assert.Equal(new byte[] { 1, 2, 3 }, row.Data);
			}
		}
		finally
		{
			Drop("postgres_p1");
		}
	}

	private sealed class Rows : IRowReader
	{
		public readonly List<string> Seen = [];
		/// <summary>
		/// Started counts OnStart calls, so the test can check it ran once. Ended starts at -1
		/// until OnEnd sets the row count.
		/// </summary>
		public int Started, Ended = -1;
		public void OnStart() => Started++;
		public void OnRow(IRow row) => Seen.Add(row.AsInt32(0) + row.AsString(1));
		public void OnEnd(int rows) => Ended = rows;
	}

	private sealed class Handler : IDataRowHandler
	{
		/// <summary>
		/// OnRow dereferences this with !, which relies on Ready having stored the reader first.
		/// </summary>
		private IDataReader? _Reader;
		public readonly List<string> Seen = [];
		public int Ended = -1;
		public void Ready(IDataReader reader) => _Reader = reader;
		public void OnRow() => Seen.Add(_Reader!.GetString(1));
		public void OnEnd(int rows) => Ended = rows;
	}

	[Fact]
	public async Task EveryReadFormSeesTheSameRows()
	{
		try
		{
			using var session = PostgresServer.Open();
			session.NewExecutor("DROP TABLE IF EXISTS postgres_reads; CREATE TABLE postgres_reads (n int, s text); INSERT INTO postgres_reads VALUES (1, 'a'), (2, 'b'), (3, 'c')").Execute();
			// A new executor is built for each read form. @min = 1 keeps all three rows.
			IExecutor Select() => session.NewExecutor("SELECT n, s FROM postgres_reads WHERE n >= @min ORDER BY n").AddParameter("min", 1);

			var actioned = new List<int>();
			Select().Execute(r => actioned.Add(r.GetInt32(0)));
			Assert.Equal([1, 2, 3], actioned);

			var whiled = new List<int>();
			// Row 2 returns false, so ExecuteWhile stops there and row 3 is never added.
			Select().ExecuteWhile(r => { whiled.Add(r.GetInt32(0)); return r.GetInt32(0) < 2; });
			Assert.Equal([1, 2], whiled);

			Assert.Equal("a", Select().ReadFirst(r => r.GetString(1)));
			Assert.Null(session.NewExecutor("SELECT s FROM postgres_reads WHERE n > 9").ReadFirst(r => r.GetString(0)));
			Assert.Equal(1, Select().ReadScalar<int>());
			Assert.Null(session.NewExecutor("SELECT NULL::text").ReadScalar<string>());

			var rows = new Rows();
			Select().Read(rows);
			Assert.Equal(["1a", "2b", "3c"], rows.Seen);
			Assert.Equal((1, 3), (rows.Started, rows.Ended));
			var first = new Rows();
			var second = new Rows();
			// With two readers passed, the second sees the same rows as the single reader did.
			Select().Read(first, second);
			Assert.Equal(rows.Seen, second.Seen);

			var handler = new Handler();
			Select().Read(handler);
			Assert.Equal(["a", "b", "c"], handler.Seen);
			Assert.Equal(3, handler.Ended);

			using (var iterator = Select().ReadRowIterator())
			{
				Assert.Equal(["n", "s"], iterator.Fields.Select(f => f.Name));
				var taken = new List<int>();
				// The first Take gets rows 1 and 2; the second finds only row 3 left and returns
				// 1.
				Assert.Equal(2, iterator.Take(r => taken.Add(r.GetInt32(0)), 2));
				Assert.Equal(1, iterator.Take(r => taken.Add(r.GetInt32(0)), 2));
				Assert.Equal([1, 2, 3], taken);
			}

			Assert.Equal(["a", "b", "c"], await Select().ReadAsync(r => r.GetString(1)));
			var asyncRows = new Rows();
			await Select().ReadAsync(asyncRows);
			Assert.Equal(rows.Seen, asyncRows.Seen);
			var asyncHandler = new Handler();
			await Select().ReadAsync(asyncHandler);
			Assert.Equal(handler.Seen, asyncHandler.Seen);
			using (var iterator = await Select().ReadRowIteratorAsync())
			{
				var taken = new List<int>();
				// Asked for 5 with only 3 rows available, the async Take returns 3.
				Assert.Equal(3, await iterator.Take((r, _) => { taken.Add(r.GetInt32(0)); return Task.CompletedTask; }, 5));
				Assert.Equal([1, 2, 3], taken);
			}
			Assert.Equal("c", await session.NewExecutor("SELECT s FROM postgres_reads WHERE n = 3").ReadFirstAsync(r => r.GetString(0)));
		}
		finally
		{
			Drop("postgres_reads");
		}
	}

	[Fact]
	public void PositionalParametersFillTheFormatSlots()
	{
		using var session = PostgresServer.Open();
		// A positional null is written into the text as NULL; a list fills one slot with one
		// parameter per element.
		var row = session.NewExecutor("SELECT {0} IS NULL, {1}::int, 2 IN ({2}), (SELECT count(*) FROM unnest({3}) AS x)")
			.AddParameter((string?)null).AddParameter(5).AddParameter(new[] { 1, 2, 3 }).AddArrayParameter(new[] { "x", "y" })
			.ReadFirst(r => (r.GetBoolean(0), r.GetInt32(1), r.GetBoolean(2), r.GetInt64(3)));
		// The null positional is written as NULL, so {0} IS NULL is true. The int array expands
		// inside IN, so 2 IN (1,2,3) holds. The string array goes in as one array parameter, which
		// unnest turns into 2 rows.
		Assert.Equal((true, 5, true, 2L), row);
		// A char[] is refused with NotSupportedException as soon as AddArrayParameter is called,
		// before any execution.
		Assert.Throws<NotSupportedException>(() => session.NewExecutor("SELECT {0}").AddArrayParameter(new[] { 'c' }));
	}
}
