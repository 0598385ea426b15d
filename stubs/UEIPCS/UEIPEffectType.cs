// Stand-in for the usage-report adapter's effect categories.
namespace UEIPCS
{
    public enum UEIPEffectType
    {
        ueipEffectTypeNone = 0,
        ueipEffectTypeVideoCPU,
        ueipEffectTypeVideoGPU,
        ueipEffectTypeAudioCPU,
        ueipEffectTypeAudioGPU,
        ueipEffectTypeAudioRouter,
        UEIPEffectFilter,
        UEIPEffectTransition,
        UEIPEffectMontage,
        UEIPEffectMusic,
        UEIPEffectTitle,
        UEIPEffectMenu
    }
}
