/*
 * Drives a MySQL session through positional {n} and named @ parameters, blob slices, transactions
 * and several read styles. The first test writes with one session and reads with a second, so the
 * second sees only committed rows. The other tests check that a failed statement carries the SQL
 * and leaves the session usable, and how the connection string builder parses, requires a password
 * and maps the timeout. The class is in the "SecurityContext" collection so it does not run in
 * parallel with other classes there, since the last test registers an algorithm in
 * SecurityContext.
 */
using System.Data.Common;
using Evmedex.Data;
using Evmedex.Security;

namespace Evmedex.Tests.MySQL;

[Collection("SecurityContext")]
public class MySQLSessionTests
{
    /// <summary>
    /// OnStart clears the rows, OnRow formats columns 0, 1, 2, 4, 6, 7, 8 and 9 (ratio and day are
    /// skipped), and OnEnd stores the row count. Ended stays -1 if OnEnd is never called.
    /// </summary>
    private sealed class Collector : IRowReader
    {
        public List<string> Rows { get; } = [];
        public int Ended = -1;
        public void OnStart() => Rows.Clear();
        /// <summary>
        /// HasValue(1) guards the nullable name, which prints as "-" when NULL.
        /// </summary>
        public void OnRow(IRow row) => Rows.Add($"{row.AsInt32(0)}|{(row.HasValue(1) ? row.AsString(1) : "-")}|{row.AsDecimal(2)}|{row.AsDateTime(4):yyyy-MM-dd HH:mm:ss}|{row.AsBoolean(6)}|{row.AsLong(7)}|{row.AsGuid(8)}|{Convert.ToHexString(row.AsBinary(9))}");
        public void OnEnd(int rows) => Ended = rows;
    }

    private static long Count(ISQLSession session) => session.NewExecutor("SELECT COUNT(*) FROM mysql_p1").ReadScalar<long>();

    [Fact]
    public void Session_ExecutesAndReadsThroughTheExecutor_InTransactions()
    {
        var at = new DateTime(2024, 5, 6, 7, 8, 9);
        var uid = Guid.NewGuid();
        using (var session = MySQLServer.Open())
        {
            session.NewExecutor("DROP TABLE IF EXISTS mysql_p1").Execute();
            session.NewExecutor("""
                CREATE TABLE mysql_p1 (id INT PRIMARY KEY, name VARCHAR(40) NULL, amount DECIMAL(10,2) NULL, ratio DOUBLE NULL,
                  at DATETIME NULL, day DATE NULL, flag BIT NULL, big BIGINT NULL, uid CHAR(36) NULL, data BLOB NULL)
                """).Execute();
            // Execute returns the affected row count, 1. The name, with its comma and quotes, is
            // bound rather than spliced into the SQL. The blob call passes offset 1 and length 2
            // of [0,1,2,3], so data stores 01 02, read back below as "0102".
            Assert.Equal(1, session.NewExecutor("INSERT INTO mysql_p1 VALUES ({0},{1},{2},{3},{4},{5},{6},{7},{8},{9})")
                .AddParameter(1).AddParameter("one, \"quoted\"").AddParameter(12.5m).AddParameter(0.25).AddParameter(at)
                .AddParameter(DateOnly.FromDateTime(at)).AddParameter(true).AddParameter(1L << 40).AddParameter(uid)
                .AddBlobParameter([0, 1, 2, 3], 1, 2).Execute());
            // Named parameters fill only some columns, so ratio and day stay NULL. The blob slice
            // is offset 0, length 3, read back as "090807".
            session.NewExecutor("INSERT INTO mysql_p1 (id, name, amount, at, flag, big, uid, data) VALUES (@id, @name, @amount, @at, @flag, @big, @uid, @data)")
                .AddParameter("id", 2).AddParameter("name", (string?)null).AddParameter("amount", 0.5m).AddParameter("at", at.AddDays(1))
                .AddParameter("flag", false).AddParameter("big", -7L).AddParameter("uid", Guid.Empty).AddBlobParameter("data", [9, 8, 7], 0, 3).Execute();
            // Ids 1 and 2 are committed. Id 3 below is rolled back, and id 4 is left uncommitted
            // when the session is disposed.
            session.Commit();

            session.NewExecutor("INSERT INTO mysql_p1 (id) VALUES ({0})").AddParameter(3).Execute();
            // The uncommitted id 3 is visible to its own session.
            Assert.Equal(3, Count(session));
            session.Rollback();
            Assert.Equal(2, Count(session));
            session.NewExecutor("INSERT INTO mysql_p1 (id) VALUES ({0})").AddParameter(4).Execute();
        }

        // Work left uncommitted when a session is disposed is lost; committed work is seen by a new one.
        using var reader = MySQLServer.Open();
        Assert.Equal(2, Count(reader));
        var collector = new Collector();
        reader.NewExecutor("SELECT * FROM mysql_p1 ORDER BY id").Read(collector);
        // DECIMAL(10,2) prints as 12.50, the BIT column reads as a Boolean, and CHAR(36) reads
        // back as the Guid.
        Assert.Equal([$"1|one, \"quoted\"|12.50|2024-05-06 07:08:09|True|{1L << 40}|{uid}|0102", $"2|-|0.50|2024-05-07 07:08:09|False|-7|{Guid.Empty}|090807"], collector.Rows);
        Assert.Equal(2, collector.Ended);

        // The int array expands into the IN list. Id 5 matches no row, so only 1 and 2 come back.
        Assert.Equal([1, 2], reader.NewExecutor("SELECT id FROM mysql_p1 WHERE id IN ({0}) ORDER BY id").AddParameter(new[] { 1, 2, 5 }).Read(r => r.GetInt32(0)));
        Assert.Equal(0.25, reader.NewExecutor("SELECT ratio FROM mysql_p1 WHERE name = {0}").AddParameter("one, \"quoted\"").ReadFirst(r => r.GetDouble(0)));
        Assert.Equal(DateOnly.FromDateTime(at), reader.NewExecutor("SELECT day FROM mysql_p1 WHERE id = @id").AddParameter("id", 1).ReadFirst(r => DateOnly.FromDateTime(r.GetDateTime(0))));
        // A named int takes no positional slot: {0} stays the positional 1.
        var min = 0;
        Assert.Equal([1], reader.NewExecutor("SELECT id FROM mysql_p1 WHERE id > @min AND id <= {0}").AddParameter("min", min).AddParameter(1).Read(r => r.GetInt32(0)));
        var seen = new List<int>();
        // ExecuteWhile stops once its callback returns false, so only the first id, 1, is added.
        reader.NewExecutor("SELECT id FROM mysql_p1 ORDER BY id").ExecuteWhile(r => { seen.Add(r.GetInt32(0)); return false; });
        // AddNullParameter makes the condition "name IS NULL", which matches only id 2.
        reader.NewExecutor("SELECT id FROM mysql_p1 WHERE name IS {0}").AddNullParameter().Execute(r => seen.Add(r.GetInt32(0)));
        Assert.Equal([1, 2], seen);
        // The iterator exposes two fields, and Take returns 2, the number of rows there are,
        // although its limit is 10.
        using var iterator = reader.NewExecutor("SELECT id, name FROM mysql_p1 ORDER BY id").ReadRowIterator();
        Assert.Equal(2, iterator.Fields.Length);
        Assert.Equal(2, iterator.Take(r => seen.Add(r.GetInt32(0)), 10));
        // The iterator is closed before the DROP runs on the same session.
        iterator.Dispose();
        reader.NewExecutor("DROP TABLE mysql_p1").Execute();
    }

