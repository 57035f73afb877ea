using System.Collections;
using System.Text;
using Evmedex.Data;
using Evmedex.Data.Modelling;
using Evmedex.Security;
using Oracle.ManagedDataAccess.Client;

namespace Evmedex.Tests.Oracle;

/// <summary>
/// No Oracle server runs here: the jobs that need one are driven against a closed port on this
/// machine and must fail only when the driver connects.
/// </summary>
[Collection("SecurityContext")]
public class OracleProviderTests
{
    private static IDbSQLSessionBuilderProvider Provider()
    {
        SecurityContext.RegisterAlgorithm(new CallerAlgorithm());
        return DataProviderFactory.Create(c => c.UseOracle()).GetRequiredDbProvider("Oracle");
    }

    private static IDbSQLSession UnreachableSession()
    {
        var provider = Provider();
        // Nothing listens on port 1 of the loopback address, so each connect attempt fails with an
        // OracleException. SetServer supplies the service name.
        var info = provider.ConnectionStringBuilder.Build(b => b.SetHost("127.0.0.1").SetPort(1).SetServer("FREEPDB1").SetUser("evmedex").SetPassword("evmedex"));
        return provider.Get(info).Build();
    }

    [Fact]
    public void UseOracle_RegistersTheProviderUnderItsName()
    {
        var provider = Provider();

        Assert.Equal("Oracle", provider.Name);
        // The modeler refers back to the same provider instance it came from.
        Assert.Same(provider, provider.Modeler.Provider);
    }

    [Fact]
    public void ConnectionString_BuiltFromParts_ParsesBack()
    {
        var builder = Provider().ConnectionStringBuilder;
        // No port is set, so the descriptor gets 1521. Parse reads back 1521 along with the host,
        // service name, user and password.
        var text = builder.Build(builder.Build(b => b.SetHost("db1").SetServer("ORCLPDB1").SetUser("scott").SetPassword("tiger")));

        Assert.Equal("Data Source=(DESCRIPTION=(ADDRESS_LIST=(ADDRESS=(PROTOCOL=TCP)(HOST=db1)(PORT=1521)))(CONNECT_DATA=(SERVICE_NAME=ORCLPDB1)));Persist Security Info=True;User ID=scott;Password=tiger", text);
        var info = builder.Parse(text);
        Assert.Equal(("db1", 1521, "ORCLPDB1", "scott", "tiger"), (info.Host(), info.Port(), info.Server(), info.User(), info.Password()));
    }

    [Fact]
    public void ConnectionString_RejectsMissingPartsAndUnbalancedDataSource()
    {
        var builder = Provider().ConnectionStringBuilder;

        // Without SetServer the service name is missing, and Build throws
        // InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => builder.Build(builder.Build(b => b.SetHost("db1").SetUser("scott").SetPassword("tiger"))));
        // The first Data Source has more opening than closing parentheses. The next line uses the
        // host:port/service form, which Parse also rejects.
        Assert.Throws<ArgumentException>(() => builder.Parse("Data Source=(DESCRIPTION=(ADDRESS=(HOST=db1));User ID=scott"));
        Assert.Throws<ArgumentException>(() => builder.Parse("Data Source=db1:1521/orcl"));
    }

    /// <summary>
    /// The modeler upper-cases the type name, puts a space before a parenthesised size, appends
    /// NULL or NOT NULL, and maps the type to a CLR type. For example, number(12,2) not nullable
    /// becomes NUMBER (12,2) NOT NULL, mapped to decimal.
    /// </summary>
    [Theory]
    [InlineData("DATE", false, "DATE NOT NULL", typeof(DateTime))]
    [InlineData("INT", true, "INT NULL", typeof(int))]
    [InlineData("NUMBER", true, "NUMBER NULL", typeof(decimal))]
    [InlineData("number(12,2)", false, "NUMBER (12,2) NOT NULL", typeof(decimal))]
    [InlineData("VARCHAR2(20 CHAR)", true, "VARCHAR2 (20 CHAR) NULL", typeof(string))]
    [InlineData("CHAR", true, "CHAR NULL", typeof(string))]
    [InlineData("TIMESTAMP(6) WITH TIME ZONE", true, "TIMESTAMP (6) WITH TIME ZONE NULL", typeof(DateTime))]
    [InlineData("DOUBLE PRECISION", true, "DOUBLE PRECISION NULL", typeof(double))]
    [InlineData("BLOB", true, "BLOB NULL", typeof(byte[]))]
    [InlineData("INTERVAL DAY(2) TO SECOND(6)", true, "INTERVAL DAY (2) TO SECOND (6) NULL", typeof(TimeSpan))]
    public void ResolveDataType_ReadsOracleTypeDescriptions(string description, bool isNullable, string declaration, Type map)
    {
        var result = Provider().Modeler.ResolveDataType(description, false, isNullable);

        Assert.True(result.IsSuccess);
        Assert.Equal(declaration, result.Result.ToString());
        Assert.Equal(map, result.Result.Accessor.Map);
    }

    [Fact]
    public void ResolveDataType_FailsForTypesItDoesNotModel()
    {
        // XMLTYPE has no mapping, so the result reports failure rather than throwing.
        Assert.False(Provider().Modeler.ResolveDataType("XMLTYPE", false, true).IsSuccess);
    }

