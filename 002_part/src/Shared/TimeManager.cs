using System;

public enum TimeSection
{
    Morning,
    MidDay,
    Noon,
    Night
}

public static partial class TimeManager
{
    /// <summary>Real seconds of one in-game day; its four sections are of equal length.</summary>
    public const int NR_DAY_SECONDS = 3600;

    /// <summary>The in-game day section now.</summary>
    public static TimeSection getNRTime()
    {
        return (TimeSection)(DateTimeOffset.UtcNow.ToUnixTimeSeconds() % NR_DAY_SECONDS * 4 / NR_DAY_SECONDS);
    }
}
