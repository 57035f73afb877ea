// Written for the build: the value sizes and the timestamp conversion that the binders use.
namespace Evmedex.Data.TDengine.Taos.Driver;

internal static class TDengineConstant
{
    public const int ByteSize = sizeof(byte);
    public const int Int8Size = sizeof(sbyte);
    public const int Int16Size = sizeof(short);
    public const int Int32Size = sizeof(int);
    public const int Int64Size = sizeof(long);
    public const int Float32Size = sizeof(float);
    public const int Float64Size = sizeof(double);

    /// <summary>
    /// Counts the time since 1970-01-01 UTC in the unit of the precision. A local or unspecified
    /// time is taken as local time and turned to UTC first.
    /// </summary>
    public static long ConvertDatetimeToTick(DateTime value, TDenginePrecision precision)
    {
        long ticks = (value.ToUniversalTime() - DateTime.UnixEpoch).Ticks;
        return precision switch
        {
            TDenginePrecision.TSDB_TIME_PRECISION_MILLI => ticks / TimeSpan.TicksPerMillisecond,
            TDenginePrecision.TSDB_TIME_PRECISION_MICRO => ticks / (TimeSpan.TicksPerMillisecond / 1000),
            TDenginePrecision.TSDB_TIME_PRECISION_NANO => ticks * 100,
            _ => throw new ArgumentOutOfRangeException(nameof(precision), precision, null),
        };
    }
}
