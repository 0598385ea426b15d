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
        None = 1000
    }
}
