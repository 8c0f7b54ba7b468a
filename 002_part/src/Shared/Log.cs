/// <summary>The game's log.</summary>
public static class Log
{
    public static void Debug(string msg)
    {
        UnityEngine.Debug.Log(msg);
    }
}
