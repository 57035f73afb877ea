/*
 * A generic sorted set over IComparable values, stored as an ascending list without duplicates and
 * searched by binary search. Add places each value through Find, with shortcuts for empty and
 * single-entry lists. Take removes values from the low end in chunks. Equality compares elements
 * with CompareTo, and + and - return new sets built from the operands.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Evmedex.Collections;
public sealed class Set<T> :
    IReadOnlyCollection<T>
    where T : IComparable<T>
{
    private readonly List<T> _List;

    /// <summary>
    /// Duplicates are dropped here by T's equality but detected everywhere else by CompareTo, so
    /// T's Equals and CompareTo are expected to agree.
    /// </summary>
    public Set(IEnumerable<T> sources) =>
        _List = [.. (from x in sources.Distinct() orderby x select x)];

    public Set() =>
        _List = [];

    /// <summary>
    /// Binary search returning the match position, or on a miss the slot where item keeps the
    /// order.
    /// </summary>
    private bool Find(T item, out int index)
    {
        int lo = 0, hi = _List.Count - 1;
        while (lo <= hi)
        {
            var cursor = (lo + hi) >> 1;
            var compared = _List[cursor].CompareTo(item);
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
    /// An empty list takes the item directly. A single entry is compared once: a larger item is
    /// appended, a smaller one prepended and an equal one ignored. Longer lists go through Find.
    /// With 5 stored, adding 3 inserts at 0, giving 3, 5.
    /// </summary>
    public void Add(T item)
    {
        if (_List.Count == 0)
        {
            _List.Add(item);
            return;
        }

        if (_List.Count == 1)
        {
            var compared = _List[0].CompareTo(item);
            if (compared < 0)
            {
                _List.Add(item);
                return;
            }

            if (compared > 0)
            {
                _List.Insert(0, item);
                return;
            }
        }
        else
        {
            if (!Find(item, out var index))
                _List.Insert(index, item);
        }
    }

    /// <summary>
    /// Null or empty input does nothing; each distinct item then goes through Add, which skips
    /// values already present.
    /// </summary>
    public void AddRange(IEnumerable<T> items)
    {
        if (items is not null && items.Any())
        {
            foreach (var item in items.Distinct())
                Add(item);
        }
    }

    public bool Remove(T item)
    {
        if (Find(item, out var index))
        {
            _List.RemoveAt(index);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Removes and returns up to count of the smallest values in ascending order. On 2, 4, 6 with
    /// count 5, limit drops to 3 and the set is emptied. Count 0 on a non-empty set returns true
    /// with an empty chunk; only an empty set gives false and null.
    /// </summary>
    public bool Take(int count, [NotNullWhen(true)] out IEnumerable<T>? chunk)
    {
        if (_List.Count == 0)
        {
            chunk = null;
            return false;
        }

        var limit = count;
        if (limit > _List.Count)
            limit = _List.Count;

        // The chunk is a fresh array copied before RemoveRange, so it stays intact as the set
        // changes.
        var array = new T[limit];
        _List.CopyTo(0, array, 0, limit);
        _List.RemoveRange(0, limit);

        chunk = array;

        return true;
    }

    public bool Contains(T item) =>
        Find(item, out _);

    public int Count =>
        _List.Count;

    public IEnumerator<T> GetEnumerator() =>
        _List.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() =>
        _List.GetEnumerator();

    public override bool Equals(object? obj) =>
        obj is not null &&
        obj is Set<T> set &&
        Set<T>.Equals(this, set);

    public override int GetHashCode()
    {
        var hashCode = typeof(Set<T>).GetHashCode();
        foreach (var item in _List)
            hashCode ^= item.GetHashCode();

        return hashCode;
    }

    /// <summary>
    /// Counts must match and each position must compare as 0; both lists are sorted, so this means
    /// the same values.
    /// </summary>
    public static bool Equals(Set<T> set1, Set<T> set2)
    {
        if (set1.Count == set2.Count)
        {
            for (var i = 0; i < set1.Count; ++i)
            {
                if (set1._List[i].CompareTo(set2._List[i]) != 0)
                    return false;
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// True when both refer to the same object, including both null; exactly one null gives false
    /// without a call into Equals.
    /// </summary>
    public static bool operator ==(Set<T> set1, Set<T> set2) =>
        ReferenceEquals(set1, set2) || (set1 is not null && set2 is not null && Set<T>.Equals(set1, set2));

    public static bool operator !=(Set<T> set1, Set<T> set2) =>
        !(set1 == set2);

    /// <summary>
    /// Copies the larger sorted list as it is, then merges the smaller through AddRange so only its
    /// items need a Find. Two empty operands give an empty set.
    /// </summary>
    public static Set<T> operator +(Set<T> set1, Set<T> set2)
    {
        var result = new Set<T>();
        if (set1.Count > 0 || set2.Count > 0)
        {
            if (set1.Count > set2.Count)
            {
                result._List.AddRange(set1);
                if (set2.Count > 0)
                    result.AddRange(set2);
            }
            else
            {
                result._List.AddRange(set2);
                if (set1.Count > 0)
                    result.AddRange(set1);
            }
        }

        return result;
    }

    /// <summary>
    /// Keeps set1's items missing from set2; set1's ascending order carries over, so appending
    /// keeps the result sorted.
    /// </summary>
    public static Set<T> operator -(Set<T> set1, Set<T> set2)
    {
        var result = new Set<T>();
        foreach (var item in set1)
        {
            if (!set2.Contains(item))
                result._List.Add(item);
        }

        return result;
    }
}
