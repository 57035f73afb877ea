/*
 * Runs an XML load scheme end to end against the PostgreSQL server named by EVMEDEX_POSTGRES, with
 * both sources and the destination on that server. Settings keeps the load time points in a
 * dictionary that outlives each LoadingContext. Because the context reads and writes that
 * dictionary, a second Load sees the first one's last time point. The test seeds source tables,
 * loads, changes a source, loads again, then checks the full, incremental, two-source and unused
 * destinations. Dispose drops every table afterwards.
 */
using System.Xml.Linq;
using Evmedex.Collections;
using Evmedex.Data;
using Evmedex.ETL;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace Evmedex.Tests.ETL;

/// <summary>
/// E2: a StandaloneDataLoadScheme read from XML and run by Load on PostgreSQL, through the caller's
/// own setting provider and loading context, which keep the load records between runs.
/// </summary>
[Collection("PostgreSQL")]
public sealed class DataLoadSchemeTests : IDisposable
{
	/// <summary>
	/// The variable is read on each use, so a missing variable fails at the first connection
	/// attempt.
	/// </summary>
	private static string Postgres => Environment.GetEnvironmentVariable("EVMEDEX_POSTGRES")
		?? throw new InvalidOperationException("EVMEDEX_POSTGRES is not set: run the tests through test.sh, which starts PostgreSQL and exports it.");

	/// <summary>
	/// The four tasks are: "full", a copy with a constant origin column and comments; "incr", an
	/// incremental load keyed on updated_at that reads the table named through table-format; "two",
	/// which reads two sources into one table; and "off", which lacks using="true" and is checked
	/// never to run.
	/// </summary>
	private const string Scheme = """
		<scheme>
		  <sources><source id="1" description="orders" /><source id="2" description="returns" /></sources>
		  <tasks>
		    <task id="full" name="full copy" using="true">
		      <task-sources load-mode="fully">
		        <task-source source="1" table="etl_e2src" using="true" />
		      </task-sources>
		      <task-destination table="public.etl_e2_full" primary-key="id" comment="all orders">
		        <columns>
		          <column source="id" destination="id" type="integer" not-null="true" />
		          <column source="name" destination="name" type="varchar(20)" comment="order name" />
		          <column kind="constant" source="'s1'" destination="origin" type="varchar(10)" />
		        </columns>
		      </task-destination>
		    </task>
		    <task id="incr" name="incremental copy" using="true">
		      <task-sources load-mode="incremental" load-parameters="updated_at">
		        <task-source source="1" table="etl_e2" table-format="{0}src" using="true" />
		      </task-sources>
		      <task-destination table="public.etl_e2_incr">
		        <columns>
		          <column source="id" destination="id" type="integer" not-null="true" />
		          <column source="updated_at" destination="updated_at" type="timestamp" />
		        </columns>
		      </task-destination>
		    </task>
		    <task id="two" name="copy from two sources" using="true">
		      <task-sources load-mode="fully">
		        <task-source source="1" table="etl_e2src" using="true" />
		        <task-source source="2" table="etl_e2src2" using="true" />
		      </task-sources>
		      <task-destination table="public.etl_e2_two">
		        <columns><column source="id" destination="id" type="integer" not-null="true" /></columns>
		      </task-destination>
		    </task>
		    <task id="off" name="not in use">
		      <task-sources load-mode="fully"><task-source source="1" table="etl_e2_missing" using="true" /></task-sources>
		      <task-destination table="public.etl_e2_off"><columns><column source="id" destination="id" type="integer" /></columns></task-destination>
		    </task>
		  </tasks>
		</scheme>
		""";

	private sealed class Settings : ISettingProvider
	{
		public ILogger Logger => NullLogger.Instance;
		public IDataProviderFactory DataProviderFactory { get; } = Evmedex.Data.DataProviderFactory.Create(c => c.UsePostgres());
		/// <summary>
		/// Keyed by source id and table name. It is held here, not in the context, so it survives
		/// between Load runs.
		/// </summary>
		public Dictionary<(int, string), DateTime> TimePoints { get; } = [];
	}

	private sealed class LoadingContext(Settings settings) : DataLoadingContextBase<Settings, IDbSQLSession>(settings, 2)
	{
		protected override ConnectionSetting GetDestinationConnectionSetting() => new(ConnectionType.Postgres, Postgres);

		/// <summary>
		/// Both source ids connect to the same database, so the scheme's sources 1 and 2 differ
		/// only by id.
		/// </summary>
		protected override IEnumerable<IdentifiedConnectionSetting> GetSourceConnectionSettings() => [new(1, ConnectionType.Postgres, Postgres), new(2, ConnectionType.Postgres, Postgres)];

		/// <summary>
		/// The scheme is mapped by its name "orders", which Load below uses to look it up.
		/// </summary>
		public override IMappedCollection<IDataLoadScheme, string> LoadSchemes()
			=> new IDataLoadScheme[] { new StandaloneDataLoadScheme(7, "orders", null, XElement.Parse(Scheme)) }.MapBy(s => s.Name);

