using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace Evmedex.Utils;

/// <summary>
/// 提供通用扩展方法集合
/// </summary>
public static partial class Extensions
{
    /// <summary>
    /// 压缩字符串使用的字符表（已排序）
    /// </summary>
    private static readonly char[] Bits = ".0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ_abcdefghijklmnopqrstuvwxyz".ToCharArray();
    /// <summary>
    /// 默认分隔符
    /// </summary>
    private static readonly char[] _Splitters = [',', ':', '|', ';'];

    #region 字节数据

    #region 添加字节

    /// <summary>
    /// 将字节数组转换成16进制的字符串
    /// </summary>
    /// <param name="bytes">输入的字节集合</param>
    /// <param name="offset">偏移量</param>
    /// <param name="length">读取长度</param>
    public static string ToHexString(this byte[] bytes, int offset, int length)
    {
        // Each byte becomes two uppercase hex digits, with single spaces between bytes and none at
        // either end. The separator is added before every byte after the first by testing
        // builder.Length. For bytes {0x0A, 0xFF} with offset 0 and length 2 the result is "0A FF",
        // and length 0 gives an empty string. offset + length must lie within the array, or the
        // indexer throws IndexOutOfRangeException.
        var builder = new StringBuilder();
        for ( var i = 0; i < length; i++ )
        {
            if ( builder.Length > 0 ) builder.Append(' ');
            builder.Append(bytes[offset + i].ToString("X2"));
        }
        return builder.ToString();
    }
    /// <summary>
    /// 将字节数组转换成16进制的字符串
    /// </summary>
    public static string ToHexString(this byte[] bytes) { return bytes.ToHexString(0, bytes.Length); }
    /// <summary>
    /// 将字节数组转换为压缩字符串（6bit／c）
    /// </summary>
    public static string ToCompressedString(this byte[] bytes)
    {
        var state = 0;
        byte b0 = 0;
        // Packs the input into 6-bit groups, high bits first, and writes each group as one
        // character of Bits. The output length is the bit count divided by 6, rounded up: 1 byte
        // gives (8+5)/6 = 2 characters, 2 bytes give 3, and 3 bytes give exactly 4. An empty array
        // yields an empty string.
        var r = new char[(bytes.Length * 8 + 5) / 6];
        var i = 0;
        foreach ( var b in bytes )
        {
            // state is the number of bits of the previous byte still held in b0, waiting to be
            // joined with bits of the current byte. Every third byte (state 4) completes two
            // characters at once, so three bytes always map to four characters and the cycle
            // returns to state 0 with nothing pending.
            switch ( state )
            {
                case 0:
                    r[i++] = Bits[b >> 2];
                    state = 2;
                    b0 = (byte)(b & 0x03);
                    break;
                case 2:
                    r[i++] = Bits[b0 << 4 | (b >> 4 & 0x0F)];
                    state = 4;
                    b0 = (byte)(b & 0x0F);
                    break;
                case 4:
                    r[i++] = Bits[b0 << 2 | (b >> 6 & 0x03)];
                    r[i++] = Bits[b & 0x3F];
                    state = 0;
                    b0 = 0;
                    break;
            }
        }
        // Leftover bits are flushed as one final character, shifted to the high end of its 6 bits
        // with zeros below. For the single byte 0xFF, state 0 writes index 0xFF >> 2 = 63 and
        // keeps 3, and the flush writes index 3 << 4 = 48. These padding zeros are what the
        // decoder drops when its buffer is already full.
        if ( state > 0 ) r[i] = Bits[b0 << (6 - state)];
        return new string(r);
    }
    /// <summary>
    /// 尝试解析压缩字符串（转化成6bit／c）
    /// </summary>
    public static bool TryParseCompressedString(this string str, out byte[] bytes)
    {
        // Reverses ToCompressedString: each character's index in Bits supplies 6 bits. Here state
        // counts the bits held in b0 that are not yet written to a byte. An empty string returns
        // true with an empty array.
        var state = 0;
        byte b0 = 0;
        // A string of n characters holds 6n bits. The buffer is sized to floor(6n/8) bytes, so 4
        // characters give 24/8 = 3 bytes.
        bytes = new byte[str.Length * 6 / 8];
        var i = 0;
        foreach ( var c in str )
        {
            // BinarySearch only works because Bits is in ascending ordinal order: '.', then
            // digits, upper case, '_', lower case. Reordering that table would break the decoding
            // of every string. A character outside the table gives a negative result and fails the
            // whole parse.
            var k = Array.BinarySearch(Bits, c);
            if ( k >= 0 )
            {
                var b = (byte)k;
                // Trace for the indices 63 and 48 produced above: state 0 keeps 63 in b0 and moves
                // to state 6. State 6 then emits (63 << 2) | ((48 >> 4) & 3) = 252 | 3 = 255,
                // keeps 48 & 0x0F = 0 in b0 and moves to state 4. Each state writes one byte and
                // keeps the unused low bits of the current character.
                switch ( state )
                {
                    case 0:
                        b0 = b;
                        state = 6;
                        break;
                    case 2:
                        bytes[i++] = (byte)((b0 << 6) | b);
                        b0 = 0;
                        state = 0;
                        break;
                    case 4:
                        bytes[i++] = (byte)((b0 << 4) | ((b >> 2) & 0x0F));
                        b0 = (byte)(b & 0x03);
                        state = 2;
                        break;
                    case 6:
                        bytes[i++] = (byte)((b0 << 2) | ((b >> 4) & 0x03));
                        b0 = (byte)(b & 0x0F);
                        state = 4;
                        break;
                }
            }
            else
            {
                // A failed parse sets the out array to null, so callers must check the return
                // value before using bytes.
                bytes = null;
                return false;
            }
        }
        // The i < bytes.Length check keeps the flush from writing past the buffer when the
        // leftover bits are only encoder padding. In the trace above, two characters fill the
        // one-byte buffer and leave state 4 with i = 1 = bytes.Length, so nothing more is written.
        if ( state > 0 && i < bytes.Length ) 
        bytes[i] = (byte)(b0 << (8 - state));
        return true;
    }
    /// <summary>
    /// 重新整理字节数据，将字节数组拷贝到新的长度上，该过程是循环拷贝过程
    /// </summary>
    public static byte[] ArrangeBytes(this byte[] bytes, int length)
    {
        // Builds an array of exactly length bytes from the source. A source of equal length is
        // copied, a longer source is cut to its first length bytes, and a shorter source is
        // repeated from its start until the target is full. A negative length throws when the
        // array is allocated.
        var newBytes = new byte[length];
        if ( bytes.Length == length ) Array.Copy(bytes, newBytes, length);
        else if ( bytes.Length > length ) Array.Copy(bytes, 0, newBytes, 0, length);
        else
        {
            var i = 0;
            var readLength = bytes.Length;
            // Each pass copies the whole source, or on the last pass only what still fits. For
            // source {1, 2, 3} and length 7 the passes copy 3, 3 and 1 bytes, giving {1, 2, 3, 1,
            // 2, 3, 1}. An empty source makes readLength 0, so the loop is skipped and the result
            // stays all zeros.
            while ( i < length && readLength > 0 )
            {
                var count = readLength;
                if ( length - i < count ) count = length - i;
                Array.Copy(bytes, 0, newBytes, i, count);
                i += count;
            }
        }
        return newBytes;
    }

    #endregion

    #endregion

    #region 集合

    /// <summary>
    /// 比较两个集合
    /// </summary>
    public static int Compare<T>(this IEnumerable<T> src, IEnumerable<T> dest) where T : IComparable<T>
    {
        // Orders collections first by element count, so a shorter collection is always less
        // whatever its content. Only when the counts match are both sorted and compared element by
        // element, which makes the result independent of the original order. For {3, 1} against
        // {1, 2}, the counts tie, the sorted lists are {1, 3} and {1, 2}, and 3.CompareTo(2) gives
        // a positive result. Each source is enumerated twice, once by Count and once by OrderBy.
        var r = src.Count().CompareTo(dest.Count());
        if ( r == 0 )
        {
            var s = src.OrderBy(t => t).ToList();
            var d = dest.OrderBy(t => t).ToList();
            for ( var i = 0; i < s.Count; i++ )
            {
                r = s[i].CompareTo(d[i]);
                if ( r != 0 ) return r;
            }
        }
        return r;
    }
    /// <summary>
    /// 比较两个集合，顺序无关
    /// </summary>
    public static int Compare<T, E>(this IEnumerable<T> src, IEnumerable<T> dest, Func<T, E> converting) where E : IComparable<E>
    {
        // Works like the overload above, but each element is first mapped through converting, and
        // the mapped values are what get sorted and compared. Two collections whose elements map
        // to equal keys compare as 0 even when the elements themselves differ.
        var r = src.Count().CompareTo(dest.Count());
        if ( r == 0 )
        {
            var s = src.Select(t => converting(t)).OrderBy(t => t).ToList();
            var d = dest.Select(t => converting(t)).OrderBy(t => t).ToList();
            for ( var i = 0; i < s.Count; i++ )
            {
                r = s[i].CompareTo(d[i]);
                if ( r != 0 ) return r;
            }
        }
        return r;
    }
    /// <summary>
    /// 尝试添加数据，如果有重复键值的会替换原先的，并返回false
    /// </summary>
    public static bool TryAdd<TK, TV>(this IDictionary<TK, TV> dictionary, TK key, TV value)
    {
        // The result only tells whether the key was new: an existing key is always overwritten
        // with value. A receiver whose static type is Dictionary<TK, TV> binds to that class's own
        // TryAdd instance method, because C# prefers applicable instance methods over extension
        // methods, so this version is reached through an IDictionary<TK, TV> reference.
        if ( !dictionary.ContainsKey(key) )
        {
            dictionary.Add(key, value);
            return true;
        }
        else
        {
            dictionary[key] = value;
            return false;
        }
    }

    /// <summary>
    /// 获取某个项，如果不存在返回默认值
    /// </summary>
    public static T GetValue<T>(this IDictionary<object, object> dictionary, object key) { return dictionary.GetValue(key, default(T)); }
    /// <summary>
    /// 获取某个项并转换，如果不存在返回默认值
    /// </summary>
    public static T GetValue<T>(this IDictionary<object, object> dictionary, object key, T defaultValue)
    {
        // A present key is cast straight to T. A stored value of another type throws
        // InvalidCastException, and a stored null throws NullReferenceException when T is a value
        // type. Only a missing key yields defaultValue, and the one-argument overload passes
        // default(T).
        return dictionary.TryGetValue(key, out var obj) ? (T)obj : defaultValue;
    }
    /// <summary>
    /// 获取键值，如果不存在返回默认值
    /// </summary>
    public static T GetValue<K, T>(this IReadOnlyDictionary<K, T> dictionary, K key, T defaultValue = default)
    {
        // defaultValue is returned only for a missing key. A key whose stored value equals
        // defaultValue gives the same result, so the two cases cannot be told apart here.
        return dictionary.TryGetValue(key, out var value) ? value : defaultValue;
    }

    /// <summary>
    /// 获取存放的集合，如果不存在则返回空的集合
    /// </summary>
    public static IEnumerable<T> ForceGetValues<K, T>(this IReadOnlyDictionary<K, IEnumerable<T>> dictionary, K key)
    {
        // A missing key yields Enumerable.Empty, so callers can enumerate without a check. A key
        // that is present returns its stored sequence as it is.
        if ( !dictionary.TryGetValue(key, out var value) ) return Enumerable.Empty<T>();
        return value;
    }

    /// <summary>
    /// 添加构造到字典中
    /// </summary>
    public static void AddMap<T>(this IDictionary<string, T> dictionary, T obj, params string[] keywords)
    {
        // Each non-empty keyword is registered under three keys, all pointing to obj: as given,
        // lower-cased and upper-cased. For "Abc" the keys are "Abc", "abc" and "ABC"; for "abc"
        // the first two coincide, so only one entry is added for them. Keys already in the
        // dictionary are left unchanged, so the first registration wins. ToLower and ToUpper use
        // the current culture, so the added forms can vary by culture.
        foreach ( var keyword in keywords )
        {
            if ( string.IsNullOrEmpty(keyword) ) continue;
            if ( !dictionary.ContainsKey(keyword) ) dictionary.Add(keyword, obj);
            if ( !dictionary.ContainsKey(keyword.ToLower()) ) dictionary.Add(keyword.ToLower(), obj);
            if ( !dictionary.ContainsKey(keyword.ToUpper()) ) dictionary.Add(keyword.ToUpper(), obj);
        }
    }

    /// <summary>
    /// 获取到字符串
    /// </summary>
    public static string ToString(this IEnumerable enumerable, Func<object, string> toString, string mediation = null, CultureInfo culture = null)
    {
        // A null sequence returns null rather than an empty string. When mediation is omitted, the
        // separator depends on the culture: a culture name beginning with "zh" gets the
        // enumeration comma "、", and any other gets ", ". The separator is added only when the
        // builder already has text, so an item whose text is empty gets no separator before the
        // next one: items "" and "a" give "a".
        if ( enumerable is null ) return null;
        mediation ??= (culture ?? CultureInfo.CurrentCulture).Name.StartsWith("zh") ? "、" : ", ";
        var builder = new StringBuilder();
        foreach ( var obj in enumerable )
        {
            if ( builder.Length > 0 ) builder.Append(mediation);
            builder.Append(toString(obj));
        }
        return builder.ToString();
    }
    /// <summary>
    /// 获取到字符串
    /// </summary>
    public static string ToString<T>(this IEnumerable<T> enumerable, Func<T, string> toString, string mediation = null, CultureInfo culture = null)
    {
        // Generic twin of the overload above, with the same null, separator and empty-text
        // behavior. For {1, 2, 3} with i => i.ToString() in an English culture it returns "1, 2,
        // 3".
        if ( enumerable is null ) return null;
        mediation ??= (culture ?? CultureInfo.CurrentCulture).Name.StartsWith("zh") ? "、" : ", ";
        var builder = new StringBuilder();
        foreach ( var obj in enumerable )
        {
            if ( builder.Length > 0 ) builder.Append(mediation);
            builder.Append(toString(obj));
        }
        return builder.ToString();
    }
    /// <summary>
    /// 获取到字符串
    /// </summary>
    public static string ToString<T>(this IEnumerable<T> enumerable, Func<T, string> toString, int maxItems, string mediation = null, CultureInfo culture = null)
    {
        if ( enumerable is null ) return null;
        var isZh = (culture ?? CultureInfo.CurrentCulture).Name.StartsWith("zh");
        mediation ??= isZh ? "、" : ", ";
        var builder = new StringBuilder();
        // The sequence is enumerated once here to count it and again below to format it, so it
        // must yield the same items both times.
        var count = enumerable.Count();
        if ( count <= maxItems )
        {
            foreach ( var t in enumerable )
            {
                if ( builder.Length > 0 ) builder.Append(mediation);
                builder.Append(toString(t));
            }
        }
        else
        {
            // For longer sequences, the first maxItems - 1 items get separators and the item at
            // position maxItems - 1 is followed by "and" (or "和"). One more item is then written,
            // the loop stops, and the total count is appended. With maxItems 3 and items a to e in
            // English the result is "a, b and c and 5 items"; in Chinese it is "a、b和c等5项". At
            // least one item is always written before the break, even for maxItems 1 or 0.
            var i = 0;
            foreach ( var t in enumerable )
            {
                builder.Append(toString(t));
                i++;
                if ( i < maxItems - 1 ) builder.Append(mediation);
                else
                {
                    if ( i != maxItems - 1 ) break;
                    if ( isZh ) builder.Append('和');
                    else builder.Append(" and ");
                }
            }
            if ( isZh ) builder.Append('等').Append(count).Append('项');
            else builder.Append(" and ").Append(count).Append(" items");
        }
        return builder.ToString();
    }

