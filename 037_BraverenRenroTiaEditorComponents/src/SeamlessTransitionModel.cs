using System;
using System.Windows.Threading;
using Braveren.AppFramework;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// The preview of a seamless transition in the movie editor: a generic preview that edits
    /// through the editor's command sequence. It holds the transition being edited (the clip of
    /// its track and whether it is the clip's transition in or out) and its settings: the centres
    /// and sizes of picture A (outgoing) and B (incoming) in percent of the frame, the kind, the
    /// turn direction and the edge softness. Every change asks the view for a new frame
    /// ("ForceRender").
    /// </summary>
    public class SeamlessTransitionModel : GenericPreviewModel
    {
        private const double MIN_SIZE = 5;
        private const double MAX_SIZE = 100;

        private ID _targetId;
        private uint _trackIndex;
        private uint _clipIndex;
        private bool _isTransitionIn;
        private bool _pauseRender;
        private bool _changing;
        private double _aXPos = 37.5;
        private double _aYPos = 50;
        private double _aSize = 25;
        private double _bXPos = 62.5;
        private double _bYPos = 50;
        private double _bSize = 25;
        private int _seamlessType = (int)SeamlessTransitionTypeEnum.ExpandHorizontal;
        private int _rotateDirection;
        private double _edgeSoftness;

        public ICommandSequence CommandSequence { get; set; }

        public Dispatcher UIDispatcher { get; set; }

        /// <summary>
        /// The transition being edited; nothing is rendered while it is null.
        /// </summary>
        public ID TargetID
        {
            get { return _targetId; }
            set { if (_targetId != value) { _targetId = value; OnPropertyChanged("TargetID"); ForceRender(); } }
        }

        public uint TrackIndex
        {
            get { return _trackIndex; }
            set { if (_trackIndex != value) { _trackIndex = value; OnPropertyChanged("TrackIndex"); ForceRender(); } }
        }

        public uint ClipIndex
        {
            get { return _clipIndex; }
            set { if (_clipIndex != value) { _clipIndex = value; OnPropertyChanged("ClipIndex"); ForceRender(); } }
        }

        /// <summary>
        /// True for the clip's transition in (from the previous clip), false for its transition
        /// out (to the next clip).
        /// </summary>
        public bool IsTransitionIn
        {
            get { return _isTransitionIn; }
            set { if (_isTransitionIn != value) { _isTransitionIn = value; OnPropertyChanged("IsTransitionIn"); ForceRender(); } }
        }

        /// <summary>
        /// While true the view renders no new frame.
        /// </summary>
        public bool PauseRender
        {
            get { return _pauseRender; }
            set { if (_pauseRender != value) { _pauseRender = value; OnPropertyChanged("PauseRender"); } }
        }

        /// <summary>
        /// True while a picture is dragged in the preview.
        /// </summary>
        public bool Changing
        {
            get { return _changing; }
            set { if (_changing != value) { _changing = value; OnPropertyChanged("Changing"); } }
        }

        public override VideoFormat VideoFormat
        {
            get { return base.VideoFormat; }
            set
            {
                base.VideoFormat = value;
                OnPropertyChanged("SequenceWidth");
                OnPropertyChanged("SequenceHeight");
                ForceRender();
            }
        }

        /// <summary>
        /// The frame size of the sequence, which is the size the preview is rendered in.
        /// </summary>
        public int SequenceWidth
        {
            get { return (int)VideoFormat.PixelX.GetValueOrDefault(); }
        }

        public int SequenceHeight
        {
            get { return (int)VideoFormat.PixelY.GetValueOrDefault(); }
        }

        public double AXPos { get { return _aXPos; } set { SetValue(ref _aXPos, Clamp(value, 0, 100), "AXPos"); } }
        public double AYPos { get { return _aYPos; } set { SetValue(ref _aYPos, Clamp(value, 0, 100), "AYPos"); } }
        public double ASize { get { return _aSize; } set { SetValue(ref _aSize, Clamp(value, MIN_SIZE, MAX_SIZE), "ASize"); } }
        public double BXPos { get { return _bXPos; } set { SetValue(ref _bXPos, Clamp(value, 0, 100), "BXPos"); } }
        public double BYPos { get { return _bYPos; } set { SetValue(ref _bYPos, Clamp(value, 0, 100), "BYPos"); } }
        public double BSize { get { return _bSize; } set { SetValue(ref _bSize, Clamp(value, MIN_SIZE, MAX_SIZE), "BSize"); } }

        /// <summary>
        /// A SeamlessTransitionTypeEnum value.
        /// </summary>
        public int SeamlessType
        {
            get { return _seamlessType; }
            set { if (_seamlessType != value) { _seamlessType = value; OnPropertyChanged("SeamlessType"); ForceRender(); } }
        }

        public int RotateDirection
        {
            get { return _rotateDirection; }
            set { if (_rotateDirection != value) { _rotateDirection = value; OnPropertyChanged("RotateDirection"); ForceRender(); } }
        }

        public double EdgeSoftness
        {
            get { return _edgeSoftness; }
            set { SetValue(ref _edgeSoftness, Clamp(value, 0, 100), "EdgeSoftness"); }
        }

        /// <summary>
        /// Moves picture A or B (tag "A" or "B") to the centre x, y (percent); dragging is true for
        /// the moves during a drag and false for the drop.
        /// </summary>
        public void SetPosition(string tag, double x, double y, bool dragging)
        {
            switch (tag)
            {
                case "A":
                    AXPos = x;
                    AYPos = y;
                    break;
                case "B":
                    BXPos = x;
                    BYPos = y;
                    break;
            }
        }

        /// <summary>
        /// Grows (positive step) or shrinks picture A or B by step percent.
        /// </summary>
        public void SetSize(string tag, double step)
        {
            switch (tag)
            {
                case "A":
                    ASize += step;
                    break;
                case "B":
                    BSize += step;
                    break;
            }
        }

        private void SetValue(ref double field, double value, string propertyName)
        {
            if (field != value)
            {
                field = value;
                OnPropertyChanged(propertyName);
                ForceRender();
            }
        }

        private static double Clamp(double value, double min, double max)
        {
            return Math.Max(min, Math.Min(max, value));
        }

        private void ForceRender()
        {
            OnPropertyChanged("ForceRender");
        }
    }
}
