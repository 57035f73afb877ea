// The README's short example: register the SQLite provider, open a session on a file, create a
// table, insert rows with parameters, read them back and print them.
using Evmedex.Data;

var path = Path.Combine(Path.GetTempPath(), "evmedex-example.db");
File.Delete(path);

var factory = DataProviderFactory.Create(c => c.UseSQLite());
var provider = factory.GetRequiredLocalProvider("SQLite");

using var session = provider.Get($"Path={path}").GetSession();
session.NewExecutor("CREATE TABLE city (id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT NOT NULL, population INT)").Execute();
foreach (var (name, population) in new[] { ("Lyon", 522_000), ("Porto", 232_000), ("Graz", 291_000) })
{
    session.NewExecutor("INSERT INTO city (name, population) VALUES (@name, @population)")
        .AddParameter("name", name)
        .AddParameter("population", population)
        .Execute();
}
session.Commit();

var rows = session.NewExecutor("SELECT id, name, population FROM city WHERE population > {0} ORDER BY name")
    .AddParameter(250_000)
    .Read(r => $"{r.GetInt64(0)}  {r.GetString(1),-6} {r.GetInt64(2),8:N0}");
foreach (var row in rows)
{
    Console.WriteLine(row);
}