		public override DateTime? GetLastLoadTimePoint(int source, string table)
			=> _SettingProvider.TimePoints.TryGetValue((source, table), out var t) ? t : null;

		public override void WriteRecord(IDataLoadTaskLoadRecord record)
		{
			// Any failed task record fails the test with its own error message.
			Assert.True(record.IsSuccess, record.ErrorMessage);
			// Only records carrying a time point update the dictionary.
			if (record.LastTimePoint is { } t)
				_SettingProvider.TimePoints[(record.Source, record.TableName)] = t;
		}
	}

	/// <summary>
	/// A separate session for setup and checks, outside the loading context.
	/// </summary>
	private static IDbSQLSession Open() => new Settings().DataProviderFactory.GetRequiredDbProvider("Postgres").Get(Postgres).Build();

	/// <summary>
	/// Drops every table after the test so the next run starts empty. The Commit is needed, as
	/// uncommitted work is lost when the session is disposed.
	/// </summary>
	public void Dispose()
	{
		using var pg = Open();
		pg.NewExecutor("DROP TABLE IF EXISTS etl_e2src, etl_e2src2, etl_e2_full, etl_e2_incr, etl_e2_two").Execute();
		pg.Commit();
	}

	[Fact]
	public void Load_CopiesFully_AndIncrementallyFromTheLastTimePoint()
	{
		using (var pg = Open())
		{
			// Dropping first clears tables left behind by an interrupted earlier run.
			pg.NewExecutor("""
				DROP TABLE IF EXISTS etl_e2src, etl_e2src2, etl_e2_full, etl_e2_incr, etl_e2_two;
				CREATE TABLE etl_e2src (id integer, name varchar(20), updated_at timestamp);
				CREATE TABLE etl_e2src2 (id integer);
				INSERT INTO etl_e2src2 VALUES (9);
				INSERT INTO etl_e2src VALUES (1, 'a', '2024-01-01 10:00'), (2, 'b', '2024-01-02 10:00'), (3, 'c', '2024-01-03 10:00');
				""").Execute();
			// Committed so the loading context's own connections see the seeded rows.
			pg.Commit();
		}
		var settings = new Settings();
		// Each Load builds a fresh context but shares settings, so recorded time points carry over
		// to the next run.
		void Load()
		{
			using var context = new LoadingContext(settings);
			// Load finds an existing destination table by a binary search that ignores case.
			var tables = context.GetDestinationTables().ToArray();
			Assert.Equal(tables.Order(StringComparer.OrdinalIgnoreCase), tables);
			var result = context.LoadSchemes()["orders"].Load(context);
			Assert.True(result.IsSuccess, result.Exception?.Message);
		}

		Load();
		// A table format names the table read; the load point stays under the table's own name.
		Assert.Equal(new DateTime(2024, 1, 3, 10, 0, 0), settings.TimePoints[(1, "etl_e2")]);
		using (var pg = Open())
		{
			// Only name changes here, not updated_at, so the incremental copy has nothing new from
			// id 1; only the full copy shows 'A'.
			pg.NewExecutor("UPDATE etl_e2src SET name = 'A' WHERE id = 1").Execute();
			pg.NewExecutor("INSERT INTO etl_e2src VALUES (4, 'd', '2024-01-04 10:00')").Execute();
			pg.Commit();
		}
		Load();

		using (var pg = Open())
		{
			// The full copy reflects the update to id 1 and the new id 4, and origin holds the
			// constant 's1' from the scheme.
			Assert.Equal(["1:A:s1", "2:b:s1", "3:c:s1", "4:d:s1"], pg.NewExecutor("SELECT id, name, origin FROM etl_e2_full ORDER BY id").Read(r => $"{r.GetInt32(0)}:{r.GetString(1)}:{r.GetString(2)}"));
			// etl_e2_incr has no primary key, so ids would repeat if the second run had not
			// started after the recorded time point; only id 4 was added.
			Assert.Equal([1, 2, 3, 4], pg.NewExecutor("SELECT id FROM etl_e2_incr ORDER BY id").Read(r => r.GetInt32(0)));
			// A full load from two sources keeps the rows of both: only the first source clears the table.
			Assert.Equal([1, 2, 3, 4, 9], pg.NewExecutor("SELECT id FROM etl_e2_two ORDER BY id").Read(r => r.GetInt32(0)));
			// The task-destination comment attribute becomes the table comment.
			Assert.Equal("all orders", pg.NewExecutor("SELECT obj_description('etl_e2_full'::regclass)").ReadScalar<string>());
			// The "off" task is not in use, so its destination table is never created.
			Assert.False(pg.NewExecutor("SELECT to_regclass('etl_e2_off') IS NOT NULL").ReadScalar<bool>());
		}
	}
}
