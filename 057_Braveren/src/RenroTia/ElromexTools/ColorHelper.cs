/*
 * Converts between a WPF Color and a 32-bit integer packed as alpha, red, green, blue from the
 * high byte to the low byte.
 */
using System;
using System.Windows.Media;

namespace Braveren.RenroTia.ElromexTools
{
    public class ColorHelper
    {
        public static uint ColorToUint(Color color)
        {
            byte a = color.A;
            uint r = (uint)color.R;
            uint g = (uint)color.G;
            uint b = (uint)color.B;
            // For example, A=255, R=0x10, G=0x20, B=0x30 packs to 0xFF102030.
            return (uint)a << 24 | r << 16 | g << 8 | b;
        }

        public static Color UintToColor(uint value)
        {
            // Each channel is masked to 8 bits before Convert.ToByte. The alpha channel needs no
            // mask, because shifting right by 24 leaves at most 8 bits.
            return Color.FromArgb(
                Convert.ToByte(value >> 24),
                Convert.ToByte((value >> 16) & 0xffu),
                Convert.ToByte((value >> 8) & 0xffu),
                Convert.ToByte(value & 0xffu));
        }
    }
}
