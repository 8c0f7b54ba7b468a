public static class StringExtensions
{
    /// <summary>The number the text holds, or defaultValue when it holds none.</summary>
    public static int ToInt(this string s, int defaultValue)
    {
        return int.TryParse(s, out int value) ? value : defaultValue;
    }
}
