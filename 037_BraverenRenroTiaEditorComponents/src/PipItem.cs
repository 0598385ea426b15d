/*
 * One selected clip's picture-in-picture frame on its PipCanvas. Refresh reads the clip's property
 * values at Position through SequenceHelper and lays them out into _param and _rect; _isValid
 * gates drawing and hit tests. The canvas forwards mouse events: the down handler records a
 * snapshot of _param and the handle or body under the pointer. Each move rebuilds the parameters
 * from that snapshot and sends a simulated effect-interpolation command. Release sends the same
 * command for real. After each call the frame redraws from the new values without waiting for the
 * clip.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// One selected clip's picture-in-picture frame on the PipCanvas: drawn from the clip's
    /// properties effect at Position, moved and scaled (Scale mode) or cropped (Corp mode) by its
    /// handles; the edit is previewed while dragging and committed on release.
    /// </summary>
    public class PipItem : FrameworkElement
    {
        /// <summary>
        /// Corners are the Scale handles and edges the Corp handles; None during a drag means the
        /// whole frame is being moved.
        /// </summary>
        public enum ButtonType
        {
            None,
            LeftTop,
            Top,
            RightTop,
            Right,
            RightBottom,
            Bottom,
            LeftBottom,
            Left
        }

        /// <summary>
        /// Identifies the properties effect that Execute looks up on the clip.
        /// </summary>
        private static readonly Guid PropertyOperator = new Guid("1AA2AED0-17F4-460C-B1B8-E71DC489EC7D");
        /// <summary>
        /// Hit tests allow one extra pixel, so a point within 6 px of a handle centre selects it.
        /// </summary>
        private const double HandleRadius = 5;

        private readonly ISequence _sequence;
        private double _position;
        private PipEditMode _editMode;
        /// <summary>
        /// The last successfully read values. They are kept after a failed Refresh, but _isValid
        /// then hides them.
        /// </summary>
        private PropertyParam _param = new PropertyParam();
        private PipRectParam _rect = new PipRectParam();
        private bool _isValid;

        private ButtonType _dragButton;
        private bool _isDragging;
        private bool _isMoved;
        private Point _dragStart;
        /// <summary>
        /// Snapshot taken at mouse down. Each move computes from it rather than from _param, so
        /// small deltas do not accumulate rounding.
        /// </summary>
        private PropertyParam _dragStartParam;

        public PipItem(uint trackIndex, uint clipIndex, ISequence sequence, double position, PipEditMode mode)
        {
            TrackIndex = trackIndex;
            ClipIndex = clipIndex;
            _sequence = sequence;
            _position = position;
            _editMode = mode;
            // Refresh needs the parent PipCanvas, which a constructed item does not have until it
            // is loaded.
            Loaded += (s, e) => Refresh();
        }

        public uint TrackIndex { get; private set; }

        public uint ClipIndex { get; private set; }

        public bool IsInSplitScreenProject { get; set; }

        /// <summary>The scrubber's time inside the clip.</summary>
        public double Position
        {
            get { return _position; }
            set
            {
                // An unchanged position skips the re-read of the clip.
                if (_position != value)
                {
                    _position = value;
                    Refresh();
                }
            }
        }

        public PipEditMode EditMode
        {
            get { return _editMode; }
            set
            {
                _editMode = value;
                InvalidateVisual();
            }
        }

        public bool Equal(uint trackIndex, uint clipIndex)
        {
            return TrackIndex == trackIndex && ClipIndex == clipIndex;
        }

        /// <summary>
        /// Reads the clip's position, size, rotation and crop at Position and lays the frame out in
        /// the canvas's content rect.
        /// </summary>
        public void Refresh()
        {
            // Cleared first, so any failure below leaves the item not drawn and not hit-testable.
            _isValid = false;
            PipCanvas canvas = Parent as PipCanvas;
            ITrack track = _sequence == null ? null : _sequence.GetTrack(TrackIndex);
            // A clip index at or past the track's clip count yields no clip instead of an
            // out-of-range request.
            IBaseClip clip = track == null || ClipIndex >= track.GetClipCount() ? null : track.GetClip(ClipIndex);
            if (canvas != null && clip != null)
            {
                // A parameter the effect does not set keeps its default: full size, centred.
                PropertyParam param = new PropertyParam();
                param.SizeX = 100;
                param.SizeY = 100;
                PipRectParam rect = new PipRectParam();
                Rect content = canvas.ContentRect;
                // Both the property read and the frame layout must succeed before the new values
                // replace the old ones.
                if (SequenceHelper.GetProperty(track, ClipIndex, new MTime(_position), ref param) &&
                    SequenceHelper.CalcuFrame(clip, content.X, content.Y, content.Width, content.Height, param, ref rect, false))
                {
                    _param = param;
                    _rect = rect;
                    _isValid = true;
                }
            }
            InvalidateVisual();
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            // In None mode the frame and handles are hidden even when the values are valid.
            if (!_isValid || _editMode == PipEditMode.None)
                return;
            Pen pen = new Pen(Brushes.White, 1);
            StreamGeometry frame = new StreamGeometry();
            using (StreamGeometryContext ctx = frame.Open())
            {
                // The figure is closed, so the fourth side back to the top-left is drawn, and not
                // filled, so the clip stays visible through it.
                ctx.BeginFigure(HandlePoint(ButtonType.LeftTop), false, true);
                ctx.LineTo(HandlePoint(ButtonType.RightTop), true, false);
                ctx.LineTo(HandlePoint(ButtonType.RightBottom), true, false);
                ctx.LineTo(HandlePoint(ButtonType.LeftBottom), true, false);
            }
            frame.Freeze();
            drawingContext.DrawGeometry(null, pen, frame);
            foreach (ButtonType button in Handles())
            {
                drawingContext.DrawEllipse(Brushes.White, pen, HandlePoint(button), HandleRadius, HandleRadius);
            }
        }

        public bool TestOverButton(MouseEventArgs e, out ButtonType buttonType)
        {
            buttonType = ButtonType.None;
            if (!_isValid)
                return false;
            Point pt = e.GetPosition(this);
            foreach (ButtonType button in Handles())
            {
                // The first handle within reach wins, in the order Handles returns them.
                if ((HandlePoint(button) - pt).Length <= HandleRadius + 1)
                {
                    buttonType = button;
                    return true;
                }
            }
            return false;
        }

        public bool TestOverArea(MouseEventArgs e)
        {
            if (!_isValid || _editMode == PipEditMode.None)
                return false;
            // Turning the offset into the frame's own axes lets a rotated frame use a plain
            // half-width and half-height test.
            Vector local = ToLocal(e.GetPosition(this) - _rect.CenterPoint);
            return Math.Abs(local.X) < _rect.Width / 2 && Math.Abs(local.Y) < _rect.Height / 2;
        }

        /// <summary>
        /// The resize cursor for a handle, turned with the frame.
        /// </summary>
        public Cursor GetCursor(ButtonType buttonType)
        {
            double angle;
            switch (buttonType)
            {
                case ButtonType.LeftTop:
                case ButtonType.RightBottom:
                    angle = 45;
                    break;
                case ButtonType.RightTop:
                case ButtonType.LeftBottom:
                    angle = 135;
                    break;
                case ButtonType.Top:
                case ButtonType.Bottom:
                    angle = 90;
                    break;
                case ButtonType.Left:
                case ButtonType.Right:
                    angle = 0;
                    break;
                default:
                    return Cursors.Arrow;
            }
            // The handle's screen angle is its unrotated angle minus the rotation: LeftTop at 45
            // on a frame rotated by 30 gives 15.
            return SequenceHelper.GetResizeCursor(angle - _param.Rotation);
        }

        /// <summary>
        /// The canvas asks every item twice: first for a handle under the pointer, then (when no
        /// handle took it) for the frame's area, which starts a move in Scale mode.
        /// </summary>
        public void DealLeftButtonMouseDown(MouseButtonEventArgs e, bool isFirstPass)
        {
            // None here means a body move, which only the second pass can start.
            ButtonType button = ButtonType.None;
            if (isFirstPass)
            {
                if (!TestOverButton(e, out button))
                    return;
            }
            else if (_editMode != PipEditMode.Scale || !TestOverArea(e))
            {
                return;
            }
            _dragButton = button;
            _dragStart = e.GetPosition(this);
            // Copied so later edits to _param cannot change the snapshot.
            _dragStartParam = new PropertyParam(_param);
            _isDragging = true;
            // Reset so a press and release without movement sends no command.
            _isMoved = false;
            // Handled stops the canvas from starting a drag on another item.
            e.Handled = true;
        }

        public void DealMouseMove(MouseEventArgs e)
        {
            if (!_isDragging)
                return;
            _isMoved = true;
            ApplyDrag(e.GetPosition(this), false);
            e.Handled = true;
        }

        public void DealLeftButtonMouseUp(MouseButtonEventArgs e)
        {
            if (!_isDragging)
                return;
            _isDragging = false;
            // A click without movement commits nothing.
            if (_isMoved)
                ApplyDrag(e.GetPosition(this), true);
            e.Handled = true;
        }

        private IEnumerable<ButtonType> Handles()
        {
            if (_editMode == PipEditMode.Scale)
                return new[] { ButtonType.LeftTop, ButtonType.RightTop, ButtonType.RightBottom, ButtonType.LeftBottom };
            if (_editMode == PipEditMode.Corp)
                return new[] { ButtonType.Left, ButtonType.Top, ButtonType.Right, ButtonType.Bottom };
            return new ButtonType[0];
        }

        /// <summary>
        /// Example: a 200 x 100 frame puts RightBottom at (100, 50) from the centre before
        /// rotation; Top sits at (0, -50).
        /// </summary>
        private Point HandlePoint(ButtonType button)
        {
            double x = 0, y = 0;
            if (button == ButtonType.LeftTop || button == ButtonType.Left || button == ButtonType.LeftBottom)
                x = -_rect.Width / 2;
            if (button == ButtonType.RightTop || button == ButtonType.Right || button == ButtonType.RightBottom)
                x = _rect.Width / 2;
            if (button == ButtonType.LeftTop || button == ButtonType.Top || button == ButtonType.RightTop)
                y = -_rect.Height / 2;
            if (button == ButtonType.LeftBottom || button == ButtonType.Bottom || button == ButtonType.RightBottom)
                y = _rect.Height / 2;
            // The frame turns by -Rotation on screen, as CalcuFrame lays it out.
            Point turned = SequenceHelper.RotationPoint(new Point(x, y), -_param.Rotation / 180.0 * Math.PI);
            return new Point(_rect.CenterPoint.X + turned.X, _rect.CenterPoint.Y + turned.Y);
        }

        /// <summary>A screen offset in the frame's own (unturned) axes.</summary>
        private Vector ToLocal(Vector v)
        {
            // Turns by +Rotation, the inverse of the -Rotation used in HandlePoint.
            Point p = SequenceHelper.RotationPoint(new Point(v.X, v.Y), _param.Rotation / 180.0 * Math.PI);
            return new Vector(p.X, p.Y);
        }

        private void ApplyDrag(Point pt, bool commit)
        {
            PipCanvas canvas = Parent as PipCanvas;
            if (canvas == null || !_isValid || _dragStartParam == null)
                return;
            Rect content = canvas.ContentRect;
            PropertyParam param = new PropertyParam(_dragStartParam);
            Vector delta = pt - _dragStart;
            List<int> ids = new List<int>();
            // Example: dragging 96 px right on content 960 wide adds 96 / 960 * 100 = 10 to
            // PositionX. Dragging down lowers PositionY.
            if (_dragButton == ButtonType.None)
            {
                // Position is a percentage of the content; its Y grows upward.
                param.PositionX = _dragStartParam.PositionX + delta.X / content.Width * 100;
                param.PositionY = _dragStartParam.PositionY - delta.Y / content.Height * 100;
                // Per Value, ids 1 and 2 carry PositionX and PositionY.
                ids.AddRange(new[] { 1, 2 });
            }
            else if (_editMode == PipEditMode.Scale)
            {
                // A corner scales the frame about its centre, keeping its aspect.
                double from = (_dragStart - _rect.CenterPoint).Length;
                double factor = from > 0 ? (pt - _rect.CenterPoint).Length / from : 1;
                param.SizeX = _dragStartParam.SizeX * factor;
                param.SizeY = _dragStartParam.SizeY * factor;
                ids.AddRange(new[] { 3, 4 });
            }
            else
            {
                // An edge crops its side by the pointer's travel across the uncropped frame,
                // never past the opposite crop.
                Vector local = ToLocal(delta);
                // The on-screen size of the uncropped picture: OrigionWidth 400 at SizeX 50 gives
                // 200, so 20 px of horizontal travel changes a crop by 10.
                double fullW = _rect.OrigionWidth * _dragStartParam.SizeX / 100;
                double fullH = _rect.OrigionHeight * _dragStartParam.SizeY / 100;
                if (fullW <= 0 || fullH <= 0)
                    return;
                switch (_dragButton)
                {
                    case ButtonType.Left:
                        // Each crop stays between 0 and 100 minus the opposite crop, so left and
                        // right never overlap.
                        param.CorpLeft = Clamp(_dragStartParam.CorpLeft + local.X / fullW * 100, 100 - param.CorpRight);
                        ids.Add(16);
                        break;
                    case ButtonType.Top:
                        param.CorpTop = Clamp(_dragStartParam.CorpTop + local.Y / fullH * 100, 100 - param.CorpBottom);
                        ids.Add(17);
                        break;
                    case ButtonType.Right:
                        // Right and bottom crops grow as the pointer moves inward, so the local
                        // travel is subtracted.
                        param.CorpRight = Clamp(_dragStartParam.CorpRight - local.X / fullW * 100, 100 - param.CorpLeft);
                        ids.Add(18);
                        break;
                    case ButtonType.Bottom:
                        param.CorpBottom = Clamp(_dragStartParam.CorpBottom - local.Y / fullH * 100, 100 - param.CorpTop);
                        ids.Add(19);
                        break;
                }
            }
            Execute(param, ids, commit);
        }

        private static double Clamp(double value, double max)
        {
            return Math.Max(0, Math.Min(value, max));
        }

        private static double Value(PropertyParam param, int id)
        {
            // Maps parameter ids to fields; any id not listed returns CorpBottom, which is how 19
            // resolves.
            switch (id)
            {
                case 1: return param.PositionX;
                case 2: return param.PositionY;
                case 3: return param.SizeX;
                case 4: return param.SizeY;
                case 16: return param.CorpLeft;
                case 17: return param.CorpTop;
                case 18: return param.CorpRight;
                default: return param.CorpBottom;
            }
        }

        /// <summary>
        /// Writes the changed values to the clip's properties effect at Position through the
        /// timeline's command sequence: simulated while dragging, executed on release.
        /// </summary>
        private void Execute(PropertyParam param, List<int> ids, bool commit)
        {
            TimelineModel timeline = FindTimelineModel();
            ITrack track = _sequence == null ? null : _sequence.GetTrack(TrackIndex);
            IEffect effect = _sequence == null ? null : SequenceHelper.GetEffect(_sequence, TrackIndex, ClipIndex, PropertyOperator);
            ICommandRegistry registry = PublicInterface.Get<ICommandRegistry>();
            // If any of these is missing, nothing is sent and the frame is not redrawn either.
            if (timeline == null || track == null || effect == null || registry == null || ids.Count == 0)
                return;

            MTime pos = new MTime(_position);
            List<OperatorInterpolationAction> actions = new List<OperatorInterpolationAction>();
            foreach (int id in ids)
            {
                OperatorInterpolationAction action = new OperatorInterpolationAction();
                action.type = OperatorInterpolationActionType.SetValue;
                action.ParameterID = id;
                // Each action writes one linear keyframe for its parameter at the clip's current
                // position.
                action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, Value(param, id)), pos), null, InterpolationTypes.linear, TimeInterpolation.linear);
                actions.Add(action);
            }

            IEffectInterpolationCommand eic = registry.CreateCommand<IEffectInterpolationCommand>();
            eic.EffectId = effect.ObjectId;
            eic.SetActions(actions.ToArray());
            // A keyframe within one frame length of Position is snapped to instead of adding a
            // neighbour.
            eic.KeySnapTolerance = timeline.FrameLength;
            eic.Simulate = !commit;
            eic.SyncKeyframes = false;
            // The duration is the difference between the clip's GetClipTime values at 1 and 0.
            eic.EffectDuration = (MTime)(track.GetClipTime(ClipIndex, 1) - track.GetClipTime(ClipIndex, 0));
            // If the context lock fails, the command is skipped, but the frame below still moves
            // to the new values.
            if (timeline.CommandSequence.TryLockContext(eic, 0))
            {
                // The release runs synchronously so the change is in place when the drag ends.
                // Previews run asynchronously so dragging does not block.
                if (commit)
                    timeline.CommandSequence.Execute(eic);
                else
                    timeline.CommandSequence.ExecuteAsync(eic);
            }
            // The frame follows the pointer at once; the clip's values are read back on release.
            _param = param;
            PipRectParam rect = new PipRectParam();
            IBaseClip clip = track.GetClip(ClipIndex);
            Rect content = (Parent as PipCanvas).ContentRect;
            if (clip != null && SequenceHelper.CalcuFrame(clip, content.X, content.Y, content.Width, content.Height, param, ref rect, false))
                _rect = rect;
            InvalidateVisual();
        }

        private TimelineModel FindTimelineModel()
        {
            // Walks the logical parents up to the TimelineEditorPreviewControl whose DataContext
            // supplies the timeline model.
            for (FrameworkElement el = Parent as FrameworkElement; el != null; el = el.Parent as FrameworkElement)
            {
                TimelineEditorPreviewView view = el.DataContext as TimelineEditorPreviewView;
                if (el is TimelineEditorPreviewControl && view != null && view.TimelineMediaModel != null)
                    return view.TimelineMediaModel.TimelineModel;
            }
            return null;
        }
    }
}
