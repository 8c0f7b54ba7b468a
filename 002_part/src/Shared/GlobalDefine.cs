/// <summary>The client's fixed settings; the start fills the folders from the settings file.</summary>
public static partial class GlobalDefine
{
    /// <summary>The folder of the map files and graph.dat.</summary>
    public static string MAP_PATH;

    /// <summary>The window sizes, {width, height}, at which the pixel-perfect camera draws cleanly.</summary>
    public static readonly int[][] PIXELS_PERFECT_RESOLUTIONS =
    {
        new[] { 1280, 720 },
        new[] { 1600, 900 },
        new[] { 1920, 1080 }
    };
}
