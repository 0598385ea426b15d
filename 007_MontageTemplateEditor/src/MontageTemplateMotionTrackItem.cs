/*
 * Lets the user place and drag one motion-track keyframe over a picture-in-picture clip on the
 * edit canvas. The keyframe is kept in canvas coordinates in m_PointList. SetMotionTrackPath turns
 * stored fractions of the clip rectangle into canvas points, and OnMouseUp turns the dropped point
 * back into a fraction and reports it through NotifyMotionTrackPatchChanged. Mouse down, move and
 * up form a drag: mouse down captures the mouse and sets m_MouseDown, move updates the point, and
 * up reports the point and releases the capture. A keyframe can only be created by clicking inside
 * the clip rectangle while the tool is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using Braveren.RenroTia.ElromexTools;

namespace MontageTemplateEditor
{
    class MontageTemplateMotionTrackItem : MontageTemplateClipEditItemBase
    {
        public MontageTemplateMotionTrackItem(IMontageTemplateClipEditCanvas clipEditCanvas)
        {
            m_clipEditCanvas = clipEditCanvas;
        }

        public void SetMotionTrackToolEnable(bool isEnable)
        {
            mIsMotionTrackToolEnable = isEnable;
        }

        /// <summary>
        /// Any earlier keyframe is cleared first, so a null path leaves no keyframe.
        /// </summary>
        public void SetMotionTrackPath(List<Point> path)
        {
            m_PointList.Clear();
            if (path == null)
            {
                return;
            }

            double canvasWidth = 0;
            double canvasHeight = 0;
            m_clipEditCanvas.GetCanvasWidthAndHeight(ref canvasWidth, ref canvasHeight);

            // The clip corners go through ConvertBackPoint, the same conversion OnMouseUp uses, so
            // fractions round-trip: with corners (100,50) and (300,150), the fraction (0.25, 0.5)
            // becomes (150,100) here, and OnMouseUp gives (150-100)/200 = 0.25 back.
            Point leftTopPt = ConvertBackPoint(mLeftTopPt);
            Point rightBottomPt = ConvertBackPoint(mRightBottomPt);
            double pipRectWidth = Math.Abs(leftTopPt.X - rightBottomPt.X);
            double pipRectHeight = Math.Abs(leftTopPt.Y - rightBottomPt.Y);
            foreach (Point point in path)
            {
                Point convertPoint = new Point(point.X * pipRectWidth + leftTopPt.X, point.Y * pipRectHeight + leftTopPt.Y);
                convertPoint = ConvertPoint(convertPoint, mPropertyParameter, mPipRectParam);
                m_PointList.Add(convertPoint);
            }
        }

        public override void SetClipPipInfo(Braveren.RenroTia.EditorComponents.MovieEditorComponents.PipInfo clipPipInfo, Braveren.TaltaNia.ISequence sequence, Braveren.RenroTia.Api.PropertyParam propertyParam, Braveren.RenroTia.Api.PipRectParam pipRectParam)
        {
            // -1 stands for "no clip" so that attaching to or detaching from a clip counts as a
            // change.
            int previousTrackIndex = -1;
            int previousClipIndex = -1;
            if (mClipPipInfo != null)
            {
                previousTrackIndex = (int)mClipPipInfo.TrackIndex;
                previousClipIndex = (int)mClipPipInfo.ClipIndex;
            }
            
            bool previousIsValid = m_isValid;
            base.SetClipPipInfo(clipPipInfo, sequence, propertyParam, pipRectParam);

            int currentTrackIndex = -1;
            int currentClipIndex = -1;
            if (mClipPipInfo != null)
            {
                currentTrackIndex = (int)mClipPipInfo.TrackIndex;
                currentClipIndex = (int)mClipPipInfo.ClipIndex;
            }
            // The canvas is asked to reset the tool only when the track, the clip or the validity
            // changes, not on every refresh of the same clip.
            if (previousTrackIndex != currentTrackIndex || previousClipIndex != currentClipIndex || previousIsValid != m_isValid)
            {
                m_clipEditCanvas.NotifyResetMotionTrackToolEnable();
            }
        }

        public override void Resize(double widthRatio, double heightRatio)
        {
            // Stored keyframes are canvas pixels, so they are scaled by the same ratios as the
            // canvas to stay over the same spot in the clip.
            base.Resize(widthRatio, heightRatio);
            for (int i = 0; i < m_PointList.Count; ++i)
            {
                m_PointList[i] = new Point(m_PointList[i].X * widthRatio, m_PointList[i].Y * heightRatio);
            }
        }

        public override void Draw(DrawingContext dc)
        {
            if (!m_isValid || dc == null || m_PointList.Count == 0)
            {
                return;
            }

            // Only the first point is drawn, as a ring of inner radius 3 (filled while hovered or
            // dragged), an outer ring of radius 8, and four ticks from 8 to 16 units out on each
            // axis.
            Point point = m_PointList[0];
            Pen specialColorPen = new Pen(SpecialColor, 2);
            Pen normalColorPen = new Pen(NormalColor, 2);
            
            if (mIsMouseOverPoint)
            {
                dc.DrawEllipse(NormalColor, null, point, PointInternalRadius, PointInternalRadius);
            }
            else
            {
                dc.DrawEllipse(null, normalColorPen, point, PointInternalRadius, PointInternalRadius);
            }
            dc.DrawEllipse(null, specialColorPen, point, PointExternalRadius, PointExternalRadius);

            dc.DrawLine(normalColorPen, new Point(point.X - PointExternalRadius, point.Y), new Point(point.X - PointExternalRadius * 2, point.Y));
            dc.DrawLine(normalColorPen, new Point(point.X + PointExternalRadius, point.Y), new Point(point.X + PointExternalRadius * 2, point.Y));
            dc.DrawLine(normalColorPen, new Point(point.X, point.Y - PointExternalRadius), new Point(point.X, point.Y - PointExternalRadius * 2));
            dc.DrawLine(normalColorPen, new Point(point.X, point.Y + PointExternalRadius), new Point(point.X, point.Y + PointExternalRadius * 2));
        }

        bool IsMotionTrackItemEnable
        {
            get
            {
                // The item reacts to the mouse when the tool is on or a keyframe already exists,
                // so a placed keyframe can still be dragged with the tool off.
                return mIsMotionTrackToolEnable || m_PointList.Count != 0;
            }
        }

        public override void OnMouseDown(System.Windows.Controls.Canvas parentCanvas, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (e.Handled || !m_isValid || m_MouseDown || !IsMotionTrackItemEnable)
            {
                return;
            }

            // A click on the keyframe (handle 0) or inside the clip rectangle (handle 1) starts a
            // drag; the point list is replaced by the click point, so placing a new keyframe
            // discards the old one.
            Point point = e.GetPosition(parentCanvas);
            int handle = GetHandle(point);
            if (handle < 0)
            {
                return;
            }

            parentCanvas.Cursor = GetCursor(handle); 
            m_PointList.Clear();
            m_PointList.Add(point);

            // Capturing the mouse keeps move and up events coming while the pointer leaves the
            // canvas, so OnMouseUp can close the drag.
            parentCanvas.CaptureMouse();
            m_MouseDown = true;

            e.Handled = true;
        }

        bool mIsMouseOverPoint = false;
        public override void OnMouseMove(System.Windows.Controls.Canvas parentCanvas, System.Windows.Input.MouseEventArgs e)
        {
            if (e.Handled || !m_isValid || !IsMotionTrackItemEnable)
            {
                return;
            }

            Point point = e.GetPosition(parentCanvas);
            // Hover case: cursor and hover flag are updated, and the event is left unhandled when
            // the pointer is over no handle so other items can react.
            if (!m_MouseDown && e.LeftButton == MouseButtonState.Released)
            {
                int handle = GetHandle(point);
                parentCanvas.Cursor = GetCursor(handle);
                mIsMouseOverPoint = (handle >= 0 && m_PointList.Count > 0);
                if (handle < 0)
                {
                    return;
                }
            }
            else if (m_MouseDown && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                if (m_PointList.Count > 0)
                {
                    m_PointList[0] = point;
                    mIsMouseOverPoint = true;
                }
            }
            else
            {
                // Mixed states, such as a drag flag without the left button pressed, are ignored.
                return;
            }
            
            e.Handled = true;
        }

        public override void OnMouseUp(System.Windows.Controls.Canvas parentCanvas, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Runs only to finish a drag this item started, once the left button is up.
            if (e.Handled || !m_isValid || !m_MouseDown || e.LeftButton == MouseButtonState.Pressed || !IsMotionTrackItemEnable) 
            {
                return;
            }

            if (m_PointList.Count > 0)
            {
                Point point = e.GetPosition(parentCanvas);
                m_PointList[0] = point;

                double canvasWidth = 0;
                double canvasHeight = 0;
                m_clipEditCanvas.GetCanvasWidthAndHeight(ref canvasWidth, ref canvasHeight);

                Point leftTopPt = ConvertBackPoint(mLeftTopPt);
                Point rightBottomPt = ConvertBackPoint(mRightBottomPt);
                double pipRectWidth = Math.Abs(leftTopPt.X - rightBottomPt.X);
                double pipRectHeight = Math.Abs(leftTopPt.Y - rightBottomPt.Y);
                List<Point> motionTrackPath = new List<Point>();
                Point convertPath = ConvertBackPoint(m_PointList[0]);
                // Reports the point as a fraction of the clip rectangle width and height, the
                // inverse of SetMotionTrackPath, for the clip's track only.
                motionTrackPath.Add(new Point((convertPath.X - leftTopPt.X) / pipRectWidth, (convertPath.Y - leftTopPt.Y) / pipRectHeight));
                m_clipEditCanvas.NotifyMotionTrackPatchChanged(mClipPipInfo.TrackIndex, motionTrackPath);
            }
            // Capture is released and the drag ends even when there is no point to report.
            parentCanvas.ReleaseMouseCapture();
            m_MouseDown = false;

            e.Handled = true;
        }

        Rect GetHandleRectangle(Point handlePoint)
        {
            // Hit area is the 16x16 square around the outer ring, a little larger than the drawn
            // circle.
            return new Rect(handlePoint.X - PointExternalRadius, handlePoint.Y - PointExternalRadius, PointExternalRadius * 2, PointExternalRadius * 2);
        }

        Cursor GetCursor(int handle)
        {
            // Currently only support one keyframe. 
            if (m_PointList.Count > 0)
            {
                return Cursors.Arrow;
            }

            // No selected region. No need to display motion track's keyframe.
            if (!mIsMotionTrackToolEnable)
            {
                return Cursors.Arrow;
            }

            // Only handle 1, inside the clip rectangle with no keyframe yet, gets the cross
            // cursor; handle 0 never reaches here because an existing keyframe returns earlier.
            if (handle > 0)
            {
                return Cursors.Cross;
            }

            return Cursors.Arrow;
        }

        /// <summary>
        /// Returns -1 for no hit, 0 for the existing keyframe and 1 for the clip area where a new
        /// keyframe can be placed.
        /// </summary>
        int GetHandle(Point point)
        {
            // Currently only support one keyframe.
            if (m_PointList.Count > 0)
            {
                if (GetHandleRectangle(m_PointList[0]).Contains(point))
                {
                    return 0;
                }
                return -1;
            }

            // No selected region. No need to display motion track's path and keyframe.
            if (!mIsMotionTrackToolEnable)
            {
                return -1;
            }

            // Display motion track's path and keyframe.
            if (GraphicsHelper.Containsfunc(new List<Point> { mLeftTopPt, mRightTopPt, mRightBottomPt, mLeftBottomPt }, point))
            {
                return 1;
            }

            return -1;
        }
        
        bool mIsMotionTrackToolEnable = false;
        List<Point> m_PointList = new List<Point>();
        const int PointInternalRadius = 3;
        const int PointExternalRadius = 8;
        readonly SolidColorBrush NormalColor = new SolidColorBrush(Color.FromArgb(255, 239, 95, 39));
        readonly SolidColorBrush SpecialColor = new SolidColorBrush(Color.FromArgb(255, 247, 171, 142));
    }
}
