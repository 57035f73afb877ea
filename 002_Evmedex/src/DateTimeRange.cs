namespace Evmedex
{
    using System;

    /// <summary>
    /// 日期时间类型的扩展类。
    /// </summary>
    public static class DateTimeExtension
    {
        /// <summary>
        /// 获取时间在日内的位置百分比。
        /// </summary>
        /// <param name="now">要计算的时间值。</param>
        /// <returns>时间位置百分比。</returns>
        public static double PercentOfDay( this DateTime now ) { return now.Subtract( now.Date ).TotalSeconds / 864; }

        /// <summary>
        /// 获取时间在日内某小时的位置百分比。
        /// </summary>
        /// <param name="now">要计算的时间值。</param>
        /// <returns>时间位置百分比。</returns>
        public static double PercentOfHour( this DateTime now ) { return now.Subtract( now.Date.AddHours( now.Hour ) ).TotalSeconds / 36; }
    }

    /// <summary>
    /// 表示一个时间范围。
    /// </summary>
    public sealed class DateTimeRange
    {
        /// <summary>
        /// Endpoints may be given in either order; they are swapped so that Begin is always
        /// strictly earlier than End. Equal endpoints throw, so an empty range can never exist.
        /// </summary>
        public DateTimeRange( DateTime begin, DateTime end )
        {
            if( begin < end )
            {
                this.Begin = begin;
                this.End = end;
            }
            else if( begin > end )
            {
                this.Begin = end;
                this.End = begin;
            }
            else
            {
                throw new ArgumentException( "时间范围的两个端点时间必须不同" );
            }
        }

        /// <summary>
        /// 获取时间范围的起始时间。
        /// </summary>
        public DateTime Begin { get; private set; }

        /// <summary>
        /// 获取时间范围的结束时间（边界值不含）。
        /// </summary>
        public DateTime End { get; private set; }

        /// <summary>
        /// 获取时间范围的时间跨度。
        /// </summary>
        public TimeSpan TimeSpan => this.End - this.Begin;

        /// <summary>
        /// 获取一个值，指示指定的时间是否包含于时间范围中。
        /// </summary>
        /// <param name="dateTime">要检查的时间。</param>
        /// <returns>如果时间包含于时间范围则为 true，否则为 false。</returns>
        public bool Contains( DateTime dateTime ) => dateTime >= this.Begin && dateTime < this.End;

        /// <summary>
        /// 获取一个值，指示指定的时间范围是否与当前时间范围重叠。
        /// </summary>
        /// <param name="range">一个时间范围。</param>
        /// <returns>如果两个时间范围有共同的时间部分则为 true，否则为 false。</returns>
        public bool Overlaps( DateTimeRange range ) => range.Begin < this.End && this.Begin < range.End;

        /// <summary>
        /// 比较两个时间范围的关系。
        /// </summary>
        /// <param name="other">要比较的另一个时间范围。</param>
        /// <returns>两时间范围的关系标识。</returns>
        public DateTimeRangeRelation CompareTo( DateTimeRange other )
        {
            // If [D - (R+L)) is earlier then [R - L).
            if( other.End < this.Begin ) return DateTimeRangeRelation.Earlier;

            // If [D - (R+L)) is none, [R - L) is next.
            if( other.End == this.Begin ) return DateTimeRangeRelation.NearForLeft;

            // Past the two checks above, other.End is later than this.Begin, so every branch below
            // has some overlap or touches this range's end.
            if( other.End < this.End )
            {
                // If [D - (R+L)) covers partial or all [R - L), he is the left side of [R - L)
                if( other.Begin < this.Begin ) return DateTimeRangeRelation.OverlayOnLeft;

                // Same start but an earlier end, so other sits inside this range, flush with its
                // left edge.
                if( other.Begin == this.Begin ) return DateTimeRangeRelation.AdjoinOnLeftAndInnerRight;

                // If [D - (R+L)) is contained in [R - L).
                return DateTimeRangeRelation.BothInner;
            }

            if( other.End == this.End )
            {// [D - (R+L)) has the same end time as [R - L)
                // Same end but an earlier start, so other contains this range and shares its right
                // edge.
                if( other.Begin < this.Begin ) return DateTimeRangeRelation.AdjoinOnRightAndLeftOuterOver;

                if( other.Begin == this.Begin ) return DateTimeRangeRelation.Coincidence;

                return DateTimeRangeRelation.AdjoinOnRightAndInnerLeft;
            }

            // If [D - (R+L)) covers all [R - L), he is the right side of [R - L)
            if( other.Begin < this.Begin ) return DateTimeRangeRelation.BothOuterOver;

            // Same start and a later end, so other contains this range and shares its left edge.
            if( other.Begin == this.Begin ) return DateTimeRangeRelation.AdjoinOnLeftAndRightOuterOver;

            if( other.Begin < this.End ) return DateTimeRangeRelation.OverlayOnRight;

            // Ends are exclusive, so a range that starts exactly at End touches this one without
            // overlapping it.
            if( other.Begin == this.End ) return DateTimeRangeRelation.NearForRight;

            // If [D - (R+L)) is later then [R - L)
            return DateTimeRangeRelation.Later;
        }

        internal static DateTime GetMax( DateTime dt1, DateTime dt2 ) => dt1 > dt2 ? dt1 : dt2;

        internal static DateTime GetMin( DateTime dt1, DateTime dt2 ) => dt1 < dt2 ? dt1 : dt2;

        /// <summary>
        /// 从一个年分创建时间范围。
        /// </summary>
        /// <param name="year">年分。</param>
        /// <returns>时间范围。</returns>
        public static DateTimeRange FromYear( int year )
        {
            DateTime begin = new DateTime( year, 1, 1 );
            return new DateTimeRange( begin, begin.AddYears( 1 ) );
        }

        /// <summary>
        /// 从一个时间创建时间范围。
        /// </summary>
        /// <param name="yearMonth">年月。</param>
        /// <returns>时间范围。</returns>
        public static DateTimeRange FromMonth( DateTime yearMonth )
        {
            // Steps back to day 1 of the month, for example the 17th plus 1 - 17 = -16 days gives
            // the 1st, with the time of day removed.
            DateTime begin = yearMonth.Date.AddDays( 1 - yearMonth.Day );
            return new DateTimeRange( begin, begin.AddMonths( 1 ) );
        }

        /// <summary>
        /// 从一个时间创建时间范围。
        /// </summary>
        /// <param name="day">时间。</param>
        /// <returns>时间范围。</returns>
        public static DateTimeRange FromDay( DateTime day )
        {
            DateTime begin = day.Date;
            return new DateTimeRange( begin, begin.AddDays( 1 ) );
        }

        /// <summary>
        /// 从一个时间创建时间范围。
        /// </summary>
        /// <param name="dayHour">年月日时。</param>
        /// <returns>时间范围。</returns>
        public static DateTimeRange FromHour( DateTime dayHour )
        {
            // Keeps the date and the hour and drops minutes and seconds, so 10:45 gives the range
            // 10:00 to 11:00.
            DateTime begin = dayHour.Date.AddHours( dayHour.Hour );
            return new DateTimeRange( begin, begin.AddHours( 1 ) );
        }

        public static bool Equals( DateTimeRange range1, DateTimeRange range2 ) => range1.Begin == range2.Begin && range1.End == range2.End;

        /// <summary>
        /// Gives the hull from the earliest begin to the latest end. Any gap between two disjoint
        /// ranges is covered too.
        /// </summary>
        public static DateTimeRange operator |( DateTimeRange range1, DateTimeRange range2 )
        {
            return new DateTimeRange( GetMin( range1.Begin, range2.Begin ), GetMax( range1.End, range2.End ) );
        }

        /// <summary>
        /// Takes the later begin and the earlier end. Ranges that do not overlap, or only touch,
        /// have no intersection and throw, as an empty range cannot exist.
        /// </summary>
        public static DateTimeRange operator &( DateTimeRange range1, DateTimeRange range2 )
        {
            if( !range1.Overlaps( range2 ) )
            {
                throw new ArgumentException( "两个时间范围没有重叠" );
            }
            return new DateTimeRange( GetMax( range1.Begin, range2.Begin ), GetMin( range1.End, range2.End ) );
        }
    }
}
