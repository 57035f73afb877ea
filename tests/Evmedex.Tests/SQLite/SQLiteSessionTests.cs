/*
 * Exercises the SQLite provider on database files in a temporary folder unique to each test
 * instance. It covers parameter binding, the sync and async read forms, commit and rollback, row
 * iterators, scripting a model and reading it back, last row ids, backup, purge, and in-memory and
 * read-only opening. Most tests seed the same two-person table through CreatePeople, then reopen
 * the file in a fresh session to see what a commit kept. Dispose removes the folder after each
 * test.
 */
using System.Collections.Specialized;
using System.Text;
using Evmedex.Data;
using Evmedex.Data.Modelling;

namespace Evmedex.Tests.SQLite;

public sealed class SQLiteSessionTests : IDisposable
{
    /// <summary>
    /// A new Guid for each instance, and xUnit builds one instance per test, so tests do not share
    /// files.
    /// </summary>
    private readonly string _Folder = Path.Combine(Path.GetTempPath(), "evmedex-sqlite-" + Guid.NewGuid().ToString("N"));

    private static ILocalSQLSessionBuilderProvider Provider
        => DataProviderFactory.Create(c => c.UseSQLite()).GetRequiredLocalProvider("SQLite");

    private string DbPath(string name) => Path.Combine(_Folder, name);

    public void Dispose()
    {
        // Deletes recursively, because a test can write into a subfolder such as copy/.
        if (Directory.Exists(_Folder)) Directory.Delete(_Folder, true);
    }

    /// <summary>
    /// A row reader that collects column 0 of each row as text; Ended stays -1 until OnEnd reports
    /// the row count, so a test can tell the end was signalled.
    /// </summary>
    private sealed class NameCollector : IRowReader
    {
        public readonly List<string> Names = [];
        public int Ended = -1;
        public void OnStart() => Names.Clear();
        public void OnRow(IRow row) => Names.Add(row.AsString(0)!);
        public void OnEnd(int rows) => Ended = rows;
    }

    /// <summary>
    /// Creates person and inserts Ann, 31, as id 1 and Bob, 42, as id 2 through positional
    /// parameters. The rows are left uncommitted in the returned open session, which the caller
    /// commits and disposes.
    /// </summary>
    private static ILocalSQLSession CreatePeople(ILocalSQLSessionBuilder builder)
    {
        var session = builder.GetSession();
        session.NewExecutor("CREATE TABLE person (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL, age INT)").Execute();
        foreach (var (name, age) in new[] { ("Ann", 31), ("Bob", 42) })
            session.NewExecutor("INSERT INTO person (name, age) VALUES ({0}, {1})").AddParameter(name).AddParameter(age).Execute();
        return session;
    }

