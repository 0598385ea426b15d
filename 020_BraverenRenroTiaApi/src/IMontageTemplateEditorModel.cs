/*
 * Declares callbacks for graph selection path changes and double-clicks. It also has read-only
 * track and clip indices, a Saved flag, two lock flags and two lock ratios.
 */
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    public interface IMontageTemplateEditorModel
    {
        void OnSelectObjectPathChanged(SplitGraph graphObject, GraphControl c, bool IsSimulate);

        void OnDoubleClickSelectObject(TGPoint point);

        uint TrackIndex { get; }

        uint ClipIndex { get; }

        bool Saved { get; }

        bool IsShapeLocked
        {
            get;
        }

        bool IsVideoLocked
        {
            get;
        }

        double LockRatio
        {
            get;
        }

        double LinkLockRatio
        {
            get;
        }
    }
}
