using System;

public static class TimeFormat
{
    /// <summary>The local time of epoch seconds given as text.</summary>
    public static DateTime GetDateTime(string seconds)
    {
        return DateTimeOffset.FromUnixTimeSeconds(long.Parse(seconds)).LocalDateTime;
    }
}
