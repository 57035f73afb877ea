/*
 * Checks the DB2 provider as registered through DataProviderFactory: its name and modeler,
 * connection strings built from parts and parsed back, type descriptions, DDL scripts, and SQL
 * parameter rewriting. Jobs that need a server are run through their public calls, and each one
 * must fail with SQL30081N in the innermost exception message. Each test asks a new factory for
 * the provider. One test registers CallerAlgorithm on the shared SecurityContext, so the class
 * runs in the same collection as SecurityContextTests.
 */
using System.Data;
using System.Runtime.InteropServices;
using System.Text;
using Evmedex.Data;
using Evmedex.Data.Modelling;
using Evmedex.Security;

namespace Evmedex.Tests.DB2;

/// <summary>
/// No DB2 server runs here. These tests cover what the provider does without one; the jobs that
/// need a server are driven through the public calls up to the connection, where they must fail.
/// A session needs the native client: LD_LIBRARY_PATH must name clidriver/lib of the test output.
/// </summary>
[Collection("SecurityContext")]
public class DB2ProviderTests
{
    /// <summary>
    /// Configures a new factory with UseDB2 and requires a provider under the key db2.
    /// </summary>
    private static IDbSQLSessionBuilderProvider Provider()
        => DataProviderFactory.Create(c => c.UseDB2()).GetRequiredDbProvider("db2");

    /// <summary>Nothing listens on port 1 of this machine, so every connection attempt is refused.</summary>
    private static IDbSQLSession Session()
    {
        // Loading the native library first makes a missing client fail here with the hint in the
        // message.
        Assert.True(NativeLibrary.TryLoad("libdb2.so", out _), "The DB2 native client is not found: set LD_LIBRARY_PATH to clidriver/lib of the test output (test.sh does).");
        return Provider().Get("Server=127.0.0.1:1;Database=SAMPLE;User ID=db2inst1;Password=secret").Build();
    }

    /// <summary>
    /// Requires the job to throw with SQL30081N in its base exception, and returns the outer
    /// exception so callers can check its type and message.
    /// </summary>
    private static Exception FailsAtTheConnection(Action job)
    {
        var ex = Record.Exception(job);
        Assert.NotNull(ex);
        Assert.Contains("SQL30081N", ex.GetBaseException().Message);
        return ex;
    }

    [Fact]
    public void UseDB2_RegistersTheProviderByName()
    {
        var provider = Provider();

        Assert.Equal("DB2", provider.Name);
        Assert.IsAssignableFrom<ISchemasLoader>(provider.Modeler);
    }

    [Fact]
    public void ConnectionString_IsBuiltFromPartsAndParsedBack()
    {
        SecurityContext.RegisterAlgorithm(new CallerAlgorithm());
        var builder = Provider().ConnectionStringBuilder;

        // The inner Build turns the setter chain into parts and the outer Build renders them as
        // text, which Parse then reads back.
        var text = builder.Build(builder.Build(b => b.SetHost("db2.test").SetPort(50000).SetDatabase("SAMPLE").SetUser("db2inst1").SetPassword("secret")));
        var parsed = builder.Parse(text);

        Assert.Equal("Server=db2.test:50000;Database=SAMPLE;User ID=db2inst1;Password=secret", text);
        Assert.Equal(("db2.test", 50000, "SAMPLE", "db2inst1", "secret"), (parsed.Host(), parsed.Port(), parsed.Database(), parsed.User(), parsed.Password()));
        // Without a port after the host, Port() is null.
        Assert.Null(builder.Parse("Server=db2.test;Database=SAMPLE;User ID=u;Password=p").Port());
        // User and password are required parts.
        Assert.Throws<InvalidOperationException>(() => builder.Build(builder.Build(b => b.SetHost("db2.test").SetDatabase("SAMPLE"))));
    }

