/*
 * Exercises the library's typed reads on in-memory data, with no database involved. It covers
 * IDataReader extension methods over a DataTable reader, VirtualData pushing rows into an
 * IRowReader, DataAccessor parsing text by symbol and by value, and tuple accessors whose
 * generated key types are compared through reflection. The field-info registry is taken from
 * TestProvider.
 */
using System.Data;
using Evmedex.Data;

namespace Evmedex.Tests.Data;

public class ValueTests
{
    /// <summary>
    /// Blue has the value 2, so the color cell 2 reads back as Blue.
    /// </summary>
    private enum Color { Red, Green, Blue }

    /// <summary>
    /// Formats each row as "int|string|ints joined by commas"; a null array becomes empty through
    /// ?? [], so an all-null row gives "||". Count starts at -1 so that a call to OnEnd shows up.
    /// </summary>
    private sealed class RowCollector : IRowReader
    {
        public List<string> Rows { get; } = [];
        public int Count { get; private set; } = -1;
        public void OnStart() { }
        public void OnRow(IRow row) => Rows.Add($"{row.AsNullableInt32(0)}|{row.AsNullableString(1)}|{string.Join(",", row.AsArray(2, int.Parse, ',') ?? [])}");
        public void OnEnd(int rows) => Count = rows;
    }

    [Fact]
    public void TypedReads_FromADataReader()
    {
        var table = new DataTable();
        table.Columns.Add("n", typeof(int));
        table.Columns.Add("color", typeof(int));
        table.Columns.Add("arr", typeof(int[]));
        table.Columns.Add("json", typeof(string));
        // The json cell holds an array of objects, each with a member "a".
        table.Rows.Add(7, 2, new[] { 1, 2 }, "[{\"a\":1},{\"a\":2}]");
        // Every cell of the second row is null except color, so the nullable readers can be
        // checked against DBNull.
        table.Rows.Add(DBNull.Value, 0, DBNull.Value, DBNull.Value);
        using var reader = table.CreateDataReader();

        Assert.True(reader.Read());
        Assert.Equal(7, reader.GetNullableInt32(0));
        Assert.Equal(Color.Blue, reader.GetEnum<Color>(1));
        Assert.Equal([1, 2], reader.GetInt32Array(2));
        // Each array element is deserialized into a dictionary, and picking "a" from each gives 1
        // and 2.
        Assert.Equal([1, 2], reader.GetStringArrayAsJson<Dictionary<string, int>>(3).Select(d => d["a"]));

        Assert.True(reader.Read());
        Assert.Null(reader.GetNullableInt32(0));
        // On DBNull the nullable getters return null, while the non-nullable GetInt32Array below
        // throws GeneralException.
        Assert.Null(reader.GetNullableInt32Array(2));
        Assert.Null(reader.GetNullableStringArrayAsJson<Dictionary<string, int>>(3));
        Assert.Throws<GeneralException>(() => reader.GetInt32Array(2));
    }

    [Fact]
    public void VirtualData_HandsRowsWithNullCellsToARowReader()
    {
        // The third column is a string, and RowCollector splits "1,2" on commas and parses each
        // part with int.Parse into 1 and 2.
        var data = new VirtualData().AddColumn("n", typeof(int)).AddColumn("s", typeof(string)).AddColumn("a", typeof(string))
            .AddRow(1, "x", "1,2")
            .AddRow(null, null, null);
        var collector = new RowCollector();

        data.Read(collector);

        Assert.Equal(["1|x|1,2", "||"], collector.Rows);
        Assert.Equal(2, collector.Count);
    }

    [Fact]
    public void DataAccessor_ParsesValuesBySymbol()
    {
        // The symbol "INT" resolves to the very same instance as DataAccessor.Integer.
        Assert.True(DataAccessor.TryParse("INT", out var integer));
        Assert.Same(DataAccessor.Integer, integer);
        Assert.True(integer.TryParseValue("42", out var n));
        Assert.Equal(42, n);
        Assert.False(integer.TryParseValue("x", out _));
        Assert.True(DataAccessor.Guid.TryParseValue(Guid.Empty.ToString(), out var g));
        Assert.Equal(Guid.Empty, g);
        // 5 is binary 101, which the test expects as true, false, true in the first three entries.
        Assert.True(DataAccessor.BooleanArray.TryParseValue("5", out var bits));
        Assert.Equal([true, false, true], ((bool[])bits).Take(3));
        Assert.False(DataAccessor.TryParse("nothing", out _));

        // The registry comes from the provider base class; a long field is expected to map to
        // FieldDataType.Long and to the shared Long accessor.
        var field = new TestProvider().FieldInfoRegistry.GetFieldInfoBuilder(typeof(long))!.Build("id");
        Assert.Equal(("id", FieldDataType.Long), (field.Name, field.DataType));
        Assert.Same(DataAccessor.Long, field.Accessor);
    }

    [Fact]
    public void TupleAccessor_ReadsParsesAndOrdersKeys()
    {
        var accessor = DataAccessor.CreateTupleAccessor(DataAccessor.Integer, DataAccessor.String, DataAccessor.Long);
        // A second request with the same member accessors returns the same instance, so the
        // generated key type is reused.
        Assert.Same(accessor, DataAccessor.CreateTupleAccessor(DataAccessor.Integer, DataAccessor.String, DataAccessor.Long));

        var table = new DataTable();
        table.Columns.Add("a", typeof(int));
        table.Columns.Add("b", typeof(string));
        table.Columns.Add("c", typeof(long));
        table.Rows.Add(1, "a", 9L);
        using var reader = table.CreateDataReader();
        reader.Read();
        // Reads the three columns from index 0 into one key, (1, "a", 9).
        var read = accessor.Read(reader, 0);
        // JSON members are named item0, item1 and so on by their position in the tuple.
        Assert.True(accessor.TryParseValue("{\"item0\":1,\"item1\":\"b\",\"item2\":5}", out var parsed));
        Assert.True(accessor.TryParseValue("{\"item0\":0,\"item1\":\"z\",\"item2\":5}", out var smaller));

        // The emitted CompareTo orders member by member: (1,"a",9) < (1,"b",5), and (0,"z",5) is the least.
        var keys = new[] { parsed, read, smaller };
        // The key type is generated at runtime, so its CompareTo is looked up on accessor.Map by
        // reflection and invoked for each pair.
        Array.Sort(keys, (x, y) => (int)accessor.Map.GetMethod("CompareTo")!.Invoke(x, [y])!);
        Assert.Equal([smaller, read, parsed], keys);
        Assert.Equal(0, (int)accessor.Map.GetMethod("CompareTo")!.Invoke(read, [read])!);

        // A key of six columns builds and still orders member by member.
        var wide = DataAccessor.CreateTupleAccessor(Enumerable.Repeat(DataAccessor.Integer, 6).ToArray());
        Assert.True(wide.TryParseValue("{\"item0\":1,\"item1\":2,\"item2\":3,\"item3\":4,\"item4\":5,\"item5\":6}", out var low));
        Assert.True(wide.TryParseValue("{\"item0\":1,\"item1\":2,\"item2\":3,\"item3\":4,\"item4\":5,\"item5\":7}", out var high));
        // The two keys differ only in their sixth member, and -1 shows that the comparison reaches
        // it.
        Assert.Equal(-1, (int)wide.Map.GetMethod("CompareTo")!.Invoke(low, [high])!);
    }
}
