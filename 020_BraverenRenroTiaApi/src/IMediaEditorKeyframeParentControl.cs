/*
 * Parent control contract that exposes an IMediaEditorKeyframeContentModel through a read-only
 * property.
 */
namespace Braveren.RenroTia.Api
{
    public interface IMediaEditorKeyframeParentControl
    {
        IMediaEditorKeyframeContentModel MediaEditorKeyframeContentModel { get; }
    }
}
