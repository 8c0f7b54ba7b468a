using UnityEngine;

/// <summary>The game's timers; deltaTime is the frame's time in seconds.</summary>
public class Timer
{
    public static float deltaTime => Time.deltaTime;
}
