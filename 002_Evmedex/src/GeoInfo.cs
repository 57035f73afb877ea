/*
 * Holds a longitude and a latitude and reads them from text made of two parts. The parts may be
 * split by an ASCII or full-width comma or semicolon, and each must be accepted by
 * Longitude.TryLongitude or Latitude.TryLatitude. ToString joins the two formatted values with a
 * full-width semicolon, which is one of the separators TryParse accepts. The extension methods
 * format nullable database columns through the same Longitude and Latitude formatting.
 */
namespace Evmedex
{
    using System.Data;

    /// <summary>
    /// 地理信息。
    /// </summary>
    public sealed class GeoInfo
    {
        #region Private Fields

        private static readonly char[] splitters = new[] { ',', ';', '，', '；' };

        private Longitude _Longitude;
        private Latitude _Latitude;

        #endregion

        #region Constructors

        private GeoInfo( Longitude longitude, Latitude latitude )
        {
            this._Longitude = longitude;
            this._Latitude = latitude;
        }

        /// <summary>
        /// 构造地理信息实例。
        /// </summary>
        /// <param name="longitude">经度（单位：度）。</param>
        /// <param name="latitude">纬度（单位：度）。</param>
        public GeoInfo( double longitude, double latitude )
        {
            // The doubles become Longitude and Latitude values through the implicit conversion
            // operators of those types.
            this._Longitude = longitude;
            this._Latitude = latitude;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// 经度。
        /// </summary>
        public Longitude Longitude { get { return this._Longitude; } }

        /// <summary>
        /// 纬度。
        /// </summary>
        public Latitude Latitude { get { return this._Latitude; } }

        #endregion

        public override string ToString() { return string.Format( "{0}；{1}", this.Longitude, this.Latitude ); }

        public static bool TryParse( string value, out GeoInfo info )
        {
            if( !string.IsNullOrEmpty( value ) )
            {
                var s = value.Trim();
                // Empty entries are dropped, so doubled or trailing separators still leave two
                // parts, and any count other than two fails. Example: 121°28′12″E；31°30′45″N gives
                // longitude 121.47 and latitude 31.5125.
                var levels = s.Split( splitters, System.StringSplitOptions.RemoveEmptyEntries );
                if( levels.Length == 2 )
                {
                    // Order matters: the first part must read as a longitude and the second as a
                    // latitude.
                    if( Longitude.TryLongitude( levels[ 0 ].Trim(), out var lot ) )
                    {
                        if( Latitude.TryLatitude( levels[ 1 ].Trim(), out var gyd ) )
                        {
                            info = new GeoInfo( lot, gyd );
                            return true;
                        }
                    }
                }
            }

            // Every failing path ends here, leaving info null.
            info = null;
            return false;
        }
    }

    /// <summary>
    /// 地理信息扩展类。
    /// </summary>
    public static class GeoInfoExtension
    {
        /// <summary>
        /// Returns null for a DB null column. Otherwise the column is read as a double in degrees
        /// and formatted by Longitude as degrees, minutes, seconds and a hemisphere letter, and
        /// withPrefix false drops the first character of that text.
        /// </summary>
        public static string GetNullableLongitude( this IDataReader reader, int index, bool withPrefix = true )
        {
            if( !reader.IsDBNull( index ) )
            {
                Longitude longitude = reader.GetDouble( index );
                if( withPrefix ) return longitude.ToString();
                return longitude.ToString().Substring( 1 );
            }

            return null;
        }

        public static string GetNullableLatitude( this IDataReader reader, int index, bool withPrefix = true )
        {
            if( !reader.IsDBNull( index ) )
            {
                Latitude latitude = reader.GetDouble( index );
                if( withPrefix ) return latitude.ToString();
                return latitude.ToString().Substring( 1 );
            }

            return null;
        }
    }
}
