/// <summary>The client's fixed settings; the start fills the folders from the settings file.</summary>
public static partial class GlobalDefine
{
    /// <summary>The folder of the map files and graph.dat.</summary>
    public static string MAP_PATH;
}
