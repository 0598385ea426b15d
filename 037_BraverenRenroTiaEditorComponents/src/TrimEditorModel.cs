using System;
using Braveren.TaltaNia;
using Braveren.RenroTia.Api;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The dual-viewer trim editor: the left and right previews of TFPEditorModel show both sides
    /// of the cut, and a drag over either side is handed to the movie editor as a trim-point set
    /// (EnterTrim) followed by trims of the dragged frame count (DoTrim).
    /// </summary>
    internal class TrimEditorModel : TFPEditorModel, ITrimEditorModelInternal
    {
        private EventHandler<SetTrimPointEventArgs> _onSetTrimPoint;
        private EventHandler<DoTrimEventArgs> _onDoTrim;
        private bool _isTimelinePreviewMode;

        public bool IsTimelinePreviewMode
        {
            get { return _isTimelinePreviewMode; }
            set
            {
                if (_isTimelinePreviewMode != value)
                {
                    _isTimelinePreviewMode = value;
                    OnPropertyChanged("IsTimelinePreviewMode");
                }
            }
        }

        public EventHandler<SetTrimPointEventArgs> OnSetTrimPoint
        {
            set { _onSetTrimPoint = value; }
        }

        public EventHandler<DoTrimEventArgs> OnDoTrim
        {
            set { _onDoTrim = value; }
        }

        /// <summary>
        /// Sets the trim point at the frame the chosen side shows. Refused while nobody takes the
        /// request (the editor is not in trim mode).
        /// </summary>
        public bool EnterTrim(bool isLeftTrim)
        {
            ITrimPreviewModel side = isLeftTrim ? LeftPreviewModel : RightPreviewModel;
            if (_onSetTrimPoint == null || side == null)
            {
                return false;
            }

            _onSetTrimPoint(this, new SetTrimPointEventArgs { Position = side.Position, TrackIndex = side.TrackIndex, KeepExistingTrimPoints = false });
            return true;
        }

        /// <summary>
        /// Trims the set trim point by framesCount frames (negative: to the left), around the
        /// position shown; the side's preview keeps the trimmed time for its frame counter.
        /// </summary>
        public void DoTrim(int framesCount, bool isLeftTrim, EditActionType actionType)
        {
            ITrimPreviewModel side = isLeftTrim ? LeftPreviewModel : RightPreviewModel;
            if (_onDoTrim == null || side == null)
            {
                return;
            }

            MTime trimmedTime = new MTime(framesCount * VideoFormat.FrameLength.Seconds);
            side.TrimmedTime = trimmedTime;
            _onDoTrim(this, new DoTrimEventArgs { ActionType = actionType, TrimmedTime = trimmedTime, FocusPosition = Position, TrackIndex = side.TrackIndex });
        }
    }
}
