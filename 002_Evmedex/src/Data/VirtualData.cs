/*
 * Holds rows in an in-memory DataTable and feeds them to an IRowReader the way a query result
 * would be read. VirtualData builds the table column by column and row by row. Read and ReadAsync
 * call OnStart, then OnRow with a RowWrapper for each row in order, then OnEnd with the row count.
 * RowWrapper answers the typed accessors by casting the stored cell, and VirtualDataSet keeps
 * several VirtualData instances keyed by table name.
 */
using Evmedex.Collections;
using System.Linq;
using System.Data;
using System.Xml.Linq;
using System.Text;

namespace Evmedex.Data;

public sealed class VirtualData : IDisposable
{
    /// <summary>
    /// Non-nullable accessors unbox the cell directly, so the stored type must match exactly: a
    /// long cell read with AsInt32, or a DBNull cell, throws InvalidCastException.
    /// </summary>
    private sealed class RowWrapper : IRow
    {
        public RowWrapper(int index, DataRow row)
        {
            Index = index;
            Row = row;
        }

        public int Index { get; }

        public DataRow Row { get; }

        /// <summary>
        /// Splits a string cell on any of the splitter chars, drops empty pieces and converts each,
        /// e.g. "1,,2" with ',' gives converter("1") and converter("2"); a null, DBNull or blank
        /// cell gives an empty array.
        /// </summary>
        public T?[] AsArray<T>(int index, Func<string, T?> converter, params char[] splitter)
        {
            var str = AsString(index);
            if (string.IsNullOrWhiteSpace(str)) return [];
            return [.. str.Split(splitter, StringSplitOptions.RemoveEmptyEntries).Select(s => converter(s))];
        }

        public byte[]? AsBinary(int index)
        {
            return Row[index] as byte[];
        }

        public bool AsBoolean(int index)
        {
            return (bool)Row[index]!;
        }

        public DateTime AsDateTime(int index)
        {
            return (DateTime)Row[index]!;
        }

        public decimal AsDecimal(int index)
        {
            return (decimal)Row[index]!;
        }

        public double AsDouble(int index)
        {
            return (double)Row[index]!;
        }

        /// <summary>
        /// Requires the cell to hold a string of XML; the as-cast gives null for any other value.
        /// </summary>
        public XElement AsElement(int index)
        {
            return XElement.Parse(Row[index] as string);
        }

        public float AsFloat(int index)
        {
            return (float)Row[index]!;
        }

        public int AsInt32(int index)
        {
            return (int)Row[index]!;
        }

        public long AsLong(int index)
        {
            return (long)Row[index]!;
        }

        public short AsShort(int index)
        {
            return (short)Row[index]!;
        }

        public byte[]? AsNullableBinary(int index)
        {
            // DataTable stores missing values as DBNull, so these checks take it for null.
            var v = Row[index];
            // A non-null cell that is not a byte array also gives null here.
            return v is null or DBNull ? null : (v as byte[])!;
        }

        public bool? AsNullableBoolean(int index)
        {
            var v = Row[index];
            return v is null or DBNull ? null : (bool)v!;
        }

        public DateTime? AsNullableDateTime(int index)
        {
            var v = Row[index];
            return v is null or DBNull ? null : (DateTime)v!;
        }

        public decimal? AsNullableDecimal(int index)
        {
            var v = Row[index];
            return v is null or DBNull ? null : (decimal)v!;
        }

        public double? AsNullableDouble(int index)
        {
            var v = Row[index];
            return v is null or DBNull ? null : (double)v!;
        }

        public XElement? AsNullableElement(int index)
        {
            var v = Row[index];
            // Reuses AsElement once the cell is known to hold a value.
            return v is null or DBNull ? null : AsElement(index);
        }

        public float? AsNullableFloat(int index)
        {
            var v = Row[index];
            return v is null or DBNull ? null : (float)v!;
        }

        public int? AsNullableInt32(int index)
        {
            var v = Row[index];
            return v is null or DBNull ? null : (int)v!;
        }

        public long? AsNullableInt64(int index)
        {
            var v = Row[index];
            return v is null or DBNull ? null : (long)v!;
        }

        public long? AsNullableLong(int index)
        {
            var v = Row[index];
            return v is null or DBNull ? null : (long)v!;
        }

        /// <summary>
        /// AsString uses an as-cast, so a DBNull or non-string cell comes back as null.
        /// </summary>
        public string? AsNullableString(int index)
        {
            return AsString(index);
        }

        public string? AsNullableText(int index, string encoding = "UTF8")
        {
            return AsText(index, encoding);
        }

        public string? AsString(int index)
        {
            return Row[index] as string;
        }

