/*
 * Holds a mutable WPF rectangle whose size can be read back. It also stores a point as fractions
 * of a size so the point can be mapped onto another size.
 */
using System.Windows;

namespace Braveren.RenroTia.EditorComponents.ClipEditorComponents
{
    public class FinalGeoDimensions
    {
        private Rect r;

        public FinalGeoDimensions(Rect InitRect)
        {
            this.r = InitRect;
        }

        public Rect Rect
        {
            get
            {
                return this.r;
            }
            set
            {
                this.r = value;
            }
        }
        public Size Size
        {
            get
            {
                return this.r.Size;
            }
        }
    }

    public class RelPoint
    {
        private double _rx;
        private double _ry;

        public RelPoint(double rx, double ry)
        {
            this._rx = rx;
            this._ry = ry;
        }
        /// <summary>
        /// Divides each coordinate by the matching dimension. For example, (50, 30) in a 200×100
        /// size becomes (0.25, 0.3), and ToPoint on 400×200 then gives (100, 60). A zero width or
        /// height yields infinity or NaN.
        /// </summary>
        public RelPoint(Size s, Point p)
        {
            this._rx = p.X / s.Width;
            this._ry = p.Y / s.Height;
        }

        public Point ToPoint(Size s)
        {
            return new Point(s.Width * this._rx, s.Height * this._ry);
        }
    }
}
