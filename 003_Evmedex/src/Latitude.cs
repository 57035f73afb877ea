/*
 * Wraps a latitude in decimal degrees, positive north and negative south, and converts to and from
 * double without range checks. TryLatitude reads either a plain number or degree-minute-second
 * text with an optional N or S before or after it. Resolve splits the value into letter, degrees,
 * minutes and seconds for display fields, and ToString prints the same parts rounded to a tenth of
 * a second.
 */
using System;

using System.Globalization;
using System.Text.RegularExpressions;

namespace Evmedex
{
    [System.Serializable()]
    public struct Latitude
    {
        private double _Value;

        private Latitude(double value)
        {
            _Value = value;
        }

        #region Text

        public Tuple<char, int, int, float> Resolve()
        {
            // The sign becomes the letter, and the absolute value is split by flooring, with no
            // rounding or carry; for example, -39.9075 gives 'S', 39, 54 and seconds near 27.
            double _value = _Value;
            char letter = 'N';
            if (_value < 0.0)
            {
                _value = -_value;
                letter = 'S';
            }

            int degree = (int)Math.Floor(_value);
            _value -= degree;
            _value *= 60.0;

            int minute = (int)Math.Floor(_value);
            _value -= minute;
            _value *= 60.0;

            float second = (float)_value;
            return new Tuple<char, int, int, float>(letter, degree, minute, second);
        }

        public override string ToString()
        {
            double _value = _Value;
            char letter = 'N';
            if (_value < 0.0)
            {
                _value = -_value;
                letter = 'S';
            }

            // The whole value is rounded to tenths of a second first, so 59.96″ carries into the
            // minute and 60′ into the degree; the tenths print with one decimal at most.
            long tenths = (long)Math.Round(_value * 36000.0);
            // For example, 39.9 gives 1436400 tenths, which splits into 39 degrees, 54 minutes and
            // 0 tenths and prints as "39°54′0″N".
            int degree = (int)(tenths / 36000);
            int minute = (int)(tenths / 600 % 60);
            int second = (int)(tenths % 600);
            return $"{degree}°{minute}′{second / 10.0}″{letter}";
        }

        #endregion

        public static implicit operator double(Latitude latitude)
        {
            return latitude._Value;
        }

        public static implicit operator Latitude(double value)
        {
            return new Latitude(value);
        }

        public static bool TryLatitude(string value, out Latitude latitude)
        {
            latitude = default;

            if (string.IsNullOrWhiteSpace(value)) { return false; }

            // Plain numbers go through double.TryParse with the current culture and any magnitude,
            // so "95" is accepted as it is.
            if (double.TryParse(value.Trim(), out var number))
            {
                latitude = number;
                return true;
            }

            var match = LatitudeRegex.Match(value);
            if (match.Success)
            {
                // Group 6 belongs to the form with the letter in front (groups 5 to 8), and group
                // 1 to the form with the letter behind (groups 1 to 4). For example, "N39°54′27″"
                // gives 27/3600 + 54/60 + 39 = 39.9075.
                if (match.Groups[6].Success)
                {
                    var v = double.Parse(match.Groups[8].Value, CultureInfo.InvariantCulture) / 3600 + int.Parse(match.Groups[7].Value) / 60.0 + int.Parse(match.Groups[6].Value);

                    // Only an S, in either case, makes the value negative; a missing letter means
                    // north.
                    if (match.Groups[5].Success && char.ToLower(match.Groups[5].Value[0]) == 's')
                    {
                        v = -v;
                    }

                    latitude = v;
                    return true;
                }
                else if (match.Groups[1].Success)
                {
                    var v = double.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture) / 3600 + int.Parse(match.Groups[2].Value) / 60.0 + int.Parse(match.Groups[1].Value);

                    if (match.Groups[4].Success && char.ToLower(match.Groups[4].Value[0]) == 's')
                    {
                        v = -v;
                    }

                    latitude = v;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Degrees and minutes take one or two digits each, and seconds may have a fraction. A
        /// plain apostrophe and double quote stand in for the prime marks, and the degree sign may
        /// be the ordinal º. Trailing whitespace is allowed but leading whitespace is not.
        /// </summary>
        private static readonly Regex LatitudeRegex = new Regex(@"^(?:(?:(\d{1,2})(?:°|º)(\d{1,2})(?:′|')(\d{1,2}(?:\.\d+)?)(?:″|"")([NS])?)|(?:(?:([NS])?(\d{1,2})(?:°|º)(\d{1,2})(?:′|')(\d{1,2}(?:\.\d+)?)(?:″|""))))(?:\s*)$", RegexOptions.Compiled | RegexOptions.Singleline | RegexOptions.IgnoreCase);
    }
}
