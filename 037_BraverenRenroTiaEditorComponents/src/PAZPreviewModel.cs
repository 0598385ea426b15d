/*
 * Drives a pan-and-zoom preview for one clip and switches between two playback backends: a
 * PAZPlayer for clips whose asset type is Video, and a separate base player model for every other
 * clip. Most timing and state properties read and write the PAZPlayer when IsVideo is true, and
 * otherwise use local fields or the base player, while change notifications from both players are
 * relayed onward. Setting PAZClip decides IsVideo from the clip's asset record, initialises the
 * formatter from the sequence resolution and opens the clip. Setting Property binds the effect
 * parameters to PAZWrapper and the player. Geometry helpers map zoom and position values to screen
 * rectangles and build the keyframe path drawn over the preview, and Shutdown detaches the
 * wrapper, timeline and countdown handlers attached in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Braveren.AppFramework;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.ElromexTools;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.TaltaNia;
using Braveren.TaltaNia.AssetDb;
namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
    /// <summary>
    /// Uses the inherited OnPropertyChanged both for real properties and as an event channel: names
    /// such as CountDownStart, SelectFirstFrame, IsOnTheFly and RefreshFrames have no matching
    /// property in this class and only signal the view.
    /// </summary>
    public class PAZPreviewModel : Model, IPAZPreviewModel
    {
        /// <summary>
        /// Layout size of the preview area. GetContentRect() fits the video format into it, and a
        /// zero width or height makes GetZoomFactor return 1 and CalcPoint return the origin.
        /// </summary>
        public Size ContentSize = new Size(0, 0);

        /// <summary>
        /// Delegate shape that returns a rectangle through an out parameter.
        /// </summary>
        public delegate void QueryRect(out System.Windows.Rect rect);

        /// <summary>
        /// Parameter IDs of the pan-and-zoom operator. The first four match the indices 0 to 3 that
        /// are written through PAZWrapper.SetDoubleValue and read from prop.Parameters[0..3] in
        /// UpdateKeyframes.
        /// </summary>
        public enum PAZIDS
        {
            ID_ZOOM = 0,
            ID_POSITIONX = 1,
            ID_POSITIONY = 2,
            ID_ROTATION = 3,

            ID_SD_CROPLEFT = 100,
            ID_SD_CROPTOP = 101,
            ID_SD_CROPRIGHT = 102,
            ID_SD_CROPBOTTOM = 103,

            ID_FLICKERING = 110
        }
        /// <summary>
        /// When true in view mode, makes the PAZClip setter call SetClip again even if the same
        /// clip is assigned. It is reset after every view-mode assignment.
        /// </summary>
        private bool _posChanged;
        private ISequence _Sequence;
        private DbRecord _record;
        private IBaseClip _pazClip;
        /// <summary>
        /// Timeline time that the preview is shown at. Setting it seeks the PAZPlayer unless that
        /// player is playing.
        /// </summary>
        private double _curTime;
        private VideoFormat _videoFormat;
        private IOperatorProperty _property;
        /// <summary>
        /// The cache for GetContentRect stores the last inputs (parent rect, maxZoom, format width
        /// and height) together with the result they produced.
        /// </summary>
        private Rect _lastParentRect;
        private Rect _lastContentRect;
        private bool _lastMaxZoom;
        private double _lastFormatWidth;
        private double _lastFormatHeight;
        /// <summary>
        /// Edits made while the non-video player is playing, each stored as an offset normalised to
        /// the effect duration with a cloned parameter set. EndChange writes them to PAZWrapper in
        /// insertion order and then clears the list.
        /// </summary>
        private List<KeyValuePair<double, PAZParameter>> NoVideoChangeList = new List<KeyValuePair<double, PAZParameter>>();
        /// <summary>
        /// Backing values used only when IsVideo is false. In video mode the matching properties
        /// read from the PAZPlayer instead.
        /// </summary>
        double _keyframeVisibleStartTime;

        IView _noVideoSourcePlayerView;
        ICustomFormatterSupport _icf;
        double _visibleStartTimeValue;
        double _visibleTimespanValue;
        double _rangeStart;
        double _rangeEnd;
        /// <summary>
        /// Radius of each keyframe circle added to KeysGeo.
        /// </summary>
        private readonly double er = 3;
        /// <summary>
        /// Inlay view that renders video frames. It comes from the player, so its Loaded, Unloaded
        /// and refresh events drive seeking and notifications here.
        /// </summary>
        private PAZInlay _videoInlayView;
        PAZPlayer _player;
        bool _isViewMode;
        int _isKeyframesMode; // 0:static,1:keyframe
        Geometry _keysgeo;
        Geometry _curvegeo;
        bool _isChanging;
        public bool IsStayIn = true;

        /// <summary>
        /// Wires both backends. The player and inlay events, the base player view and the five
        /// commands are set up on every instance. The PAZWrapper and timeline create-action hooks
        /// are attached only when editing.
        /// </summary>
        public PAZPreviewModel(PAZPlayer player, IBasePlayerModel noVideoSourcePlayerModel, bool isViewMode)
        {
            NoVideoSourcePlayerModel = noVideoSourcePlayerModel;
            _isViewMode = isViewMode;
            _player = player;
            _player.PropertyChanged += OnPlayerPropertyChanged;
            _videoInlayView = _player.GetInlay(isViewMode);
            _videoInlayView.Loaded += _inlayView_Loaded;
            _videoInlayView.Unloaded += _inlayView_Unloaded;
            _videoInlayView.RefreshFramesEvent += _videoInlayView_RefreshFramesEvent;
            CountdownControl.PAZCountdownCallBackEvent += OnCountdownComplete;
            // Removing the handler before adding it keeps BasePlayerChanged attached exactly once,
            // even if this handler was already on the model.
            NoVideoSourcePlayerModel.PropertyChanged -= BasePlayerChanged;
            NoVideoSourcePlayerModel.PropertyChanged += BasePlayerChanged;
            // The base player's view is built and initialised here. Its Loaded and Unloaded events
            // share the inlay handlers, which branch on IsVideo.
            _noVideoSourcePlayerView = ModelViewManager.GetView(NoVideoSourcePlayerModel);
            _noVideoSourcePlayerView.Initialize(new MVCInfo());
            _noVideoSourcePlayerView.UIElement.Loaded += _inlayView_Loaded;
            _noVideoSourcePlayerView.UIElement.Unloaded += _inlayView_Unloaded;
            _playCmd = new ModelCommand(ExecuteTogglePlay);
            _seekCmd = new ModelCommand(ExecuteSeek);
            _scrubbeCmd = new ModelCommand(ExecuteScrubbe);
            _stepcmd = new ModelCommand(ExecuteStep);
            _jumpcmd = new ModelCommand(ExecuteJump);
            // Formatter that converts between zoom or X/Y values and sizes or shifts in format
            // pixels. Every wrapper below returns a neutral value when it is null.
            _icf = ClassTypeImplementingInterface.CreateInstance<ICustomFormatterSupport>();
            // Editing hooks are attached only outside view mode; Shutdown removes them.
            if (!IsViewMode)
            {
                PAZWrapper.Instance().Changed += OnPAZWrapperPropertyChanged;
                TimelineMediaEditorModel.PAZCreateActionEvent += OnPAZCreateAction;
            }
        }

        /// <summary>
        /// Forwards the inlay's frame refresh to the view as a RefreshFrames notification.
        /// </summary>
        private void _videoInlayView_RefreshFramesEvent()
        {
            OnPropertyChanged("RefreshFrames");
        }

        /// <summary>
        /// Runs when the countdown control finishes, after ExecuteTogglePlay raised CountDownStart.
        /// It starts the active backend. The non-video branch sets IsClickPlay and makes the same
        /// Play call as ExecuteTogglePlay, so BasePlayerChanged ignores early position reports that
        /// lag behind.
        /// </summary>
        void OnCountdownComplete()
        {
            if (IsVideo)
            {
                _player.Play();
            }
            else
            {
                _player.IsClickPlay = true;
                NoVideoSourcePlayerModel.Player.Play(NoVideoSourcePlayerModel.Player.Position, NoVideoSourcePlayerModel.Player.End + (MTime)1.0, 1.0, false);
            }

        }

        /// <summary>
        /// When true, and the model is not in view mode, a play request from a non-playing state
        /// raises CountDownStart instead of starting playback. IsPAZCountDownOn switches it.
        /// </summary>
        bool _isPAZCountDown = true;

        /// <summary>
        /// The handlers are removed even in view mode, where some were never added. Removing a
        /// handler that is not attached has no effect.
        /// </summary>
        public override bool Shutdown()
        {
            PAZWrapper.Instance().Changed -= OnPAZWrapperPropertyChanged;
            TimelineMediaEditorModel.PAZCreateActionEvent -= OnPAZCreateAction;
            CountdownControl.PAZCountdownCallBackEvent -= OnCountdownComplete;
            return base.Shutdown();
        }

        /// <summary>
        /// Per-frame hook, attached only while the non-video view is loaded. While the base player
        /// plays and the visible position has reached RangeEnd, it seeks back to RangeStart so
        /// playback loops within the range. Otherwise it copies VisiblePosition into Position,
        /// which AddChange_Video compares.
        /// </summary>
        private void CompositionTarget_Rendering(object sender, EventArgs e)
        {
            if (_player.VisiblePosition >= RangeEnd && NoVideoSourcePlayerModel.IsPlaying)
            {
                NoVideoSourcePlayerModel.Player.Seek(RangeStart, false);
            }
            else
            {
                _player.Position = _player.VisiblePosition;
            }
        }

        /// <summary>
        /// Shared by the inlay and the base player view. In video mode it seeks to CurTime only
        /// when neither the linked parent inlay nor the child inlay is already loaded. In non-video
        /// mode it subscribes to the per-frame Rendering event.
        /// </summary>
        void _inlayView_Loaded(object sender, RoutedEventArgs e)
        {
            if (IsVideo)
            {
                if (_videoInlayView.Parent != null && _videoInlayView.Parent.IsLoaded)
                    return;
                if (_videoInlayView.Child != null && _videoInlayView.Child.IsLoaded)
                    return;

                _player.Seek(CurTime);
            }
            else
            {
                CompositionTarget.Rendering += CompositionTarget_Rendering;
            }

        }

        /// <summary>
        /// In video mode it reports the current Property through PAZEffectChanged, but only if a
        /// handler is set, the player is not Closed and a property exists. In non-video mode it
        /// removes the Rendering subscription added on load.
        /// </summary>
        void _inlayView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (IsVideo)
            {
                if (PAZEffectChanged != null && _player.State != PAZStates.Closed && Property != null)
                {
                    PAZEffectChanged(Property);
                }
            }
            else
            {
                CompositionTarget.Rendering -= CompositionTarget_Rendering;
            }

        }
        /// <summary>
        /// Relays PAZPlayer notifications. The eight names in the switch are re-raised unchanged.
        /// VisiblePosition also updates the current-frame marker, and every other name recomputes
        /// the frame and path visibilities.
        /// </summary>
        void OnPlayerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "State":
                case "KeyframeVisibleStartTime":
                case "AddChange_NoVideo":
                case "RangeEnd":
                case "RangeStart":
                case "VisibleTimespanValue":
                case "VisibleStartTimeValue":
                case "FrameLength":
                    OnPropertyChanged(e.PropertyName);
                    return;
            }
            if (e.PropertyName == "VisiblePosition")
            {
                // A scrub on the PAZPlayer in non-video mode moves the base player too, but not
                // while it plays, where the base player itself drives VisiblePosition through
                // BasePlayerChanged.
                if (!IsVideo && !NoVideoSourcePlayerModel.IsPlaying && NoVideoSourcePlayerModel.Player != null)
                {
                    NoVideoSourcePlayerModel.Player.Seek(_player.VisiblePosition, false);
                }
                OnPropertyChanged("VisiblePosition");
                OnPropertyChanged("CurFrameVis");
            }
            else
            {
                if (e.PropertyName == "KeyframesEnabled")
                {
                    OnPropertyChanged("KeyframesEnabled");
                }
                OnPropertyChanged("ShowPathVisibility");
                OnPropertyChanged("FirstFrameVis");
                OnPropertyChanged("CurFrameVis");
                OnPropertyChanged("LastFrameVis");
                OnPropertyChanged("StaticFrameVis");
            }
        }

        /// <summary>
        /// Any change in the shared PAZWrapper is passed on as a generic PropertyChanged
        /// notification.
        /// </summary>
        void OnPAZWrapperPropertyChanged(object sender, EventArgs e)
        {
            OnPropertyChanged("PropertyChanged");
        }

        /// <summary>
        /// Handler for the timeline's pan-and-zoom create action. It replaces the actions array
        /// with two SetValue keyframes at CurTime, one for position X and one for position Y,
        /// pulled back inside the content area if needed. Zoom and rotation are used only for the
        /// bounds check.
        /// </summary>
        private void OnPAZCreateAction(ref OperatorInterpolationAction[] actions, double zoom, double x, double y, double r)
        {
            Rect rect = CalcRect(zoom, x, y);
            Vector v = new Vector(0, 0);
            if (IsOutOfScreen(rect, r, ref v))
            {
                // IsOutOfScreen returns the correction in screen pixels. Dividing by the zoom
                // factor turns it into format pixels before ShiftToXY. For example, a 10 pixel
                // overflow at factor 0.5 becomes a 20 pixel shift. X is subtracted and Y added
                // because CalcRect offsets the rectangle by -shift.X and +shift.Y.
                double ratio = GetZoomFactor();
                v = v / ratio;
                double tx, ty;
                ShiftToXY(v, out tx, out ty);
                x -= tx;
                y += ty;
            }

            List<OperatorInterpolationAction> listAction = new List<OperatorInterpolationAction>();

            OperatorInterpolationAction action = new OperatorInterpolationAction();
            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, x), CurTime));
            action.ParameterID = (int)PAZIDS.ID_POSITIONX;
            action.type = OperatorInterpolationActionType.SetValue;
            listAction.Add(action);

            action.key = new Keyframe(new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, y), CurTime));
            action.ParameterID = (int)PAZIDS.ID_POSITIONY;
            action.type = OperatorInterpolationActionType.SetValue;
            listAction.Add(action);

            actions = listAction.ToArray();
        }

        #region Model

        /// <summary>
        /// Closes the player first, so a previous clip is never left open. A null clip clears the
        /// inlay bitmap and the base player and returns early. Video clips are opened through their
        /// media object, and other clips go to the base player, which then gets its range from
        /// UpdateRange.
        /// </summary>
        public void SetClip(IBaseClip Clip)
        {
            _player.Close();
            if (Clip == null)
            {
                //For Clear Screen
                _videoInlayView.InitIopBitmap();
                NoVideoSourcePlayerModel.SetClip(null);
                return;
            }
            if (IsVideo)
            {
                IMediaObject mediaObj = null;
                ICategories cate = Clip.As<ICategories>();
                IMediaExtern medieaExtern = Clip.As<IMediaExtern>();
                if (medieaExtern != null && cate != null)
                {
                    SourceCategories categories = cate.Categories;
                    // When the offline flag is present, all other category bits are dropped, so
                    // the media object is requested for the offline category alone.
                    if ((categories & SourceCategories.SC_OFFLINE) > 0)
                    {
                        categories = SourceCategories.SC_OFFLINE;
                    }
                    mediaObj = medieaExtern.GetMediaObject(categories);


                    //Update FrameLength
                    _player.FrameLength = (double)VideoFormat.FrameLength;

                    // The frame length must be set before InitTime and Open so the player times
                    // the clip with the current format. The player is only opened when the clip
                    // exposes both media and category interfaces.
                    _player.InitTime(Sequence, TrackIndex, ClipIndex);
                    int ret = _player.Open(mediaObj.TargetPath);
                }

                // These notifications are raised whether or not a media object was opened, so
                // bound views re-read the timing values from the player.
                OnPropertyChanged("VisibleStartTimeValue");
                OnPropertyChanged("KeyframeVisibleStartTime");
                OnPropertyChanged("VisibleTimespanValue");
                OnPropertyChanged("RangeStart");
                OnPropertyChanged("RangeEnd");
                OnPropertyChanged("VisiblePosition");
            }
            else
            {
                NoVideoSourcePlayerModel.SetClip(Clip);
                UpdateRange();
            }
            //Update FrameLength
            OnPropertyChanged("FrameLength");

        }

        /// <summary>
        /// The dual-mode button is hidden only while editing with dual mode on. In view mode it is
        /// always visible.
        /// </summary>
        public Visibility DualModeButtonVisibility
        {
            get
            {
                if (!IsViewMode && IsDualMode)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Computes the non-video playback range from the clip's track entry, widened by the
        /// overlaps. For example, mark-in 2 with overlap-in 0.5 gives Start 1.5, and mark-out 8
        /// with overlap-out 1 gives 9, which is clamped to a ClipDuration of 8.5. It returns early
        /// without a clip or an asset type registry.
        /// </summary>
        private void UpdateRange()
        {
            if (_pazClip == null) return;
            IBaseClip clip = _pazClip as IBaseClip;
            if (clip == null) return;
            IAssetTypeRegistry typeRegistry =
                PublicInterface.Get<IAssetTypeRegistry>();
            if (typeRegistry == null) return;
            ITrack track = Sequence.GetTrack(TrackIndex);
            uint idx = track.GetClipIndex(clip.ObjectId);
            MTime overlapIn = track.GetOverlapIn(idx);
            MTime overlapOut = track.GetOverlapOut(idx);
            MTime MarkIn = track.GetMarkIn(idx) - overlapIn;
            MTime MarkOut = track.GetMarkOut(idx) + overlapOut;
            MTime RecIn = track.GetRecIn(idx) - overlapIn;
            MTime clipLenth = track.GetDuration(idx);
            MTime sequenceLenth = RecIn + clipLenth + overlapIn + overlapOut;

            MTime Start = Math.Max(0.0F, MarkIn);
            MTime End = Math.Min(clip.ClipDuration, MarkOut);

            // The base player is limited to the range and parked at its start before the model's
            // own range fields are updated.
            NoVideoSourcePlayerModel.Player.Start = Start;
            NoVideoSourcePlayerModel.Player.End = End;
            NoVideoSourcePlayerModel.Player.Position = Start;
            NoVideoSourcePlayerModel.Player.Refresh(true);

            // RangeStart is assigned before VisibleStartTimeValue, so the non-video setter derives
            // KeyframeVisibleStartTime from the new start. Both equal Start here, which gives 0.
            RangeStart = Start;
            RangeEnd = End;
            VisibleStartTimeValue = Start;
            VisibleTimespanValue = End - Start;
            // The non-video frame length comes from the current video format and is passed to the
            // player and to PAZWrapper, so offsets and stepping use the same frame.
            _frameLength = (double)_videoFormat.FrameLength;

            _player.RangeStart = RangeStart;
            _player.VisibleStartTimeValue = VisibleStartTimeValue;
            _player.VisibleTimespanValue = VisibleTimespanValue;
            _player.VisiblePosition = VisiblePosition;
            _player.FrameLength = _frameLength;
            PAZWrapper.Instance().SetFrameLenth(_frameLength);
        }
        /// <summary>
        /// Mirrors base player changes into the PAZPlayer. StartPos, EndPos and IsFullScreen are
        /// ignored.
        /// </summary>
        private void BasePlayerChanged(object sender, PropertyChangedEventArgs e)
        {
            IBasePlayerModel model = sender as IBasePlayerModel;
            switch (e.PropertyName)
            {
                case "Position":
                    // During a click-started play, position reports behind the visible position
                    // are ignored, so the playhead does not jump back while playback starts. Once
                    // the playhead has reached RangeEnd, the report of the loop back is taken.
                    if (_player.IsClickPlay && NoVideoSourcePlayerModel.Player.Position < _player.VisiblePosition && _player.VisiblePosition < RangeEnd)
                    {
                        return;
                    }
                    // The reported position is snapped to the frame grid with MTime.Align before
                    // it becomes the visible position. The visible position and the current-frame
                    // marker are then announced.
                    _player.VisiblePosition = ((MTime)NoVideoSourcePlayerModel.Player.Position).Align(FrameLength);
                    OnPropertyChanged("VisiblePosition");
                    OnPropertyChanged("CurFrameVis");
                    break;
                case "StartPos":
                case "EndPos":
                    break;
                // When playback stops, the click-play flag is cleared and the final position is
                // snapped, so the next click-play starts from a frame-aligned point. State is
                // announced on every change of IsPlaying.
                case "IsPlaying":
                    if (!NoVideoSourcePlayerModel.IsPlaying)
                    {
                        _player.IsClickPlay = false;
                        _player.VisiblePosition = ((MTime)NoVideoSourcePlayerModel.Player.Position).Align(FrameLength);
                    }
                    OnPropertyChanged("State");
                    break;
                case "IsFullScreen":
                    break;
            }
        }

        /// <summary>
        /// This and the next three formatter wrappers return Size.Empty, a zero vector, 0 or (0,0)
        /// respectively when no formatter instance exists.
        /// </summary>
        public Size ZoomToSize(double zoom)
        {
            if (_icf == null) return Size.Empty;
            return _icf.ZoomToSize(zoom);
        }

        public Vector XYToShift(double x, double y)
        {
            if (_icf == null) return new Vector();
            return _icf.XYToShift(x, y);
        }

        public double WidthToZoom(double Width)
        {
            if (_icf == null) return 0;
            return _icf.WidthToZoom(Width);
        }

        public void ShiftToXY(Vector v, out double x, out double y)
        {
            x = 0;
            y = 0;
            if (_icf != null) _icf.ShiftToXY(v, out x, out y);
        }

        /// <summary>
        /// Screen pixels per display-width pixel of the format, measured on the filled image rect.
        /// For example, an image rect 960 wide with PixelX 1920 and PixelAspect 1 gives 0.5. It
        /// returns 1 while the layout size has a zero dimension.
        /// </summary>
        public double GetZoomFactor()
        {
            if (0 == ContentSize.Height || 0 == ContentSize.Width)
            {
                return 1;
            }
            Rect imgRect = GetImageRect();
            return imgRect.Width / _videoFormat.PixelX.Value / _videoFormat.PixelAspect.Value;
        }

        /// <summary>
        /// The video format's display size fitted inside ContentSize, centred, with letterboxing
        /// where the aspect ratios differ.
        /// </summary>
        public Rect GetContentRect()
        {
            Rect parentRect = new Rect(ContentSize);
            return GetContentRect(parentRect);
        }

        /// <summary>
        /// Fills the preview image size instead of fitting it (maxZoom), so the rect covers the
        /// image and may extend past it on one axis.
        /// </summary>
        public Rect GetImageRect()
        {
            Rect parentRect = new Rect(PreviewImageSize);
            return GetContentRect(parentRect, true);
        }

        /// <summary>
        /// Converts zoom and X/Y to a screen rectangle. The formatter gives a size and shift in
        /// format pixels, both are scaled by GetZoomFactor, and the rectangle is centred on the
        /// content centre. A positive shift X moves it left and a positive shift Y moves it down.
        /// For example, with factor 0.5, zoom size 1920×1080 and zero shift, a 960×540 rect is
        /// centred in the content.
        /// </summary>
        public Rect CalcRect(double zoom, double X, double Y)
        {
            double ratio = GetZoomFactor();
            Size sz = ZoomToSize(zoom);
            sz.Width *= ratio;
            sz.Height *= ratio;
            Vector vc = XYToShift(X, Y);
            vc *= ratio;
            Rect contentRect = GetContentRect();
            Point ptContentCenter = new Point(contentRect.Left + contentRect.Width / 2, contentRect.Top + contentRect.Height / 2);
            ptContentCenter.Offset(-sz.Width / 2, -sz.Height / 2);
            ptContentCenter.Offset(-vc.X, vc.Y);
            return new Rect(ptContentCenter, sz);
        }

        /// <summary>
        /// Rotates the four corners about the rectangle's centre and tests their bounding box
        /// against the content rect. The vector gets the shift that brings the box back inside, for
        /// example dx = 5 when the box reaches 5 pixels past the left edge. On each axis only the
        /// first violated side is corrected, left before right and the Top side of the content
        /// before its Bottom side.
        /// </summary>
        public bool IsOutOfScreen(Rect rec, double rotation, ref Vector vector)
        {
            double angle = rotation / 180 * Math.PI;
            Point center = new Point((rec.Left + rec.Right) / 2, (rec.Top + rec.Bottom) / 2);
            Point p1 = PointRotated(center, rec.TopLeft, angle);
            Point p2 = PointRotated(center, rec.TopRight, angle);
            Point p3 = PointRotated(center, rec.BottomLeft, angle);
            Point p4 = PointRotated(center, rec.BottomRight, angle);
            double left = Math.Min(Math.Min(Math.Min(p1.X, p2.X), p3.X), p4.X);
            double right = Math.Max(Math.Max(Math.Max(p1.X, p2.X), p3.X), p4.X);
            // Here top is the largest Y and bottom the smallest, so the top/bottom names are
            // swapped relative to the screen axis, where Y grows downward. The checks below use
            // them consistently.
            double top = Math.Max(Math.Max(Math.Max(p1.Y, p2.Y), p3.Y), p4.Y);
            double bottom = Math.Min(Math.Min(Math.Min(p1.Y, p2.Y), p3.Y), p4.Y);
            double dx = 0, dy = 0;
            bool ret = false;
            Rect contentRect = GetContentRect();
            if (left < contentRect.Left)
            {
                ret = true;
                dx = contentRect.Left - left;
            }
            else if (right > contentRect.Right)
            {
                ret = true;
                dx = contentRect.Right - right;
            }

            if (bottom < contentRect.Top)
            {
                ret = true;
                dy = contentRect.Top - bottom;
            }
            else if (top > contentRect.Bottom)
            {
                ret = true;
                dy = contentRect.Bottom - top;
            }
            vector = new Vector(dx, dy);
            return ret;
        }

        /// <summary>
        /// Flips Y into an upward axis, applies the standard rotation about the centre and flips it
        /// back, so a positive angle turns points counterclockwise as seen on screen. For example,
        /// rotating (1,0) about the origin by 90° gives (0,-1) on screen.
        /// </summary>
        private Point PointRotated(Point center, Point rotate, double angle)
        {
            double sourceX = rotate.X;
            double sourceY = -rotate.Y;
            double centerX = center.X;
            double centerY = -center.Y;
            double destX = (sourceX - centerX) * Math.Cos(angle) - (sourceY - centerY) * Math.Sin(angle) + centerX;
            double destY = (sourceX - centerX) * Math.Sin(angle) + (sourceY - centerY) * Math.Cos(angle) + centerY;
            Point dest = new Point(destX, -destY);
            return dest;
        }

        /// <summary>
        /// Applied only when the player's Position equals its VisiblePosition. During playback
        /// every change is queued in the player whatever the isChanged flag says. When paused, a
        /// changed parameter set is pushed to the inlay and to its child view, and the flag is
        /// cleared.
        /// </summary>
        private void AddChange_Video(PAZParameter paz, ref bool isChanged)
        {
            if (Player.Position != Player.VisiblePosition)
                return;
            if (_player.State == PAZStates.Playing)
            {
                _player.AddChange(paz.Zoom, paz.PositionX, paz.PositionY, paz.Rotation);
            }
            else
            {
                if (isChanged)
                {
                    VideoInlayView.UpdateView(paz);
                    if (VideoInlayView.Child != null)
                    {
                        VideoInlayView.Child.SetView(paz);
                    }
                    isChanged = false;
                }
            }
        }
        /// <summary>
        /// Converts the playhead into an offset normalised to the effect duration. For example,
        /// RangeStart 10, position 12 and duration 4 give 0.5. Within one frame of RangeEnd a frame
        /// is added, so 13.98 with frame 0.04 and RangeEnd 14 gives 4.02 / 4 = 1.005.
        /// </summary>
        private void AddChange_NoVideo(PAZParameter paz, ref bool isChanged)
        {
            if (isChanged)
            {
                double offset = VisiblePosition - RangeStart;
                if (RangeEnd - VisiblePosition < FrameLength)
                {
                    offset += FrameLength;
                }
                offset = (double)(offset / _property.Duration);
                isChanged = false;
                // While playing, the edit is cloned and queued so later changes to the caller's
                // object do not alter it. When idle, the four values are written as one batch and
                // announced at once.
                if (NoVideoSourcePlayerModel.IsPlaying)
                {
                    NoVideoChangeList.Add(new KeyValuePair<double, PAZParameter>(offset, paz.Clone() as PAZParameter));
                }
                else
                {
                    PAZWrapper.Instance().BeginSetValue();
                    PAZWrapper.Instance().SetDoubleValue(offset, 0, paz.Zoom);
                    PAZWrapper.Instance().SetDoubleValue(offset, 1, paz.PositionX);
                    PAZWrapper.Instance().SetDoubleValue(offset, 2, paz.PositionY);
                    PAZWrapper.Instance().SetDoubleValue(offset, 3, paz.Rotation);
                    PAZWrapper.Instance().EndSetValue();
                    PAZWrapper.Instance().NotifyChanged();
                }
            }
        }
        /// <summary>
        /// Entry point for live edits from the view. The ref flag is cleared by the branch that
        /// consumes the edit, so the caller can see whether it was applied.
        /// </summary>
        public void AddChange(PAZParameter paz, ref bool isChanged)
        {
            if (IsVideo)
            {
                AddChange_Video(paz, ref isChanged);
            }
            else
            {
                AddChange_NoVideo(paz, ref isChanged);
            }
        }

        /// <summary>
        /// Routes through the VisiblePosition setter, which does nothing when the time is already
        /// current.
        /// </summary>
        public void SeekPlayer(double time)
        {
            VisiblePosition = time;
        }
        /// <summary>
        /// Only the video backend has a start hook. For non-video edits, nothing happens until
        /// EndChange.
        /// </summary>
        public void StartChange()
        {

            if (IsVideo)
            {
                _player.StartChange();
            }
        }
        /// <summary>
        /// Video edits end in the player. Non-video edits queued during playback are flushed here,
        /// each in its own Begin/End batch followed by a notification. The player's
        /// AddChange_NoVideo notification is relayed to the view by OnPlayerPropertyChanged.
        /// </summary>
        public void EndChange()
        {
            if (IsVideo)
            {
                _player.EndChange();
            }
            else
            {
                foreach (KeyValuePair<double, PAZParameter> paz in NoVideoChangeList)
                {
                    PAZWrapper.Instance().BeginSetValue();
                    PAZWrapper.Instance().SetDoubleValue(paz.Key, 0, paz.Value.Zoom);
                    PAZWrapper.Instance().SetDoubleValue(paz.Key, 1, paz.Value.PositionX);
                    PAZWrapper.Instance().SetDoubleValue(paz.Key, 2, paz.Value.PositionY);
                    PAZWrapper.Instance().SetDoubleValue(paz.Key, 3, paz.Value.Rotation);
                    PAZWrapper.Instance().EndSetValue();
                    PAZWrapper.Instance().NotifyChanged();
                    _player.OnPropertyChanged("AddChange_NoVideo");
                }
                NoVideoChangeList.Clear();

            }
        }

        /// <summary>
        /// Plain store with no notification. UpdateRange and GetPanAndZoomEffectID read tracks from
        /// it without a null check.
        /// </summary>
        public ISequence Sequence
        {
            get
            {
                return _Sequence;
            }
            set
            {
                if (_Sequence != value)
                {
                    _Sequence = value;
                }
            }
        }
        /// <summary>
        /// Central clip switch. It refreshes the asset record, derives IsVideo, reloads the video
        /// format and formatter from the sequence, and then opens or reopens the clip by mode.
        /// </summary>
        public IBaseClip PAZClip
        {
            get
            {
                return _pazClip;
            }
            set
            {
                IDbObject obj = SequenceHelper.GetClipDbObject(value);
                // The record is replaced only when a record is found. Otherwise the previous
                // record decides IsVideo.
                if (obj != null && obj.Record != null)
                {
                    _record = obj.Record;
                }

                IAssetTypeRegistry typeRegistry = PublicInterface.Get<IAssetTypeRegistry>();
                uint type = typeRegistry.GetTypeIdByName("Video");
                // IsVideo is true only when the record's asset type equals the id registered under
                // the name Video.
                IsVideo = _record != null && _record.AssetType == type;

                IResolution resolution = _Sequence == null ? null : _Sequence.As<IResolution>();
                VideoSourceInfo info;
                if (resolution != null && resolution.GetVideoSourceInfo(0, out info))
                {
                    // The previous frame length is kept across the format swap for non-video
                    // clips, and video clips take the new format's frame length.
                    MTime frameLength = _videoFormat.FrameLength;
                    _videoFormat = info.VideoFormat;
                    if (!IsVideo)
                    {
                        _videoFormat.FrameLength = frameLength;
                    }
                    // Initialises the formatter with the format's pixel grid, its display width
                    // (PixelX × PixelAspect, for example 1440 × 4/3 = 1920) and height, in
                    // fit-aspect mode.
                    _icf.Init((double)info.VideoFormat.PixelX.Value,
                              (double)info.VideoFormat.PixelY.Value,
                              info.VideoFormat.PixelAspect.Value,
                              info.VideoFormat.PixelX.Value * info.VideoFormat.PixelAspect.Value,
                              (double)info.VideoFormat.PixelY.Value,
                              FormatterScalerModes.FitAspect);
                }

                // When editing, the clip is always stored, but only non-video clips are opened
                // here. Video clips are opened through the view-mode path below.
                if (!_isViewMode)
                {

                    _pazClip = value;
                    if (!IsVideo)
                    {
                        SetClip(_pazClip);
                    }
                    OnPropertyChanged("PreviewElement");
                    OnPropertyChanged("VisiblePosition");
                    return;
                }
                if (value == null && !_isViewMode)
                {
                    _videoInlayView.InitIopBitmap();
                }
                else if (_pazClip != value || _posChanged)
                {
                    _pazClip = value;
                    SetClip(_pazClip);
                    OnPropertyChanged("PAZClip");
                }
                _posChanged = false;
                OnPropertyChanged("PreviewElement");
            }
        }

        /// <summary>
        /// Setting an unchanged value does nothing. While the player plays, the new time is stored
        /// and announced without seeking.
        /// </summary>
        public double CurTime
        {
            get
            {
                return _curTime;
            }
            set
            {
                if (_curTime != value)
                {
                    _curTime = value;
                    if (_player.State != PAZStates.Playing)
                    {
                        _player.Seek(_curTime);
                    }
                    OnPropertyChanged("CurTime");
                }
            }
        }

        public uint TrackIndex { get; set; }

        public uint ClipIndex { get; set; }

        /// <summary>
        /// Stores the format every time. When the player is not Closed, it also sets the player's
        /// view size: 320×240 for standard presets and 320×180 otherwise.
        /// </summary>
        public VideoFormat VideoFormat
        {
            get
            {
                return _videoFormat;
            }
            set
            {
                _videoFormat = value;
                if (_player.State == PAZStates.Closed)
                    return;
                if (VideoFormatPresets.IsStandard(VideoFormat))
                {
                    _player.SetViewDim(320, 240);
                }
                else
                {
                    _player.SetViewDim(320, 180);
                }
            }
        }

        /// <summary>
        /// Switching the operator property cancels click-play and hands the property to PAZWrapper
        /// and the player. The player's keyframes get the track's formatter effect ID, which needs
        /// Sequence and ClipIndex to be set.
        /// </summary>
        public IOperatorProperty Property
        {
            get
            {
                return _property;
            }
            set
            {
                if (_property != value)
                {
                    _player.IsClickPlay = false;
                    _property = value;
                    PAZWrapper.Instance().SetProperty(_property);
                    _player.Property = value;
                    _player.Keyframes.EffectID = GetPanAndZoomEffectID();
                    OnPropertyChanged("Property");
                }
            }
        }
        #endregion

        public ICommandSequence CommandSequence { get; set; }

        public ID EffectId { get; set; }

        public int Idx { get; set; }

        /// <summary>
        /// Callback that the Unloaded handler uses in video mode to report the current Property.
        /// </summary>
        public PAZEffectChangedEventHandler PAZEffectChanged { get; set; }

        /// <summary>
        /// Fits (maxZoom false, min ratio) or fills (maxZoom true, max ratio) the format's display
        /// size into parentRect and centres it on the parent's size. For example, with an 800×600
        /// parent and a 1920×1080 format, the ratios are 0.417 and 0.556, fit gives 800×450 at
        /// (0,75) and fill gives 1066.7×600 at (-133.3,0).
        /// </summary>
        private Rect GetContentRect(Rect parentRect, bool maxZoom = false)
        {
            double width = _videoFormat.PixelX.Value * _videoFormat.PixelAspect.Value;
            double height = _videoFormat.PixelY.Value;
            // The cache is keyed on parentRect, maxZoom and the video format's display size.
            if (parentRect == _lastParentRect && maxZoom == _lastMaxZoom && width == _lastFormatWidth && height == _lastFormatHeight)
            {
                return _lastContentRect;
            }
            double xRatio = parentRect.Width / width;
            double yRatio = parentRect.Height / height;
            double minRatio = maxZoom ? Math.Max(xRatio, yRatio) : Math.Min(xRatio, yRatio);
            Point center = new Point(parentRect.Width / 2, parentRect.Height / 2);
            double newWidth = width * minRatio;
            double newHeight = height * minRatio;
            _lastContentRect = new Rect(center.X - newWidth / 2, center.Y - newHeight / 2, newWidth, newHeight);

            _lastParentRect = parentRect;
            _lastMaxZoom = maxZoom;
            _lastFormatWidth = width;
            _lastFormatHeight = height;
            return _lastContentRect;
        }

        /// <summary>
        /// Same mapping as CalcRect, but it returns only the shifted centre and measures the ratio
        /// on the fitted content rect instead of the image rect. It returns the origin while the
        /// layout size is zero and calls the formatter without a null check.
        /// </summary>
        private Point CalcPoint(double zoom, double X, double Y)
        {
            if (0 == ContentSize.Height || 0 == ContentSize.Width)
            {
                return new Point();
            }
            Rect parentRect = new Rect(ContentSize);
            parentRect = GetContentRect(parentRect);
            double ratio = parentRect.Width / _videoFormat.PixelX.Value / _videoFormat.PixelAspect.Value;
            Size sz = _icf.ZoomToSize(zoom);
            sz.Width *= ratio;
            sz.Height *= ratio;
            Vector vc = _icf.XYToShift(X, Y);
            vc *= ratio;
            Point ptContentCenter = new Point(parentRect.Left + parentRect.Width / 2, parentRect.Top + parentRect.Height / 2);
            ptContentCenter.Offset(-vc.X, vc.Y);
            return ptContentCenter;
        }

        /// <summary>
        /// Collects the times to mark on the path. Only zoom, X, Y and rotation parameters with
        /// keyframes enabled and exactly two keyframes contribute, adding both keyframe times and
        /// the first keyframe's anchor times. Equal times are merged by the set, and the list is
        /// sorted ascending. It is empty when prop is null or nothing qualifies.
        /// </summary>
        private List<double> GetKeyframePoints(IOperatorProperty prop)
        {
            HashSet<double> ret = new HashSet<double>();
            if (prop != null)
            {
                int[] paramIds = new int[] { 0, (int)PAZIDS.ID_POSITIONX, (int)PAZIDS.ID_POSITIONY, (int)PAZIDS.ID_ROTATION };
                foreach (int paramId in paramIds)
                {
                    IParameter param = prop.GetParameter(paramId);
                    if (param.KeyframesEnabled && param.Keyframes != null && param.Keyframes.Count == 2)
                    {
                        ret.Add(param.Keyframes[0].key.Time);
                        ret.Add(param.Keyframes[1].key.Time);
                        if (param.Keyframes[0].AnchorPoints != null)
                        {
                            foreach (ParameterPoint anchor in param.Keyframes[0].AnchorPoints)
                            {
                                ret.Add(anchor.Time);
                            }
                        }
                    }
                }
            }
            List<double> list = ret.ToList();
            list.Sort();
            return list;
        }

        /// <summary>
        /// Binds the property first so the path is built for the new parameters.
        /// </summary>
        public void UpdateProperty(IOperatorProperty prop)
        {
            Property = prop;
            UpdateKeyframes(prop);
        }

        /// <summary>
        /// Rebuilds the overlay in edit mode only. With no keyframe times it switches to static
        /// mode and leaves the old geometry in place. Otherwise it draws a circle at each keyframe
        /// centre and a sampled curve between consecutive centres, ends the last segment with an
        /// arrowhead, and switches to keyframe mode.
        /// </summary>
        public void UpdateKeyframes(IOperatorProperty prop)
        {
            if (IsViewMode)
                return;
            if (prop == null)
                return;
            List<double> keyframePoints = GetKeyframePoints(prop);
            if (keyframePoints.Count == 0)
            {
                IsKeyframesMode = 0;
                return;
            }
            List<Point> keyframeCenters = new List<Point>();
            foreach (double time in keyframePoints)
            {
                // Values are read through Parameters[0..3], which follow the PAZIDS order of zoom,
                // X, Y and rotation.
                double zoom = (prop.Parameters[0].InterpolatedValue(time) as TypedParameterValue<double>).Value;
                double X = (prop.Parameters[1].InterpolatedValue(time) as TypedParameterValue<double>).Value;
                double Y = (prop.Parameters[2].InterpolatedValue(time) as TypedParameterValue<double>).Value;
                double r = (prop.Parameters[3].InterpolatedValue(time) as TypedParameterValue<double>).Value;
                keyframeCenters.Add(CalcPoint(zoom, X, Y));
            }
            PathGeometry geoKeyframesCircles = new PathGeometry();
            foreach (Point center in keyframeCenters)
            {
                geoKeyframesCircles.AddGeometry(new EllipseGeometry(center, er, er));
            }
            _keysgeo = geoKeyframesCircles;
            OnPropertyChanged("KeysGeo");
            PathGeometry geoCurve = new PathGeometry();

            //Cannot use double as the for loop index and will cause lost precision.
            MTime start = (MTime)keyframePoints[0];
            for (int i = 0; i < keyframeCenters.Count - 1; i++)
            {
                MTime end = (MTime)keyframePoints[i + 1];
                // One sample per whole screen pixel between the two centres. For example, centres
                // 30.7 pixels apart give 30 samples spaced (end - start) / 30 apart. Segments
                // shorter than a pixel are skipped.
                int count = (int)(new Vector(keyframeCenters[i + 1].X - keyframeCenters[i].X, keyframeCenters[i + 1].Y - keyframeCenters[i].Y).Length);
                if (count == 0)
                {
                    start = end;
                    continue;
                }
                // If zoom interpolation returns null or position interpolation fails, the segment
                // is skipped but start still advances to its end time.
                double[] zooms = prop.Parameters[0].InterpolatedValues(start, (end - start) / count, count);
                double[] X = new double[count];
                double[] Y = new double[count];

                if (zooms == null)
                {
                    start = end;
                    continue;
                }
                if (!prop.InterpolatePositions(prop.Parameters[1].ID, prop.Parameters[2].ID, start, (end - start) / count, count, X, Y))
                {
                    start = end;
                    continue;
                }

                Point[] steps = new Point[count];
                for (int j = 0; j < count; j++)
                {
                    steps[j] = CalcPoint(zooms[j], X[j], Y[j]);
                }

                PathFigure figure = new PathFigure();
                figure.StartPoint = steps[0];
                figure.IsClosed = false;

                PolyLineSegment segment = new PolyLineSegment(steps, true);
                figure.Segments.Add(segment);
                geoCurve.Figures.Add(figure);
                // The arrowhead is added only after the final segment and needs at least two
                // samples to get a direction.
                if (i == keyframeCenters.Count - 2 && steps.Length > 1)
                {
                    Point[] arrow = new Point[3];
                    arrow[0] = new Point(-20, 10);
                    arrow[2] = new Point(-20, -10);

                    Point pArrow = new Point(steps[steps.Length - 1].X - steps[steps.Length - 2].X, steps[steps.Length - 1].Y - steps[steps.Length - 2].Y);
                    // Heading of the last step. Acos gives 0 to π from the x component, and the
                    // sign of y picks the half-plane. For example, a step of (0,5) gives +π/2.
                    double angleArrow = (pArrow.Y > 0 ? 1 : -1) * (Math.Acos(pArrow.X / Math.Sqrt(pArrow.X * pArrow.X + pArrow.Y * pArrow.Y)));

                    arrow[0] = SequenceHelper.RotationPoint(arrow[0], angleArrow);
                    arrow[1] = steps[steps.Length - 1];
                    arrow[2] = SequenceHelper.RotationPoint(arrow[2], angleArrow);

                    // The two rotated wing points, (-20,±10) in arrow space, are moved onto the
                    // tip, which gives a chevron 20 units long and 20 wide pointing along the
                    // path.
                    arrow[0] = new Point(arrow[1].X + arrow[0].X, arrow[1].Y + arrow[0].Y);
                    arrow[2] = new Point(arrow[1].X + arrow[2].X, arrow[1].Y + arrow[2].Y);
                    PathFigure figureArrow = new PathFigure();
                    figureArrow.StartPoint = arrow[0];
                    figureArrow.IsClosed = false;

                    PolyLineSegment segmentArrow = new PolyLineSegment(arrow, true);
                    figureArrow.Segments.Add(segmentArrow);
                    geoCurve.Figures.Add(figureArrow);
                }
                start = end;
            }
            _curvegeo = geoCurve;
            OnPropertyChanged("CurveGeo");
            IsKeyframesMode = 1;
            OnPropertyChanged("ShowPathVisibility");
            OnPropertyChanged("FirstFrameVis");
            OnPropertyChanged("CurFrameVis");
            OnPropertyChanged("LastFrameVis");
            OnPropertyChanged("StaticFrameVis");
        }
        /// <summary>
        /// Uses a formatter obtained through PublicInterface, not the instance in _icf, to carry
        /// the 360 video format from the given property to the current one.
        /// </summary>
        public void UpdatePropertyFormat(IOperatorProperty property)
        {
            ICustomFormatterSupport icf = PublicInterface.Get<ICustomFormatterSupport>();
            icf.Update360EffectVideoFormat(property, Property);
        }

        /// <summary>
        /// Stops only the PAZPlayer and only when it plays. The non-video backend is not touched.
        /// </summary>
        public void Stop()
        {
            if (_player.State == PAZStates.Playing)
            {
                _player.Stop();
            }
        }

        /// <summary>
        /// Returns null when the track at TrackIndex is absent, and reads the formatter effect at
        /// ClipIndex otherwise.
        /// </summary>
        private ID GetPanAndZoomEffectID()
        {
            ITrack track = Sequence.GetTrack(TrackIndex);
            if (track != null)
            {
                return track.GetFormatterEffectID(ClipIndex);
            }
            return null;
        }



        #region the function use by logic layer (calculate current paz param by some outside method)

        /// <summary>
        /// These methods only raise notifications for the view to act on. The model holds no state
        /// for them.
        /// </summary>
        public void SelectFirstFrame()
        {
            OnPropertyChanged("SelectFirstFrame");
        }

        public void SelectLastFrame()
        {
            OnPropertyChanged("SelectLastFrame");
        }

        public void IsOnTheFly()
        {
            OnPropertyChanged("IsOnTheFly");
        }

        public void IsNotOnTheFly()
        {
            OnPropertyChanged("IsNotOnTheFly");
        }

        /// <summary>
        /// Sets the flag that ExecuteTogglePlay checks before starting playback directly.
        /// </summary>
        public void IsPAZCountDownOn(bool isOn)
        {
            _isPAZCountDown = isOn;
        }

        #endregion

        #region the variable display on view

        /// <summary>
        /// Stores the flag and tells the view through the IsStayInTheArea notification.
        /// </summary>
        public void IsStayInTheArea(bool stayIn)
        {
            IsStayIn = stayIn;
            OnPropertyChanged("IsStayInTheArea");
        }

        /// <summary>
        /// In video mode the setter writes to the player without notifying here. The player's own
        /// KeyframeVisibleStartTime notification is relayed by OnPlayerPropertyChanged.
        /// </summary>
        public double KeyframeVisibleStartTime
        {
            get
            {
                if (!IsVideo)
                {
                    return _keyframeVisibleStartTime;
                }
                else
                {
                    return _player.KeyframeVisibleStartTime;
                }
            }
            set
            {
                if (KeyframeVisibleStartTime == value)
                    return;
                if (IsVideo)
                {
                    _player.KeyframeVisibleStartTime = value;
                }
                else
                {
                    _keyframeVisibleStartTime = value;
                    OnPropertyChanged("KeyframeVisibleStartTime");
                }
            }

        }

        /// <summary>
        /// Base player used for non-video clips. Its PropertyChanged is observed by
        /// BasePlayerChanged from construction on.
        /// </summary>
        public IBasePlayerModel NoVideoSourcePlayerModel { get; set; }

        public double FrameRate
        {
            get
            {
                return _player.FrameRate;
            }
        }

        /// <summary>
        /// Non-video frame length in seconds. It holds 0.04 until UpdateRange takes the value from
        /// the video format.
        /// </summary>
        double _frameLength = .04;
        
        public double FrameLength
        {
            get
            {
                if (!IsVideo)
                {
                    return _frameLength;
                }
                return _player.FrameLength;
            }
        }

        /// <summary>
        /// In non-video mode this reads the base player model's Position. Setting it seeks the
        /// PAZPlayer in video mode, or updates the player's visible position and seeks the base
        /// player otherwise. Both updates are announced together with the current-frame marker.
        /// </summary>
        public double VisiblePosition
        {
            get
            {
                if (!IsVideo)
                {
                    return (double)(double)NoVideoSourcePlayerModel.Position;
                }
                return _player.VisiblePosition;
            }
            set
            {
                if (VisiblePosition == value)
                    return;
                if (IsVideo)
                {
                    _player.Seek(value);
                }
                else
                {
                    _player.VisiblePosition = value;
                    NoVideoSourcePlayerModel.Player.Seek(value, false);
                }
                OnPropertyChanged("VisiblePosition");
                OnPropertyChanged("CurFrameVis");
            }
        }

        /// <summary>
        /// In non-video mode the setter also moves KeyframeVisibleStartTime to the same time
        /// relative to RangeStart. For example, RangeStart 10 and value 12 give 2.
        /// </summary>
        public double VisibleStartTimeValue
        {
            get
            {
                if (!IsVideo)
                {
                    return _visibleStartTimeValue;
                }
                else
                {
                    return _player.VisibleStartTimeValue;
                }
            }
            set
            {
                if (VisibleStartTimeValue == value)
                    return;
                if (IsVideo)
                {
                    _player.VisibleStartTimeValue = value;
                }
                else
                {
                    KeyframeVisibleStartTime = value - RangeStart;
                    _visibleStartTimeValue = value;
                }
                OnPropertyChanged("VisibleStartTimeValue");
            }
        }

        /// <summary>
        /// Equal values do nothing. Otherwise the value is stored in the active backend and
        /// announced.
        /// </summary>
        public double VisibleTimespanValue
        {
            get
            {
                if (!IsVideo)
                {
                    return _visibleTimespanValue;
                }
                else
                {
                    return _player.VisibleTimespanValue;
                }
            }
            set
            {
                if (VisibleTimespanValue == value)
                    return;
                if (IsVideo)
                {
                    _player.VisibleTimespanValue = value;
                }
                else
                {
                    _visibleTimespanValue = value;
                }
                OnPropertyChanged("VisibleTimespanValue");
            }
        }

        /// <summary>
        /// The setter stores a value only in non-video mode. In video mode the player owns the
        /// range, so the setter only announces the name.
        /// </summary>
        public double RangeStart
        {
            get
            {
                if (!IsVideo)
                {
                    return _rangeStart;
                }
                else
                {
                    return _player.RangeStart;
                }

            }
            set
            {
                if (RangeStart == value)
                    return;
                if (!IsVideo)
                {
                    _rangeStart = value;
                }
                OnPropertyChanged("RangeStart");
            }
        }

        /// <summary>
        /// Behaves like RangeStart: non-video values are stored locally, and video values come only
        /// from the player.
        /// </summary>
        public double RangeEnd
        {
            get
            {
                if (!IsVideo)
                {
                    return _rangeEnd;
                }
                else
                {

                    return _player.RangeEnd;
                }

            }
            set
            {
                if (RangeEnd == value)
                    return;
                if (!IsVideo)
                {
                    _rangeEnd = value;
                }
                OnPropertyChanged("RangeEnd");
            }
        }
        /// <summary>
        /// For non-video clips only Playing or Paused is reported, derived from the base player's
        /// IsPlaying.
        /// </summary>
        public PAZStates State
        {
            get
            {
                if (IsVideo)
                {
                    return _player.State;
                }
                else
                {
                    if (NoVideoSourcePlayerModel.IsPlaying)
                    {
                        return PAZStates.Playing;
                    }
                    return PAZStates.Paused;
                }
            }
        }

        /// <summary>
        /// The element the view hosts: the base player view for non-video clips, the video inlay
        /// otherwise. PAZClip announces it after each switch.
        /// </summary>
        public object PreviewElement
        {
            get
            {
                if (!IsVideo)
                {
                    return _noVideoSourcePlayerView.UIElement;
                }
                else
                {
                    return _videoInlayView.UIElement;
                }

            }
        }
        /// <summary>
        /// Actual rendered size of the inlay image of the active backend. It falls back to
        /// ContentSize when the base player view has no inlay.
        /// </summary>
        public Size PreviewImageSize
        {
            get
            {
                if (IsVideo)
                {
                    return new Size(VideoInlayView.mWPFImage.ActualWidth, VideoInlayView.mWPFImage.ActualHeight);
                }
                else
                {
                    BasePlayerControl control = _noVideoSourcePlayerView.UIElement as BasePlayerControl;
                    if (control != null)
                    {
                        BraverenInlay inlay = control.GetInlay();
                        if (inlay != null)
                        {
                            return new Size(inlay.mWPFImage.ActualWidth, inlay.mWPFImage.ActualHeight);
                        }
                    }
                }
                return ContentSize;
            }
        }

        public PAZInlay VideoInlayView
        {
            get
            {
                return _videoInlayView;
            }
            set
            {
                _videoInlayView = value;
                OnPropertyChanged("VideoInlayView");
            }
        }

        public PAZPlayer Player
        {
            get
            {
                return _player;
            }
        }

        public bool IsViewMode
        {
            get
            {
                return _isViewMode;
            }
        }
        /// <summary>
        /// Starts as true, so the dual-mode button starts hidden in edit mode.
        /// </summary>
        bool _isDualMode = true;
        public bool IsDualMode
        {
            get
            {
                return _isDualMode;
            }
            set
            {
                if (_isDualMode != value)
                {
                    _isDualMode = value;
                    OnPropertyChanged("IsDualMode");
                    OnPropertyChanged("DualModeButtonVisibility");
                }
            }
        }

        /// <summary>
        /// Starts as true, so before any clip is assigned every property reads from the PAZPlayer.
        /// A change also re-announces VisibleTimespanValue because its source switches.
        /// </summary>
        bool _isVideo = true;
        public bool IsVideo
        {
            get
            {
                return _isVideo;
            }
            set
            {
                if (_isVideo != value)
                {
                    _isVideo = value;
                    OnPropertyChanged("IsVideo");
                    OnPropertyChanged("VisibleTimespanValue");
                }
            }

        }
        /// <summary>
        /// 0 means static mode and 1 means keyframe mode. UpdateKeyframes sets it, and the frame
        /// visibilities test it against these two values.
        /// </summary>
        public int IsKeyframesMode
        {
            get
            {
                return _isKeyframesMode;
            }
            set
            {
                if (_isKeyframesMode != value)
                {
                    _isKeyframesMode = value;
                    OnPropertyChanged("IsKeyframesMode");
                }
            }
        }

        /// <summary>
        /// The path is shown only in keyframe mode, while editing, and while the player is not
        /// playing.
        /// </summary>
        public Visibility ShowPathVisibility
        {
            get
            {
                bool isShow = _isKeyframesMode == 1 && !_isViewMode && Player.State != PAZStates.Playing;
                if (!isShow)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public Visibility FirstFrameVis
        {
            get
            {
                if (IsViewMode || _isKeyframesMode != 1 || Player.State == PAZStates.Playing)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }
        /// <summary>
        /// In keyframe edit mode the current-frame marker is hidden exactly at either end of the
        /// visible window. For example, with start 10 and span 4 it is hidden at 10 and 14. Unlike
        /// the other markers, it is not hidden during playback.
        /// </summary>
        public Visibility CurFrameVis
        {
            get
            {
                if (!IsViewMode && _isKeyframesMode == 1)
                {

                    if (VisiblePosition != VisibleStartTimeValue && VisiblePosition != VisibleStartTimeValue + VisibleTimespanValue)
                    {
                        return Visibility.Visible;
                    }
                    return Visibility.Collapsed;
                }
                return Visibility.Collapsed;
            }
        }

        public Visibility LastFrameVis
        {
            get
            {
                if (IsViewMode || _isKeyframesMode != 1 || Player.State == PAZStates.Playing)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// The static frame is shown only in static mode while editing.
        /// </summary>
        public Visibility StaticFrameVis
        {
            get
            {
                if (IsViewMode || _isKeyframesMode != 0)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// The player reports keyframes as an integer, and only the value 1 counts as enabled.
        /// </summary>
        public bool KeyframeEnabled
        {
            get
            {
                return Player.KeyframesEnabled == 1;
            }
        }
        /// <summary>
        /// Looks up the skin brush for the normal or active state and falls back to white when the
        /// resource is missing. The three brushes below follow the same pattern with green, red and
        /// white fallbacks.
        /// </summary>
        public Brush StaticBrush
        {
            get
            {
                Brush resule;
                if (!IsChanging)
                {
                    resule = Application.Current.Resources["Skin02_PZFrameColor1normal_Brush"] as Brush;
                }
                else
                {
                    resule = Application.Current.Resources["Skin02_PZFrameColor1active_Brush"] as Brush;
                }
                if (resule != null)
                {
                    return resule;
                }
                return Brushes.White;
            }
        }
        public Brush StartBrush
        {
            get
            {
                Brush resule;
                if (!IsChanging || _player == null)
                {
                    resule = Application.Current.Resources["Skin02_PZFrameColor2normal_Brush"] as Brush;
                }
                else
                {
                    resule = Application.Current.Resources["Skin02_PZFrameColor2active_Brush"] as Brush;
                }
                if (resule != null)
                {
                    return resule;
                }
                return Brushes.Green;
            }
        }
        public Brush EndBrush
        {
            get
            {
                Brush resule;
                if (!IsChanging || _player == null)
                {
                    resule = Application.Current.Resources["Skin02_PZFrameColor3normal_Brush"] as Brush;
                }
                else
                {
                    resule = Application.Current.Resources["Skin02_PZFrameColor3active_Brush"] as Brush;
                }
                if (resule != null)
                {
                    return resule;
                }
                return Brushes.Red;
            }
        }
        public Brush KeyframesBrush
        {
            get
            {
                Brush resule;
                if (!IsChanging)
                {
                    resule = Application.Current.Resources["Skin02_PZKeyCurvenormal_Brush"] as Brush;
                }
                else
                {
                    resule = Application.Current.Resources["Skin02_PZKeyCurveactive_Brush"] as Brush;
                }
                if (resule != null)
                {
                    return resule;
                }
                return Brushes.White;
            }
        }

        public Geometry KeysGeo
        {
            get
            {
                return _keysgeo;
            }
        }
        public Geometry CurveGeo
        {
            get
            {
                return _curvegeo;
            }
        }

        /// <summary>
        /// Stored in the active backend. The four brush notifications are raised on every set, even
        /// when the value does not change.
        /// </summary>
        public bool IsChanging
        {
            get
            {
                if (!IsVideo)
                {
                    return _isChanging;
                }
                return _player.IsChanging;
            }
            set
            {
                if (IsChanging != value)
                {
                    if (IsVideo)
                    {
                        _player.IsChanging = value;
                    }
                    else
                    {
                        _isChanging = value;
                    }
                    OnPropertyChanged("IsChanging");
                }
                OnPropertyChanged("StaticBrush");
                OnPropertyChanged("StartBrush");
                OnPropertyChanged("EndBrush");
                OnPropertyChanged("KeyframesBrush");
            }
        }

        /// <summary>
        /// DragViewFrame, Pan, Tilt and Fov only store values and raise no notifications. Fov
        /// starts at 120.
        /// </summary>
        string _dragViewFrame;
        public string DragViewFrame
        {
            get
            {
                return _dragViewFrame;
            }
            set
            {
                if (_dragViewFrame != value)
                {
                    _dragViewFrame = value;
                }
            }
        }

        double _pan;
        public double Pan
        {
            get
            {
                return _pan;
            }
            set
            {
                if (_pan != value)
                {
                    _pan = value;
                }

            }
        }

        double _tilt;
        public double Tilt
        {
            get
            {
                return _tilt;
            }
            set
            {
                if (_tilt != value)
                {
                    _tilt = value;
                }

            }
        }

        double _fov = 120;
        public double Fov
        {
            get
            {
                return _fov;
            }
            set
            {
                if (_fov != value)
                {
                    _fov = value;
                }
            }
        }

        #endregion

        #region Commands

        ModelCommand _playCmd;
        public System.Windows.Input.ICommand PlayCommand
        {
            get
            {
                return _playCmd;
            }
        }
        /// <summary>
        /// A play request while not playing goes to the countdown first, unless the countdown is
        /// off or the model is in view mode. Otherwise it toggles the active backend. For non-video
        /// clips, IsClickPlay tracks the toggle so BasePlayerChanged knows a click-started play is
        /// running.
        /// </summary>
        protected virtual void ExecuteTogglePlay(object parameter)
        {

            if (State != PAZStates.Playing && _isPAZCountDown && !_isViewMode)
            {
                OnPropertyChanged("CountDownStart");
                return;
            }
            if (IsVideo)
            {
                if (_player.State == PAZStates.Playing)
                {
                    _player.Pause();
                }
                else
                {
                    _player.Play();
                }
            }
            else
            {
                if (NoVideoSourcePlayerModel.Player.State == PlayerStates.Playing)
                {
                    _player.IsClickPlay = false;
                    NoVideoSourcePlayerModel.Player.Pause();
                }
                else
                {
                    _player.IsClickPlay = true;
                    // Plays from the current position with End + 1 as the end argument, which is
                    // the same call OnCountdownComplete makes.
                    NoVideoSourcePlayerModel.Player.Play(NoVideoSourcePlayerModel.Player.Position, NoVideoSourcePlayerModel.Player.End + (MTime)1.0, 1.0, false);
                }
            }
        }

        ModelCommand _stepcmd;
        public System.Windows.Input.ICommand StepCommand
        {
            get
            {
                return _stepcmd;
            }
        }
        /// <summary>
        /// Maps -1 to a previous-frame seek (2) and 1 to a next-frame seek (3), and ignores other
        /// values. A non-numeric string throws from Convert.ToInt32, and a double such as -0.6
        /// rounds to -1.
        /// </summary>
        protected virtual void ExecuteStep(object parameter)
        {
            int direct = 0;
            if (parameter is string)
                direct = Convert.ToInt32(parameter);
            else if (parameter is int || parameter is double)
                direct = Convert.ToInt32(parameter);
            if (direct == -1)
                ExecuteSeek(2);
            else if (direct == 1)
                ExecuteSeek(3);
        }

        ModelCommand _jumpcmd;
        public System.Windows.Input.ICommand JumpCommand
        {
            get
            {
                return _jumpcmd;
            }
        }
        /// <summary>
        /// Maps -1 to seek-to-start (1) and 1 to seek-to-end (4), parsing the parameter as
        /// ExecuteStep does.
        /// </summary>
        protected virtual void ExecuteJump(object parameter)
        {

            int direct = 0;
            if (parameter is string)
                direct = Convert.ToInt32(parameter);
            else if (parameter is int || parameter is double)
                direct = Convert.ToInt32(parameter);
            if (direct == -1)
                ExecuteSeek(1);
            else if (direct == 1)
                ExecuteSeek(4);
        }

        ModelCommand _seekCmd;
        public System.Windows.Input.ICommand SeekCommand
        {
            get
            {
                return _seekCmd;
            }
        }
        /// <summary>
        /// Commands 1 to 4 go to start, previous frame, next frame and end, and other values do
        /// nothing. The non-video frame steps are clamped to the range. For example, position
        /// 10.02, RangeStart 10 and frame 0.04 give max(9.98, 10) = 10.
        /// </summary>
        protected virtual void ExecuteSeek(object parameter)
        {
            int command = 0;
            if (parameter is string)
                command = Convert.ToInt32(parameter);
            else if (parameter is int || parameter is double)
                command = Convert.ToInt32(parameter);
            if (IsVideo)
            {
                switch (command)
                {
                    case 1: // ToStart
                        _player.Rewind();
                        break;
                    case 2: // ToPrev
                        _player.FrameBack();
                        break;
                    case 3: // ToNext
                        _player.FrameForward();
                        break;
                    case 4: // ToEnd
                        _player.Forward();
                        break;
                }
            }
            else
            {
                switch (command)
                {
                    case 1: // ToStart
                        NoVideoSourcePlayerModel.Player.Seek(RangeStart, false);
                        break;
                    case 2: // ToPrev
                        NoVideoSourcePlayerModel.Player.Seek(Math.Max(VisiblePosition - FrameLength, RangeStart), false);
                        break;
                    case 3: // ToNext
                        NoVideoSourcePlayerModel.Player.Seek((double)Math.Min(VisiblePosition + FrameLength, RangeEnd), false);
                        break;
                    case 4: // ToEnd
                        NoVideoSourcePlayerModel.Player.Seek(RangeEnd, false);
                        break;
                }
            }
        }

        ModelCommand _scrubbeCmd;
        public System.Windows.Input.ICommand ScrubbeCommand
        {
            get
            {
                return _scrubbeCmd;
            }
        }
        /// <summary>
        /// Accepts a string, int or double time and ignores any other type. The time is snapped to
        /// the frame grid with MTime.Aligned before seeking the active backend.
        /// </summary>
        protected virtual void ExecuteScrubbe(object parameter)
        {
            double time = 0;
            if (parameter is string)
                time = Convert.ToDouble(parameter as string);
            else if (parameter is int || parameter is double)
                time = Convert.ToDouble(parameter);
            else
                return;
            time = new MTime(time).Aligned(FrameLength);
            if (IsVideo)
            {
                _player.Seek(time);
            }
            else
            {
                NoVideoSourcePlayerModel.Player.Seek(time, false);
            }
        }
        #endregion

        #region IView
        /// <summary>
        /// Zoom slider drags bracket a zoom tick session on the player, started here and ended in
        /// OnSliderDragCompleted.
        /// </summary>
        public void OnSliderDragStarted()
        {
            _player.StartZoomTick();
        }

        public void OnSliderDragCompleted()
        {
            _player.EndZoomTick();
        }

        #endregion
    }
}