    [Fact]
    public void SessionByName_ExecutesAndReads_AndCommitKeepsWhatRollbackDrops()
    {
        var path = DbPath("p1.db");
        using (var session = CreatePeople(Provider.GetBuilder(path)))
        {
            // Mixes a named and a positional parameter: @name binds Cy and {0} takes a null, so Cy
            // has no age.
            session.NewExecutor("INSERT INTO person (name, age) VALUES (@name, {0})").AddParameter("name", "Cy").AddNullParameter().Execute();

            // age > 30 keeps Ann (31) and Bob (42); Cy's NULL age compares as unknown and drops
            // out.
            Assert.Equal(["Ann", "Bob"], session.NewExecutor("SELECT name FROM person WHERE age > {0} ORDER BY id").AddParameter(30).Read(r => r.GetString(0)));
            Assert.Equal("Bob", session.NewExecutor("SELECT name FROM person WHERE id = @id").AddParameter("id", 2L).ReadFirst(r => r.GetString(0)));
            // AddParameters binds the anonymous object's Id property to @Id.
            Assert.Equal("Bob", session.NewExecutor("SELECT name FROM person WHERE id = @Id").AddParameters(new { Id = 2L }).ReadFirst(r => r.GetString(0)));
            // A named int takes no positional slot: {0} stays the positional 1.
            var minAge = 30;
            // @min is 30 and {0} is 1, so only Ann, with id 1 and age 31, passes both conditions.
            Assert.Equal(["Ann"], session.NewExecutor("SELECT name FROM person WHERE age > @min AND id <= {0}").AddParameter("min", minAge).AddParameter(1).Read(r => r.GetString(0)));
            Assert.Equal(3L, session.NewExecutor("SELECT COUNT(*) FROM person").ReadScalar<long>());
            // Cy's age is NULL, so the scalar comes back as null.
            Assert.Null(session.NewExecutor("SELECT age FROM person WHERE name = {0}").AddParameter("Cy").ReadScalar<object>());
            var collector = new NameCollector();
            // The array fills IN ({0}) with its items 1 and 3, which selects Ann and Cy; OnEnd
            // then reports those 2 rows.
            session.NewExecutor("SELECT name FROM person WHERE id IN ({0}) ORDER BY id").AddParameter(new[] { 1, 3 }).Read(collector);
            Assert.Equal(["Ann", "Cy"], collector.Names);
            Assert.Equal(2, collector.Ended);
            session.Commit();

            // The rollback undoes the delete. Dee is inserted after it but never committed, so
            // only Ann, Bob and Cy reach the reopened session.
            session.NewExecutor("DELETE FROM person").Execute();
            session.Rollback();
            session.NewExecutor("INSERT INTO person (name) VALUES ({0})").AddParameter("Dee").Execute();
        }
        // Get takes the provider's own connection string; the uncommitted insert is gone.
        var cs = Provider.ConnectionStringBuilder.Build(Provider.ConnectionStringBuilder.Build(b => b.SetPath(path)));
        using var reopened = Provider.Get(cs).GetSession();
        Assert.Equal(["Ann", "Bob", "Cy"], reopened.NewExecutor("SELECT name FROM person ORDER BY id").Read(r => r.GetString(0)));
    }

    [Fact]
    public async Task AsyncForms_ReadAndCommit()
    {
        var path = DbPath("async.db");
        using (var session = CreatePeople(Provider.GetBuilder(path)))
        {
            Assert.Equal(1, await session.NewExecutor("UPDATE person SET age = {0} WHERE name = {1}").AddParameter(50).AddParameter("Ann").ExecuteAsync());
            Assert.Equal(["Ann", "Bob"], await session.NewExecutor("SELECT name FROM person ORDER BY id").ReadAsync(r => r.GetString(0)));
            Assert.Equal(50L, await session.NewExecutor("SELECT age FROM person WHERE name = @n").AddParameter("n", "Ann").ReadFirstAsync(r => r.GetInt64(0)));
            // Ann's new age of 50 plus Bob's 42 sums to 92.
            Assert.Equal(92L, await session.NewExecutor("SELECT SUM(age) FROM person").ReadScalarAsync<long>());
            var collector = new NameCollector();
            // Once Ann is 50, only Bob, at 42, is under 45.
            await session.NewExecutor("SELECT name FROM person WHERE age < {0}").AddParameter(45).ReadAsync(collector);
            Assert.Equal(["Bob"], collector.Names);
            await session.CommitAsync();
            // The commit above keeps both rows and this delete is rolled back, so the reopened
            // file still counts 2.
            await session.NewExecutor("DELETE FROM person").ExecuteAsync();
            await session.RollbackAsync();
        }
        using var reopened = Provider.GetBuilder(path).GetSession();
        Assert.Equal(2L, reopened.NewExecutor("SELECT COUNT(*) FROM person").ReadScalar<long>());
    }

