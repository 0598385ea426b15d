namespace Braveren.TaltaNia
{
    /// <summary>
    /// An object that gives composited images.
    /// </summary>
    public interface ICompositedImageSource
    {
    }
}
