/*
 * GetDragRange takes an item and a frame length and returns the item's minimum and maximum drag
 * bounds through out parameters.
 */
namespace Braveren.RenroTia.Api
{
    public interface IMediaEditorKeyframeMunipulatorContorl
    {
        void GetDragRange(object item, double frameLength, out double min, out double max);
    }
}
