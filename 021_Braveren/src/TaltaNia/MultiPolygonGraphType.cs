namespace Braveren.TaltaNia
{
    using System;

    /// <summary>
    /// None is 1000 so that it stays clear of the shape values.
    /// </summary>
    [Serializable]
    public enum MultiPolygonGraphType
    {   
        Rectangle = 0,
        Circle = 1,
        Vector = 2,
        Brush = 3,
        Freehand = 4,
        // Shapes the mask tools make from the picture: by segmentation, Bernstein curve fit,
        // retraced or automatic spline outline, along a path, the magic wand, the eraser, and
        // the objects found.
        Segmentation = 5,
        Bernstein = 6,
        Retrace = 7,
        AutomaticSpline = 8,
        PathBased = 9,
        MagicWand = 10,
        Eraser = 11,
        Objects = 12,
        None = 1000
    }
}
