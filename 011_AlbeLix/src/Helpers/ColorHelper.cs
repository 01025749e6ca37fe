using System;
using System.Linq;
using System.Windows.Media;

namespace AlbeLix.Helpers;

public static class ColorHelper
{
    public static Color ColorFromString(string colorString)
    {
        // ConvertFromString throws when the string is not a known colour, and the cast fails on a
        // null result.
        return (Color)ColorConverter.ConvertFromString(colorString);
    }
    
    /// <summary>
    /// Create a color from HSVA (hue, saturation, value, opacity).
    /// HSV angle: 0 - 360°
    /// HSV saturation: 0 - 1
    /// HSV value: 0 - 1
    /// HSV opacity: 0 - 1
    /// </summary>
    public static Color ColorFromHSVA(double hue, double sat, double val, double opa = 1.0)
    {
        // Value and opacity are scaled to 0-255 first; Convert.ToByte rounds and throws
        // OverflowException outside that range, so inputs must stay between 0 and 1.
        val *= 255.0;
        opa *= 255.0;

        var opaByte = Convert.ToByte(opa);
        var valByte = Convert.ToByte(val);

        // Zero saturation is plain grey, so hue is ignored.
        if (MathHelper.IsZero(sat))
            return Color.FromArgb(opaByte, valByte, valByte, valByte);

        // Hue is wrapped into 0 to below 360, so -30 becomes 330 and 370 becomes 10.
        while (hue < 0)
            hue += 360.0;
        while (hue >= 360)
            hue -= 360.0;

        // H is the 60-degree sector and F the position inside it; for example hue 90 gives H = 1
        // and F = 0.5.
        var H = Convert.ToInt32(Math.Floor(hue / 60.0)) % 6;
        var F = hue / 60.0 - Math.Floor(hue / 60.0);
        var P = Convert.ToByte(val * (1.0 - sat));
        var Q = Convert.ToByte(val * (1.0 - (F * sat)));
        var T = Convert.ToByte(val * (1.0 - ((1.0 - F) * sat)));

        switch (H)
        {
            case 0:
                return Color.FromArgb(opaByte, valByte, T, P);
            case 1:
                return Color.FromArgb(opaByte, Q, valByte, P);
            case 2:
                return Color.FromArgb(opaByte, P, valByte, T);
            case 3:
                return Color.FromArgb(opaByte, P, Q, valByte);
            case 4:
                return Color.FromArgb(opaByte, T, P, valByte);
            default:
                return Color.FromArgb(opaByte, valByte, P, Q);
        }
    }
    
    /// <summary>
    /// Convert the color to HSVA.
    /// HSV angle: 0 - 360°
    /// HSV saturation: 0 - 1
    /// HSV value: 0 - 1
    /// HSV opacity: 0 - 1
    /// </summary>
    public static (double H, double S, double V, double A) ColorToHSVA(Color color)
    {
        int red = color.R;
        int green = color.G;
        int blue = color.B;
        int alpha = color.A;

        double max = Math.Max(red, Math.Max(green, blue));
        double min = Math.Min(red, Math.Min(green, blue));
        var delta = max - min;

        var a = alpha / 255.0;

        // Equal channels are grey, so hue and saturation are 0; this also keeps the divisions
        // below from dividing by zero.
        if (MathHelper.IsZero(delta))
            return (0, 0, max / 255.0, a);

        double h;
        if (MathHelper.Equals(max, red))
            h = (green - blue) / delta;
        else if (MathHelper.Equals(max, green))
            h = 2 + (blue - red) / delta;
        else
            h = 4 + (red - green) / delta;
        h *= 60.0;

        var s = delta / max;
        var v = max / 255.0;

        // The red sector can give a negative hue; for example -60 is moved to 300.
        while (h < 0)
            h += 360.0;

        return (h, s, v, a);
    }
    
    /// <summary>
    /// Modify the hue, saturation, value and opacity.
    /// </summary>
    /// <param name="hueDelta">The hue delta in degrees.</param>
    /// <param name="satFactor">The saturation factor (0.0 to 1.0).</param>
    /// <param name="valFactor">The value factor (0.0 to 1.0).</param>
    /// <param name="opaFactor">The opacity factor (0.0 to 1.0).</param>
    public static Color ModifyHSVA(this Color color,
        double hueDelta = 0, double satFactor = 1.0, double valFactor = 1.0, double opaFactor = 1.0)
    {
        var (h, s, v, a) = ColorToHSVA(color);

        // Hue is not clamped, because ColorFromHSVA wraps it around the circle.
        return ColorFromHSVA(h + hueDelta,
            MathHelper.Clamp(s * satFactor, 0.0, 1.0),
            MathHelper.Clamp(v * valFactor, 0.0, 1.0),
            MathHelper.Clamp(a * opaFactor, 0.0, 1.0));
    }

    /// <summary>
    /// Returns the color at the specified offset on the specified gradient, i. e. the gradient brush.
    /// </summary>
    public static Color GetColorAtOffset(this GradientStopCollection gsc, double offset)
    {
        // Stops are sorted by offset, since the collection may hold them in any order; an empty
        // collection throws at stops[0].
        var stops = gsc.OrderBy(s => s.Offset).ToArray();

        if (offset <= stops[0].Offset)
            return stops[0].Color;
        if (offset >= stops[stops.Length - 1].Offset)
            return stops[stops.Length - 1].Color;

        var left = stops.Last(s => s.Offset <= offset);
        var right = stops.First(s => s.Offset > offset);

        // The interpolation factor is rounded to three decimals; for example offset 0.25 between
        // stops at 0 and 1 gives 0.25.
        var factor = (float)Math.Round((offset - left.Offset) / (right.Offset - left.Offset), 3);

        return new Color
        {
            A = (byte)MathHelper.Lerp(left.Color.A, right.Color.A, factor),
            R = (byte)MathHelper.Lerp(left.Color.R, right.Color.R, factor),
            G = (byte)MathHelper.Lerp(left.Color.G, right.Color.G, factor),
            B = (byte)MathHelper.Lerp(left.Color.B, right.Color.B, factor)
        };
    }
}
