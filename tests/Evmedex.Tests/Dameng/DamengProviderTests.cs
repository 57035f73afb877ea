/*
 * Checks the Dameng provider in the same ways as the DB2 tests: registration and feature flags,
 * connection strings with optional port and timeout, type aliases and intervals, and a DDL script
 * with foreign keys. It also covers SQL rewriting, whose error message lists every parameter
 * including a blob. Jobs that need a server must fail at the connection, recognised by the
 * no-server text in the innermost exception.
 */
using System.Data;
using System.Text;
using Evmedex.Data;
using Evmedex.Data.Modelling;
using Evmedex.Security;

namespace Evmedex.Tests.Dameng;

/// <summary>
/// No Dameng server can run here and its client is the stand-in stubs/Dm, whose connections never
/// open. These tests cover what the provider does without a server; the jobs that need one are
/// driven through the public calls up to the connection, where they must fail.
/// </summary>
[Collection("SecurityContext")]
public class DamengProviderTests
{
    /// <summary>
    /// Configures a new factory with UseDameng and requires a provider under the key dameng.
    /// </summary>
    private static IDbSQLSessionBuilderProvider Provider()
        => DataProviderFactory.Create(c => c.UseDameng()).GetRequiredDbProvider("dameng");

    /// <summary>
    /// No native library is loaded before the session is built, unlike in the DB2 tests.
    /// </summary>
    private static IDbSQLSession Session()
        => Provider().Get("server=127.0.0.1;database=MAIN;user=SYSDBA;password=secret").Build();

    private static Exception FailsAtTheConnection(Action job)
    {
        var ex = Record.Exception(job);
        Assert.NotNull(ex);
        // Any exception chain is accepted as long as its innermost message holds this text.
        Assert.Contains("No Dameng server is reachable", ex.GetBaseException().Message);
        return ex;
    }

    [Fact]
    public void UseDameng_RegistersTheProviderByName()
    {
        var provider = Provider();

        Assert.Equal("Dameng", provider.Name);
        Assert.IsAssignableFrom<ISchemasLoader>(provider.Modeler);
        // A builder made from a bare server string reports exactly the Bulkcopy flag.
        Assert.Equal(DatabaseFeatures.Bulkcopy, provider.Get("server=db1").Features);
    }

    [Fact]
    public void ConnectionString_IsBuiltFromPartsAndParsedBack()
    {
        SecurityContext.RegisterAlgorithm(new CallerAlgorithm());
        var builder = Provider().ConnectionStringBuilder;

        var text = builder.Build(builder.Build(b => b.SetHost("db1").SetPort(5237).SetDatabase("MAIN").SetUser("SYSDBA").SetPassword("secret").SetTimeout(30)));
        var parsed = builder.Parse(text);

        // The port follows the host after a comma, and the timeout is written last.
        Assert.Equal("server=db1,5237;database=MAIN;user=SYSDBA;password=secret;timeout=30", text);
        Assert.Equal(("db1", 5237, "MAIN", "SYSDBA", "secret"), (parsed.Host(), parsed.Port(), parsed.Database(), parsed.User(), parsed.Password()));
        // The default port is left to the driver; port and timeout are optional parts.
        Assert.Equal("server=db1;database=MAIN;user=SYSDBA;password=secret", builder.Build(builder.Build(b => b.SetHost("db1").SetPort(5236).SetDatabase("MAIN").SetUser("SYSDBA").SetPassword("secret"))));
        // Setting 5236 gives the same text as setting no port at all, and a server part without a
        // comma parses to a null port.
        Assert.Null(builder.Parse("server=db1;database=MAIN").Port());
        // Host, database, user and password are required parts.
        Assert.Throws<InvalidOperationException>(() => builder.Build(builder.Build(b => b.SetHost("db1").SetDatabase("MAIN"))));
    }

    [Fact]
    public void ResolveDataType_ReadsDamengTypeDescriptions()
    {
        var modeler = Provider().Modeler;

        var dec = modeler.ResolveDataType("DECIMAL(10,2)", false, true).Result;
        Assert.Equal(("DECIMAL (10,2)", 10, 2, typeof(decimal)), (dec.Name, dec.Size, dec.Scale, dec.Accessor.Map));
        // Aliases are mapped, so varchar2(20) becomes VARCHAR (20) and DATETIME becomes TIMESTAMP.
        Assert.Equal("VARCHAR (20)", modeler.ResolveDataType("varchar2(20)", false, true).Result.Name);
        Assert.Equal("TIMESTAMP", modeler.ResolveDataType("DATETIME", false, true).Result.Name);
        var interval = modeler.ResolveDataType("INTERVAL DAY(2) TO SECOND(3)", false, true).Result;
        // The interval keeps both precisions in the spaced form and maps to TimeSpan.
        Assert.Equal(("INTERVAL DAY (2) TO SECOND (3)", typeof(TimeSpan)), (interval.Name, interval.Accessor.Map));
        var id = modeler.ResolveDataType("BIGINT", true, false).Result;
        Assert.Equal(("BIGINT", true, false), (id.Name, id.IsAutoInc, id.IsNullable));
        // TIME(7) gives a failed result, with IsSuccess false, instead of a type.
        Assert.False(modeler.ResolveDataType("TIME(7)", false, true).IsSuccess);
    }

