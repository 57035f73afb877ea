/*
 * Round-trips a DuckDB schema through the modeler. A live schema with a composite primary key and
 * single- and multi-column foreign keys is read into a DatabaseDefinition and written out as a DDL
 * script. The script is run in a new session, and the schema read back is checked for column
 * order, key order, nullability, DECIMAL precision and relations. A usage table set is then read,
 * whose subtables take their tag values from columns of a query.
 */
using System.Text;
using Evmedex.Data;
using Evmedex.Data.Modelling;

namespace Evmedex.Tests.DuckDB;

public sealed class DuckDBModelerTests
{
    [Fact]
    public void BuildScript_FromLiveSchema_RecreatesTablesKeysAndRelations()
    {
        var provider = DuckDBSessionTests.Provider;
        var builder = provider.GetBuilder(null!);
        DatabaseDefinition model;
        // The model is read while the source session is open. The script is then run in a separate
        // session, so whatever the later reads find there was created by that script.
        using (var source = builder.GetSession())
        {
            source.NewExecutor("""
                CREATE TABLE area (code VARCHAR PRIMARY KEY, title VARCHAR);
                CREATE TABLE customer (id INTEGER NOT NULL, area_code VARCHAR NOT NULL REFERENCES area (code), amount DECIMAL(18,2), seen TIMESTAMP,
                    PRIMARY KEY (area_code, id));
                CREATE TABLE visit (visited TIMESTAMP, customer_id INTEGER, area VARCHAR, FOREIGN KEY (area, customer_id) REFERENCES customer (area_code, id));
                """).Execute();
            model = provider.Modeler.GetDatabaseInfo(source);
        }
        var script = new StringBuilder();
        provider.Modeler.BuildScript(model, script);

        using var target = builder.GetSession();
        target.NewExecutor(script.ToString()).Execute();
        var customer = provider.Modeler.GetDatabaseInfo(target).Schemas["main"].Tables.Single(t => t.Name == "customer");

        // Columns are sorted by Index, so this checks that declaration order survived the script.
        Assert.Equal(["id", "area_code", "amount", "seen"], customer.Columns.OrderBy(c => c.Index).Select(c => c.Name));
        // The key keeps its declared order, area_code before id, which differs from the column
        // order.
        Assert.Equal(["area_code", "id"], customer.PrimaryKey!.Members.Select(m => m.Column.Name));
        Assert.False(customer.Columns.Single(c => c.Name == "id").DataType.IsNullable);
        Assert.Equal("DECIMAL(18,2)", customer.Columns.Single(c => c.Name == "amount").DataType.Name);
        var relation = Assert.Single(customer.Relations);
        Assert.Equal("area_code", Assert.Single(relation.ReferenceFrom).Name);
        Assert.Equal("code", Assert.Single(relation.ReferenceTo).Name);
        Assert.Equal("area", relation.ReferenceTo[0].Table.Name);
        // visit's composite foreign key pairs columns by position: area goes to area_code and
        // customer_id goes to id.
        var visit = Assert.Single(provider.Modeler.GetDatabaseInfo(target).Schemas["main"].Tables.Single(t => t.Name == "visit").Relations);
        Assert.Equal(["area", "customer_id"], visit.ReferenceFrom.Select(c => c.Name));
        Assert.Equal(["area_code", "id"], visit.ReferenceTo.Select(c => c.Name));

        // A usage table set gives each subtable the values of its tag columns, whatever their names' order.
        target.NewExecutor("CREATE TABLE m_a (v INTEGER); CREATE TABLE usage (name VARCHAR, zeta VARCHAR, alpha INTEGER); INSERT INTO usage VALUES ('m_a', 'z1', 7);").Execute();
        // The query yields name first, then zeta and alpha. The tag columns are given by the
        // positions 1 and 2 of the value they read, and Order on the result keeps the assert
        // independent of tag order.
        var set = provider.Modeler.GetDatabaseInfo(target, b => b.AddUsageTableSet("ms", "metrics", "Metrics", null!, "SELECT name, zeta, alpha FROM usage", r => r
            .AddTagColumn(1, "zeta", provider.Modeler.ResolveDataType("VARCHAR", false, true).Result, null!)
            .AddTagColumn(2, "alpha", provider.Modeler.ResolveDataType("INTEGER", false, true).Result, null!), 0)).Schemas["main"].TableSets.Single();
        Assert.Equal(["alpha=7", "zeta=z1"], set.Subtables.Single().TagValues.Select(v => $"{v.Tag.Name}={v.Value}").Order());
    }
}
