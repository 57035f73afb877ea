/*
 * Reads typed values from a NameValueCollection, such as query or form fields. The non-nullable
 * number and date readers parse directly, so a missing or malformed value throws, while the
 * Nullable readers return null instead. The boolean readers also accept "on". The array readers
 * split one value on the supplied separator characters, or on the default set, and convert each
 * piece.
 */
using System.Collections.Specialized;

namespace Evmedex.Utils;

public static class NameValueCollectionExtension
{
    /// <summary>
    /// Default separators, used when TryGetIntegers or TryGet is called with no separator
    /// characters.
    /// </summary>
    private static readonly char[] _Splitters = [',', ':', '|', ';'];

    public static int TryGetInteger(this NameValueCollection values, string key)
    {
        return int.Parse(values[key]);
    }

    public static int? TryGetNullableInteger(this NameValueCollection values, string key)
    {
        var str = values[key];
        if (!string.IsNullOrEmpty(str))
        {
            if (int.TryParse(str, out var i))
            {
                return i;
            }
        }
        return null;
    }

    /// <summary>
    /// Missing, empty and unparseable values all read as false. Besides the standard true/false
    /// text, "on" in any letter case reads as true.
    /// </summary>
    public static bool TryGetBoolean(this NameValueCollection values, string key)
    {
        var str = values[key];
        if (!string.IsNullOrEmpty(str))
        {
            if (bool.TryParse(str, out var b))
            {
                return b;
            }
            if (str.Equals("on", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Tells three states apart: an absent key gives null, a present but empty value gives false,
    /// and text that is neither a boolean nor "on" gives null.
    /// </summary>
    public static bool? TryGetNullableBoolean(this NameValueCollection values, string key)
    {
        var str = values[key];
        if (str is not null)
        {
            if (str == string.Empty)
            {
                return false;
            }
            if (bool.TryParse(str, out var b))
            {
                return b;
            }
            if (str.Equals("on", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }
        return null;
    }

    public static double TryGetDouble(this NameValueCollection values, string key)
    {
        return double.Parse(values[key]);
    }

    public static double? TryGetNullableDouble(this NameValueCollection values, string key)
    {
        var str = values[key];
        if (!string.IsNullOrEmpty(str))
        {
            if (double.TryParse(str, out var d))
            {
                return d;
            }
        }
        return null;
    }

    public static DateTime TryGetDateTime(this NameValueCollection values, string key)
    {
        return DateTime.Parse(values[key]);
    }

    public static DateTime? TryGetNullableDateTime(this NameValueCollection values, string key)
    {
        var str = values[key];
        if (!string.IsNullOrEmpty(str))
        {
            if (DateTime.TryParse(str, out DateTime d))
            {
                return d;
            }
        }
        return null;
    }

    /// <summary>
    /// Empty pieces are dropped, so "1,,2;3" gives [1, 2, 3] with the default separators. Any piece
    /// that is not an integer makes int.Parse throw.
    /// </summary>
    public static int[] TryGetIntegers(this NameValueCollection values, string key, params char[] splitter)
    {
        char[] splitters = (splitter is not null && splitter.Length > 0 ? splitter : _Splitters);
        return values[key].Split(splitters, StringSplitOptions.RemoveEmptyEntries).Select(s => int.Parse(s)).ToArray();
    }

    public static T[] TryGet<T>(this NameValueCollection values, string key, Func<string, T> action, params char[] splitter)
    {
        char[] splitters = (splitter is not null && splitter.Length > 0 ? splitter : _Splitters);
        return values[key].Split(splitters, StringSplitOptions.RemoveEmptyEntries).Select(s => action(s)).ToArray();
    }
}
