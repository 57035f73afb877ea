/*
 * Exercises the MySQL session's bulk paths against the server from MySQLServer: InsertBulkBy over
 * a slice of DataRows, the replicator that holds rows until Commit, GetLastRowId and
 * ChangeDatabase. OpenWithTable drops and recreates a table with an auto-increment id, so each
 * test's ids start at 1. Rows renders the table in id order for comparison. Each test drops its
 * table or database in finally, and the culture test also restores CurrentCulture there.
 */
using System.Data;
using System.Globalization;
using Evmedex.Data;

namespace Evmedex.Tests.MySQL;

public class MySQLBulkTests
{
    /// <summary>
    /// The caller owns the returned session and disposes it. The table is created on that same
    /// session.
    /// </summary>
    private static IDbSQLSession OpenWithTable(string table)
    {
        var session = MySQLServer.Open();
        session.NewExecutor($"DROP TABLE IF EXISTS {table}").Execute();
        session.NewExecutor($"CREATE TABLE {table} (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(40) NULL, qty INT NULL)").Execute();
        return session;
    }

    /// <summary>
    /// Each row is formatted as id|name|qty, with '-' for a NULL name or qty; for example, id 4
    /// with no qty becomes 4|n4|-.
    /// </summary>
    private static List<string> Rows(ISQLSession session, string table)
        => [.. session.NewExecutor($"SELECT id, name, qty FROM {table} ORDER BY id").Read(r => $"{r.GetInt32(0)}|{r.GetNullableString(1) ?? "-"}|{r.GetNullableInt32(2)?.ToString() ?? "-"}")];

    [Fact]
    public async Task InsertBulkBy_LoadsTheSliceOneRowPerLine_AndCommitsWhenAsked()
    {
        var data = new DataTable();
        data.Columns.Add("id", typeof(int));
        data.Columns.Add("name", typeof(string));
        data.Columns.Add("qty", typeof(int));
        // Row 3 holds a comma and double quotes, and row 4 has a DBNull qty, so the bulk load must
        // keep such text intact and carry NULL through.
        for (int i = 1; i <= 6; i++)
            data.Rows.Add(i, i == 3 ? "c, \"third\"" : $"n{i}", i == 4 ? DBNull.Value : i * 10);
        var rows = data.Rows.Cast<DataRow>().ToArray();

        using var session = OpenWithTable("mysql_p3_bulk");
        try
        {
            var seen = new List<string>();
            // Start 1 and count 3 pick the rows at indexes 1 to 3, which are ids 2, 3 and 4. The
            // seen list shows the before callback ran first and the after callback second. After
            // returns true, and the three rows survive the Rollback that follows.
            session.InsertBulkBy("mysql_p3_bulk", rows, 1, 3, s => { seen.Add("before"); return false; }, s => { seen.Add("after"); return true; });
            Assert.Equal(["before", "after"], seen);
            session.Rollback();
            Assert.Equal(["2|n2|20", "3|c, \"third\"|30", "4|n4|-"], Rows(session, "mysql_p3_bulk"));

            // Start 4 and count 2 load ids 5 and 6. Both callbacks are null, so the following
            // Rollback removes these rows and leaves the three earlier ones.
            await session.InsertBulkByAsync("mysql_p3_bulk", rows, 4, 2, null, null);
            Assert.Equal(["5|n5|50", "6|n6|60"], Rows(session, "mysql_p3_bulk")[3..]);
            session.Rollback();
            Assert.Equal(3, Rows(session, "mysql_p3_bulk").Count);
        }
        finally
        {
            session.NewExecutor("DROP TABLE IF EXISTS mysql_p3_bulk").Execute();
        }
    }

