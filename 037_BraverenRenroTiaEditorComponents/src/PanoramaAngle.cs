namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// One direction of a 360-degree view: pan, tilt and field of view, in degrees.
    /// </summary>
    public class PanoramaAngle
    {
        public PanoramaAngle()
        {
        }

        public PanoramaAngle(double pan, double tilt, double fov)
        {
            Pan = pan;
            Tilt = tilt;
            Fov = fov;
        }

        public double Pan { get; set; }

        public double Tilt { get; set; }

        public double Fov { get; set; }
    }
}
