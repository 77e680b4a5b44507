// Stand-in for the Xceed DocX library, written from its callers (002_Infrastructure Report/ and
// Xceed/): only the members they use, doing the work over DocumentFormat.OpenXml.
using System.Globalization;

namespace Xceed.Drawing;

/// <summary>
/// An ARGB colour; FromHex replaces the SkiaSharp conversion the callers once needed.
/// </summary>
public sealed class Color
{
    private readonly byte alpha;
    private readonly byte red;
    private readonly byte green;
    private readonly byte blue;

    private Color(byte alpha, byte red, byte green, byte blue)
    {
        this.alpha = alpha;
        this.red = red;
        this.green = green;
        this.blue = blue;
    }

    public static Color Black => FromHex("#000000");
    public static Color White => FromHex("#FFFFFF");
    public static Color Transparent => FromHex("#00FFFFFF");
    public static Color AliceBlue => FromHex("#F0F8FF");
    public static Color AntiqueWhite => FromHex("#FAEBD7");
    public static Color Gainsboro => FromHex("#DCDCDC");
    public static Color LightBlue => FromHex("#ADD8E6");
    public static Color LightGray => FromHex("#D3D3D3");
    public static Color LightGreen => FromHex("#90EE90");
    public static Color LightYellow => FromHex("#FFFFE0");
    public static Color MintCream => FromHex("#F5FFFA");
    public static Color NavajoWhite => FromHex("#FFDEAD");

    /// <summary>
    /// Reads "#RRGGBB" or "#AARRGGBB" (the leading '#' is optional).
    /// </summary>
    public static Color FromHex(string hex)
    {
        ArgumentNullException.ThrowIfNull(hex);
        string digits = hex.TrimStart('#');
        if (digits.Length == 6)
        {
            digits = "FF" + digits;
        }
        if (digits.Length != 8 || !uint.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out uint argb))
        {
            throw new FormatException($"'{hex}' is not a #RRGGBB or #AARRGGBB colour.");
        }
        return new Color((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
    }

    internal bool IsTransparent => alpha == 0;

    /// <summary>
    /// The OOXML form: "RRGGBB", or "auto" for a transparent colour.
    /// </summary>
    internal string ToHex() => IsTransparent ? "auto" : $"{red:X2}{green:X2}{blue:X2}";
}
