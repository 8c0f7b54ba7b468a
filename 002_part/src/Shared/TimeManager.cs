using System;
using UnityEngine;

/// <summary>The server's clock: synced by the server's time message, then run on with the frame clock.</summary>
public static class TimeManager
{
    private static int s_ServerTime;
    private static float s_SyncedAt = -1f;

    /// <summary>Server epoch seconds; the local clock until the server sent its time.</summary>
    public static int GetServerTime()
    {
        if (s_SyncedAt < 0) return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        return s_ServerTime + (int)(Time.unscaledTime - s_SyncedAt);
    }

    public static void OnServerTime(byte[] data)
    {
        s_ServerTime = NetManager.ReadMsg<Proto_SC_ServerTime>(data).Time;
        s_SyncedAt = Time.unscaledTime;
    }
}
