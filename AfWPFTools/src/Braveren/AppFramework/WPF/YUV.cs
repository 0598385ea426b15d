namespace Braveren.AppFramework.WPF
{
    /// <summary>
    /// A colour as luma Y (0 to 1) and the two colour differences U and V (about -0.44 to 0.44 and
    /// -0.62 to 0.62), as ColorSpaceHelper computes them.
    /// </summary>
    public class YUV
    {
        public YUV()
        {
        }

        public YUV(double y, double u, double v)
        {
            Y = y;
            U = u;
            V = v;
        }

        public double Y { get; set; }

        public double U { get; set; }

        public double V { get; set; }
    }
}
