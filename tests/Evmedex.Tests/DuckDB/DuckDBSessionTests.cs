/*
 * Runs the DuckDB local provider end to end. One test opens a file session and goes through every
 * executor read form, commit and rollback, then reopens the file through a parsed connection
 * string and through a raw read-only one. The other test shows that sessions from an in-memory
 * builder do not share tables. Two collectors record rows pushed through IRowReader and
 * IDataRowHandler.
 */
using System.Data;
using Evmedex.Data;

namespace Evmedex.Tests.DuckDB;

public sealed class DuckDBSessionTests : IDisposable
{
    private readonly string _Folder = Path.Combine(Path.GetTempPath(), "evmedex-duckdb-" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Builds a new factory with only DuckDB registered on every access.
    /// </summary>
    internal static ILocalSQLSessionBuilderProvider Provider
        => DataProviderFactory.Create(c => c.UseDuckDB()).GetRequiredLocalProvider("DuckDB");

    public void Dispose()
    {
        // Only the file test writes into the folder, so it may not exist.
        if (Directory.Exists(_Folder)) Directory.Delete(_Folder, true);
    }

    private sealed class RowCollector : IRowReader
    {
        /// <summary>
        /// Keeps the name in column 1 of each row; Ended stays -1 until OnEnd reports the row
        /// count.
        /// </summary>
        public readonly List<string> Names = [];
        public int Ended = -1;
        public void OnStart() { }
        public void OnRow(IRow row) => Names.Add(row.AsString(1)!);
        public void OnEnd(int rows) => Ended = rows;
    }

    private sealed class HandlerCollector : IDataRowHandler
    {
        /// <summary>
        /// OnRow receives no row, so the reader passed to Ready is kept and read from; Ready must
        /// therefore come before any OnRow call.
        /// </summary>
        private IDataReader? _Reader;
        public readonly List<long> Ids = [];
        public int Ended = -1;
        public void Ready(IDataReader reader) => _Reader = reader;
        /// <summary>
        /// Convert.ToInt64 accepts whichever integer type the provider returns for the id column.
        /// </summary>
        public void OnRow() => Ids.Add(Convert.ToInt64(_Reader![0]));
        public void OnEnd(int rows) => Ended = rows;
    }

    [Fact]
    public async Task FileSession_ExecutesReadsEveryForm_CommitsAndRollsBack()
    {
        // Neither the unique folder nor its "sub" folder exists when the session opens.
        var path = Path.Combine(_Folder, "sub", "p1.duckdb");
        using (var session = Provider.GetBuilder(path).GetSession())
        {
            session.NewExecutor("CREATE TABLE person (id BIGINT PRIMARY KEY, name VARCHAR NOT NULL, age INTEGER)").Execute();
            // Execute returns the number of affected rows, 1 for this single insert.
            Assert.Equal(1, session.NewExecutor("INSERT INTO person VALUES ({0}, {1}, {2})").AddParameter(1L).AddParameter("Ann").AddParameter(31).Execute());
            // "$name" placeholders bind by name, and a nullable int with a value is passed as that
            // value.
            session.NewExecutor("INSERT INTO person VALUES ($id, $name, $age)").AddParameter("id", 2L).AddParameter("name", "Bob").AddParameter("age", (int?)42).Execute();
            // Cy's age is null, so Cy is left out by "age > 30" and reads back as a null scalar
            // below.
            session.NewExecutor("INSERT INTO person VALUES ({0}, {1}, {2})").AddParameter(3L).AddParameter("Cy").AddNullParameter().Execute();

            // The same executor runs twice, once synchronously and once asynchronously, with the
            // same result.
            var older = session.NewExecutor("SELECT name FROM person WHERE age > {0} ORDER BY id").AddParameter(30);
            Assert.Equal(["Ann", "Bob"], older.Read(r => r.GetString(0)));
            Assert.Equal(["Ann", "Bob"], await older.ReadAsync(r => r.GetString(0)));
            Assert.Equal("Bob", session.NewExecutor("SELECT name FROM person WHERE id = $id").AddParameter("id", 2L).ReadFirst(r => r.GetString(0)));
            Assert.Equal(3L, session.NewExecutor("SELECT COUNT(*) FROM person").ReadScalar<long>());
            Assert.Equal(31, session.NewExecutor("SELECT age FROM person WHERE name = {0}").AddParameter("Ann").ReadScalar<int>());
            // A null scalar read as object gives null, while read as int it gives 0, the default
            // value.
            Assert.Null(session.NewExecutor("SELECT age FROM person WHERE name = {0}").AddParameter("Cy").ReadScalar<object>());
            Assert.Equal(0, await session.NewExecutor("SELECT age FROM person WHERE name = {0}").AddParameter("Cy").ReadScalarAsync<int>());

            var listed = new List<string>();
            // The array parameter fills the IN list with ids 1 and 3, giving Ann and Cy.
            session.NewExecutor("SELECT name FROM person WHERE id IN ({0}) ORDER BY id").AddParameter(new[] { 1L, 3L }).Execute(r => listed.Add(r.GetString(0)));
            Assert.Equal(["Ann", "Cy"], listed);

            var seen = new List<long>();
            // Reading stops once the callback returns false: after the second row the count is 2,
            // so the third row is never seen.
            session.NewExecutor("SELECT id FROM person ORDER BY id").ExecuteWhile(r => { seen.Add(r.GetInt64(0)); return seen.Count < 2; });
            Assert.Equal([1L, 2L], seen);

            var rows = new RowCollector();
            session.NewExecutor("SELECT id, name FROM person WHERE id >= {0} ORDER BY id").AddParameter(2L).Read(rows);
            Assert.Equal(["Bob", "Cy"], rows.Names);
            Assert.Equal(2, rows.Ended);
            var handler = new HandlerCollector();
            await session.NewExecutor("SELECT id FROM person ORDER BY id").ReadAsync(handler);
            Assert.Equal([1L, 2L, 3L], handler.Ids);
            Assert.Equal(3, handler.Ended);
            using (var iterator = session.NewExecutor("SELECT id FROM person ORDER BY id").ReadRowIterator())
            {
                var ids = new List<long>();
                // Take returns how many rows it handed over: 2 as asked, then only 1 of the 5
                // asked for, because just one row was left.
                Assert.Equal(2, iterator.Take(r => ids.Add(r.GetInt64(0)), 2));
                Assert.Equal(1, iterator.Take(r => ids.Add(r.GetInt64(0)), 5));
                Assert.Equal([1L, 2L, 3L], ids);
            }
            // Commits the three rows, so the DELETE below is undone by the rollback and the
            // reopened file still holds 3.
            session.Commit();

            session.NewExecutor("DELETE FROM person").Execute();
            session.Rollback();
        }
        // Reopens the same file through a connection string parsed by the provider's own builder.
        using (var reopened = Provider.Get(Provider.ConnectionStringBuilder.Parse($"Data Source={path}")).GetSession())
        {
            Assert.Equal(3L, reopened.NewExecutor("SELECT COUNT(*) FROM person").ReadScalar<long>());
        }
        using (var readOnly = Provider.Get($"Data Source={path};Readonly=true").GetSession())
        {
            Assert.Equal(3L, readOnly.NewExecutor("SELECT COUNT(*) FROM person").ReadScalar<long>());
            // Writes through the read-only session throw, of whatever exception type.
            Assert.ThrowsAny<Exception>(() => readOnly.NewExecutor("DELETE FROM person").Execute());
        }
    }

    [Fact]
    public void MemorySession_IsPrivateToItsConnection()
    {
        // With a null path each session gets its own database: a table created and committed in
        // the first is absent from the second.
        var builder = Provider.GetBuilder(null!);
        using var first = builder.GetSession();
        first.NewExecutor("CREATE TABLE t (id INTEGER)").Execute();
        first.Commit();
        using var second = builder.GetSession();
        Assert.Equal(0L, second.NewExecutor("SELECT COUNT(*) FROM information_schema.tables WHERE table_name = 't'").ReadScalar<long>());
    }
}