    [Fact]
    public void Session_FailureCarriesTheSqlAndLeavesTheSessionUsable()
    {
        using var session = MySQLServer.Open();
        // The message includes the missing table's name, taken from the failed statement.
        var ex = Assert.ThrowsAny<Exception>(() => session.NewExecutor("SELECT * FROM mysql_no_such_table WHERE id = {0}").AddParameter(1).Execute());
        Assert.Contains("mysql_no_such_table", ex.Message);
        // The same session still runs a query after the failure, and its DatabaseName is found
        // once in SCHEMATA.
        Assert.Equal(1L, session.NewExecutor("SELECT COUNT(*) FROM information_schema.SCHEMATA WHERE SCHEMA_NAME = {0}").AddParameter(session.DatabaseName).ReadScalar<long>());
    }

    [Fact]
    public void ConnectionStringBuilder_SplitsServerPort_AndBuildRequiresThePassword()
    {
        var builder = MySQLServer.Provider.ConnectionStringBuilder;
        // host:port in server is split into the Host and Port values.
        var info = builder.Parse("server=db.local:3307;database=shop;uid=u");
        Assert.Equal(("db.local", 3307, "shop", "u"), (info.Host(), info.Port(), info.Database(), info.User()));
        // Building without a password throws an error whose message names Password.
        Assert.Contains("Password", Assert.ThrowsAny<Exception>(() => builder.Build(info)).Message);
        // The algorithm is registered before a connection string with a password is built.
        SecurityContext.RegisterAlgorithm(new CallerAlgorithm());
        var text = builder.Build(builder.Parse("server=db.local;database=shop;uid=u;pwd=p;timeout=5"));
        // timeout=5 is written as connectiontimeout=5 and parses back to a Timeout of 5.
        Assert.Contains(";connectiontimeout=5", text);
        Assert.Equal(5, builder.Parse(text).Timeout());
    }
}
