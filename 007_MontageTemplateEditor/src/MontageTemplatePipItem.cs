/*
 * Provides an on-canvas editor for a clip's picture-in-picture rectangle. It draws a
 * semi-transparent frame thumbnail with an outline, eight resize handles and a rotation handle,
 * and turns mouse drags into new position, size and rotation values. A press picks a handle by
 * hit-testing. Each move recomputes a copy of the rectangle through MoveHandleTo and the
 * per-handle routines, then refreshes the corner points; the release repeats that computation and
 * sends the result to the canvas as keyframe actions. Drawing requests the thumbnail from the
 * sequence, and the nested loader hands it back through the Thumbnail setter, with a shared lock
 * and a reload flag coordinating the two. Input and drawing do nothing unless the clip is in scale
 * mode or has no clip info, and the canvas is not in the all-video edit mode.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Braveren.AppFramework.WPF;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;
using System.Linq;

namespace MontageTemplateEditor
{
    class MontageTemplatePipItem : MontageTemplateClipEditItemBase
    {
        /// <summary>
        /// Identifies what the pointer grabbed on press. The eight edge and corner values resize
        /// the rectangle, Rotate spins it around its center, Move drags the whole rectangle, and
        /// None means the press missed the item.
        /// </summary>
        private enum PipItemHandle
        {
            None        = 0,
            TopLeft     = 1,
            TopCenter   = 2, 
            TopRight    = 3,
            RightCenter = 4,
            BottomRight = 5,
            BottomCenter= 6,
            BottomLeft  = 7,
            LeftCenter  = 8,
            Rotate      = 9,
            Move        = 10,
        }

        /// <summary>
        /// Loader that fetches the frame shown behind the outline. Draw fills in its image
        /// parameters and source before calling Reload, and its callback writes the result into
        /// Thumbnail.
        /// </summary>
        private MontageTemplatePipItemThumbnail    _ICT;
        private ImageSource _thumbnail;
        /// <summary>
        /// When true, every Draw asks the loader for a new thumbnail. The Thumbnail setter clears
        /// it only while it triggers a redraw, so that redraw paints the image just delivered
        /// instead of requesting another.
        /// </summary>
        private bool _IsReloadThumbnail = true;
        /// <summary>
        /// Guards _thumbnail and _IsReloadThumbnail between the loader callback and Draw. C# locks
        /// are reentrant, so a Draw that the setter triggers on the same thread can still enter.
        /// </summary>
        private object _thumbnailLock = new object();
        private readonly SolidColorBrush LineColorBrush = new SolidColorBrush(Color.FromArgb(0xff, 0xef, 0x5f, 0x27));
        private const int LineWidth = 2;
        private const double PointRadius = 5;
        /// <summary>
        /// Handle chosen in OnMouseDown. It stays fixed for the whole drag, so moving the pointer
        /// off the handle does not change what is being edited.
        /// </summary>
        private PipItemHandle m_Handle;
        private const double MinRectangleSize = 2;
        private const double MinRectangleSizeRatio = 0.01;
        private const double ExtremeAddedSize = 0;

        /// <summary>
        /// Both the canvas and the loader must exist before Draw or any mouse handler runs, because
        /// those methods dereference them without checks.
        /// </summary>
        public MontageTemplatePipItem(IMontageTemplateClipEditCanvas clipEditCanvas)
        {
            m_clipEditCanvas = clipEditCanvas;
            _ICT = new MontageTemplatePipItemThumbnail(this);
        }

        public override void SetClipPipInfo(PipInfo clipPipInfo, ISequence sequence, PropertyParam propertyParam, PipRectParam pipRectParam)
        {
            base.SetClipPipInfo(clipPipInfo, sequence, propertyParam, pipRectParam);
        }

        /// <summary>
        /// Thumbnail loader bound to one pip item. It always requests high quality with the
        /// parameters last stored in IP, and it forwards each loaded bitmap to the owning item's
        /// Thumbnail setter.
        /// </summary>
        public class MontageTemplatePipItemThumbnail : DelayLoadedMrThumbnail
        {
            private MontageTemplatePipItem _pipItem;
            public ImageParameters IP;
            public MontageTemplatePipItemThumbnail(MontageTemplatePipItem pipItem)
            {
                _pipItem = pipItem;
            }

            /// <summary>
            /// Replaces whatever parameters the base loader prepared with the ones Draw stored in
            /// IP just before calling Reload.
            /// </summary>
            protected override void SetImageParametersOverride(ref ImageParameters imgParam, ref ThumbnailRequestOptions requestOptions)
            {
                imgParam = IP;
                requestOptions = ThumbnailRequestOptions.ThumbnailRequestQualityHigh;
            }

            protected override void OnThumbnailLoaded(System.Windows.Media.Imaging.BitmapSource bitmapSource)
            {
                if (_pipItem != null)
                {
                    _pipItem.Thumbnail = bitmapSource;
                }
            }
        }
        /// <summary>
        /// Write-only entry point for loaded frames. An identical reference is ignored, so repeated
        /// deliveries of the same image do not cause redraws.
        /// </summary>
        public System.Windows.Media.ImageSource Thumbnail
        {
            set
            {
                lock (_thumbnailLock)
                {
                    if (_thumbnail != value)
                    {
                        _thumbnail = value;
                        // The flag is lowered for the duration of RefreshDrawing and raised again
                        // afterwards. A Draw that runs inside that call paints the new image
                        // without queuing another load.
                        _IsReloadThumbnail = false;
                        m_clipEditCanvas.RefreshDrawing();
                        _IsReloadThumbnail = true;
                    }
                }

            }
        }

        /// <summary>
        /// Paints only when the item is valid, in scale mode or without clip info, and outside
        /// all-video mode. It may start a thumbnail load, then draws the current image and the
        /// outline with its handles.
        /// </summary>
        public override void Draw(DrawingContext dc)
        {
            if (m_isValid && null != dc && ((mClipPipInfo == null || mClipPipInfo.Mode == PipEditMode.Scale) && (m_clipEditCanvas.MontageTemplateEditModeValue != MontageTemplateEditMode.AllVideo)))
            {
                
                lock (_thumbnailLock) 
                {
                    double contentWidth = 0;
                    double contentHeight = 0;
                    // The preview content size serves twice: as the requested thumbnail size and
                    // as the size of the rectangle the image is drawn into.
                    m_clipEditCanvas.GetPreviewContentRectWidthAndHeight(ref contentWidth, ref contentHeight);
                    // A load is requested on every qualifying Draw except during the setter's own
                    // refresh. The result arrives later through Thumbnail.
                    if (_IsReloadThumbnail && mClipPipInfo != null)
                    {
                        // The sequence must expose an image source. If it does not, nothing at all
                        // is drawn this time, not even the handles.
                        var imageSource = ((IQueryInterface)mSequence).As<IImageSource>();
                        if (imageSource == null)
                            return;

                        ImageParameters ip = new ImageParameters();
                        ip.TrackIndex = mClipPipInfo.TrackIndex;
                        ip.Position = mClipPipInfo.Position;
                        // Convert.ToUInt32 rounds to the nearest integer and throws
                        // OverflowException for values below zero, so this relies on the canvas
                        // reporting a non-negative content size.
                        ip.Height = Convert.ToUInt32(contentHeight);
                        ip.Width = Convert.ToUInt32(contentWidth);
                        // The frame is fetched with track effects ignored, so the thumbnail shows
                        // the clip's plain content.
                        ip.IgnoreTrackEffect = true;

                        _ICT.IP = ip;
                        _ICT.SourceObject = imageSource;
                        _ICT.Reload();
                    }
                    // Until the first thumbnail arrives, the outline and handles are not drawn
                    // either, so the item cannot be seen until then.
                    if (_thumbnail == null) return;
                    double canvasWidth = 0;
                    double canvasHeight = 0;
                    m_clipEditCanvas.GetCanvasWidthAndHeight(ref canvasWidth, ref canvasHeight);
                    // Centers the content inside the canvas. For example, a 800x600 canvas with
                    // 640x360 content gives margins of 80 and 120.
                    double marginLeft = (canvasWidth - contentWidth) / 2;
                    double marginTop = (canvasHeight - contentHeight) / 2;
                    // The opacity is pushed and popped around the image only, so the outline and
                    // handles that follow are drawn fully opaque.
                    dc.PushOpacity(0.6);
                    dc.DrawImage(_thumbnail, new Rect(marginLeft, marginTop, contentWidth, contentHeight));
                    dc.Pop();
                    Pen linePen = new Pen(LineColorBrush, LineWidth);
                    dc.DrawLine(linePen, mLeftTopPt, mRightTopPt);
                    dc.DrawLine(linePen, mLeftTopPt, mLeftBottomPt);
                    dc.DrawLine(linePen, mLeftBottomPt, mRightBottomPt);
                    dc.DrawLine(linePen, mRightBottomPt, mRightTopPt);
                    // The outline follows the four stored corner points, which may be rotated. The
                    // extra line links the top-center handle to the rotation handle above it.
                    dc.DrawLine(linePen, mCenterTopPt, mRotationPt);

                    dc.DrawEllipse(LineColorBrush, linePen, mLeftTopPt, PointRadius, PointRadius);
                    dc.DrawEllipse(LineColorBrush, linePen, mCenterTopPt, PointRadius, PointRadius);
                    dc.DrawEllipse(LineColorBrush, linePen, mRightTopPt, PointRadius, PointRadius);
                    dc.DrawEllipse(LineColorBrush, linePen, mRightCenterPt, PointRadius, PointRadius);
                    dc.DrawEllipse(LineColorBrush, linePen, mRightBottomPt, PointRadius, PointRadius);
                    dc.DrawEllipse(LineColorBrush, linePen, mCenterBottomPt, PointRadius, PointRadius);
                    dc.DrawEllipse(LineColorBrush, linePen, mLeftBottomPt, PointRadius, PointRadius);
                    dc.DrawEllipse(LineColorBrush, linePen, mLeftCenterPt, PointRadius, PointRadius);
                    dc.DrawEllipse(LineColorBrush, linePen, mRotationPt, PointRadius, PointRadius);
                }
            }
        }

        /// <summary>
        /// Starts a drag only when the press lands on a handle or inside the rectangle. Other
        /// presses stay unhandled so other items can react to them.
        /// </summary>
        public override void OnMouseDown(Canvas parentCanvas, MouseButtonEventArgs e)
        {

            if (e.Handled || m_MouseDown || !m_isValid || (mClipPipInfo != null && mClipPipInfo.Mode != PipEditMode.Scale) || (m_clipEditCanvas.MontageTemplateEditModeValue == MontageTemplateEditMode.AllVideo))
            {
                return;
            }

            Point pt = e.GetPosition(parentCanvas);
            m_Handle = GetHandle(pt);
            if(m_Handle != PipItemHandle.None)
            {
                // The press point is kept as the origin for Move deltas. Capturing the mouse keeps
                // move and up events coming to this canvas even when the pointer leaves it.
                mMouseDownPoint = pt;
                parentCanvas.CaptureMouse();
                m_MouseDown = true;
                e.Handled = true;
            }            
        }

        /// <summary>
        /// With no drag in progress and the button up, only the cursor is updated to match the
        /// hovered handle. During a drag, the rectangle is recomputed and the handle points are
        /// refreshed live, without notifying the model.
        /// </summary>
        public override void OnMouseMove(Canvas parentCanvas, MouseEventArgs e)
        {
            if (e.Handled || (mClipPipInfo != null && mClipPipInfo.Mode != PipEditMode.Scale) || (m_clipEditCanvas.MontageTemplateEditModeValue == MontageTemplateEditMode.AllVideo) || !m_isValid)
            {
                return;
            }
            Point pt = e.GetPosition(parentCanvas);
            if (!m_MouseDown && e.LeftButton == MouseButtonState.Released)
            {
                PipItemHandle handle = GetHandle(pt);
                parentCanvas.Cursor = GetCursor(handle);
                e.Handled = true;
            }
            else if (m_MouseDown && e.LeftButton == MouseButtonState.Pressed)
            {
                // Lock state and ratios are read from the model on every move, so toggling the
                // lock mid-drag takes effect at once.
                MontageTemplateDrawingCanvas canvas = parentCanvas.Parent as MontageTemplateDrawingCanvas;
                IMontageTemplateEditorModel model = canvas.DataContext as IMontageTemplateEditorModel;
                if (model == null) return;
                bool isLocked = model.IsVideoLocked;
                double lockRatio = model.LockRatio;
                double linkLockRatio = model.LinkLockRatio;

                // Works on a fresh copy of mPipRectParam each time, so the stored rectangle is not
                // changed by preview moves. Move deltas are measured from the press point, not
                // from the previous move.
                PipRectParam pipRectParam = new PipRectParam(mPipRectParam);
                MoveHandleTo(m_Handle, pt, mPropertyParameter, pipRectParam, isLocked, lockRatio, linkLockRatio);
                if (m_Handle == PipItemHandle.Rotate)
                {
                    mPropertyParameter.Rotation = -mPropertyParameter.Rotation;
                }
                RefreshPoint(mPropertyParameter, pipRectParam);
                e.Handled = true;
            }
        }

        public override void OnMouseUp(Canvas parentCanvas, MouseButtonEventArgs e)
        {
            if (e.Handled || (mClipPipInfo != null && mClipPipInfo.Mode != PipEditMode.Scale) || (m_clipEditCanvas.MontageTemplateEditModeValue == MontageTemplateEditMode.AllVideo) || !m_isValid)
            {
                return;
            }
            // Ends the drag on button release. The final position is recomputed exactly as in
            // OnMouseMove, committed, and the capture is released.
            if (m_MouseDown && e.LeftButton != MouseButtonState.Pressed)
            {

                Point pt = e.GetPosition(parentCanvas);
                MontageTemplateDrawingCanvas canvas = parentCanvas.Parent as MontageTemplateDrawingCanvas;
                IMontageTemplateEditorModel model = canvas.DataContext as IMontageTemplateEditorModel;
                if (model == null) return;
                bool isLocked = model.IsVideoLocked;
                double lockRatio = model.LockRatio;
                double linkLockRatio = model.LinkLockRatio;
                PipRectParam pipRectParam = new PipRectParam(mPipRectParam);
                MoveHandleTo(m_Handle, pt, mPropertyParameter, pipRectParam, isLocked, lockRatio, linkLockRatio);
                if (m_Handle != PipItemHandle.Rotate)
                {
                    mPropertyParameter.Rotation = -mPropertyParameter.Rotation;
                }
                // The change is sent as keyframes only when clip info exists. Otherwise the drag
                // ends without notifying the canvas.
                if (mClipPipInfo != null)
                {
                    OperatorInterpolationAction[] actions = CreateEffectActions(mPropertyParameter);
                    m_clipEditCanvas.NotifyClipPropertyChanged(mClipPipInfo.TrackIndex, mClipPipInfo.ClipIndex, actions, true);
                }
                parentCanvas.ReleaseMouseCapture();
                m_MouseDown = false;
                e.Handled = true;
            }
            
        }

        /// <summary>
        /// Builds one SetKeyframe action per edited property. It pairs each parameter ID with the
        /// value at the same index, and every keyframe is placed at the clip's current position
        /// with a relative time type.
        /// </summary>
        private OperatorInterpolationAction[] CreateEffectActions(PropertyParam propertyParam)
        {
            // The order here must match the order of parameterValues below, because the two arrays
            // are paired by index.
            int[] parameterIds = { 1, 2, 30, 3, 4, 5 };
            double[] parameterValues =
            {
                propertyParam.PositionX,
                propertyParam.PositionY,
                propertyParam.PositionZ,
                propertyParam.SizeX,
                propertyParam.SizeY,
                propertyParam.Rotation
            };
            OperatorInterpolationAction[] actions = new OperatorInterpolationAction[parameterIds.Length];
            for (int i = 0; i < actions.Length; i++)
            {
                // Fields are written directly on each array element, one element per parameter.
                actions[i].type = OperatorInterpolationActionType.SetKeyframe;
                actions[i].ParameterID = parameterIds[i];
                ParameterPoint parameterPoint = new ParameterPoint(new TypedParameterValue<double>(ParameterType.Double, parameterValues[i]), mClipPipInfo.Position);
                parameterPoint.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
                actions[i].key = new Keyframe(parameterPoint, null, default(InterpolationTypes), default(TimeInterpolation));
            }
            return actions;
        }

        
        /// <summary>
        /// Corner drag with the bottom-right corner held fixed. The width comes from the pointer,
        /// and the height comes from the aspect ratio with Shift, from the lock ratio when locked,
        /// or otherwise from the pointer. For example, with the fixed corner at (50, 30) and the
        /// pointer at (-70, -40), the width is 120 and the free height is 70. With Shift and ratio
        /// 1.6 the height is 75 and the top edge moves to -45.
        /// </summary>
        void HandleTopLeft(Point point, PipRectParam pipRectParam, double linkLockRatio, double aspectRatio, double left, double top, bool isLocked)
        {
            // The pointer and the fixed corner are first taken through ConvertBackPoint, so width
            // and height are plain coordinate differences in that space.
            point = ConvertBackPoint(point);
            Point rightBottomPt = ConvertBackPoint(mRightBottomPt);
            double pipRectWidth = rightBottomPt.X - point.X;
            double pipRectHeight = 0;
            if (IsShiftKeyDown())
            {
                pipRectHeight = pipRectWidth / aspectRatio;
            }
            else if (isLocked)
            {
				pipRectHeight = pipRectWidth / linkLockRatio;
			}
			else
			{
				pipRectHeight = rightBottomPt.Y - point.Y;
			}
            // The dragged corner's Y is rewritten from the chosen height, so the new center
            // matches the constrained size rather than the raw pointer.
            point.Y = rightBottomPt.Y - pipRectHeight;
            point = ConvertPoint(point, mPropertyParameter, mPipRectParam);
            rightBottomPt = ConvertPoint(rightBottomPt, mPropertyParameter, mPipRectParam);            
            pipRectParam.Width = pipRectWidth;
            pipRectParam.Height = pipRectHeight;
            // The center is the midpoint of the two corners after ConvertPoint, minus the content
            // margins, which makes it relative to the content area's top-left.
            pipRectParam.CenterPoint = new Point((point.X + rightBottomPt.X) / 2 - left, (point.Y + rightBottomPt.Y) / 2 - top);
        }

        /// <summary>
        /// Top-edge drag. With Shift or lock the height is twice -point.Y and the width follows the
        /// ratio, leaving the center unchanged. Otherwise the bottom edge stays put, only the
        /// height changes, and the center moves to halfway between the two edges.
        /// </summary>
        void HandleTopCenter(Point point, PropertyParam propertyParam, PipRectParam pipRectParam, double linkLockRatio, double left, double top, double aspectRatio, bool isLocked)
        {
            point = ConvertBackPoint(point);
            if (IsShiftKeyDown())
            {
                // For example, point.Y of -40 gives a height of 80; with an aspect ratio of 1.6
                // the width becomes 128.
                double pipRectHeight = -point.Y * 2;
                double pipRectWidth = pipRectHeight * aspectRatio;
                pipRectParam.Width = pipRectWidth;
                pipRectParam.Height = pipRectHeight;
            }
            else if (isLocked)
            {
                double pipRectHeight = -point.Y * 2;
                double pipRectWidth = pipRectHeight * linkLockRatio;
                pipRectParam.Width = pipRectWidth;
                pipRectParam.Height = pipRectHeight;
            }
            else
            {
                Point centerBottomPt = ConvertBackPoint(mCenterBottomPt);
                double pipRectHeight = centerBottomPt.Y - point.Y;
                // The new center keeps the bottom-center X and sits halfway between the bottom
                // edge and the pointer's Y.
                Point newCenterPoint = new Point(centerBottomPt.X, (centerBottomPt.Y + point.Y) / 2);
                point = ConvertPoint(point, mPropertyParameter, mPipRectParam);
                centerBottomPt = ConvertPoint(centerBottomPt, mPropertyParameter, mPipRectParam);
                pipRectParam.Height = pipRectHeight;
                newCenterPoint = ConvertPoint(newCenterPoint, mPropertyParameter, mPipRectParam);
                pipRectParam.CenterPoint = new Point(newCenterPoint.X - left, newCenterPoint.Y - top);
            }
        }

        /// <summary>
        /// Corner drag with the bottom-left corner held fixed. The width grows to the right, the
        /// height is derived as in HandleTopLeft, and the top edge is placed the chosen height
        /// above the fixed corner.
        /// </summary>
        void HandleTopRight(Point point, PipRectParam pipRectParam, double aspectRatio, double linkLockRatio, double left, double top, bool isLocked)
        {
            point = ConvertBackPoint(point);
            Point leftBottomPt = ConvertBackPoint(mLeftBottomPt);
            double pipRectWidth = point.X - leftBottomPt.X;
            double pipRectHeight = 0;
            if (IsShiftKeyDown())
            {
                pipRectHeight = pipRectWidth / aspectRatio;
            }
            else if (isLocked)
            {
				pipRectHeight = pipRectWidth / linkLockRatio;
			}
			else
			{
				pipRectHeight = leftBottomPt.Y - point.Y;
			}
            point.Y = leftBottomPt.Y - pipRectHeight;
            point = ConvertPoint(point, mPropertyParameter, mPipRectParam);
            leftBottomPt = ConvertPoint(leftBottomPt, mPropertyParameter, mPipRectParam);
            pipRectParam.Width = pipRectWidth;
            pipRectParam.Height = pipRectHeight;
            pipRectParam.CenterPoint = new Point((point.X + leftBottomPt.X) / 2 - left, (point.Y + leftBottomPt.Y) / 2 - top);
        }

        /// <summary>
        /// Right-edge drag. With Shift or lock the width is twice point.X and the height follows
        /// the ratio, leaving the center unchanged. Otherwise the left edge stays put and the
        /// center moves to the midpoint between the left edge and the pointer.
        /// </summary>
        void HandleRightCenter(Point point, PipRectParam pipRectParam, double aspectRatio, double linkLockRatio, double left, double top, bool isLocked)
        {
            point = ConvertBackPoint(point);
            if (IsShiftKeyDown())
            {
                // For example, point.X of 60 gives a width of 120; with an aspect ratio of 1.5 the
                // height becomes 80.
                double pipRectWidth = point.X * 2;
                double pipRectHeight = pipRectWidth / aspectRatio;
                pipRectParam.Width = pipRectWidth;
                pipRectParam.Height = pipRectHeight;
            }
            else if (isLocked)
            {
                double pipRectWidth = point.X * 2;
                double pipRectHeight = pipRectWidth / linkLockRatio;
                pipRectParam.Width = pipRectWidth;
                pipRectParam.Height = pipRectHeight;
            }
            else
            {
                Point leftCenterPt = ConvertBackPoint(mLeftCenterPt);
                double pipRectWidth = point.X - leftCenterPt.X;
                Point newCenterPoint = new Point((leftCenterPt.X + point.X) / 2, leftCenterPt.Y);
                point = ConvertPoint(point, mPropertyParameter, mPipRectParam);
                leftCenterPt = ConvertPoint(leftCenterPt, mPropertyParameter, mPipRectParam);
                pipRectParam.Width = pipRectWidth;
                newCenterPoint = ConvertPoint(newCenterPoint, mPropertyParameter, mPipRectParam);
                pipRectParam.CenterPoint = new Point(newCenterPoint.X - left, newCenterPoint.Y - top);
            }
        }

        /// <summary>
        /// Corner drag with the top-left corner held fixed. The bottom edge is placed the chosen
        /// height below that corner, so the constrained height wins over the pointer's Y.
        /// </summary>
        void HandleBottomRight(Point point, PipRectParam pipRectParam, double left, double top, double aspectRatio, double linkLockRatio, bool isLocked)
        {
            point = ConvertBackPoint(point);
            Point leftTopPt = ConvertBackPoint(mLeftTopPt);
            double pipRectWidth = point.X - leftTopPt.X;
            double pipRectHeight = 0;
            if (IsShiftKeyDown())
            {
                pipRectHeight = pipRectWidth / aspectRatio;
            }
            else if (isLocked)
            {
				pipRectHeight = pipRectWidth / linkLockRatio;
			}
			else
			{
				pipRectHeight = point.Y - leftTopPt.Y;
			}
            point.Y = leftTopPt.Y + pipRectHeight;
            point = ConvertPoint(point, mPropertyParameter, mPipRectParam);
            leftTopPt = ConvertPoint(leftTopPt, mPropertyParameter, mPipRectParam);
            pipRectParam.Width = pipRectWidth;
            pipRectParam.Height = pipRectHeight;
            pipRectParam.CenterPoint = new Point((point.X + leftTopPt.X) / 2 - left, (point.Y + leftTopPt.Y) / 2 - top);
        }

        /// <summary>
        /// Bottom-edge drag, mirroring HandleTopCenter. Here point.Y itself, not its negation, is
        /// doubled for the symmetric Shift and lock cases, and the top edge stays put otherwise.
        /// </summary>
        void HandleBottomCenter(Point point, PipRectParam pipRectParam, double aspectRatio, double linkLockRatio, double left, double top, bool isLocked)
        {
            point = ConvertBackPoint(point);
            if (IsShiftKeyDown())
            {
                double pipRectHeight = point.Y * 2;
                double pipRectWidth = pipRectHeight * aspectRatio;
                pipRectParam.Width = pipRectWidth;
                pipRectParam.Height = pipRectHeight;
            }
            else if (isLocked)
            {
                double pipRectHeight = point.Y * 2;
                double pipRectWidth = pipRectHeight * linkLockRatio;
                pipRectParam.Width = pipRectWidth;
                pipRectParam.Height = pipRectHeight;
            }
            else
            {
                Point centerTopPt = ConvertBackPoint(mCenterTopPt);
                double pipRectHeight = point.Y - centerTopPt.Y;
                Point newCenterPoint = new Point(centerTopPt.X, (centerTopPt.Y + point.Y) / 2);
                point = ConvertPoint(point, mPropertyParameter, mPipRectParam);
                centerTopPt = ConvertPoint(centerTopPt, mPropertyParameter, mPipRectParam);
                pipRectParam.Height = pipRectHeight;
                newCenterPoint = ConvertPoint(newCenterPoint, mPropertyParameter, mPipRectParam);
                pipRectParam.CenterPoint = new Point(newCenterPoint.X - left, newCenterPoint.Y - top);
            }
        }

        /// <summary>
        /// Corner drag with the top-right corner held fixed. The width grows to the left, and the
        /// bottom edge is placed the chosen height below the fixed corner.
        /// </summary>
        void HandleBottomLeft(Point point, PipRectParam pipRectParam, double aspectRatio, double linkLockRatio, double left, double top, bool isLocked)
        {
            point = ConvertBackPoint(point);
            Point rightTopPt = ConvertBackPoint(mRightTopPt);
            double pipRectWidth = rightTopPt.X - point.X;
            double pipRectHeight = 0;
            if (IsShiftKeyDown())
            {
                pipRectHeight = pipRectWidth / aspectRatio;
            }
            else if (isLocked)
            {
				pipRectHeight = pipRectWidth / linkLockRatio;
			}
			else
			{
				pipRectHeight = point.Y - rightTopPt.Y;
			}
            point.Y = rightTopPt.Y + pipRectHeight;
            point = ConvertPoint(point, mPropertyParameter, mPipRectParam);
            rightTopPt = ConvertPoint(rightTopPt, mPropertyParameter, mPipRectParam);
            pipRectParam.Width = pipRectWidth;
            pipRectParam.Height = pipRectHeight;
            pipRectParam.CenterPoint = new Point((point.X + rightTopPt.X) / 2 - left, (point.Y + rightTopPt.Y) / 2 - top);
        }

        /// <summary>
        /// Left-edge drag, mirroring HandleRightCenter. The width is twice -point.X in the
        /// symmetric cases, and otherwise the right edge stays put.
        /// </summary>
        void HandleLeftCenter(Point point, PipRectParam pipRectParam, double aspectRatio, double linkLockRatio, double left, double top, bool isLocked)
        {
            point = ConvertBackPoint(point);
            if (IsShiftKeyDown())
            {
                double pipRectWidth = -point.X * 2;
                double pipRectHeight = pipRectWidth / aspectRatio;
                pipRectParam.Width = pipRectWidth;
                pipRectParam.Height = pipRectHeight;
            }
            else if (isLocked)
            {
                double pipRectWidth = -point.X * 2;
                double pipRectHeight = pipRectWidth / linkLockRatio;
                pipRectParam.Width = pipRectWidth;
                pipRectParam.Height = pipRectHeight;
            }
            else
            {
                Point rightCenterPt = ConvertBackPoint(mRightCenterPt);
                double pipRectWidth = rightCenterPt.X - point.X;
                Point newCenterPoint = new Point((rightCenterPt.X + point.X) / 2, rightCenterPt.Y);
                point = ConvertPoint(point, mPropertyParameter, mPipRectParam);
                rightCenterPt = ConvertPoint(rightCenterPt, mPropertyParameter, mPipRectParam);
                pipRectParam.Width = pipRectWidth;
                newCenterPoint = ConvertPoint(newCenterPoint, mPropertyParameter, mPipRectParam);
                pipRectParam.CenterPoint = new Point(newCenterPoint.X - left, newCenterPoint.Y - top);
            }
        }

        /// <summary>
        /// Turns the pointer's direction from the rectangle center into a rotation. It takes the
        /// pointer angle against straight up, then keeps only the shortest change from the current
        /// rotation, so rotation carries on past ±180 instead of jumping.
        /// </summary>
        void HandleRotate(Point point, PropertyParam propertyParam, PipRectParam pipRectParam, Point centerPoint)
        {
            Vector rotationVector = point - centerPoint;
            // For example, a current rotation of 170 and a raw angle of -175 give -345, which
            // normalizes to 15. The rotation then becomes 185 rather than -175.
            double angle = Vector.AngleBetween(rotationVector, new Vector(0, -1)) - propertyParam.Rotation;
            while (angle > 180)
                angle -= 360;
            while (angle < -180)
                angle += 360;
            double rotation = propertyParam.Rotation + angle;
            // Rotation can build up over several turns but is folded back into the range -720 to
            // 720.
            while (rotation < -720)
                rotation += 1440;
            while (rotation > 720)
                rotation -= 1440;
            // The value is stored negated, and the position is recalculated here, because
            // MoveHandleTo returns right after this call without its own recalculation.
            propertyParam.Rotation = -rotation;
            CalPropertyParameterPsoition(propertyParam, pipRectParam);
        }

        /// <summary>
        /// Shifts the center by the total pointer travel since the press. This is correct only
        /// because each call starts from a fresh copy of the rectangle.
        /// </summary>
        void HandleMove(Point point, PipRectParam pipRectParam)
        {
            pipRectParam.CenterPoint.X += point.X - mMouseDownPoint.X;
            pipRectParam.CenterPoint.Y += point.Y - mMouseDownPoint.Y;
        }
      
        
        #region Helpers
        /// <summary>
        /// Dispatches a drag to the handler for the grabbed handle with the current ratios and
        /// content margins. For every handle except Rotate, it then recomputes the position and the
        /// size percentages from the new rectangle.
        /// </summary>
        void MoveHandleTo(PipItemHandle handle, Point point, PropertyParam propertyParam, PipRectParam pipRectParam, bool isLocked, double lockRatio, double linkLockRatio)
        {
            if (handle == PipItemHandle.None)
                return;
            double canvasWidth = 0;
            double canvasHeight = 0;
            m_clipEditCanvas.GetCanvasWidthAndHeight(ref canvasWidth, ref canvasHeight);
            // Shift plus Ctrl forces a square, ratio 1. Otherwise the handlers' Shift branch uses
            // the model's lock ratio, and Shift takes precedence over the locked state inside each
            // handler.
            double aspectRatio = IsShiftCtrlKeyDown() ? 1 : lockRatio;
            double contentWidth = 0;
            double contentHeight = 0;
            m_clipEditCanvas.GetPreviewContentRectWidthAndHeight(ref contentWidth, ref contentHeight);
            double marginLeft = (canvasWidth - contentWidth) / 2;
            double marginTop = (canvasHeight - contentHeight) / 2;
            // The rotation pivot is the midpoint of the current top-left and bottom-right corners,
            // which stays the true center even when the rectangle is rotated.
            Point centerPoint = new Point((mLeftTopPt.X + mRightBottomPt.X) / 2, (mLeftTopPt.Y + mRightBottomPt.Y) / 2);
            switch (handle)
            {
                case PipItemHandle.TopLeft:
                    HandleTopLeft(point, pipRectParam, linkLockRatio, aspectRatio, marginLeft, marginTop, isLocked);
                    break;
                case PipItemHandle.TopCenter:
                    HandleTopCenter(point, propertyParam, pipRectParam, linkLockRatio, marginLeft, marginTop, aspectRatio, isLocked);
                    break;
                case PipItemHandle.TopRight:
                    HandleTopRight(point, pipRectParam, aspectRatio, linkLockRatio, marginLeft, marginTop, isLocked);
                    break;
                case PipItemHandle.RightCenter:
                    HandleRightCenter(point, pipRectParam, aspectRatio, linkLockRatio, marginLeft, marginTop, isLocked);
                    break;
                case PipItemHandle.BottomRight:
                    HandleBottomRight(point, pipRectParam, marginLeft, marginTop, aspectRatio, linkLockRatio, isLocked);
                    break;
                case PipItemHandle.BottomCenter:
                    HandleBottomCenter(point, pipRectParam, aspectRatio, linkLockRatio, marginLeft, marginTop, isLocked);
                    break;
                case PipItemHandle.BottomLeft:
                    HandleBottomLeft(point, pipRectParam, aspectRatio, linkLockRatio, marginLeft, marginTop, isLocked);
                    break;
                case PipItemHandle.LeftCenter:
                    HandleLeftCenter(point, pipRectParam, aspectRatio, linkLockRatio, marginLeft, marginTop, isLocked);
                    break;
                case PipItemHandle.Rotate:
                    HandleRotate(point, propertyParam, pipRectParam, centerPoint);

                    return;
                case PipItemHandle.Move:
                    HandleMove(point, pipRectParam);
                    break;
            }
            // When the position cannot be calculated, the size percentages are left as they were.
            if(!CalPropertyParameterPsoition(propertyParam, pipRectParam))
            {
                return;
            }
            // Size is expressed as a percentage of the part left after cropping. For example, an
            // original width of 1000 with left and right crops of 10 each leaves 800, so a width
            // of 400 becomes SizeX 50. Crops that add up to 100 make the divisor zero, and the
            // double division then gives infinity.
            double invisibleWidth = pipRectParam.OrigionWidth - pipRectParam.OrigionWidth * (propertyParam.CorpLeft + propertyParam.CorpRight) / 100;
            double invisibleHeight = pipRectParam.OrigionHeight - pipRectParam.OrigionHeight * (propertyParam.CorpTop + propertyParam.CorpBottom) / 100;
            propertyParam.SizeX = pipRectParam.Width / invisibleWidth * 100;
            propertyParam.SizeY = pipRectParam.Height / invisibleHeight * 100;
        }

        /// <summary>
        /// Hit box for a handle: a square of side 2 × PointRadius, here 10, centered on the handle
        /// point.
        /// </summary>
        private System.Windows.Rect GetHandleRectangle(Point handlePoint)
        {
            return new Rect(handlePoint.X - PointRadius, handlePoint.Y - PointRadius, PointRadius * 2, PointRadius * 2);
        }

        /// <summary>
        /// The handles are tested in a fixed order and the first hit wins, so where boxes overlap
        /// on a very small rectangle the earlier handle is chosen. Only when no handle box contains
        /// the point is the rotated rectangle's interior tested for Move.
        /// </summary>
        PipItemHandle GetHandle(Point point)
        {
            if(GetHandleRectangle(mLeftTopPt).Contains(point))
            {
                return PipItemHandle.TopLeft;
            }
            else if (GetHandleRectangle(mCenterTopPt).Contains(point))
            {
                return PipItemHandle.TopCenter;
            }
            else if (GetHandleRectangle(mRightTopPt).Contains(point))
            {
                return PipItemHandle.TopRight;
            }
            else if (GetHandleRectangle(mRightCenterPt).Contains(point))
            {
                return PipItemHandle.RightCenter;
            }
            else if (GetHandleRectangle(mRightBottomPt).Contains(point))
            {
                return PipItemHandle.BottomRight;
            }
            else if (GetHandleRectangle(mCenterBottomPt).Contains(point))
            {
                return PipItemHandle.BottomCenter;
            }
            else if (GetHandleRectangle(mLeftBottomPt).Contains(point))
            {
                return PipItemHandle.BottomLeft;
            }
            else if (GetHandleRectangle(mLeftCenterPt).Contains(point))
            {
                return PipItemHandle.LeftCenter;
            }
            else if (GetHandleRectangle(mRotationPt).Contains(point))
            {
                return PipItemHandle.Rotate;
            }
            else
            {
                // The corners are listed in order around the outline, so the polygon test follows
                // the rotated shape rather than an axis-aligned box.
                List<Point> righAngleOfRect = new List<Point>()
                {
                    mLeftTopPt,
                    mRightTopPt,
                    mRightBottomPt,
                    mLeftBottomPt
                };
                if(GraphicsHelper.Containsfunc(righAngleOfRect, point))
                    return PipItemHandle.Move;
                
            }
            return PipItemHandle.None;
        }

        /// <summary>
        /// Opposite handles share a base angle of 0, 45, 90 or 135 degrees. The current rotation is
        /// subtracted so the resize arrow lines up with the rotated edge or corner, while rotate
        /// and move use fixed cursors.
        /// </summary>
        Cursor GetCursor(PipItemHandle handle)
        {
            double fixAngle = 0;
            switch (handle)
            {
                case PipItemHandle.TopLeft:
                    fixAngle = 45;
                    break;
                case PipItemHandle.TopCenter:
                    fixAngle = 90;
                    break;
                case PipItemHandle.TopRight:
                    fixAngle = 135;
                    break;
                case PipItemHandle.RightCenter:
                    fixAngle = 0;
                    break;
                case PipItemHandle.BottomRight:
                    fixAngle = 45;
                    break;
                case PipItemHandle.BottomCenter:
                    fixAngle = 90;
                    break;
                case PipItemHandle.BottomLeft:
                    fixAngle = 135;
                    break;
                case PipItemHandle.LeftCenter:
                    fixAngle = 0;
                    break;
                case PipItemHandle.Rotate:
                    // The rotate cursor comes from an application resource. FindResource throws if
                    // the key is missing, and a resource of another type makes this expression
                    // throw NullReferenceException.
                    return (Application.Current.FindResource("TitlePlayerRotateCursor") as CursorHelper).Cursor;
                case PipItemHandle.Move:
                    return Cursors.SizeAll;
                default:
                    return Cursors.Arrow;
            }
            return SequenceHelper.GetResizeCursor( (fixAngle - mPropertyParameter.Rotation));
        }

        /// <summary>
        /// Either Shift key counts, and the key state is read directly at call time rather than
        /// from the mouse event.
        /// </summary>
        bool IsShiftKeyDown()
        {
            return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
        }

        /// <summary>
        /// True only when a Shift key and a Ctrl key are held together. MoveHandleTo uses this to
        /// choose a 1:1 aspect ratio.
        /// </summary>
        bool IsShiftCtrlKeyDown()
        {
            return (Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift)) && (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl));
        }
        #endregion
        
    }


}
