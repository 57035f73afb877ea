/*
 * Tests register data providers with AddDataProviderFactory on a ServiceCollection and resolve
 * them: by name and kind for SQLite and PostgreSQL, from an assembly file path, and through the
 * async local session runner that runs queued actions one at a time. The PostgreSQL test needs
 * EVMEDEX_POSTGRES and sits in the "PostgreSQL" xUnit collection, so it does not run in parallel
 * with the other tests of that collection. Each test instance owns a unique temporary folder for
 * its SQLite files, deleted in Dispose.
 */
using Evmedex.Data;
using Microsoft.Extensions.DependencyInjection;

namespace Evmedex.Tests.DependencyInjection;

[Collection("PostgreSQL")]
public sealed class DependencyInjectionTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance per test, so every test gets its own folder name.
    /// </summary>
    private readonly string _Folder = Path.Combine(Path.GetTempPath(), "evmedex-di-" + Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        // The folder exists only if a test wrote a database file into it.
        if (Directory.Exists(_Folder)) Directory.Delete(_Folder, true);
    }

    private static long CountItems(ILocalSQLSession session) => session.NewExecutor("SELECT COUNT(*) FROM item").ReadScalar<long>();

    /// <summary>
    /// Creates the table when the database file is new.
    /// </summary>
    private sealed class ItemTable : ILocalCreation
    {
        /// <summary>
        /// Counts how often the table was really created, so a test can prove the creation step ran
        /// once.
        /// </summary>
        public int Created;

        public void OnSession(ILocalSQLSession session, bool isNew)
        {
            // An existing file already has the table, so nothing runs and Created stays unchanged.
            if (!isNew) return;
            Created++;
            session.NewExecutor("CREATE TABLE item (n INT NOT NULL)").Execute();
            // Committed at once so the table persists for the actions that follow.
            session.Commit();
        }
    }

    [Fact]
    public void AddDataProviderFactory_FindsProvidersByNameAndKind()
    {
        // Fails at once with a message saying how to provide the connection string.
        var postgres = Environment.GetEnvironmentVariable("EVMEDEX_POSTGRES")
            ?? throw new InvalidOperationException("EVMEDEX_POSTGRES is not set: run the tests through test.sh, which starts PostgreSQL and exports it.");
        using var services = new ServiceCollection()
            .AddDataProviderFactory(c => c.UseSQLite().UsePostgres())
            .BuildServiceProvider();
        var factory = services.GetRequiredService<IDataProviderFactory>();

        // Passing ItemTable lets the session create the item table, since the file is new.
        using (var session = factory.GetRequiredLocalProvider("SQLite").GetBuilder(Path.Combine(_Folder, "i1.db")).GetSession(new ItemTable()))
        {
            // "{0}" is a positional placeholder filled by the next AddParameter call.
            session.NewExecutor("INSERT INTO item (n) VALUES ({0})").AddParameter(7).Execute();
            Assert.Equal(7L, session.NewExecutor("SELECT n FROM item").ReadScalar<long>());
        }
        using (var session = factory.GetRequiredDbProvider("Postgres").Get(postgres).Build())
        {
            Assert.Equal(2, session.NewExecutor("SELECT 1 + {0}").AddParameter(1).ReadScalar<int>());
        }
        // Each provider is found only under the kind it registered.
        Assert.Null(factory.GetDbProvider("SQLite"));
        // "Access" is not registered, so the Required lookup throws, and its message names the
        // provider.
        var e = Assert.Throws<InvalidOperationException>(() => factory.GetRequiredLocalProvider("Access"));
        Assert.Contains("named Access", e.Message);
    }

    [Fact]
    public void RegisterProvider_LoadsTheProviderAssemblyFromItsPath()
    {
        // The provider project's own build output, with its deps.json: bin/<configuration>/<framework> as for this test.
        var output = new DirectoryInfo(AppContext.BaseDirectory);
        // Parent!.Name and Name reuse this test's configuration and framework folder names, and
        // the five ".." steps climb from this output folder to the folder holding the provider
        // project.
        var path = Path.Combine(output.FullName, "../../../../../013_EvmedexDataSQLite/bin", output.Parent!.Name, output.Name, "Evmedex.Data.SQLite.dll");
        // The path is the failure message, so a missing build shows where it was looked for.
        Assert.True(File.Exists(path), path);
        using var services = new ServiceCollection()
            .AddDataProviderFactory(c => c.RegisterProvider(path))
            .BuildServiceProvider();

        var provider = services.GetRequiredService<IDataProviderFactory>().GetRequiredLocalProvider("SQLite");
        using var session = provider.GetBuilder("").GetSession();
        Assert.Equal(3L, session.NewExecutor("SELECT 1 + 2").ReadScalar<long>());
    }

    [Fact]
    public async Task AsyncLocalSQLSession_RunsConcurrentActionsOneAtATimeOnOpenSessions()
    {
        using var services = new ServiceCollection()
            .AddDataProviderFactory(c => c.UseSQLite())
            .UseAsyncLocalSQLSession()
            .BuildServiceProvider();
        using var scope = services.CreateScope();
        var local = scope.ServiceProvider.GetRequiredService<IDataProviderFactory>().GetRequiredLocalProvider("SQLite").GetBuilder(Path.Combine(_Folder, "i3.db"));
        var creation = new ItemTable();
        // The runner is bound to one builder and one creation callback, which are shared by every
        // action queued on it.
        var runner = scope.ServiceProvider.GetRequiredService<IAsyncLocalSQLSessionBuilder>().Build(local, creation);

        // Each action increments this on entry and expects 1, which fails if two actions ever
        // overlap.
        var running = 0;
        async Task<int> Insert(ILocalSQLSession session, int n)
        {
            Assert.Equal(1, Interlocked.Increment(ref running));
            try
            {
                // The action awaits before it uses the session: the session must still be open then.
                await Task.Delay(20);
                // Item 3 fails before inserting, so only 1, 2, 4, 5 and 6 reach the table.
                if (n == 3) throw new InvalidOperationException("item 3");
                await session.NewExecutor("INSERT INTO item (n) VALUES ({0})").AddParameter(n).ExecuteAsync();
                // Each successful insert commits on its own, so the failure of item 3 loses none
                // of them.
                session.Commit();
                return n;
            }
            finally
            {
                Interlocked.Decrement(ref running);
            }
        }
        // The first call takes the session; the others arrive while it is busy and are queued.
        var tasks = Enumerable.Range(1, 6).Select(n => runner.Wait(n, (s, a) => Insert(s, a))).ToList();
        async Task AfterInserts(ILocalSQLSession session)
        {
            await Task.Yield();
            Assert.Equal(5L, CountItems(session));
        }
        // Queued after the six inserts, it expects 5 rows, which holds only if queue order is kept
        // and later actions still run after item 3 fails.
        var plain = runner.Wait(AfterInserts);
        // An action returning a ValueTask of a value, unlike the plain Task above.
        var count = runner.Wait(s => new ValueTask<long>(CountItems(s)));

        // WhenAll faults with the error of item 3; WaitAsync caps the wait at 30 seconds, so a
        // stuck queue fails the test instead of hanging it.
        var all = Task.WhenAll(tasks.Append(plain)).WaitAsync(TimeSpan.FromSeconds(30));
        var e = await Assert.ThrowsAsync<InvalidOperationException>(() => all);
        Assert.Equal("item 3", e.Message);
        Assert.Equal([1, 2, 4, 5, 6], tasks.Where(t => t.IsCompletedSuccessfully).Select(t => t.Result));
        Assert.True(plain.IsCompletedSuccessfully);
        Assert.Equal(5L, await count.AsTask().WaitAsync(TimeSpan.FromSeconds(30)));
        // Across all the queued actions the creation callback found a new file just once.
        Assert.Equal(1, creation.Created);
    }
}