    #endregion

    /// <summary>
    /// 迭代获取树
    /// </summary>
    public static IEnumerable<T> ExpandTree<T>(this IEnumerable<T> src, Func<T, IEnumerable<T>> expanding)
    {
        // Yields depth-first in pre-order: each item comes before all of its descendants, and a
        // child's whole subtree is finished before the next sibling. For roots A and B, where A
        // has children A1 and A2, the order is A, A1, A2, B. It is lazy, so expanding runs only as
        // the caller advances, and a null from expanding means the item has no children. A node
        // reachable along two paths is yielded once per path.
        foreach ( var t in src )
        {
            yield return t;
            var conts = expanding(t);
            if ( conts != null )
            {
                foreach ( var conT in ExpandTree(conts, expanding) )
                {
                    yield return conT;
                }
            }
        }
    }

    #region 其他

    /// <summary>
    /// 构建以分隔符分隔的成员的字符串
    /// </summary>
    public static string BuildParagraph<T>(this IEnumerable<T> src, string separator1 = null, string separator2 = null, CultureInfo culture = null)
    {
        // Joins the items into a natural-language list: all but the last are joined with
        // separator1, and separator2 goes before the last. For {1, 2, 3} in an English culture the
        // result is "1, 2 and 3", and in a "zh" culture "1、2和3". One item returns just its
        // ToString, and no items return an empty string. Count runs up to twice and Take and Last
        // enumerate again, so the source should be a repeatable sequence.
        switch ( src.Count() )
        {
            case 0: return string.Empty;
            case 1: var sg = src.First(); return sg.ToString();
            default:
                // Only the missing separators take culture defaults; an explicit separator is kept
                // even when the other one is defaulted.
                if ( separator1 is null || separator2 is null )
                {
                    var isZh = (culture ?? CultureInfo.CurrentCulture).Name.StartsWith("zh");
                    if ( separator1 is null ) separator1 = isZh ? "、" : ", ";
                    if ( separator2 is null ) separator2 = isZh ? "和" : " and ";
                }
                return string.Join(separator1, src.Take(src.Count() - 1)) + separator2 + src.Last();
        }
    }
    #endregion

    #region 字典数据

    #region NameValueCollection

    /// <inheritdoc cref="NameValueCollection.Get(string)" />
    public static bool TryGetValue(this NameValueCollection values, string key, [NotNullWhen(true)] out string value)
    {
        // NameValueCollection.Get returns null for a missing key and joins several values of one
        // key with commas. So false means only that the key is absent, and an empty value still
        // returns true.
        value = values.Get(key);
        return value != null;
    }
    /// <inheritdoc cref="NameValueCollection.Get(string)" />
    /// <param name="splitter">分隔符，可以为一个或多个</param>
    public static bool TryGetValues(this NameValueCollection values, string key, [NotNullWhen(true)] out string[] value, params char[] splitter)
    {
        // A present key always returns true: blank text gives an empty array, and any other text
        // is split. The default splitters include ',', so they also separate the values that Get
        // has already comma-joined for a repeated key.
        var v = values.Get(key);
        if ( v != null )
        {
            v = v.Trim();
            if ( v.Length > 0 )
            {
                var splitters = _Splitters;
                // An explicit splitter list replaces the defaults entirely rather than adding to
                // them.
                if ( splitter != null && splitter.Length > 0 ) splitters = splitter;
                // Empty and whitespace-only pieces are dropped, but the kept pieces are not
                // trimmed. For example, "1, ,2;" becomes {"1", "2"}, while "a, b" becomes {"a", "
                // b"}.
                value = v.Split(splitters, StringSplitOptions.RemoveEmptyEntries).Where(s => !string.IsNullOrWhiteSpace(s)).ToArray();
            }
            else value = [];
            return true;
        }
        value = null;
        return false;
    }
    /// <inheritdoc cref="NameValueCollection.this[string]" />
    /// <param name="key">获取的内容键</param>
    public static int GetInteger(this NameValueCollection values, string key)
    {
        // Missing or blank values give 0, while non-numeric text makes int.Parse throw
        // FormatException. int.Parse reads the text with the current culture and accepts
        // whitespace around the digits.
        if ( values.TryGetValue(key, out var v) && v.Trim().Length > 0 ) return int.Parse(v);
        return 0;
    }
    /// <summary>
    /// 尝试将制定的值解析成<see cref="int"/>类型
    /// </summary>
    /// <param name="key">获取的内容键名</param>
    public static bool TryGetInteger(this NameValueCollection values, string key, [NotNullWhen(true)] out int? value)
    {
        // Returns false with null for a missing key, blank text or text that does not parse, so
        // unlike GetInteger it never throws on bad input.
        if ( values.TryGetValue(key, out var v) && v.Trim().Length > 0 && int.TryParse(v, out var i) )
        {
            value = i;
            return true;
        }
        value = null;
        return false;
    }
    /// <inheritdoc cref="NameValueCollection.this[string]" />
    /// <param name="key">获取的内容键</param>
    public static int? GetNullableInteger(this NameValueCollection values, string key)
    {
        // Same as GetInteger, except that a missing or blank value yields null instead of 0; bad
        // text still throws.
        if ( values.TryGetValue(key, out var v) && v.Trim().Length > 0 ) return int.Parse(v);
        return null;
    }
    /// <inheritdoc cref="NameValueCollection.this[string]" />
    /// <param name="key">获取的内容键</param>
    public static bool GetBoolean(this NameValueCollection values, string key)
    {
        // Accepts input in this order: blank text as false, "on" in any case as true, the integers
        // 0 and 1, then bool.Parse for "true" and "false". "on" is what a browser sends for a
        // checked checkbox that has no value attribute. Any other text, including numbers such as
        // "2", reaches bool.Parse and throws FormatException. A missing key gives false.
        if ( values.TryGetValue(key, out var v) )
        {
            if ( v.Trim().Length == 0 ) return false;
            if ( string.Equals(v, "on", StringComparison.OrdinalIgnoreCase) ) return true;
            if ( int.TryParse(v, out var i) ) { if ( i == 0 ) return false; if ( i == 1 ) return true; }
            return bool.Parse(v);
        }
        return false;
    }
    /// <summary>
    /// 尝试将制定的值解析成<see cref="bool"/>类型
    /// </summary>
    /// <param name="key">获取的内容键名</param>
    public static bool TryGetBoolean(this NameValueCollection values, string key, [NotNullWhen(true)] out bool? value)
    {
        // Follows the same order as GetBoolean but never throws. A missing key or unrecognised
        // text returns false with null, while blank text counts as a valid false. So "2" passes
        // the integer check without matching, fails bool.TryParse and returns false.
        if ( values.TryGetValue(key, out var v) )
        {
            if ( v.Trim().Length > 0 )
            {
                if ( string.Equals(v, "on", StringComparison.OrdinalIgnoreCase) )
                {
                    value = true;
                    return true;
                }
                if ( int.TryParse(v, out var i) )
                {
                    if ( i == 0 )
                    {
                        value = false;
                        return true;
                    }
                    if ( i == 1 )
                    {
                        value = true;
                        return true;
                    }
                }
                if ( bool.TryParse(v, out var b) )
                {
                    value = b;
                    return true;
                }
            }
            else
            {
                value = false;
                return true;
            }
        }
        value = null;
        return false;
    }
    /// <inheritdoc cref="NameValueCollection.this[string]" />
    /// <param name="key">获取的内容键</param>
    public static bool? GetNullableBoolean(this NameValueCollection values, string key)
    {
        // A missing key gives null and blank text gives false. Unlike GetBoolean there is no 0/1
        // step, so "1" reaches bool.Parse and throws FormatException.
        if ( values.TryGetValue(key, out var v) )
        {
            if ( v.Trim().Length == 0 ) return false;
            if ( string.Equals(v, "on", StringComparison.OrdinalIgnoreCase) ) return true;
            return bool.Parse(v);
        }
        return null;
    }
    /// <inheritdoc cref="NameValueCollection.this[string]" />
    /// <param name="key">获取的内容键</param>
    public static double GetDouble(this NameValueCollection values, string key)
    {
        // double.Parse uses the current culture, so the expected decimal separator depends on the
        // thread culture; missing or blank values give 0.
        if ( values.TryGetValue(key, out var v) && v.Trim().Length > 0 ) return double.Parse(v);
        return 0;
    }
    /// <inheritdoc cref="NameValueCollection.this[string]" />
    /// <param name="key">获取的内容键</param>
    public static double? GetNullableDouble(this NameValueCollection values, string key)
    {
        if ( values.TryGetValue(key, out var v) && v.Trim().Length > 0 ) return double.Parse(v);
        return null;
    }
    /// <inheritdoc cref="NameValueCollection.this[string]" />
    /// <param name="key">获取的内容键</param>
    public static DateTime GetDateTime(this NameValueCollection values, string key)
    {
        // Missing or blank values give default(DateTime). Other text is parsed with the current
        // culture and throws FormatException if it is not a date.
        if ( values.TryGetValue(key, out var v) && v.Trim().Length > 0 ) return DateTime.Parse(v);
        return default;
    }
    /// <summary>
    /// 尝试将制定的值解析成<see cref="DateTime"/>类型
    /// </summary>
    /// <param name="key">获取的内容键名</param>
    public static bool TryGetDateTime(this NameValueCollection values, string key, [NotNullWhen(true)] out DateTime? value)
    {
        // Returns false with null for missing, blank or unparsable text instead of throwing.
        if ( values.TryGetValue(key, out var v) && v.Trim().Length > 0 && DateTime.TryParse(v, out var d) )
        {
            value = d;
            return true;
        }
        value = null;
        return false;
    }
    /// <inheritdoc cref="NameValueCollection.this[string]" />
    /// <param name="key">获取的内容键</param>
    public static DateTime? GetNullableDateTime(this NameValueCollection values, string key)
    {
        if ( values.TryGetValue(key, out var v) && v.Trim().Length > 0 ) return DateTime.Parse(v);
        return null;
    }
    /// <summary>
    /// 获取字符串以<paramref name="splitter"/>分隔的整型数组
    /// </summary>
    public static int[] GetIntegers(this NameValueCollection values, string key, params char[] splitter)
    {
        // Splits the value through TryGetValues and parses each piece with int.Parse. A missing
        // key gives an empty array, while one bad piece throws FormatException for the whole call.
        // For "1, 2;3" the result is {1, 2, 3}, since int.Parse accepts the leading space left on
        // " 2".
        return GetArray(values, key, s => int.Parse(s), splitter);
    }
    /// <summary>
    /// 尝试获取字符串以<paramref name="splitter"/>分隔的整型数组
    /// </summary>
    public static bool TryGetIntegers(this NameValueCollection values, string key, [NotNullWhen(true)] out int[] value, params char[] splitter)
    {
        // Returns false only for a missing key. Blank text gives true with an empty array, and a
        // bad piece throws rather than returning false.
        return values.TryGetArray(key, s => int.Parse(s), out value, splitter);
    }
    /// <summary>
    /// 根据构造器获取数组
    /// </summary>
    public static T[] GetArray<T>(this NameValueCollection values, string key, Func<string, T> action, params char[] splitter)
    {
        // The converter runs eagerly for every piece because of ToArray, so any exception from
        // action surfaces inside this call.
        if ( values.TryGetValues(key, out var array, splitter) ) return array.Select(s => action(s)).ToArray();
        return [];
    }

    /// <summary>
    /// 尝试根据构造器获取数组
    /// </summary>
    public static bool TryGetArray<T>(this NameValueCollection values, string key, Func<string, T> action, [NotNullWhen(true)] out T[] value, params char[] splitter)
    {
        if ( values.TryGetValues(key, out var array, splitter) )
        {
            value = array.Select(s => action(s)).ToArray();
            return true;
        }
        value = null;
        return false;
    }
    #endregion

    #endregion

    #region 数字操作

    /// <summary>
    /// null为''
    /// </summary>
    public static string ToRound(this double? value, int? dec = null)
    {
        // Rounds with banker's rounding, where a value exactly halfway goes to the even neighbour,
        // then formats with the current culture. With the default two decimals, 0.125 (exact in
        // binary) gives "0.12" and 0.375 gives "0.38", while null gives an empty string. A dec
        // outside 0 to 15 makes Math.Round throw ArgumentOutOfRangeException.
        return value.HasValue ? Math.Round(value.Value, dec ?? 2, MidpointRounding.ToEven).ToString() : string.Empty;
    }

    /// <summary>
    /// 负数转换为0
    /// </summary>
    public static double? CheckNegative(this double? value)
    {
        // Only negative values become 0. Null passes through unchanged, as do zero, positive
        // numbers and NaN, since NaN < 0 is false.
        if ( value.HasValue && value.Value < 0 ) return 0;
        return value;
    }

    /// <summary>
    /// 保留指定位数小数
    /// </summary>
    public static double ToRoundDN(this double x, int decimals = 1)
    {
        // Rounds to decimals places with banker's rounding: with one decimal, 0.25 gives 0.2 and
        // 0.75 gives 0.8.
        return Math.Round(x, decimals, MidpointRounding.ToEven);
    }
    /// <summary>
    /// null为''
    /// </summary>
    public static string ToStringD(this double? x)
    {
        // Formats with the current culture's default double format; null gives an empty string.
        if ( !x.HasValue ) return string.Empty;
        return x.Value.ToString();
    }
    /// <summary>
    /// null为-1
    /// </summary>
    public static string ToStringDX(this double? x)
    {
        // Null becomes the text "-1", which reads the same as a real value of -1.
        if ( !x.HasValue ) return "-1";
        return x.Value.ToString();
    }

