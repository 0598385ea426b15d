/*
 * Mask-related effect source exposing its source effect, its mask, panel and function filters,
 * indexed mask panels, and its function and mask types.
 */
namespace Braveren.TaltaNia
{
    public interface IEffectSource : IObjectSnapshot
    {
        IEffect GetSourceEffect();
        IEffect GetMaskFilter();
        IEffect GetBgMaskFilter();
        IEffect GetPanelFilter();
        IEffect GetMaskFunction();
        IEffect GetMaskMatFunction();

        IMaskPanelSource GetMaskPanel(int nIndex);

        FunctionType FunctionType { get; }
        FunctionType MatFunctionType { get; }
        MaskType MaskType { get; }
    }
}
