/*
 * A source snapshot that combines IRouting, ICategories, IImageSource, IWavform and IResolution,
 * and adds an effects clipboard, source effects and a volume.
 */
namespace Braveren.TaltaNia
{

    public interface ISource : IObjectSnapshot, IQueryInterface, IRouting, ICategories, IImageSource, IWavform, IResolution
    {
        IClipboardObject       EffectsClipboard { get; }
        IEffectCollection      SourceEffects    { get; }
        double Volume { get; }
    }
}
