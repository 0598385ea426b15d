/*
 * Shows a WPF pan-and-zoom preview in which an image and four PAZ frame overlays follow a
 * PAZPreviewModel taken from the DataContext. On load the overlays get brushes and cursors from
 * application resources, the player is seeked, and the control subscribes to the model's
 * PropertyChanged. Model notifications, keyed by name strings, drive most later updates: overlay
 * parameters from the player at range start, visible position and range end, inner grab
 * rectangles, and the image transform. Size changes fit the canvas to 4:3 or 16:9 and redo these
 * steps, and unloading removes the subscription.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

using Braveren.AppFramework.WPF;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;


using Point = System.Windows.Point;
using Braveren.RenroTia.EditorComponents.ClipEditorComponents;

namespace Braveren.RenroTia.EditorComponents.MovieEditorComponents
{
	/// <summary>
	/// Interaction logic for PAZPreviewControl.xaml
	/// </summary>
    public partial class PAZPreviewControl : UserControl, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            // The event is raised only when at least one handler is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Constructor

		public PAZPreviewControl()
		{
            InitializeComponent();
        }


        #endregion


        #region 'userControl' events


  		//-------------------------------------------
		//- 'userControl' events
		//-------------------------------------------


        private void userControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The as cast leaves a brush null when its resource is not a Brush.
            this.firstFrame.ActiveBrush = Application.Current.Resources["Skin02_PZFrameColor2active_Brush"] as Brush;
            this.lastFrame.ActiveBrush = Application.Current.Resources["Skin02_PZFrameColor3active_Brush"] as Brush;
            this.staticFrame.ActiveBrush = Application.Current.Resources["Skin02_PZFrameColor1active_Brush"] as Brush;
            this.curFrame.ActiveBrush = Application.Current.Resources["Skin02_PZKeyCurveactive_Brush"] as Brush;

            // The static and current frames share the white drag cursor, while the first and last
            // frames each get their own.
            this.firstFrame.DragMoveCursor = (Application.Current.FindResource("Skin02_PAZGreen_Cursor") as CursorHelper).Cursor;
            this.lastFrame.DragMoveCursor = (Application.Current.FindResource("Skin02_PAZRed_Cursor") as CursorHelper).Cursor;
            this.staticFrame.DragMoveCursor = (Application.Current.FindResource("Skin02_PAZWhite_Cursor") as CursorHelper).Cursor;
            this.curFrame.DragMoveCursor = (Application.Current.FindResource("Skin02_PAZWhite_Cursor") as CursorHelper).Cursor;

            // When the DataContext is not a PAZPreviewModel, no seek, sizing or subscription
            // happens.
            if (this.DataContext is PAZPreviewModel model)
            {
                // Both branches seek to the player's own visible position, video directly on the
                // player and other content through the model.
                if (model.IsVideo)
                {
                    model.Player.Seek(model.Player.VisiblePosition);
                }
                else
                {
                    model.SeekPlayer(model.Player.VisiblePosition);
                }

                // The content size reaches the model before the subscription and the first frame
                // refresh.
                model.ContentSize = new Size(this.content.ActualWidth, this.content.ActualHeight);
                model.PropertyChanged += OnModelPropertyChanged;

                this.RefreshFrames();
            }
        }

        private void userControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.DataContext is PAZPreviewModel model)
            {
                // Undoes the subscription made in Loaded.
                model.PropertyChanged -= OnModelPropertyChanged;
            }
        }

        private void OnModelPropertyChanged(
            object sender,
            PropertyChangedEventArgs e)
        {
            var model = this.DataContext as PAZPreviewModel;
            // Some names below, such as "SelectFirstFrame" or "IsOnTheFly", are notification keys
            // rather than model properties.
            if (e.PropertyName == nameof(model.Property))
            {
                if (!model.IsViewMode)
                {
                    RefreshFrames();
                }

                this.CalcImageFrame();
            }
            else if (e.PropertyName == nameof(model.VisiblePosition))
            {
                // The current and static frames both take the player's parameters at the visible
                // position, and the static frame's inner grab rectangle is simply its screen
                // rectangle.
                curFrame.PAZ = model.Player.GetParameter(model.VisiblePosition);
                staticFrame.PAZ = model.Player.GetParameter(model.VisiblePosition);
                staticFrame.InnerGrabRect = staticFrame.ScreenRect;
                // Grab rectangles are worked out from all three moving frames only while not
                // playing; during playback the current frame just uses its screen rectangle.
                if (model.State != PAZStates.Playing)
                {
                    CalculateInnerGrabRects();
                }
                else
                {
                    curFrame.InnerGrabRect = curFrame.ScreenRect;
                }
                // When the position sits on the range start, the last frame drops to Z index 0;
                // otherwise it is raised to 1.
                Panel.SetZIndex(this.lastFrame, (model.VisiblePosition == model.RangeStart) ? 0 : 1);
                this.CalcImageFrame();
            }
            else if (e.PropertyName == "AddChange_NoVideo")
            {
                this.CalcImageFrame();
            }
            else if (e.PropertyName == "SelectFirstFrame")
            {
                this.firstFrame.IsSelected = true;
                this.lastFrame.IsSelected = false;
            }
            else if (e.PropertyName == "SelectLastFrame")
            {
                this.firstFrame.IsSelected = false;
                this.lastFrame.IsSelected = true;
            }
            else if (e.PropertyName == "IsOnTheFly")
            {
                firstFrame.IsOnTheFly = true;
                lastFrame.IsOnTheFly = true;
                curFrame.IsOnTheFly = true;
                staticFrame.IsOnTheFly = true;
            }
            else if (e.PropertyName == "IsNotOnTheFly")
            {
                firstFrame.IsOnTheFly = false;
                lastFrame.IsOnTheFly = false;
                curFrame.IsOnTheFly = false;
                staticFrame.IsOnTheFly = false;
            }
            else if (e.PropertyName == "CountDownStart")
            {
                // Starts the countdown control in its normal view.
                Countdown.CountdownStart(CountdownControl.CountdownView.Normal);
            }
            else if (e.PropertyName == "IsStayInTheArea")
            {
                // The model's IsStayIn value is copied to all four frames.
                staticFrame.IsStayIn = model.IsStayIn;
                firstFrame.IsStayIn = model.IsStayIn;
                lastFrame.IsStayIn = model.IsStayIn;
                curFrame.IsStayIn = model.IsStayIn;
            }
            else if (e.PropertyName == "RefreshFrames")
            {
                if (!model.IsViewMode)
                {
                    RefreshFrames();
                }
                this.CalcImageFrame();
            }
        }

        private void RefreshFrames()
        {
            var model = this.DataContext as PAZPreviewModel;

            // View mode leaves the frames untouched.
            if (model.IsViewMode)
            {
                return;
            }

            // Each frame's parameters must be set before CalculateInnerGrabRects runs, since the
            // rectangles come from these frames.
            firstFrame.PAZ = model.Player.GetParameter(model.RangeStart);
            curFrame.PAZ = model.Player.GetParameter(model.VisiblePosition);
            lastFrame.PAZ = model.Player.GetParameter(model.RangeEnd);
            CalculateInnerGrabRects();
            staticFrame.PAZ = model.Player.GetParameter(model.VisiblePosition);
            staticFrame.InnerGrabRect = staticFrame.ScreenRect;
            // Keyframes are refreshed for whatever property the model currently edits.
            model.UpdateKeyframes(model.Property);
        }

        private void CalculateInnerGrabRects()
        {
            var model = this.DataContext as PAZPreviewModel;
            if (model == null)
                return;


            // The frame lying at the visible position is passed first: first frame at the start,
            // last frame at the end, otherwise the current frame. If start and end are equal, the
            // start branch wins.
            if (model.VisiblePosition == model.RangeStart)
            {
                InnerGrabCalculator.CalculateInnerGrabRects(this.firstFrame, this.lastFrame, this.curFrame);
            }
            else if (model.VisiblePosition == model.RangeEnd)
            {
                InnerGrabCalculator.CalculateInnerGrabRects(this.lastFrame, this.firstFrame, this.curFrame);
            }
            else
            {
                InnerGrabCalculator.CalculateInnerGrabRects(this.curFrame, this.lastFrame, this.firstFrame);
            }
        }

        private void userControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var model = this.DataContext as PAZPreviewModel;

            if (model == null)
            {
                return;
            }

            // For example, with content 800x500 and a non-standard format (16:9), ratioX is 50 and
            // ratioY about 55.6, so the canvas becomes 800x450; a standard 640x480 base gives 1.25
            // and about 1.04, so about 667x500.
            var standard = VideoFormatPresets.IsStandard(model.VideoFormat);
            double aspectWidth = standard ? 640 : 16;
            double aspectHeight = standard ? 480 : 9;

            double ratioX = content.ActualWidth / aspectWidth;
            double ratioY = content.ActualHeight / aspectHeight;

            double ratio = Math.Min(ratioX, ratioY);

            // Adjust remaining aspect ratios
            TheCanvas.Width = aspectWidth * ratio;
            TheCanvas.Height = aspectHeight * ratio;

            // The image transform is recomputed before the frames, and both use the new canvas
            // size.
            this.CalcImageFrame();

            this.RefreshFrames();
        }

        /// <summary>
        /// Maps a zoom value to a scale factor: 0 gives 1, 50 gives 100/54.5, about 1.83, and -50
        /// gives 100/155, about 0.65. Positive values enlarge and negative values shrink.
        /// </summary>
        private double GetZoomSize(double inZoom)
        {
            if (inZoom >= 0)
            {
                return (100 / (100 - inZoom * 0.91));
            }
            return (100 / ((-inZoom) * 1.1 + 100));
        }

        private void CalcImageFrame()
        {
            var model = this.DataContext as PAZPreviewModel;

            // Skips work before there is a model or before the control has been laid out.
            if (model == null || this.ActualWidth == 0 || this.ActualHeight == 0)
                return;

            var TheWidth = this.TheCanvas.Width;
            var TheHeight = this.TheCanvas.Height;
            var param = model.Player.GetParameter(model.VisiblePosition);

            // For video, or outside view mode, the image is shown without pan, rotation or the
            // stored zoom.
            if (model.IsVideo || !model.IsViewMode)
            {
                param.PositionX = 0;
                param.PositionY = 0;
                param.Zoom = 1;
                param.Rotation = 0;
            }

            var mDestX = param.PositionX;
            var mDestY = -param.PositionY;  // Negate because of UI
            var zoom = GetZoomSize(param.Zoom);
            var mDestRot = param.Rotation;

            // Position is a percentage of the canvas scaled by zoom: PositionX 10 on an 800-wide
            // canvas at zoom 1 gives a shift of -80, so the image is translated +80.
            var TheShift = new Point(
                            ((-mDestX) / 100.0 * TheWidth) * zoom,
                            ((-mDestY) / 100.0 * TheHeight) * zoom);
            // The shift is rotated by the same angle as the image, converted from degrees to
            // radians.
            TheShift = SequenceHelper.RotationPoint(TheShift, (mDestRot / 180.0 * Math.PI));

            TheImage.Width = TheWidth;
            TheImage.Height = TheHeight;

            TransformGroup myTransformGroup = new TransformGroup();

            // A TransformGroup applies its children in order: scale, then translate, then rotate
            // about the origin.
            myTransformGroup.Children.Add(new ScaleTransform(zoom, zoom));
            myTransformGroup.Children.Add(new TranslateTransform(-TheShift.X, -TheShift.Y));
            myTransformGroup.Children.Add(new RotateTransform(mDestRot));
            TheImage.RenderTransform = myTransformGroup;

        }

        private void content_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var model = this.DataContext as PAZPreviewModel;
            if (model != null)
            {
                // The model gets every new content size, even in view mode.
                model.ContentSize = e.NewSize;
            }

            // Frames and the image transform are refreshed only outside view mode.
            if (model != null && model.IsViewMode == false)
            {
                this.RefreshFrames();
                this.CalcImageFrame();
            }
        }


		#endregion

	}
}
