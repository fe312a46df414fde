using System;

public static class DateTimeExtensions
{
    private static DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static long ToUnix(this DateTime datetime)
    {
        // Returns milliseconds, not seconds. Subtract ignores DateTimeKind, so a local time is
        // treated as if it were UTC.
        return (long)datetime.Subtract(EPOCH).TotalMilliseconds;
    }
}