    /// <summary>
    /// 保留指定位数小数
    /// </summary>
    public static string ToStringDN(this double x, int decimals = 1)
    {
        // Rounds first with banker's rounding, then the "F" format pads to exactly decimals
        // places. With one decimal, 2 gives "2.0" and 0.25 gives "0.2". The output uses the
        // current culture's decimal separator.
        return Math.Round(x, decimals, MidpointRounding.ToEven).ToString($"F{decimals}");
    }
    /// <summary>
    /// null为''
    /// </summary>
    public static string ToStringDN(this double? x, int decimals = 1)
    {
        // Null gives an empty string; any other value goes through the non-nullable ToStringDN
        // above.
        if ( !x.HasValue ) return string.Empty;
        return x.Value.ToStringDN(decimals);
    }
    /// <summary>
    /// null为-1
    /// </summary>
    public static string ToStringDNX(this double? x, int decimals = 1)
    {
        // Null gives "-1"; any other value is rounded and padded as in ToStringDN.
        if ( !x.HasValue ) return "-1";
        return x.Value.ToStringDN(decimals);
    }


    /// <summary>
    /// 有效数字个数
    /// </summary>
    public static double ToRoundE3(this double x)
    {
        // Rounds to three significant digits, with k as the power of ten of the leading digit.
        // Values below 1e-12 in magnitude return 0. That cutoff also keeps 2 - k at 14 or less,
        // inside the 0 to 15 range that Math.Round accepts.
        if ( Math.Abs(x) < 1e-12 ) return 0;
        var k = (int)Math.Floor(Math.Log10(Math.Abs(x)));
        // For k up to 2, rounding is done in decimal places. 5.678 has k = 0 and rounds to 2
        // places, giving 5.68. 0.012345 has k = -2 and rounds to 4 places, giving 0.0123. 123.4
        // has k = 2 and rounds to 123. The sign is stripped and reapplied, so negative values
        // round by magnitude just like positive ones.
        if ( k <= 2 ) return Math.Sign(x) * Math.Round(Math.Abs(x), 2 - k, MidpointRounding.ToEven);
        // For larger values the number is scaled down so that three digits remain before the
        // point. 12345 has k = 4 and scale 100, so 123.45 rounds to 123 and is scaled back to
        // 12300. Math.Round here also uses banker's rounding, which is its default.
        var scale = Math.Pow(10, k - 2);              // 保留3位
        return Math.Sign(x) * Math.Round(Math.Abs(x) / scale) * scale;
    }
    /// <summary>
    /// Casting to decimal before formatting gives fixed-point text without exponent notation, so a
    /// result such as 0.0000123 prints as digits rather than "1.23E-05". The conversion keeps at
    /// most 15 significant digits. Values beyond decimal's range make the cast throw
    /// OverflowException.
    /// </summary>
    public static string ToStringE3(this double x) { return ((decimal)x.ToRoundE3()).ToString(); }
    #endregion

    #region Reflection
    /// <summary>
    /// 在 type 上查找实例方法 name，参数个数必须匹配，
    /// 且每个参数类型可以是正确方法参数类型的基类/超类型。
    /// </summary>
    public static MethodInfo FindInstanceMethod(this Type type, string name, params Type[] parameterTypes)
    {
        // 首先尝试精确匹配
        var exactMatch = type.GetMethod(
            name,
            BindingFlags.Instance | BindingFlags.Public,
            null,
            parameterTypes,
            null);

        // Only public instance methods are searched, including inherited ones. When no method has
        // exactly these parameter types, the fallback accepts a method whose every parameter type
        // is assignable from the given type, meaning the given type is the same as, derives from
        // or implements it. For a request with typeof(string), a method taking object matches. If
        // several candidates qualify, the first in GetMethods order is returned, and reflection
        // does not define that order. Null means nothing fits.
        if ( exactMatch != null ) return exactMatch;
        // 如果精确匹配失败，查找参数数量匹配的方法
        var candidateMethods = type.GetMethods(BindingFlags.Public | BindingFlags.Instance)
            .Where(m => m.Name == name)
            .Where(m =>
            {
                var p = m.GetParameters();
                // The parameter count must match exactly, so methods with optional or params
                // parameters are not matched by a shorter list.
                if ( p.Length != parameterTypes.Length ) return false;
                
                // 检查每个参数是否可以兼容
                for ( var i = 0; i < parameterTypes.Length; i++ )
                {
                    if ( !p[i].ParameterType.IsAssignableFrom(parameterTypes[i]) )
                        return false;
                }
                return true;
            });
        return candidateMethods.FirstOrDefault();
    }
    #endregion

    #region GroupCollection
    /// <inheritdoc cref="GroupCollection.this[string]" />
    public static string TryMatch(this GroupCollection groups, string key)
    {
        // An unknown group name and a group that did not take part in the match both come back as
        // a Group whose Success is false, so both yield null here. An empty successful capture
        // yields an empty string.
        var group = groups[key];
        if ( group != null && group.Success ) return group.Value;
        return null;
    }
    /// <inheritdoc cref="GroupCollection.this[int]" />
    public static bool TryMatch(this GroupCollection groups, int index, [NotNullWhen(true)] out string result)
    {
        // Same rule by number: an index beyond the pattern's groups also gives an unsuccessful
        // group, so result is null and the method returns false.
        var group = groups[index];
        if ( group != null && group.Success )
        {
            result = group.Value;
            return true;
        }
        result = null;
        return false;
    }
    /// <inheritdoc cref="GroupCollection.this[int]" />
    public static string TryMatch(this GroupCollection groups, params int[] indices)
    {
        // Indices are tried in the order given, and the first successful group's value is
        // returned. Null means none of them succeeded.
        foreach ( var index in indices )
        {
            var group = groups[index];
            if ( group != null && group.Success )
                return group.Value;
        }
        return null;
    }
    /// <summary>
    /// 尝试获取表达式的值
    /// </summary>
    public static string[] TryMatches(this GroupCollection groups, int index)
    {
        // A group under a quantifier records one capture per repetition, while Value holds only
        // the last. Matching (\d)+ against "123" gives the captures "1", "2" and "3" with Value
        // "3", and this method returns all three. An unsuccessful group returns null, not an empty
        // array.
        var group = groups[index];
        if ( group != null && group.Success )
        {
            if ( group.Captures.Count == 1 )
                return [group.Value];
            var result = new string[group.Captures.Count];
            for ( var i = 0; i < group.Captures.Count; i++ )
                result[i] = group.Captures[i].Value;
            return result;
        }
        return null;
    }
    /// <summary>
    /// 根据每组获取的值进行调用
    /// </summary>
    public static void ForEachGroup(this GroupCollection groups, Action<string[]> action, params int[] indices)
    {
        // Calls action once per capture of the first listed group, passing the matching capture of
        // every listed group in the order of indices. Only the first group sets the number of
        // repetitions, so every other listed group needs at least as many captures, or Captures[s]
        // throws ArgumentOutOfRangeException. indices must hold at least one entry. If the first
        // group did not match, its capture count is 0 and action is never called.
        var length = indices.Length;
        var gs = new Group[length];
        var args = new string[length];
        for ( var i = 0; i < length; i++ )
            gs[i] = groups[indices[i]];
        // The same args array is refilled and passed to every call, so an action that keeps the
        // array sees it overwritten by the next repetition. An action must copy the values it
        // wants to keep.
        var times = gs[0].Captures.Count;
        // With a single capture the groups' Value is used, which is the same text as that one
        // capture. For the other groups, Value gives an empty string when they did not match
        // instead of throwing.
        if ( times == 1 )
        {
            for ( var i = 0; i < length; i++ )
                args[i] = gs[i].Value;
            action(args);
        }
        else
            for ( var s = 0; s < times; s++ )
            {
                for ( var i = 0; i < length; i++ )
                    args[i] = gs[i].Captures[s].Value;
                action(args);
            }
    }
    /// <summary>
    /// 根据每组获取的值进行调用
    /// </summary>
    public static IEnumerable<T> ForEachGroup<T>(this GroupCollection groups, Func<string[], T> action, params int[] indices)
    {
        // Lazy version of the method above: nothing runs until the result is enumerated. Each
        // yielded value comes from action applied to the same reused args array, so a result that
        // stores args itself changes as enumeration continues.
        var length = indices.Length;
        var gs = new Group[length];
        var args = new string[length];
        for ( var i = 0; i < length; i++ )
            gs[i] = groups[indices[i]];
        var times = gs[0].Captures.Count;
        if ( times == 1 )
        {
            for ( var i = 0; i < length; i++ )
                args[i] = gs[i].Value;
            yield return action(args);
        }
        else
            for ( var s = 0; s < times; s++ )
            {
                for ( var i = 0; i < length; i++ )
                    args[i] = gs[i].Captures[s].Value;
                yield return action(args);
            }
    }
    #endregion

    #region IO操作

    #region 同步方法

    #region Stream
    /// <summary>
    /// 读取数据
    /// </summary>
    public static byte ReadInt8(this Stream stream) { return (byte)stream.ReadByte(); }
    /// <summary>
    /// 写入数据
    /// </summary>
    public static void Write(this Stream stream, byte b) { stream.WriteByte(b); }
    /// <inheritdoc cref="ReadInt8(Stream)"/>
    public static byte? ReadNullableInt8(this Stream stream)
    {
        // A nullable value is framed by a marker byte: 0 for null, otherwise the value's size in
        // bytes, here 1, followed by the value. Any marker other than 1 is read as null, and
        // nothing more is consumed. ReadInt8 uses Stream.ReadByte, which returns -1 at the end of
        // the stream; the byte cast turns that into 255, so the end of data reads as 255 rather
        // than raising an error.
        if ( stream.ReadInt8() == 1 ) return stream.ReadInt8();
        return null;
    }
    /// <inheritdoc cref="Write(Stream, byte)" />
    public static void Write(this Stream stream, byte? b)
    {
        if ( b.HasValue )
        {
            stream.Write((byte)1);
            stream.Write(b.Value);
        }
        else stream.Write((byte)0);
    }
    /// <summary>
    /// 读取数据
    /// </summary>
    public static short ReadInt16(this Stream stream)
    {
        // ReadExactly throws EndOfStreamException if the stream ends before both bytes arrive. The
        // byte order is BitConverter's, which follows the machine's endianness, so reader and
        // writer must run on platforms with the same BitConverter.IsLittleEndian. The same holds
        // for every fixed-size reader and writer below.
        var buffer = new byte[2];
        stream.ReadExactly(buffer, 0, buffer.Length);
        return BitConverter.ToInt16(buffer, 0);
    }
    /// <inheritdoc cref="Write(Stream, short)"/>
    public static void Write(this Stream stream, short s)
    {
        // Writes the two bytes from BitConverter.GetBytes, the exact inverse of ReadInt16.
        var buffer = BitConverter.GetBytes(s);
        stream.Write(buffer, 0, 2);
    }
    /// <inheritdoc cref="ReadInt16(Stream)"/>
    public static short? ReadNullableInt16(this Stream stream) { return stream.ReadInt8() == 2 ? stream.ReadInt16() : null; }
    /// <inheritdoc cref="Write(Stream, short)" />
    public static void Write(this Stream stream, short? s)
    {
        // Marker 2 precedes a present short, and a single 0 byte stands for null.
        // ReadNullableInt16 treats any marker other than 2 as null.
        if ( s.HasValue )
        {
            stream.Write((byte)2);
            stream.Write(s.Value);
        }
        else stream.Write((byte)0);
    }
    /// <summary>
    /// 读取数据
    /// </summary>
    public static ushort ReadUInt16(this Stream stream)
    {
        var buffer = new byte[2];
        stream.ReadExactly(buffer, 0, buffer.Length);
        return BitConverter.ToUInt16(buffer, 0);
    }
    /// <inheritdoc cref="Write(Stream, short)"/>
    public static void Write(this Stream stream, ushort s)
    {
        var buffer = BitConverter.GetBytes(s);
        stream.Write(buffer, 0, 2);
    }
    /// <inheritdoc cref="ReadInt16(Stream)"/>
    public static ushort? ReadNullableUInt16(this Stream stream) { return stream.ReadInt8() == 2 ? stream.ReadUInt16() : null; }
    /// <inheritdoc cref="Write(Stream, short)" />
    public static void Write(this Stream stream, ushort? s)
    {
        if ( s.HasValue )
        {
            stream.Write((byte)2);
            stream.Write(s.Value);
        }
        else stream.Write((byte)0);
    }
    /// <summary>
    /// 读取数据
    /// </summary>
    public static int ReadInt32(this Stream stream)
    {
        // Same framing as ReadInt16 with four bytes. ReadDecimal and the enum serializer build on
        // this method.
        var buffer = new byte[4];
        stream.ReadExactly(buffer, 0, buffer.Length);
        return BitConverter.ToInt32(buffer, 0);
    }
    /// <inheritdoc cref="Write(Stream, int)"/>
    public static void Write(this Stream stream, int i)
    {
        var buffer = BitConverter.GetBytes(i);
        stream.Write(buffer, 0, 4);
    }
    /// <inheritdoc cref="ReadInt32(Stream)"/>
    public static int? ReadNullableInt32(this Stream stream) { return stream.ReadInt8() == 4 ? stream.ReadInt32() : null; }
    /// <inheritdoc cref="Write(Stream, int)" />
    public static void Write(this Stream stream, int? i)
    {
        // Nullable int uses marker 4, so data written as int? cannot be read back as short? or
        // long?: the marker sizes must match.
        if ( i.HasValue )
        {
            stream.Write((byte)4);
            stream.Write(i.Value);
        }
        else stream.Write((byte)0);
    }
    /// <summary>
    /// 读取数据
    /// </summary>
    public static long ReadInt64(this Stream stream)
    {
        var buffer = new byte[8];
        stream.ReadExactly(buffer, 0, buffer.Length);
        return BitConverter.ToInt64(buffer, 0);
    }
    /// <inheritdoc cref="Write(Stream, long)" />
    public static void Write(this Stream stream, long l)
    {
        var buffer = BitConverter.GetBytes(l);
        stream.Write(buffer, 0, buffer.Length);
    }
    /// <inheritdoc cref="ReadInt64(Stream)"/>
    public static long? ReadNullableInt64(this Stream stream) { return stream.ReadInt8() == 8 ? stream.ReadInt64() : null; }
    /// <inheritdoc cref="Write(Stream, int)" />
    public static void Write(this Stream stream, long? l)
    {
        if ( l.HasValue )
        {
            // Marker 8 is shared by long?, ulong?, double? and DateTime?, so the marker gives only
            // the size; the reader must know which type comes next.
            stream.Write((byte)8);
            stream.Write(l.Value);
        }
        else stream.Write((byte)0);
    }

