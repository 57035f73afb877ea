/*
 * Drives the KingbaseES provider against a live server through sessions from
 * KingbaseESServer.Open. The first test checks typed writes, commit and rollback. It creates its
 * own schema, writes through one session and reads back through a second, and drops the schema in
 * a finally block. The second test needs no table: it selects from an inline VALUES list through
 * each read form of the executor. It ends by checking that a failing statement's SQLException
 * message carries both the SQL text and the bound parameter.
 */
using Evmedex.Data;

namespace Evmedex.Tests.KingbaseES;

/// <summary>
/// P1: a session opened by provider name, DDL, inserts with named and positional parameters, rows
/// read back, commit and rollback; the read forms of the executor.
/// </summary>
[Collection("PostgreSQL")]
public class KingbaseESSessionTests
{
	[Fact]
	public void SessionByNameWritesParametersCommitsAndRollsBack()
	{
		// An int variable: a constant would bind to the sbyte overload, which the executor rejects.
		int one = 1;
		var id = Guid.NewGuid();
		var at = new DateTime(2024, 5, 6, 7, 8, 9);
		// The schema is dropped with CASCADE before it is created, so a leftover schema from an
		// interrupted run cannot make CREATE SCHEMA fail. The u4 and u8 columns are bigint and
		// numeric(20) because uint.MaxValue and ulong.MaxValue are beyond the int and bigint
		// ranges.
		KingbaseESServer.Run("DROP SCHEMA IF EXISTS kingbase_p1 CASCADE; CREATE SCHEMA kingbase_p1; CREATE TABLE kingbase_p1.item (n int, name varchar(20), amount numeric(10,2), ok boolean, at timestamp, day date, span interval, uid uuid, data bytea, tiny smallint, u4 bigint, u8 numeric(20))");
		try
		{
			using (var session = KingbaseESServer.Open())
			{
				// The blob overload takes offset 1 and count 3, so from the array 9,1,2,3,9 only
				// 1,2,3 reach the data column, as the read-back below asserts.
				var inserted = session.NewExecutor("INSERT INTO kingbase_p1.item VALUES (@n, @name, @amount, @ok, @at, @day, @span, @uid, @data, @tiny, @u4, @u8)")
					.AddParameter("n", one).AddParameter("name", "first").AddParameter("amount", 12.5m).AddParameter("ok", true)
					.AddParameter("at", at).AddParameter("day", new DateOnly(2024, 5, 6)).AddParameter("span", TimeSpan.FromMinutes(90))
					.AddParameter("uid", id).AddBlobParameter("data", new byte[] { 9, 1, 2, 3, 9 }, 1, 3).AddParameter("tiny", (byte)7)
					.AddParameter("u4", uint.MaxValue).AddParameter("u8", ulong.MaxValue).Execute();
				Assert.Equal(1, inserted);
				// Positional values fill the format slots; a null one is written as NULL. A named null
				// is a parameter with no value.
				session.NewExecutor("INSERT INTO kingbase_p1.item (n, name, amount, at) VALUES ({0}, {1}, {2}, @at)").AddParameter(one + 1).AddParameter("second").AddNullParameter()
					.AddParameter("at", (DateTime?)null).Execute();
				// The commit keeps both inserts. The row with n = 3 that follows is undone by
				// Rollback, so the ordered read finds only two rows.
				session.Commit();
				session.NewExecutor("INSERT INTO kingbase_p1.item (n, name) VALUES ({0}, {1})").AddParameter(one + 2).AddParameter("rolled back").Execute();
				session.Rollback();
			}
			// A second session reads the table, so the rows it sees are the ones the first session
			// committed.
			using (var session = KingbaseESServer.Open())
			{
				// Row 1's amount prints as 12.50 because numeric(10,2) keeps two decimals. Row 2
				// got its amount from AddNullParameter and its at from a null DateTime?, so both
				// read as NULL.
				var rows = session.NewExecutor("SELECT n, name, amount, at FROM kingbase_p1.item ORDER BY n").Read(r => $"{r.GetInt32(0)}:{r.GetString(1)}:{(r.IsDBNull(2) ? "null" : r.GetDecimal(2))}:{r.IsDBNull(3)}");
				Assert.Equal(["1:first:12.50:False", "2:second:null:True"], rows);
				// The {0} slot, filled by an int, picks row 1. The null-forgiving ! relies on
				// ReadFirst having found that row.
				var row = session.NewExecutor("SELECT ok, at, day, span, uid, data, tiny, u4, u8 FROM kingbase_p1.item WHERE n = {0}").AddParameter(one).ReadFirst(r => new
				{
					Ok = r.GetBoolean(0), At = r.GetDateTime(1), Day = r.GetFieldValue<DateOnly>(2), Span = r.GetFieldValue<TimeSpan>(3),
					Id = r.GetGuid(4), Data = (byte[])r.GetValue(5), Tiny = r.GetInt16(6), U4 = r.GetInt64(7), U8 = r.GetDecimal(8),
				})!;
				Assert.Equal((true, at, new DateOnly(2024, 5, 6), TimeSpan.FromMinutes(90), id), (row.Ok, row.At, row.Day, row.Span, row.Id));
				Assert.Equal(new byte[] { 1, 2, 3 }, row.Data);
				// uint.MaxValue comes back through GetInt64 and ulong.MaxValue through GetDecimal,
				// which shows the widened columns kept the full values.
				Assert.Equal(((short)7, (long)uint.MaxValue, (decimal)ulong.MaxValue), (row.Tiny, row.U4, row.U8));
			}
		}
		finally
		{
			KingbaseESServer.Run("DROP SCHEMA IF EXISTS kingbase_p1 CASCADE");
		}
	}

