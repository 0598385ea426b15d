/*
 * Soundstage provider status: OK is 0, and the other values name init or external UI failures.
 */
namespace Braveren.TaltaNia
{
    public enum SoundstageProviderState : int
    {
        OK = 0,
        InitFailed,
        ExtUiAppNotValid,
        ExtUiPluginNotValid,
        ExtUiAppCannotStart,
        ExtUiActivationBadData,
        ExtUiActivationFailed
    }
}
