/*
 * Event handler type for effect editor changes, plus the reasons an update happens.
 */
namespace Braveren.TaltaNia
{
    public delegate void EffectEditorChangedHandler(object sender, EffectEditorChangedEventArgs e);

    public enum EffectEditorUpdateReason
    {
        none,
        NewPos,
        Playback
    }

}
