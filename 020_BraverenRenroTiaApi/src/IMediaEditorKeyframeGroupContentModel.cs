/*
 * Reports whether keyframe grouping and ungrouping are currently available.
 */
namespace Braveren.RenroTia.Api
{
    public interface IMediaEditorKeyframeGroupContentModel
    {
        bool CanGroup { get; }

        bool CanUngroup { get; }
    }
}
