/*
 * Splits a longitude or a latitude into display strings: the hemisphere letter, whole degrees,
 * whole minutes and seconds, along with a Result text. The string factories parse their input
 * through TryLongitude or TryLatitude. The nullable factories take values that are already parsed,
 * and both kinds of factory take the parts from Resolve.
 */
namespace Evmedex
{
    using System;

    /// <summary>
    /// 地理位置信息的详细部分。
    /// </summary>
    public sealed class GeoPart
    {
        public static GeoPart FromLongitude( string longitude )
        {
            // Result keeps the raw input even when it cannot be parsed; in that case Type, Degree,
            // Minute and Second stay null.
            var result = new GeoPart { Result = longitude };
            if( Longitude.TryLongitude( longitude, out var lgt ) )
            {
                var p = lgt.Resolve();
                // new string(char, 1) turns the hemisphere letter into a one-character string such
                // as E or W.
                result.Type = new string( p.Item1, 1 );
                result.Degree = p.Item2.ToString();
                result.Minute = p.Item3.ToString();
                result.Second = p.Item4.ToString();
            }
            return result;
        }

        public static GeoPart FromLatitude( string latitude )
        {
            var result = new GeoPart { Result = latitude };
            if( Latitude.TryLatitude( latitude, out var gtd ) )
            {
                var p = gtd.Resolve();
                result.Type = new string( p.Item1, 1 );
                result.Degree = p.Item2.ToString();
                result.Minute = p.Item3.ToString();
                result.Second = p.Item4.ToString();
            }
            return result;
        }

        public static GeoPart From( Longitude? longitude )
        {
            if( longitude.HasValue )
            {
                var p = longitude.Value.Resolve();
                // Result comes from ToString, which rounds seconds to tenths, while Second comes
                // from the unrounded float of Resolve. The two can therefore differ in their last
                // digits.
                return new GeoPart { Result = longitude.Value.ToString(), Type = new string( p.Item1, 1 ), Degree = p.Item2.ToString(), Minute = p.Item3.ToString(), Second = p.Item4.ToString() };
            }
            // With no value, Result is empty and the other parts stay null.
            return new GeoPart { Result = string.Empty };
        }

        public static GeoPart From( Latitude? latutude )
        {
            if( latutude.HasValue )
            {
                var p = latutude.Value.Resolve();
                return new GeoPart { Result = latutude.Value.ToString(), Type = new string( p.Item1, 1 ), Degree = p.Item2.ToString(), Minute = p.Item3.ToString(), Second = p.Item4.ToString() };
            }
            return new GeoPart { Result = string.Empty };
        }

        public string Result { get; private set; }

        /// <summary>
        /// 方位标识。
        /// </summary>
        public string Type { get; private set; }

        /// <summary>
        /// 度。
        /// </summary>
        public string Degree { get; private set; }

        /// <summary>
        /// 分。
        /// </summary>
        public string Minute { get; private set; }

        /// <summary>
        /// 秒。
        /// </summary>
        public string Second { get; private set; }
    }
}
