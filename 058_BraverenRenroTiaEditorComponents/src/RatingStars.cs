/*
 * Draws one filled, outlined star per rating point, in a row starting at the origin, each star one
 * Height wide. A rating of zero or less draws nothing. Each star is a new frozen ten-point
 * geometry built by CreateStar.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace Braveren.RenroTia.EditorComponents.MediaBrowser
{
    /// <summary>
    /// Draws a rating as a row of stars, each Height high.
    /// </summary>
    internal class RatingStars
    {
        public double Height { get; set; }

        public void Draw(DrawingContext dc, Point origin, int rating, Brush fill, Pen pen)
        {
            for (int i = 0; i < rating; i++)
            {
                dc.DrawGeometry(fill, pen, CreateStar(new Point(origin.X + i * Height, origin.Y), Height));
            }
        }

        private static Geometry CreateStar(Point topLeft, double size)
        {
            double outer = size / 2;
            // The inner points lie at 0.4 of the outer radius, which gives the star's inward
            // notches.
            double inner = outer * 0.4;
            Point centre = new Point(topLeft.X + outer, topLeft.Y + outer);
            StreamGeometry geometry = new StreamGeometry();
            using (StreamGeometryContext context = geometry.Open())
            {
                for (int i = 0; i < 10; i++)
                {
                    double radius = i % 2 == 0 ? outer : inner;
                    // The ten points step 36 degrees apart, starting at -90 degrees, which is the
                    // top point because y grows downward. Even points lie on the outer radius and
                    // odd points on the inner one. For example, a size of 20 gives an outer radius
                    // of 10 and an inner radius of 4, with the first point at (left+10, top).
                    double angle = Math.PI * i / 5 - Math.PI / 2;
                    Point p = new Point(centre.X + radius * Math.Cos(angle), centre.Y + radius * Math.Sin(angle));
                    if (i == 0)
                        context.BeginFigure(p, true, true);
                    else
                        context.LineTo(p, true, false);
                }
            }
            // Freezing makes the geometry unchangeable from here on.
            geometry.Freeze();
            return geometry;
        }
    }
}
