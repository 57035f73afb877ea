/*
 * Wraps a longitude in decimal degrees, positive east and negative west, and converts to and from
 * double with no range check. TryLongitude accepts a plain number or degree-minute-second text
 * whose E or W letter may lead or trail. Resolve gives the letter and floored parts used by
 * GeoPart, while ToString prints a form rounded to tenths of a second.
 */
using System.Globalization;
using System.Text.RegularExpressions;

namespace Evmedex
{
    [System.Serializable()]
    public struct Longitude
    {
        private double _Value;

        private Longitude(double value)
        {
            _Value = value;
        }

        #region Text

        public System.Tuple<char, int, int, float> Resolve()
        {
            // For example, -116.3975 gives 'W', 116, 23 and a float near 51. Nothing is rounded,
            // so the seconds can land just under a whole number.
            double _value = _Value;
            char letter = 'E';
            if (_value < 0.0)
            {
                _value = -_value;
                letter = 'W';
            }

            int degree = (int)System.Math.Floor(_value);

            _value -= degree;
            _value *= 60.0;

            int minute = (int)System.Math.Floor(_value);

            _value -= minute;
            _value *= 60.0;

            float second = (float)_value;
            return new System.Tuple<char, int, int, float>(letter, degree, minute, second);
        }

        public override string ToString()
        {
            double _value = _Value;
            char letter = 'E';
            if (_value < 0.0)
            {
                _value = -_value;
                letter = 'W';
            }

            // The whole value is rounded to tenths of a second first, so 59.96″ carries into the
            // minute and 60′ into the degree; the tenths print with one decimal at most.
            long tenths = (long)System.Math.Round(_value * 36000.0);
            // For example, 116.3975 gives 4190310 tenths, which splits into 116 degrees, 23
            // minutes and 510 tenths and prints as "116°23′51″E".
            int degree = (int)(tenths / 36000);
            int minute = (int)(tenths / 600 % 60);
            int second = (int)(tenths % 600);
            return $"{degree}°{minute}′{second / 10.0}″{letter}";
        }
        #endregion

        public static implicit operator double(Longitude longitude)
        {
            return longitude._Value;
        }

        public static implicit operator Longitude(double value)
        {
            return new Longitude(value);
        }

        public static bool TryLongitude(string value, out Longitude longitude)
        {
            // Whenever false is returned, the out value is 0, which reads as 0° east.
            longitude = default;

            if (string.IsNullOrWhiteSpace(value))
            {
                return false;
            }

            if (double.TryParse(value.Trim(), out var number))
            {
                longitude = number;
                return true;
            }

            var match = LongitudeRegex.Match(value);
            if (match.Success)
            {
                if (match.Groups[6].Success)
                {
                    // Degrees may have up to three digits here; for example, "W116°23′51″" gives
                    // -(51/3600 + 23/60 + 116) = -116.3975.
                    var v = double.Parse(match.Groups[8].Value, CultureInfo.InvariantCulture) / 3600 + int.Parse(match.Groups[7].Value) / 60.0 + int.Parse(match.Groups[6].Value);

                    // Only a W, in either case, negates; E or no letter leaves the value positive.
                    if (match.Groups[5].Success && char.ToLower(match.Groups[5].Value[0]) == 'w')
                    {
                        v = -v;
                    }

                    longitude = v;
                    return true;
                }
                else if (match.Groups[1].Success)
                {
                    var v = double.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture) / 3600 + int.Parse(match.Groups[2].Value) / 60.0 + int.Parse(match.Groups[1].Value);

                    if (match.Groups[4].Success && char.ToLower(match.Groups[4].Value[0]) == 'w')
                    {
                        v = -v;
                    }

                    longitude = v;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Matches the same layout as the latitude pattern but allows three-digit degrees and uses
        /// E/W letters. Minutes or seconds above 59 still pass, since only the digit count is
        /// limited.
        /// </summary>
        private static readonly Regex LongitudeRegex = new Regex(@"^(?:(?:(\d{1,3})(?:°|º)(\d{1,2})(?:′|')(\d{1,2}(?:\.\d+)?)(?:″|"")([EW])?)|(?:(?:([EW])?(\d{1,3})(?:°|º)(\d{1,2})(?:′|')(\d{1,2}(?:\.\d+)?)(?:″|""))))(?:\s*)$", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
    }
}
