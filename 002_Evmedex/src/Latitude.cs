/*
 * Stores a latitude as signed decimal degrees, positive for north and negative for south, and
 * converts it implicitly to and from double. Resolve and ToString split the value into degrees,
 * minutes and seconds the same way. TryLatitude accepts either a plain number or a
 * degrees-minutes-seconds string with an optional N or S letter before or after it.
 */
namespace Evmedex
{
	using System;
    using System.Globalization;
    using System.Text.RegularExpressions;

    /// <summary>
    /// 纬度。
    /// </summary>
    [Serializable]
    public struct Latitude
    {
        #region Private Fields

        private double _Value;

        #endregion

        #region Constructors

        /// <summary>
        /// 构造 Evmedex.Latitude 结构。
        /// </summary>
        /// <param name="value">纬度的度数。</param>
        private Latitude( double value ) { this._Value = value; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Takes the absolute value, keeps the whole degrees, and then multiplies the remainder by
        /// 60 twice to get minutes and seconds. Example: 31.5125 gives N, 31, 30 and about 45
        /// seconds, while -31.5125 gives S with the same numbers.
        /// </summary>
        public Tuple<char, int, int, float> Resolve()
        {
            double seconds = this._Value;
            char type = 'N';
            if( seconds < 0 )
            {
                seconds = -seconds;
                type = 'S';
            }

            int degree = (int) Math.Floor( seconds );
            seconds -= degree;
            seconds *= 60;
            int minute = (int) Math.Floor( seconds );
            seconds -= minute;
            seconds *= 60;
            float second = (float) seconds;

            return new Tuple<char, int, int, float>( type, degree, minute, second );
        }

        public override string ToString()
        {
            double seconds = this._Value;
            char type = 'N';
            if( seconds < 0 )
            {
                seconds = -seconds;
                type = 'S';
            }

            int degree = (int) Math.Floor( seconds );
            seconds -= degree;
            seconds *= 60;
            int minute = (int) Math.Floor( seconds );
            seconds -= minute;
            seconds *= 60;
            // Only the seconds are rounded, to tenths, by rounding ten times the value to an
            // integer and later dividing by 10.0.
            int second = (int) Math.Round( seconds * 10 );

            // Example: 31.5125 formats as 31°30′45″N.
            return string.Format( "{0}°{1}′{2}″{3}", degree, minute, second / 10.0, type );
        }

        #endregion

        #region Explicit & Implicit methods

        public static implicit operator double( Latitude latitude ) { return latitude._Value; }

        public static implicit operator Latitude( double value ) { return new Latitude( value ); }

        public static bool TryLatitude( string value, out Latitude latitude )
        {
            latitude = default;
            if( string.IsNullOrWhiteSpace( value ) ) return false;
            // A plain number is tried first using the current culture's number format, so decimal
            // degrees never reach the regex.
            if( double.TryParse( value.Trim(), out var s ) )
            {
                latitude = s;
                return true;
            }

            var match = LatitudeRegex.Match( value );
            if( match.Success )
            {
                // Groups 5 to 8 are the leading-letter form: the letter, then degrees, minutes and
                // seconds. Groups 1 to 4 are the trailing-letter form. Degrees and minutes are
                // integers, and seconds may have a fraction and are parsed with the invariant
                // culture.
                if( match.Groups[ 6 ].Success )
                {
                    // Example: N31°30′45″ gives 45/3600 + 30/60 + 31 = 31.5125.
                    double seconds = double.Parse( match.Groups[ 8 ].Value, CultureInfo.InvariantCulture ) / 3600
                        + int.Parse( match.Groups[ 7 ].Value ) / 60d
                        + int.Parse( match.Groups[ 6 ].Value );
                    // Only an S, in either case, makes the value negative; with no letter the
                    // latitude counts as north.
                    if( match.Groups[ 5 ].Success ) { if( char.ToLower( match.Groups[ 5 ].Value[ 0 ] ) == 's' ) seconds = -seconds; }
                    latitude = seconds;
                    return true;
                }
                else if( match.Groups[ 1 ].Success )
                {
                    double seconds = double.Parse( match.Groups[ 3 ].Value, CultureInfo.InvariantCulture ) / 3600
                        + int.Parse( match.Groups[ 2 ].Value ) / 60d
                        + int.Parse( match.Groups[ 1 ].Value );
                    if( match.Groups[ 4 ].Success ) { if( char.ToLower( match.Groups[ 4 ].Value[ 0 ] ) == 's' ) seconds = -seconds; }
                    latitude = seconds;
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Accepts ° or º for degrees, ′ or an apostrophe for minutes, and ″ or a double quote for
        /// seconds. Degrees and minutes take one or two digits, and seconds take one or two digits
        /// with an optional fraction.
        /// </summary>
        private static readonly Regex LatitudeRegex = new Regex( @"^(?:(\d{1,2})(?:°|º)(\d{1,2})(?:′|')(\d{1,2}(?:\.\d+)?)(?:″|"")([NS])?)|(?:(?:([NS])?(\d{1,2})(?:°|º)(\d{1,2})(?:′|')(\d{1,2}(?:\.\d+)?)(?:″|"")))(?:\s*)$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase );

        #endregion
    }
}
