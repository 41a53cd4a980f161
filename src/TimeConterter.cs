using System;

/// <summary>
/// Converts the server's Unix times (milliseconds) to this machine's local time.
/// </summary>
public static class TimeConterter
{
    public static DateTimeOffset ToLocalizedDateTime(long unixTimeMilliseconds)
    {
        return DateTimeOffset.FromUnixTimeMilliseconds(unixTimeMilliseconds).ToLocalTime();
    }
}
