/*
 * Formats a nullable double rounded half-to-even to dec places, two by default (0.125 gives 0.12);
 * null gives an empty string.
 */
using System;

namespace Evmedex.Utils
{
    public static class NumbericExtension
    {
        public static string ToRound(this double? value, int? dec = default)
        {
            if (value.HasValue)
            {
                return Math.Round(value.Value, dec ?? 2, MidpointRounding.ToEven).ToString();
            }
            return string.Empty;
        }
    }
}
