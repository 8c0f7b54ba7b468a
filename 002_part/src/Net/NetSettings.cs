/// <summary>The game server's address; the start fills it from the settings file.</summary>
public static class NetSettings
{
    public static string Host = "127.0.0.1";
    public static int Port = 7001;
}
