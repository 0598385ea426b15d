/*
 * Snapshot view of an object's correction effects and property overrides, with presence flags and
 * a clipboard object for the corrections.
 */
namespace Braveren.TaltaNia
{
    public interface ICorrections : IObjectSnapshot
    {
        IEffectCollection Corrections { get; }

        IClipboardObject CorrectionsClipboard { get; }

        IEffectCollection PropertyOverrides { get; }

        bool HasCorrection { get; }

        bool HasPropertyOverride { get; }
    }
}
