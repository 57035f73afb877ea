/*
 * Formats a nullable double rounded half-to-even to dec places (two by default), or returns an
 * empty string when null.
 */
using System;

namespace Evmedex.Utils;

public static class NumericExtension
{
    public static string ToRound(this double? value, int? dec = null)
    {
        return value.HasValue ? Math.Round(value.Value, dec ?? 2, MidpointRounding.ToEven).ToString() : string.Empty;
    }
}
