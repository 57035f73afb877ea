using System.Collections.Specialized;
using System.Data;
using System.Runtime.InteropServices;
using System.Text;
using Evmedex.Data;
using Evmedex.Data.Modelling;
using Evmedex.Data.TDengine;
using Evmedex.Data.TDengine.Taos;
using Evmedex.Data.TDengine.Taos.Driver;
using Evmedex.Security;

namespace Evmedex.Tests.TDengine;

/// <summary>
/// No TDengine server or client library is here: the driver's transport is a stand-in
/// (stubs/TDengine) that fails to connect. These tests cover what runs without a server and drive
/// the jobs that need one up to that connection.
/// Runs apart from the other classes: connection strings need the password algorithm, which is
/// process-wide.
/// </summary>
[CollectionDefinition(nameof(TDengineProviderTests), DisableParallelization = true)]
public sealed class TDengineCollection { }

[Collection(nameof(TDengineProviderTests))]
public class TDengineProviderTests
{
    /// <summary>Keeps the password as its UTF-8 bytes.</summary>
    private sealed class PlainAlgorithm : ISecurityAlgorithm
    {
        public byte[] HashPassword(string userName, string password) => Encoding.UTF8.GetBytes(password);
        public byte[] EncryptPassword(string userName, string password) => Encoding.UTF8.GetBytes(password);
        public string DecryptPassword(string userName, byte[] cipherPassword) => Encoding.UTF8.GetString(cipherPassword);
    }

    private static IDbSQLSessionBuilderProvider Provider()
    {
        SecurityContext.RegisterAlgorithm(new PlainAlgorithm());
        return DataProviderFactory.Create(c => c.UseTDengine()).GetRequiredDbProvider("TDengine");
    }

    private static Exception FailsAtTheStandIn(Action job, string transport, string server)
    {
        var ex = Record.Exception(job);
        Assert.NotNull(ex);
        var message = ex.GetBaseException().Message;
        Assert.StartsWith("No TDengine server is reachable", message);
        Assert.Contains(transport, message);
        Assert.Contains(server, message);
        return ex;
    }

    [Fact]
    public void UseTDengine_RegistersTheProviderByName()
    {
        var provider = Provider();

        Assert.Equal("TDengine", provider.Name);
        Assert.Equal(DatabaseFeatures.Backup, provider.Get("Host=127.0.0.1;Db=power;User=root;Password=taosdata").Features);
    }

    [Fact]
    public void ConnectionString_IsBuiltFromPartsAndParsedBack()
    {
        var builder = Provider().ConnectionStringBuilder;

        var text = builder.Build(builder.Build(b => b.SetHost("td.test").SetPort(6041).SetDatabase("power").SetUser("root").SetPassword("taosdata").SetProperty("Protocol", "WebSocket")));
        var parsed = builder.Parse(text);

        Assert.Equal("Host=td.test:6041;Db=power;User=root;Password=taosdata;Protocol=WebSocket", text);
        Assert.Equal(("td.test", 6041, "power", "root", "taosdata", "WebSocket"),
            (parsed.Host(), parsed.Port(), parsed.Database(), parsed.User(), parsed.Password(), parsed.Property("Protocol")));
        // Host, database, user and password are required parts.
        Assert.Throws<InvalidOperationException>(() => builder.Build(builder.Build(b => b.SetHost("td.test").SetDatabase("power"))));
    }

    [Fact]
    public void Executor_BindsThroughTheDriverUpToTheStandIn()
    {
        using var session = Provider().Get("Host=127.0.0.1:6041;Db=power;User=root;Password=taosdata;Protocol=websocket").GetSession();

        var ex = FailsAtTheStandIn(() => session.NewExecutor("INSERT INTO d1001 VALUES ({0}, @current, {1})")
            .AddParameter(new DateTime(2024, 1, 2)).AddNullParameter().AddParameter("current", 10.3).Execute(), "WebSocket", "127.0.0.1:6041");

        var sql = Assert.IsType<SQLException>(ex).Message.Split('\n')[1].TrimEnd();
        Assert.Equal("INSERT INTO d1001 VALUES (@p0, @current, NULL)", sql);
        // With no protocol, the native client; its default port 6030 is left for the client to apply.
        using var native = Provider().Get("Host=127.0.0.1:6030;Db=power;User=root;Password=taosdata").GetSession();
        FailsAtTheStandIn(() => native.NewExecutor("SELECT COUNT(*) FROM meters").ReadScalar<long>(), "native client", "127.0.0.1:0");
    }

