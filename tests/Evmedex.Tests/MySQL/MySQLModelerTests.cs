/*
 * Builds MySQL DDL from an XML scheme, checks two column clauses of the script, and runs it. The
 * database is then read back under the schema name "default", checking comments with apostrophes,
 * column order, types and sizes, auto-increment, the primary key, the relation and a view. A
 * same-named table in another database is created so the read can be checked to stay within the
 * current database. The view, the extra database and both tables are dropped in finally.
 */
using System.Text;
using Evmedex.Data;
using Evmedex.Data.Modelling;

namespace Evmedex.Tests.MySQL;

public class MySQLModelerTests
{
    /// <summary>
    /// The apostrophes in the comments test quoting in the script and on read-back. child's
    /// auto-increment key is its third column, so the key is not the first column.
    /// </summary>
    private const string Scheme = """
        <scheme>
          <database id="evmedex" name="evmedex">
            <schemas>
              <schema id="default" name="default">
                <tables>
                  <table id="parent" name="mysql_p2_parent" comment="the parent's table">
                    <columns>
                      <column index="1" id="id" name="id" type="int" autoInc="true" />
                      <column index="2" id="name" name="name" type="varchar(40)" nullable="true" comment="it's a name" />
                    </columns>
                    <primaryKey name="PK_parent"><columns><column index="1" /></columns></primaryKey>
                  </table>
                  <table id="child" name="mysql_p2_child">
                    <columns>
                      <column index="1" id="code" name="code" type="varchar(10)" />
                      <column index="2" id="parent_id" name="parent_id" type="int" />
                      <column index="3" id="id" name="id" type="bigint" autoInc="true" />
                      <column index="4" id="amount" name="amount" type="decimal(10,2)" nullable="true" />
                    </columns>
                    <primaryKey name="PK_child"><columns><column index="3" /></columns></primaryKey>
                    <relations>
                      <relation name="mysql_p2_fk" symbol="mysql_p2_fk" table="mysql_p2_parent" columns="2" references="1" comment="placed by" />
                    </relations>
                  </table>
                </tables>
              </schema>
            </schemas>
          </database>
        </scheme>
        """;

    [Fact]
    public void BuildScript_RunsOnTheServer_AndGetDatabaseInfoReadsItBack()
    {
        var modeler = MySQLServer.Provider.Modeler;
        var scheme = DataScheme.Load(new MemoryStream(Encoding.UTF8.GetBytes(Scheme)), modeler);
        var script = new StringBuilder();
        modeler.BuildScript(scheme.Databases.Single(), script);
        // Each column clause is written once; the relation's comment is left out.
        Assert.Contains("\t`id` int NOT NULL AUTO_INCREMENT,", script.ToString());
        // code is not marked nullable in the scheme, so its clause gets NOT NULL.
        Assert.Contains("\t`code` varchar(10) NOT NULL,", script.ToString());

        using var session = MySQLServer.Open();
        // Clears tables a previous run may have left.
        session.NewExecutor("DROP TABLE IF EXISTS mysql_p2_child, mysql_p2_parent").Execute();
        try
        {
            session.NewExecutor(script.ToString()).Execute();
            // A table of the same name in another database adds no columns.
            session.NewExecutor("CREATE DATABASE IF NOT EXISTS mysql_p2_other; CREATE TABLE IF NOT EXISTS mysql_p2_other.mysql_p2_parent (a int, b int, c int)").Execute();
            // A view over parent, used to check the view's script and columns on read-back.
            session.NewExecutor("CREATE VIEW mysql_p2_view AS SELECT id, name FROM mysql_p2_parent").Execute();

            var database = modeler.GetDatabaseInfo(session);
            Assert.Equal("evmedex", database.Name);
            var tables = database.Schemas["default"].Tables;
            var parent = tables.Single(t => t.Name == "mysql_p2_parent");
            Assert.Equal("the parent's table", parent.Comment);
            Assert.Equal("it's a name", parent.Columns.Single(c => c.Name == "name").Comment);
            // parent has exactly its own two columns, none of the three from the table in
            // mysql_p2_other.
            Assert.Equal(["id", "name"], parent.Columns.OrderBy(c => c.Index).Select(c => c.Name));

            var child = tables.Single(t => t.Name == "mysql_p2_child");
            // Each entry is name:type:size:nullable. The server reports 10 for int, 20 for bigint,
            // 10 for varchar(10) and the precision 10 for decimal(10,2); only amount was declared
            // nullable.
            Assert.Equal(["code:varchar:10:False", "parent_id:int:10:False", "id:bigint:20:False", "amount:decimal:10:True"],
                child.Columns.OrderBy(c => c.Index).Select(c => $"{c.Name}:{c.DataType.Name}:{c.DataType.Size}:{c.DataType.IsNullable}"));
            Assert.True(child.Columns.Single(c => c.Name == "id").DataType.IsAutoInc);
            Assert.Equal(["id"], child.PrimaryKey!.Members.Select(m => m.Column.Name));
            var relation = child.Relations.Single();
            Assert.Equal(["parent_id"], relation.ReferenceFrom.Select(c => c.Name));
            // The referenced column is reported with the parent table's name.
            Assert.Equal(["mysql_p2_parent.id"], relation.ReferenceTo.Select(c => $"{c.Table.Name}.{c.Name}"));

            var view = database.Schemas["default"].Views.Single(v => v.Name == "mysql_p2_view");
            // The stored view text quotes the table name in backticks.
            Assert.Contains("`mysql_p2_parent`", view.Script);
            Assert.Equal(["id", "name"], view.Columns.OrderBy(c => c.Index).Select(c => c.Name));
        }
        finally
        {
            session.NewExecutor("DROP VIEW IF EXISTS mysql_p2_view").Execute();
            session.NewExecutor("DROP DATABASE IF EXISTS mysql_p2_other").Execute();
            session.NewExecutor("DROP TABLE IF EXISTS mysql_p2_child, mysql_p2_parent").Execute();
        }
    }
}