        /// <summary>
        /// Strings are returned as they are, byte arrays are decoded with the encoding named by
        /// encoding, and anything else goes through ToString, so a DBNull cell gives an empty
        /// string.
        /// </summary>
        public string? AsText(int index, string encoding = "UTF8")
        {
            var v = Row[index];
            if (v is string str)
                return str;
            if (v is byte[] bytes)
                return Encoding.GetEncoding(encoding).GetString(bytes);
            return v.ToString();
        }

        /// <summary>
        /// The wrapper owns nothing; the table belongs to VirtualData.
        /// </summary>
        public void Dispose()
        {
        }

        public bool HasValue(int index)
        {
            return !Row.IsNull(index);
        }

        public byte AsByte(int index)
        {
            return (byte)Row[index]!;
        }

        public Guid AsGuid(int index)
        {
            return (Guid)Row[index]!;
        }

        public TimeSpan AsTimeSpan(int index)
        {
            return (TimeSpan)Row[index]!;
        }

        public DateOnly AsDateOnly(int index)
        {
            return (DateOnly)Row[index]!;
        }

        public TimeOnly AsTimeOnly(int index)
        {
            return (TimeOnly)Row[index]!;
        }

        public bool[]? AsBooleanArray(int index)
        {
            return Row[index] as bool[];
        }

        public ulong AsUInt64(int index)
        {
            return (ulong)Row[index]!;
        }

        public uint AsUInt32(int index)
        {
            return (uint)Row[index]!;
        }

        public ushort AsUInt16(int index)
        {
            return (ushort)Row[index]!;
        }

        public sbyte AsSByte(int index)
        {
            return (sbyte)Row[index]!;
        }

        public System.Numerics.BigInteger AsBigInteger(int index)
        {
            return (System.Numerics.BigInteger)Row[index]!;
        }
    }

    /// <summary>
    /// Owned by this instance: Dispose disposes it, even when the caller passed it in.
    /// </summary>
    private readonly DataTable _Table;

    public VirtualData(DataTable? table = null)
    {
        _Table = table ?? new DataTable();
    }

    public DataTable Table => _Table;

    public VirtualData AddColumn(string name, Type type)
    {
        _Table.Columns.Add(new DataColumn(name, type));
        return this;
    }

    /// <summary>
    /// The row joins the table before its cells are filled; a null item is stored as DBNull,
    /// columns past items.Length keep their defaults, and more items than columns throws.
    /// </summary>
    public VirtualData AddRow(params object?[] items)
    {
        var row = _Table.NewRow();
        _Table.Rows.Add(row);
        for (var i = 0; i < items.Length; ++i) row[i] = items[i] ?? DBNull.Value;
        return this;
    }

    /// <summary>
    /// Calls OnStart, then OnRow for each row with its zero-based index, then OnEnd with the row
    /// count; with no rows only OnStart and OnEnd run.
    /// </summary>
    public void Read(IRowReader reader)
    {
        reader.OnStart();
        for (var i = 0; i < _Table.Rows.Count; ++i)
        {
            reader.OnRow(new RowWrapper(i, _Table.Rows[i]));
        }
        reader.OnEnd(_Table.Rows.Count);
    }

    /// <summary>
    /// Runs the same sequence on a task from Task.Factory.StartNew, passing the reader as task
    /// state; the table must not change until the task completes.
    /// </summary>
    public Task ReadAsync(IRowReader reader)
    {
        return Task.Factory.StartNew(ra =>
        {
            var r = (ra as IRowReader)!;
            r.OnStart();
            for (var i = 0; i < _Table.Rows.Count; ++i)
            {
                r.OnRow(new RowWrapper(i, _Table.Rows[i]));
            }
            r.OnEnd(_Table.Rows.Count);
        }, reader);
    }

    public void Dispose()
    {
        _Table.Dispose();
    }
}

public sealed class VirtualDataSet : IReadOnlyCollection<VirtualData>, IDisposable
{
    /// <summary>
    /// Keyed by each table's TableName, compared ignoring case; the second delegate builds a
    /// VirtualData over a new DataTable carrying a given name.
    /// </summary>
    private readonly ICollection<VirtualData, string> _DataSet;

    public VirtualDataSet(IEnumerable<DataTable>? tables = null)
    {
        _DataSet = Collection.Create<VirtualData, string>(vd => vd.Table.TableName, name => new VirtualData(new DataTable(name)), StringComparer.OrdinalIgnoreCase)!;
        if (tables != null)
            foreach (var t in tables)
                _DataSet.Add(new VirtualData(t));
    }

    public int Count => _DataSet.Count;

    public VirtualData this[string name] => _DataSet[name];

    public IEnumerator<VirtualData> GetEnumerator()
    {
        return _DataSet.GetEnumerator();
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return _DataSet.GetEnumerator();
    }

    /// <summary>
    /// Disposes every held VirtualData, and with it its table, then empties the collection.
    /// </summary>
    public void Dispose()
    {
        foreach (var d in _DataSet) d.Dispose();
        _DataSet.Clear();
    }
}