    [Fact]
    public void ServerJobs_FailOnlyAtTheStandIn()
    {
        var provider = Provider();
        using var session = provider.Get("Host=127.0.0.1:6041;Db=power;User=root;Password=taosdata;Protocol=WebSocket").GetSession();
        var root = Path.Combine(Path.GetTempPath(), "evmedex-tdengine-" + Guid.NewGuid().ToString("N"));
        var backup = Path.Combine(root, "backup");
        Directory.CreateDirectory(Path.Combine(backup, "meters"));
        File.WriteAllText(Path.Combine(backup, "meters", "meters.sql"), "CREATE STABLE IF NOT EXISTS meters (ts TIMESTAMP,current FLOAT) TAGS (location NCHAR(20));\n");
        try
        {
            FailsAtTheStandIn(() => provider.Modeler.GetDatabaseInfo(session), "WebSocket", "127.0.0.1:6041");
            FailsAtTheStandIn(() => session.Backup(new NameValueCollection { ["backpath"] = backup }), "WebSocket", "127.0.0.1:6041");
            // The new session keeps the protocol of this one.
            FailsAtTheStandIn(() => session.ChangeDatabase("other"), "WebSocket", "127.0.0.1:6041");
            // Restore logs its errors beside the backup path instead of throwing.
            session.Restore(new NameValueCollection { ["backpath"] = backup });
            var log = File.ReadAllText(Directory.GetFiles(Path.Combine(root, "logs")).Single());
            Assert.Contains("CREATE STABLE IF NOT EXISTS meters", log);
            Assert.Contains("No TDengine server is reachable", log);
        }
        finally
        {
            Directory.Delete(root, true);
        }
    }

    [Fact]
    public void ResolveCommandText_PutsPlaceholdersForNamesOutsideQuotes()
    {
        var text = ParameterItem.ResolveCommandText("SELECT * FROM t WHERE a = @a AND b = 'x\\'@b' AND `@c` = @a_1 OR d = @a", out var items);

        Assert.Equal("SELECT * FROM t WHERE a = ? AND b = 'x\\'@b' AND `@c` = ? OR d = ?", text);
        Assert.Equal([(0, "@a"), (1, "@a_1"), (2, "@a")], items!.Select(p => (p.Index, p.Name)));
        Assert.Equal("SHOW STABLES;", ParameterItem.ResolveCommandText("SHOW STABLES;", out var none));
        Assert.Null(none);
    }

    [Fact]
    public void Binders_FillTheMultiBindOfEachType()
    {
        var time = new DateTime(2024, 1, 2, 3, 4, 5, 678, DateTimeKind.Utc);
        var millis = (time - DateTime.UnixEpoch).Ticks / TimeSpan.TicksPerMillisecond;
        (object? Value, TDengineDataType Type, byte[] Bytes)[] cases =
        [
            (true, TDengineDataType.TSDB_DATA_TYPE_BOOL, [1]),
            ((sbyte)-2, TDengineDataType.TSDB_DATA_TYPE_TINYINT, [0xFE]),
            ((short)-2, TDengineDataType.TSDB_DATA_TYPE_SMALLINT, BitConverter.GetBytes((short)-2)),
            (-2, TDengineDataType.TSDB_DATA_TYPE_INT, BitConverter.GetBytes(-2)),
            (-2L, TDengineDataType.TSDB_DATA_TYPE_BIGINT, BitConverter.GetBytes(-2L)),
            (1.5f, TDengineDataType.TSDB_DATA_TYPE_FLOAT, BitConverter.GetBytes(1.5f)),
            (1.5, TDengineDataType.TSDB_DATA_TYPE_DOUBLE, BitConverter.GetBytes(1.5)),
            ((byte)200, TDengineDataType.TSDB_DATA_TYPE_UTINYINT, [200]),
            ((ushort)60000, TDengineDataType.TSDB_DATA_TYPE_USMALLINT, BitConverter.GetBytes((ushort)60000)),
            (4000000000u, TDengineDataType.TSDB_DATA_TYPE_UINT, BitConverter.GetBytes(4000000000u)),
            (ulong.MaxValue, TDengineDataType.TSDB_DATA_TYPE_UBIGINT, BitConverter.GetBytes(ulong.MaxValue)),
            (time, TDengineDataType.TSDB_DATA_TYPE_TIMESTAMP, BitConverter.GetBytes(millis)),
            ("电流 a'b", TDengineDataType.TSDB_DATA_TYPE_NCHAR, Encoding.UTF8.GetBytes("电流 a'b")),
            (new byte[] { 0, 1, 2 }, TDengineDataType.TSDB_DATA_TYPE_BINARY, [0, 1, 2]),
        ];
        var occupancies = new List<nint>();
        try
        {
            foreach (var (value, type, bytes) in cases)
            {
                var bind = TDengineType.BindParameter(value!, occupancies, true, TDenginePrecision.TSDB_TIME_PRECISION_MILLI);
                var buffer = new byte[(int)bind.buffer_length];
                Marshal.Copy(bind.buffer, buffer, 0, buffer.Length);
                Assert.Equal((type, 1, IntPtr.Zero), ((TDengineDataType)bind.buffer_type, bind.num, bind.is_null));
                Assert.Equal(bytes, buffer);
                bool variable = value is string or byte[];
                Assert.Equal(variable ? bytes.Length : 0, variable ? Marshal.ReadInt32(bind.length) : (int)bind.length);
            }

            var nullBind = TDengineType.BindParameter(null!, occupancies, true, TDenginePrecision.TSDB_TIME_PRECISION_MILLI);
            Assert.Equal((TDengineDataType.TSDB_DATA_TYPE_NULL, (byte)1), ((TDengineDataType)nullBind.buffer_type, Marshal.ReadByte(nullBind.is_null)));
            // Outside an INSERT a time is bound as text; in an INSERT in the database's precision.
            var textBind = TDengineType.BindParameter(time, occupancies, false, TDenginePrecision.TSDB_TIME_PRECISION_MILLI);
            Assert.Equal(("2024-01-02T03:04:05.678Z", TDengineDataType.TSDB_DATA_TYPE_BINARY), (Marshal.PtrToStringUTF8(textBind.buffer, (int)textBind.buffer_length), (TDengineDataType)textBind.buffer_type));
            var nanoBind = TDengineType.BindParameter(time, occupancies, true, TDenginePrecision.TSDB_TIME_PRECISION_NANO);
            Assert.Equal(millis * 1_000_000, Marshal.ReadInt64(nanoBind.buffer));
            Assert.Throws<InvalidOperationException>(() => TDengineType.BindParameter(1m, occupancies, true, TDenginePrecision.TSDB_TIME_PRECISION_MILLI));
        }
        finally
        {
            occupancies.ForEach(Marshal.FreeHGlobal);
        }
    }

