/*
 * A calendar-aware span kept as whole years, whole months and fractional seconds, held apart
 * because a month or year has no fixed length in seconds. Values come from the From factories or
 * from parsing compact text such as "1y2m3d4h5". The + and - operators apply them to a DateTime,
 * and comparison and printing work part by part.
 */
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace Evmedex
{
    [System.Serializable()]
    [ComVisible(true)]
    [StructLayout(LayoutKind.Sequential)]
    public struct Interval : System.IComparable, System.IComparable<Interval>, System.IEquatable<Interval>
    {
        public static readonly Interval Empty = new(0, 0, 0.0);

        /// <summary>
        /// The three parts are never normalized into each other, so 13 months stays 13 months
        /// rather than becoming 1 year and 1 month.
        /// </summary>
        private readonly int _Years;
        private readonly int _Monthes;
        private readonly double _Seconds;

        private Interval(int years, int months, double seconds)
        {
            _Years = years;
            _Monthes = months;
            _Seconds = seconds;
        }

        public int CompareTo(object obj)
        {
            // Null sorts before every Interval, and any other non-Interval type throws
            // NotSupportedException.
            if (obj == null) { return 1; }
            if (obj is Interval other)
            {
                return CompareTo(other);
            }

            throw new System.NotSupportedException();
        }

        public int CompareTo(Interval other)
        {
            // Compares years, then months, then seconds. So 0 years 13 months ranks below 1 year 0
            // months, and 1 month ranks above 40 days.
            int value = _Years.CompareTo(other._Years);

            if (value == 0)
            {
                value = _Monthes.CompareTo(other._Monthes);

                if (value == 0)
                {
                    value = _Seconds.CompareTo(other._Seconds);
                }
            }

            return value;
        }

        public bool Equals(Interval other)
        {
            // Each part must match exactly, so 1 year does not equal 12 months, and seconds that
            // differ only by floating-point error are unequal.
            return this._Years == other._Years && this._Monthes == other._Monthes && this._Seconds == other._Seconds;
        }

        public override string ToString()
        {
            // Picks a wording by which parts are non-zero; a single part prints alone and seconds
            // print as TimeSpan text. For example, 90 seconds gives "00:01:30", and 1 year, 2
            // months and 90 seconds gives "1 year and 2 months 00:01:30".
            if (_Years == 0 && _Monthes == 0 && _Seconds == 0)
            {
                return "empty";
            }

            if (_Monthes == 0 && _Seconds == 0)
            {
                if (_Years == 1) { return "1 year"; }
                return $"{_Years} years";
            }
            else if (_Years == 0 && _Seconds == 0)
            {
                if (_Monthes == 1) { return $"1 month"; }
                return $"{_Monthes} months";
            }
            else if (_Years == 0 && _Monthes == 0)
            {
                return System.TimeSpan.FromSeconds(_Seconds).ToString();
            }
            else if (_Seconds == 0)
            {
                if (_Years == 1)
                {
                    if (_Monthes == 1) { return $"1 year and 1 month"; }
                    return $"1 year and {_Monthes} months";
                }
                else
                {
                    if (_Monthes == 1) { return $"{_Years} years and 1 month"; }
                    return $"{_Years} years and {_Monthes} months";
                }
            }
            else if (_Years == 0)
            {
                if (_Monthes == 1) { return $"1 month and {System.TimeSpan.FromSeconds(_Seconds)}"; }
                return $"{_Monthes} months and {System.TimeSpan.FromSeconds(_Seconds)}";
            }
            else if (_Monthes == 0)
            {
                if (_Years == 1) { return $"1 year and {System.TimeSpan.FromSeconds(_Seconds)}"; }
                return $"{_Years} years and {System.TimeSpan.FromSeconds(_Seconds)}";
            }
            else
            {
                if (_Years == 1)
                {
                    if (_Monthes == 1) { return $"1 year and 1 month {System.TimeSpan.FromSeconds(_Seconds)}"; }
                    return $"1 year and {_Monthes} months {System.TimeSpan.FromSeconds(_Seconds)}";
                }
                else
                {
                    if (_Monthes == 1) { return $"{_Years} years and 1 month {System.TimeSpan.FromSeconds(_Seconds)}"; }
                    return $"{_Years} years and {_Monthes} months {System.TimeSpan.FromSeconds(_Seconds)}";
                }
            }
        }

        #region Instance

        public static Interval FromYear(int year)
        {
            return new Interval(year, 0, 0.0);
        }

        public static Interval FromMonthes(int months)
        {
            return new Interval(0, months, 0.0);
        }

        public static Interval FromDays(double days)
        {
            // Days, hours and minutes are all converted into seconds, so 1.5 days becomes 129600
            // seconds.
            return new Interval(0, 0, days * 24.0 * 60.0 * 60.0);
        }

        public static Interval FromHours(double hours)
        {
            return new Interval(0, 0, hours * 60.0 * 60.0);
        }

        public static Interval FromMinutes(double minutes)
        {
            return new Interval(0, 0, minutes * 60.0);
        }

        public static Interval FromSeconds(double seconds)
        {
            return new Interval(0, 0, seconds);
        }

        private static Interval FromMatch(GroupCollection groups)
        {
            var y = 0;
            var m = 0;
            var s = 0.0;

            // Groups 1 and 2 are the y and m counts, read with int.Parse, which throws on digits
            // beyond int range. Groups 3 to 5 are days, hours and bare seconds, each scaled into
            // seconds and summed; "1y2m3d4h5" gives 1 year, 2 months and 259200 + 14400 + 5 =
            // 273605 seconds.
            if (groups[1].Success)
            {
                y = int.Parse(groups[1].Value);
            }
            if (groups[2].Success)
            {
                m = int.Parse(groups[2].Value);
            }
            if (groups[3].Success)
            {
                s += double.Parse(groups[3].Value, CultureInfo.InvariantCulture) * 24.0 * 60.0 * 60.0;
            }
            if (groups[4].Success)
            {
                s += double.Parse(groups[4].Value, CultureInfo.InvariantCulture) * 60.0 * 60.0;
            }
            if (groups[5].Success)
            {
                s += double.Parse(groups[5].Value, CultureInfo.InvariantCulture);
            }

            return new Interval(y, m, s);
        }

        /// <summary>
        /// Every part is optional but the order is fixed: years, months, days, hours, then a
        /// unit-less seconds number. Here 'm' means months, and there is no minutes unit. An empty
        /// string matches and gives Empty, and case is ignored, so "2Y" works.
        /// </summary>
        private static readonly Regex _IntervalPattern = new Regex(@"^(?:(\d+)y)?(?:(\d+)m)?(?:(\d+(?:\.\d+)?)d)?(?:(\d+(?:\.\d+)?)h)?(\d+(?:\.\d+)?)?$", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);

        public static bool TryParse(string s, out Interval interval)
        {
            var match = _IntervalPattern.Match(s);

            if (match.Success)
            {
                interval = FromMatch(match.Groups);
                return true;
            }

            // On failure the out value is Empty, so only the return value tells a failure apart
            // from a parsed zero interval.
            interval = Empty;
            return false;
        }

        public static Interval Parse(string s)
        {
            var match = _IntervalPattern.Match(s);

            if (match.Success)
            {
                return FromMatch(match.Groups);
            }

            // Unlike TryParse, a non-matching string throws NotSupportedException, with the input
            // included in the message.
            throw new System.NotSupportedException("无效的时间间隔字符串：" + s);
        }

        public static System.DateTime operator +(System.DateTime start, Interval interval)
        {
            // Applies years, then months, then seconds. AddMonths clamps to the month's last day,
            // so the 31st plus one month lands on the 30th when the next month has 30 days.
            return start.AddYears(interval._Years).AddMonths(interval._Monthes).AddSeconds(interval._Seconds);
        }

        public static System.DateTime operator -(System.DateTime start, Interval interval)
        {
            // Subtracts each part in the same order. Because of that day clamping, subtracting an
            // interval does not always undo adding it.
            return start.AddYears(-interval._Years).AddMonths(-interval._Monthes).AddSeconds(-interval._Seconds);
        }
        #endregion
    }
}
