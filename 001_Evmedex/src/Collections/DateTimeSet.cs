/*
 * Keeps a set of DateTime values as a list held in ascending order with no duplicates, so lookups
 * are binary searches. Each constructor builds that sorted, distinct list, and every mutator goes
 * through the private Find, which returns either the match position or the slot where the value
 * belongs. Union and intersection build new sets and leave both operands unchanged. DateTime
 * compares by tick count alone, so two values with equal ticks but different Kind count as one
 * entry.
 */
using System.Collections;

namespace Evmedex.Collections;
public sealed class DateTimeSet : 
    IEnumerable<DateTime>
{
    /// <summary>
    /// Stays ascending and distinct at all times, because Find relies on that order; entries may
    /// only go in at Find's index or be appended in ascending order.
    /// </summary>
    private readonly List<DateTime> _List;

    public DateTimeSet() =>
        _List = [];

    /// <summary>
    /// Distinct drops repeats before sorting, so a source of 3, 1, 3 becomes 1, 3.
    /// </summary>
    public DateTimeSet(IEnumerable<DateTime> src) =>
        _List = [.. from dt in src.Distinct() orderby dt select dt];

    /// <summary>
    /// Builds a new list, so later changes to either set leave the other alone.
    /// </summary>
    public DateTimeSet(DateTimeSet src) =>
        _List = [.. src._List];

    /// <summary>
    /// Returns true with the match position, or false with index set to the slot that keeps the
    /// order. On 10, 20, 30 seeking 25: cursor 1 holds 20, so lo becomes 2; cursor 2 holds 30, so
    /// hi becomes 1; the loop ends and index is 2. An empty list gives index 0.
    /// </summary>
    private bool Find(DateTime item, out int index)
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
    /// A value already present is skipped without notice; TryAdd reports that case instead.
    /// </summary>
    public void Add(DateTime item)
    {
        if (!Find(item, out var index))
            _List.Insert(index, item);
    }

    public void Add(IEnumerable<DateTime> items)
    {
        foreach (var item in items)
            Add(item);
    }

    public void Remove(DateTime item)
    {
        if (Find(item, out var index))
            _List.RemoveAt(index);
    }

    public bool Contains(DateTime item) =>
        Find(item, out _);

    /// <summary>
    /// A found value's index is its rank in ascending order; -1 means absent.
    /// </summary>
    public int IndexOf(DateTime item) =>
        Find(item, out var index) ? index : -1;

    public bool TryAdd(DateTime item)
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

    public IEnumerator<DateTime> GetEnumerator() =>
        _List.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() =>
        _List.GetEnumerator();

    /// <summary>
    /// Both lists are sorted, so equal sets match position by position.
    /// </summary>
    public override bool Equals(object? obj)
    {
        if (obj is null)
            return false;

        if (obj is not DateTimeSet other)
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
    /// XOR ignores order, so sets that are equal under Equals get the same hash.
    /// </summary>
    public override int GetHashCode()
    {
        var hashCode = typeof(DateTimeSet).GetHashCode();
        foreach (var item in _List)
            hashCode ^= item.GetHashCode();

        return hashCode;
    }

    public static DateTimeSet operator |(DateTimeSet set1, DateTimeSet set2)
    {
        if (set1.Count == 0)
            return new DateTimeSet(set2);

        if (set2.Count == 0)
            return new DateTimeSet(set1);

        // Copying the larger set and inserting the smaller one keeps the Find-and-insert steps
        // down to the smaller count.
        if (set1.Count > set2.Count)
        {
            var result = new DateTimeSet(set1);
            result.Add(set2);

            return result;
        }
        else
        {
            var result = new DateTimeSet(set2);
            result.Add(set1);

            return result;
        }
    }

    /// <summary>
    /// Walks the smaller set and binary-searches the larger one. Hits come out ascending, so they
    /// are appended directly without Find.
    /// </summary>
    public static DateTimeSet operator &(DateTimeSet set1, DateTimeSet set2)
    {
        if (set1.Count == 0 || set2.Count == 0)
            return new DateTimeSet();

        var result = new DateTimeSet();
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
