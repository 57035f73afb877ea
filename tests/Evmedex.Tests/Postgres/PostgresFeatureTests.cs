/*
 * Covers the PostgreSQL session's extra operations against the server from PostgresServer: bulk
 * insert of a DataRow slice, the replicator, GetLastRowId, Purge and ChangeDatabase. Count and Run
 * each open a short-lived session of their own, so their work is separate from the sessions under
 * test; Run commits its statement. Each test creates its table through Run and drops it in
 * finally.
 */
using System.Data;
using Evmedex.Data;

namespace Evmedex.Tests.Postgres;

/// <summary>
/// P3: what else the session implements: binary COPY bulk insert, replicator, last row id, purge,
/// change of database.
/// </summary>
[Collection("PostgreSQL")]
public class PostgresFeatureTests
{
	private static long Count(string table)
	{
		using var session = PostgresServer.Open();
		// count(*) returns bigint, hence ReadScalar<long>.
		return session.NewExecutor($"SELECT count(*) FROM {table}").ReadScalar<long>();
	}

	private static void Run(string sql)
	{
		using var session = PostgresServer.Open();
		session.NewExecutor(sql).Execute();
		session.Commit();
	}

	[Fact]
	public void InsertBulkByCopiesTheSliceAndReplicatorWritesRows()
	{
		Run("DROP TABLE IF EXISTS postgres_bulk; CREATE TABLE postgres_bulk (name text, n int)");
		try
		{
			var table = new DataTable();
			table.Columns.Add("name", typeof(string));
			table.Columns.Add("n", typeof(int));
			for (int i = 0; i < 5; i++)
				table.Rows.Add("row" + i, i);
			using (var session = PostgresServer.Open())
			{
				// Rows 1 to 3 only; the after callback asks for the commit.
				session.InsertBulkBy("postgres_bulk", table.Rows.Cast<DataRow>().ToArray(), 1, 3, null, _ => true);
				// Start 1 and count 3 select row1 to row3 out of the five DataRows.
				Assert.Equal(["row1", "row2", "row3"], session.NewExecutor("SELECT name FROM postgres_bulk ORDER BY n").Read(r => r.GetString(0)));

				using (var replicator = session.CreateReplicator("postgres_bulk", "name", "n"))
				{
					Assert.True(replicator.IsEmpty);
					replicator.WriteRow("copied", 10);
					replicator.WriteRow("copied", 11);
					Assert.Equal(2, replicator.Commit());
					// Commit empties the replicator, so IsEmpty is true again.
					Assert.True(replicator.IsEmpty);
				}
				session.Commit();
			}
			// Three bulk rows plus two replicated rows make 5, counted through a new session after
			// the commit.
			Assert.Equal(5, Count("postgres_bulk"));
		}
		finally
		{
			Run("DROP TABLE IF EXISTS postgres_bulk");
		}
	}

	[Fact]
	public void GetLastRowIdReadsTheSequenceOfTheTable()
	{
		Run("DROP TABLE IF EXISTS postgres_ids; CREATE TABLE postgres_ids (id serial PRIMARY KEY, name text)");
		try
		{
			using (var session = PostgresServer.Open())
			{
				// Called before any command, the session connects and knows the table has no
				// sequence.
				Assert.Equal("表postgres_none未定义系列字段", Assert.Throws<Exception>(() => session.GetLastRowId("postgres_none")).Message);
			}
			using (var session = PostgresServer.Open())
			{
				session.NewExecutor("INSERT INTO postgres_ids (name) VALUES ('a'), ('b')").Execute();
				// Two inserted rows advance the serial to 2.
				Assert.Equal(2L, session.GetLastRowId("postgres_ids"));
				// A schema-qualified name in different case resolves to the same table and
				// sequence.
				Assert.Equal(2L, session.GetLastRowId("public.POSTGRES_IDS"));
			}
		}
		finally
		{
			Run("DROP TABLE IF EXISTS postgres_ids");
		}
	}

	[Fact]
	public void PurgeDropsUnsavedWorkAndChangeDatabaseOpensTheOther()
	{
		Run("DROP TABLE IF EXISTS postgres_purge; CREATE TABLE postgres_purge (n int); INSERT INTO postgres_purge VALUES (1)");
		try
		{
			// Purge on a session that has done nothing must not throw.
			using (var fresh = PostgresServer.Open())
				fresh.Purge();
			using var session = PostgresServer.Open();
			session.NewExecutor("INSERT INTO postgres_purge VALUES (2)").Execute();
			// Purge discards the uncommitted insert of 2, so only the committed 1 is read back.
			session.Purge();
			Assert.Equal([1], session.NewExecutor("SELECT n FROM postgres_purge").Read(r => r.GetInt32(0)));

			// ChangeDatabase gives a second session on postgres, while the original session keeps
			// reading evmedex.
			using var other = session.ChangeDatabase("postgres");
			Assert.Equal("postgres", other.NewExecutor("SELECT current_database()").ReadScalar<string>());
			Assert.Equal("postgres", other.DatabaseName);
			Assert.Equal("evmedex", session.NewExecutor("SELECT current_database()").ReadScalar<string>());
		}
		finally
		{
			Run("DROP TABLE IF EXISTS postgres_purge");
		}
	}
}