    /// <summary>
    /// 读取数据
    /// </summary>
    public static uint ReadUInt32(this Stream stream)
    {
        var buffer = new byte[4];
        stream.ReadExactly(buffer, 0, buffer.Length);
        return BitConverter.ToUInt32(buffer, 0);
    }
    /// <inheritdoc cref="Write(Stream, uint)"/>
    public static void Write(this Stream stream, uint ui)
    {
        var buffer = BitConverter.GetBytes(ui);
        stream.Write(buffer, 0, buffer.Length);
    }
    /// <inheritdoc cref="ReadInt32(Stream)"/>
    public static uint? ReadNullableUInt32(this Stream stream) { return stream.ReadInt8() == 4 ? stream.ReadUInt32() : null; }
    /// <inheritdoc cref="Write(Stream, int)" />
    public static void Write(this Stream stream, uint? ui)
    {
        if ( ui.HasValue )
        {
            // uint? shares marker 4 with int? and float?, so here too the marker does not identify
            // the type.
            stream.Write((byte)4);
            stream.Write(ui.Value);
        }
        else stream.Write((byte)0);
    }
    /// <summary>
    /// 读取数据
    /// </summary>
    public static ulong ReadUInt64(this Stream stream)
    {
        var buffer = new byte[8];
        stream.ReadExactly(buffer, 0, buffer.Length);
        return BitConverter.ToUInt64(buffer, 0);
    }
    /// <inheritdoc cref="Write(Stream, long)" />
    public static void Write(this Stream stream, ulong ul)
    {
        var buffer = BitConverter.GetBytes(ul);
        stream.Write(buffer, 0, buffer.Length);
    }
    /// <inheritdoc cref="ReadInt64(Stream)"/>
    public static ulong? ReadNullableUInt64(this Stream stream) { return stream.ReadInt8() == 8 ? stream.ReadUInt64() : null; }
    /// <inheritdoc cref="Write(Stream, int)" />
    public static void Write(this Stream stream, ulong? ul)
    {
        if ( ul.HasValue )
        {
            stream.Write((byte)8);
            stream.Write(ul.Value);
        }
        else stream.Write((byte)0);
    }

    /// <summary>
    /// 读取数据
    /// </summary>
    public static float ReadFloat(this Stream stream)
    {
        var buffer = new byte[4];
        stream.ReadExactly(buffer, 0, buffer.Length);
        return BitConverter.ToSingle(buffer, 0);
    }
    /// <inheritdoc cref="Write(Stream, float)" />
    public static void Write(this Stream stream, float f)
    {
        var buffer = BitConverter.GetBytes(f);
        stream.Write(buffer, 0, buffer.Length);
    }
    /// <inheritdoc cref="ReadFloat(Stream)"/>
    public static float? ReadNullableFloat(this Stream stream) { return stream.ReadInt8() == 4 ? stream.ReadFloat() : null; }
    /// <inheritdoc cref="Write(Stream, int)" />
    public static void Write(this Stream stream, float? f)
    {
        if ( f.HasValue )
        {
            stream.Write((byte)4);
            stream.Write(f.Value);
        }
        else stream.Write((byte)0);
    }
    /// <summary>
    /// 读取数据
    /// </summary>
    public static double ReadDouble(this Stream stream)
    {
        var buffer = new byte[8];
        stream.ReadExactly(buffer, 0, buffer.Length);
        return BitConverter.ToDouble(buffer, 0);
    }
    /// <inheritdoc cref="Write(Stream, double)" />
    public static void Write(this Stream stream, double d)
    {
        var buffer = BitConverter.GetBytes(d);
        stream.Write(buffer, 0, buffer.Length);
    }
    /// <inheritdoc cref="ReadDouble(Stream)"/>
    public static double? ReadNullableDouble(this Stream stream) { return stream.ReadInt8() == 8 ? stream.ReadDouble() : null; }
    /// <inheritdoc cref="Write(Stream, double)" />
    public static void Write(this Stream stream, double? d)
    {
        if ( d.HasValue )
        {
            stream.Write((byte)8);
            stream.Write(d.Value);
        }
        else stream.Write((byte)0);
    }

    /// <summary>
    /// 读取数据
    /// </summary>
    public static decimal ReadDecimal(this Stream stream)
    {
        // A decimal is stored as the four 32-bit integers from decimal.GetBits, 16 bytes in all.
        // The first three are the low, middle and high parts of the 96-bit integer, and the fourth
        // is the flags word with sign and scale. The decimal constructor rejects a flags word that
        // is not valid.
        var bits = new int[4];
        for ( var i = 0; i < 4; i++ ) bits[i] = stream.ReadInt32();
        return new decimal(bits);
    }
    /// <inheritdoc cref="Write(Stream, decimal)" />
    public static void Write(this Stream stream, decimal d)
    {
        foreach ( var i in decimal.GetBits(d) ) stream.Write(i);
    }
    /// <inheritdoc cref="ReadDecimal(Stream)"/>
    public static decimal? ReadNullableDecimal(this Stream stream) { return stream.ReadInt8() == 16 ? stream.ReadDecimal() : null; }
    /// <inheritdoc cref="Write(Stream, decimal)" />
    public static void Write(this Stream stream, decimal? d)
    {
        if ( d.HasValue )
        {
            // Marker 16 matches the 16 bytes of the four GetBits integers written after it.
            stream.Write((byte)16);
            stream.Write(d.Value);
        }
        else stream.Write((byte)0);
    }

    /// <summary>
    /// 读取字符数据
    /// </summary>
    public static string ReadString(this Stream stream)
    {
        // A string is a signed 16-bit byte count followed by that many UTF-8 bytes. Any negative
        // count means null and 0 means empty, so at most 32767 bytes fit. The count is in bytes,
        // not characters: "中" takes 3 bytes.
        var length = stream.ReadInt16();
        if ( length == 0 ) return string.Empty;
        if ( length < 0 ) return null;
        var buffer = new byte[length];
        stream.ReadExactly(buffer, 0, length);
        return Encoding.UTF8.GetString(buffer);
    }
    /// <summary>
    /// 读取定长字符数据
    /// </summary>
    public static string ReadString(this Stream stream, int fixedLength)
    {
        // Always consumes exactly fixedLength bytes, then decodes only up to the first zero byte,
        // so text written by the fixed-length Write comes back without its padding. A field filled
        // completely by text has no zero and is decoded whole.
        var buffer = new byte[fixedLength];
        stream.ReadExactly(buffer, 0, fixedLength);
        // 查找并忽略仅填充字符（末尾的0）
        int i;
        for ( i = 0; i < fixedLength; i++ )
        {
            if ( buffer[i] == 0 )
            {
                break;
            }
        }
        if ( i == 0 ) return string.Empty;
        return Encoding.UTF8.GetString(buffer, 0, i);
    }
    /// <inheritdoc cref="Write(Stream, string)" />
    public static void Write(this Stream stream, string s)
    {
        // Null is written as the count -1 with no bytes after it, and ReadString maps that back to
        // null.
        if ( s is null )
        {
            stream.Write((short)-1);
            return;
        }
        var buffer = Encoding.UTF8.GetBytes(s);
        // The byte count must fit a short: text over 32767 bytes throws OverflowException rather
        // than writing a wrong count.
        stream.Write(checked((short)buffer.Length));
        stream.Write(buffer, 0, buffer.Length);
    }
    /// <summary>
    /// 写入定长字符数据
    /// </summary>
    public static void Write(this Stream stream, string s, int fixedLength)
    {
        // The new buffer starts zero-filled, so everything after the text is zero padding. Text
        // longer than fixedLength bytes is cut at that byte count, which can split a multi-byte
        // UTF-8 character. Text of exactly fixedLength bytes is written with no zero after it.
        // fixedLength must be at least 1, because buffer[0] is written even for null or empty
        // text.
        var buffer = new byte[fixedLength];
        buffer[0] = 0;
        if ( !string.IsNullOrEmpty(s) )
        {
            var temp = Encoding.UTF8.GetBytes(s);
            if ( temp.Length > fixedLength )
                Array.Copy(temp, 0, buffer, 0, fixedLength);
            else
            {
                Array.Copy(temp, 0, buffer, 0, temp.Length);
                if ( temp.Length < fixedLength ) buffer[temp.Length] = 0;
            }
        }
        stream.Write(buffer, 0, fixedLength);
    }
    /// <summary>
    /// 读取二进制数据
    /// </summary>
    public static byte[] ReadBytes(this Stream stream)
    {
        // Same framing as ReadString without decoding: a negative count gives null and 0 gives an
        // empty array.
        var length = stream.ReadInt16();
        if ( length == 0 ) return new byte[0];
        if ( length < 0 ) return null;
        var buffer = new byte[length];
        stream.ReadExactly(buffer, 0, length);
        return buffer;
    }
    /// <summary>
    /// 写入二进制数据
    /// </summary>
    public static void Write(this Stream stream, byte[] bytes)
    {
        // A call written as stream.Write(array) binds to Stream's own Write(ReadOnlySpan<byte>)
        // overload, because C# picks applicable instance methods before extension methods; that
        // overload writes raw bytes with no length. Reaching this framed version takes an explicit
        // Extensions.Write(stream, array) call. The checked cast throws OverflowException for
        // arrays over 32767 bytes before anything is written.
        if ( bytes is null ) stream.Write((short)-1);
        else
        {
            var length = checked((short)bytes.Length);
            stream.Write(length);
            if ( length > 0 ) stream.Write(bytes, 0, length);
        }
    }
    /// <summary>
    /// 读取数据
    /// </summary>
    public static bool ReadBool(this Stream stream)
    {
        // Reads one byte. BitConverter.ToBoolean treats any non-zero byte as true, while
        // Write(bool) always writes 1 or 0.
        var bytes = new byte[1];
        stream.ReadExactly(bytes, 0, bytes.Length);
        return BitConverter.ToBoolean(bytes, 0);
    }
    /// <inheritdoc cref="Write(Stream, DateTime)" />
    public static void Write(this Stream stream, bool b)
    {
        var buffer = BitConverter.GetBytes(b);
        stream.Write(buffer, 0, buffer.Length);
    }
    /// <inheritdoc cref="ReadBool(Stream)"/>
    public static bool? ReadNullableBool(this Stream stream) { return stream.ReadInt8() == 1 ? stream.ReadBool() : null; }
    /// <inheritdoc cref="Write(Stream, bool)" />
    public static void Write(this Stream stream, bool? b)
    {
        if ( b.HasValue )
        {
            // Marker 1 matches the single byte that BitConverter.GetBytes(bool) produces.
            stream.Write((byte)1);
            stream.Write(b.Value);
        }
        else stream.Write((byte)0);
    }
    /// <summary>
    /// 读取数据
    /// </summary>
    public static DateTime ReadDateTime(this Stream stream)
    {
        // A date travels as the OLE Automation double from ToOADate, 8 bytes. DateTimeKind is not
        // stored, so values always come back with Kind Unspecified. default(DateTime) comes back
        // as the OLE base date rather than as default.
        var bytes = new byte[8];
        stream.ReadExactly(bytes, 0, bytes.Length);
        return DateTime.FromOADate(BitConverter.ToDouble(bytes, 0));
    }
    /// <inheritdoc cref="Write(Stream, DateTime)" />
    public static void Write(this Stream stream, DateTime datetime)
    {
        var bytes = BitConverter.GetBytes(datetime.ToOADate());
        stream.Write(bytes, 0, bytes.Length);
    }
    /// <inheritdoc cref="ReadDateTime(Stream)"/>
    public static DateTime? ReadNullableDateTime(this Stream stream) { return stream.ReadInt8() == 8 ? stream.ReadDateTime() : null; }
    /// <inheritdoc cref="Write(Stream, DateTime)" />
    public static void Write(this Stream stream, DateTime? datetime)
    {
        if ( datetime.HasValue )
        {
            stream.Write((byte)8);
            stream.Write(datetime.Value);
        }
        else stream.Write((byte)0);
    }
    #endregion
    #region Object
    /// <summary>
    /// 读取对象
    /// </summary>
    public static T Read<T>(this Stream stream)
    {
        // Builds a serializer tree for T on every call and reads with it. No presence flag is read
        // for T itself, only for nullable fields inside it. If no serializer can be built for T,
        // SerializationException is thrown.
        if ( ObjectSerializer.TryBuild(typeof(T), out var result) ) return (T)result.OnLoad(stream);
        throw new SerializationException(typeof(T));
    }
    /// <summary>
    /// 写入对象
    /// </summary>
    public static void Write<T>(this Stream stream, T obj)
    {
        // If no serializer can be built for T, nothing is written and no error is raised; a later
        // Read<T> of that type then throws. T is the static type, so an object passed through a
        // base-typed variable is written with only the fields of the base type.
        if ( ObjectSerializer.TryBuild(typeof(T), out var result) ) result.OnSave(stream, obj);
    }
    #endregion

    #endregion

    #region 异步方法
    #region Stream
    /// <summary>
    /// 读取数据
    /// </summary>
    public static async Task<byte> ReadInt8Async(this Stream stream)
    {
        // Unlike ReadInt8, this uses ReadExactlyAsync, so an ended stream throws
        // EndOfStreamException instead of giving 255. Apart from that, each async method here
        // writes and reads the same bytes as its synchronous counterpart.
        var buffer = new byte[1];
        await stream.ReadExactlyAsync(buffer, 0, buffer.Length);
        return buffer[0];
    }
    /// <summary>
    /// 写入数据
    /// </summary>
    public static async Task WriteAsync(this Stream stream, byte b)
    {
        // A one-byte array is allocated so the call goes to Stream.WriteAsync with an offset and a
        // count.
        var bytes = new[] { b };
        await stream.WriteAsync(bytes, 0, bytes.Length);
    }
    /// <inheritdoc cref="ReadInt8(Stream)"/>
    public static async Task<byte?> ReadNullableInt8Async(this Stream stream)
    {
        // Marker 1 followed by the byte, as in the synchronous ReadNullableInt8.
        if ( await stream.ReadInt8Async() == 1 ) return await stream.ReadInt8Async();
        return null;
    }
    /// <inheritdoc cref="Write(Stream, byte)" />
    public static async Task WriteAsync(this Stream stream, byte? b)
    {
        if ( b.HasValue )
        {
            await stream.WriteAsync((byte)1);
            await stream.WriteAsync(b.Value);
        }
        else await stream.WriteAsync((byte)0);
    }

    /// <summary>
    /// 读取数据
    /// </summary>
    public static async Task<short> ReadInt16Async(this Stream stream)
    {
        var buffer = new byte[2];
        await stream.ReadExactlyAsync(buffer, 0, buffer.Length);
        return BitConverter.ToInt16(buffer, 0);
    }
    /// <inheritdoc cref="Write(Stream, short)"/>
    public static async Task WriteAsync(this Stream stream, short s)
    {
        var buffer = BitConverter.GetBytes(s);
        await stream.WriteAsync(buffer, 0, buffer.Length);
    }
    /// <inheritdoc cref="ReadInt16(Stream)"/>
    public static async Task<short?> ReadNullableInt16Async(this Stream stream) { return await stream.ReadInt8Async() == 2 ? await stream.ReadInt16Async() : null; }
    /// <inheritdoc cref="Write(Stream, short)" />
    public static async Task WriteAsync(this Stream stream, short? s)
    {
        if ( s.HasValue )
        {
            await stream.WriteAsync((byte)2);
            await stream.WriteAsync(s.Value);
        }
        else await stream.WriteAsync((byte)0);
    }

