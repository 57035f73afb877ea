/*
 * Breaks a longitude or latitude into display strings: the hemisphere letter, whole degrees, whole
 * minutes and seconds taken from the value's Resolve, plus a Result text. The string factories
 * keep the caller's input as Result and leave the other parts null when it does not parse. The
 * factories that take a nullable value put the value's own rounded ToString in Result, and for
 * null they set only an empty Result.
 */
namespace Evmedex
{
    sealed public class GeoPart
    {
        public static GeoPart FromLongitude(string longitude)
        {
            GeoPart part = new GeoPart
            {
                Result = longitude
            };

            // A plain number is accepted here too, so "-73.5" yields Type "W", Degree "73", Minute
            // "30" and Second "0".
            if (Longitude.TryLongitude(longitude, out Longitude value))
            {
                var resolved = value.Resolve();

                part.Type = new string(resolved.Item1, 1);
                part.Degree = resolved.Item2.ToString();
                part.Minute = resolved.Item3.ToString();
                part.Second = resolved.Item4.ToString();
            }

            return part;
        }

        public static GeoPart FromLatitude(string latitude)
        {
            GeoPart part = new GeoPart
            {
                Result = latitude
            };

            if (Latitude.TryLatitude(latitude, out Latitude value))
            {
                var resolved = value.Resolve();

                part.Type = new string(resolved.Item1, 1);
                part.Degree = resolved.Item2.ToString();
                part.Minute = resolved.Item3.ToString();
                part.Second = resolved.Item4.ToString();
            }

            return part;
        }

        public static GeoPart From(Longitude? longitude)
        {
            if (longitude is Longitude value)
            {
                // Result comes from ToString, which rounds to tenths of a second, while the parts
                // come from Resolve, which floors. For example, 116.3975 gives "116°23′51″E" with
                // parts "E", "116", "23" and a Second near 51, whose float text may show more
                // digits.
                var resolved = value.Resolve();
                return new GeoPart
                {
                    Result = value.ToString(),
                    Type = new string(resolved.Item1, 1),
                    Degree = resolved.Item2.ToString(),
                    Minute = resolved.Item3.ToString(),
                    Second = resolved.Item4.ToString()
                };
            }

            // Only Result is set, so Type, Degree, Minute and Second stay null.
            return new GeoPart { Result = string.Empty };
        }

        public static GeoPart From(Latitude? latutude)
        {
            if (latutude is Latitude value)
            {
                var resolved = value.Resolve();

                return new GeoPart
                {
                    Result = value.ToString(),
                    Type = new string(resolved.Item1, 1),
                    Degree = resolved.Item2.ToString(),
                    Minute = resolved.Item3.ToString(),
                    Second = resolved.Item4.ToString()
                };
            }

            return new GeoPart { Result = string.Empty };
        }

        public string Result { get; private set; }
        public string Type { get; private set; }
        public string Degree { get; private set; }
        public string Minute { get; private set; }
        public string Second { get; private set; }
    }
}
