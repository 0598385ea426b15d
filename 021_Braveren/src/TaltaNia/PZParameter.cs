/*
 * Mutable value type of four doubles. The constructor copies ParZoom, ParX, ParY and ParR into
 * zoom, x, y and r, and default(PZParameter) has all four at zero.
 */
namespace Braveren.TaltaNia
{
    public struct PZParameter
    {
        public PZParameter(double ParZoom, double ParX, double ParY, double ParR)
        {
            this.zoom = ParZoom;
            this.x = ParX;
            this.y = ParY;
            this.r = ParR;
        }
        public double zoom;
        public double x;
        public double y;
        public double r;
    };
}
