/*
 * Draws and edits the crop frame of one picture-in-picture clip on a preview canvas while the clip
 * is in crop mode. Draw paints a faded frame of the clip, then a dashed outline with eight round
 * handles. OnMouseDown hit-tests those handles, records the chosen handle and the press point, and
 * captures the mouse. OnMouseMove updates the shared property parameters live, and OnMouseUp
 * applies the final pointer position and sends seven keyframes to the canvas: position X, Y and Z
 * and the four crop edges. All geometry goes through MoveHandleTo, which converts between preview
 * and clip coordinates and derives crop percentages in GetCropHV.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using Braveren.AppFramework;
using Braveren.RenroTia.Api;
using Braveren.RenroTia.EditorComponents;
using Braveren.RenroTia.EditorComponents.MovieEditorComponents;
using Braveren.RenroTia.EditorComponents.Util;
using Braveren.RenroTia.ElromexTools;
using Braveren.TaltaNia;

namespace MontageTemplateEditor
{
    /// <summary>
    /// Crop-mode editing item. The corner and handle points and the parameter objects it reads come
    /// from the base item. The canvas passed to the constructor supplies sizes and receives the
    /// committed keyframes.
    /// </summary>
    internal class MontageTemplateCorpItem : MontageTemplateClipEditItemBase
    {

        /// <summary>
        /// One opaque orange-red brush serves both the dashed outline pen and the fill of the
        /// handle circles, so changing it recolours both.
        /// </summary>
        private readonly SolidColorBrush LineColorBrush = new SolidColorBrush(Color.FromArgb(255, 239, 95, 39));

        private const int LineWidth = 2;

        /// <summary>
        /// Radius of each handle circle. GetHandleRectangle also uses it, so the clickable area
        /// around each handle is a square of 2 × 5 = 10 units and grows with this value.
        /// </summary>
        private const double PointRadius = 5;

        /// <summary>
        /// The canvas is kept for size queries while drawing and dragging, and for
        /// NotifyClipPropertyChanged when a drag ends.
        /// </summary>
        public MontageTemplateCorpItem(IMontageTemplateClipEditCanvas clipEditCanvas)
        {
            m_clipEditCanvas = clipEditCanvas;
        }

        public override void SetClipPipInfo(PipInfo clipPipInfo, Braveren.TaltaNia.ISequence sequence,
            Braveren.RenroTia.Api.PropertyParam propertyParam, Braveren.RenroTia.Api.PipRectParam pipRectParam)
        {
            base.SetClipPipInfo(clipPipInfo, sequence, propertyParam, pipRectParam);
        }

        /// <summary>
        /// Nothing is drawn unless the item is valid, a drawing context exists, the clip (when
        /// known) is in crop mode, and the canvas is in some edit mode. The same crop-mode and
        /// edit-mode gate guards all three mouse handlers.
        /// </summary>
        public override void Draw(DrawingContext dc)
        {
            if (!m_isValid
                || dc == null
                || (mClipPipInfo != null && mClipPipInfo.Mode != PipEditMode.Corp)
                || m_clipEditCanvas.MontageTemplateEditModeValue == MontageTemplateEditMode.None)
            {
                return;
            }

            // The clip's frame is fetched from the sequence as an image source. Without one the
            // method returns, so neither the faded frame nor the outline is drawn.
            Braveren.TaltaNia.IImageSource image = mSequence.As<Braveren.TaltaNia.IImageSource>();
            if (image == null)
            {
                return;
            }

            // The frame is requested at the clip's track and position, sized to the preview
            // content area, with track effects ignored.
            Braveren.TaltaNia.ImageParameters imageParam = new Braveren.TaltaNia.ImageParameters();
            imageParam.TrackIndex = mClipPipInfo.TrackIndex;
            imageParam.Position = mClipPipInfo.Position;

            double theImageHeight = 0;
            double theImageWicth = 0;
            m_clipEditCanvas.GetPreviewContentRectWidthAndHeight(ref theImageHeight, ref theImageWicth);
            // Convert.ToUInt32 rounds to the nearest whole pixel, so 639.6 becomes 640.
            imageParam.Height = Convert.ToUInt32(theImageHeight);
            imageParam.Width = Convert.ToUInt32(theImageWicth);
            imageParam.IgnoreTrackEffect = true;

            DelayLoadedMrThumbnail loadedMrThumbnaill = new DelayLoadedMrThumbnail();
            Braveren.AppFramework.ICacheRequest request = image.GetImage(loadedMrThumbnaill, imageParam,
                Braveren.TaltaNia.ThumbnailRequestOptions.None, null);

            System.Windows.Media.ImageSource bitmapSource = null;
            // Only a request that has already completed supplies a bitmap. Any other state leaves
            // bitmapSource null, which skips the frame while the outline is still drawn.
            if (request.State == CacheRequestState.Completed)
            {
                bitmapSource = loadedMrThumbnaill.BitmapSource;
            }
            if (bitmapSource != null)
            {
                double theCanvasHeight = 0;
                double theCanvasWicth = 0;
                m_clipEditCanvas.GetCanvasWidthAndHeight(ref theCanvasHeight, ref theCanvasWicth);
                // Centres the preview content in the canvas: a canvas extent of 800 with content
                // of 640 gives an offset of (800 − 640) / 2 = 80 on that axis.
                double offsetX = (theCanvasHeight - theImageHeight) / 2;
                double offsetY = (theCanvasWicth - theImageWicth) / 2;

                // PushOpacity and Pop bracket only the image, so the frame is drawn at 60 %
                // opacity while the outline drawn after it stays solid.
                dc.PushOpacity(0.6);
                dc.DrawImage(bitmapSource,new System.Windows.Rect(offsetX, offsetY, theImageHeight, theImageWicth));
                dc.Pop();
            }

            // A fresh dashed pen of width 2 is built on each draw. It draws the four edges and
            // rings each handle.
            Pen pen = new Pen(LineColorBrush, LineWidth);
            pen.DashStyle = DashStyles.Dash;

            // The edges join the stored corner points directly, so the outline follows the corners
            // wherever they lie.
            dc.DrawLine(pen, mLeftTopPt, mRightTopPt);
            dc.DrawLine(pen, mLeftTopPt, mLeftBottomPt);
            dc.DrawLine(pen, mLeftBottomPt, mRightBottomPt);
            dc.DrawLine(pen, mRightBottomPt, mRightTopPt);

            // Eight handles are drawn, the four corners and four edge midpoints, in the same order
            // GetHandle tests them.
            dc.DrawEllipse(LineColorBrush, pen, mLeftTopPt, PointRadius, PointRadius);
            dc.DrawEllipse(LineColorBrush, pen, mCenterTopPt, PointRadius, PointRadius);
            dc.DrawEllipse(LineColorBrush, pen, mRightTopPt, PointRadius, PointRadius);
            dc.DrawEllipse(LineColorBrush, pen, mRightCenterPt, PointRadius, PointRadius);
            dc.DrawEllipse(LineColorBrush, pen, mRightBottomPt, PointRadius, PointRadius);
            dc.DrawEllipse(LineColorBrush, pen, mCenterBottomPt, PointRadius, PointRadius);
            dc.DrawEllipse(LineColorBrush, pen, mLeftBottomPt, PointRadius, PointRadius);
            dc.DrawEllipse(LineColorBrush, pen, mLeftCenterPt, PointRadius, PointRadius);
        }

        /// <summary>
        /// Names what a press landed on. The eight handle values follow the drawing order, Move
        /// means inside the frame but off every handle, and None means outside it.
        /// </summary>
        private enum PipItemHandle
        {
            None = 0,
            TopLeft = 1,
            TopCenter = 2,
            TopRight = 3,
            RightCenter = 4,
            BottomRight = 5,
            BottomCenter = 6,
            BottomLeft = 7,
            LeftCenter = 8,
            Move = 9
        }

        /// <summary>
        /// Handle chosen at mouse down. It stays fixed for the rest of the drag and is read by
        /// OnMouseMove and OnMouseUp.
        /// </summary>
        PipItemHandle m_Handle;

        /// <summary>
        /// Starts a drag only when the press hits a handle or the frame's interior. A second press
        /// during a drag is ignored because m_MouseDown is still set.
        /// </summary>
        public override void OnMouseDown(Canvas parentCanvas, MouseButtonEventArgs e)
        {
            if (e.Handled || m_MouseDown || !m_isValid
                || (mClipPipInfo != null && mClipPipInfo.Mode != PipEditMode.Corp)
                || m_clipEditCanvas.MontageTemplateEditModeValue == MontageTemplateEditMode.None)
            {
                return;
            }

            // The position is taken relative to parentCanvas and compared directly against the
            // stored handle points.
            Point p = e.GetPosition(parentCanvas);
            m_Handle = GetHandle(p);
            if (m_Handle == PipItemHandle.None)
            {
                return;
            }

            // The press point is the reference for the Move case. Capturing the mouse keeps move
            // and up events coming to the canvas even when the pointer leaves it.
            mMouseDownPoint = p;
            parentCanvas.CaptureMouse();
            m_MouseDown = true;
            e.Handled = true;
        }

        /// <summary>
        /// With no drag and the button up, only the cursor is updated to show what lies under the
        /// pointer. During a drag with the left button held, the frame is recomputed. Any other
        /// combination is left unhandled.
        /// </summary>
        public override void OnMouseMove(Canvas parentCanvas, MouseEventArgs e)
        {
            if (e.Handled
                || (mClipPipInfo != null && mClipPipInfo.Mode != PipEditMode.Corp)
                || m_clipEditCanvas.MontageTemplateEditModeValue == MontageTemplateEditMode.None
                || !m_isValid)
            {
                return;
            }

            Point p = e.GetPosition(parentCanvas);

            if (!m_MouseDown && e.LeftButton == System.Windows.Input.MouseButtonState.Released)
            {
                PipItemHandle theHandle = GetHandle(p);
                Cursor cursor = GetCursor(theHandle);
                parentCanvas.Cursor = cursor;
            }
            else if (m_MouseDown && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                // Each move starts from a new PipRectParam built from mPipRectParam, so the
                // rectangle comes from the stored one and the current pointer, not from the
                // previous move event. mPropertyParameter itself is passed and updated in place.
                PipRectParam pipRectParam = new PipRectParam(mPipRectParam);
                MoveHandleTo(m_Handle, p, mPropertyParameter, pipRectParam);

                // RefreshPoint is handed the updated parameters and the temporary rectangle during
                // the drag. Nothing is sent to the canvas until OnMouseUp.
                RefreshPoint(mPropertyParameter, pipRectParam);
            }
            else
            {
                return;
            }

            e.Handled = true;
        }

        public override void OnMouseUp(Canvas parentCanvas, MouseButtonEventArgs e)
        {
            if (e.Handled
                || (mClipPipInfo != null && mClipPipInfo.Mode != PipEditMode.Corp)
                || m_clipEditCanvas.MontageTemplateEditModeValue == MontageTemplateEditMode.None
                || !m_isValid)
            {
                return;
            }

            // Only a release that ends a drag started here is handled. If the left button still
            // reads pressed, the drag continues.
            if (!m_MouseDown || e.LeftButton == MouseButtonState.Pressed)
            {
                return;
            }


            Point p = e.GetPosition(parentCanvas);

            // The final pointer position is applied once more, so the committed values match where
            // the button was released even if no move event arrived at that spot.
            PipRectParam pipRectParam = new PipRectParam(mPipRectParam);
            MoveHandleTo(m_Handle, p, mPropertyParameter, pipRectParam);

            // The seven keyframes built from the updated property parameters are sent for this
            // clip's track and clip index.
            OperatorInterpolationAction[] effectActions = CreateEffectActions(mPropertyParameter);
            m_clipEditCanvas.NotifyClipPropertyChanged(mClipPipInfo.TrackIndex, mClipPipInfo.ClipIndex, effectActions, true);

            // Clearing m_MouseDown lets OnMouseDown accept the next press; until then further
            // presses are ignored.
            parentCanvas.ReleaseMouseCapture();
            m_MouseDown = false;

            e.Handled = true;
        }

        /// <summary>
        /// Builds one keyframe action per edited parameter. Indices 0–2 hold position X, Y and Z,
        /// and 3–6 hold crop left, top, right and bottom, each taken from propertyParam.
        /// </summary>
        private OperatorInterpolationAction[] CreateEffectActions(PropertyParam propertyParam)
        {
            // The count of 7 must match the seven blocks below. Each entry is marked as a keyframe
            // action before its parameter is filled in.
            OperatorInterpolationAction[] effectActions = new OperatorInterpolationAction[7];
            for (int i = 0; i < 7; ++i)
            {
                effectActions[i].type = OperatorInterpolationActionType.Keyframe;
            }

            // Every keyframe uses mClipPipInfo.Position as its time, marked
            // PARAMETER_POINT_TIME_RELATIVE. The same pattern repeats for all seven parameters.
            effectActions[0].ParameterID = (ushort)MontageTemplateGraphicsParameterID.POSITION_X;
            ParameterPoint theParameterPoint0 = new ParameterPoint(new TypedParameterValue<double>(
                ParameterType.Double, propertyParam.PositionX), mClipPipInfo.Position);
            theParameterPoint0.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
            effectActions[0].key = new Keyframe(theParameterPoint0);


            effectActions[1].ParameterID = (ushort)MontageTemplateGraphicsParameterID.POSITION_Y;
            ParameterPoint theParameterPoint1 = new ParameterPoint(new TypedParameterValue<double>(
                ParameterType.Double, propertyParam.PositionY), mClipPipInfo.Position);
            theParameterPoint1.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
            effectActions[1].key = new Keyframe(theParameterPoint1);

            effectActions[2].ParameterID = (ushort)MontageTemplateGraphicsParameterID.POSITION_Z;
            ParameterPoint theParameterPoint2 = new ParameterPoint(new TypedParameterValue<double>(
                ParameterType.Double, propertyParam.PositionZ), mClipPipInfo.Position);
            theParameterPoint2.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
            effectActions[2].key = new Keyframe(theParameterPoint2);

            // The crop entries take the Corp values that MoveHandleTo set, which are percentages
            // derived in GetCropHV.
            effectActions[3].ParameterID = (ushort)MontageTemplateGraphicsParameterID.CROP_LEFT;
            ParameterPoint theParameterPoint3 = new ParameterPoint(new TypedParameterValue<double>(
                ParameterType.Double, propertyParam.CorpLeft), mClipPipInfo.Position);
            theParameterPoint3.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
            effectActions[3].key = new Keyframe(theParameterPoint3);

            effectActions[4].ParameterID = (ushort)MontageTemplateGraphicsParameterID.CROP_TOP;
            ParameterPoint theParameterPoint4 = new ParameterPoint(new TypedParameterValue<double>(
                ParameterType.Double, propertyParam.CorpTop), mClipPipInfo.Position);
            theParameterPoint4.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
            effectActions[4].key = new Keyframe(theParameterPoint4);

            effectActions[5].ParameterID = (ushort)MontageTemplateGraphicsParameterID.CROP_RIGHT;
            ParameterPoint theParameterPoint5 = new ParameterPoint(new TypedParameterValue<double>(
                ParameterType.Double, propertyParam.CorpRight), mClipPipInfo.Position);
            theParameterPoint5.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
            effectActions[5].key = new Keyframe(theParameterPoint5);

            effectActions[6].ParameterID = (ushort)MontageTemplateGraphicsParameterID.CROP_BOTTOM;
            ParameterPoint theParameterPoint6 = new ParameterPoint(new TypedParameterValue<double>(
                ParameterType.Double, propertyParam.CorpBottom), mClipPipInfo.Position);
            theParameterPoint6.ParameterPointTimeType = ParameterPointTimeTypes.PARAMETER_POINT_TIME_RELATIVE;
            effectActions[6].key = new Keyframe(theParameterPoint6);

            return effectActions;
        }

        /// <summary>
        /// Square hit area centred on a handle. For a handle at (100, 100) and radius 5 this is the
        /// rectangle from (95, 95) with width and height 10.
        /// </summary>
        private Rect GetHandleRectangle(Point handlePoint)
        {
            return new Rect(handlePoint.X - PointRadius, handlePoint.Y - PointRadius, 2 * PointRadius, 2 * PointRadius);
        }

        /// <summary>
        /// Tests the handles in drawing order and returns the first hit. Where hit squares overlap
        /// on a small frame the earlier handle wins, for example the top-left corner over the top
        /// midpoint. Only a point missing all eight falls through to the interior test.
        /// </summary>
        private PipItemHandle GetHandle(Point point)
        {
            if (GetHandleRectangle(mLeftTopPt).Contains(point))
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
            
            // The interior test treats the four corners, in order around the frame, as a polygon.
            // A press inside it but away from the handles starts a move; anything else returns
            // None and no drag begins.
            List<Point> thePoints = new List<Point>() {mLeftTopPt,mRightTopPt,mRightBottomPt,mLeftBottomPt };
            if (GraphicsHelper.Containsfunc(thePoints, point))
            {
                return PipItemHandle.Move;
            }
            return PipItemHandle.None;
        }

        /// <summary>
        /// Picks a resize-cursor angle for each handle. Opposite handles share an angle: 0 for the
        /// side midpoints, 90 for the top and bottom midpoints, and 45 or 135 for the diagonal
        /// corner pairs.
        /// </summary>
        private Cursor GetCursor(PipItemHandle handle)
        {
            double R = 0;
            switch (handle)
            {
                case PipItemHandle.TopLeft:
                    R = 45;
                    break;
                case PipItemHandle.TopCenter:
                    R = 90;
                    break;
                case PipItemHandle.TopRight:
                    R = 135;
                    break;
                case PipItemHandle.RightCenter:
                    R = 0;
                    break;
                case PipItemHandle.BottomRight:
                    R = 45;
                    break;
                case PipItemHandle.BottomCenter:
                    R = 90;
                    break;
                case PipItemHandle.BottomLeft:
                    R = 135;
                    break;
                case PipItemHandle.LeftCenter:
                    R = 0;
                    break;
                case PipItemHandle.Move:
                    return Cursors.SizeAll;
                default:
                    return Cursors.Arrow;
            }

            // The angle is offset by the clip rotation, so a top-left handle at rotation 30 asks
            // for a cursor at 45 − 30 = 15.
            return SequenceHelper.GetResizeCursor(R - mPropertyParameter.Rotation);
        }

        /// <summary>
        /// Turns a pointer position for the given handle into a new rectangle in pipRectParam and
        /// new crop or position values in propertyParam. Points are brought back with
        /// ConvertBackPoint, and the moved side is measured against the opposite fixed point. The
        /// results are then converted forward with ConvertPoint using the stored parameters, and
        /// the centre is shifted by the content offsets.
        /// </summary>
        private void MoveHandleTo(PipItemHandle handle, Point point, PropertyParam propertyParam, PipRectParam pipRectParam)
        {
            // None means the press missed everything, so both parameter objects are left
            // unchanged.
            if (handle == PipItemHandle.None)
            {
                return;
            }

            double theCanvasHeight = 0;
            double theCanvasWicth = 0;
            m_clipEditCanvas.GetCanvasWidthAndHeight(ref theCanvasHeight, ref theCanvasWicth);


            double previewContentHeight = 0;
            double previewContentWidth = 0;
            m_clipEditCanvas.GetPreviewContentRectWidthAndHeight(ref previewContentHeight, ref previewContentWidth);

            // Offsets of the preview content inside the canvas. They are subtracted from every new
            // centre point, storing the centre relative to the content area rather than the
            // canvas.
            double offsetLeftX = (theCanvasHeight - previewContentHeight) / 2;
            double offsetTopY = (theCanvasWicth - previewContentWidth) / 2;

            double cropH = 0;
            double cropV = 0;
            // Corner handles keep the aspect ratio of the stored rectangle. The new width is the
            // horizontal distance to the opposite corner, and the height follows from it.
            if (handle == PipItemHandle.TopLeft)
            {
                point = ConvertBackPoint(point);
                Point point2 = ConvertBackPoint(mRightBottomPt);

                double width = point2.X - point.X;
                // For example, a stored rectangle of 960 × 540 dragged to a width of 480 gives a
                // height of 540 / 960 × 480 = 270.
                double height = mPipRectParam.Height / mPipRectParam.Width * width;

                // The pointer's own Y is replaced, so only its X steers a corner drag. The top
                // edge is placed that height above the fixed bottom-right corner.
                point.Y = point2.Y - height;

                //pipRectParam将预览子窗口的点正向转到真实子窗口的点过程
                point = ConvertPoint(point, mPropertyParameter, mPipRectParam);
                point2 = ConvertPoint(point2, mPropertyParameter, mPipRectParam);

                pipRectParam.Width = width;
                pipRectParam.Height = height;

                // The new centre is the midpoint of the two converted corners, minus the content
                // offsets.
                pipRectParam.CenterPoint = new Point((point.X + point2.X) / 2 - offsetLeftX, (point.Y + point2.Y) / 2 - offsetTopY);


                // Both crop totals are recomputed, then the dragged sides take the remainder. With
                // cropH = 50 and CorpRight = 10, CorpLeft becomes 40, while the right and bottom
                // crops stay untouched.
                GetCropHV(ref cropH, ref cropV, propertyParam, pipRectParam);
                propertyParam.CorpLeft = cropH - propertyParam.CorpRight;
                propertyParam.CorpTop = cropV - propertyParam.CorpBottom;
            }
            else if (handle == PipItemHandle.TopCenter)
            {
                // Edge-midpoint handles change one dimension only. Here the height is the distance
                // from the pointer to the fixed bottom midpoint, and the width is kept.
                point = ConvertBackPoint(point);
                Point point2 = ConvertBackPoint(mCenterBottomPt);

                // The new centre lies halfway between the pointer and the bottom midpoint, on the
                // bottom midpoint's X. It is then converted forward and shifted by the offsets.
                Point pTemp = new Point(point2.X, (point2.Y + point.Y) / 2);

                //pipRectParam将预览子窗口的点正向转到真实子窗口的点过程
                pipRectParam.Height = point2.Y - point.Y;
                point = ConvertPoint(point, mPropertyParameter, mPipRectParam);
                point2 = ConvertPoint(point2, mPropertyParameter, mPipRectParam);
                pipRectParam.CenterPoint = ConvertPoint(pTemp, mPropertyParameter, mPipRectParam);
                pipRectParam.CenterPoint.X -= offsetLeftX;
                pipRectParam.CenterPoint.Y -= offsetTopY;

                // Only the top crop changes: cropV − CorpBottom puts the whole vertical change on
                // the dragged side, and the cropH result is not used.
                GetCropHV(ref cropH, ref cropV, propertyParam, pipRectParam);

                propertyParam.CorpTop = cropV - propertyParam.CorpBottom;
            }
            else if (handle == PipItemHandle.TopRight)
            {
                // Mirror of the top-left case with the bottom-left corner fixed; the width grows
                // as the pointer moves right.
                point = ConvertBackPoint(point);
                Point point2 = ConvertBackPoint(mLeftBottomPt);

                double width = point.X - point2.X;
                double height = mPipRectParam.Height / mPipRectParam.Width * width;

                point.Y = point2.Y - height;

                point = ConvertPoint(point, mPropertyParameter, mPipRectParam);
                point2 = ConvertPoint(point2, mPropertyParameter, mPipRectParam);


                pipRectParam.Width = width;
                pipRectParam.Height = height;

                pipRectParam.CenterPoint = new Point((point.X + point2.X) / 2 - offsetLeftX, (point.Y + point2.Y) / 2 - offsetTopY);

                GetCropHV(ref cropH, ref cropV, propertyParam, pipRectParam);

                // The right and top crops absorb the change, leaving left and bottom as they were.
                propertyParam.CorpRight = cropH - propertyParam.CorpLeft;
                propertyParam.CorpTop = cropV - propertyParam.CorpBottom;
            }
            else if (handle == PipItemHandle.RightCenter)
            {

                // Mirror of the top-centre case along X. The width is the distance from the fixed
                // left midpoint to the pointer, and only the right crop changes.
                point = ConvertBackPoint(point);
                Point point2 = ConvertBackPoint(mLeftCenterPt);

                Point pTemp = new Point((point.X + point2.X) / 2, point2.Y);

                //pipRectParam将预览子窗口的点正向转到真实子窗口的点过程
                pipRectParam.Width = point.X - point2.X;
                point = ConvertPoint(point, mPropertyParameter, mPipRectParam);
                point2 = ConvertPoint(point2, mPropertyParameter, mPipRectParam);

                pipRectParam.CenterPoint = ConvertPoint(pTemp, mPropertyParameter, mPipRectParam);
                pipRectParam.CenterPoint.X -= offsetLeftX;
                pipRectParam.CenterPoint.Y -= offsetTopY;
                GetCropHV(ref cropH, ref cropV, propertyParam, pipRectParam);

                propertyParam.CorpRight = cropH - propertyParam.CorpLeft;
            }
            else if (handle == PipItemHandle.BottomRight)
            {
                // Fixed top-left corner. The bottom edge is placed the derived height below it,
                // and the right and bottom crops take the change.
                point = ConvertBackPoint(point);
                Point point2 = ConvertBackPoint(mLeftTopPt);

                double width = point.X - point2.X;
                double height = mPipRectParam.Height / mPipRectParam.Width * width;

                point.Y = point2.Y + height;

                point = ConvertPoint(point, mPropertyParameter, mPipRectParam);
                point2 = ConvertPoint(point2, mPropertyParameter, mPipRectParam);

                pipRectParam.Width = width;
                pipRectParam.Height = height;

                pipRectParam.CenterPoint = new Point((point.X + point2.X) / 2 - offsetLeftX, (point.Y + point2.Y) / 2 - offsetTopY);
                GetCropHV(ref cropH, ref cropV, propertyParam, pipRectParam);

                propertyParam.CorpRight = cropH - propertyParam.CorpLeft;
                propertyParam.CorpBottom = cropV - propertyParam.CorpTop;
            }
            else if (handle == PipItemHandle.BottomCenter)
            {
                // Fixed top midpoint. The height runs down to the pointer, and only the bottom
                // crop changes.
                point = ConvertBackPoint(point);
                Point point2 = ConvertBackPoint(mCenterTopPt);

                Point pTemp = new Point(point2.X, (point.Y + point2.Y) / 2);
                //pipRectParam将预览子窗口的点正向转到真实子窗口的点过程
                pipRectParam.Height = point.Y - point2.Y;
                point = ConvertPoint(point, mPropertyParameter, mPipRectParam);
                point2 = ConvertPoint(point2, mPropertyParameter, mPipRectParam);

                pipRectParam.CenterPoint = ConvertPoint(pTemp, mPropertyParameter, mPipRectParam);
                pipRectParam.CenterPoint.X -= offsetLeftX;
                pipRectParam.CenterPoint.Y -= offsetTopY;
                GetCropHV(ref cropH, ref cropV, propertyParam, pipRectParam);

                propertyParam.CorpBottom = cropV - propertyParam.CorpTop;
            }
            else if (handle == PipItemHandle.BottomLeft)
            {
                // Fixed top-right corner. The width grows as the pointer moves left, the bottom
                // edge goes the derived height below, and the left and bottom crops take the
                // change.
                point = ConvertBackPoint(point);
                Point point2 = ConvertBackPoint(mRightTopPt);

                double width = point2.X - point.X;
                double height = mPipRectParam.Height / mPipRectParam.Width * width;

                point.Y = point2.Y + height;

                point = ConvertPoint(point, mPropertyParameter, mPipRectParam);
                point2 = ConvertPoint(point2, mPropertyParameter, mPipRectParam);

                pipRectParam.Width = width;
                pipRectParam.Height = height;

                pipRectParam.CenterPoint = new Point((point.X + point2.X) / 2 - offsetLeftX, (point.Y + point2.Y) / 2 - offsetTopY);
                GetCropHV(ref cropH, ref cropV, propertyParam, pipRectParam);

                propertyParam.CorpLeft = cropH - propertyParam.CorpRight;
                propertyParam.CorpBottom = cropV - propertyParam.CorpTop;
            }
            else if (handle == PipItemHandle.LeftCenter)
            {
                // Fixed right midpoint. The width runs from the pointer to it, and only the left
                // crop changes.
                point = ConvertBackPoint(point);
                Point point2 = ConvertBackPoint(mRightCenterPt);
                Point pTemp = new Point((point.X + point2.X) / 2, point2.Y);

                //pipRectParam将预览子窗口的点正向转到真实子窗口的点过程
                pipRectParam.Width = point2.X - point.X;

                point = ConvertPoint(point, mPropertyParameter, mPipRectParam);
                point2 = ConvertPoint(point2, mPropertyParameter, mPipRectParam);

                pipRectParam.CenterPoint = ConvertPoint(pTemp, mPropertyParameter, mPipRectParam);
                pipRectParam.CenterPoint.X -= offsetLeftX;
                pipRectParam.CenterPoint.Y -= offsetTopY;
                GetCropHV(ref cropH, ref cropV, propertyParam, pipRectParam);

                propertyParam.CorpLeft = cropH - propertyParam.CorpRight;
                
            }
            else if (handle == PipItemHandle.Move)
            {
                //基于center点进行运算
                pipRectParam.CenterPoint.X += point.X - mMouseDownPoint.X;
                // Moving shifts the copied centre by the full distance from the press point. A
                // press at (100, 100) with the pointer now at (130, 90) moves it by (30, −10), and
                // CalPropertyParameterPsoition is then called with both parameter objects.
                pipRectParam.CenterPoint.Y += point.Y - mMouseDownPoint.Y;

                CalPropertyParameterPsoition(propertyParam, pipRectParam);
            }
        }

        #region 计算Crop参数
        /// <summary>
        /// Crop totals as percentages of the scaled original size. SizeX and SizeY are percentages,
        /// so the full width is OrigionWidth × SizeX / 100, and cropH is the share of it not
        /// covered by the new rectangle; cropV works the same way vertically.
        /// </summary>
        private void GetCropHV(ref double cropH, ref double cropV, PropertyParam propertyParam, PipRectParam pipRectParam)
        {
            double dl = propertyParam.SizeX / 100;
            double dt = propertyParam.SizeY / 100;

            double nw = pipRectParam.OrigionWidth * dl;
            double nh = pipRectParam.OrigionHeight * dt;

            // For example, OrigionWidth 1920 at SizeX 50 gives nw = 960. A rectangle 480 wide then
            // gives cropH = (960 − 480) / 960 × 100 = 50.
            cropH = (nw - pipRectParam.Width) / nw * 100;
            cropV = (nh - pipRectParam.Height) / nh * 100;
        }
        #endregion
    }
}
