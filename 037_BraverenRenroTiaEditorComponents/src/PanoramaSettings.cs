namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// How the panorama player sets keyframes: linear easing, or an eased keyframe added
    /// Duration seconds before the current one.
    /// </summary>
    public class PanoramaSettings
    {
        public bool Linear { get; set; }

        public double Duration { get; set; }
    }
}
