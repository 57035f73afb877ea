/*
 * Runs the modeler's script for an XML scheme on a shared PostgreSQL server, reads the live
 * catalogue back, and checks that it gives the same comments, types, nullability, default, key and
 * relation. It also checks that scripting the read-back model again gives a serial column no
 * second default. A second test checks that a geometry column's type, read from the server,
 * carries an accessor that turns GeoJSON text into GeoObjects. Each test commits its setup so the
 * catalogue read sees it, then rolls back and drops what it made in finally.
 */
using System.Text;
using Evmedex.Data.Modelling;
using Evmedex.GeoObjects;

namespace Evmedex.Tests.Postgres;

/// <summary>
/// P2: DDL from a DataScheme run on the server, and the live schema read back through the
/// provider's modeler; a geometry column read as a GeoObject.
/// </summary>
[Collection("PostgreSQL")]
public class PostgresModelerTests
{
	/// <summary>
	/// Two tables in one schema: auto-increment keys of integer and bigint, plus a nullable price
	/// with a default. The relation's columns and references attributes are column indexes, so book
	/// column 2 (author_id) points at author column 1 (id).
	/// </summary>
	private const string Scheme = """
		<scheme provider="Postgres">
		  <database id="evmedex" name="evmedex">
		    <schemas>
		      <schema id="postgres_p2" name="postgres_p2" comment="P2 schema">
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
		var modeler = PostgresServer.Provider.Modeler;
		var scheme = DataScheme.Load(new MemoryStream(Encoding.UTF8.GetBytes(Scheme)), modeler);
		var script = new StringBuilder();
		modeler.BuildScript(scheme.Databases.Single(), script);
		using var session = PostgresServer.Open();
		try
		{
			// Dropping with CASCADE first clears whatever an interrupted run left behind, so the
			// script's CREATE statements start from nothing.
			session.NewExecutor("DROP SCHEMA IF EXISTS postgres_p2 CASCADE").Execute();
			session.NewExecutor(script.ToString()).Execute();
			session.Commit();

			var schema = modeler.GetDatabaseInfo(session).Schemas["postgres_p2"];
			Assert.Equal("P2 schema", schema.Comment);
			var author = schema.Tables["author"]!;
			Assert.Equal("Authors", author.Comment);
			Assert.Equal(["id:integer:True:False:Key", "name:varchar(40):False:False:Author's name"],
				author.Columns.Select(c => $"{c.Name}:{c.DataType.Name}:{c.DataType.IsAutoInc}:{c.DataType.IsNullable}:{c.Comment}"));
			var book = schema.Tables["book"]!;
			// The third field is True for an auto-increment column and otherwise shows its
			// nullability: id is True as auto-increment, author_id is False, and price is True as
			// nullable.
			Assert.Equal(["id:bigint:True", "author_id:integer:False", "price:numeric(8,2):True"],
				book.Columns.Select(c => $"{c.Name}:{c.DataType.Name}:{(c.DataType.IsAutoInc ? "True" : c.DataType.IsNullable.ToString())}"));
			// The indexer takes the 1-based column position, so 3 is price, whose declared default
			// comes back as the text "0".
			Assert.Equal("0", book.Columns[3]!.Default);
			// The script of the model read back gives a serial column no second default.
			var again = new StringBuilder();
			modeler.BuildScript(schema.Database, again);
			Assert.DoesNotContain("serial DEFAULT", again.ToString());
			Assert.Equal(("pk_book", "id"), (book.PrimaryKey!.Name, book.PrimaryKey.Members.Single().Column.Name));
			var relation = book.Relations.Single();
			Assert.Equal(("fk_book_author", "Written by", "author_id", "author.id"),
				(relation.Name, relation.Comment, relation.ReferenceFrom.Single().Name, relation.ReferenceTo.Single().Table.Name + "." + relation.ReferenceTo.Single().Name));
		}
		finally
		{
			// Rolling back first lets the drop run even after a failed statement has left the
			// transaction aborted, since PostgreSQL rejects further commands in that state.
			session.Rollback();
			session.NewExecutor("DROP SCHEMA IF EXISTS postgres_p2 CASCADE").Execute();
			session.Commit();
		}
	}

	[Fact]
	public void GeometryColumnReadsAsGeoObject()
	{
		using var session = PostgresServer.Open();
		try
		{
			// Row 1 holds a two-point line and row 2 a NULL shape, so the read below covers both a
			// value and a missing one.
			session.NewExecutor("DROP TABLE IF EXISTS postgres_geo; CREATE TABLE postgres_geo (id int, shape geometry); INSERT INTO postgres_geo VALUES (1, ST_GeomFromText('LINESTRING(1 2, 3 5)')), (2, NULL)").Execute();
			session.Commit();
			// The column's type, read from the server, brings the accessor that reads its GeoJSON.
			var accessor = PostgresServer.Provider.Modeler.GetDatabaseInfo(session).Schemas["public"].Tables["postgres_geo"]!.Columns[2]!.DataType.Accessor;
			// ST_AsGeoJSON turns each shape into GeoJSON text on the server, and the accessor
			// parses column 0 of each row; ORDER BY id puts the line first and the NULL last.
			var shapes = session.NewExecutor("SELECT ST_AsGeoJSON(shape) FROM postgres_geo ORDER BY id").Read(r => accessor.Read(r, 0));
			var line = Assert.IsType<GeoLineString>(shapes.First());
			// GeoJSON positions are x then y, read as longitude then latitude, so LINESTRING(1 2,
			// 3 5) gives (1, 2) and (3, 5).
			Assert.Equal([(1d, 2d), (3d, 5d)], line.Coordinates.Select(p => (p.Longitude, p.Latitude)));
			Assert.Null(shapes.Last());
		}
		finally
		{
			session.Rollback();
			session.NewExecutor("DROP TABLE IF EXISTS postgres_geo").Execute();
			session.Commit();
		}
	}
}
