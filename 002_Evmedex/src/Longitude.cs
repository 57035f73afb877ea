/*
 * Stores a longitude as signed decimal degrees, positive for east and negative for west, and
 * converts it implicitly to and from double. Resolve and ToString split the value into degrees,
 * minutes and seconds the same way. TryLongitude accepts either a plain number or a
 * degrees-minutes-seconds string with an optional E or W letter before or after it.
 */
namespace Evmedex
{
	using System;
    using System.Globalization;
    using System.Text.RegularExpressions;

    /// <summary>
    /// 经度。
    /// </summary>
    [Serializable]
    public struct Longitude
    {
        #region Private Fields

        private double _Value;

        #endregion

        #region Constructors

        /// <summary>
        /// 构造 Evmedex.Longitude 结构。
        /// </summary>
        /// <param name="value">经度的度数。</param>
        private Longitude( double value ) { this._Value = value; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Takes the absolute value, keeps the whole degrees, and then multiplies the remainder by
        /// 60 twice to get minutes and seconds. Example: 121.47 gives E, 121, 28 and about 12
        /// seconds, while -121.47 gives W with the same numbers.
        /// </summary>
        public Tuple<char, int, int, float> Resolve()
        {
            double seconds = this._Value;
            char type = 'E';
            if( seconds < 0 )
            {
                seconds = -seconds;
                type = 'W';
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
            char type = 'E';
            if( seconds < 0 )
            {
                seconds = -seconds;
                type = 'W';
            }

            int degree = (int) Math.Floor( seconds );
            seconds -= degree;
            seconds *= 60;
            int minute = (int) Math.Floor( seconds );
            seconds -= minute;
            seconds *= 60;
            // Only the seconds are rounded, to tenths, by rounding ten times the value to an
            // integer and later dividing by 10.0. For 121.47 the raw seconds come out just under
            // 12, and rounding gives 12.
            int second = (int) Math.Round( seconds * 10 );

            // Example: 121.47 formats as 121°28′12″E.
            return string.Format( "{0}°{1}′{2}″{3}", degree, minute, second / 10.0, type );
        }

        #endregion

        #region Explicit & Implicit methods

        public static implicit operator double( Longitude longitude ) { return longitude._Value; }

        public static implicit operator Longitude( double value ) { return new Longitude( value ); }

        public static bool TryLongitude( string value, out Longitude longitude )
        {
            longitude = default;
            if( string.IsNullOrWhiteSpace( value ) ) return false;
            // A plain number is tried first using the current culture's number format, so decimal
            // degrees never reach the regex.
            if( double.TryParse( value.Trim(), out var s ) )
            {
                longitude = s;
                return true;
            }

            var match = LongitudeRegex.Match( value );
            if( match.Success )
            {
                // Groups 5 to 8 are the leading-letter form: the letter, then degrees, minutes and
                // seconds. Groups 1 to 4 are the trailing-letter form. Degrees and minutes are
                // integers, and seconds may have a fraction and are parsed with the invariant
                // culture.
                if( match.Groups[ 6 ].Success )
                {
                    double seconds = double.Parse( match.Groups[ 8 ].Value, CultureInfo.InvariantCulture ) / 3600
                        + int.Parse( match.Groups[ 7 ].Value ) / 60d
                        + int.Parse( match.Groups[ 6 ].Value );
                    // Only a W, in either case, makes the value negative; with no letter the
                    // longitude counts as east.
                    if( match.Groups[ 5 ].Success ) { if( char.ToLower( match.Groups[ 5 ].Value[ 0 ] ) == 'w' ) seconds = -seconds; }
                    longitude = seconds;
                    return true;
                }
                else if( match.Groups[ 1 ].Success )
                {
                    // Example: 121°28′12″E gives 12/3600 + 28/60 + 121 = 121.47.
                    double seconds = double.Parse( match.Groups[ 3 ].Value, CultureInfo.InvariantCulture ) / 3600
                        + int.Parse( match.Groups[ 2 ].Value ) / 60d
                        + int.Parse( match.Groups[ 1 ].Value );
                    if( match.Groups[ 4 ].Success ) { if( char.ToLower( match.Groups[ 4 ].Value[ 0 ] ) == 'w' ) seconds = -seconds; }
                    longitude = seconds;
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Accepts ° or º for degrees, ′ or an apostrophe for minutes, and ″ or a double quote for
        /// seconds. Degrees take one to three digits, minutes one or two, and seconds one or two
        /// with an optional fraction.
        /// </summary>
        private static readonly Regex LongitudeRegex = new Regex( @"^(?:(\d{1,3})(?:°|º)(\d{1,2})(?:′|')(\d{1,2}(?:\.\d+)?)(?:″|"")([EW])?)|(?:(?:([EW])?(\d{1,3})(?:°|º)(\d{1,2})(?:′|')(\d{1,2}(?:\.\d+)?)(?:″|"")))(?:\s*)$", RegexOptions.Singleline | RegexOptions.Compiled | RegexOptions.IgnoreCase );

        #endregion
    }
}
