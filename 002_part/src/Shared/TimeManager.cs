using System;
using UnityEngine;

/// <summary>The server's clock in seconds: the last time the server sent, advanced by the frame time since.</summary>
public class TimeManager : Manager<TimeManager>
{
    private static int s_ServerTime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    private static float s_SyncedAt = Time.time;

    public static int GetServerTime()
    {
        return s_ServerTime + (int)(Time.time - s_SyncedAt);
    }

    protected override void OnInit()
    {
        Manager<NetManager>.Instance.Register(LSSPROTO.LSSPROTO_SERVER_TIME_FUNC, OnServerTime);
    }

    protected override void OnDestroy()
    {
        Manager<NetManager>.Instance.Unregister(LSSPROTO.LSSPROTO_SERVER_TIME_FUNC, OnServerTime);
    }

    private static void OnServerTime(byte[] data)
    {
        s_ServerTime = NetManager.ReadMsg<Proto_SC_ServerTime>(data).Time;
        s_SyncedAt = Time.time;
    }

    /// <summary>Real seconds of one in-game day; its four sections are of equal length.</summary>
    public const int NR_DAY_SECONDS = 3600;

    /// <summary>The in-game day section now.</summary>
    public static TimeSection getNRTime()
    {
        return (TimeSection)(GetServerTime() % NR_DAY_SECONDS * 4 / NR_DAY_SECONDS);
    }
}

public enum TimeSection
{
    Morning,
    MidDay,
    Noon,
    Night
}
