/*
 * Exercises DuckDB session features, each test on in-memory sessions from the shared provider of
 * DuckDBSessionTests. The features are bulk insertion of a slice of DataRows, merging from table,
 * query, enumerable and embedded-query sources into a keyed target, reading a table's sequence
 * value, purging uncommitted work, and installing extensions when a session opens. Within a test
 * the order of steps matters, because later asserts read what earlier merges, rollbacks or purges
 * left in the database.
 */
using System.Data;
using Evmedex.Data;

namespace Evmedex.Tests.DuckDB;

public sealed class DuckDBFeatureTests
{
    /// <summary>
    /// Each call opens a new session. The merger test relies on its source and target being
    /// separate databases, so tables made in one are not seen by the other.
    /// </summary>
    private static ILocalSQLSession Memory() => DuckDBSessionTests.Provider.GetBuilder(null!).GetSession();

    [Fact]
    public void InsertBulkBy_AppendsTheRowRange_AndCommitsWhenAsked()
    {
        using var session = Memory();
        // List columns let the bulk path be checked with array values as well as scalars and
        // NULLs.
        session.NewExecutor("CREATE TABLE reading (id INTEGER, name VARCHAR, taken TIMESTAMP, score DOUBLE, tags INTEGER[], notes VARCHAR[])").Execute();
        var table = new DataTable();
        table.Columns.Add("id", typeof(int));
        table.Columns.Add("name", typeof(string));
        table.Columns.Add("taken", typeof(DateTime));
        table.Columns.Add("score", typeof(double));
        // The int[] and List<string> columns feed the INTEGER[] and VARCHAR[] columns. DuckDB
        // lists are 1-based, so the query below reads the second tag and the first note.
        table.Columns.Add("tags", typeof(int[]));
        table.Columns.Add("notes", typeof(List<string>));
        // Row i gets name "n"+i, except row 3, whose name is NULL. Its score is i/2.0, so 1.0 for
        // row 2 and 1.5 for row 3, and its tags are {i, i*10}, so tags[2] is 20 for row 2 and 30
        // for row 3.
        for (var i = 1; i <= 4; i++)
            table.Rows.Add(i, i == 3 ? DBNull.Value : "n" + i, new DateTime(2024, 1, i), i / 2.0, new[] { i, i * 10 }, new List<string> { "note" + i });
        var rows = table.Rows.Cast<DataRow>().ToArray();

        // The 1 and 2 select the rows at indexes 1 and 2 of the array, which are ids 2 and 3; rows
        // 1 and 4 are left out.
        session.InsertBulkBy("reading", rows, 1, 2, _ => false, _ => true);
        // A rollback discards anything not yet committed, so the rows read below show that the
        // bulk insert committed them.
        session.Rollback();

        var read = session.NewExecutor("SELECT id, name, taken, score, tags[2], notes[1] FROM reading ORDER BY id")
            .Read(r => (r.GetInt32(0), r.IsDBNull(1) ? null : r.GetString(1), r.GetDateTime(2), r.GetDouble(3), r.GetInt32(4), r.GetString(5)));
        // The NULL name of row 3 comes back as null through the IsDBNull check in the reader
        // delegate.
        Assert.Equal([(2, "n2", new DateTime(2024, 1, 2), 1.0, 20, "note2"), (3, null, new DateTime(2024, 1, 3), 1.5, 30, "note3")], read);
    }

    /// <summary>
    /// Record shape that the enumerable source maps onto the goods columns, one AddPart per column.
    /// </summary>
    private sealed record Item(int Id, string Name, DateTime Updated);

