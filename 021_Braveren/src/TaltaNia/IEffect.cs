/*
 * Effect object combining image, composited image, waveform, category and property access.
 */
namespace Braveren.TaltaNia
{
    public interface IEffect : IObjectSnapshot, ICompositedImageSource, IImageSource, IWaveFormSource, ICategories, IAccessProperty
    {
        bool IsExternEffect { get; set; }
    }
}
