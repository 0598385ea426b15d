namespace Braveren.TaltaNia
{
    /// <summary>
    /// An object that was copied to the clipboard.
    /// </summary>
    public interface IClipboardObject
    {
    }
}
