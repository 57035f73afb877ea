/*
 * Exercises the TDengine provider with no server running. It covers registration and features,
 * connection strings, parameter binding, server jobs and the creation script. Provider registers
 * the caller algorithm before each build, so every test gets a provider with passwords handled the
 * same way. FailsAtTheStandIn checks that the innermost message starts with "No TDengine server is
 * reachable" and names the chosen transport and server address. That proves the work ran up to
 * contacting a server. The backup test writes under a temporary root that it always deletes.
 */
using System.Collections.Specialized;
using System.Text;
using Evmedex.Data;
using Evmedex.Data.Modelling;
using Evmedex.Data.TDengine;
using Evmedex.Security;

namespace Evmedex.Tests.TDengine;

[Collection("SecurityContext")]
public class TDengineProviderTests
{
    private static IDbSQLSessionBuilderProvider Provider()
    {
        SecurityContext.RegisterAlgorithm(new CallerAlgorithm());
        return DataProviderFactory.Create(c => c.UseTDengine()).GetRequiredDbProvider("TDengine");
    }

    private static Exception FailsAtTheStandIn(Action job, string transport, string server)
    {
        var ex = Record.Exception(job);
        Assert.NotNull(ex);
        // GetBaseException reaches the innermost exception, so any wrapping added by the session
        // does not hide the message.
        var message = ex.GetBaseException().Message;
        Assert.StartsWith("No TDengine server is reachable", message);
        Assert.Contains(transport, message);
        Assert.Contains(server, message);
        return ex;
    }

    [Fact]
    public void UseTDengine_RegistersTheProviderByName()
    {
        var provider = Provider();

        Assert.Equal("TDengine", provider.Name);
        // Backup is the only feature flag a session reports.
        Assert.Equal(DatabaseFeatures.Backup, provider.Get("Host=127.0.0.1;Db=power;User=root;Password=taosdata").Features);
    }

    [Fact]
    public void ConnectionString_IsBuiltFromPartsAndParsedBack()
    {
        var builder = Provider().ConnectionStringBuilder;

        var text = builder.Build(builder.Build(b => b.SetHost("td.test").SetPort(6041).SetDatabase("power").SetUser("root").SetPassword("taosdata").SetProperty("Protocol", "WebSocket")));
        var parsed = builder.Parse(text);

        // The port joins the host after a colon, and extra properties follow the standard keys.
        Assert.Equal("Host=td.test:6041;Db=power;User=root;Password=taosdata;Protocol=WebSocket", text);
        Assert.Equal(("td.test", 6041, "power", "root", "taosdata", "WebSocket"),
            (parsed.Host(), parsed.Port(), parsed.Database(), parsed.User(), parsed.Password(), parsed.Property("Protocol")));
        // Host, database, user and password are required parts.
        Assert.Throws<InvalidOperationException>(() => builder.Build(builder.Build(b => b.SetHost("td.test").SetDatabase("power"))));
    }

    [Fact]
    public void Executor_BindsThroughTheDriverUpToTheStandIn()
    {
        // The lower-case websocket value still selects the WebSocket transport, as the checks
        // below expect.
        using var session = Provider().Get("Host=127.0.0.1:6041;Db=power;User=root;Password=taosdata;Protocol=websocket").GetSession();

        var ex = FailsAtTheStandIn(() => session.NewExecutor("INSERT INTO d1001 VALUES ({0}, @current, {1})")
            .AddParameter(new DateTime(2024, 1, 2)).AddNullParameter().AddParameter("current", 10.3).Execute(), "WebSocket", "127.0.0.1:6041");

        // The message's second line holds the SQL text: positional {0} becomes @p0, the null
        // parameter is inlined as NULL, and the named @current stays as written.
        var sql = Assert.IsType<SQLException>(ex).Message.Split('\n')[1].TrimEnd();
        Assert.Equal("INSERT INTO d1001 VALUES (@p0, @current, NULL)", sql);
        // A command with only named values still sends them.
        var named = FailsAtTheStandIn(() => session.NewExecutor("INSERT INTO d1001 VALUES (NOW, @current, NULL)")
            .AddParameter("current", 10L).Execute(), "WebSocket", "127.0.0.1:6041");
        // Bound values are listed in the message as name -> value.
        Assert.Contains("@current -> 10", named.Message);
        // With no protocol, the native client; its default port 6030 is left for the client to apply.
        using var native = Provider().Get("Host=127.0.0.1:6030;Db=power;User=root;Password=taosdata").GetSession();
        FailsAtTheStandIn(() => native.NewExecutor("SELECT COUNT(*) FROM meters").ReadScalar<long>(), "native client", "127.0.0.1:0");
    }

