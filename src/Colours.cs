/*
 * Colour extension methods: inversion, and conversion between Unity colours and lowercase
 * "#rrggbbaa" strings, two hex digits per channel, using private helpers that map a digit to its
 * character and back.
 */
using UnityEngine;

public static class Colours
{
    #region Public Methods

    public static Color Invert(this Color colour)
    {
        // Alpha is kept unchanged; for example (0.2, 0.5, 1, 0.8) becomes (0.8, 0.5, 0, 0.8).
        return new Color(1 - colour.r, 1 - colour.g, 1 - colour.b, colour.a);
    }

    public static string ToHex(this Color colour)
    {
        var red = colour.r * 255;
        var green = colour.g * 255;
        var blue = colour.b * 255;
        var alpha = colour.a * 255;

        // Convert to hex
        var rh = (Mathf.RoundToInt(red)   / 16).ToHex();
        // Each 0-255 channel splits into a high and a low digit; 200 gives 200/16 = 12 'c' and
        // 200%16 = 8, so "c8". Channels must lie in 0..1, since a rounded value of 256 or more
        // indexes past 'f'.
        var rl = (Mathf.RoundToInt(red)   % 16).ToHex();
        var gh = (Mathf.RoundToInt(green) / 16).ToHex();
        var gl = (Mathf.RoundToInt(green) % 16).ToHex();
        var bh = (Mathf.RoundToInt(blue)  / 16).ToHex();
        var bl = (Mathf.RoundToInt(blue)  % 16).ToHex();
        var ah = (Mathf.RoundToInt(alpha) / 16).ToHex();
        var al = (Mathf.RoundToInt(alpha) % 16).ToHex();

        return "#" + rh + rl + gh + gl + bh + bl + ah + al;
    }

    public static Color ToRGBA(this string colour)
    {
        // Index 0, the '#', is skipped and each pair is read high digit first; "#ff8000ff" gives
        // red (15 + 15*16)/255 = 1. The string needs at least nine characters and lowercase
        // digits, because any other character maps to -1, which is summed like a digit.
        var red =   (colour[2].ToInt() + colour[1].ToInt() * 16.0f)/255;
        var green =  (colour[4].ToInt() + colour[3].ToInt() * 16.0f)/255;
        var blue =  (colour[6].ToInt() + colour[5].ToInt() * 16.0f)/255;
        var alpha = (colour[8].ToInt() + colour[7].ToInt() * 16.0f)/255;

        return new Color(red, green, blue, alpha);
    }

    private static string ToHex(this int num)
    {
        return "0123456789abcdef"[num].ToString();
    }

    /// <summary>
    /// Inverse of ToHex(int) for '0'-'9' and 'a'-'f'.
    /// </summary>
    private static int ToInt(this char hexChar)
    {
        switch (hexChar)
        {
            case '0':
                return 0;
            case '1':
                return 1;
            case '2':
                return 2;
            case '3':
                return 3;
            case '4':
                return 4;
            case '5':
                return 5;
            case '6':
                return 6;
            case '7':
                return 7;
            case '8':
                return 8;
            case '9':
                return 9;
            case 'a':
                return 10;
            case 'b':
                return 11;
            case 'c':
                return 12;
            case 'd':
                return 13;
            case 'e':
                return 14;
            case 'f':
                return 15;
            default:
                return -1;
        }
    }
    #endregion
}
