/*
 * Loads an XML job file through DataLoadingJobEngine and runs it against a temporary SQLite file
 * and PostgreSQL. LoadFromXML parses connections and jobs, BuildJobExecutingContext opens the
 * connections by provider name, and each job then runs through Execute or ExecuteAsync in file
 * order. The theory prepares source and destination tables, runs every job, and checks the rows
 * left behind; Dispose deletes the file and drops the PostgreSQL tables. A second test checks that
 * a bad mode fails at load time and an unknown provider fails when the context is built.
 */
using System.Xml.Linq;
using Evmedex.Data;
using Microsoft.Extensions.Logging.Abstractions;

namespace Evmedex.Tests.ETL;

/// <summary>
/// E1: a job file with a SQLite and a PostgreSQL connection and one job of each mode, run through
/// DataLoadingJobEngine. Readers select (name, id) while the destinations take (id, name), so every
/// reader-index differs from its destination position.
/// </summary>
[Collection("PostgreSQL")]
public sealed class DataLoadingJobTests : IDisposable
{
	/// <summary>
	/// xUnit creates a new instance per case, so the two theory cases never share a SQLite file.
	/// </summary>
	private readonly string _Path = Path.Combine(Path.GetTempPath(), "evmedex-etl-" + Guid.NewGuid().ToString("N") + ".db");

	/// <summary>
	/// Read on each access, and throws when the variable is unset.
	/// </summary>
	private static string Postgres => Environment.GetEnvironmentVariable("EVMEDEX_POSTGRES")
		?? throw new InvalidOperationException("EVMEDEX_POSTGRES is not set: run the tests through test.sh, which starts PostgreSQL and exports it.");

	/// <summary>
	/// One factory with SQLite and PostgreSQL registered, shared by every test in the class.
	/// </summary>
	private static readonly IDataProviderFactory Factory = DataProviderFactory.Create(c => c.UseSQLite().UsePostgres());

	private static IDbSQLSession OpenPostgres() => Factory.GetRequiredDbProvider("Postgres").Get(Postgres).Build();

	public void Dispose()
	{
		// File.Delete does nothing when the file is missing; the tables are dropped so the next
		// case starts without them.
		File.Delete(_Path);
		using var pg = OpenPostgres();
		pg.NewExecutor("DROP TABLE IF EXISTS etl_sql, etl_bulk, etl_upsert").Execute();
		pg.Commit();
	}

	/// <summary>
	/// The jobs refer to "pg" though the connection is declared as "PG", so the run passes only if
	/// connection ids match regardless of case. Seed adds id 3, wipe is disabled, copy moves ids
	/// above 1, and bulk and upsert move every row.
	/// </summary>
	private XElement JobFile() => new("data-loading", new XAttribute("name", "e1"),
		new XElement("connection-strings",
			new XElement("connection-string", new XAttribute("id", "lite"), new XAttribute("provider", "SQLite"), new XAttribute("connection-string", "Path=" + _Path)),
			new XElement("connection-string", new XAttribute("id", "PG"), new XAttribute("provider", "Postgres"), new XAttribute("connection-string", Postgres))),
		XElement.Parse("""
			<jobs>
			  <job id="seed" mode="simple">
			    <dest connection-string="lite">
			      <params><param type="INTEGER" value="3" /><param type="TEXT" value="Cy" /></params>
			      <writer>INSERT INTO etl_src (id, name) VALUES ({0}, {1})</writer>
			    </dest>
			  </job>
			  <job id="wipe" mode="simple" enabled="false">
			    <dest connection-string="lite"><writer>DELETE FROM etl_src</writer></dest>
			  </job>
			  <job id="copy" mode="SQL">
			    <src connection-string="lite">
			      <params><param type="INTEGER" value="1" /></params>
			      <reader>SELECT name, id FROM etl_src WHERE id &gt; {0}</reader>
			    </src>
			    <dest connection-string="pg">
			      <params><param type="integer" reader-index="1" notnull="true" /><param type="varchar(20)" reader-index="0" /></params>
			      <writer>INSERT INTO etl_sql (id, name) VALUES ({0}, {1})</writer>
			    </dest>
			  </job>
			  <job id="bulk" mode="bulk">
			    <src connection-string="lite"><reader>SELECT name, id FROM etl_src</reader></src>
			    <dest connection-string="pg" table="etl_bulk" pace-size="2">
			      <params><param name="id" type="integer" reader-index="1" notnull="true" /><param name="name" type="varchar(20)" reader-index="0" /></params>
			    </dest>
			  </job>
			  <job id="upsert" mode="upsert">
			    <src connection-string="lite"><reader>SELECT name, id FROM etl_src</reader></src>
			    <dest connection-string="pg" table="etl_upsert" temp-table="etl_upsert_tmp" pace-size="2">
			      <params><param name="id" type="integer" reader-index="1" notnull="true" is-key="true" /><param name="name" type="varchar(20)" reader-index="0" /></params>
			    </dest>
			  </job>
			</jobs>
			"""));