    [Fact]
    public async Task RowIterator_KeepsItsReaderOpen()
    {
        using var session = CreatePeople(Provider.GetBuilder(DbPath("iter.db")));
        var names = new List<string>();
        using (var iterator = session.NewExecutor("SELECT name FROM person WHERE age > {0} ORDER BY id").AddParameter(0).ReadRowIterator())
        {
            // Take hands up to 10 rows to the action and returns how many it took: both rows, Ann
            // then Bob, because age > 0 holds for each.
            Assert.Equal(2, iterator.Take(r => names.Add(r.GetString(0)), 10));
        }
        using (var iterator = await session.NewExecutor("SELECT name FROM person ORDER BY id DESC").ReadRowIteratorAsync())
        {
            // With a limit of 1, only the first row in descending order, Bob, is taken.
            Assert.Equal(1, iterator.Take(r => names.Add(r.GetString(0)), 1));
        }
        Assert.Equal(["Ann", "Bob", "Bob"], names);
    }

    [Fact]
    public void Modeler_BuildsScriptThatRuns_AndReadsTheTablesBack()
    {
        var modeler = Provider.Modeler;
        var scheme = new DataScheme(modeler);
        // Builds the model in code rather than XML: orders with an auto-increment id, a
        // VARCHAR(20) code and a nullable price, and lines with a two-column primary key.
        var schema = scheme.Databases.Add("shop", "shop").Schemas.Add("main", "main");
        var orders = schema.Tables.Add("orders", "orders", "orders", null!);
        var id = orders.Columns.Add(0, "id", "id", "id", modeler.ResolveDataType("INTEGER", true, false).Result, null!);
        orders.Columns.Add(1, "code", "code", "code", modeler.ResolveDataType("VARCHAR(20)", false, false).Result, null!);
        orders.Columns.Add(2, "price", "price", "price", modeler.ResolveDataType("DOUBLE", false, true).Result, null!);
        orders.SetPrimaryKey("pk_orders", [new PrimaryKeyMember(id)], null!);
        var lines = schema.Tables.Add("lines", "lines", "lines", null!);
        var order = lines.Columns.Add(0, "order_id", "order_id", "order_id", modeler.ResolveDataType("BIGINT", false, false).Result, null!);
        var no = lines.Columns.Add(1, "line_no", "line_no", "line_no", modeler.ResolveDataType("INT", false, false).Result, null!);
        lines.SetPrimaryKey("pk_lines", [new PrimaryKeyMember(order), new PrimaryKeyMember(no)], null!);
        var script = new StringBuilder();
        modeler.BuildScript(scheme.Databases.First(), script);

        using var session = Provider.GetBuilder(DbPath("model.db")).GetSession();
        session.NewExecutor(script.ToString()).Execute();
        session.NewExecutor("INSERT INTO orders (code, price) VALUES ({0}, {1})").AddParameter("A-1").AddParameter(9.5).Execute();

        var database = modeler.GetDatabaseInfo(session, null!);
        var tables = database.Schemas.Single().Tables.ToDictionary(t => t.Name);
        // Sorted, because the order in which tables are read is not what is checked.
        Assert.Equal(["lines", "orders"], tables.Keys.Order());
        var read = tables["orders"];
        Assert.Equal(["id", "code", "price"], read.Columns.Select(c => c.Name));
        Assert.True(read.Columns.First().DataType.IsAutoInc);
        // The size 20 comes from the declared VARCHAR(20).
        Assert.Equal(20, read.Columns.ElementAt(1).DataType.Size);
        Assert.False(read.Columns.ElementAt(1).DataType.IsNullable);
        Assert.True(read.Columns.ElementAt(2).DataType.IsNullable);
        // VARCHAR with size 20 and isNotNull true resolves to a type that is not nullable.
        Assert.True(modeler.TryResolveDataType("VARCHAR", 20, null, isNotNull: true, out var required) && !required.IsNullable);
        // Members keep the declared key order, order_id before line_no.
        Assert.Equal(["order_id", "line_no"], tables["lines"].PrimaryKey!.Members.Select(m => m.Column.Name));
    }

