using System.Data.Common;
using Evmedex.Data;

namespace Evmedex.Tests.SQLite;

public sealed class SQLiteSessionTests : IDisposable
{
    private readonly string _Folder = Path.Combine(Path.GetTempPath(), "evmedex-sqlite-" + Guid.NewGuid().ToString("N"));

    private static ILocalSQLSessionBuilderProvider Provider
        => DataProviderFactory.Create(c => c.UseSQLite()).GetRequiredLocalProvider("SQLite");

    private string DbPath(string name) => Path.Combine(_Folder, name);

    public void Dispose()
    {
        if (Directory.Exists(_Folder)) Directory.Delete(_Folder, true);
    }

    [Fact]
    public void SessionByName_ExecutesAndReadsWithParameters_AndCommits()
    {
        var path = DbPath("p1.db");
        using (var session = Provider.GetBuilder(path).GetSession())
        {
            session.NewExecutor("CREATE TABLE person (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL, age INT)").Execute();
            Assert.Equal(1, session.NewExecutor("INSERT INTO person (name, age) VALUES ({0}, {1})").AddParameter("Ann").AddParameter(31).Execute());
            session.NewExecutor("INSERT INTO person (name, age) VALUES (@name, @age)").AddParameter("name", "Bob").AddParameter("age", (long?)42).Execute();
            session.NewExecutor("INSERT INTO person (name, age) VALUES ({0}, {1})").AddParameter("Cy").AddNullParameter().Execute();

            var names = session.NewExecutor("SELECT name FROM person WHERE age > {0} ORDER BY id").AddParameter(30).Read(r => r.GetString(0));
            Assert.Equal(["Ann", "Bob"], names);
            Assert.Equal("Bob", session.NewExecutor("SELECT name FROM person WHERE id = @id").AddParameter("id", 2).ReadFirst(r => r.GetString(0)));
            Assert.Equal(3L, session.NewExecutor("SELECT COUNT(*) FROM person").ReadScalar<long>());
            Assert.Null(session.NewExecutor("SELECT age FROM person WHERE name = {0}").AddParameter("Cy").ReadScalar<object>());
            session.Commit();
        }
        using (var reopened = Provider.Get($"Path={path}").GetSession())
        {
            Assert.Equal(3L, reopened.NewExecutor("SELECT COUNT(*) FROM person").ReadScalar<long>());
        }
    }
}
