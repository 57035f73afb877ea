/*
 * Exercises the SQL Server data provider without a live server. It builds and parses connection
 * strings, resolves type descriptions, writes a creation script, and pushes session jobs at an
 * address where nothing listens. One static provider serves every test. UnreachableSession gives
 * each job a session aimed at port 1 with a two-second timeout. FailsAtConnection checks that the
 * error is a SqlException or wraps one, which shows every step before the connection attempt has
 * run. Some tests then read the SQL text carried in that exception's message.
 */
using System.Collections.Specialized;
using System.Data;
using System.Text;
using System.Xml.Linq;
using Evmedex.Data;
using Evmedex.Data.Modelling;
using Evmedex.Data.SqlServer;
using Evmedex.Security;
using Microsoft.Data.SqlClient;

namespace Evmedex.Tests.SqlServer;

// Connection info keeps passwords through the caller's registered algorithm, a global that a core
// test unsets for a moment: this class runs apart from the others.
// No SQL Server runs here: what needs one is driven up to the connection, which must be the only
// thing that fails (127.0.0.1, port 1, where nothing listens).
[Collection("SecurityContext")]
public class SqlServerProviderTests
{
    /// <summary>
    /// Mapped entity for the merger test: Id is the key, Name is stored as column title, Stamp is
    /// flagged as a timestamp, and NotAColumn carries no attribute, so it is absent from the
    /// generated INSERT and temporary table.
    /// </summary>
    [TableDefinition("sqlserver_item")]
    public sealed class Item
    {
        [ColumnDefinition(PrimaryKey = true)]
        public int Id { get; set; }

        [ColumnDefinition(Name = "title", Nullable = true)]
        public string? Name { get; set; }

        [ColumnDefinition(TimeStamp = true)]
        public DateTime Stamp { get; set; }

        [ColumnDefinition]
        public long? Amount { get; set; }

        public string? NotAColumn { get; set; }
    }

    /// <summary>
    /// Built once for the class; GetRequiredDbProvider looks the provider up by the name
    /// "SqlServer".
    /// </summary>
    private static readonly IDbSQLSessionBuilderProvider Provider =
        DataProviderFactory.Create(c => c.UseSqlServer()).GetRequiredDbProvider("SqlServer");

    /// <summary>
    /// Nothing listens on port 1 of loopback, and Timeout=2 bounds the wait, so each job fails
    /// quickly while connecting.
    /// </summary>
    private static IDbSQLSession UnreachableSession() =>
        Provider.Get("Data Source=127.0.0.1,1;Initial Catalog=evmedex;User ID=sa;Password=pw;Timeout=2").Build();

    // The failure must come from the client's connection attempt, not from anything before it.
    private static Exception FailsAtConnection(Action action)
    {
        // Record.Exception returns null when the action succeeds, which NotNull then rejects.
        var ex = Record.Exception(action);
        Assert.NotNull(ex);
        // The client exception is accepted either directly or one level down; the full exception
        // text becomes the assertion message.
        Assert.True(ex is SqlException || ex.InnerException is SqlException, ex.ToString());
        return ex;
    }

    [Fact]
    public void ConnectionString_BuiltFromParts_ParsesBack()
    {
        // Passwords are kept through the registered algorithm, so it has to be in place before any
        // connection info is built.
        SecurityContext.RegisterAlgorithm(new CallerAlgorithm());
        var csb = Provider.ConnectionStringBuilder;
        // The inner Build gathers the parts into connection info and the outer Build renders it as
        // text; Persist Security Info=true appears without being set.
        var cs = csb.Build(csb.Build(b => b.SetHost("db.local").SetPort(14330).SetDatabase("shop")
            .SetUser("sa").SetPassword("s3cret").SetTimeout(5)));
        Assert.Equal("Data Source=db.local,14330;Initial Catalog=shop;Persist Security Info=true;User ID=sa;Password=s3cret;Timeout=5", cs);

        // Parsing must give back every part, with the port read from the number after the comma in
        // Data Source.
        var info = csb.Parse(cs);
        Assert.Equal(("db.local", 14330, "shop", "sa", "s3cret", 5),
            (info.Host(), info.Port(), info.Database(), info.User(), info.Password(), info.Timeout()));

        // Port and timeout are optional, and the default port is left out.
        Assert.Equal("Data Source=db.local;Initial Catalog=shop;Persist Security Info=true;User ID=sa;Password=s3cret",
            csb.Build(csb.Build(b => b.SetHost("db.local").SetPort(1433).SetDatabase("shop").SetUser("sa").SetPassword("s3cret"))));
        // Port and timeout are optional, so this failure comes from the missing database.
        Assert.Throws<InvalidOperationException>(() => csb.Build(csb.Build(b => b.SetHost("db.local").SetUser("sa").SetPassword("s3cret"))));
    }

