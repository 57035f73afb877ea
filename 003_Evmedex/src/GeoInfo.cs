/*
 * Holds a longitude–latitude pair and converts it to and from one line of text. TryParse splits
 * the text into exactly two parts, longitude first, and passes each to the Longitude and Latitude
 * parsers. ToString joins their degree-minute-second forms with a full-width semicolon, which is
 * one of the separators TryParse accepts.
 */
namespace Evmedex
{
    sealed public class GeoInfo
    {
        private Longitude _Longitude;
        private Latitude _Latitude;

        private GeoInfo(Longitude longitude, Latitude latitude)
        {
            _Longitude = longitude;
            _Latitude = latitude;
        }

        /// <summary>
        /// The doubles reach the fields through the implicit conversions of Longitude and Latitude,
        /// which do no range check.
        /// </summary>
        public GeoInfo(double longitude, double latitude)
        {
            _Longitude = longitude;
            _Latitude = latitude;
        }

        public Longitude Longitude => _Longitude;
        public Latitude Latitude => _Latitude;

        public override string ToString()
        {
            return string.Format("{0}；{1}", Longitude, Latitude);
        }

        private static readonly char[] splitters = [',', ';', '，', '；'];

        /// <summary>
        /// 分析字符串
        /// </summary>
        public static bool TryParse(string value, out GeoInfo info)
        {
            if (!string.IsNullOrEmpty(value))
            {
                var text = value.Trim();
                // For example, "116.4, 39.9" splits into "116.4" and " 39.9". Parts made only of
                // spaces are kept, so "1, ,2" has three parts and fails.
                var strs = text.Split(splitters,
                     System.StringSplitOptions.RemoveEmptyEntries);

                if (strs.Length == 2 &&
                    Longitude.TryLongitude(strs[0].Trim(), out var longitude) &&
                    Latitude.TryLatitude(strs[1].Trim(), out var latitude))
                {
                    info = new GeoInfo(longitude, latitude);
                    return true;
                }
            }

            info = null;
            return false;
        }
    }
}
