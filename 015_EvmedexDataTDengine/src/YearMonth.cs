/*
 * Calendar month value used to step through monthly ranges. CompareTo orders by year then month,
 * Next rolls December over to January of the following year, and FirstDay gives the timestamp text
 * of the month's first midnight.
 */
using System;

namespace Evmedex.Data.TDengine
{
    internal sealed class YearMonth : IComparable<YearMonth>
    {
        public YearMonth(int year, int month)
        {
            Year= year;
            Month = month;
        }

        public int Year { get; }

        public int Month { get; }

        public string FirstDay => $"{Year}-{Month:D2}-01 00:00:00.000";

        public int CompareTo(YearMonth? other)
        {
            var compare = Year.CompareTo(other.Year);
            if (compare == 0)
            {
                compare = Month.CompareTo(other.Month);
            }

            return compare;
        }

        public YearMonth Next()
        {
            // Month 12 of year Y becomes month 1 of Y + 1.
            if (Month == 12)
            {
                return new YearMonth(Year + 1, 1);
            }

            return new YearMonth(Year, Month + 1);
        }

        public static YearMonth CreateFrom(DateTime day) => new YearMonth (day.Year, day.Month);
    }
}
