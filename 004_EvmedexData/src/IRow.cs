/*
 * Reads typed values from one row by column index, with one getter per CLR type. The string, byte
 * array, bool array and generic array getters have nullable return types. Value-type getters
 * cannot return null, so a column without a value has to be detected with HasValue before calling
 * them. Rows are disposable.
 */
using System;
using System.Numerics;
using System.Xml.Linq;

namespace Evmedex.Data;

public interface IRow : IDisposable
{
    /// <summary>
    /// 現在の行番号
    /// </summary>
    int Index { get; }

    /// <summary>
    /// 指定された列に値があるかどうか
    /// </summary>
    bool HasValue(int index);

    #region Scalar Value Getters

    #region Value Types

    int AsInt32(int index);
    string? AsString(int index);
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
    bool[]? AsBooleanArray(int index);
    ulong AsUInt64(int index);
    uint AsUInt32(int index);
    ushort AsUInt16(int index);
    sbyte AsSByte(int index);
    BigInteger AsBigInteger(int index);
    byte[]? AsBinary(int index);
    /// <summary>
    /// The converter maps a string to T; when no separators are passed, splitter arrives as an
    /// empty array, not null.
    /// </summary>
    T[]? AsArray<T>(int index, System.Func<string, T> converter, params char[] splitter);

    #endregion

    /// <summary>
    /// 指定された列の文字列を取得する
    /// </summary>
    string? AsText(int index, string encoding = "UTF8");

    /// <summary>
    /// 指定された列の文字列をXML要素に変換して取得する
    /// </summary>
    XElement? AsElement(int index);

    #endregion
}
