/*
 * List of clip-mask effect sources, with lookups for the selected mask and its index.
 */
namespace Braveren.TaltaNia
{
    public interface IClipMaskCollection : IObjectList<IEffectSource>
    {
        IEffectSource GetSelectedClipMask();

        uint GetSelectedClipMaskIndex();

        int GetClipMaskNameIndex(int Index);
    }
}
