namespace Evmedex.Tests.KingbaseES;

/// <summary>
/// P3: the last row id, drawn from the sequence the table owns.
/// </summary>
[Collection("PostgreSQL")]
public class KingbaseESFeatureTests
{
	[Fact]
	public void GetLastRowIdReadsTheSequenceTheTableOwns()
	{
		KingbaseESServer.Run("DROP SCHEMA IF EXISTS kingbase_p3 CASCADE; CREATE SCHEMA kingbase_p3; CREATE TABLE kingbase_p3.ids (id serial PRIMARY KEY, name text); CREATE TABLE kingbase_p3.plain (name text)");
		try
		{
			using var session = KingbaseESServer.Open();
			session.NewExecutor("INSERT INTO kingbase_p3.ids (name) VALUES ('a'), ('b')").Execute();
			Assert.Equal(2L, session.GetLastRowId("kingbase_p3.ids"));
			// A table without a sequence, or none at all, has no row id.
			Assert.Null(session.GetLastRowId("kingbase_p3.plain"));
			Assert.Null(session.GetLastRowId("kingbase_p3.none"));
		}
		finally
		{
			KingbaseESServer.Run("DROP SCHEMA IF EXISTS kingbase_p3 CASCADE");
		}
	}
}
