namespace Braveren.TaltaNia
{
    /// <summary>
    /// Render mode of a DVD player.
    /// </summary>
    public enum IMGMode : int
    {
        /// <summary>
        /// Normal playback mode; Edit, Author and Motion3D select the other player render modes.
        /// </summary>
        Normal = 0,
        Edit = 1,
        Author = 2,
        Motion3D = 3,
        // The title player's render surfaces: OpenGL, or the primary video surface that the
        // safe-title, text and empty hardware player editors use.
        OpenGLMode = 4,
        PrimaryVideo = 5,
    }
}
