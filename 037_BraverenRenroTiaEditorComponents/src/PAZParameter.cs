namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// One pan-and-zoom view: zoom, centre position and rotation, in the order the effect's
    /// parameters 0 to 3 hold them.
    /// </summary>
    public class PAZParameter
    {
        public PAZParameter()
        {
        }

        public PAZParameter(double zoom, double positionX, double positionY, double rotation)
        {
            Zoom = zoom;
            PositionX = positionX;
            PositionY = positionY;
            Rotation = rotation;
        }

        public double Zoom { get; set; }

        public double PositionX { get; set; }

        public double PositionY { get; set; }

        public double Rotation { get; set; }

        public PAZParameter Clone()
        {
            return new PAZParameter(Zoom, PositionX, PositionY, Rotation);
        }
    }
}