    [Fact]
    public void LastRowId_Backup_AndPurge()
    {
        var path = DbPath("p3.db");
        // Nothing here creates the copy subfolder before the backup is written into it; the last
        // step opens the backup read-only.
        var backup = DbPath("copy/backup.db");
        using (var session = CreatePeople(Provider.GetBuilder(path)))
        {
            // Bob's id 2 is the last row id of person, found under the name PERSON as well; a
            // table that does not exist gives null.
            Assert.Equal(2L, session.GetLastRowId("PERSON"));
            Assert.Null(session.GetLastRowId("nothing"));
            session.Commit();
            session.Backup(new NameValueCollection { ["FullPath"] = backup });
            // Backup needs a FullPath entry and throws ArgumentException without one.
            Assert.Throws<ArgumentException>(() => session.Backup(new NameValueCollection()));

            session.NewExecutor("CREATE TABLE bulk (data BLOB)").Execute();
            // A zero-filled blob of 1 << 20 = 1,048,576 bytes grows the file, so after the delete
            // the purge has space to give back; the check expects the file to shrink below half
            // its size.
            session.NewExecutor("INSERT INTO bulk VALUES ({0})").AddBlobParameter(new byte[1 << 20], 0, 1 << 20).Execute();
            session.NewExecutor("INSERT INTO bulk VALUES (@data)").AddBlobParameter("data", "blob"u8.ToArray()).Execute();
            // length(data) = 4 matches only the four-byte row, not the 1,048,576-byte one, and
            // GetBinary passes that content to the lambda as a stream.
            Assert.Equal(["blob"], session.NewExecutor("SELECT data FROM bulk WHERE length(data) = 4").Read(r => r.GetBinary(0, s => new StreamReader(s).ReadToEnd())));
            session.NewExecutor("DELETE FROM bulk").Execute();
            var before = new FileInfo(path).Length;
            session.Purge();
            Assert.True(new FileInfo(path).Length < before / 2);
        }
        using var copy = Provider.GetBuilder(backup).GetReadonlySession();
        Assert.Equal(["Ann", "Bob"], copy.NewExecutor("SELECT name FROM person ORDER BY id").Read(r => r.GetString(0)));
    }

    [Fact]
    public void EmptyPath_OpensAnInMemoryDatabase()
    {
        var cwd = Directory.GetCurrentDirectory();
        // An empty path, through GetBuilder and through Get alike, opens an in-memory database;
        // the checks after the loop confirm no file named :memory or :memory: appears in the
        // working folder.
        foreach (var builder in new[] { Provider.GetBuilder(""), Provider.Get("") })
        {
            using var session = CreatePeople(builder);
            Assert.Equal(2L, session.NewExecutor("SELECT COUNT(*) FROM person").ReadScalar<long>());
        }
        Assert.False(File.Exists(Path.Combine(cwd, ":memory")));
        Assert.False(File.Exists(Path.Combine(cwd, ":memory:")));
    }

    [Fact]
    public void ReadOnlySession_RefusesWrites_AndNeedsAnExistingFile()
    {
        var path = DbPath("ro.db");
        // A read-only session needs an existing file; before CreatePeople has made it, this throws
        // ArgumentException.
        Assert.Throws<ArgumentException>(() => Provider.GetBuilder(path).GetReadonlySession());
        using (var session = CreatePeople(Provider.GetBuilder(path))) session.Commit();

        // Readonly=True in the connection string allows reads, and it makes the DELETE below fail
        // with a DbException.
        using var readOnly = Provider.Get($"Path={path};Readonly=True").GetSession();
        Assert.Equal(2L, readOnly.NewExecutor("SELECT COUNT(*) FROM person").ReadScalar<long>());
        Assert.ThrowsAny<System.Data.Common.DbException>(() => readOnly.NewExecutor("DELETE FROM person").Execute());
    }
}
