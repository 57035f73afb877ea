/*
 * Wraps the forward-only data reader of a RowEnumerator and exposes typed accessors for the
 * columns of the current row. The enumerator advances it through NextRow or NextRowAsync. Index
 * counts the rows read so far, so after the last successful read it equals the row count.
 * Disposing the row closes the shared reader.
 */
using System;
using System.Data.Common;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Xml.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Evmedex.Data;

internal sealed class Row : IRow
{
    private readonly DbDataReader _Reader;
    
    public Row(RowEnumerator enumerator)
    {
        _Reader = enumerator.Reader;
        // Index stays 0 until the first successful read, so the first row is numbered 1.
        Index = 0;
    }

    public Int32 Index { get; private set; }
    /// <summary>
    /// Splits a text column into converted elements, and a null or empty column yields an empty
    /// array. With no splitter given, both ',' and ';' separate items and empty pieces are dropped,
    /// so "1,,2;3" with int.Parse gives [1, 2, 3].
    /// </summary>
    public T[] AsArray<T>(Int32 index, Func<String, T> converter, params Char[] splitter)
    {
        if (!_Reader.IsDBNull(index))
        {
            String? str = _Reader.GetString(index);
            if (!String.IsNullOrEmpty(str))
            {
                if (splitter == null || splitter.Length == 0)
                {
                    splitter = new[] { ',', ';' };
                }
                return str.Split(splitter, StringSplitOptions.RemoveEmptyEntries).Select(converter).ToArray();
            }
        }

        return new T[0];
    }

    /// <summary>
    /// This and the other GetValue casts unbox, so the provider must return exactly that type. For
    /// example, a boxed Int32 read through AsUInt16 throws InvalidCastException.
    /// </summary>
    public BigInteger AsBigInteger(Int32 index) => (BigInteger)_Reader.GetValue(index);
    public Byte[] AsBinary(Int32 index) => _Reader.GetBinary(index) ?? new Byte[0];
    public Boolean AsBoolean(Int32 index) => _Reader.GetBoolean(index);

    public Boolean[] AsBooleanArray(Int32 index) => (Boolean[])_Reader.GetValue(index)!;

    public Byte AsByte(Int32 index) => _Reader.GetByte(index);
    public DateOnly AsDateOnly(Int32 index) => (DateOnly)_Reader.GetValue(index);
    public DateTime AsDateTime(Int32 index) => _Reader.GetDateTime(index);
    public Decimal AsDecimal(Int32 index) => _Reader.GetDecimal(index);
    public Double AsDouble(Int32 index) => _Reader.GetDouble(index);
    /// <summary>
    /// A database null gives null rather than an exception; otherwise the column content is handed
    /// to XElement.Load.
    /// </summary>
    public XElement AsElement(Int32 index) => _Reader.IsDBNull(index) ? null! : _Reader.GetBinary(index, s => XElement.Load(s, LoadOptions.None))!;
    public Single AsFloat(Int32 index) => _Reader.GetFloat(index);
    public Guid AsGuid(Int32 index) => _Reader.GetGuid(index);
    public int AsInt32(Int32 index) => _Reader.GetInt32(index);
    public Int64 AsLong(Int32 index) => _Reader.GetInt64(index);
    public SByte AsSByte(Int32 index) => (SByte)_Reader.GetValue(index);
    public Int16 AsShort(Int32 index) => _Reader.GetInt16(index);
    public String AsString(Int32 index) => _Reader.GetString(index);
    public String AsText(Int32 index, String encoding = "UTF8") => Encoding.GetEncoding(encoding).GetString(_Reader.GetBinary(index));
    public TimeOnly AsTimeOnly(Int32 index) => (TimeOnly)_Reader.GetValue(index);
    public TimeSpan AsTimeSpan(Int32 index) => (TimeSpan)_Reader.GetValue(index);
    public UInt16 AsUInt16(Int32 index) => (UInt16)_Reader.GetValue(index);
    public UInt32 AsUInt32(Int32 index) => (UInt32)_Reader.GetValue(index);
    public UInt64 AsUInt64(Int32 index) => (UInt64)_Reader.GetValue(index);

    public void Dispose() => _Reader.Close();
    public ValueTask DisposeAsync()
    {
        return _Reader.DisposeAsync();
    }

    public Boolean HasValue(Int32 index) => !_Reader.IsDBNull(index);

    internal Boolean NextRow()
    {
        if (_Reader.Read())
        {
            Index++;
            return true;
        }
        else
        {
            return false;
        }
    }
    internal async ValueTask<Boolean> NextRowAsync(CancellationToken token)
    {
        if (await _Reader.ReadAsync(token))
        {
            Index++;
            return true;
        }
        return false;
    }
}
