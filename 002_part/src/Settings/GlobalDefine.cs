/// <summary>Fixed values of the client.</summary>
public static class GlobalDefine
{
    /// <summary>The window sizes, {width, height}, at which the pixel-perfect camera draws cleanly.</summary>
    public static readonly int[][] PIXELS_PERFECT_RESOLUTIONS =
    {
        new[] { 1280, 720 },
        new[] { 1600, 900 },
        new[] { 1920, 1080 }
    };
}
