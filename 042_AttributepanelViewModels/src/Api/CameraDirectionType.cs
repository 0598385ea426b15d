namespace Api
{
    /// <summary>
    /// The side of the scene the camera looks from.
    /// </summary>
    public enum CameraDirectionType
    {
        Front,
        Back,
        Left,
        Right,
        Top,
        Bottom,
    }
}
