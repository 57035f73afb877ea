/*
 * Extension helpers that turn sequences into joined display strings, flatten trees depth first,
 * and remove duplicates by a selected key. The ToString overloads and BuildParagraph join items
 * with a separator. The bounded overload and BuildParagraph end with Chinese conjunction and count
 * wording. ExpandTree recursively walks the children that a callback returns.
 */
using System.Collections;
using System.Text;

namespace Evmedex.Utils;

public static class EnumerableExtension
{
    /// <summary>
    /// Null input gives null, not an empty string. A separator is written only once the builder is
    /// non-empty, so an empty string from the first item also suppresses the next separator.
    /// </summary>
    public static string ToString(this IEnumerable enumerable, Func<object, string> toString, string mediation = ",")
    {
        if (enumerable == null)
        {
            return null;
        }
        StringBuilder sb = new();
        foreach (var item in enumerable)
        {
            if (sb.Length > 0)
            {
                sb.Append(mediation);
            }
            sb.Append(toString(item));
        }
        return sb.ToString();
    }

    public static string ToString<T>(this IEnumerable<T> enumerable, Func<T, string> toString, string mediation = ",")
    {
        if (enumerable == null)
        {
            return null;
        }
        StringBuilder sb = new();
        foreach (var item in enumerable)
        {
            if (sb.Length > 0)
            {
                sb.Append(mediation);
            }
            sb.Append(toString(item));
        }
        return sb.ToString();
    }
    /// <summary>
    /// Enumerates the source twice, once for Count and once to print. Over the limit it prints
    /// maxItems items. With five items and maxItems 3 it writes a, a comma, b, 和, c, then breaks on
    /// the next item and appends 等5项, giving "a,b和c等5项".
    /// </summary>
    public static string ToString<T>(this IEnumerable<T> enumerable, Func<T, string> toString, int maxItems,
        string mediation = ",")
    {
        if (enumerable == null)
        {
            return null;
        }
        StringBuilder sb = new();
        int count = enumerable.Count();
        if (count <= maxItems)
        {
            foreach (var item in enumerable)
            {
                if (sb.Length > 0)
                {
                    sb.Append(mediation);
                }
                sb.Append(toString(item));
            }
        }
        else
        {
            int index = 0;
            foreach (var item in enumerable)
            {
                sb.Append(toString(item));
                index++;
                if (index < maxItems - 1)
                {
                    sb.Append(mediation);
                }
                else if (index == maxItems - 1)
                {
                    sb.Append('和');
                }
                else
                {
                    break;
                }
            }
            sb.Append('等').Append(count).Append('项');
        }
        return sb.ToString();
    }

    /// <summary>
    /// Yields each item before its descendants (pre-order), and a null child sequence ends that
    /// branch. Each level of depth adds one nested iterator.
    /// </summary>
    public static IEnumerable<T> ExpandTree<T>(this IEnumerable<T> src, Func<T, IEnumerable<T>> expanding)
    {
        foreach (var t in src)
        {
            yield return t;

            IEnumerable<T> children = expanding.Invoke(t);
            if (children != null)
            {
                foreach (var c in children.ExpandTree(expanding))
                    yield return c;
            }
        }
    }
    /// <summary>
    /// Enumerates the source up to three times. Two items give "a和b" and three give "a、b和c".
    /// </summary>
    public static string BuildParagraph<T>(this IEnumerable<T> src, string separator = "、")
    {
        int num = src.Count();
        switch (num)
        {
            case 0:
                return string.Empty;
            case 1:
                return src.First().ToString();
            default:
                return $"{string.Join(separator, src.Take(num - 1))}和{src.Last()}";
        }
    }
    public static IEnumerable<T> Distinct<T, V>(this IEnumerable<T> source, Func<T, V> keySelector)
    {
        return source.Distinct(new CommonEqualityComparer<T, V>(keySelector));
    }

    public static IEnumerable<T> Distinct<T, V>(this IEnumerable<T> source, Func<T, V> keySelector, IEqualityComparer<V> comparer)
    {
        return source.Distinct(new CommonEqualityComparer<T, V>(keySelector, comparer));
    }
}