    [Fact]
    public void BuildScript_WritesTablesKeysRelationsAndComments()
    {
        var modeler = Provider().Modeler;
        var database = new DataScheme(modeler).Databases.Add("MAIN", "MAIN");
        var schema = database.Schemas.Add("APP", "APP", "the app's");
        // CUSTOMERS has a null comment, so the script is expected to carry no COMMENT ON TABLE
        // line for it.
        var customers = schema.Tables.Add("CUSTOMERS", "CUSTOMERS", "CUSTOMERS", null!);
        var customerId = customers.Columns.Add(0, "ID", "ID", "ID", modeler.ResolveDataType("INTEGER", true, false).Result, null!);
        customers.SetPrimaryKey("PK_CUSTOMERS", customerId, Ordering.Ascent);
        var orders = schema.Tables.Add("ORDERS", "ORDERS", "ORDERS", "orders");
        var id = orders.Columns.Add(0, "ID", "ID", "ID", modeler.ResolveDataType("BIGINT", true, false).Result, null!);
        var note = orders.Columns.Add(1, "NOTE", "NOTE", "NOTE", modeler.ResolveDataType("VARCHAR(20)", false, true).Result, null!, "it's free");
        var buyer = orders.Columns.Add(2, "BUYER", "BUYER", "BUYER", modeler.ResolveDataType("INTEGER", false, false).Result, null!);
        var payer = orders.Columns.Add(3, "PAYER", "PAYER", "PAYER", modeler.ResolveDataType("INTEGER", false, false).Result, null!);
        orders.SetPrimaryKey("PK_ORDERS", id, Ordering.Descent);
        // Both foreign keys refer to the same customer key, and both must appear in the script.
        orders.Relations.Add("FK_BUYER", "FK_BUYER", [buyer], [customerId]);
        orders.Relations.Add("FK_PAYER", "FK_PAYER", [payer], [customerId]);

        var script = new StringBuilder();
        modeler.BuildScript(database, script);

        // Unlike the DB2 script, identifiers are unquoted, the identity is written as IDENTITY,
        // the schema comment gives only the heading, and keys are unnamed. Foreign keys sit inside
        // CREATE TABLE, the table comment comes before the column comments, and NOT NULL marks the
        // non-nullable plain columns.
        Assert.Equal("""
            -- 创建数据库架构：the app's

            CREATE SCHEMA APP;
            CREATE TABLE APP.CUSTOMERS (
            	ID INTEGER IDENTITY,
            	PRIMARY KEY (ID)
            );

            CREATE TABLE APP.ORDERS (
            	ID BIGINT IDENTITY,
            	NOTE VARCHAR (20) NULL,
            	BUYER INTEGER NOT NULL,
            	PAYER INTEGER NOT NULL,
            	PRIMARY KEY (ID DESC),
            	FOREIGN KEY (BUYER) REFERENCES APP.CUSTOMERS (ID),
            	FOREIGN KEY (PAYER) REFERENCES APP.CUSTOMERS (ID)
            );
            COMMENT ON TABLE APP.ORDERS IS 'orders';
            COMMENT ON COLUMN APP.ORDERS.NOTE IS 'it''s free';


            """.ReplaceLineEndings(), script.ToString());
    }

    [Fact]
    public void Executor_FillsPositionalAndNamedParametersThenFailsAtTheConnection()
    {
        using var session = Session();
        int? a = 5;

        // The blob fills {3}, after the named @d, and gets @p3, because positional numbering
        // counts only positional values.
        var ex = FailsAtTheConnection(() => session.NewExecutor("UPDATE T SET A = {0} WHERE B = {1} AND C IN ({2}) AND D = @d AND E = {3}")
            .AddParameter(a).AddNullParameter().AddParameter(new[] { "x", "y" }).AddParameter("d", "dv").AddBlobParameter([1, 2, 3, 4], 1, 2).Execute());

        var lines = Assert.IsType<SQLException>(ex).Message.Split('\n');
        Assert.Equal("UPDATE T SET A = @p0 WHERE B = NULL AND C IN (@p1,@p2) AND D = @d AND E = @p3", lines[1].TrimEnd());
        // After a Parameters: line, each parameter is listed tab-indented in the order added. The
        // NULL slot has no entry, and the blob shows only its type name.
        Assert.Equal(["Parameters:", "\t@p0 -> 5", "\t@p1 -> x", "\t@p2 -> y", "\t@d -> dv", "\t@p3 -> System.Byte[]"], lines[2..].Select(l => l.TrimEnd()));
    }

    [Fact]
    public void ServerJobs_FailOnlyAtTheConnection()
    {
        var provider = Provider();
        using var session = Session();

        // Even a scalar read of SELECT 1 must fail at the connection.
        FailsAtTheConnection(() => session.NewExecutor("SELECT 1").ReadScalar<int>());
        FailsAtTheConnection(() => provider.Modeler.GetDatabaseInfo(session));
        FailsAtTheConnection(() => session.InsertBulkBy("T", [new DataTable().NewRow()], 0, 1, null!, null!));
        FailsAtTheConnection(() => session.GetLastRowId("T"));
    }
}
