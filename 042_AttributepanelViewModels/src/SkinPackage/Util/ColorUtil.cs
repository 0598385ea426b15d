/*
 * Converts colors between red-green-blue and hue, saturation and brightness. Hue is in degrees and
 * the other values run from 0 to 255. RGBToHSB returns its three results through ref parameters.
 * HSBtoRGB returns a System.Drawing.Color and passes alpha through unchanged. For in-range input
 * the two functions are inverses up to rounding.
 */
using System;

namespace SkinPackage.Util
{
    /// <summary>
    /// Conversions between red-green-blue (0 to 255) and hue (0 to 360 degrees), saturation and
    /// brightness (0 to 255 each).
    /// </summary>
    public static class ColorUtil
    {
        public static void RGBToHSB(int red, int green, int blue, ref int hue, ref int saturation, ref int brightness)
        {
            int max = Math.Max(red, Math.Max(green, blue));
            int min = Math.Min(red, Math.Min(green, blue));
            int delta = max - min;
            brightness = max;
            // Saturation is the spread divided by the maximum, scaled to 255. Black (max 0) gets 0
            // to avoid dividing by zero. For example, (255,128,0) has delta 255, so saturation is
            // 255.
            saturation = max == 0 ? 0 : (int)Math.Round(delta * 255.0 / max);
            double h = 0;
            // Grays have delta 0 and keep hue 0.
            if (delta != 0)
            {
                if (max == red)
                {
                    // Red is largest, so h runs from -1 to 1. For (255,128,0), h is 128/255, about
                    // 0.502, which becomes 30 degrees.
                    h = (double)(green - blue) / delta;
                }
                else if (max == green)
                {
                    h = 2 + (double)(blue - red) / delta;
                }
                else
                {
                    h = 4 + (double)(red - green) / delta;
                }
            }
            h *= 60;
            // Negative angles from the red case wrap into range: -30 becomes 330. Rounding can
            // still give 360 for an angle just below it.
            if (h < 0)
            {
                h += 360;
            }
            hue = (int)Math.Round(h);
        }

        public static System.Drawing.Color HSBtoRGB(int alpha, int hue, int saturation, int brightness)
        {
            double s = saturation / 255.0;
            double v = brightness / 255.0;
            // Any hue is first brought into 0 to 359, so -30 becomes 330. The result is then split
            // into six 60-degree sectors.
            double h = ((hue % 360) + 360) % 360 / 60.0;
            // sector is the whole part, 0 to 5, and f is the position inside that sector.
            int sector = (int)Math.Floor(h);
            double f = h - sector;
            double p = v * (1 - s);
            double q = v * (1 - s * f);
            double t = v * (1 - s * (1 - f));
            double r, g, b;
            switch (sector)
            {
                case 0: r = v; g = t; b = p; break;
                case 1: r = q; g = v; b = p; break;
                case 2: r = p; g = v; b = t; break;
                case 3: r = p; g = q; b = v; break;
                case 4: r = t; g = p; b = v; break;
                // Sector 5 covers 300 to 359 degrees, running from magenta back to red.
                default: r = v; g = p; b = q; break;
            }
            // Each channel is scaled to 0 to 255. Hue 30, saturation 255 and brightness 255 give
            // sector 0 and f 0.5, so t is 0.5 and the color is (255,128,0). Values above 255 can
            // push a channel out of range, and FromArgb then throws.
            return System.Drawing.Color.FromArgb(alpha, (int)Math.Round(r * 255), (int)Math.Round(g * 255), (int)Math.Round(b * 255));
        }
    }
}
