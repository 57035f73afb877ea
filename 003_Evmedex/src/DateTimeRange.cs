/*
 * Models a half-open time interval [Begin, End) whose Begin is always before End. The constructor
 * orders the endpoints, and Contains and Overlaps apply the half-open rule. CompareTo sorts
 * another range into DateTimeRangeRelation cases by where its endpoints fall. The From factories
 * build whole year, month, day or hour ranges, and the | and & operators build span and
 * intersection through GetMin and GetMax.
 */
namespace Evmedex;

using System;

public sealed class DateTimeRange
{
    /// <summary>
    /// Endpoints may come in either order and are swapped so that Begin &lt; End. Equal endpoints
    /// throw ArgumentException, so an empty range never exists.
    /// </summary>
    public DateTimeRange(DateTime begin, DateTime end)
    {
        if (begin < end)
        {
            this.Begin = begin;
            this.End = end;
        }
        else if (begin > end)
        {
            this.Begin = end;
            this.End = begin;
        }
        else
            throw new ArgumentException("时间范围的两个端点时间必须不同");
    }

    public DateTime Begin { get; private set; }

    public DateTime End { get; private set; }

    public TimeSpan TimeSpan => this.End - this.Begin;

    public bool Contains(DateTime dateTime)
    {
        return dateTime >= this.Begin && dateTime < this.End;
    }

    /// <summary>
    /// Checking both Begins covers every overlap, because one of two overlapping ranges must start
    /// inside the other. Touching ranges do not overlap: for [1,3) and [3,5), 3 is not in the first
    /// and 1 is not in the second.
    /// </summary>
    public bool Overlaps(DateTimeRange range)
    {
        return this.Contains(range.Begin) || range.Contains(this.Begin);
    }

    /// <summary>
    /// other.End picks the branch and other.Begin picks the case within it; since other.Begin &lt;
    /// other.End, an End before this.Begin already means Earlier. Example: with this as [10,20) and
    /// other as [5,15), End 15 &lt; 20 and Begin 5 &lt; 10 give OverlayOnLeft.
    /// </summary>
    public DateTimeRangeRelation CompareTo(DateTimeRange other)
    {
        if (other.End < this.Begin)
            return DateTimeRangeRelation.Earlier;
        if (other.End == this.Begin)
            return DateTimeRangeRelation.NearForLeft;
        if (other.End < this.End)
        {
            if (other.Begin < this.Begin)
                return DateTimeRangeRelation.OverlayOnLeft;
            if (other.Begin == this.Begin)
                return DateTimeRangeRelation.AdjoinOnLeftAndInnerRight;
            return DateTimeRangeRelation.BothInner;
        }
        if (other.End == this.End)
        {
            if (other.Begin < this.Begin)
                return DateTimeRangeRelation.AdjoinOnRightAndLeftOuterOver;
            if (other.Begin == this.Begin)
                return DateTimeRangeRelation.Coincidence;
            return DateTimeRangeRelation.AdjoinOnRightAndInnerLeft;
        }
        //other.End > this.End
        if (other.Begin < this.Begin)
            return DateTimeRangeRelation.BothOuterOver;
        if (other.Begin == this.Begin)
            return DateTimeRangeRelation.AdjoinOnLeftAndRightOuterOver;
        if (other.Begin < this.End)
            return DateTimeRangeRelation.OverlayOnRight;
        if (other.Begin == this.End)
            return DateTimeRangeRelation.NearForRight;
        return DateTimeRangeRelation.Later;
    }

    internal static DateTime GetMax(DateTime dt1, DateTime dt2)
    {
        return (dt1 > dt2) ? dt1 : dt2;
    }

    internal static DateTime GetMin(DateTime dt1, DateTime dt2)
    {
        return (dt1 < dt2) ? dt1 : dt2;
    }

    public static DateTimeRange FromYear(int year)
    {
        var begin = new DateTime(year, 1, 1);
        return new DateTimeRange(begin, begin.AddYears(1));
    }
    public static DateTimeRange FromMonth(DateTime yearMonth)
    {
        // Moves back to day 1 of the month, and Date drops the time of day: for day 17 this is
        // AddDays(-16).
        var begin = yearMonth.Date.AddDays(1 - yearMonth.Day);
        return new DateTimeRange(begin, begin.AddMonths(1));
    }
    public static DateTimeRange FromDay(DateTime day)
    {
        var begin = day.Date;
        return new DateTimeRange(begin, begin.AddDays(1));
    }
    public static DateTimeRange FromHour(DateTime dayHour)
    {
        var begin = dayHour.Date.AddHours(dayHour.Hour);
        return new DateTimeRange(begin, begin.AddHours(1));
    }
    /// <summary>
    /// Compares the endpoints only; a null argument throws NullReferenceException.
    /// </summary>
    public static bool Equals(DateTimeRange range1, DateTimeRange range2)
    {
        return range1.Begin == range2.Begin && range1.End == range2.End;
    }

    /// <summary>
    /// Spans from the earliest Begin to the latest End and fills any gap: [1,2) | [5,6) gives
    /// [1,6). It never throws, since each input already has Begin &lt; End.
    /// </summary>
    public static DateTimeRange operator |(DateTimeRange range1, DateTimeRange range2)
        => new(GetMin(range1.Begin, range2.Begin), GetMax(range1.End, range2.End));

    /// <summary>
    /// The inputs must truly overlap. Disjoint or merely touching ranges have no intersection, and
    /// an empty range cannot exist, so they throw.
    /// </summary>
    public static DateTimeRange operator &(DateTimeRange range1, DateTimeRange range2)
        => range1.Overlaps(range2)
            ? new(GetMax(range1.Begin, range2.Begin), GetMin(range1.End, range2.End))
            : throw new ArgumentException("两个时间范围没有重叠");
}
