/*
 * Represents a calendar-aware duration as whole years, whole months and a number of seconds. The
 * fields are kept apart because years and months have no fixed length in seconds. An interval is
 * built from factories or parsed from compact text such as 1y2m3d4h5, and is written out in
 * English words. Intervals compare field by field and are applied to a DateTime through the + and
 * - operators, which call AddYears, AddMonths and AddSeconds in turn.
 */
namespace Evmedex
{
    using System;
    using System.Globalization;
    using System.Runtime.InteropServices;
    using System.Text.RegularExpressions;

    /// <summary>
    /// 时间间隔泛型类。
    /// </summary>
    [Serializable]
    [ComVisible( true )]
    public struct Interval : IComparable, IComparable<Interval>, IEquatable<Interval>
    {
        #region Public Fields

        public static readonly Interval Empty = new Interval( 0, 0, 0 );

        #endregion

        #region Private Fields

        /// <summary>
        /// Each unit is optional, and the units must come in this order. Years y and months m are
        /// integers, days d and hours h may have a fraction, and a trailing bare number is seconds.
        /// There is no minutes unit: m means months. Case is ignored, and an empty string matches,
        /// which gives a zero interval.
        /// </summary>
        private static readonly Regex _IntervalPattern = new Regex( @"^(?:(\d+)y)?(?:(\d+)m)?(?:(\d+(?:\.\d+)?)d)?(?:(\d+(?:\.\d+)?)h)?(\d+(?:\.\d+)?)?$", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.Singleline );

        private readonly int _Years;
        private readonly int _Monthes;
        /// <summary>
        /// Days, hours, minutes and seconds are all stored together in this one field as seconds.
        /// </summary>
        private readonly double _Seconds;

        #endregion

        #region Constructors

        private Interval( int years, int monthes, double seconds )
        {
            this._Years = years;
            this._Monthes = monthes;
            this._Seconds = seconds;
        }

        #endregion

        #region IComparable, IComparable<Interval>, IEquatable<Interval> Members

        /// <summary>
        /// A boxed Interval is compared by value, and null sorts below any interval. Any other type
        /// throws NotSupportedException.
        /// </summary>
        public int CompareTo( object obj )
        {
            if( obj is Interval interval )
                return this.CompareTo( interval );
            if( obj == null ) return 1;
            throw new NotSupportedException();
        }

        /// <summary>
        /// Compares years first, then months, then seconds, with no conversion between them. So
        /// FromMonthes(13) sorts below FromYear(1), and FromDays(400) sorts below FromMonthes(1).
        /// </summary>
        public int CompareTo( Interval other )
        {
            int result = this._Years.CompareTo( other._Years );
            if( result == 0 )
            {
                result = this._Monthes.CompareTo( other._Monthes );
                if( result == 0 )
                {
                    result = this._Seconds.CompareTo( other._Seconds );
                }
            }

            return result;
        }

        /// <summary>
        /// Compares the three fields exactly, so FromYear(1) and FromMonthes(12) are not equal.
        /// </summary>
        public bool Equals( Interval other ) { return this._Years == other._Years && this._Monthes == other._Monthes && this._Seconds == other._Seconds; }

        #endregion

        /// <summary>
        /// Writes out each nonzero field and joins them with and, showing seconds through TimeSpan
        /// formatting. Example: 1 year, 2 months and 90 seconds gives 1 year and 2 monthes
        /// 00:01:30.
        /// </summary>
        public override string ToString()
        {
            if( this._Years == 0 && this._Monthes == 0 && this._Seconds == 0 ) return "empty";
            if( this._Monthes == 0 && this._Seconds == 0 )
            {
                if( this._Years == 1 ) return "1 year";
                return string.Format( "{0} years", this._Years );
            }
            else if( this._Years == 0 && this._Seconds == 0 )
            {
                if( this._Monthes == 1 ) return "1 month";
                return string.Format( "{0} monthes", this._Monthes );
            }
            else if( this._Years == 0 && this._Monthes == 0 ) return TimeSpan.FromSeconds( this._Seconds ).ToString();
            else if( this._Seconds == 0 )
            {
                if( this._Years == 1 )
                {
                    if( this._Monthes == 1 ) return "1 year and 1 month";
                    return string.Format( "1 year and {0} monthes", this._Monthes );
                }
                else if( this._Monthes == 1 ) return string.Format( "{0} years and 1 month", this._Years );
                return string.Format( "{0} years and {1} monthes", this._Years, this._Monthes );
            }
            else if( this._Years == 0 )
            {
                if( this._Monthes == 1 ) return string.Format( "1 month and {0}", TimeSpan.FromSeconds( this._Seconds ) );
                return string.Format( "{0} monthes and {1}", this._Monthes, TimeSpan.FromSeconds( this._Seconds ) );
            }
            else if( this._Monthes == 0 )
            {
                if( this._Years == 1 ) return string.Format( "1 year and {0}", TimeSpan.FromSeconds( this._Seconds ) );
                return string.Format( "{0} years and {1}", this._Years, TimeSpan.FromSeconds( this._Seconds ) );
            }

            if( this._Years == 1 )
            {
                if( this._Monthes == 1 ) return string.Format( "1 year and 1 month {0}", TimeSpan.FromSeconds( this._Seconds ) );
                return string.Format( "1 year and {0} monthes {1}", this._Monthes, TimeSpan.FromSeconds( this._Seconds ) );
            }
            else if( this._Monthes == 1 ) return string.Format( "{0} years and 1 monthe {1}", this._Years, TimeSpan.FromSeconds( this._Seconds ) );
            return string.Format( "{0} years and {1} monthes {2}", this._Years, this._Monthes, TimeSpan.FromSeconds( this._Seconds ) );
        }

