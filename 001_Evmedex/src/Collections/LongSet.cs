/*
 * Keeps a set of long values as a sorted, distinct list searched by binary search. It adds an
 * ordering between sets and union, intersection and difference operators, each of which returns a
 * new set. Every mutator finds its position through the private Find, so the list stays ascending.
 * CompareTo orders sets first by count and then element by element, so it returns 0 exactly when
 * Equals holds.
 */
using System.Collections;
using System.Diagnostics.CodeAnalysis;

namespace Evmedex.Collections;
public sealed class LongSet :
    IEnumerable<long>,
    IComparable<LongSet>
{
    /// <summary>
    /// Ascending and distinct at all times; Find and CompareTo both depend on this.
    /// </summary>
    private readonly List<long> _List;

    public LongSet() =>
        _List = [];

    public LongSet(IEnumerable<long> src) =>
        _List = [.. from i in src.Distinct() orderby i select i];

    /// <summary>
    /// Used by the operators to start a result from one operand's contents in a separate list.
    /// </summary>
    private LongSet(LongSet src) =>
        _List = [.. src._List];

    /// <summary>
    /// Returns the match position, or on a miss the insertion slot that keeps the order. On 4, 8
    /// seeking 1: cursor 0 holds 4, which is greater, so hi becomes -1 and index is 0.
    /// </summary>
    private bool Find(long item, out int index)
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

    public void Add(long item)
    {
        if (!Find(item, out var index))
            _List.Insert(index, item);
    }

    public void Add(IEnumerable<long> items)
    {
        foreach (var item in items)
            Add(item);
    }

    public void Remove(long item)
    {
        if (Find(item, out var index))
            _List.RemoveAt(index);
    }

    public bool Contains(long item) =>
        Find(item, out _);

    public int IndexOf(long item) =>
        Find(item, out var index) ? index : -1;

    /// <summary>
    /// Returns false and leaves the set unchanged when item is already present.
    /// </summary>
    public bool TryAdd(long item)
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

    public IEnumerator<long> GetEnumerator() =>
        _List.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() =>
        _List.GetEnumerator();

    /// <summary>
    /// With {1, 5} against {2}, two entries outnumber one, so the result is positive. With {1, 5}
    /// against {1, 7}, the counts are equal, so the first differing pair, 5 and 7, decides and the
    /// result is negative. A null other sorts below every set.
    /// </summary>
    public int CompareTo(LongSet? other)
    {
        if (other is null)
            return 1;

        var compared = _List.Count.CompareTo(other.Count);
        if (compared == 0)
        {
            for (var i = 0; i < _List.Count; ++i)
            {
                compared = _List[i].CompareTo(other._List[i]);
                if (compared != 0)
                    return compared;
            }
        }

        return compared;
    }

    public override bool Equals(object? obj)
    {
        if (obj is null)
            return false;

        if (obj is not LongSet other)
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

    /// <summary>
    /// XOR ignores order, so sets that are equal under Equals share a hash.
    /// </summary>
    public override int GetHashCode()
    {
        var hashCode = typeof(LongSet).GetHashCode();
        foreach (var item in _List)
            hashCode ^= item.GetHashCode();

        return hashCode;
    }

    public static LongSet operator |(LongSet set1, LongSet set2)
    {
        if (set1.Count == 0)
            return new LongSet(set2);

        if (set2.Count == 0)
            return new LongSet(set1);

        // Copies the larger operand and inserts the smaller, so the number of Find calls is the
        // smaller count.
        if (set1.Count > set2.Count)
        {
            var result = new LongSet(set1);
            result.Add(set2);

            return result;
        }
        else
        {
            var result = new LongSet(set2);
            result.Add(set1);

            return result;
        }
    }

    /// <summary>
    /// Iterates the smaller set and searches the larger one; matches arrive ascending and are
    /// appended directly.
    /// </summary>
    public static LongSet operator &(LongSet set1, LongSet set2)
    {
        if (set1.Count == 0 || set2.Count == 0)
            return new LongSet();

        var result = new LongSet();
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

    /// <summary>
    /// Keeps set1's values that are absent from set2. Walking set1 in order keeps the result
    /// sorted, so plain appends suffice: {1, 2, 3} - {2, 9} gives {1, 3}.
    /// </summary>
    public static LongSet operator -(LongSet set1, LongSet set2)
    {
        if (set1.Count == 0)
            return new LongSet();

        if (set2.Count == 0)
            return new LongSet(set1);

        var result = new LongSet();
        foreach (var item in set1)
        {
            if (!set2.Contains(item))
                result._List.Add(item);
        }

        return result;
    }
}
