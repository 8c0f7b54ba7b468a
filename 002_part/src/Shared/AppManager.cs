using System;
using System.Diagnostics;
using UnityEngine;

/// <summary>The application window: its resolution, the notch offsets and the key of this client's window.</summary>
public static class AppManager
{
    public static int ScreenWidth => Screen.width;
    public static int ScreenHeight => Screen.height;
    public static float NotchOffsetTop { get; private set; }
    public static float NotchOffsetBottom { get; private set; }

    public static void SetResolution(int width, int height, bool fullScreen)
    {
        Screen.SetResolution(width, height, fullScreen);
    }

    public static void SetNotchOffsetTop(float offset)
    {
        NotchOffsetTop = offset;
    }

    public static void SetNotchOffsetBottom(float offset)
    {
        NotchOffsetBottom = offset;
    }

    /// <summary>The key of this client's window; one window per process, so the process id.</summary>
    public static IntPtr GetProcessWnd()
    {
        return new IntPtr(Process.GetCurrentProcess().Id);
    }
}
