using UnityEngine;

public static class ColorExtensions
{
    /// <summary>
    /// Convert the 0.0-1.0 RGB color value to 2 digit hexadecimal value. e.g. "03C818"
    /// </summary>
    public static string ToRGBHex(this Color color)
    {
        // The cast maps each 0..1 channel to a byte, and "X2" writes it as two uppercase hex
        // digits: 1.0 gives "FF" and 0 gives "00". Alpha is left out.
        Color32 c32 = (Color32)color;
        string hex = c32.r.ToString("X2") + c32.g.ToString("X2") + c32.b.ToString("X2");
        return hex;
    }

    /// <summary>
    /// Convert the 0.0-1.0 RGBA color value to 2 digit hexadecimal value. e.g. "03C818FF"
    /// </summary>
    public static string ToRGBAHex(this Color color)
    {
        // Same as ToRGBHex, with alpha appended as the last two digits.
        Color32 c32 = (Color32)color;
        string hex = c32.r.ToString("X2") + c32.g.ToString("X2") + c32.b.ToString("X2") + c32.a.ToString("X2");
        return hex;
    }
}
