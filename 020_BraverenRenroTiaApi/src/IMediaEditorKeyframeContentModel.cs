using System.Windows;
using System.Windows.Controls;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.Api
{
    /// <summary>
    /// Keyframe content for the media editor timeline.
    /// </summary>
    public interface IMediaEditorKeyframeContentModel
    {
        ISequence Sequence { get; }

        /// <summary>
        /// Priority for ordering.
        /// </summary>
        uint Priority { get; }

        double RecIn { get; }

        double FrameLength { get; }

        double Duration { get; }

        /// <summary>
        /// Returns the keyframes for P.
        /// </summary>
        TimelineMediaEditorKeyframeParameter[] GetKeyframes(object P);

        object GetSelectProperties();

        /// <summary>
        /// Shifts the displayed keyframes by shift, relative to lockTime.
        /// </summary>
        void SyncDisplayKeyframe(double shift, object p, double lockTime);

        /// <summary>
        /// Builds the drag parameter for the timeline panel.
        /// </summary>
        object GetDragParameter(double startTime, double time, double visibleStartTime, object timelinePanel);

        /// <summary>
        /// Handles a thumb drag by dtime at point pt; time comes back snapped where the model snaps it.
        /// </summary>
        void Thumb_DragDelta(object panel, double dtime, Point pt, ref double time);

        void ClearKeyframeSelect();

        /// <summary>
        /// Reports whether keyframes are locked.
        /// </summary>
        bool IsKeyFrameLocked();
    }
}