	/// <summary>
	/// Runs the same file once synchronously and once asynchronously.
	/// </summary>
	[Theory]
	[InlineData(false)]
	[InlineData(true)]
	public async Task JobFile_RunsEachMode_AndLeavesTheDisabledJobAlone(bool async)
	{
		using (var lite = Factory.GetRequiredLocalProvider("SQLite").GetBuilder(_Path).GetSession())
		{
			// The source starts with Ann (1) and Bob (2); the seed job adds Cy (3).
			lite.NewExecutor("CREATE TABLE etl_src (id INTEGER, name TEXT)").Execute();
			lite.NewExecutor("INSERT INTO etl_src (id, name) VALUES (1, 'Ann'), (2, 'Bob')").Execute();
			lite.Commit();
		}
		using (var pg = OpenPostgres())
		{
			// Upsert starts with 1 'old' and 9 'kept', so its result shows both an update and an
			// untouched row.
			pg.NewExecutor("""
				DROP TABLE IF EXISTS etl_sql, etl_bulk, etl_upsert;
				CREATE TABLE etl_sql (id integer, name varchar(20));
				CREATE TABLE etl_bulk (id integer, name varchar(20));
				CREATE TABLE etl_upsert (id integer PRIMARY KEY, name varchar(20));
				INSERT INTO etl_upsert VALUES (1, 'old'), (9, 'kept');
				""").Execute();
			pg.Commit();
		}

		var info = DataLoadingJobEngine.LoadFromXML(JobFile());
		// The disabled job is still loaded, in file order.
		Assert.Equal(["seed", "wipe", "copy", "bulk", "upsert"], info.JobInfos.Select(j => j.Id));
		using (var context = DataLoadingJobEngine.BuildJobExecutingContext(NullLoggerFactory.Instance, Factory, info.ConnectionInfos))
		{
			// Jobs run in file order, so copy, bulk and upsert see the row that seed inserted.
			foreach (var job in info.JobInfos)
			{
				if (async)
					await DataLoadingJobEngine.ExecuteAsync(context, job, CancellationToken.None);
				else
					DataLoadingJobEngine.Execute(context, job);
			}
		}

		// Three rows remain because the disabled wipe job did not run.
		using (var lite = Factory.GetRequiredLocalProvider("SQLite").GetBuilder(_Path).GetSession())
			Assert.Equal(3L, lite.NewExecutor("SELECT COUNT(*) FROM etl_src").ReadScalar<long>());
		using (var pg = OpenPostgres())
		{
			// Formats each row as "id:name" in id order so whole tables compare as arrays.
			string[] Rows(string table) => pg.NewExecutor($"SELECT id, name FROM {table} ORDER BY id").Read(r => $"{r.GetInt32(0)}:{r.GetString(1)}").ToArray();
			// Copy reads only ids above 1, so just Bob and Cy arrive, with the name and id swapped
			// back into place by reader-index.
			Assert.Equal(["2:Bob", "3:Cy"], Rows("etl_sql"));
			Assert.Equal(["1:Ann", "2:Bob", "3:Cy"], Rows("etl_bulk"));
			// Key 1 now holds Ann instead of 'old', 2 and 3 are new, and 9 stays as it was.
			Assert.Equal(["1:Ann", "2:Bob", "3:Cy", "9:kept"], Rows("etl_upsert"));
		}
	}

	[Fact]
	public void UnknownMode_AndUnknownProvider_FailBeforeAnyJobRuns()
	{
		// "clone" is not a known mode, so loading fails and the message names it.
		var badMode = XElement.Parse("""<data-loading><jobs><job id="x" mode="clone" /></jobs></data-loading>""");
		// Assert.Throws requires the exact type, so the load must throw a plain Exception.
		Assert.Contains("clone", Assert.Throws<Exception>(() => DataLoadingJobEngine.LoadFromXML(badMode)).Message);

		// Loading accepts an unknown provider name; only building the context below rejects it.
		var info = DataLoadingJobEngine.LoadFromXML(XElement.Parse("""
			<data-loading><connection-strings><connection-string id="x" provider="NoSuchDb" connection-string="" /></connection-strings><jobs /></data-loading>
			"""));
		Assert.Throws<InvalidOperationException>(() => DataLoadingJobEngine.BuildJobExecutingContext(NullLoggerFactory.Instance, Factory, info.ConnectionInfos));
	}
}
