/*
 * A single row read by column index. HasValue checks a column before one of the typed As accessors
 * is called. The accessors cover numeric, date and time, GUID, binary, XML and text types. Index
 * is the row's own position, and the row is disposable.
 */
using System.Numerics;
using System.Xml.Linq;

namespace Evmedex.Data;

public interface IRow : IDisposable
{
    int Index { get; }

    bool HasValue(int index);
    int AsInt32(int index);
    string AsString(int index);
    float AsFloat(int index);
    double AsDouble(int index);
    decimal AsDecimal(int index);
    long AsLong(int index);
    short AsShort(int index);
    DateTime AsDateTime(int index);
    bool AsBoolean(int index);
    byte AsByte(int index);
    Guid AsGuid(int index);
    TimeSpan AsTimeSpan(int index);
    DateOnly AsDateOnly(int index);
    TimeOnly AsTimeOnly(int index);
    bool[] AsBooleanArray(int index);
    ulong AsUInt64(int index);
    uint AsUInt32(int index);
    ushort AsUInt16(int index);
    sbyte AsSByte(int index);
    BigInteger AsBigInteger(int index);
    byte[] AsBinary(int index);
    /// <summary>
    /// Parses a column by splitting it on the given characters and running each string piece
    /// through converter.
    /// </summary>
    T[] AsArray<T>(int index, Func<string, T> converter, params char[] splitter);
    /// <summary>
    /// The encoding is passed by name and defaults to "UTF8".
    /// </summary>
    string AsText(int index, string encoding = "UTF8");
    XElement AsElement(int index);
}

public interface IRowReader
{
    void OnStart();
    void OnRow(IRow row);
    void OnEnd(int rows);
}
