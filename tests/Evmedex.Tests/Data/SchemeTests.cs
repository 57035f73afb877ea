/*
 * Tests the data modelling layer. BuildShop assembles one database with a sales schema and two
 * tables joined by a foreign key, resolving column types through TestModeler. The tests save that
 * scheme to XML, load it back, generate DTO source from it, and check replacement by Id and symbol
 * parsing. Xml returns the saved bytes as UTF-8 text, so two saves can be compared exactly.
 */
using System.Text;
using Evmedex.Data;
using Evmedex.Data.Modelling;

namespace Evmedex.Tests.Data;

public class SchemeTests
{
    private static DataScheme BuildShop(TestModeler modeler)
    {
        // Resolves a SQL type name through the modeler and takes its Result at once; autoInc and
        // nullable pass straight through.
        ColumnDataType Type(string name, bool autoInc = false, bool nullable = false) => modeler.ResolveDataType(name, autoInc, nullable).Result;
        var scheme = new DataScheme(modeler);
        var sales = scheme.Databases.Add("db1", "shop", comment: "main").Schemas.Add("s1", "sales", "sales schema");
        var customers = sales.Tables.Add("t1", "customers", "Customer", "people");
        // Arguments are the position, the id, the SQL name, the property name, the type, a default
        // and a comment.
        var customerId = customers.Columns.Add(0, "c1", "id", "Id", Type("int", autoInc: true), null!, "key");
        customers.Columns.Add(1, "c2", "name", "Name", Type("varchar(40)", nullable: true), "'x'");
        // This one-column key takes its ordering directly; orders below uses the member-list
        // overload with Descent, which the round trip must keep.
        customers.SetPrimaryKey("pk_customers", customerId, Ordering.Ascent, "pk");
        var orders = sales.Tables.Add("t2", "orders", "Order", null!);
        var orderId = orders.Columns.Add(0, "c3", "id", "Id", Type("int", autoInc: true), null!);
        orders.Columns.Add(1, "c4", "placed", "Placed", Type("timestamp", nullable: true), null!);
        var orderCustomer = orders.Columns.Add(2, "c5", "customer_id", "CustomerId", Type("int"), null!);
        orders.SetPrimaryKey("pk_orders", [new PrimaryKeyMember(orderId, Ordering.Descent)], null!);
        // Links orders.customer_id to customers.id.
        orders.Relations.Add("fk_customer", "Customer", [orderCustomer], [customerId], "buyer");
        return scheme;
    }

    private static string Xml(DataScheme scheme)
    {
        using var stream = new MemoryStream();
        scheme.Save(stream);
        return Encoding.UTF8.GetString(stream.ToArray());
    }

    [Fact]
    public void DataScheme_SavesLoadsAndGeneratesDTOs()
    {
        var modeler = new TestModeler();
        var xml = Xml(BuildShop(modeler));

        var loaded = DataScheme.Load(new MemoryStream(Encoding.UTF8.GetBytes(xml)), modeler);

        // Saving the loaded scheme gives identical XML, so loading loses and reorders nothing.
        Assert.Equal(xml, Xml(loaded));
        // The schema is looked up by its name and the table by its id, t2.
        var orders = loaded.Databases.Single().Schemas["sales"].Tables["t2"]!;
        Assert.Equal(("id", Ordering.Descent), (orders.PrimaryKey!.Members.Single().Column.Name, orders.PrimaryKey.Members.Single().Ordering));
        var relation = orders.Relations.Single();
        Assert.Equal(("customer_id", "customers", "id"), (relation.ReferenceFrom.Single().Name, relation.ReferenceTo.Single().Table.Name, relation.ReferenceTo.Single().Name));
        // A property without a value is left out instead of failing the save.
        orders.Properties.Add("archived", null);
        // The properties element is still written although its only property has a null value.
        Assert.Contains("<properties", Xml(loaded));
        // A comment with a quote stays one string literal in the generated source.
        orders.Columns.Add(3, "c6", "note", "Note", modeler.ResolveDataType("varchar(40)", false, true).Result, null!, "say \"hi\"");

        var dto = new StringBuilder();
        loaded.BuildDTOs("Shop", dto);
        var code = dto.ToString();
        // Table and column comments become Description attributes in the generated classes.
        Assert.Contains("[Description(\"people\"), TableDefinition(\"customers\")]", code);
        Assert.Contains("[Description(\"key\"), ColumnDefinition(Name = \"id\", SqlDataType = \"int\", PrimaryKey = true)]", code);
        // A nullable timestamp maps to DateTime?, and a non-null int maps to int.
        Assert.Contains("public DateTime? Placed { get; set; }", code);
        Assert.Contains("public int CustomerId { get; set; }", code);
        // The quotes are backslash-escaped inside the generated literal.
        Assert.Contains("[Description(\"say \\\"hi\\\"\"), ColumnDefinition(Name = \"note\"", code);

        // A table or view added again under its Id is found by its new name only.
        var database = loaded.Databases.Single();
        // Id t2 already belongs to orders, so adding purchases under it replaces that table.
        var purchases = database.Schemas["sales"].Tables.Add("t2", "purchases", "Order", null!);
        Assert.True(database.TryFind("sales", "purchases", out var found) && found == purchases);
        Assert.False(database.TryFind("sales", "orders", out _));
        database.Schemas["sales"].Views.Add("v1", "recent", "Recent", "SELECT 1", false, null!);
        // Views behave the same: v1 added twice leaves latest as the one found.
        var latest = database.Schemas["sales"].Views.Add("v1", "latest", "Latest", "SELECT 1", false, null!);
        Assert.True(database.TryFind("sales", "latest", out found) && found == latest);
    }

    [Fact]
    public void DataScheme_Load_RejectsAnUnknownTagType()
    {
        var modeler = new TestModeler();
        // Injects a tableset whose tag type, blob, is not a known type.
        var xml = Xml(BuildShop(modeler)).Replace("</tables>",
            "<tableset id=\"ts\" name=\"metrics\"><columns /><tags><tag name=\"site\" type=\"blob\" /></tags><subtables /></tableset></tables>");

        // Loading fails with InvalidDataException rather than skipping the tag.
        Assert.Throws<InvalidDataException>(() => DataScheme.Load(new MemoryStream(Encoding.UTF8.GetBytes(xml)), modeler));
    }

    [Fact]
    public void DataTableLocation_ResolvesAndRebuildsSymbols()
    {
        var modeler = new TestModeler();

        var qualified = DataTableLocation.FromSymbol(modeler, "sales.orders");
        // A schema-qualified symbol splits at the dot and rebuilds to the same text.
        Assert.Equal(("sales", "orders", "sales.orders"), (qualified.Schema, qualified.Table, qualified.ToSymbol()));
        Assert.Equal("orders", DataTableLocation.FromSymbol(modeler, "orders").ToSymbol());
        // Three dotted parts are more than a schema and a table, so this throws.
        Assert.Throws<ArgumentException>(() => DataTableLocation.FromSymbol(modeler, "a.b.c"));
    }
}
