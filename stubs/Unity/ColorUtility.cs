// Stand-in for UnityEngine.ColorUtility: parses "#RRGGBB" / "#RRGGBBAA" colours.
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Only six or eight hex digits parse here; Unity also accepts #RGB, #RGBA and colour names
    /// such as red.
    /// </summary>
    public static class ColorUtility
    {
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = Color.white;
            string hex = htmlString?.TrimStart('#') ?? "";
            if (hex.Length != 6 && hex.Length != 8 || !uint.TryParse(hex, NumberStyles.HexNumber, null, out uint v)) return false;
            if (hex.Length == 6) v = v << 8 | 0xFF;
            color = new Color((v >> 24) / 255f, (v >> 16 & 0xFF) / 255f, (v >> 8 & 0xFF) / 255f, (v & 0xFF) / 255f);
            return true;
        }
    }
}
