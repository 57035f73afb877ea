/*
 * Keeps a set of strings as a sorted list without duplicates, with case sensitivity fixed at
 * construction in _IgnoreCase. Lookups and inserts go through the private Find, a binary search
 * using culture-aware string.Compare with that case flag. Under the default of ignoring case,
 * "Abc" and "ABC" count as one entry, and whichever arrives first is kept. The copy constructor
 * carries the flag, and union and intersection return new sets.
 */
using System.Collections;

namespace Evmedex.Collections;
public sealed class StringSet : 
    IEnumerable<string>
{
    /// <summary>
    /// Fixed for the set's lifetime and passed to string.Compare on every search.
    /// </summary>
    private readonly bool _IgnoreCase;
    private readonly List<string> _List;

    public StringSet(bool ignoreCase = true)
    {
        _IgnoreCase = ignoreCase;
        _List = [];
    }

    public StringSet(IEnumerable<string> src, bool ignoreCase = true)
    {
        _IgnoreCase = ignoreCase;
        // Distinct with the matching comparer keeps the first spelling of each group. With case
        // ignored, "b", "B", "a" leaves "b" and "a", which sorting orders as "a", "b".
        _List = [.. from s in src.Distinct(ignoreCase ? StringComparer.CurrentCultureIgnoreCase : StringComparer.CurrentCulture) orderby s select s];
    }

    public StringSet(StringSet src)
    {
        _IgnoreCase = src._IgnoreCase;
        _List = [.. src._List];
    }

    /// <summary>
    /// Same binary search as the other sets, but comparing with string.Compare and the case flag.
    /// On a miss, index is the insertion slot.
    /// </summary>
    private bool Find(string item, out int index)
    {
        int lo = 0, hi = _List.Count - 1;
        while (lo <= hi)
        {
            var cursor = (lo + hi) >> 1;
            var compared = string.Compare(_List[cursor], item, _IgnoreCase);
            switch (compared)
            {
                case 0:
                    index = cursor;
                    return true;
                case < 0:
                    lo = ++cursor;
                    break;
                default:
                    hi = --cursor;
                    break;
            }
        }
        index = lo;

        return false;
    }

    /// <summary>
    /// With case ignored, adding "abc" when "ABC" is stored leaves the set unchanged.
    /// </summary>
    public void Add(string item)
    {
        if (!Find(item, out var index))
            _List.Insert(index, item);
    }

    public void Add(IEnumerable<string> items)
    {
        foreach (var item in items)
            Add(item);
    }

    public void Remove(string item)
    {
        if (Find(item, out var index))
            _List.RemoveAt(index);
    }

    public bool Contains(string item) =>
        Find(item, out _);

    public int IndexOf(string item) =>
        Find(item, out var index) ? index : -1;

    /// <summary>
    /// Returns false without inserting when Find matches under the set's case rule.
    /// </summary>
    public bool TryAdd(string item)
    {
        if (!Find(item, out var index))
        {
            _List.Insert(index, item);
            return true;
        }

        return false;
    }

    public void Clear() =>
        _List.Clear();

    public int Count =>
        _List.Count;

    public bool IsEmpty =>
        _List.Count == 0;

    public override string ToString() =>
        string.Join(",", _List);

    public IEnumerator<string> GetEnumerator() =>
        _List.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() =>
        _List.GetEnumerator();

    public override bool Equals(object? obj)
    {
        if (obj is null)
            return false;

        if (obj is not StringSet other)
            return false;

        if (Count != other.Count)
            return false;

        for (var i = 0; i < Count; ++i)
        {
            if (_List[i] != other._List[i])
                return false;
        }

        return true;
    }

    public override int GetHashCode()
    {
        var hashCode = typeof(StringSet).GetHashCode();
        foreach (var item in _List)
            hashCode ^= item.GetHashCode();

        return hashCode;
    }
    
    /// <summary>
    /// The result takes the case flag of the operand it copies: the larger one, or set2 when the
    /// counts are equal.
    /// </summary>
    public static StringSet operator |(StringSet set1, StringSet set2)
    {
        if (set1.Count == 0)
            return new StringSet(set2);

        if (set2.Count == 0)
            return new StringSet(set1);

        if (set1.Count > set2.Count)
        {
            var result = new StringSet(set1);
            result.Add(set2);

            return result;
        }
        else
        {
            var result = new StringSet(set2);
            result.Add(set1);

            return result;
        }
    }

    /// <summary>
    /// Iterates the smaller set and tests membership with the larger set's Find, so the larger
    /// set's case flag decides matches. Hits arrive ascending and are appended directly.
    /// </summary>
    public static StringSet operator &(StringSet set1, StringSet set2)
    {
        if (set1.Count == 0 || set2.Count == 0)
            return new StringSet();

        var result = new StringSet();
        if (set1.Count > set2.Count)
        {
            foreach (var item in set2)
            {
                if (set1.Contains(item))
                    result._List.Add(item);
            }
        }
        else
        {
            foreach (var item in set1)
            {
                if (set2.Contains(item))
                    result._List.Add(item);
            }
        }

        return result;
    }
}