    [Fact]
    public void ServerJobs_FailOnlyAtTheStandIn()
    {
        var provider = Provider();
        using var session = provider.Get("Host=127.0.0.1:6041;Db=power;User=root;Password=taosdata;Protocol=WebSocket").GetSession();
        var root = Path.Combine(Path.GetTempPath(), "evmedex-tdengine-" + Guid.NewGuid().ToString("N"));
        var backup = Path.Combine(root, "backup");
        // A backup folder with one super table script gives Restore a statement to replay.
        Directory.CreateDirectory(Path.Combine(backup, "meters"));
        File.WriteAllText(Path.Combine(backup, "meters", "meters.sql"), "CREATE STABLE IF NOT EXISTS meters (ts TIMESTAMP,current FLOAT) TAGS (location NCHAR(20));\n");
        try
        {
            FailsAtTheStandIn(() => provider.Modeler.GetDatabaseInfo(session), "WebSocket", "127.0.0.1:6041");
            FailsAtTheStandIn(() => session.Backup(new NameValueCollection { ["backpath"] = backup }), "WebSocket", "127.0.0.1:6041");
            // The new session keeps the protocol of this one.
            FailsAtTheStandIn(() => session.ChangeDatabase("other"), "WebSocket", "127.0.0.1:6041");
            // Restore logs its errors beside the backup path instead of throwing.
            session.Restore(new NameValueCollection { ["backpath"] = backup });
            // Single also asserts that exactly one log file was written to the logs folder beside
            // the backup directory.
            var log = File.ReadAllText(Directory.GetFiles(Path.Combine(root, "logs")).Single());
            Assert.Contains("CREATE STABLE IF NOT EXISTS meters", log);
            Assert.Contains("No TDengine server is reachable", log);
        }
        finally
        {
            // The recursive delete removes the backup and the logs even when an assertion has
            // failed.
            Directory.Delete(root, true);
        }
    }

    [Fact]
    public void BuildScript_WritesSuperTablesWithTagsTheirSubtablesAndPlainTables()
    {
        var modeler = Provider().Modeler;
        // Every type here resolves as nullable and not auto-increment.
        ColumnDataType Type(string description) => modeler.ResolveDataType(description, false, true).Result!;
        var schema = new DataScheme(modeler).Databases.Add("power", "power").Schemas.Add("default", "default");
        var meters = schema.TableSets.Add("meters", "meters", "meters", null!);
        meters.Columns.Add(0, "ts", "ts", "ts", Type("TIMESTAMP"), null!);
        meters.Columns.Add(1, "current", "current", "current", Type("FLOAT"), null!);
        var location = meters.Tags.Add("location", "location", Type("NCHAR(20)"));
        var group = meters.Tags.Add("group_id", "group_id", Type("INT"));
        var d1001 = meters.Subtables.Add("d1001", "d1001");
        // The apostrophe shows that string tag values are escaped with a backslash inside single
        // quotes.
        d1001.TagValues.Add(location, "it's");
        d1001.TagValues.Add(group, 2);
        schema.Tables.Add("log", "log", "log", null!).Columns.Add(0, "ts", "ts", "ts", Type("TIMESTAMP"), null!);

        var script = new StringBuilder();
        modeler.BuildScript(schema.Database, script);

        // Tags come out as group_id then location, the reverse of the order they were added, and
        // the subtable's tag values follow that order. The super table precedes its subtable, and
        // the plain table comes last.
        Assert.Equal("""
            CREATE STABLE IF NOT EXISTS `meters` (`ts` TIMESTAMP,`current` FLOAT) TAGS (`group_id` INT,`location` NCHAR(20));
            CREATE TABLE IF NOT EXISTS `d1001` USING `meters` TAGS (2,'it\'s');
            CREATE TABLE IF NOT EXISTS `log` (`ts` TIMESTAMP);

            """.ReplaceLineEndings(), script.ToString());
    }

    [Fact]
    public void ResolveDataType_ReadsTDengineTypeDescriptions()
    {
        var modeler = Provider().Modeler;

        var nchar = modeler.ResolveDataType("nchar(20)", false, true).Result;
        // The size is read from the parentheses, and the accessor maps to string.
        Assert.Equal(("nchar", 20, typeof(string)), (nchar.Name, nchar.Size, nchar.Accessor.Map));
        Assert.Equal(typeof(uint), modeler.ResolveDataType("INT UNSIGNED", false, true).Result.Accessor.Map);
        // DECIMAL cannot be resolved, so the result reports failure.
        Assert.False(modeler.ResolveDataType("DECIMAL(10,2)", false, true).IsSuccess);
    }
}