        #region Static Methods

        public static Interval FromYear( int year ) { return new Interval( year, 0, 0 ); }

        public static Interval FromMonthes( int monthes ) { return new Interval( 0, monthes, 0 ); }

        /// <summary>
        /// Days and hours become seconds at a fixed 86400 and 3600; for example, FromDays(1.5)
        /// holds 129600 seconds.
        /// </summary>
        public static Interval FromDays( double days ) { return new Interval( 0, 0, days * 24 * 60 * 60 ); }

        public static Interval FromHours( double hours ) { return new Interval( 0, 0, hours * 60 * 60 ); }

        public static Interval FromMinutes( double minutes ) { return new Interval( 0, 0, minutes * 60 ); }

        public static Interval FromSeconds( double seconds ) { return new Interval( 0, 0, seconds ); }

        /// <summary>
        /// Groups 1 to 5 hold years, months, days, hours and seconds. Example: 1y2m3.5d gives 1
        /// year, 2 months and 302400 seconds, and 2h30 gives 7230 seconds. A year or month count
        /// beyond int range makes int.Parse throw, even when called from TryParse.
        /// </summary>
        private static Interval FromMatch( GroupCollection groups )
        {
            int years = 0, monthes = 0;
            double seconds = 0;

            if( groups[ 1 ].Success )
                years = int.Parse( groups[ 1 ].Value );

            if( groups[ 2 ].Success )
                monthes = int.Parse( groups[ 2 ].Value );

            if( groups[ 3 ].Success )
                seconds += double.Parse( groups[ 3 ].Value, CultureInfo.InvariantCulture ) * 24 * 60 * 60;

            if( groups[ 4 ].Success )
                seconds += double.Parse( groups[ 4 ].Value, CultureInfo.InvariantCulture ) * 60 * 60;

            if( groups[ 5 ].Success )
                seconds += double.Parse( groups[ 5 ].Value, CultureInfo.InvariantCulture );

            return new Interval( years, monthes, seconds );
        }

        /// <summary>
        /// A null s makes Regex.Match throw ArgumentNullException rather than return false. When
        /// the text does not match, interval is set to Empty.
        /// </summary>
        public static bool TryParse( string s, out Interval interval )
        {
            var match = _IntervalPattern.Match( s );
            if( match.Success )
            {
                interval = FromMatch( match.Groups );
                return true;
            }
            else
            {
                interval = Empty;
                return false;
            }
        }

        /// <summary>
        /// Parses the same way as TryParse, but a mismatch throws NotSupportedException with the
        /// input in its message.
        /// </summary>
        public static Interval Parse( string s )
        {
            var match = _IntervalPattern.Match( s );
            if( match.Success )
                return FromMatch( match.Groups );
            throw new NotSupportedException( "无效的时间间隔字符串：" + s );
        }

        #endregion

        #region Operators

        /// <summary>
        /// Years are added before months, and months before seconds. AddYears and AddMonths clamp
        /// to the last valid day of the target month, for example when a day-31 start moves into a
        /// shorter month, so this order can change the result.
        /// </summary>
        public static DateTime operator +( DateTime start, Interval interval )
        {
            var result = start.AddYears( interval._Years );
            result = result.AddMonths( interval._Monthes );
            return result.AddSeconds( interval._Seconds );
        }

        /// <summary>
        /// Removes the same fields in the same order. After clamping, (start + i) - i need not
        /// equal start.
        /// </summary>
        public static DateTime operator -( DateTime start, Interval interval )
        {
            var result = start.AddYears( -interval._Years );
            result = result.AddMonths( -interval._Monthes );
            return result.AddSeconds( -interval._Seconds );
        }

        #endregion
    }
}