    [Fact]
    public void Replicator_WritesRowsOnCommit_AndLastRowIdFollowsInserts()
    {
        using var session = OpenWithTable("mysql_p3_repl");
        try
        {
            // Only name and qty are listed, so AUTO_INCREMENT numbers the rows 1 to 3 in write
            // order. The quoted, comma-bearing text and the nulls check the replicator's escaping.
            using (var replicator = session.CreateReplicator("mysql_p3_repl", "name", "qty"))
            {
                Assert.True(replicator.IsEmpty);
                replicator.WriteRow("a", 1);
                replicator.WriteRow("b, \"x\"", null);
                replicator.WriteRow(null, 3);
                Assert.False(replicator.IsEmpty);
                // Commit returns the number of rows written, 3. These rows survive the session
                // Rollback after the using block.
                Assert.Equal(3, replicator.Commit());
            }
            session.Rollback();
            Assert.Equal(["1|a|1", "2|b, \"x\"|-", "3|-|3"], Rows(session, "mysql_p3_repl"));

            session.NewExecutor("INSERT INTO mysql_p3_repl (name) VALUES ({0})").AddParameter("d").Execute();
            // After the three replicated rows, the insert of d gets id 4, which GetLastRowId
            // reports for the table.
            Assert.Equal(4, session.GetLastRowId("mysql_p3_repl"));
        }
        finally
        {
            session.NewExecutor("DROP TABLE IF EXISTS mysql_p3_repl").Execute();
        }
    }

    [Fact]
    public void Replicator_AndInsertBulkBy_KeepQuotesLineBreaksAndDecimalsUnderACommaCulture()
    {
        var data = new DataTable();
        data.Columns.Add("name", typeof(string));
        data.Columns.Add("qty", typeof(decimal));
        data.Rows.Add("a \"b\"", 3.75m);
        data.Rows.Add("x\ny", 4.5m);
        using var session = MySQLServer.Open();
        session.NewExecutor("DROP TABLE IF EXISTS mysql_p3_text").Execute();
        session.NewExecutor("CREATE TABLE mysql_p3_text (id INT AUTO_INCREMENT PRIMARY KEY, name VARCHAR(40) NULL, qty DECIMAL(6,2) NULL)").Execute();
        var culture = CultureInfo.CurrentCulture;
        // Under de-DE the decimal separator is a comma. The expected 1.50, 2.25, 3.75 and 4.50
        // show that both the replicator and InsertBulkBy write decimals without depending on the
        // current culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            using (var replicator = session.CreateReplicator("mysql_p3_text", "name", "qty"))
            {
                replicator.WriteRow("say \"hi\"", 1.5m);
                // The CR LF here and the bare LF in the DataTable row must both come back
                // unchanged.
                replicator.WriteRow("two\r\nlines", 2.25m);
                Assert.Equal(2, replicator.Commit());
            }
            session.InsertBulkBy("mysql_p3_text", [.. data.Rows.Cast<DataRow>()], 0, 2, null, null);
            Assert.Equal(["say \"hi\"|1.50", "two\r\nlines|2.25", "a \"b\"|3.75", "x\ny|4.50"],
                session.NewExecutor("SELECT name, qty FROM mysql_p3_text ORDER BY id").Read(r => $"{r.GetString(0)}|{r.GetDecimal(1).ToString("0.00", CultureInfo.InvariantCulture)}"));
        }
        finally
        {
            // CurrentCulture is restored in finally, so later code does not run under de-DE even
            // when an assertion fails.
            CultureInfo.CurrentCulture = culture;
            session.NewExecutor("DROP TABLE IF EXISTS mysql_p3_text").Execute();
        }
    }

    [Fact]
    public void ChangeDatabase_GivesASessionOnTheOtherDatabase()
    {
        using var session = MySQLServer.Open();
        session.NewExecutor("CREATE DATABASE IF NOT EXISTS mysql_evmedex_other").Execute();
        try
        {
            // ChangeDatabase returns a separate session, disposed here with using. The original
            // session stays on evmedex, as its DatabaseName shows.
            using var other = session.ChangeDatabase("mysql_evmedex_other");
            Assert.Equal("mysql_evmedex_other", other.DatabaseName);
            Assert.Equal("mysql_evmedex_other", other.NewExecutor("SELECT DATABASE()").ReadScalar<string>());
            Assert.Equal("evmedex", session.DatabaseName);
        }
        finally
        {
            session.NewExecutor("DROP DATABASE IF EXISTS mysql_evmedex_other").Execute();
        }
    }
}
