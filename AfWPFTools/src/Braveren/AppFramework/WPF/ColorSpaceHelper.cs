using System;

namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// Converts colours between RGB (0 to 255 a part) and YUV with the BT.601 weights.
    /// </summary>
    public static class ColorSpaceHelper
    {
        public static YUV RGBtoYUV(RGB rgb)
        {
            double r = rgb.Red / 255.0;
            double g = rgb.Green / 255.0;
            double b = rgb.Blue / 255.0;
            double y = 0.299 * r + 0.587 * g + 0.114 * b;
            return new YUV(y, 0.492 * (b - y), 0.877 * (r - y));
        }

        /// <summary>
        /// The parts are rounded and kept within 0 to 255.
        /// </summary>
        public static RGB YUVtoRGB(YUV yuv)
        {
            double r = yuv.Y + yuv.V / 0.877;
            double b = yuv.Y + yuv.U / 0.492;
            double g = (yuv.Y - 0.299 * r - 0.114 * b) / 0.587;
            return new RGB(ToByte(r), ToByte(g), ToByte(b));
        }

        private static int ToByte(double part)
        {
            return (int)Math.Round(Math.Max(0.0, Math.Min(1.0, part)) * 255.0);
        }
    }
}