    [Fact]
    public void BuildScript_WritesTablesKeysCommentsAndDefaultsThenForeignKeys()
    {
        var modeler = Provider().Modeler;
        // Column types come from ResolveDataType, so the script declares them in the forms checked
        // by the theory above.
        ColumnDataType Type(string description, bool isNullable) => modeler.ResolveDataType(description, false, isNullable).Result!;
        var database = new DataScheme(modeler).Databases.Add("shop", "shop");
        var sales = database.Schemas.Add("SALES", "SALES");
        // ORDERS is added before CUSTOMERS, yet the expected script creates CUSTOMERS first.
        var orders = sales.Tables.Add("ORDERS", "ORDERS", "Order", null!);
        var orderId = orders.Columns.Add(1, "ID", "ID", "Id", Type("NUMBER(10)", false), null!);
        var customerRef = orders.Columns.Add(2, "CUSTOMER_ID", "CUSTOMER_ID", "CustomerId", Type("NUMBER(10)", false), null!);
        // The SYSDATE default is left out of CREATE TABLE and written afterwards as ALTER TABLE
        // ... MODIFY.
        orders.Columns.Add(3, "PLACED", "PLACED", "Placed", Type("DATE", false), "SYSDATE");
        orders.SetPrimaryKey("PK_ORDERS", [new PrimaryKeyMember(orderId)], null!);
        var customers = sales.Tables.Add("CUSTOMERS", "CUSTOMERS", "Customer", "Buyers");
        var customerId = customers.Columns.Add(1, "ID", "ID", "Id", Type("NUMBER(10)", false), null!);
        // The apostrophe in this comment is doubled in the COMMENT ON statement, which keeps it
        // inside the SQL literal.
        customers.Columns.Add(2, "NAME", "NAME", "Name", Type("VARCHAR2(50 CHAR)", true), null!, "Customer's name");
        customers.SetPrimaryKey("PK_CUSTOMERS", [new PrimaryKeyMember(customerId)], null!);
        // The foreign key is written last, as ALTER TABLE ADD CONSTRAINT, after both tables have
        // been created.
        orders.Relations.Add("FK_ORDERS_CUSTOMERS", "FK_ORDERS_CUSTOMERS", [customerRef], [customerId]);

        var script = new StringBuilder();
        modeler.BuildScript(database, script);

        Assert.Equal("""
            CREATE TABLE "SALES"."CUSTOMERS" (
            	"ID" NUMBER (10) NOT NULL,
            	"NAME" VARCHAR2 (50 CHAR) NULL,
            	CONSTRAINT "PK_CUSTOMERS" PRIMARY KEY ("ID")
            );
            COMMENT ON TABLE "SALES"."CUSTOMERS" IS 'Buyers';
            COMMENT ON COLUMN "SALES"."CUSTOMERS"."NAME" IS 'Customer''s name';
            CREATE TABLE "SALES"."ORDERS" (
            	"ID" NUMBER (10) NOT NULL,
            	"CUSTOMER_ID" NUMBER (10) NOT NULL,
            	"PLACED" DATE NOT NULL,
            	CONSTRAINT "PK_ORDERS" PRIMARY KEY ("ID")
            );
            ALTER TABLE "SALES"."ORDERS" MODIFY ("PLACED" DEFAULT SYSDATE);
            ALTER TABLE "SALES"."ORDERS" ADD CONSTRAINT "FK_ORDERS_CUSTOMERS" FOREIGN KEY ("CUSTOMER_ID") REFERENCES "SALES"."CUSTOMERS" ("ID");

            """, script.ToString());
    }

    [Fact]
    public void Executor_FormsOracleBindsAndFailsOnlyAtTheConnection()
    {
        using var session = UnreachableSession();

        // The named :a stays as written. The positional slots become :p0 and :p1,:p2, with one
        // bind for each list element, and the null positional is written as NULL in the text.
        var ex = Assert.Throws<SQLException>(() => session.NewExecutor("UPDATE ORACLE_T SET A = :a WHERE B = {0} AND C IN ({1}) AND D = {2}")
            .AddParameter("a", 5L).AddParameter("x").AddParameter((IEnumerable)new[] { 1, 2 }).AddNullParameter().Execute());

        // An inner OracleException places the failure in the driver, after the statement text had
        // been formed.
        Assert.IsType<OracleException>(ex.InnerException);
        Assert.Contains("UPDATE ORACLE_T SET A = :a WHERE B = :p0 AND C IN (:p1,:p2) AND D = NULL", ex.Message);
    }

    [Fact]
    public void GetDatabaseInfo_ReadsTheCatalogAndFailsOnlyAtTheConnection()
    {
        using var session = UnreachableSession();

        // GetDatabaseInfo reads NLS_DATABASE_PARAMETERS, and that name appears in the failure
        // message next to the driver error.
        var ex = Assert.Throws<SQLException>(() => session.Builder.Provider.Modeler.GetDatabaseInfo(session));

        Assert.IsType<OracleException>(ex.InnerException);
        Assert.Contains("NLS_DATABASE_PARAMETERS", ex.Message);
    }
}
