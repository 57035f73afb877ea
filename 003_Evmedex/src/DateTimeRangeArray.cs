/*
 * Keeps a set of DateTimeRange values in one list. Add uses the binary search in Find to merge
 * each new range with the entries it reaches, so lookups stay logarithmic. Contains and Add both
 * depend on that sorted, non-overlapping order. The | operator copies one array and adds the
 * other, and the & operator sweeps both lists and collects the intersections of overlapping pairs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Evmedex;

/// <summary>
/// Add keeps the list sorted by Begin with no overlapping ranges. Ranges passed to the constructor
/// are added the same way.
/// </summary>
public sealed class DateTimeRangeArray : IReadOnlyCollection<DateTimeRange>
{
    private readonly List<DateTimeRange> _List;

    public DateTimeRangeArray()
    {
        this._List = [];
    }

    public DateTimeRangeArray(IEnumerable<DateTimeRange> ranges)
    {
        this._List = [];
        this.AddRanges(ranges);
    }

    /// <summary>
    /// Three-way test of a time against one entry. It returns 1 when the entry lies wholly after
    /// the time, -1 when the entry ends at or before it (End is exclusive), and 0 when the entry
    /// contains it.
    /// </summary>
    private int Compare(int index, DateTime dateTime)
    {
        var range = this._List[index];
        if (range.Begin > dateTime)
            return 1;
        if (range.End <= dateTime)
            return -1;
        return 0;
    }
    /// <summary>
    /// Binary search over the sorted list. On a miss, index is the insertion point: the first entry
    /// starting after dateTime, or Count when there is none. Example: for [1,3),[5,7) and time 4,
    /// mid 0 returns -1, mid 1 returns 1, and index ends as 1.
    /// </summary>
    private bool Find(DateTime dateTime, out int index)
    {
        var left = 0;
        var right = this._List.Count - 1;
        while (left <= right)
        {
            var mid = (left + right) >> 1;
            int c = this.Compare(mid, dateTime);
            if (c == 0)
            {
                index = mid;
                return true;
            }
            if (c < 0)
                left = mid + 1;
            else
                right = mid - 1;
        }
        index = left;
        return false;
    }

    public int Count => this._List.Count;

    /// <summary>
    /// Adds up the lengths as double milliseconds and converts the sum back; since Add merges
    /// overlaps, no time is counted twice.
    /// </summary>
    public TimeSpan TimeSpan => TimeSpan.FromMilliseconds(this._List.Sum(dtr => dtr.TimeSpan.TotalMilliseconds));

    /// <summary>
    /// Both endpoints are located with Find. Which of them lies inside an existing entry decides
    /// whether the new range widens one entry, replaces a run of entries, or is inserted. A new End
    /// equal to an existing Begin counts as inside that entry, so [0,1) added to [1,3) becomes
    /// [0,3).
    /// </summary>
    public void Add(DateTimeRange range)
    {
        if (this._List.Count == 0)
            this._List.Add(range);
        else
        {
            var indexBegin = -1;
            var indexEnd = -1;
            bool isBeginExists = this.Find(range.Begin, out indexBegin);
            bool isEndExists;
            // Begin lies inside entry indexBegin, so that entry keeps its Begin. It is stretched
            // to the new End or to the End of the entry holding it, and the entries in between are
            // covered and removed.
            if (isBeginExists)
            {
                isEndExists = this.Find(range.End, out indexEnd);
                if (isEndExists)
                {
                    if (indexBegin == indexEnd)
                        this._List[indexBegin] |= range;
                    else
                    {
                        this._List[indexBegin] = new DateTimeRange(DateTimeRange.GetMin(this._List[indexBegin].Begin, range.Begin),
                            DateTimeRange.GetMax(this._List[indexEnd].End, range.End));
                        // Removal runs from the highest index down, so the indices still to be
                        // removed do not shift.
                        for (var i = indexEnd; i > indexBegin; i--)
                            this._List.RemoveAt(i);
                    }
                }
                else
                {
                    // End falls in a gap, so every entry before indexEnd ends at or before
                    // range.End and is swallowed by the stretched entry.
                    this._List[indexBegin] = new DateTimeRange(this._List[indexBegin].Begin, range.End);
                    for (var i = indexEnd - 1; i > indexBegin; i--)
                        this._List.RemoveAt(i);
                }
                return;
            }
            // Begin falls in the gap before entry indexBegin, so the new range supplies the Begin
            // of whatever entry results.
            isEndExists = this.Find(range.End, out indexEnd);
            if (isEndExists)
            {
                if (indexBegin == indexEnd)
                    this._List[indexBegin] = new DateTimeRange(range.Begin, this._List[indexBegin].End);
                else
                {
                    this._List[indexBegin] = new DateTimeRange(range.Begin, this._List[indexEnd].End); 
                    for (var i = indexEnd; i > indexBegin; i--)
                        this._List.RemoveAt(i);
                }
                return;
            }
            // Neither endpoint is inside an entry. Equal insertion points mean nothing overlaps,
            // and the range is inserted. Otherwise entries indexBegin to indexEnd-1 lie wholly
            // inside the new range and are replaced by it: adding [0,8) to [1,3),[5,7) gives
            // indices 0 and 2 and leaves just [0,8).
            if (indexBegin == indexEnd)
                this._List.Insert(indexBegin, range);
            else
            {
                this._List[indexBegin] = range;
                for (var i = indexEnd - 1; i > indexBegin; i--)
                    this._List.RemoveAt(i);
            }
        }
    }

    public void AddRanges(IEnumerable<DateTimeRange> ranges)
    {
        foreach (var range in ranges)
            this.Add(range);
    }

    /// <summary>
    /// The zero and one-entry cases are shortcuts; Find gives the same answer for them.
    /// </summary>
    public bool Contains(DateTime dateTime)
    {
        if (this._List.Count == 0)
            return false;
        if (this._List.Count == 1)
            return this._List[0].Contains(dateTime);
        return this.Find(dateTime, out var _);
    }

    /// <summary>
    /// Arrays are equal when they hold the same ranges in the same order; two nulls count as equal
    /// and one null does not.
    /// </summary>
    public static bool Equals(DateTimeRangeArray? ranges1, DateTimeRangeArray? ranges2)
    {
        if (ranges1 == null)
            return ranges2 == null;
        if (ranges2 == null)
            return false;
        if (ranges1.Count != ranges2.Count)
            return false;
        for (var i = 0; i < ranges1.Count; i++)
        {
            if (!DateTimeRange.Equals(ranges1._List[i], ranges2._List[i]))
                return false;
        }
        return true;
    }

    public static readonly DateTimeRangeArray Empty = [];

    /// <summary>
    /// When either side is empty, a copy of the other operand is returned, so adding to the
    /// result changes neither operand.
    /// </summary>
    public static DateTimeRangeArray operator |(DateTimeRangeArray ranges1, DateTimeRangeArray ranges2)
    {
        if (ranges1.Count == 0)
            return [.. ranges2];
        if (ranges2.Count == 0)
            return [.. ranges1];
        // The collection expression creates a new array and runs each range of ranges1 through
        // Add; ranges2 is then merged into it the same way.
        DateTimeRangeArray result = [.. ranges1];
        result.AddRanges(ranges2);
        return result;
    }


    /// <summary>
    /// Walks both sorted lists and adds the intersection of each overlapping pair to the result,
    /// whose Add merges the pieces. Moving to the next left range resets index2 to 0, so ranges2 is
    /// scanned again from its start. Example: [0,10) against [2,4),[6,12) adds [2,4), then [6,10),
    /// then stops.
    /// </summary>
    public static DateTimeRangeArray operator &(DateTimeRangeArray ranges1, DateTimeRangeArray ranges2)
    {
        DateTimeRangeArray result = [];
        if (ranges1.Count > 0 && ranges2.Count > 0)
        {
            var index1 = 0;
            var index2 = 0;
            DateTimeRange range1;
            DateTimeRange range2;
            while (index1 < ranges1.Count && index2 < ranges2.Count)
            {
                range1 = ranges1._List[index1];
                range2 = ranges2._List[index2];
                // The right range ends at or before the start of the left one, so it cannot meet
                // this left range and is skipped.
                if (range2.End <= range1.Begin)
                    index2++;
                else if (range2.Begin >= range1.End)
                {
                    // The right range starts at or after the left range's End, so the next left
                    // range is tried.
                    index1++;
                    index2 = 0;
                }
                else
                {
                    result.Add(range1 & range2);
                    // A right range that outlasts the left one may still overlap the next left
                    // range, so the left side moves on instead.
                    if (range2.End > range1.End)
                    {
                        index1++;
                        index2 = 0;
                    }
                    else
                        index2++;
                }
            }
        }
        return result;
    }
    public IEnumerator<DateTimeRange> GetEnumerator() => this._List.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => this._List.GetEnumerator();
}
