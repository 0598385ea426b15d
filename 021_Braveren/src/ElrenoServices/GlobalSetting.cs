/*
 * Keys of global settings, such as the still and transition durations.
 */
namespace Braveren.TaltaNia
{ 
    public enum GlobalSetting
    {
        GS_StillDuration,
        GS_TransitionDuration,
        GS_SEWPDuration,
        GS_SEWPMontageScaling,
        eMemoryForImages
    };
}