    [Fact]
    public void BackupFieldTypes_WriteRowsToCsvAndRestoreThemAsSql()
    {
        var describe = new DataTable();
        describe.Columns.Add("field", typeof(string));
        describe.Columns.Add("type", typeof(string));
        describe.Columns.Add("length", typeof(int));
        describe.Rows.Add("ts", "TIMESTAMP", 8);
        describe.Rows.Add("v", "INT UNSIGNED", 4);
        describe.Rows.Add("on", "BOOL", 1);
        describe.Rows.Add("note", "NCHAR", 20);
        var fields = new List<STableFieldInfo>();
        using (var reader = describe.CreateDataReader())
            while (reader.Read())
                fields.Add(STableFieldInfo.Read(reader));
        Assert.Equal(["TIMESTAMP", "INT UNSIGNED", "BOOL", "NCHAR(20)"], fields.Select(f => f.BuildField()));

        var data = new DataTable();
        data.Columns.Add("ts", typeof(DateTime));
        data.Columns.Add("v", typeof(uint));
        data.Columns.Add("on", typeof(bool));
        data.Columns.Add("note", typeof(string));
        var ts = new DateTime(1970, 1, 1, 8, 0, 1, 500);
        data.Rows.Add(ts, 7u, true, "it's");
        data.Rows.Add(ts, DBNull.Value, DBNull.Value, DBNull.Value);
        var csv = new List<string>();
        using (var reader = data.CreateDataReader())
            while (reader.Read())
            {
                var line = new StringBuilder();
                for (int i = 0; i < fields.Count; i++)
                {
                    if (i > 0) line.Append(',');
                    fields[i].WriteBlock(line, reader, i);
                }
                csv.Add(line.ToString());
            }
        Assert.Equal(["1500,7,True,it's", "1500,,,"], csv);

        var restored = csv.Select(line =>
        {
            var sql = new StringBuilder();
            var values = line.Split(',', fields.Count);
            for (int i = 0; i < fields.Count; i++)
            {
                if (i > 0) sql.Append(',');
                fields[i].Write(sql, values[i]);
            }
            return sql.ToString();
        });
        Assert.Equal(["1500,7,True,'it\\'s'", "1500,NULL,NULL,''"], restored);
        Assert.True(fields[0].FieldType.TryParseValue("1500", out var back));
        Assert.Equal(ts, back);
        Assert.Throws<FormatException>(() => fields[1].Write(new StringBuilder(), "-1"));
    }

    [Fact]
    public void ResolveDataType_ReadsTDengineTypeDescriptions()
    {
        var modeler = Provider().Modeler;

        var nchar = modeler.ResolveDataType("nchar(20)", false, true).Result;
        Assert.Equal(("nchar", 20, typeof(string)), (nchar.Name, nchar.Size, nchar.Accessor.Map));
        Assert.Equal(typeof(uint), modeler.ResolveDataType("INT UNSIGNED", false, true).Result.Accessor.Map);
        Assert.False(modeler.ResolveDataType("DECIMAL(10,2)", false, true).IsSuccess);
    }
}