    [Fact]
    public void ResolveDataType_ReadsDB2TypeDescriptions()
    {
        var modeler = Provider().Modeler;

        // The two flags are auto-increment and nullable, in that order, as the bigint case below
        // shows.
        var dec = modeler.ResolveDataType("DECIMAL(10,2)", false, true).Result;
        // The name gets a space before its arguments, so DECIMAL(10,2) becomes DECIMAL (10,2) with
        // size 10 and scale 2, mapped to decimal.
        Assert.Equal(("DECIMAL (10,2)", 10, 2, typeof(decimal)), (dec.Name, dec.Size, dec.Scale, dec.Accessor.Map));
        Assert.Equal("TIMESTAMP", modeler.ResolveDataType("TIMESTAMP", false, true).Result.Name);
        Assert.Equal("CHARACTER (8)", modeler.ResolveDataType("CHARACTER (8)", false, true).Result.Name);
        // Lower-case bigint comes back upper case with both flags kept.
        var id = modeler.ResolveDataType("bigint", true, false).Result;
        Assert.Equal(("BIGINT", true, false), (id.Name, id.IsAutoInc, id.IsNullable));
        // Spaces inside the arguments are dropped, so both spellings give the same name.
        var spaced = modeler.ResolveDataType("DECIMAL(10, 2)", false, true).Result;
        Assert.Equal(("DECIMAL (10,2)", 10, 2), (spaced.Name, spaced.Size, spaced.Scale));
    }

    [Fact]
    public void BuildScript_WritesTablesKeysAndComments()
    {
        var modeler = Provider().Modeler;
        // The model has one schema with one table: a BIGINT identity key sorted descending and a
        // nullable VARCHAR whose comment holds a quote.
        var database = new DataScheme(modeler).Databases.Add("SAMPLE", "SAMPLE");
        var table = database.Schemas.Add("APP", "APP", "the app's").Tables.Add("ORDERS", "ORDERS", "ORDERS", "orders");
        var id = table.Columns.Add(0, "ID", "ID", "ID", modeler.ResolveDataType("BIGINT", true, false).Result, null!);
        table.Columns.Add(1, "NOTE", "NOTE", "NOTE", modeler.ResolveDataType("VARCHAR(20)", false, true).Result, null!, "it's free");
        table.SetPrimaryKey("PK_ORDERS", id, Ordering.Descent);

        var script = new StringBuilder();
        modeler.BuildScript(database, script);

        // The schema comment becomes a heading and also a COMMENT ON SCHEMA, and identifiers are
        // quoted inside CREATE. The identity is written as GENERATED ALWAYS AS IDENTITY, and
        // quotes are doubled in comments. Column comments come before the table comment.
        Assert.Equal("""
            -- 创建数据库架构：the app's

            CREATE SCHEMA "APP";
            COMMENT ON SCHEMA APP IS 'the app''s';
            CREATE TABLE "APP"."ORDERS" (
            	"ID" BIGINT GENERATED ALWAYS AS IDENTITY,
            	"NOTE" VARCHAR (20) NULL,
            	CONSTRAINT PK_ORDERS PRIMARY KEY ("ID" DESC)
            );

            COMMENT ON COLUMN APP.ORDERS.NOTE IS 'it''s free';
            COMMENT ON TABLE APP.ORDERS IS 'orders';


            """.ReplaceLineEndings(), script.ToString());
    }

    [Fact]
    public void Executor_FillsPositionalAndNamedParametersThenFailsAtTheConnection()
    {
        using var session = Session();
        int? a = 5;

        // {0} to {2} are positional and @d is named; the null parameter and the array take
        // positional slots of their own.
        var ex = FailsAtTheConnection(() => session.NewExecutor("UPDATE T SET A = {0} WHERE B = {1} AND C IN ({2}) AND D = @d")
            .AddParameter(a).AddNullParameter().AddParameter(new[] { "x", "y" }).AddParameter("d", "dv").Execute());

        // The rewritten SQL is the second line of the SQLException message.
        var sql = Assert.IsType<SQLException>(ex).Message.Split('\n')[1].TrimEnd();
        // 5 becomes @p0, the null slot is written inline as NULL without using a number, x and y
        // become @p1 and @p2, and @d keeps its name.
        Assert.Equal("UPDATE T SET A = @p0 WHERE B = NULL AND C IN (@p1,@p2) AND D = @d", sql);
    }

    [Fact]
    public void ServerJobs_FailOnlyAtTheConnection()
    {
        var provider = Provider();
        using var session = Session();

        // Reading database info, bulk insert, the last row id and a database change must each get
        // as far as the connection and fail there.
        FailsAtTheConnection(() => provider.Modeler.GetDatabaseInfo(session));
        FailsAtTheConnection(() => session.InsertBulkBy("T", [new DataTable().NewRow()], 0, 1, null!, null!));
        FailsAtTheConnection(() => session.GetLastRowId("T"));
        FailsAtTheConnection(() => session.ChangeDatabase("OTHER"));
    }
}
