/*
 * Loads an XML DataScheme for two related tables, builds DDL with the KingbaseES modeler and runs
 * it on the shared server, then adds a view. The schema is read back and checked for names,
 * comments, types, auto-increment, nullability, defaults, keys, the relation and the view. The
 * model read back is scripted again to check serial columns. The schema is dropped before the run
 * and again in finally.
 */
using System.Text;
using Evmedex.Data.Modelling;

namespace Evmedex.Tests.KingbaseES;

/// <summary>
/// P2: DDL from a DataScheme run on the server, and the live schema read back through the
/// provider's modeler.
/// </summary>
[Collection("PostgreSQL")]
public class KingbaseESModelerTests
{
	/// <summary>
	/// Keys and relations point at columns by index. The primary key's index 1 is id, and the
	/// relation's columns="2" references="1" links book.author_id to author.id.
	/// </summary>
	private const string Scheme = """
		<scheme provider="Kingbase">
		  <database id="evmedex" name="evmedex">
		    <schemas>
		      <schema id="kingbase_p2" name="kingbase_p2" comment="P2 schema">
		        <tables>
		          <table id="author" name="author" comment="Authors">
		            <columns>
		              <column index="1" id="id" name="id" type="integer" autoInc="true" comment="Key" />
		              <column index="2" id="name" name="name" type="varchar(40)" comment="Author's name" />
		            </columns>
		            <primaryKey name="pk_author"><columns><column index="1" /></columns></primaryKey>
		          </table>
		          <table id="book" name="book">
		            <columns>
		              <column index="1" id="id" name="id" type="bigint" autoInc="true" />
		              <column index="2" id="author_id" name="author_id" type="integer" />
		              <column index="3" id="price" name="price" type="numeric(8,2)" nullable="true" default="0" />
		            </columns>
		            <primaryKey name="pk_book"><columns><column index="1" /></columns></primaryKey>
		            <relations><relation name="fk_book_author" symbol="fk_book_author" table="author" columns="2" references="1" comment="Written by" /></relations>
		          </table>
		        </tables>
		      </schema>
		    </schemas>
		  </database>
		</scheme>
		""";

	[Fact]
	public void BuildScriptRunsOnTheServerAndGetDatabaseInfoReadsItBack()
	{
		var modeler = KingbaseESServer.Provider.Modeler;
		var scheme = DataScheme.Load(new MemoryStream(Encoding.UTF8.GetBytes(Scheme)), modeler);
		var script = new StringBuilder();
		modeler.BuildScript(scheme.Databases.Single(), script);
		using var session = KingbaseESServer.Open();
		try
		{
			// Dropping first clears a schema left by an earlier failed run, which would make the
			// CREATE statements fail.
			session.NewExecutor("DROP SCHEMA IF EXISTS kingbase_p2 CASCADE").Execute();
			session.NewExecutor(script.ToString()).Execute();
			session.NewExecutor("CREATE VIEW kingbase_p2.priced AS SELECT id FROM kingbase_p2.book WHERE price > 0").Execute();
			session.Commit();

			var database = modeler.GetDatabaseInfo(session);
			Assert.Equal("evmedex", database.Name);
			var schema = database.Schemas["kingbase_p2"];
			Assert.Equal("P2 schema", schema.Comment);
			var author = schema.Tables["author"]!;
			Assert.Equal("Authors", author.Comment);
			// Each entry reads name:type:auto-increment:nullable:comment. Neither column is marked
			// nullable in the scheme, so both read back as not nullable.
			Assert.Equal(["id:integer:True:False:Key", "name:varchar(40):False:False:Author's name"],
				author.Columns.Select(c => $"{c.Name}:{c.DataType.Name}:{c.DataType.IsAutoInc}:{c.DataType.IsNullable}:{c.Comment}"));
			var book = schema.Tables["book"]!;
			// Auto-increment columns print True in place of their nullability. price was declared
			// nullable, so it also shows True, while author_id shows False.
			Assert.Equal(["id:bigint:True", "author_id:integer:False", "price:numeric(8,2):True"],
				book.Columns.Select(c => $"{c.Name}:{c.DataType.Name}:{(c.DataType.IsAutoInc ? "True" : c.DataType.IsNullable.ToString())}"));
			// Columns are indexed from 1, so [3] is price, whose default "0" comes back as text.
			Assert.Equal("0", book.Columns[3]!.Default);
			// The script of the model read back gives a serial column no second default.
			var again = new StringBuilder();
			modeler.BuildScript(database, again);
			Assert.DoesNotContain("serial DEFAULT", again.ToString());
			Assert.Equal(("pk_book", "id"), (book.PrimaryKey!.Name, book.PrimaryKey.Members.Single().Column.Name));
			var relation = book.Relations.Single();
			Assert.Equal(("fk_book_author", "Written by", "author_id", "author.id"),
				(relation.Name, relation.Comment, relation.ReferenceFrom.Single().Name, relation.ReferenceTo.Single().Table.Name + "." + relation.ReferenceTo.Single().Name));
			var view = schema.Views["priced"]!;
			// Only a fragment of the stored view definition is checked, not its full text.
			Assert.Contains("price > ", view.Script);
			Assert.Equal(["id"], view.Columns.Select(c => c.Name));
		}
		finally
		{
			// Rolling back first ends any transaction left open by a failing statement before the
			// drop runs.
			session.Rollback();
			session.NewExecutor("DROP SCHEMA IF EXISTS kingbase_p2 CASCADE").Execute();
			session.Commit();
		}
	}
}