    [Fact]
    public void BuildScript_WritesTablesKeysDefaultsCommentsThenForeignKeys()
    {
        var modeler = Provider.Modeler;
        var scheme = new DataScheme(modeler);
        var sales = scheme.Databases.Add("1", "shop").Schemas.Add("1", "sales");
        var customer = sales.Tables.Add("1", "customer", "customer", "Customers");
        var id = customer.Columns.Add(0, "1", "id", "id", modeler.ResolveDataType("INT", true, false).Result!, "");
        customer.Columns.Add(1, "2", "name", "name", modeler.ResolveDataType("NVARCHAR(50)", false, false).Result!, "(N'')", "Full name");
        // Descent ordering becomes DESC in the key constraint; the INT column resolved as
        // auto-increment is written as INT IDENTITY with no NOT NULL.
        customer.SetPrimaryKey("PK_customer", [new PrimaryKeyMember(id, Ordering.Descent)], null!);
        var order = sales.Tables.Add("2", "order", "order", "");
        var orderId = order.Columns.Add(0, "1", "id", "id", modeler.ResolveDataType("BIGINT", false, false).Result!, "");
        var customerId = order.Columns.Add(1, "2", "customer_id", "customer_id", modeler.ResolveDataType("INT", false, true).Result!, "");
        order.SetPrimaryKey("PK_order", orderId);
        // Links order.customer_id to customer.id; the matching ALTER TABLE is expected after the
        // CREATE TABLE blocks.
        order.Relations.Add("customer", "FK_order_customer", [customerId], [id]);

        var sb = new StringBuilder();
        modeler.BuildScript(scheme.Databases.Single(), sb);
        // Line endings are normalized so the expected fragments can use \n.
        var script = sb.ToString().Replace("\r\n", "\n");

        Assert.Contains("USE [shop]\nGO\n", script);
        Assert.Contains("EXEC sys.sp_executesql N'CREATE SCHEMA [sales]'", script);
        // The size is written after a space, as in NVARCHAR (50), and the default (N'') is
        // appended as given.
        Assert.Contains("CREATE TABLE [sales].[customer] (\n\t[id] INT IDENTITY,\n\t[name] NVARCHAR (50) NOT NULL DEFAULT (N''),\n\tCONSTRAINT PK_customer PRIMARY KEY ([id] DESC)\n)\nGO\n", script);
        Assert.Contains("CREATE TABLE [sales].[order] (\n\t[id] BIGINT NOT NULL,\n\t[customer_id] INT NULL,\n\tCONSTRAINT PK_order PRIMARY KEY ([id])\n)\nGO\n", script);
        // Column and table descriptions become extended-property calls addressed by schema, table
        // and, for a column, column level.
        Assert.Contains("@value=N'Full name' , @level0type=N'SCHEMA',@level0name=N'sales', @level1type=N'TABLE',@level1name=N'customer', @level2type=N'COLUMN',@level2name=N'name'", script);
        Assert.Contains("@value=N'Customers' , @level0type=N'SCHEMA',@level0name=N'sales', @level1type=N'TABLE',@level1name=N'customer'\nGO", script);
        var fk = script.IndexOf("ALTER TABLE [sales].[order] WITH CHECK ADD CONSTRAINT [FK_order_customer] FOREIGN KEY ([customer_id]) REFERENCES [sales].[customer] ([id])\nGO\nALTER TABLE [sales].[order] CHECK CONSTRAINT [FK_order_customer]");
        // The foreign key must come after the creation of the table it alters.
        Assert.True(fk > script.IndexOf("CREATE TABLE [sales].[order]"), script);
    }