	/// <summary>
	/// Collector for the IRowReader overload of Read. Ended starts at -1, so the assertion can tell
	/// that OnEnd was called with the real row count.
	/// </summary>
	private sealed class Rows : IRowReader
	{
		public readonly List<string> Seen = [];
		public int Ended = -1;
		public void OnStart() { }
		public void OnRow(IRow row) => Seen.Add(row.AsInt32(0) + row.AsString(1));
		public void OnEnd(int rows) => Ended = rows;
	}

	[Fact]
	public async Task ReadFormsSeeTheRowsAndAFailureCarriesTheStatement()
	{
		using var session = KingbaseESServer.Open();
		// A new executor is built for each read form below. The int array fills the single IN slot
		// with one parameter per element.
		IExecutor Select() => session.NewExecutor("SELECT n, s FROM (VALUES (1, 'a'), (2, 'b'), (3, 'c')) AS t (n, s) WHERE n IN ({0}) ORDER BY n").AddParameter(new[] { 1, 2, 3 });

		var whiled = new List<int>();
		// ExecuteWhile stops once the callback returns false: row 1 returns true, row 2 returns
		// false, so row 3 is never added.
		Select().ExecuteWhile(r => { whiled.Add(r.GetInt32(0)); return r.GetInt32(0) < 2; });
		Assert.Equal([1, 2], whiled);
		Assert.Equal(1, Select().ReadScalar<int>());
		// A NULL scalar reads as null for a reference type, and ReadFirst over no rows returns
		// null for its nullable result.
		Assert.Null(session.NewExecutor("SELECT NULL::text").ReadScalar<string>());
		Assert.Null(session.NewExecutor("SELECT 1 WHERE false").ReadFirst(r => (int?)r.GetInt32(0)));
		var rows = new Rows();
		Select().Read(rows);
		Assert.Equal(["1a", "2b", "3c"], rows.Seen);
		Assert.Equal(3, rows.Ended);
		using (var iterator = Select().ReadRowIterator())
		{
			Assert.Equal(["n", "s"], iterator.Fields.Select(f => f.Name));
			var taken = new List<int>();
			// Take reads at most the given count on each call. The first call takes rows 1 and 2;
			// the second finds only row 3 left and returns 1.
			Assert.Equal(2, iterator.Take(r => taken.Add(r.GetInt32(0)), 2));
			Assert.Equal(1, iterator.Take(r => taken.Add(r.GetInt32(0)), 2));
			Assert.Equal([1, 2, 3], taken);
		}
		Assert.Equal(["a", "b", "c"], await Select().ReadAsync(r => r.GetString(1)));
		Assert.Equal("a", await Select().ReadFirstAsync(r => r.GetString(1)));

		// kingbase_missing does not exist, so Execute fails. The message must quote the statement
		// and show the named parameter as @n -> x.
		var failure = Assert.Throws<SQLException>(() => session.NewExecutor("SELECT n FROM kingbase_missing WHERE n = @n").AddParameter("n", "x").Execute());
		Assert.Contains("SELECT n FROM kingbase_missing", failure.Message);
		Assert.Contains("@n -> x", failure.Message);
	}
}
