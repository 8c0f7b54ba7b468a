/// <summary>The game's clock.</summary>
public partial class Timer
{
    /// <summary>Seconds of the last frame.</summary>
    public static float deltaTime => UnityEngine.Time.deltaTime;
}
