using Evmedex.Data;

namespace Evmedex.Tests.Postgres;

public class PostgresSessionTests
{
	[Fact]
	public void SessionByNameExecutesReadsAndCommits()
	{
		using (var session = PostgresServer.Open())
		{
			session.NewExecutor("DROP TABLE IF EXISTS postgres_p1; CREATE TABLE postgres_p1 (id serial PRIMARY KEY, name varchar(20))").Execute();
			Assert.Equal(1, session.NewExecutor("INSERT INTO postgres_p1 (name) VALUES ({0})").AddParameter("a").Execute());
			session.Commit();
		}
		using (var session = PostgresServer.Open())
		{
			try
			{
				Assert.Equal(["a"], session.NewExecutor("SELECT name FROM postgres_p1 WHERE id = @id").AddParameter("id", 1).Read(r => r.GetString(0)));
			}
			finally
			{
				session.NewExecutor("DROP TABLE postgres_p1").Execute();
				session.Commit();
			}
		}
	}
}