    /// <inheritdoc cref="ReadInt16(Stream)"/>
    public static async Task<ushort> ReadUInt16Async(this Stream stream)
    {
        var buffer = new byte[2];
        await stream.ReadExactlyAsync(buffer, 0, buffer.Length);
        return BitConverter.ToUInt16(buffer, 0);
    }
    /// <inheritdoc cref="Write(Stream, short)"/>
    public static async Task WriteAsync(this Stream stream, ushort s)
    {
        var buffer = BitConverter.GetBytes(s);
        await stream.WriteAsync(buffer, 0, buffer.Length);
    }
    /// <inheritdoc cref="ReadInt16(Stream)"/>
    public static async Task<ushort?> ReadNullableUInt16Async(this Stream stream) { return await stream.ReadInt8Async() == 2 ? await stream.ReadUInt16Async() : null; }
    /// <inheritdoc cref="Write(Stream, short)" />
    public static async Task WriteAsync(this Stream stream, ushort? s)
    {
        if ( s.HasValue )
        {
            await stream.WriteAsync((byte)2);
            await stream.WriteAsync(s.Value);
        }
        else await stream.WriteAsync((byte)0);
    }
    /// <inheritdoc cref="ReadInt32(Stream)"/>
    public static async Task<int> ReadInt32Async(this Stream stream)
    {
        var buffer = new byte[4];
        await stream.ReadExactlyAsync(buffer, 0, buffer.Length);
        return BitConverter.ToInt32(buffer, 0);
    }
    /// <inheritdoc cref="Write(Stream, int)"/>
    public static async Task WriteAsync(this Stream stream, int i)
    {
        var buffer = BitConverter.GetBytes(i);
        await stream.WriteAsync(buffer, 0, buffer.Length);
    }
    /// <inheritdoc cref="ReadInt32(Stream)"/>
    public static async Task<int?> ReadNullableInt32Async(this Stream stream) { return await stream.ReadInt8Async() == 4 ? await stream.ReadInt32Async() : null; }
    /// <inheritdoc cref="Write(Stream, int)" />
    public static async Task WriteAsync(this Stream stream, int? i)
    {
        if ( i.HasValue )
        {
            await stream.WriteAsync((byte)4);
            await stream.WriteAsync(i.Value);
        }
        else await stream.WriteAsync((byte)0);
    }

    /// <inheritdoc cref="ReadInt64(Stream)"/>
    public static async Task<long> ReadInt64Async(this Stream stream)
    {
        var buffer = new byte[8];
        await stream.ReadExactlyAsync(buffer, 0, buffer.Length);
        return BitConverter.ToInt64(buffer, 0);
    }
    /// <inheritdoc cref="Write(Stream, long)" />
    public static async Task WriteAsync(this Stream stream, long l)
    {
        var buffer = BitConverter.GetBytes(l);
        await stream.WriteAsync(buffer, 0, buffer.Length);
    }
    /// <inheritdoc cref="ReadInt64(Stream)"/>
    public static async Task<long?> ReadNullableInt64Async(this Stream stream) { return await stream.ReadInt8Async() == 8 ? await stream.ReadInt64Async() : null; }
    /// <inheritdoc cref="Write(Stream, int)" />
    public static async Task WriteAsync(this Stream stream, long? l)
    {
        if ( l.HasValue )
        {
            await stream.WriteAsync((byte)8);
            await stream.WriteAsync(l.Value);
        }
        else await stream.WriteAsync((byte)0);
    }

    /// <inheritdoc cref="ReadUInt32(Stream)"/>
    public static async Task<uint> ReadUInt32Async(this Stream stream)
    {
        var buffer = new byte[4];
        await stream.ReadExactlyAsync(buffer, 0, buffer.Length);
        return BitConverter.ToUInt32(buffer, 0);
    }
    /// <inheritdoc cref="Write(Stream, uint)"/>
    public static async Task WriteAsync(this Stream stream, uint ui)
    {
        var buffer = BitConverter.GetBytes(ui);
        await stream.WriteAsync(buffer, 0, buffer.Length);
    }
    /// <inheritdoc cref="ReadInt32(Stream)"/>
    public static async Task<uint?> ReadNullableUInt32Async(this Stream stream) { return await stream.ReadInt8Async() == 4 ? await stream.ReadUInt32Async() : null; }
    /// <inheritdoc cref="Write(Stream, int)" />
    public static async Task WriteAsync(this Stream stream, uint? ui)
    {
        if ( ui.HasValue )
        {
            await stream.WriteAsync((byte)4);
            await stream.WriteAsync(ui.Value);
        }
        else await stream.WriteAsync((byte)0);
    }

    /// <inheritdoc cref="ReadUInt64(Stream)"/>
    public static async Task<ulong> ReadUInt64Async(this Stream stream)
    {
        var buffer = new byte[8];
        await stream.ReadExactlyAsync(buffer, 0, buffer.Length);
        return BitConverter.ToUInt64(buffer, 0);
    }
    /// <inheritdoc cref="Write(Stream, long)" />
    public static async Task WriteAsync(this Stream stream, ulong ul)
    {
        var buffer = BitConverter.GetBytes(ul);
        await stream.WriteAsync(buffer, 0, buffer.Length);
    }
    /// <inheritdoc cref="ReadInt64(Stream)"/>
    public static async Task<ulong?> ReadNullableUInt64Async(this Stream stream) { return await stream.ReadInt8Async() == 8 ? await stream.ReadUInt64Async() : null; }
    /// <inheritdoc cref="Write(Stream, int)" />
    public static async Task WriteAsync(this Stream stream, ulong? ul)
    {
        if ( ul.HasValue )
        {
            await stream.WriteAsync((byte)8);
            await stream.WriteAsync(ul.Value);
        }
        else await stream.WriteAsync((byte)0);
    }

    /// <summary>
    /// 读取数据
    /// </summary>
    public static async Task<float> ReadFloatAsync(this Stream stream)
    {
        var buffer = new byte[4];
        await stream.ReadExactlyAsync(buffer, 0, buffer.Length);
        return BitConverter.ToSingle(buffer, 0);
    }
    /// <inheritdoc cref="Write(Stream, float)" />
    public static async Task WriteAsync(this Stream stream, float f)
    {
        var buffer = BitConverter.GetBytes(f);
        await stream.WriteAsync(buffer, 0, buffer.Length);
    }
    /// <inheritdoc cref="ReadFloat(Stream)"/>
    public static async Task<float?> ReadNullableFloatAsync(this Stream stream) { return await stream.ReadInt8Async() == 4 ? await stream.ReadFloatAsync() : null; }
    /// <inheritdoc cref="Write(Stream, int)" />
    public static async Task WriteAsync(this Stream stream, float? f)
    {
        if ( f.HasValue )
        {
            await stream.WriteAsync((byte)4);
            await stream.WriteAsync(f.Value);
        }
        else await stream.WriteAsync((byte)0);
    }

    /// <inheritdoc cref="ReadDouble(Stream)"/>
    public static async Task<double> ReadDoubleAsync(this Stream stream)
    {
        var buffer = new byte[8];
        await stream.ReadExactlyAsync(buffer, 0, buffer.Length);
        return BitConverter.ToDouble(buffer, 0);
    }
    /// <inheritdoc cref="Write(Stream, double)" />
    public static async Task WriteAsync(this Stream stream, double d)
    {
        var buffer = BitConverter.GetBytes(d);
        await stream.WriteAsync(buffer, 0, buffer.Length);
    }
    /// <inheritdoc cref="ReadDouble(Stream)"/>
    public static async Task<double?> ReadNullableDoubleAsync(this Stream stream) { return await stream.ReadInt8Async() == 8 ? await stream.ReadDoubleAsync() : null; }
    /// <inheritdoc cref="Write(Stream, double)" />
    public static async Task WriteAsync(this Stream stream, double? d)
    {
        if ( d.HasValue )
        {
            await stream.WriteAsync((byte)8);
            await stream.WriteAsync(d.Value);
        }
        else await stream.WriteAsync((byte)0);
    }

    /// <inheritdoc cref="ReadDecimal(Stream)"/>
    public static async Task<decimal> ReadDecimalAsync(this Stream stream)
    {
        var bits = new int[4];
        // Reads the four GetBits integers one at a time, in the order WriteAsync(decimal) writes
        // them.
        for ( var i = 0; i < 4; i++ ) bits[i] = await stream.ReadInt32Async();
        return new decimal(bits);
    }
    /// <inheritdoc cref="Write(Stream, decimal)" />
    public static async Task WriteAsync(this Stream stream, decimal d)
    {
        foreach ( var i in decimal.GetBits(d) ) await stream.WriteAsync(i);
    }
    /// <inheritdoc cref="ReadDecimal(Stream)"/>
    public static async Task<decimal?> ReadNullableDecimalAsync(this Stream stream) { return await stream.ReadInt8Async() == 16 ? await stream.ReadDecimalAsync() : null; }
    /// <inheritdoc cref="Write(Stream, decimal)" />
    public static async Task WriteAsync(this Stream stream, decimal? d)
    {
        if ( d.HasValue )
        {
            await stream.WriteAsync((byte)16);
            await stream.WriteAsync(d.Value);
        }
        else await stream.WriteAsync((byte)0);
    }
    /// <inheritdoc cref="ReadString(Stream)"/>
    public static async Task<string> ReadStringAsync(this Stream stream)
    {
        // Same framing as ReadString: a negative count gives null, 0 gives an empty string, and
        // anything else is read as that many UTF-8 bytes.
        var length = await stream.ReadInt16Async();
        if ( length == 0 ) return string.Empty;
        if ( length < 0 ) return null;
        var buffer = new byte[length];
        await stream.ReadExactlyAsync(buffer, 0, length);
        return Encoding.UTF8.GetString(buffer);
    }
    /// <summary>
    /// 读取定长字符数据
    /// </summary>
    /// <param name="stream">流</param>
    /// <param name="fixedLength">字符长度</param>
    /// <returns>读取到的数据</returns>
    public static async Task<string> ReadStringAsync(this Stream stream, int fixedLength)
    {
        // Consumes all fixedLength bytes and decodes up to the first zero byte, as the synchronous
        // version does.
        var buffer = new byte[fixedLength];
        await stream.ReadExactlyAsync(buffer, 0, fixedLength);
        int i;
        for ( i = 0; i < fixedLength; i++ )
        {
            if ( buffer[i] == 0 ) break;
        }
        if ( i == 0 ) return string.Empty;
        return Encoding.UTF8.GetString(buffer, 0, i);
    }
    /// <inheritdoc cref="Write(Stream, string)" />
    public static async Task WriteAsync(this Stream stream, string s)
    {
        // Same framing as Write(string): -1 for null, otherwise a checked 16-bit byte count that
        // throws OverflowException above 32767 bytes.
        if ( s is null ) await stream.WriteAsync((short)-1);
        else
        {
            var buffer = Encoding.UTF8.GetBytes(s);
            await stream.WriteAsync(checked((short)buffer.Length));
            await stream.WriteAsync(buffer, 0, buffer.Length);
        }
    }
    /// <summary>
    /// 写入定长字符数据
    /// </summary>
    public static async Task WriteAsync(this Stream stream, string s, int fixedLength)
    {
        // Zero-padded or truncated to fixedLength bytes as in the synchronous version; fixedLength
        // must be at least 1 because buffer[0] is always written.
        var buffer = new byte[fixedLength];
        buffer[0] = 0;
        if ( !string.IsNullOrEmpty(s) )
        {
            var temp = Encoding.UTF8.GetBytes(s);
            if ( temp.Length > fixedLength )
                Array.Copy(temp, 0, buffer, 0, fixedLength);
            else
            {
                Array.Copy(temp, 0, buffer, 0, temp.Length);
                if ( temp.Length < fixedLength ) buffer[temp.Length] = 0;
            }
        }
        await stream.WriteAsync(buffer, 0, fixedLength);
    }
    /// <inheritdoc cref="ReadBytes(Stream)"/>
    public static async Task<byte[]> ReadBytesAsync(this Stream stream)
    {
        var length = await stream.ReadInt16Async();
        if ( length == 0 ) return new byte[0];
        if ( length < 0 ) return null;
        var buffer = new byte[length];
        await stream.ReadExactlyAsync(buffer, 0, length);
        return buffer;
    }
    /// <summary>
    /// 写入二进制数据
    /// </summary>
    public static async Task WriteAsync(this Stream stream, byte[] bytes)
    {
        // A call written as stream.WriteAsync(array) binds to Stream's own
        // WriteAsync(ReadOnlyMemory<byte>, CancellationToken) instance overload, with its token
        // defaulted, so this length-prefixed version needs an explicit
        // Extensions.WriteAsync(stream, array) call.
        if ( bytes is null ) await stream.WriteAsync((short)-1);
        else
        {
            var length = checked((short)bytes.Length);
            await stream.WriteAsync(length);
            if ( length > 0 ) await stream.WriteAsync(bytes, 0, length);
        }
    }
    /// <summary>
    /// 读取数据
    /// </summary>
    public static async Task<bool> ReadBoolAsync(this Stream stream)
    {
        var buffer = new byte[1];
        await stream.ReadExactlyAsync(buffer, 0, buffer.Length);
        return BitConverter.ToBoolean(buffer, 0);
    }
    /// <inheritdoc cref="Write(Stream, bool)"/>
    public static async Task WriteAsync(this Stream stream, bool b)
    {
        var bytes = BitConverter.GetBytes(b);
        await stream.WriteAsync(bytes, 0, bytes.Length);
    }
    /// <inheritdoc cref="ReadBool(Stream)"/>
    public static async Task<bool?> ReadNullableBoolAsync(this Stream stream) { return await stream.ReadInt8Async() == 1 ? await stream.ReadBoolAsync() : null; }
    /// <inheritdoc cref="Write(Stream, bool)" />
    public static async Task WriteAsync(this Stream stream, bool? b)
    {
        if ( b.HasValue )
        {
            await stream.WriteAsync((byte)1);
            await stream.WriteAsync(b.Value);
        }
        else await stream.WriteAsync((byte)0);
    }
    /// <inheritdoc cref="ReadDateTime(Stream)"/>
    public static async Task<DateTime> ReadDateTimeAsync(this Stream stream)
    {
        var buffer = new byte[8];
        await stream.ReadExactlyAsync(buffer, 0, buffer.Length);
        return DateTime.FromOADate(BitConverter.ToDouble(buffer, 0));
    }
    /// <inheritdoc cref="Write(Stream, DateTime)" />
    public static async Task WriteAsync(this Stream stream, DateTime datetime)
    {
        var bytes = BitConverter.GetBytes(datetime.ToOADate());
        await stream.WriteAsync(bytes, 0, bytes.Length);
    }
    /// <inheritdoc cref="ReadDateTime(Stream)"/>
    public static async Task<DateTime?> ReadNullableDateTimeAsync(this Stream stream) { return await stream.ReadInt8Async() == 8 ? await stream.ReadDateTimeAsync() : null; }
    /// <inheritdoc cref="Write(Stream, DateTime)" />
    public static async Task WriteAsync(this Stream stream, DateTime? datetime)
    {
        if ( datetime.HasValue )
        {
            await stream.WriteAsync((byte)8);
            await stream.WriteAsync(datetime.Value);
        }
        else await stream.WriteAsync((byte)0);
    }
    #endregion
    #region Object

