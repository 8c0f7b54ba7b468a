/// <summary>
/// Holds four birthplace names, all set to the same string.
/// </summary>
public static class MapDefine
{
    public static string[] bornPlaceNames = new string[] { "法兰城", "法兰城", "法兰城", "法兰城" };
}