    [Fact]
    public void ResolveDataType_MapsSqlServerTypeDescriptions()
    {
        var modeler = Provider.Modeler;
        var nvarchar = modeler.ResolveDataType("nvarchar(max)", false, true);
        Assert.True(nvarchar.IsSuccess);
        // MAX is reported as size -1; nullability comes from the third argument.
        Assert.Equal(("NVARCHAR (MAX)", -1, true), (nvarchar.Result!.Name, nvarchar.Result.Size, nvarchar.Result.IsNullable));
        var dec = modeler.ResolveDataType("DECIMAL(18,2)", false, false).Result!;
        // Precision lands in Size and scale in Scale: 18 and 2 here.
        Assert.Equal(("DECIMAL (18,2)", 18, 2, DataAccessor.Decimal), (dec.Name, dec.Size, dec.Scale, dec.Accessor));
        // The second argument marks the type as auto-increment.
        Assert.True(modeler.ResolveDataType("bigint", true, false).Result!.IsAutoInc);
        // An unsupported type gives an unsuccessful result instead of throwing.
        Assert.False(modeler.ResolveDataType("GEOGRAPHY", false, true).IsSuccess);

        // xml columns read and parse as XElement; empty text is a null value.
        var xml = modeler.ResolveDataType("XML", false, true).Result!;
        Assert.True(xml.TryParseValue("<a>1</a>", out var element));
        Assert.Equal("1", Assert.IsType<XElement>(element).Value);
        // Empty text still counts as a successful parse.
        Assert.True(xml.TryParseValue("", out var none));
        Assert.Null(none);
    }

    [Fact]
    public void DataMerger_BuildsInsertAndTempTableFromTheAttributes()
    {
        Item[] items = [new() { Id = 1, Name = "one", Stamp = new DateTime(2024, 5, 1), Amount = null }];
        using var session = UnreachableSession();

        // Fewer than ten rows are inserted one by one into the [TableDefinition] table.
        var copy = FailsAtConnection(() => session.CopyFrom(items)).Message.Replace("\r\n", "\n");
        // A null Amount is written as the NULL literal instead of a parameter, so only @p0 to @p2
        // are bound.
        Assert.Contains("INSERT INTO [sqlserver_item] ([Id],[title],[Stamp],[Amount])\nVALUES (@p0,@p1,@p2,NULL)", copy);

        // A merge first loads a temporary table of the same columns.
        var merge = FailsAtConnection(() => session.Merge(items, "sqlserver_target")).Message.Replace("\r\n", "\n");
        // Only the #Temp_ prefix of the temporary name is fixed. The string column gets
        // NVARCHAR(100), nullable value types and the nullable attribute give NULL, and the key
        // becomes the PRIMARY KEY.
        Assert.Matches(@"CREATE TABLE \[#Temp_\w+\] \(\n\[Id\] INT NOT NULL,\n\[title\] NVARCHAR\(100\) NULL,\n\[Stamp\] DATETIME NOT NULL,\n\[Amount\] BIGINT NULL,\nPRIMARY KEY \(Id\)\)", merge);
    }

    [Fact]
    public void ServerJobs_ReachTheConnection()
    {
        using var session = UnreachableSession();
        // Each job must get past parameter binding and command setup before the connection fails.
        FailsAtConnection(() => session.NewExecutor("SELECT {0}").AddParameter("x").ReadScalar<string>());
        FailsAtConnection(() => session.NewExecutor("UPDATE t SET a = @a").AddParameter("a", "v").Execute());
        var table = new DataTable("sqlserver_bulk");
        table.Columns.Add("a", typeof(int));
        table.Rows.Add(1);
        FailsAtConnection(() => session.InsertBulkBy("sqlserver_bulk", [.. table.Rows.Cast<DataRow>()], 0, 1, null!, null!));
        FailsAtConnection(() => session.GetLastRowId("sqlserver_bulk"));
        FailsAtConnection(() => session.ChangeDatabase("master"));
        FailsAtConnection(() => Provider.Modeler.GetDatabaseInfo(session));
        // A fresh file name under the temp folder on every run.
        var backup = Path.Combine(Path.GetTempPath(), $"sqlserver-{Guid.NewGuid():N}.bak");
        FailsAtConnection(() => session.Backup(new NameValueCollection { ["FullPath"] = backup }));
    }
}
