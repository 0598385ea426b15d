namespace Api
{
    /// <summary>
    /// The scene's four lights; the value is the light's index.
    /// </summary>
    public enum LightsType
    {
        First,
        Second,
        Third,
        Forth,
    }
}
