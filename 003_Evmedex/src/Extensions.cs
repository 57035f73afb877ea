using System;
using System.Data;

namespace Evmedex;

public static partial class Extensions
{
    /// <summary>
    /// The time of day as a fraction of 86400 seconds; for example, 18:00 gives 0.75.
    /// </summary>
    public static double PercentOfDay(this DateTime now)
    {
        return now.Subtract(now.Date).TotalSeconds / 86400.0;
    }
    /// <summary>
    /// The part of the current hour that has passed; for example, 10:15 gives 0.25.
    /// </summary>
    public static double PercentOfHour(this DateTime now)
    {
        return now.Subtract(now.Date.AddHours(now.Hour)).TotalSeconds / 3600.0;
    }
    /// <summary>
    /// Returns null for a database null. With withPrefix false, the hemisphere letter that ends
    /// the formatted text is left off.
    /// </summary>
    public static string? GetNullableLongitude(this IDataReader reader, int index, bool withPrefix = true)
    {
        if (!reader.IsDBNull(index))
        {
            var lng = (Longitude)reader.GetDouble(index);
            if (withPrefix)
                return lng.ToString();
            else
                return lng.ToString()[..^1];
        }
        return null;
    }
    /// <summary>
    /// Returns null for a database null. With withPrefix false, the hemisphere letter that ends
    /// the formatted text is left off.
    /// </summary>
    public static string? GetNullableLatitude(this IDataReader reader, int index, bool withPrefix = true)
    {
        if (!reader.IsDBNull(index))
        {
            var lat = (Latitude)reader.GetDouble(index);
            if (withPrefix)
                return lat.ToString();
            else
                return lat.ToString()[..^1];
        }
        return null;
    }
}
