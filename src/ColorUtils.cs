/*
 * Parses "RRGGBB" or "RRGGBBAA", optionally prefixed with "#" or "0x", into a Color. "#FF8000"
 * gives (255,128,0,255), and fewer than 6 digits throws from Substring.
 */
using System.Globalization;
using UnityEngine;

public static class ColorUtils
{
    public static Color HexToColor(string hex)
    {
        hex = hex.Replace("0x", string.Empty);
        hex = hex.Replace("#", string.Empty);

        byte a = 255;
        var r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
        var g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
        var b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);

        // Alpha stays 255 unless exactly 8 digits remain.
        if (hex.Length == 8) a = byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber);
        return new Color32(r, g, b, a);
    }
}
