using System;
using System.Collections.Generic;
using Hotfix.Core;
using UnityEngine;

/// <summary>
/// The game's timers, ticked by EventCenter.UpdateBeat: a Timer calls back every interval seconds
/// for a number of loops; a frame invoke calls back once after a number of frames.
/// </summary>
public class Timer
{
    private static readonly List<Timer> s_Timers = new List<Timer>();
    private static readonly Dictionary<int, (int frames, Action callback)> s_Invokes = new Dictionary<int, (int, Action)>();
    private static int s_NextInvokeId;
    private static EventCenter s_Center;

    private readonly Action m_Callback;
    private readonly float m_Interval;
    private int m_Loops;
    private int m_LoopsLeft;
    private float m_Elapsed;
    private bool m_Running;

    /// <summary>The caller's tag for the timer.</summary>
    public int Tag { get; }

    /// <summary>The loops still to run.</summary>
    public int CurLoopTimes => m_LoopsLeft;

    public static float deltaTime => Time.deltaTime;

    private Timer(Action callback, float interval, int loops, int tag)
    {
        m_Callback = callback;
        m_Interval = interval;
        m_Loops = m_LoopsLeft = loops;
        Tag = tag;
    }

    public static Timer Create(Action callback, float interval, int loops, bool autoStart = true, int tag = 0)
    {
        Hook();
        var timer = new Timer(callback, interval, loops, tag);
        s_Timers.Add(timer);
        timer.m_Running = autoStart;
        return timer;
    }

    /// <summary>Runs the callback once after the given number of frames; the id is never 0.</summary>
    public static int AddFrameInvoke(int frames, Action callback)
    {
        Hook();
        s_Invokes[++s_NextInvokeId] = (frames, callback);
        return s_NextInvokeId;
    }

    public static void KillInvoke(int id)
    {
        s_Invokes.Remove(id);
    }

    /// <summary>Runs again from the first loop.</summary>
    public void ReStart()
    {
        m_LoopsLeft = m_Loops;
        m_Elapsed = 0;
        m_Running = true;
    }

    public void Stop()
    {
        m_Running = false;
    }

    public void SetLoop(int loops)
    {
        m_Loops = m_LoopsLeft = loops;
    }

    public void Destroy()
    {
        m_Running = false;
        s_Timers.Remove(this);
    }

    private static void Hook()
    {
        EventCenter center = SingletonExt<EventCenter>.Instance;
        if (center == s_Center) return;
        s_Center = center;
        center.UpdateBeat.Add(Tick);
    }

    private static void Tick()
    {
        foreach (Timer timer in s_Timers.ToArray())
        {
            if (!timer.m_Running) continue;
            timer.m_Elapsed += Time.deltaTime;
            while (timer.m_Running && timer.m_Elapsed >= timer.m_Interval && timer.m_LoopsLeft > 0)
            {
                timer.m_Elapsed -= timer.m_Interval;
                timer.m_Running = --timer.m_LoopsLeft > 0;
                timer.m_Callback();
            }
        }
        foreach (int id in new List<int>(s_Invokes.Keys))
        {
            if (!s_Invokes.TryGetValue(id, out var invoke)) continue;
            if (invoke.frames > 1)
            {
                s_Invokes[id] = (invoke.frames - 1, invoke.callback);
                continue;
            }
            s_Invokes.Remove(id);
            invoke.callback();
        }
    }
}
