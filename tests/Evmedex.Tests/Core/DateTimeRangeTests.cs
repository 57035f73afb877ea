/*
 * Checks DateTimeRange construction, containment, overlap and all thirteen CompareTo results
 * against a fixed [5, 10) range. It also covers the merging and set operators of
 * DateTimeRangeArray, and Interval parsing and arithmetic. D and R build dates and ranges from day
 * numbers within one month, and Spans flattens ranges into begin and end pairs so whole arrays
 * compare at once.
 */
namespace Evmedex.Tests.Core;

public class DateTimeRangeTests
{
    private static DateTime D(int day) => new(2024, 1, day);

    private static DateTimeRange R(int from, int to) => new(D(from), D(to));

    private static (DateTime, DateTime)[] Spans(IEnumerable<DateTimeRange> ranges) => ranges.Select(r => (r.Begin, r.End)).ToArray();

    [Fact]
    public void Ranges_OrderTheirEnds_ContainTheirBeginNotTheirEnd_AndMergeInAnArray()
    {
        var january = DateTimeRange.FromMonth(new DateTime(2024, 1, 17, 9, 0, 0));
        Assert.Equal((D(1), new DateTime(2024, 2, 1)), (january.Begin, january.End));
        Assert.True(january.Contains(D(1)));
        Assert.False(january.Contains(january.End));
        // Reversed endpoints are swapped into order, and equal endpoints throw.
        Assert.Equal((D(1), D(5)), (R(5, 1).Begin, R(5, 1).End));
        Assert.Throws<ArgumentException>(() => R(3, 3));

        var array = new DateTimeRangeArray();
        // The ranges are added out of order: [1,3) and [2,5) merge into [1,5), and [10,12) with
        // [11,20) into [10,20), so the total is 4 + 10 = 14 days.
        array.AddRanges([R(10, 12), R(1, 3), R(2, 5), R(11, 20)]);
        Assert.Equal(new[] { (D(1), D(5)), (D(10), D(20)) }, Spans(array));
        Assert.True(array.Contains(D(15)));
        Assert.False(array.Contains(D(7)));
        Assert.Equal(TimeSpan.FromDays(14), array.TimeSpan);
    }

    /// <summary>
    /// [1,3) and [3,5) only touch, because ends are exclusive, so they do not overlap in either
    /// direction.
    /// </summary>
    [Theory]
    [InlineData(1, 3, 3, 5, false)]
    [InlineData(1, 4, 3, 5, true)]
    [InlineData(1, 9, 3, 5, true)]
    public void Overlaps_IsSymmetric_AndTouchingRangesDoNotOverlap(int a, int b, int c, int d, bool overlaps)
    {
        Assert.Equal(overlaps, R(a, b).Overlaps(R(c, d)));
        Assert.Equal(overlaps, R(c, d).Overlaps(R(a, b)));
    }

    /// <summary>
    /// Each case moves the other range's start and end from wholly before [5, 10) to wholly after
    /// it.
    /// </summary>
    [Theory]
    [InlineData(1, 3, DateTimeRangeRelation.Earlier)]
    [InlineData(1, 5, DateTimeRangeRelation.NearForLeft)]
    [InlineData(1, 7, DateTimeRangeRelation.OverlayOnLeft)]
    [InlineData(5, 7, DateTimeRangeRelation.AdjoinOnLeftAndInnerRight)]
    [InlineData(6, 8, DateTimeRangeRelation.BothInner)]
    [InlineData(1, 10, DateTimeRangeRelation.AdjoinOnRightAndLeftOuterOver)]
    [InlineData(5, 10, DateTimeRangeRelation.Coincidence)]
    [InlineData(7, 10, DateTimeRangeRelation.AdjoinOnRightAndInnerLeft)]
    [InlineData(1, 12, DateTimeRangeRelation.BothOuterOver)]
    [InlineData(5, 12, DateTimeRangeRelation.AdjoinOnLeftAndRightOuterOver)]
    [InlineData(7, 12, DateTimeRangeRelation.OverlayOnRight)]
    [InlineData(10, 12, DateTimeRangeRelation.NearForRight)]
    [InlineData(11, 12, DateTimeRangeRelation.Later)]
    public void CompareTo_PlacesTheOtherRange(int from, int to, DateTimeRangeRelation relation)
        => Assert.Equal(relation, R(5, 10).CompareTo(R(from, to)));

    [Fact]
    public void ArrayOperators_KeepEveryOverlap_AndJoinRanges()
    {
        var a = new DateTimeRangeArray(new[] { R(1, 3), R(5, 8) });
        var b = new DateTimeRangeArray(new[] { R(2, 6) });
        // Intersection keeps each piece of a that lies inside [2,6). Union chains [1,3), [2,6) and
        // [5,8) into one range because each overlaps the next.
        Assert.Equal(new[] { (D(2), D(3)), (D(5), D(6)) }, Spans(a & b));
        Assert.Equal(new[] { (D(1), D(8)) }, Spans(a | b));
        (DateTimeRangeArray.Empty | DateTimeRangeArray.Empty).Add(R(1, 2));
        // Changing the union result on the line above left the shared Empty untouched, so | gives
        // a separate array.
        Assert.Empty(DateTimeRangeArray.Empty);
        // For single ranges, & of two disjoint ranges throws, since an empty range cannot exist.
        Assert.Throws<ArgumentException>(() => R(1, 3) & R(5, 8));
        Assert.True(new DateTimeRangeArray(new[] { R(5, 8), R(1, 3) }).Contains(D(2)));
    }

    [Fact]
    public void Interval_ParsesItsUnits_AndShiftsDates()
    {
        // The bare trailing number counts as seconds. Year and month are applied before days and
        // clock time, so adding from the end of a long month clamps to the end of the next,
        // shorter month and then moves two days on. Subtracting removes year and month first and
        // lands back on the starting day.
        var interval = Interval.Parse("1y1m2d3h30");
        Assert.Equal(new DateTime(2025, 3, 2, 3, 0, 30), new DateTime(2024, 1, 31) + interval);
        Assert.Equal(new DateTime(2024, 1, 31), new DateTime(2025, 3, 2, 3, 0, 30) - interval);
        Assert.Equal("1 year and 1 month 2.03:00:30", interval.ToString());
        // An unknown unit makes TryParse return false with Interval.Empty, and makes Parse throw
        // NotSupportedException.
        Assert.False(Interval.TryParse("5w", out var none));
        Assert.Equal(Interval.Empty, none);
        Assert.Throws<NotSupportedException>(() => Interval.Parse("5w"));
    }
}
