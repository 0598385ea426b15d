namespace Braveren.TaltaNia
{
    public enum ToolType
    {
        /// <summary>
        /// Values are fixed explicitly, so reordering the members keeps their numbers.
        /// </summary>
        Unknown = 0,
        Position = 1,
        Size = 2,
        Rotate = 3,
        Border = 4,
        Crop = 5,
        Shadow = 6,
        Transparency = 7,
        Brightness = 8,
        Contrast = 9
    }
}