    /// <summary>
    /// 读取对象
    /// </summary>
    public static async Task<T> ReadAsync<T>(this Stream stream)
    {
        // Same as Read<T>: the serializer tree is rebuilt on each call, and an unsupported T
        // throws SerializationException.
        if ( ObjectSerializer.TryBuild(typeof(T), out var result) ) return (T)await result.OnLoadAsync(stream);
        throw new SerializationException(typeof(T));
    }
    /// <summary>
    /// 写入对象
    /// </summary>
    public static async Task WriteAsync<T>(this Stream stream, T obj)
    {
        // Same as Write<T>: an unsupported T writes nothing and raises no error.
        if ( ObjectSerializer.TryBuild(typeof(T), out var result) ) await result.OnSaveAsync(stream, obj);
    }
    #endregion

    #endregion

    #endregion

    #region 底层类
    /// <summary>
    /// Base of the per-type serializers that Read&lt;T&gt; and Write&lt;T&gt; build. OnLoad and
    /// OnSave move one value without any presence flag. Nullable tells FieldSerializer to write and
    /// read a one-byte bool before the value, and Strip turns a boxed nullable into the plain value
    /// that OnSave expects.
    /// </summary>
    abstract class Serializer
    {
        /// <summary>
        /// Set at construction and read only by FieldSerializer, so it affects fields, not the
        /// top-level value passed to Read&lt;T&gt; or Write&lt;T&gt;.
        /// </summary>
        public bool Nullable { get; set; }
        /// <summary>
        /// 反解类型为基础类型（去除可空值类型）
        /// <para>此步骤前提是<see cref="Nullable"/>=<see langword="true"/>，且<paramref name="source"/>不为null</para>
        /// </summary>
        public virtual object Strip(object source) { return source; }
        public abstract object OnLoad(Stream stream);
        public abstract Task<object> OnLoadAsync(Stream stream);
        public abstract void OnSave(Stream stream, object obj);
        public abstract Task OnSaveAsync(Stream stream, object obj);
    }
    /// <inheritdoc />
    sealed class EnumSerializer(Type enumType) : Serializer
    {
        /// <summary>
        /// An enum is stored as a 32-bit int through Convert.ToInt32 and rebuilt with
        /// Enum.ToObject. An enum whose underlying type is long and holds a value beyond int range
        /// throws OverflowException when saved. Nullable is left false, so an enum field gets no
        /// presence flag.
        /// </summary>
        private readonly Type _EnumType = enumType;
        /// <inheritdoc />
        public override object Strip(object source) { return Convert.ToInt32(source); }
        /// <inheritdoc />
        public override object OnLoad(Stream stream) { return Enum.ToObject(_EnumType, stream.ReadInt32()); }
        /// <inheritdoc />
        public override async Task<object> OnLoadAsync(Stream stream) { return Enum.ToObject(_EnumType, await stream.ReadInt32Async()); }
        /// <inheritdoc />
        public override void OnSave(Stream stream, object obj) { stream.Write(Convert.ToInt32(obj)); }
        /// <inheritdoc />
        public override async Task OnSaveAsync(Stream stream, object obj) { await stream.WriteAsync(Convert.ToInt32(obj)); }
    }
    /// <inheritdoc />
    sealed class ByteSerializer : Serializer 
    { 
        /// <summary>
        /// Strip unboxes the field value: a boxed byte? holds a plain byte, so the cast to byte?
        /// and .Value just recover it. The nullable entries of the primitive table reuse these
        /// classes with Nullable set, and the other numeric serializers below follow the same
        /// pattern.
        /// </summary>
        public override object Strip(object source) { return ((byte?)source).Value; } 
        public override object OnLoad(Stream stream) { return stream.ReadInt8(); } 
        public override async Task<object> OnLoadAsync(Stream stream) { return await stream.ReadInt8Async(); } 
        public override void OnSave(Stream stream, object obj) { stream.Write((byte)obj); } 
        public override async Task OnSaveAsync(Stream stream, object obj) { await stream.WriteAsync((byte)obj); } 
    }
    /// <inheritdoc />
    sealed class Int16Serializer : Serializer 
    { 
        public override object Strip(object source) { return ((short?)source).Value; } 
        public override object OnLoad(Stream stream) { return stream.ReadInt16(); } 
        public override async Task<object> OnLoadAsync(Stream stream) { return await stream.ReadInt16Async(); } 
        public override void OnSave(Stream stream, object obj) { stream.Write((short)obj); } 
        public override async Task OnSaveAsync(Stream stream, object obj) { await stream.WriteAsync((short)obj); } 
    }
    /// <inheritdoc />
    sealed class Int32Serializer : Serializer 
    { 
        public override object Strip(object source) { return ((int?)source).Value; } 
        public override object OnLoad(Stream stream) { return stream.ReadInt32(); } 
        public override async Task<object> OnLoadAsync(Stream stream) { return await stream.ReadInt32Async(); } 
        public override void OnSave(Stream stream, object obj) { stream.Write((int)obj); } 
        public override async Task OnSaveAsync(Stream stream, object obj) { await stream.WriteAsync((int)obj); } 
    }
    /// <inheritdoc />
    sealed class UInt32Serializer : Serializer 
    { 
        public override object Strip(object source) { return ((uint?)source).Value; } 
        public override object OnLoad(Stream stream) { return stream.ReadUInt32(); } 
        public override async Task<object> OnLoadAsync(Stream stream) { return await stream.ReadUInt32Async(); } 
        public override void OnSave(Stream stream, object obj) { stream.Write((uint)obj); } 
        public override async Task OnSaveAsync(Stream stream, object obj) { await stream.WriteAsync((uint)obj); } 
    }
    /// <inheritdoc />
    sealed class Int64Serializer : Serializer
    { 
        public override object Strip(object source) { return ((long?)source).Value; } 
        public override object OnLoad(Stream stream) { return stream.ReadInt64(); } 
        public override async Task<object> OnLoadAsync(Stream stream) { return await stream.ReadInt64Async(); } 
        public override void OnSave(Stream stream, object obj) { stream.Write((long)obj); } 
        public override async Task OnSaveAsync(Stream stream, object obj) { await stream.WriteAsync((long)obj); }
    }
    /// <inheritdoc />
    sealed class UInt64Serializer : Serializer 
    { 
        public override object Strip(object source) { return ((ulong?)source).Value; } 
        public override object OnLoad(Stream stream) { return stream.ReadUInt64(); } 
        public override async Task<object> OnLoadAsync(Stream stream) { return await stream.ReadUInt64Async(); } 
        public override void OnSave(Stream stream, object obj) { stream.Write((ulong)obj); } 
        public override async Task OnSaveAsync(Stream stream, object obj) { await stream.WriteAsync((ulong)obj); } 
    }
    /// <inheritdoc />
    sealed class DoubleSerializer : Serializer 
    { 
        public override object Strip(object source) { return ((double?)source).Value; } 
        public override object OnLoad(Stream stream) { return stream.ReadDouble(); } 
        public override async Task<object> OnLoadAsync(Stream stream) { return await stream.ReadDoubleAsync(); } 
        public override void OnSave(Stream stream, object obj) { stream.Write((double)obj); } 
        public override async Task OnSaveAsync(Stream stream, object obj) { await stream.WriteAsync((double)obj); } 
    }
    /// <inheritdoc />
    sealed class FloatSerializer : Serializer 
    { 
        public override object Strip(object source) { return ((float?)source).Value; } 
        public override object OnLoad(Stream stream) { return stream.ReadFloat(); } 
        public override async Task<object> OnLoadAsync(Stream stream) { return await stream.ReadFloatAsync(); } 
        public override void OnSave(Stream stream, object obj) { stream.Write((float)obj); } 
        public override async Task OnSaveAsync(Stream stream, object obj) { await stream.WriteAsync((float)obj); } 
    }
    /// <inheritdoc />
    sealed class DecimalSerializer : Serializer 
    { 
        public override object Strip(object source) { return ((decimal?)source).Value; } 
        public override object OnLoad(Stream stream) { return stream.ReadDecimal(); } 
        public override async Task<object> OnLoadAsync(Stream stream) { return await stream.ReadDecimalAsync(); } 
        public override void OnSave(Stream stream, object obj) { stream.Write((decimal)obj); } 
        public override async Task OnSaveAsync(Stream stream, object obj) { await stream.WriteAsync((decimal)obj); } 
    }
    /// <inheritdoc />
    sealed class StringSerializer : Serializer 
    { 
        /// <summary>
        /// Nullable stays false for strings, because ReadString and Write(string) already encode
        /// null as the length -1.
        /// </summary>
        public override object OnLoad(Stream stream) { return stream.ReadString(); } 
        public override async Task<object> OnLoadAsync(Stream stream) { return await stream.ReadStringAsync(); } 
        public override void OnSave(Stream stream, object obj) { stream.Write((string)obj); }
        public override async Task OnSaveAsync(Stream stream, object obj) { await stream.WriteAsync((string)obj); }
    }
    /// <inheritdoc />
    sealed class BooleanSerializer : Serializer 
    { 
        public override object Strip(object source) { return ((bool?)source).Value; } 
        public override object OnLoad(Stream stream) { return stream.ReadBool(); } 
        public override async Task<object> OnLoadAsync(Stream stream) { return await stream.ReadBoolAsync(); } 
        public override void OnSave(Stream stream, object obj) { stream.Write((bool)obj); } 
        public override async Task OnSaveAsync(Stream stream, object obj) { await stream.WriteAsync((bool)obj); } 
    }
    /// <inheritdoc />
    sealed class DateTimeSerializer : Serializer 
    { 
        public override object Strip(object source) { return ((DateTime?)source).Value; } 
        public override object OnLoad(Stream stream) { return stream.ReadDateTime(); } 
        public override async Task<object> OnLoadAsync(Stream stream) { return await stream.ReadDateTimeAsync(); } 
        public override void OnSave(Stream stream, object obj) { stream.Write((DateTime)obj); } 
        public override async Task OnSaveAsync(Stream stream, object obj) { await stream.WriteAsync((DateTime)obj); } 
    }
    /// <inheritdoc />
    sealed class BytesSerializer : Serializer
    {
        /// <summary>
        /// Byte arrays are found in the primitive table before TryBuild reaches its array branch,
        /// so they use this compact length-prefixed form rather than ArraySerializer. Null is the
        /// length -1, so no presence flag is needed.
        /// </summary>
        public override object OnLoad(Stream stream)
        {
            var length = stream.ReadInt16();
            if ( length < 0 ) return null;
            var bytes = new byte[length];
            if ( length > 0 ) stream.ReadExactly(bytes, 0, length);
            return bytes;
        }
        public override async Task<object> OnLoadAsync(Stream stream)
        {
            // The length prefix is the same 16-bit count that OnSave writes. As in ReadBytes, a
            // value of -1 is treated as null here.
            var length = stream.ReadInt16();
            if ( length < 0 ) return null;
            var bytes = new byte[length];
            if ( length > 0 ) await stream.ReadExactlyAsync(bytes, 0, length);
            return bytes;
        }
        public override void OnSave(Stream stream, object obj)
        {
            // A null array becomes the length -1. The checked cast throws OverflowException for
            // arrays over 32767 bytes before anything is written.
            var bytes = (byte[])obj;
            var length = bytes?.Length ?? -1;
            stream.Write(checked((short)length));
            if ( length > 0 ) stream.Write(bytes, 0, length);
        }
        public override async Task OnSaveAsync(Stream stream, object obj)
        {
            var bytes = (byte[])obj;
            var length = bytes?.Length ?? -1;
            await stream.WriteAsync(checked((short)length));
            if ( length > 0 ) await stream.WriteAsync(bytes, 0, length);
        }
    }
    /// <inheritdoc />
    sealed class ArraySerializer(Type elementType, Serializer elementSerializer) : Serializer
    {
        /// <summary>
        /// Writes a 16-bit element count, then each element through the element serializer, with no
        /// presence flag per element. TryBuild sets Nullable on the array serializer itself, so an
        /// array field gets one flag for the whole array.
        /// </summary>
        private readonly Type _ElementType = elementType;
        private readonly Serializer _ElementSerializer = elementSerializer;
        public override object OnLoad(Stream stream)
        {
            var length = stream.ReadInt16();
            // Array.CreateInstance builds a one-dimensional array of the element type, and the
            // elements are read back in index order, matching OnSave.
            var array = Array.CreateInstance(_ElementType, length);
            if ( length > 0 )
                for ( var i = 0; i < length; i++ ) array.SetValue(_ElementSerializer.OnLoad(stream), i);
            return array;
        }
        public override async Task<object> OnLoadAsync(Stream stream)
        {
            var length = await stream.ReadInt16Async();
            var array = Array.CreateInstance(_ElementType, length);
            if ( length > 0 )
                for ( var i = 0; i < length; i++ ) array.SetValue(await _ElementSerializer.OnLoadAsync(stream), i);
            return array;
        }
        public override void OnSave(Stream stream, object obj)
        {
            var array = (Array)obj;
            var short1 = (short)array.Length;
            stream.Write(short1);
            if ( short1 > 0 )
                for ( var i = 0; i < short1; i++ )
                    _ElementSerializer.OnSave(stream, array.GetValue(i));
        }
        public override async Task OnSaveAsync(Stream stream, object obj)
        {
            var array = (Array)obj;
            var length = array.Length;
            await stream.WriteAsync((short)length);
            if ( length > 0 )
                for ( var i = 0; i < length; i++ )
                    await _ElementSerializer.OnSaveAsync(stream, array.GetValue(i));
        }
    }
    /// <inheritdoc />
    sealed class ObjectSerializer : Serializer
    {
        /// <summary>
        /// Serializes an object as its fields one after another, each through a FieldSerializer, in
        /// the order Type.GetFields returned them when the serializer was built. Reflection does
        /// not specify that order, and no names are stored. Data must therefore be written and read
        /// by the same build of the same type, and adding, removing or reordering fields makes
        /// earlier data unreadable.
        /// </summary>
        private readonly Type _ObjType;
        private readonly FieldSerializer[] _Serializers;
        private ObjectSerializer(Type objType, FieldSerializer[] serializers)
        {
            _ObjType = objType;
            _Serializers = serializers;
        }
        public override object OnLoad(Stream stream)
        {
            // GetSafeUninitializedObject allocates without running any constructor or field
            // initializer. Fields not restored from the stream, such as those whose presence flag
            // was false, stay null or zero.
            var obj = FormatterServices.GetSafeUninitializedObject(_ObjType);
            foreach ( var serializer in _Serializers ) serializer.Load(stream, obj);
            return obj;
        }
        public override async Task<object> OnLoadAsync(Stream stream)
        {
            var obj = FormatterServices.GetSafeUninitializedObject(_ObjType);
            foreach ( var serializer in _Serializers ) await serializer.LoadAsync(stream, obj);
            return obj;
        }
        public override void OnSave(Stream stream, object obj)
        {
            // Fields are written in array order with no type tag or field name, so the reader
            // relies entirely on the same field sequence.
            foreach ( var serializer in _Serializers ) serializer.Save(stream, obj);
        }
        public override async Task OnSaveAsync(Stream stream, object obj)
        {
            foreach ( var serializer in _Serializers ) await serializer.SaveAsync(stream, obj);
        }

