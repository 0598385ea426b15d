namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A colour of red, green and blue parts, each 0 to 255.
    /// </summary>
    public class RGB
    {
        public RGB(int red, int green, int blue)
        {
            Red = red;
            Green = green;
            Blue = blue;
        }

        public int Red { get; set; }

        public int Green { get; set; }

        public int Blue { get; set; }

        /// <summary>
        /// As #RRGGBB.
        /// </summary>
        public override string ToString()
        {
            return string.Format("#{0:X2}{1:X2}{2:X2}", Red, Green, Blue);
        }
    }
}