    [Fact]
    public void Merger_UpsertsFromEachSource_AndReportsRowsAndLastUpdated()
    {
        using var source = Memory();
        source.NewExecutor("""
            CREATE TABLE src (id INTEGER, name VARCHAR, updated TIMESTAMP);
            INSERT INTO src VALUES (1, 'one', '2024-01-03'), (2, 'two', '2024-01-05'), (3, 'three', '2024-01-04');
            """).Execute();
        using var target = Memory();
        target.NewExecutor("""
            CREATE TABLE goods (id INTEGER PRIMARY KEY, name VARCHAR, updated TIMESTAMP);
            INSERT INTO goods VALUES (1, 'old', '2023-12-31');
            """).Execute();
        // The merger writes into goods by its primary key id and follows the updated column. Each
        // Merge result gives the number of rows it wrote and the greatest updated value among
        // them.
        var merger = target.CreateMerger("goods", "updated");
        // Reads the names ordered by id, giving a snapshot of goods after each merge.
        string Names() => string.Join(",", target.NewExecutor("SELECT name FROM goods ORDER BY id").Read(r => r.GetString(0)));

        // All three source rows are merged. Id 1 replaces 'old', ids 2 and 3 are inserted, and
        // LastUpdated is id 2's stamp, the largest of the three, although id 3 comes after it.
        var fromTable = merger.Merge(source.GetTableSource("src"), new DataMergingOptions(stepSize: 2, useMemory: false));
        Assert.Equal((3, new DateTime(2024, 1, 5)), (fromTable.Rows, fromTable.LastUpdated));
        Assert.Equal("one,two,three", Names());

        // The delegate binds {0} to 2, so ids 2 and 3 are read with upper-cased names and
        // overwrite their rows. Rows is 2, and LastUpdated is again id 2's stamp.
        var fromQuery = merger.Merge(source.GetQuerySource("SELECT id, upper(name), updated FROM src WHERE id >= {0}", e => e.AddParameter(2)));
        Assert.Equal((2, new DateTime(2024, 1, 5)), (fromQuery.Rows, fromQuery.LastUpdated));
        Assert.Equal("one,TWO,THREE", Names());

        Item[] items = [new(3, "drei", new DateTime(2024, 2, 1)), new(4, "vier", new DateTime(2024, 1, 9))];
        // Id 3 becomes 'drei' and id 4 is inserted. LastUpdated is id 3's stamp although id 3
        // comes first in the array, so the result reports the maximum, not the last row seen.
        var fromItems = merger.Merge(items.GetEnumerableSource<Item>(b => b.AddPart("id", x => x.Id).AddPart("name", x => x.Name).AddPart("updated", x => x.Updated)));
        Assert.Equal((2, new DateTime(2024, 2, 1)), (fromItems.Rows, fromItems.LastUpdated));
        Assert.Equal("one,TWO,drei,vier", Names());

        // staged is created in the target session, so only a source that runs inside the target
        // can read it.
        target.NewExecutor("CREATE TABLE staged AS SELECT 4 AS id, 'four' AS name, TIMESTAMP '2024-03-01' AS updated").Execute();
        var embedded = new SQLStatementBuilder().Append("SELECT id, name, updated FROM staged WHERE id = {0}");
        // The embedded source holds SQL text and a parameter binding but no session of its own.
        // Merged through the target, it replaces id 4's name 'vier' with 'four'.
        var direct = merger.Merge(embedded.GetEmbedingQuerySource(e => e.AddParameter(4)));
        Assert.Equal((1, new DateTime(2024, 3, 1)), (direct.Rows, direct.LastUpdated));
        Assert.Equal("one,TWO,drei,four", Names());

        // tag has only a key column, and its merger is created without a time column.
        target.NewExecutor("CREATE TABLE tag (id INTEGER PRIMARY KEY); INSERT INTO tag VALUES (1);").Execute();
        // Ids 1 to 3 come from the other session. Id 1 was already present and is not duplicated.
        target.CreateMerger("tag").Merge(source.GetQuerySource("SELECT id FROM src"));
        Assert.Equal([1, 2, 3], target.NewExecutor("SELECT id FROM tag ORDER BY id").Read(r => r.GetInt32(0)));
        // The embedded query reads goods in the target with id >= 3, giving 3 and 4, so only 4 is
        // added.
        target.CreateMerger("tag").Merge(new SQLStatementBuilder().Append("SELECT id FROM goods WHERE id >= {0}").GetEmbedingQuerySource(e => e.AddParameter(3)));
        Assert.Equal([1, 2, 3, 4], target.NewExecutor("SELECT id FROM tag ORDER BY id").Read(r => r.GetInt32(0)));
    }

    [Fact]
    public void GetLastRowId_ReadsTheTablesSequence_AndPurgeDropsUncommittedWork()
    {
        using var session = Memory();
        // The sequence starts at 5, so the two inserts take 5 and 6. GetLastRowId returns 6 for
        // both the bare and the main-qualified name, and throws InvalidOperationException for a
        // table it cannot resolve.
        session.NewExecutor("CREATE SEQUENCE note_seq START 5; CREATE TABLE note (id BIGINT DEFAULT nextval('note_seq'), body VARCHAR);").Execute();
        session.NewExecutor("INSERT INTO note (body) VALUES ({0}), ({1})").AddParameter("a").AddParameter("b").Execute();
        Assert.Equal(6L, session.GetLastRowId("note"));
        Assert.Equal(6L, session.GetLastRowId("main.note"));
        Assert.Throws<InvalidOperationException>(() => session.GetLastRowId("nothing"));

        // note was never committed, so after Purge it no longer exists.
        session.Purge();
        Assert.Equal(0L, session.NewExecutor("SELECT COUNT(*) FROM information_schema.tables WHERE table_name = 'note'").ReadScalar<long>());
        // The session stays usable after Purge, and its later work is still undone by Rollback.
        session.NewExecutor("CREATE TABLE later (id INTEGER)").Execute();
        session.Rollback();
        Assert.Equal(0L, session.NewExecutor("SELECT COUNT(*) FROM information_schema.tables WHERE table_name = 'later'").ReadScalar<long>());
    }

    [Fact]
    public void ExtensionsOption_InstallsEachExtensionWhenTheSessionOpens()
    {
        // A fresh GUID under the temp directory names an extension file that does not exist, so
        // installing it has to fail.
        var missing = Path.Combine(Path.GetTempPath(), "evmedex-" + Guid.NewGuid().ToString("N") + ".duckdb_extension");
        var builder = DuckDBSessionTests.Provider.Get($"Data Source=:memory:;Extensions={missing}");
        // The failure comes from GetSession, since the extensions are installed while the session
        // opens; Dispose runs only if opening succeeds.
        var error = Assert.ThrowsAny<Exception>(() => builder.GetSession().Dispose());
        Assert.Contains(missing, error.Message);
    }
}