        #region 其他方法
        /// <summary>
        /// 创建序列化构造器，<paramref name="serializer"/>中保存该构造器
        /// </summary>
        public static bool TryBuild(Type objType, out Serializer serializer)
        {
            // 1-基础类型
            if ( _PrimativeSerializers.TryGetValue(objType, out var result) )
            {
                // Lookup order matters. The primitive table comes first, so byte[] and the
                // nullable primitives are caught before the array and object branches. Enums then
                // get an EnumSerializer, arrays an ArraySerializer, and everything else a
                // field-by-field ObjectSerializer.
                serializer = result;
                return true;
            }
            if ( objType.IsEnum )
            {
                serializer = new EnumSerializer(objType);
                return true;
            }
            if ( objType.IsArray )
            {
                var elementType = objType.GetElementType();
                // An array is supported only if its element type is. The element lookup recurses
                // through the same rules, so jagged arrays and arrays of objects nest.
                if ( TryBuild(elementType, out result) )
                {
                    serializer = new ArraySerializer(elementType, result) { Nullable = true };
                    return true;
                }
                serializer = null;
                return false;
            }
            // 2-构造器
            // Holds only the types being built on this thread, so a field of a type's own type
            // gets the serializer under construction instead of recursing without end.
            _ObjectSerializers ??= new Dictionary<Type, ObjectSerializer>();
            // A hit here means objType is already being built further up this call chain. The
            // returned serializer's field list may still be incomplete; it is filled in before the
            // outer call returns.
            if ( _ObjectSerializers.TryGetValue(objType, out var obj) )
            {
                serializer = obj;
                return true;
            }
            // 3-生成构造器
            var fields = objType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.GetField | BindingFlags.SetField);
            // GetFields with NonPublic includes this type's private fields, auto-property backing
            // fields among them, but not private fields declared in base classes, so those are
            // neither saved nor restored. Class types are marked Nullable so that fields of that
            // type get a presence flag; structs are not.
            var serializers = new FieldSerializer[fields.Length];
            var built = new ObjectSerializer(objType, serializers) { Nullable = !objType.IsValueType };
            // The serializers array is shared with built, so entries filled in by the loop below
            // become visible through the instance already registered.
            _ObjectSerializers[objType] = built;
            var unrecognizedFields = new List<FieldInfo>();
            for ( var i = 0; i < fields.Length; i++ )
            {
                var field = fields[i];
                // A field whose type cannot be built is collected, and its slot in serializers
                // stays null.
                if ( TryBuild(field.FieldType, out result) )
                    serializers[i] = new FieldSerializer { Field = field, Serializer = result };
                else unrecognizedFields.Add(field);
            }
            // The entry is removed again, so nothing is cached between calls: every Read<T> or
            // Write<T> rebuilds the whole tree.
            _ObjectSerializers.Remove(objType);
            // One unsupported field fails the whole type, and that failure spreads to every type
            // that holds it as a field or array element.
            if ( unrecognizedFields.Count == 0 )
            {
                serializer = built;
                return true;
            }
            serializer = null;
            return false;
        }

