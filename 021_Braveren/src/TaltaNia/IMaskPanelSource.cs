/*
 * Mask panel giving its effect property, its base clip and a mark range.
 */
namespace Braveren.TaltaNia
{
    public interface IMaskPanelSource : IObjectSnapshot
    {
        IEffect GetProperty();
        IBaseClip GetClip();
        MTime MarkIn { get; }
        MTime MarkOut { get; }
    }
}