        /// <summary>
        /// Shared instances for the supported primitive types and their nullable forms. Types such
        /// as sbyte, ushort and char are not keys here and go on to the later branches, even though
        /// stream methods exist for ushort.
        /// </summary>
        private static readonly Dictionary<Type, Serializer> _PrimativeSerializers = new Dictionary<Type, Serializer>
        {
            { typeof(byte), new ByteSerializer() },
            { typeof(short), new Int16Serializer() },
            { typeof(int), new Int32Serializer() },
            { typeof(uint), new UInt32Serializer() },
            { typeof(long), new Int64Serializer() },
            { typeof(ulong), new UInt64Serializer() },
            { typeof(double), new DoubleSerializer() },
            { typeof(float), new FloatSerializer() },
            { typeof(decimal), new DecimalSerializer() },
            { typeof(string), new StringSerializer() },
            { typeof(DateTime), new DateTimeSerializer() },
            { typeof(bool), new BooleanSerializer() },
            { typeof(byte[]), new BytesSerializer() },
            // 可空基础类型
            { typeof(byte?), new ByteSerializer { Nullable = true } },
            { typeof(short?), new Int16Serializer { Nullable = true } },
            { typeof(int?), new Int32Serializer { Nullable = true } },
            { typeof(uint?), new UInt32Serializer { Nullable = true } },
            { typeof(long?), new Int64Serializer { Nullable = true } },
            { typeof(ulong?), new UInt64Serializer { Nullable = true } },
            { typeof(double?), new DoubleSerializer { Nullable = true } },
            { typeof(float?), new FloatSerializer { Nullable = true } },
            { typeof(decimal?), new DecimalSerializer { Nullable = true } },
            { typeof(DateTime?), new DateTimeSerializer { Nullable = true } },
            { typeof(bool?), new BooleanSerializer { Nullable = true } }
        };
        /// <summary>
        /// [ThreadStatic] gives each thread its own map, so builds running at the same time on
        /// different threads do not see each other's partial serializers. The field starts null on
        /// each thread, which is why TryBuild assigns it with ??= before use.
        /// </summary>
        [ThreadStatic]
        private static Dictionary<Type, ObjectSerializer> _ObjectSerializers;
        #endregion
    }
    /// <inheritdoc />
    sealed class FieldSerializer
    {
        /// <summary>
        /// Pairs one field with the serializer for its declared type and handles the presence flag.
        /// For a Nullable serializer, a bool byte is written before the value: 1 when the value
        /// exists, 0 for null. This flag differs from the size markers used by Write(int?) and
        /// similar methods, so the two formats cannot be mixed.
        /// </summary>
        public FieldInfo Field { get; set; }
        public Serializer Serializer { get; set; }
        #region 保存数据
        /// <summary>
        /// 写入前置字符
        /// </summary>
        private void SavePrefix(Stream stream, bool isNull)
        {
            // Only nullable serializers get the flag; every other type writes its value with
            // nothing in front.
            if ( this.Serializer.Nullable ) stream.Write(!isNull);
        }
        /// <summary>
        /// 写入前置字符
        /// </summary>
        private async Task SavePrefixAsync(Stream stream, bool isNull)
        {
            if ( this.Serializer.Nullable ) await stream.WriteAsync(!isNull);
        }
        #endregion
        #region 读取数据
        /// <summary>
        /// 加载对象
        /// </summary>
        public void Load(Stream stream, object target)
        {
            // When the flag byte is false, nothing more is read for this field, and it keeps
            // whatever the uninitialized object already holds.
            if ( this.Serializer.Nullable )
            {
                if ( stream.ReadBool() ) Field.SetValue(target, this.Serializer.OnLoad(stream));
            }
            else Field.SetValue(target, this.Serializer.OnLoad(stream));
        }
        /// <summary>
        /// 加载对象
        /// </summary>
        public async Task LoadAsync(Stream stream, object target)
        {
            if ( this.Serializer.Nullable )
            {
                if ( await stream.ReadBoolAsync() ) Field.SetValue(target, await this.Serializer.OnLoadAsync(stream));
            }
            else Field.SetValue(target, await this.Serializer.OnLoadAsync(stream));
        }
        public void Save(Stream stream, object target)
        {
            // A present value passes through Strip before OnSave: nullable primitives are unboxed,
            // enums become int, and other types pass unchanged. A null in a field whose serializer
            // is not Nullable, such as a string, is left for that serializer to encode.
            var obj = Field.GetValue(target);
            if ( this.Serializer.Nullable )
            {
                if ( obj is not null )
                {
                    SavePrefix(stream, false);
                    this.Serializer.OnSave(stream, this.Serializer.Strip(obj));
                }
                else SavePrefix(stream, true);
            }
            else this.Serializer.OnSave(stream, obj);
        }
        public async Task SaveAsync(Stream stream, object source)
        {
            // Asynchronous counterpart of Save, writing the same flag byte and value bytes.
            var obj = Field.GetValue(source);
            if ( this.Serializer.Nullable )
            {
                if ( obj is not null )
                {
                    await SavePrefixAsync(stream, false);
                    await this.Serializer.OnSaveAsync(stream, this.Serializer.Strip(obj));
                }
                else await SavePrefixAsync(stream, true);
            }
            else await this.Serializer.OnSaveAsync(stream, obj);
        }
        #endregion
    }
    #endregion
    #region StringBuilder
    /// <summary>
    /// 根据已有项目构造成字符串
    /// </summary>
    /// <typeparam name="T">获取的项目类型</typeparam>
    /// <param name="source">获取的集合</param>
    /// <param name="toString">构造器</param>
    /// <param name="intermediate">中间项</param>
    /// <returns>构造出的字符串</returns>
    public static StringBuilder ToStringBuilder<T>(this IEnumerable<T> source, Func<T, string> toString, char intermediate)
    {
        // The separator is added only when the builder already has text, so an item whose toString
        // returns empty gets no separator before the next item. A null source throws when
        // enumerated.
        var builder = new StringBuilder();
        foreach ( var t in source )
        {
            if ( builder.Length > 0 ) builder.Append(intermediate);
            builder.Append(toString(t));
        }
        return builder;
    }
    /// <summary>
    /// 根据已有项目构造成字符串
    /// </summary>
    /// <typeparam name="T">获取的项目类型</typeparam>
    /// <param name="enumerable">获取的集合</param>
    /// <param name="every">构造每项的方法</param>
    /// <param name="intermediate">中间项字符串构造方法</param>
    /// <returns>构造出的字符串</returns>
    public static StringBuilder ToStringBuilder<T>(this IEnumerable<T> enumerable, Action<StringBuilder, T> every, Action<StringBuilder> intermediate)
    {
        // A flag, not the builder length, decides the separators, so an item that appends nothing
        // still gets intermediate before the next one. A null sequence yields an empty builder.
        var builder = new StringBuilder();
        var count = false;
        if ( enumerable is not null )
            foreach ( var t in enumerable )
            {
                if ( count == true ) intermediate(builder);
                else count = true;
                every(builder, t);
            }
        return builder;
    }

    /// <summary>
    /// 追加集合
    /// </summary>
    /// <param name="builder">构造器</param>
    /// <param name="enumerable">数组</param>
    /// <param name="intermediate">中间项</param>
    /// <returns>构造器</returns>
    public static StringBuilder Append(this StringBuilder builder, IEnumerable enumerable, char intermediate)
    {
        // Each item is appended through Append(object): a null item adds nothing but is still
        // separated. The separator goes only between items, never at either end.
        var c = false;
        foreach ( var obj in enumerable )
        {
            if ( c == true ) builder.Append(intermediate);
            else c = true;
            builder.Append(obj);
        }
        return builder;
    }
    /// <summary>
    /// 追加集合
    /// </summary>
    /// <typeparam name="T">数组项目类型</typeparam>
    /// <param name="builder">构造器</param>
    /// <param name="enumerable">构造的数组</param>
    /// <param name="every">每项成员</param>
    /// <param name="intermediate">中间项</param>
    /// <returns>构造器</returns>
    public static StringBuilder Append<T>(this StringBuilder builder, IEnumerable<T> enumerable, Action<StringBuilder, T> every, Action<StringBuilder> intermediate)
    {
        // Same flag logic as the ToStringBuilder above, but it appends to a builder the caller
        // already holds. Existing text is kept, and no separator is placed between it and the
        // first item.
        var c = false;
        if ( enumerable is not null )
            foreach ( var item in enumerable )
            {
                if ( c is true ) intermediate(builder);
                else c = true;
                every(builder, item);
            }
        return builder;
    }
    /// <summary>
    /// 追加集合
    /// </summary>
    /// <typeparam name="T">数组项目类型</typeparam>
    /// <param name="builder">构造器</param>
    /// <param name="enumerable">构造的数组</param>
    /// <param name="every">每项成员</param>
    public static StringBuilder Append<T>(this StringBuilder builder, IEnumerable<T> enumerable, Action<StringBuilder, T> every)
    {
        // Unlike the overload above, a null enumerable is not checked, so foreach throws
        // NullReferenceException; no separators are added.
        foreach ( var item in enumerable ) every(builder, item);
        return builder;
    }
    /// <summary>
    /// 添加内容
    /// </summary>
    /// <param name="builder">构造器</param>
    /// <param name="expression">表达式</param>
    /// <param name="action">动作</param>
    /// <returns>构造器</returns>
    public static StringBuilder AppendIf(this StringBuilder builder, bool expression, Action<StringBuilder> action)
    {
        if ( expression ) action(builder);
        return builder;
    }
    /// <summary>
    /// 转到下一行，如果前面没有任何字符则不进入下一行
    /// </summary>
    /// <param name="builder">构造器</param>
    /// <returns>构造器</returns>
    public static StringBuilder NewLine(this StringBuilder builder)
    {
        // A line break is appended only when the builder has content, so a builder that starts
        // with NewLine does not begin with an empty line.
        if ( builder.Length > 0 ) builder.AppendLine();
        return builder;
    }
    /// <summary>
    /// 根据条件执行不同的动作
    /// </summary>
    /// <param name="builder">构造器</param>
    /// <param name="expression">表达式</param>
    /// <param name="action1">条件成立时的动作</param>
    /// <param name="action2">条件不成立时的动作</param>
    /// <returns>构造器</returns>
    public static StringBuilder Append(this StringBuilder builder, bool expression, Action<StringBuilder> action1, Action<StringBuilder> action2)
    {
        if ( expression ) action1(builder);
        else action2(builder);
        return builder;
    }

    /// <inheritdoc cref="AppendQuotes(StringBuilder, string, string)" />
    public static StringBuilder AppendQuotes(this StringBuilder builder, char comma, string content) { return builder.Append(comma).Append(content).Append(comma); }
    /// <summary>
    /// 以<paramref name="comma"/>为首尾构建<paramref name="content"/>字符串
    /// </summary>
    public static StringBuilder AppendQuotes(this StringBuilder builder, string comma, string content) { return builder.Append(comma).Append(content).Append(comma); }
    /// <inheritdoc cref="AppendQuotes(StringBuilder, string, string)" />
    public static StringBuilder AppendQuotes(this StringBuilder builder, string content) { return builder.AppendQuotes('"', content); }
    #endregion
    #region 字符串扩展
    /// <inheritdoc cref="ToValue{T}(string, T)" />
    public static int ToInt32(this string source) { return ToValue<int>(source, 0); }
    /// <inheritdoc cref="ToValue{T}(string, T)" />
    public static int ToInt32(this string source, int defaultValue) { return ToValue<int>(source, defaultValue); }
    /// <inheritdoc cref="ToValue{T}(string, T)" />
    public static long ToLong(this string source) { return ToValue<long>(source, 0L); }
    /// <inheritdoc cref="ToValue{T}(string, T)" />
    public static long ToLong(this string source, long defaultValue) { return ToValue<long>(source, defaultValue); }
    /// <inheritdoc cref="ToValue{T}(string, T)" />
    public static short ToShort(this string source) { return ToValue<short>(source, 0); }
    /// <inheritdoc cref="ToValue{T}(string, T)" />
    public static short ToShort(this string source, short defaultValue) { return ToValue<short>(source, defaultValue); }
    /// <inheritdoc cref="ToValue{T}(string, T)" />
    public static decimal ToDecimal(this string source) { return ToValue<decimal>(source, decimal.Zero); }
    /// <inheritdoc cref="ToValue{T}(string, T)" />
    public static decimal ToDecimal(this string source, decimal defaultValue) { return ToValue<decimal>(source, defaultValue); }
    /// <inheritdoc cref="ToValue{T}(string, T)" />
    public static DateTime ToDateTime(this string source) { return ToValue<DateTime>(source, default(DateTime)); }
    /// <inheritdoc cref="ToValue{T}(string, T)" />
    public static DateTime ToDateTime(this string source, DateTime defaultValue) { return ToValue<DateTime>(source, defaultValue); }
    /// <inheritdoc cref="ToValue{T}(string, T)" />
    public static bool ToBoolean(this string source) { return ToValue<bool>(source, false); }
    /// <inheritdoc cref="ToValue{T}(string, T)" />
    public static bool ToBoolean(this string source, bool defaultValue) { return ToValue<bool>(source, defaultValue); }
    /// <summary>
    /// 将 <paramref name="source"/> 安全转换为 <typeparamref name="T"/> 类型的值。
    /// </summary>
    /// <param name="source">要转换的字符串。</param>
    /// <param name="defaultValue">当 <paramref name="source"/> 为空或不能转换时返回的默认值。</param>
    /// <returns>方法将返回转换成功的值或 <paramref name="defaultValue"/> 。</returns>
    public static T ToValue<T>(this string source, T defaultValue) where T : IParsable<T>
    {
        // Null and empty text return defaultValue without parsing; any other text goes to
        // T.TryParse with a null provider, which means the current culture. The integer parsers
        // accept whitespace around the digits, so " 12 " gives 12, but whitespace-only text and
        // "12a" fail and return defaultValue.
        return !string.IsNullOrEmpty(source) && T.TryParse(source, null, out var value) ? value : defaultValue;
    }
    /// <inheritdoc cref="Enum.TryParse{TEnum}(string?, bool, out TEnum)"/>
    public static bool TryParseEnum<T>(this string value, bool ignoreCase, out T enumValue) where T : struct
    {
        // Enum.TryParse also accepts numeric text, so "5" succeeds even when 5 is not a defined
        // member. Comma-separated names combine flag values.
        return Enum.TryParse(value, ignoreCase, out enumValue);
    }
    /// <summary>
    /// 返回去除前后空格后又能得到的字符串，如果没有则返回null
    /// </summary>
    /// <param name="source">需要处理的字符串</param>
    /// <returns>合规的字符串</returns>
    public static string TrimToNull(this string source)
    {
        // Null, empty and whitespace-only text all become null; anything else is returned trimmed
        // at both ends.
        if ( string.IsNullOrWhiteSpace(source) ) return null;
        return source.Trim();
    }

    /// <summary>
    /// 返回一个去掉尾端字符的字符串，当value为NUll时则返回NULL值
    /// 如 输入 test5; 输出 test
    /// </summary>
    public static string TrimEndChar(this string value)
    {
        // Drops the last character whatever it is: "test5" gives "test" and "a" gives an empty
        // string, while null or empty text is returned unchanged.
        if ( string.IsNullOrEmpty(value) ) return value;
        return value[..(value.Length - 1)];
    }

    #endregion

    #region 字符串根据关键词替换
    /// <summary>
    /// 根据匹配类型构造字符
    /// </summary>
    private static void AppendByMatched(StringBuilder destBuilder, string segment, Regex regex, object[] vals)
    {
        // Copies segment into destBuilder with every regex match replaced. Text between matches is
        // copied as it is, and for each match the value of every successful capturing group j is
        // appended from vals[j - 1]. Replace builds the pattern with exactly one group per key, so
        // group numbers line up with the value array; a key containing its own capturing
        // parentheses would shift that numbering.
        var matchs = regex.Matches(segment);
        if ( matchs.Count > 0 )
        {
            var index = 0;
            for ( var i = 0; i < matchs.Count; i++ )
            {
                var match = matchs[i];
                if ( match.Index > index ) destBuilder.Append(segment[index..match.Index]);
                var groups = match.Groups;
                for ( var j = 1; j < groups.Count; j++ )
                    if ( groups[j].Success ) destBuilder.Append(vals[j - 1]);
                index = match.Index + match.Length;
            }
            if ( index < segment.Length ) destBuilder.Append(segment[index..]);
        }
        else destBuilder.Append(segment);
    }
    /// <summary>
    ///     替换出源字符串中所有的数据源中所有的关键词，
    ///     注意替换内容数量必须大于0，且不能出现如下情况：
    ///     1）其中有两个一致的关键词，但是替换的目标值不同
    ///     2）字符串中是否包含换行符、空格符、引号、$、\等保留标识
    /// </summary>
    /// <param name="source">需处理的源字符串</param>
    /// <param name="replacement">替换内容的数据源，键表示关键词，值为需要替换的</param>
    /// <returns>处理过后的字符串</returns>
    public static string Replace(this string source, IDictionary<string, object> replacement)
    {
        // An empty dictionary returns the source unchanged without building a regex.
        if ( replacement.Count > 0 )
        {
            // Builds one alternation with a capturing group per key, each followed by \b, and
            // keeps the values in the same order as the groups. Keys are inserted as regex text
            // with only '$' escaped, so any other regex metacharacter in a key acts as pattern
            // syntax. Matching ignores case.
            var values = new object[replacement.Count];
            var builder = new StringBuilder("(?:");
            var i = 0;
            foreach ( var pairs in replacement )
            {
                if ( i > 0 ) builder.Append('|');
                var key = pairs.Key.Replace("$", "\\$");
                builder.Append('(').Append(key).Append("\\b)");
                values[i++] = pairs.Value;
            }
            builder.Append(')');
            // The word boundary is checked only after the key. With key "id", "ID," is replaced
            // and "idx" is not, but the "id" at the end of "user_id" is replaced, since no
            // boundary is needed before it.
            var regex = new Regex(builder.ToString(), RegexOptions.IgnoreCase | RegexOptions.Multiline | RegexOptions.Compiled);

            var pos = 0;
            var state = 0; // 0=非对格过程，1=单引号字符过程 2=双引号字符过程
            var start = 0;
            var builder2 = new StringBuilder();
            // Scans the source once, splitting it into quoted and unquoted runs. Text inside
            // single or double quotes, quotes included, is copied untouched, and only text outside
            // quotes goes through AppendByMatched. Inside one kind of quote, the other kind is
            // ordinary text. For the source select @id, '@id' with key "@id" mapped to 42, the
            // result is select 42, '@id'.
            for ( ; pos < source.Length; pos++ )
            {
                var c = source[pos];
                var toState = 0;
                switch ( state )
                {
                    case 0:
                        if ( c == '\'' ) toState = 1 /*单引号*/;
                        else if ( c == '"' ) toState = 2 /*双引号*/;
                        if ( toState > 0 )
                        {
                            // At an opening quote, the unquoted run before it is flushed through
                            // the replacements. start then moves to the quote, so the quote itself
                            // begins the quoted run.
                            var len = pos - start;
                            if ( len > 0 ) AppendByMatched(builder2, source[start..pos], regex, values);
                            state = toState;
                            start = pos;
                        }
                        break;
                    case 1:
                        if ( c == '\'' )
                        {
                            // The closing quote is included in the copied run, and start moves
                            // past it.
                            var len = pos - start + 1;
                            if ( len > 0 ) builder2.Append(source.Substring(start, len));
                            state = 0;
                            start = pos + 1;
                        }
                        break;
                    case 2:
                        if ( c == '"' )
                        {
                            var len = pos - start + 1;
                            if ( len > 0 ) builder2.Append(source.Substring(start, len));
                            state = 0;
                            start = pos + 1;
                        }
                        break;
                }
            }
            // Whatever remains after the loop goes through the replacements. That includes a
            // quoted run whose closing quote never came, so text after an unmatched quote is still
            // replaced.
            if ( start < source.Length ) AppendByMatched(builder2, source[start..], regex, values);
            source = builder2.ToString();
        }
        return source;
    }
    #endregion

    #region XML
    /// <summary>
    /// 忽略命名空间的情况获取XML节点
    /// </summary>
    /// <param name="element">该元素</param>
    /// <param name="elementName">元素标记</param>
    /// <returns>寻找到的元素</returns>
    public static XElement ElementWithoutNamespace(this XElement element, string elementName)
    {
        // Looks the child up in the namespace of element itself, so a plain name finds children
        // that share the parent's namespace. A child in a different namespace is not found, and
        // null is returned.
        return element.Element(element.Name.Namespace + elementName);
    }
    /// <summary>
    /// 忽略命名空间的情况获取XML节点的集合
    /// </summary>
    /// <param name="element">元素</param>
    /// <param name="elementName">元素标记</param>
    /// <returns>寻找的XML节点集合</returns>
    public static IEnumerable<XElement> ElementsWithoutNamespace(this XElement element, string elementName)
    {
        // Same namespace rule as ElementWithoutNamespace; an empty sequence means no child of that
        // name shares the parent's namespace.
        return element.Elements(element.Name.Namespace + elementName);
    }
    /// <summary>
    /// 根据属性读取出文本内容
    /// </summary>
    public static string ReadAttribute(this XElement element, string attributeName)
    {
        // The attribute name becomes an XName with no namespace, so namespaced attributes are not
        // found. A missing attribute gives null, and an empty one gives an empty string.
        var attribute = element.Attribute(attributeName);
        if ( attribute is not null ) return attribute.Value;
        return null;
    }
    /// <summary>
    /// 根据属性名筛选属性
    /// </summary>
    /// <typeparam name="T">获得的内容</typeparam>
    /// <param name="element">元素</param>
    /// <param name="attributeName">属性名</param>
    /// <param name="selector">内容选择器</param>
    /// <returns>属性值</returns>
    public static T Attribute<T>(this XElement element, string attributeName, Func<string, T> selector)
    {
        var attribute = element.Attribute(attributeName);
        // selector runs only when the attribute exists. Otherwise default(T) is returned, which
        // for value types cannot be told apart from a real default value.
        if ( attribute is not null ) return selector(attribute.Value);
        return default;
    }
    /// <summary>
    /// 根据属性名筛选属性，若不存在则返回默认值
    /// </summary>
    /// <typeparam name="T">获得的内容</typeparam>
    /// <param name="element">元素</param>
    /// <param name="attributeName">属性名</param>
    /// <param name="selector">内容选择器</param>
    /// <param name="defaultValue">默认值</param>
    /// <returns>属性值</returns>
    public static T Attribute<T>(this XElement element, string attributeName, Func<string, T> selector, T defaultValue)
    {
        var attribute = element.Attribute(attributeName);
        // Like the overload above, but a missing attribute returns the given defaultValue, while a
        // present one always goes through selector, even if its text is empty.
        if ( attribute is not null ) return selector(attribute.Value);
        return defaultValue;
    }
    /// <summary>
    /// 根据<paramref name="building"/>的返回结果构造<see cref="XAttribute"/>
    /// </summary>
    public static XAttribute BuildAttributeOf(this string value, string attributeName, Func<string, string> building)
    {
        // Returning null lets the result go straight into an XElement constructor or an Add call,
        // both of which skip null content, so the attribute is simply left out when value is null.
        if ( value is not null ) return new XAttribute(attributeName, building(value));
        return null;
    }
    /// <summary>
    /// 根据<paramref name="selecting"/>的返回结果判定是否构造成功
    /// </summary>
    public static XAttribute BuildAttributeOf(this string value, string attributeName, Func<string, bool> selecting, Func<string, string> building)
    {
        // selecting receives value even when it is null, so it is responsible for rejecting null
        // before building runs.
        if ( selecting(value) ) return new XAttribute(attributeName, building(value));
        return null;
    }

    /// <summary>
    /// 构造成XML节点属性
    /// </summary>
    public static XAttribute BuildAttributeOf(this string[] value, string attributeName)
    {
        if ( value is not null )
        {
            // The array becomes a space-separated list: {"a", "b", "c"} gives "a b c", an empty
            // array gives an empty attribute, and a null array gives no attribute.
            switch ( value.Length )
            {
                case 0: return new XAttribute(attributeName, string.Empty);
                case 1: return new XAttribute(attributeName, value[0]);
                default:
                    string val = value[0];
                    for ( var i = 1; i < value.Length; i++ )
                    {
                        val += " ";
                        val += value[i];
                    }
                    return new XAttribute(attributeName, val);
            }
        }
        return null;
    }
    /// <summary>
    /// 根据值构造属性
    /// </summary>
    /// <param name="value">构造的值</param>
    /// <param name="attributeName">属性名</param>
    /// <returns>构造的值</returns>
    public static XAttribute BuildAttributeOf(this string value, string attributeName)
    {
        // A null value gives no attribute, which an XElement constructor then skips; an empty
        // string still produces an empty attribute.
        if ( value is not null ) return new XAttribute(attributeName, value);
        return null;
    }
    /// <summary>
    /// 根据值构造属性
    /// </summary>
    /// <param name="value">构造的值</param>
    /// <param name="attribute">属性名</param>
    /// <returns>构造的值</returns>
    public static XAttribute BuildAttributeOf(this int? value, string attribute)
    {
        // XAttribute formats the number with XmlConvert, so the text does not depend on culture,
        // unlike the ToString-based number helpers above.
        if ( value is not null ) return new XAttribute(attribute, value.Value);
        return null;
    }
    /// <summary>
    /// 根据值构造属性
    /// </summary>
    /// <param name="value">构造的值</param>
    /// <param name="attribute">属性名</param>
    /// <returns>构造的值</returns>
    public static XAttribute BuildAttributeOf(this double? value, string attribute)
    {
        // The double is also written through XmlConvert, so the decimal point is always '.' and
        // infinity is written as "INF".
        if ( value is not null ) return new XAttribute(attribute, value.Value);
        return null;
    }
    #endregion
}
